/*
 * Ordered list of TransactionQuery items; ExecuteQuery runs them in index order.
 */
using System.Collections.Generic;

namespace Database.Common
{
    public class TransactionQueryList : List<TransactionQuery>
    {
    }
}
