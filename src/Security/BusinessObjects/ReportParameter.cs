/*
 * Describes one report parameter: its type, default and currently selected values, the database
 * field it maps to, and whether and under what name it is shown. Setting DefaultValue also resets
 * SelectedValue, so the selection starts from the default until changed.
 */
using Common;

namespace Security.BusinessObjects
{
    public class ReportParameter
    {
        private ParameterType _parameter;
        private bool _displayParameter;
        /// <summary>
        /// All string fields start empty, not null.
        /// </summary>
        private string _defaultValue = "";
        private string _selectedValue = "";
        private string _databaseMappingField = "";
        private string _displayParameterName = "";

        #region Constructors
        public ReportParameter()
        { }

        /// <summary>
        /// Sets the selected value to the default as well; DisplayParameterName stays empty.
        /// </summary>
        public ReportParameter(ParameterType param, string defaultValue, string databaseMappingField, bool displayParam)
        {
            _parameter = param;
            _defaultValue = defaultValue;
            _selectedValue = defaultValue;
            _displayParameter = displayParam;
            _databaseMappingField = databaseMappingField;
        }
        #endregion

        #region Public Properties

        public ParameterType Parameter
        {
            get { return _parameter; }
            set { _parameter = value; }
        }

        /// <summary>
        /// Assigning here overwrites any earlier SelectedValue, so set DefaultValue before
        /// SelectedValue.
        /// </summary>
        public string DefaultValue
        {
            get { return _defaultValue; }
            set { _defaultValue = value; _selectedValue = value; }
        }

        /// <summary>
        /// Changing this leaves DefaultValue as it was.
        /// </summary>
        public string SelectedValue
        {
            get { return _selectedValue; }
            set { _selectedValue = value; }
        }

        public string DatabaseMappingField
        {
            get { return _databaseMappingField; }
            set { _databaseMappingField = value; }
        }

        public bool DisplayParameter
        {
            get { return _displayParameter; }
            set { _displayParameter = value; }
        }

        public string DisplayParameterName
        {
            get { return _displayParameterName; }
            set { _displayParameterName = value; }
        }
        #endregion
    }
}
