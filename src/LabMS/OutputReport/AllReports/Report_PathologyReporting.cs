/*
 * Defines a Crystal Reports document class bound to the embedded Report_PathologyReporting.rpt
 * layout, and a component that hands out new instances of it through the ICachedReport contract.
 * The report class fixes its resource names and exposes each section of the loaded definition as a
 * named property, chosen by position. The cached wrapper creates the report, passes its own Site
 * along, and reports fixed caching settings. Neither class keeps state of its own beyond what the
 * Crystal base types hold.
 */
using System;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using CrystalDecisions.ReportSource;

namespace LabMS.OutputReport.AllReports
{
	/// <summary>
	/// Report type whose layout, fields and sections all come from the .rpt resource named below;
	/// the empty constructor leaves all loading to the ReportClass base.
	/// </summary>
	public class Report_PathologyReporting : CrystalDecisions.CrystalReports.Engine.ReportClass
	{
		public Report_PathologyReporting()
		{
		}
       
        /// <summary>
        /// Short resource name of the report layout; it has to match the name the .rpt file is
        /// embedded under.
        /// </summary>
        public override string ResourceName
        {
            get { return "Report_PathologyReporting.rpt"; }
            // The setter discards assignments, so the name stays fixed whatever a host tries to
            // set.
            set { }
        }

        /// <summary>
        /// Always true; assignments through the setter have no effect.
        /// </summary>
        public override bool NewGenerator { get { return true; } set { } }
        /// <summary>
        /// Namespace-qualified resource name; if the report file or its namespace moves, this
        /// string has to change with it or the layout cannot be found.
        /// </summary>
        public override string FullResourceName { get { return "LabMS.OutputReport.AllReports.Report_PathologyReporting.rpt"; } set { } }
        /// <summary>
        /// Each section property reads ReportDefinition.Sections by a fixed index, 0 through 17, so
        /// the names map to positions rather than to section identities. Adding, removing or
        /// reordering sections in the .rpt shifts which section each property returns, and a layout
        /// with fewer than 18 sections makes the later properties throw. Browsable(false) and
        /// Hidden keep these properties out of the designer's property grid and its serialized
        /// code.
        /// </summary>
        [System.ComponentModel.Browsable(false), System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)] public CrystalDecisions.CrystalReports.Engine.Section Section1{get{return ReportDefinition.Sections[0];}}
        [System.ComponentModel.Browsable(false), System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)] public CrystalDecisions.CrystalReports.Engine.Section ReportHeaderSection2{get{return ReportDefinition.Sections[1];}}
        [System.ComponentModel.Browsable(false), System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)] public CrystalDecisions.CrystalReports.Engine.Section Section2{get{return ReportDefinition.Sections[2];}}
        [System.ComponentModel.Browsable(false), System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)] public CrystalDecisions.CrystalReports.Engine.Section GroupHeaderSection2{get{return ReportDefinition.Sections[3];}}
        [System.ComponentModel.Browsable(false), System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)] public CrystalDecisions.CrystalReports.Engine.Section GroupHeaderSection4{get{return ReportDefinition.Sections[4];}}
        [System.ComponentModel.Browsable(false), System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)] public CrystalDecisions.CrystalReports.Engine.Section GroupHeaderSection3{get{return ReportDefinition.Sections[5];}}
        [System.ComponentModel.Browsable(false), System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)] public CrystalDecisions.CrystalReports.Engine.Section GroupHeaderSection1{get{return ReportDefinition.Sections[6];}}
        [System.ComponentModel.Browsable(false), System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)] public CrystalDecisions.CrystalReports.Engine.Section GroupHeaderSection5{get{return ReportDefinition.Sections[7];}}
        [System.ComponentModel.Browsable(false), System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)] public CrystalDecisions.CrystalReports.Engine.Section Section3{get{return ReportDefinition.Sections[8];}}
        [System.ComponentModel.Browsable(false), System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)] public CrystalDecisions.CrystalReports.Engine.Section DetailSection2{get{return ReportDefinition.Sections[9];}}
        [System.ComponentModel.Browsable(false), System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)] public CrystalDecisions.CrystalReports.Engine.Section GroupFooterSection5{get{return ReportDefinition.Sections[10];}}
        [System.ComponentModel.Browsable(false), System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)] public CrystalDecisions.CrystalReports.Engine.Section GroupFooterSection1{get{return ReportDefinition.Sections[11];}}
        [System.ComponentModel.Browsable(false), System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)] public CrystalDecisions.CrystalReports.Engine.Section GroupFooterSection3{get{return ReportDefinition.Sections[12];}}
        [System.ComponentModel.Browsable(false), System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)] public CrystalDecisions.CrystalReports.Engine.Section GroupFooterSection4{get{return ReportDefinition.Sections[13];}}
        [System.ComponentModel.Browsable(false), System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)] public CrystalDecisions.CrystalReports.Engine.Section GroupFooterSection2{get{return ReportDefinition.Sections[14];}}
        [System.ComponentModel.Browsable(false), System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)] public CrystalDecisions.CrystalReports.Engine.Section Section4{get{return ReportDefinition.Sections[15];}}
        [System.ComponentModel.Browsable(false), System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)] public CrystalDecisions.CrystalReports.Engine.Section Section5{get{return ReportDefinition.Sections[16];}}
        [System.ComponentModel.Browsable(false), System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)] public CrystalDecisions.CrystalReports.Engine.Section PageFooterSection2{get{return ReportDefinition.Sections[17];}}
        
	}
    /// <summary>
    /// Factory component for the pathology report that the report source can cache; the attribute
    /// gives it a toolbox bitmap.
    /// </summary>
    [System.Drawing.ToolboxBitmap(typeof(CrystalDecisions.Shared.ExportOptions), "report.bmp")]
    public class CachedReport_PathologyReporting : System.ComponentModel.Component, CrystalDecisions.ReportSource.ICachedReport
    {
        public CachedReport_PathologyReporting()
        {
        }
        /// <summary>
        /// Always reports that instances may be cached; the setter discards assignments, as do the
        /// setters of the next two properties.
        /// </summary>
        [System.ComponentModel.Browsable(false), System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)] public virtual bool IsCacheable {get {return true;} set {}}
        /// <summary>
        /// Always false, whatever is assigned.
        /// </summary>
        [System.ComponentModel.Browsable(false), System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)] public virtual bool ShareDBLogonInfo {get {return false;} set {}}
        /// <summary>
        /// The timeout is CachedReportConstants.DEFAULT_TIMEOUT rather than a value chosen here.
        /// </summary>
        [System.ComponentModel.Browsable(false), System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)] public virtual System.TimeSpan CacheTimeOut {get {return CachedReportConstants.DEFAULT_TIMEOUT;} set {}}
        /// <summary>
        /// Builds a new report instance on every call; nothing is reused between calls.
        /// </summary>
        public virtual CrystalDecisions.CrystalReports.Engine.ReportDocument CreateReport()
        {
            
            Report_PathologyReporting rpt = new LabMS.OutputReport.AllReports.Report_PathologyReporting ();
            // Copies this component's Site onto the report, so the report belongs to the same
            // container, if there is one.
            rpt.Site = this.Site;
            return rpt;
        }
      
        /// <summary>
        /// Always returns null, so no custom cache key is supplied for any request.
        /// </summary>
        public virtual string GetCustomizedCacheKey(RequestContext request)
        {
            string key = null;
            return key;
        }

    }
}
