/*
 * Describes one application form by ID, name, location, parent form and rank, as used for menu
 * entries.
 */
using System;

namespace Security.BusinessObjects
{
    public class Form
    {
        #region Public Properties
         
        /// <summary>
        /// FormID defaults to 0 and, like ParentFormID and FormRank, is an Int16, so IDs above
        /// 32767 do not fit.
        /// </summary>
        private Int16 _formID=0;

        public Int16 FormID
        {
            get { return _formID; }
            set { _formID = value; }
        }


        /// <summary>
        /// Name and location default to empty strings rather than null.
        /// </summary>
        private string _formName = "";
        public string FormName
        {
            get { return _formName; }
            set { _formName = value; }
        }

        private string _formLocation = "";
        public string FormLocation
        {
            get { return _formLocation; }
            set { _formLocation = value; }
        }

        private Int16 _parentFormID;

        public Int16 ParentFormID
        {
            get { return _parentFormID; }
            set { _parentFormID = value; }
        }

        private Int16 _formRank;

        public Int16 FormRank
        {
            get { return _formRank; }
            set { _formRank = value; }
        }

        #endregion
        #region Constructors        
        public Form()
        {            
        }

        /// <summary>
        /// Leaves ParentFormID and FormRank at 0.
        /// </summary>
        public Form(string formName, string formLocation, Int16 formId)
        {
            _formName = formName;
            _formLocation = formLocation;
            _formID = formId;
        }
        #endregion

    }
}
