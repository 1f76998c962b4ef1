using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Security
{
    /// <summary>
    ///  It has the methods related to the Encrypt and Decrypt of the given string
    /// </summary>
     public static class Encryption
    {
        /// <summary>
        /// Encode function is used for the Encription of the Server name 
        /// which is receive in the parameter.
        /// </summary>
        /// <param name="serverName"></param>
        /// <returns></returns>
        public static string Encode(string serverName)
        {
            // A null argument throws from GetBytes before any encryption happens.
            byte[] data = Encoding.UTF8.GetBytes(serverName);
            TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
            // TripleDES accepts only a 16- or 24-byte key. Changing this text makes every value
            // already encoded undecodable.
            des.Key = Encoding.UTF8.GetBytes("PLACEHOLDER-KEY1");
            // ECB uses no IV, so the same input always gives the same output. VerifyLicence relies
            // on this to compare encoded keys as plain strings.
            des.Mode = CipherMode.ECB;
            des.Padding = PaddingMode.PKCS7;
            ICryptoTransform desEncrypt = des.CreateEncryptor();
            byte[] byteResult = desEncrypt.TransformFinalBlock(data, 0, data.Length);
            des.Clear();
            return Convert.ToBase64String(byteResult, 0, byteResult.Length);
        }
        /// <summary>
        /// Decode function is used to Decrypt the 
        /// encripted servername which is received in the parameter
        /// </summary>
        /// <param name="encodedServername"></param>
        /// <returns></returns>
        public static string Decode(string encodedServername)
        {
            // Base64 '+' often arrives as a space after URL decoding. Restoring it lets such input
            // still decode.
            encodedServername = encodedServername.Replace(' ', '+');
            // Text that is not valid base64 throws FormatException here.
            byte[] data = Convert.FromBase64String(encodedServername);
            TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
            // Key, mode and padding must mirror Encode exactly, or the final block fails to unpad.
            des.Key = Encoding.UTF8.GetBytes("PLACEHOLDER-KEY1");
            des.Mode = CipherMode.ECB;
            des.Padding = PaddingMode.PKCS7;
            ICryptoTransform desEncrypt = des.CreateDecryptor();
            byte[] bytResult = desEncrypt.TransformFinalBlock(data, 0, data.Length);
            des.Clear();
            return Encoding.UTF8.GetString(bytResult);
        }
        /// <summary>
        /// It is Key generation encryption method, It receive the string as cleartext
        /// and convert the particular string into encoded key.
        /// </summary>
        /// <param name="clearText"></param>
        /// <returns></returns>
        public static string KeyEncode(string clearText)
        {
            string EncryptionKey = "ENCRYPTION_KEY_PLACEHOLDER";
            // Uses UTF-16 (Encoding.Unicode), not UTF-8 as Encode does. Any reverse step must use
            // the same encoding.
            byte[] clearBytes = Encoding.Unicode.GetBytes(clearText);
            using (Aes encryptor = Aes.Create())
            {
                Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(EncryptionKey, new byte[] {
                                                            0x00,0x00,0x00,0x00,0x00,
                                                            0x00,0x00,0x00,0x00,0x00,
                                                            0x00,0x00,0x00
                                    });
                // Key and IV come from one PBKDF2 stream: the first 32 bytes form the AES-256 key
                // and the next 16 form the IV. The same text therefore always gives the same
                // output.
                encryptor.Key = pdb.GetBytes(32);
                encryptor.IV = pdb.GetBytes(16);
                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, encryptor.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(clearBytes, 0, clearBytes.Length);
                        // Close flushes the final padded block. ToArray must come after it, or the
                        // last block is missing.
                        cs.Close();
                    }
                    clearText = Convert.ToBase64String(ms.ToArray());
                }
            }
            return clearText;
        }

    }
}
