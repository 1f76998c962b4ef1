namespace SelriNo.Navigation.LabourtaryWorking {
    
    
    public partial class PathologyWorkload {
        
        /// <summary>
        /// EditHeadTitle control.
        /// </summary>
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl EditHeadTitle;
        
        /// <summary>
        /// hdfadd control.
        /// </summary>
        protected global::System.Web.UI.WebControls.HiddenField hdfadd;
        
        /// <summary>
        /// hdforderid control.
        /// </summary>
        protected global::System.Web.UI.WebControls.HiddenField hdforderid;
        
        /// <summary>
        /// hdfid control.
        /// </summary>
        protected global::System.Web.UI.WebControls.HiddenField hdfid;
        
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
