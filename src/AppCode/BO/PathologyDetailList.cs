/*
 * Provides a List of PathologyDetail that starts empty and has no added members.
 */
using System.Collections.Generic;

namespace AppCode.BO
{
    public class PathologyDetailList : List<PathologyDetail>
    {
        public PathologyDetailList()
        {
        }
    }
}
