/*
 * Carries one named value for a database call; direction starts as Input, and the empty
 * constructor leaves name and value null.
 */
using System.Data;

namespace Database.Common
{
    public class SQLParameter
    {
        public SQLParameter()
        {
        }

        public SQLParameter(string parameterName, object value)
        {
            ParameterName = parameterName;
            ParameterValue = value;
        }

        public string ParameterName { get; set; }
        public object ParameterValue { get; set; }
        public ParameterDirection ParameterDirection { get; set; } = ParameterDirection.Input;
    }
}
