using System;
using System.ComponentModel;
using System.Web;
using CrystalDecisions;
using CrystalDecisions.Shared;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.ReportSource;
using Microsoft.Win32;
using System.Drawing;


namespace LabMS.OutputReport.AllReports
{
    /// <summary>
    /// Cache wrapper that lets the report viewer create Report_VoucherReturnDetail and keep it in
    /// the server-side cache.
    /// </summary>
    [ToolboxBitmap(typeof(CrystalDecisions.Shared.ExportOptions), "report.bmp")]
    public class CachedReport_VoucherReturnDetail : Component, ICachedReport
    {
        public CachedReport_VoucherReturnDetail()
        {
        }

        /// <summary>
        /// Always true; assignments are ignored.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual bool IsCacheable
        {
            get
            {
                return true;
            }
            set
            {
            }
        }

        /// <summary>
        /// Always false, so logon info is not shared; assignments are ignored.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual bool ShareDBLogonInfo
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        /// <summary>
        /// Fixed at the shared default; assignments are ignored.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual TimeSpan CacheTimeOut
        {
            get
            {
                return CachedReportConstants.DEFAULT_TIMEOUT;
            }
            set
            {
            }
        }

        /// <summary>
        /// Each call builds a new report, and it gets this component's Site.
        /// </summary>
        public virtual ReportDocument CreateReport()
        {
            Report_VoucherReturnDetail rpt = new Report_VoucherReturnDetail();
            rpt.Site = Site;
            return rpt;
        }

        /// <summary>
        /// Returns null for every request; no key is built from the user or URL.
        /// </summary>
        public virtual string GetCustomizedCacheKey(RequestContext request)
        {
            string key = null;

            // The key is used by the CrystalReportViewer to find a matching
            // report in the server-side cache.
            // If you have any parameter fields in your report, important
            // information could be contained in these fields.
            // You can use this function to return a key based on the RequestContext.
            // The RequestContext class indicates the current user
            // (Page.User.Identity.Name) and the incoming URL
            // (Page.Request.Url.PathAndQuery).

            return key;
        }
    }
}
