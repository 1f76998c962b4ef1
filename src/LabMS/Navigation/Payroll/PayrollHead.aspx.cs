/*
 * Backs a payroll head page. Page_Load uses the same permission lookup as the other pages and
 * fills hidden flag fields. Page methods let the client list work head details for a type, fetch
 * one by WHDID, insert or update through a stored procedure, fill the head combo, test whether a
 * code is taken, and soft-delete a head that is not referenced. A failed session check makes most
 * methods return null, while BindComboBox returns an empty list. Save and the delete method also
 * check the page's P_Save, P_Update or P_Delete right before writing.
 */
using Common;
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Database.Common;
using AppCode.BO;
using Database.DatabaseHelper;
using System.Data;
using VeltaVex;
using Security.BusinessLogic.UserAccess;

namespace LabMS.Navigation.Payroll
{
    public partial class PayrollHead : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!GlobalProperties.SessionView())
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));

            try
            {
                // A missing, undecodable or out-of-Int16-range Navigation value throws, and the
                // catch redirects to access denied.
                int NavigationID = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                DataTable dtNavigationPermission;
                if (GlobalProperties.UserLogin.UserType == 0)
                {
                    dtNavigationPermission = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + NavigationID + " and RoleID=" + GlobalProperties.UserLogin.RoleID + "");
                }
                else
                {
                    dtNavigationPermission = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + NavigationID + " and UserID=" + GlobalProperties.UserLogin.UserID + "");
                }
                // An empty permission table makes SetPermissionDetail throw, which also ends in
                // the access-denied redirect.
                SetPermissionDetail(dtNavigationPermission);
            }
            catch (Exception)
            {
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }
        /// <summary>
        /// Reads only row 0 and stores each flag as a string. It logs and rethrows, so Page_Load's
        /// catch decides the redirect.
        /// </summary>
        public void SetPermissionDetail(DataTable navigationAuthority)
        {
            try
            {
                hdfadd.Value = navigationAuthority.Rows[0]["P_Save"].ToString();
                hdfupdate.Value = navigationAuthority.Rows[0]["P_Update"].ToString();
                hdfdelete.Value = navigationAuthority.Rows[0]["P_Delete"].ToString();
                hdfprint.Value = navigationAuthority.Rows[0]["P_Print"].ToString();
            }
            catch (Exception ax)
            {

                GlobalMethods.WriteError(ax.Message);
                throw;
            }
        }

        /// <summary>
        /// Lists every row of View_GridPayrollHeadDetailList whose TypeID equals ID. ID is an int,
        /// so only digits enter the query. On error the rows mapped so far are returned.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static PayrollHeadDetailList GetPayrollHeadDetail(int ID)
        {
            if (!UserSession.CheckSession())
            {
                return null;

            }
            else
            {
                PayrollHeadDetailList list = new PayrollHeadDetailList();
                try
                {

                    string str = "select * from View_GridPayrollHeadDetailList with (nolock) where TypeID=" + ID + "";

                    DataTable dt = AlertMessage.FillDataTable(str);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        PayrollHeadDetail pHead = new PayrollHeadDetail();
                        pHead.WorkHeadCode = dt.Rows[i]["WorkHeadCode"].ToString();
                        pHead.WorkHeadDetail = dt.Rows[i]["WorkHeadDetail"].ToString();
                        pHead.Amount = dt.Rows[i]["Amount"].ToString();
                        pHead.Percentage = dt.Rows[i]["Percentage"].ToString();
                        pHead.Option1 = dt.Rows[i]["Option1"].ToString();
                        pHead.Option2 = dt.Rows[i]["Option2"].ToString();
                        pHead.Option3 = dt.Rows[i]["Option3"].ToString();
                        pHead.Option4 = dt.Rows[i]["Option4"].ToString();
                        // Convert.ToBoolean and Convert.ToInt32 throw on DBNull. A null Active,
                        // WHDID or TypeID therefore stops the loop and falls into the catch.
                        pHead.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);
                        pHead.WHDID = Convert.ToInt32(dt.Rows[i]["WHDID"]);
                        pHead.TypeID = Convert.ToInt32(dt.Rows[i]["TypeID"]);



                        list.Add(pHead);
                    }
                    return list;
                }
                catch (Exception ex)
                {
                    GlobalMethods.WriteError(ex.Message);
                    return list;
                }
            }

        }
        /// <summary>
        /// Each matching row overwrites the same object, so with more than one row the last one
        /// read wins. With no rows, the caller gets a newly constructed PayrollHeadDetail with
        /// nothing copied into it, rather than null.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static PayrollHeadDetail GetPayrollHeadDetailByID(int ID)
        {
            if (!UserSession.CheckSession())
            {
                return null;
            }
            else
            {
                PayrollHeadDetail pHead = new PayrollHeadDetail();
                try
                {

                    string str = "select * from View_GridPayrollHeadDetailList with (nolock) where WHDID=" + ID + "";

                    DataTable dt = AlertMessage.FillDataTable(str);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {

                        pHead.WorkHeadCode = dt.Rows[i]["WorkHeadCode"].ToString();
                        pHead.WorkHeadDetail = dt.Rows[i]["WorkHeadDetail"].ToString();
                        pHead.Amount = dt.Rows[i]["Amount"].ToString();
                        pHead.Percentage = dt.Rows[i]["Percentage"].ToString();
                        pHead.Option1 = dt.Rows[i]["Option1"].ToString();
                        pHead.Option2 = dt.Rows[i]["Option2"].ToString();
                        pHead.Option3 = dt.Rows[i]["Option3"].ToString();
                        pHead.Option4 = dt.Rows[i]["Option4"].ToString();
                        pHead.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);
                        pHead.WHDID = Convert.ToInt32(dt.Rows[i]["WHDID"]);
                        pHead.TypeID = Convert.ToInt32(dt.Rows[i]["TypeID"]);

                    }
                    return pHead;
                }
                catch (Exception ex)
                {
                    GlobalMethods.WriteError(ex.Message);
                    return pHead;
                }
            }
        }
        /// <summary>
        /// WHDID 0 means a new head. It needs P_Save and sends Action "I". Any other WHDID needs
        /// P_Update and sends "U". A failed session or missing right returns null.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static MessageDetail Save(PayrollHeadDetail obj)
        {
            MessageDetail MsgDetail = new MessageDetail();
            if (!UserSession.CheckSession())
            {
                return null;
            }
            else
            {
                try
                {
                    if (!UserSession.HasRight("Navigation/Payroll/PayrollHead.aspx", obj.WHDID == 0 ? "P_Save" : "P_Update"))
                        return null;
                    ParameterList param = new ParameterList();
                    string Spname = "Pro_Master_MasterPayrollHeadDetail";                   
                    param.Add(new SQLParameter("@WHDID", obj.WHDID));
                    // @WHDID must stay the first parameter. It is marked InputOutput, and param[0]
                    // is read after the call to get the value the procedure leaves in it.
                    param[0].ParameterDirection = ParameterDirection.InputOutput;
                    param.Add(new SQLParameter("@TypeID", obj.TypeID));
                    param.Add(new SQLParameter("@WorkHeadCode", obj.WorkHeadCode));
                    param.Add(new SQLParameter("@WorkHeadDetail", obj.WorkHeadDetail));
                    param.Add(new SQLParameter("@Amount", obj.Amount));
                    param.Add(new SQLParameter("@Percentage", obj.Percentage));
                    param.Add(new SQLParameter("@Option1", obj.Option1));
                    param.Add(new SQLParameter("@Option2", obj.Option2));
                    param.Add(new SQLParameter("@Option3", obj.Option3));
                    param.Add(new SQLParameter("@Option4", obj.Option4));
                    param.Add(new SQLParameter("@Active", obj.Active));
                    param.Add(new SQLParameter("@LoginID", GlobalProperties.UserLogin.UserID));
                    if (obj.WHDID == 0)
                        param.Add(new SQLParameter("@Action", "I"));
                    else
                        param.Add(new SQLParameter("@Action", "U"));
                    ExecuteQuery.ExecuteNonQuery(Spname, param, 0);
                    // MessageID carries whatever the procedure wrote back into @WHDID, converted
                    // to int.
                    MsgDetail.MessageID = Convert.ToInt32(param[0].ParameterValue);
                    if (obj.WHDID == 0)
                        MsgDetail.MessageName = "Save Done";
                    else
                        MsgDetail.MessageName = "Modify Done";
                    return MsgDetail;
                }
                catch (Exception ex)
                {

                    // An empty MessageName lets the client tell a failure from "Save Done" or
                    // "Modify Done".
                    MsgDetail.MessageName = "";
                    GlobalMethods.WriteError(ex.Message);
                    return MsgDetail;
                }
            }
        }
        /// <summary>
        /// Only BindFor "ddlhead" loads rows. Any other value returns an empty list, and so does a
        /// failed session check.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static HeadDetailList BindComboBox(string BindFor)
        {
            HeadDetailList list = new HeadDetailList();
            if (!UserSession.CheckSession())
            {
                return list;

            }
            else
            {
                if (BindFor == "ddlhead")
                {
                    // Fills the combo with active, undeleted heads whose HeadCode is one of the
                    // two listed codes.
                    string str = "select * from Master_HeadDetail with (nolock) where Active=1 and deleted=0 and HeadCode in ('PWHE','PWHD')";
                    DataTable dt = AlertMessage.FillDataTable(str);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        HeadDetail hD = new HeadDetail();
                        hD.HeadName = dt.Rows[i]["HeadName"].ToString();
                        hD.HeadID = Convert.ToInt32(dt.Rows[i]["HeadID"]);
                        list.Add(hD);
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// Counts undeleted rows with this WorkHeadCode, with quotes doubled and null treated as
        /// empty. A count of "0" gives "", any other count gives "OK", an error gives "", and a
        /// failed session gives null.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static string CodeExist(string Code)
        {
            if (!UserSession.CheckSession())
            {
                return null;
            }
            else
            {
                try
                {
                    string WHDID = AlertMessage.Get_details("select count(*) from Payroll_WorkingHeadDetail with (nolock) where Deleted=0 and WorkHeadCode='" + (Code ?? "").Replace("'", "''") + "'");
                    if (WHDID == "0")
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
        }

        /// <summary>
        /// Checks P_Delete, then refuses when any Payroll_EmployeeWorkingDetail row has WDID equal
        /// to ID. In that case it returns MessageID 0 with "Head Used In Payroll Detail". Otherwise
        /// it soft-deletes the head and returns MessageID 1.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static MessageDetail DeletePayrollHeadByID(int ID)
        {
            if (!UserSession.CheckSession())
            {
                return null;
            }
            else
            {
                if (!UserSession.HasRight("Navigation/Payroll/PayrollHead.aspx", "P_Delete"))
                    return null;
                MessageDetail msg = new MessageDetail();
                try
                {
                    string MSSQL = "";
                    string str = "select * from Payroll_EmployeeWorkingDetail with (nolock) where WDID=" + ID + "";

                    DataTable dt = AlertMessage.FillDataTable(str);

                    if(dt.Rows.Count>0)
                    {
                            msg.MessageID = 0;
                            msg.MessageName = "Head Used In Payroll Detail";
                    }
                    else
                    {
                        // The row is kept with Deleted=1, the modify time and the modifying user.
                        // Queries that filter on Deleted=0, such as CodeExist, then ignore it.
                        AlertMessage.Insert(@"update Payroll_WorkingHeadDetail set Deleted=1,MAT=getdate(),MBY='" + GlobalProperties.UserLogin.UserID.ToString() + "' where WHDID=" + ID + "", out MSSQL);
                        msg.MessageID = 1;
                        msg.MessageName = "Work Done";
                    }
                    
                    return msg;
                }
                catch (Exception ex)
                {
                    // The error is logged and msg is returned as far as it was filled; MessageName
                    // is only set on the paths above.
                    GlobalMethods.WriteError(ex.Message);
                    return msg;
                }
            }

        }
    }         
}
