/*
 * Holds one key name, given to the constructor and settable afterwards.
 */
namespace Database.Common
{
    public class Key
    {
        public Key(string keyName)
        {
            KeyName = keyName;
        }

        public string KeyName { get; set; }
    }
}
