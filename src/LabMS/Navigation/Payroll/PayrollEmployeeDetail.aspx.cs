/*
 * Code-behind for a payroll page that keeps one salary and payment record per employee. Page_Load
 * checks the session. It then loads the caller's permission row for the navigation item named in
 * the query string and copies its flags into hidden fields. If any of that fails, the caller is
 * redirected to an access-denied anchor. The static web methods work per call for client script:
 * they read records from View_PayrollEmployeeDetail or Payroll_EmployeeDetail, fill the dropdowns,
 * save through a stored procedure and soft-delete. Each returns null when UserSession.CheckSession
 * fails, and Save and DeleteEmployee also check P_Save, P_Update or P_Delete rights.
 */
namespace LabMS.Navigation.Payroll
{
    using System;
    using System.Data;
    using AppCode.BO;
    using System.Web.Services;
    using Security.BusinessLogic.UserAccess;
    using System.Web.UI.WebControls;
    using Common;
    using Database;
    using Database.Common;
    using VeltaVex;

    public partial class PayrollEmployeeDetail : System.Web.UI.Page
    {
        #region Hidden Field
        protected HiddenField hdfheadid;
        /// <summary>
        /// Filled only by SetPermissionDetail from the P_Save, P_Update, P_Print and P_Delete
        /// columns, so the page receives the same flags the server-side HasRight checks use.
        /// </summary>
        protected HiddenField hdfadd, hdfupdate, hdfprint, hdfdelete;
        #endregion

        protected void Page_Load(object sender, EventArgs e)
        {
            // This redirect sits outside the try, so a missing session goes to the plain start
            // page and not to the access-denied anchor.
            if (!GlobalProperties.SessionView())
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));

            // User Access.
            try
            {
                // A missing Navigation value, a decoded value that is not a number, or one outside
                // Int16 range throws here. The catch below turns each of these into the
                // access-denied redirect.
                int navigationID = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                DataTable navigationAuthority;

                // UserType 0 looks up permissions by the user's role; any other type looks them up
                // by the individual UserID.
                if (GlobalProperties.UserLogin.UserType == 0)
                    navigationAuthority = AlertMessage.FillDataTable("select * from View_NavigationPermission " + "with (nolock) where NavigationID=" + navigationID + " and RoleID="
                        + GlobalProperties.UserLogin.RoleID);
                else
                    navigationAuthority = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where "
                        + " NavigationID=" + navigationID + " and UserID=" + GlobalProperties.UserLogin.UserID);

