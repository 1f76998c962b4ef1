/*
 * Typed list of ADO.NET SqlParameter objects, with no added members.
 */
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Database.Common
{
    public class SQLParameterList : List<SqlParameter>
    {
    }
}
