/*
 * Adds lookup by parameter type to a list of report parameters.
 */
using System.Collections.Generic;
using Common;

namespace Security.BusinessObjects
{
    public class ReportParameterList : List<ReportParameter>
    {
        /// <summary>
        /// Returns the first parameter of that type, or null if none matches.
        /// </summary>
        public ReportParameter this[ParameterType parameter]
        {
            get
            {
                return this.Find(delegate(ReportParameter p)
                {
                    return p.Parameter == parameter;
                });
            }
        }
    }
}