                // An empty permission result makes SetPermissionDetail throw, which also ends in
                // the access-denied redirect.
                SetPermissionDetail(navigationAuthority);
            }
            catch (Exception)
            {
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }

        /// <summary>
        /// Reads only the first row of the permission result. With no row, Rows[0] throws; the
        /// error is logged and rethrown so Page_Load can deny access rather than show the page with
        /// empty flags.
        /// </summary>
        public void SetPermissionDetail(DataTable navigationAuthority)
        {
            try
            {
                this.hdfadd.Value = navigationAuthority.Rows[0]["P_Save"].ToString();
                this.hdfupdate.Value = navigationAuthority.Rows[0]["P_Update"].ToString();
                this.hdfdelete.Value = navigationAuthority.Rows[0]["P_Delete"].ToString();
                this.hdfprint.Value = navigationAuthority.Rows[0]["P_Print"].ToString();
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Lists every row of the view with Deleted=0, one object per row in the view's order. On
        /// an error the list built so far is returned. For example, if the third row has a null
        /// Active, Convert.ToBoolean throws and the caller gets the first two rows.
        /// </summary>
        [WebMethod]
        public static PayrollEmployeeExtraDetailList GetEmployeeHeadDetail()
        {
            if(UserSession.CheckSession() == false)
                return null;

            PayrollEmployeeExtraDetailList _getemployeelist = new PayrollEmployeeExtraDetailList();
            try
            {
                string sql = "select * from View_PayrollEmployeeDetail with (nolock) where Deleted=0";

                DataTable source = AlertMessage.FillDataTable(sql);
                for (int i = 0; i < source.Rows.Count; i++)
                {
                    PayrollEmployeeExtraDetail _getemployee = new PayrollEmployeeExtraDetail();
                    _getemployee.EmployeeName = source.Rows[i]["EmployeeName"].ToString();
                    _getemployee.BasicSalary = source.Rows[i]["BasicSalary"].ToString();
                    _getemployee.PaymentMode = source.Rows[i]["PaymentMode"].ToString();
                    _getemployee.BankName = source.Rows[i]["BankName"].ToString();
                    _getemployee.AccountNo = source.Rows[i]["AccountNo"].ToString();
                    _getemployee.Active = Convert.ToBoolean(source.Rows[i]["Active"]);
                    _getemployee.PaymentModeID = Convert.ToInt32(source.Rows[i]["PaymentModeID"]);
                    _getemployee.EmployeeID = Convert.ToInt32(source.Rows[i]["EmployeeID"]);
                    _getemployee.EDID = Convert.ToInt32(source.Rows[i]["EDID"]);
                    _getemployeelist.Add(_getemployee);
                }
                return _getemployeelist;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return _getemployeelist;
            }
        }

        /// <summary>
        /// Looks up by EmployeeID. Each row overwrites the same object, so with several matches the
        /// last row wins, and with none the caller gets a default-constructed object rather than
        /// null. EmployeeName is not filled here.
        /// </summary>
        [WebMethod]
        public static PayrollEmployeeExtraDetail GetEmployeeDetailListByID(int ID)
        {
            if (UserSession.CheckSession() == false)
                return null;

            PayrollEmployeeExtraDetail _getemployee = new PayrollEmployeeExtraDetail();
            try
            {
                string sql = "select * from View_PayrollEmployeeDetail with (nolock) where Deleted=0 and EmployeeID=" + ID;
                DataTable source = AlertMessage.FillDataTable(sql);
                for (int i = 0; i < source.Rows.Count; i++)
                {
                    _getemployee.BasicSalary = source.Rows[i]["BasicSalary"].ToString();
                    _getemployee.PaymentMode = source.Rows[i]["PaymentMode"].ToString();
                    _getemployee.BankName = source.Rows[i]["BankName"].ToString();
                    _getemployee.AccountNo = source.Rows[i]["AccountNo"].ToString();
                    _getemployee.Active = Convert.ToBoolean(source.Rows[i]["Active"]);
                    _getemployee.PaymentModeID = Convert.ToInt32(source.Rows[i]["PaymentModeID"]);
                    _getemployee.EmployeeID = Convert.ToInt32(source.Rows[i]["EmployeeID"]);
                    _getemployee.EDID = Convert.ToInt32(source.Rows[i]["EDID"]);             
                }
                return _getemployee;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return _getemployee;
            }
        }

        /// <summary>
        /// Same mapping as GetEmployeeDetailListByID, but it reads the Payroll_EmployeeDetail table
        /// directly and keys on the record id EDID rather than EmployeeID.
        /// </summary>
        [WebMethod]
        public static PayrollEmployeeExtraDetail GetEmployeeHeadByID(int ID)
        {
            if (UserSession.CheckSession() == false)
                return null;

            PayrollEmployeeExtraDetail _getemployee = new PayrollEmployeeExtraDetail();
            try
            {
                string sql = "select * from Payroll_EmployeeDetail with (nolock) where Deleted=0 and EDID=" + ID;
                DataTable source = AlertMessage.FillDataTable(sql);
                for (int i = 0; i < source.Rows.Count; i++)
                {
                    _getemployee.BasicSalary = source.Rows[i]["BasicSalary"].ToString();
                    _getemployee.PaymentMode = source.Rows[i]["PaymentMode"].ToString();
                    _getemployee.BankName = source.Rows[i]["BankName"].ToString();
                    _getemployee.AccountNo = source.Rows[i]["AccountNo"].ToString();
                    _getemployee.Active = Convert.ToBoolean(source.Rows[i]["Active"]);
                    _getemployee.PaymentModeID = Convert.ToInt32(source.Rows[i]["PaymentModeID"]);
                    _getemployee.EmployeeID = Convert.ToInt32(source.Rows[i]["EmployeeID"]);
                    _getemployee.EDID = Convert.ToInt32(source.Rows[i]["EDID"]);
                }
                return _getemployee;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return _getemployee;
            }
        }

        [WebMethod]
        public static MessageDetail Save(PayrollEmployeeExtraDetail obj)
        {
            // The session check comes after this, so an expired session still returns null rather
            // than this object.
            MessageDetail msgd = new MessageDetail();
            if (UserSession.CheckSession() == false)
                return null;

            try
            {
                // EDID 0 marks a new record and needs P_Save; any other EDID is an edit and needs
                // P_Update. A denied call returns MessageName "" with MessageID left at its
                // default.
                if (!UserSession.HasRight("Navigation/Payroll/PayrollEmployeeDetail.aspx", obj.EDID == 0 ? "P_Save" : "P_Update"))
                {
                    msgd.MessageName = "";
                    return msgd;
                }
                ParameterList ParamList = new ParameterList();
                string proc = "Pro_Master_Payroll_EmployeeDetail";
                ParamList.Add(new SQLParameter("@EDID", obj.EDID));
                // @EDID is InputOutput so the procedure can hand back the id; it must stay at
                // index 0 because the result is read through ParamList[0] after execution.
                ParamList[0].ParameterDirection = ParameterDirection.InputOutput;
                ParamList.Add(new SQLParameter("@EmployeeID", obj.EmployeeID));
                ParamList.Add(new SQLParameter("@BasicSalary", obj.BasicSalary));
                ParamList.Add(new SQLParameter("@PaymentModeID", obj.PaymentModeID));
                ParamList.Add(new SQLParameter("@PaymentMode", obj.PaymentMode));
                ParamList.Add(new SQLParameter("@BankName", obj.BankName));
                ParamList.Add(new SQLParameter("@AccountNo", obj.AccountNo));
                ParamList.Add(new SQLParameter("@Active", obj.Active));
                ParamList.Add(new SQLParameter("@LoginID", GlobalProperties.UserLogin.UserID));

                // The same EDID test that picked the right also picks the procedure action: "I"
                // inserts and "U" updates.
                if (obj.EDID == 0)
                    ParamList.Add(new SQLParameter("@Action", "I"));
                else
                    ParamList.Add(new SQLParameter("@Action", "U"));

                Database.DatabaseHelper.ExecuteQuery.ExecuteNonQuery(proc, ParamList, 0);

                // For an insert this is the id written back by the procedure; for an update it is
                // whatever the procedure leaves in @EDID.
                msgd.MessageID = Convert.ToInt32(ParamList[0].ParameterValue);
                if (obj.EDID == 0)
                    msgd.MessageName = "Save Done";
                else
                    msgd.MessageName = "Modify Done";

                return msgd;
            }
            catch (Exception ex)
            {
                // An empty MessageName is also the denied-rights result, so the caller sees
                // failure and lack of rights the same way.
                msgd.MessageName = "";
                GlobalMethods.WriteError(ex.Message);
                return msgd;
            }
        }

        /// <summary>
        /// Returns "OK" when an undeleted head with this code already exists and "" when none does.
        /// The same "" comes back on a database error, so an error reads as "not found".
        /// </summary>
        [WebMethod]
        public static string CodeExist(string Code)
        {
            if (UserSession.CheckSession() == false)
                return null;

            try
            {
                // A null code is treated as empty, and single quotes are doubled before the code
                // is placed inside the SQL literal.
                string i = AlertMessage.Get_details("select count(*) from Master_HeadDetail with (nolock) where HeadCode='" + (Code ?? "").Replace("'", "''") + "' and Deleted=0");
                if (i == "0")
                    return "";
                else
                    return "OK";
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return "";
            }
        }

        [WebMethod]
        public static object BindComboBox(string BindFor)
        {
            if (UserSession.CheckSession() == false)
                return null;

            try
            {
                // Every key in this list gets the same data, the active items under the head whose
                // HeadCode is 'EPM', whichever dropdown asked.
                if (BindFor == "ddlhead" || BindFor == "ddlguardiantitle" || BindFor == "ddlguardianrelation" || BindFor == "ddlidtype"
                    || BindFor == "ddlcaste" || BindFor == "ddlreligion" || BindFor == "ddlmartialstatus" || BindFor == "ddlbloodgroup"
                    || BindFor == "ddloccupation" || BindFor == "ddlnationality" || BindFor == "ddlmlctype" || BindFor == "ddlkinrelation" || BindFor == "ddlpatientcategory")
                {

                    HeadDetailList _gethead = new HeadDetailList();
                    string sql = "select * from Master_HeadListdetail with (nolock) where Deleted=0 and Active=1 and HeadID=(select HeadID from Master_HeadDetail with (nolock) where Deleted=0 and Active=1 and "
                        + " HeadCode='EPM')";

                    DataTable source = AlertMessage.FillDataTable(sql);
                    for (int i = 0; i < source.Rows.Count; i++)
                    {
                        HeadDetail _headdetail = new HeadDetail();
                        _headdetail.HeadDetailID = Convert.ToInt32(source.Rows[i]["HeadDetailID"]);
                        _headdetail.HeadDetailName = source.Rows[i]["HeadDetailName"].ToString();
                        _gethead.Add(_headdetail);
                    }

                    // A placeholder with id 0 and text "choose" is inserted at index 0, so the
                    // client sees it first and 0 means no selection.
                    HeadDetail _allchoose = new HeadDetail();
                    _allchoose.HeadDetailID = 0;
                    _allchoose.HeadDetailName = "choose";
                    _gethead.Insert(0, _allchoose);
                    return _gethead;
                }

                else if (BindFor == "ddlemployee")
                {
                    UserInfoList _getdoctor = new UserInfoList();
                    string sql = "select * from User_UserDetail with (nolock) where Active='1' and Deleted=0";
                    DataTable source = AlertMessage.FillDataTable(sql);
                    for (int i = 0; i < source.Rows.Count; i++)
                    {
                        UserInfo _doctor = new UserInfo();
                        _doctor.UserName = source.Rows[i]["UserName"].ToString();
                        _doctor.UserID = Convert.ToInt32(source.Rows[i]["UserID"]);
                        _getdoctor.Add(_doctor);
                    }
                    UserInfo _allchoose = new UserInfo();
                    _allchoose.UserName = "choose";
                    _allchoose.UserID = 0;
                    _getdoctor.Insert(0, _allchoose);
                    return _getdoctor;
                }
                // Any key not listed above gets null, the same as an expired session or an error.
                return null;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Soft delete: the row stays but gets Deleted=1, a modify time and the modifying user.
        /// Every read in this page filters on Deleted=0, so the record drops out of all of them.
        /// </summary>
        [WebMethod]
        public static MessageDetail DeleteEmployee(int ID)
        {
            if (UserSession.CheckSession() == false)
                return null;

            MessageDetail _doctor = new MessageDetail();
            try
            {
                // Without P_Delete, a MessageDetail with its default fields comes back and no
                // update is run.
                if (!UserSession.HasRight("Navigation/Payroll/PayrollEmployeeDetail.aspx", "P_Delete"))
                    return _doctor;
                string ID_info = "";
                AlertMessage.Insert("update Payroll_EmployeeDetail set Deleted=1,MAT=getdate(),MBY='" + GlobalProperties.UserLogin.UserID + "' where EDID=" + ID, out ID_info);
                // MessageID 1 is set whenever Insert returns without throwing, including when no
                // row matches the EDID.
                _doctor.MessageID = 1; 
                _doctor.MessageName = "Work Done";
                return _doctor;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return _doctor;
            }
        }

    }
}
