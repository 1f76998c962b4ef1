/*
 * Holds a method's numeric ID, code and name as plain properties, plus a typed list of such
 * entries.
 */
using System.Collections.Generic;

namespace AppCode.BO
{
    public class BOMethod
    {
        public int MethodID
        {
            get;
            set;
        }
        public string MethodCode
        {
            get;
            set;
        }
        public string MethodName
        {
            get;
            set;
        }

    }

    public class BOMethodList : List<BOMethod>
    { }
}
