/*
 * Names a list of DBObject used between the business and data layers.
 */
using System.Collections.Generic;

namespace Security.BusinessObjects
{
    public class DBObjectList : List<DBObject>
    {
    }
}
