namespace SelriNo.Navigation.Labourtary {
    
    
    public partial class SampleDetail {
        
        /// <summary>
        /// hdfsampleid control.
        /// </summary>
        protected global::System.Web.UI.WebControls.HiddenField hdfsampleid;
        
        /// <summary>
        /// hdfadd control.
        /// </summary>
        protected global::System.Web.UI.WebControls.HiddenField hdfadd;
        
        /// <summary>
        /// hdfupdate control.
        /// </summary>
        protected global::System.Web.UI.WebControls.HiddenField hdfupdate;
        
        /// <summary>
        /// hdfprint control.
        /// </summary>
        protected global::System.Web.UI.WebControls.HiddenField hdfprint;
        
        /// <summary>
        /// hdfdelete control.
        /// </summary>
        protected global::System.Web.UI.WebControls.HiddenField hdfdelete;
    }
}
