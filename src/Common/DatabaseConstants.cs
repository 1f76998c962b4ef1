/*
 * Exposes one fixed database name through a read-only static property; the private constructor
 * blocks instantiation.
 */
using System.Xml.Schema;


namespace Common
{
    public class DatabaseConstants
    {

        private DatabaseConstants()
        {

        }

        private static string _databaseName = "Sky";

        public static string DATABASE_NAME
        {
            get { return _databaseName; }
        }
    }
}
