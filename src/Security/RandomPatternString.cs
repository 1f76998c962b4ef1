using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Security
{
    /// <summary>
    /// This Random functions provide the random password functionalities which will provide the 
    /// random numeber generation,random string generation and random password generation.
    /// </summary>
    public static class RandomPatternString
    {
        /// <summary>
        /// It will generates the Random letter string
        /// </summary>
        /// <param name="size"></param>
        /// <param name="lowerCase"></param>
        /// <returns></returns>
        public static string RandomString(int size, bool lowerCase)
        {
            StringBuilder builder = new StringBuilder();
            char ch;
            // A size of zero or less gives an empty string.
            for (int i = 0; i < size; i++)
            {
                // With max exclusive, the range 65–90 is the uppercase letters A–Z.
                ch = Convert.ToChar(SecureNumber(65, 91));
                builder.Append(ch);
            }
            if (lowerCase)
                return builder.ToString().ToLower();

            return builder.ToString();
        }
        /// <summary>
        /// it will generates the random number between min and max
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public static int RandomNumber(int min, int max)
        {
            int someInt = SecureNumber(min, max);
            return someInt;
        }
        /// <summary>
        /// This function will generates the random password with the combination of
        /// RandomString() and RandomNumber()
        /// </summary>
        /// <returns></returns>
        public static string RandomPassword()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(RandomString(4, true));
            // The exclusive max gives 1000–9998, always four digits. A password is 4 lowercase
            // letters, 4 digits and 2 uppercase letters, e.g. "kqxe4821PZ".
            builder.Append(RandomNumber(1000, 9999));
            builder.Append(RandomString(2, false));
            return builder.ToString();
        }
        /// <summary>
        /// It will generates a cryptographically random number from min up to but not including max
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        private static int SecureNumber(int min, int max)
        {
            // Returns min instead of throwing when the range is empty.
            if (max <= min)
                return min;
            byte[] buffer = new byte[4];
            using (RandomNumberGenerator generator = RandomNumberGenerator.Create())
            {
                generator.GetBytes(buffer);
            }
            // The difference is taken as long because max − min can exceed int range. For example,
            // int.MinValue to int.MaxValue. The result lies in [min, max): min 1000 and max 9999
            // give 1000 + u % 8999.
            long range = (long)max - min;
            return (int)(min + BitConverter.ToUInt32(buffer, 0) % range);
        }
    }
}
