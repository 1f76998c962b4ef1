/*
 * Typed list of ForeignKey links that a TransactionQuery copies values through.
 */
using System.Collections.Generic;


namespace Database.Common
{
    public class ForeignKeyList : List<ForeignKey>
    {
    }
}
