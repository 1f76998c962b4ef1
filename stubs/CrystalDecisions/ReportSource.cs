// Stand-in for CrystalDecisions.ReportSource (Crystal Reports runtime): the cached-report contract of the
// generated report classes.
using System;
using CrystalDecisions.CrystalReports.Engine;

namespace CrystalDecisions.ReportSource
{
    public interface ICachedReport
    {
        bool IsCacheable { get; set; }
        bool ShareDBLogonInfo { get; set; }
        TimeSpan CacheTimeOut { get; set; }
        ReportDocument CreateReport();
        string GetCustomizedCacheKey(RequestContext request);
    }

    public class CachedReportConstants
    {
        public static readonly TimeSpan DEFAULT_TIMEOUT = TimeSpan.FromHours(6);
    }

    public class RequestContext { }
}
