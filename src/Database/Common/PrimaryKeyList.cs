/*
 * Typed list of Key entries naming parameters that carry generated key values.
 */
using System.Collections.Generic;

namespace Database.Common
{
    public class PrimaryKeyList : List<Key>
    {
    }
}
