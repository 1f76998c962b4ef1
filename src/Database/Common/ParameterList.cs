/*
 * List of SQLParameter with name lookup; returns the first exact, case-sensitive match, or null.
 */
using System.Collections.Generic;

namespace Database.Common
{
    public class ParameterList : List<SQLParameter>
    {
        public SQLParameter GetParameterByName(string parameterName)
        {
            return Find(p => p.ParameterName == parameterName);
        }
    }
}
