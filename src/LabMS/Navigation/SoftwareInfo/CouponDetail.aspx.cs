/*
 * Serves a page for maintaining discount coupons. It follows the same load-time pattern as the
 * client page: the decoded navigation ID selects a permission row whose save, update, delete and
 * print flags land in hidden fields. Script-called static methods read View_GridCouponDetail for
 * the grid or a single coupon and save through Pro_Coupon_CouponDetail. They also fill the
 * authority drop-down from View_HeadDetail by head code, test coupon codes for duplicates and
 * soft-delete coupons. Every web method returns null when the session check fails, and the write
 * methods also check the page right for their action.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using System.Data;

using Security;
using Security.BusinessLogic.UserAccess;
using Common;
using AppCode.BO;

namespace LabMS.Navigation.SoftwareInfo
{
    public class CouponDetail : System.Web.UI.Page
    {
        /// <summary>
        /// These hidden fields are written by SetPermissionDetail, which only touches the add,
        /// update, delete and print fields.
        /// </summary>
        protected HiddenField hdfcouponid;
        protected HiddenField hdfadd;
        protected HiddenField hdfupdate;
        protected HiddenField hdfprint;
        protected HiddenField hdfdelete;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!GlobalProperties.SessionView())
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));

            try
            {
                // A missing or undecodable Navigation value, or one above 32767, throws here, and
                // the catch below sends the user to the access-denied anchor.
                int NavigationID = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));

                DataTable authority;
                // A role-type user is matched on RoleID, any other user on UserID.
                if (GlobalProperties.UserLogin.UserType == (int)UserType.WithRole)
                    authority = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + NavigationID.ToString() + " and RoleID=" + GlobalProperties.UserLogin.RoleID.ToString());
                else
                    authority = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + NavigationID.ToString() + " and UserID=" + GlobalProperties.UserLogin.UserID.ToString());

                SetPermissionDetail(authority);
            }
            catch (Exception)
            {
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }
        /// <summary>
        /// Only the first permission row is read. An empty result throws on Rows[0], which is
        /// logged and rethrown so Page_Load can redirect.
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
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                throw;
            }
        }

        #region WebServices
        /// <summary>
        /// Lists every coupon in the view, with no filter. An error during conversion is logged,
        /// and the coupons already added are returned instead of an exception.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static CouponInfoDetailList GetCouponDetail()
        {
            if (!UserSession.CheckSession())
            { return null; }
            else
            {
                CouponInfoDetailList CoupList = new CouponInfoDetailList();
                try
                {
                    string strSql = "select * from View_GridCouponDetail with (nolock)";

                    DataTable dt = VeltaVex.AlertMessage.FillDataTable(strSql);

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        CouponInfoDetail ciDetail = new CouponInfoDetail();
                        ciDetail.CouponID = Convert.ToInt32(dt.Rows[i]["CouponID"]);
                        ciDetail.CouponCode = dt.Rows[i]["CouponCode"].ToString();
                        // AuthorityID, IsUsed, RefID, UsedBy and Active are converted directly
                        // from the column values. A DBNull in any of them, such as RefID on an
                        // unused coupon, throws InvalidCastException and ends the list at that
                        // row.
                        ciDetail.AuthorityID = Convert.ToInt32(dt.Rows[i]["AuthorityID"]);
                        // DiscountPer is kept as text, unparsed, and Save sends the same string
                        // back in @DiscountPer.
                        ciDetail.DiscountPer = dt.Rows[i]["DiscountPer"].ToString();
                        ciDetail.IsUsed = Convert.ToBoolean(dt.Rows[i]["IsUsed"]);
                        ciDetail.RefID = Convert.ToInt32(dt.Rows[i]["RefID"]);
                        ciDetail.UsedBy = Convert.ToInt32(dt.Rows[i]["UsedBy"]);
                        ciDetail.Authority =dt.Rows[i]["Authority"].ToString();
                        ciDetail.UserAt =dt.Rows[i]["UserAt"].ToString();
                        ciDetail.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);
                        CoupList.Add(ciDetail);
                    }

                    return CoupList;

                }
                catch (Exception ex)
                {
                    GlobalMethods.WriteError(ex.Message);
                    return CoupList;
                }
            }
        }
        /// <summary>
        /// Loads one coupon by CouponID. The loop overwrites one object, so the last row wins. With
        /// no row the result is a default-constructed coupon, not null, and an error returns the
        /// fields set before it.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static CouponInfoDetail GetCouponByID(int ID)
        {
            if (!UserSession.CheckSession())
            { return null; }
            else
            {
                CouponInfoDetail ciDetail = new CouponInfoDetail();
                try
                {
                    string strSql = "select * from View_GridCouponDetail with (nolock) where CouponID="+ID.ToString();

                    DataTable dt = VeltaVex.AlertMessage.FillDataTable(strSql);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        ciDetail.CouponID = Convert.ToInt32(dt.Rows[i]["CouponID"]);
                        ciDetail.CouponCode = dt.Rows[i]["CouponCode"].ToString();
                        ciDetail.AuthorityID = Convert.ToInt32(dt.Rows[i]["AuthorityID"]);
                        ciDetail.DiscountPer = dt.Rows[i]["DiscountPer"].ToString();
                        ciDetail.IsUsed = Convert.ToBoolean(dt.Rows[i]["IsUsed"]);
                        ciDetail.RefID = Convert.ToInt32(dt.Rows[i]["RefID"]);
                        ciDetail.UsedBy = Convert.ToInt32(dt.Rows[i]["UsedBy"]);
                        ciDetail.Authority = dt.Rows[i]["Authority"].ToString();
                        ciDetail.UserAt = dt.Rows[i]["UserAt"].ToString();
                        ciDetail.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);
                    }

                    return ciDetail;

                }
                catch (Exception ex)
                {
                    GlobalMethods.WriteError(ex.Message);
                    return ciDetail;
                }
            }
        }
        [System.Web.Services.WebMethod]
        public static MessageDetail Save(CouponInfoDetail obj)
        {
            MessageDetail message = new MessageDetail();
            if (!UserSession.CheckSession())
            { return null; }
            else
            {

                if (!UserSession.HasRight("Navigation/SoftwareInfo/CouponDetail.aspx", obj.CouponID == 0 ? "P_Save" : "P_Update"))
                {
                    message.MessageName = "";
                    return message;
                }
                try
                {

                    Database.Common.ParameterList objParam = new Database.Common.ParameterList();
                    string sSQl = "Pro_Coupon_CouponDetail";
                    objParam.Add(new Database.Common.SQLParameter("@CouponID", obj.CouponID));
                    // The parameter at index 0 must stay @CouponID, because it is made in/out and
                    // read back into MessageID once the procedure returns.
                    objParam[0].ParameterDirection = ParameterDirection.InputOutput;
                    objParam.Add(new Database.Common.SQLParameter("@CouponCode", obj.CouponCode));
                    objParam.Add(new Database.Common.SQLParameter("@AuthorityID", obj.AuthorityID));
                    objParam.Add(new Database.Common.SQLParameter("@DiscountPer", obj.DiscountPer));
                    objParam.Add(new Database.Common.SQLParameter("@IsUsed", obj.IsUsed));
                    objParam.Add(new Database.Common.SQLParameter("@RefID", obj.RefID));
                    objParam.Add(new Database.Common.SQLParameter("@UsedBy", obj.UsedBy));
                    objParam.Add(new Database.Common.SQLParameter("@UserAt", obj.UserAt));
                    objParam.Add(new Database.Common.SQLParameter("@Active", obj.Active));
                    // The login ID is taken from the session user, not from the posted coupon.
                    objParam.Add(new Database.Common.SQLParameter("@LoginID", GlobalProperties.UserLogin.UserID));
                    if (obj.CouponID == 0)
                        objParam.Add(new Database.Common.SQLParameter("@Action", "I"));
                    else
                        objParam.Add(new Database.Common.SQLParameter("@Action", "U"));

                    Database.DatabaseHelper.ExecuteQuery.ExecuteNonQuery(sSQl, objParam);

                    message.MessageID = Convert.ToInt32(objParam[0].ParameterValue);
                    if (obj.CouponID == 0)
                        message.MessageName = "Save Done";
                    else
                        message.MessageName = "Modify Done";
                    return message;
                }
                catch (Exception ex)
                {
                    message.MessageName = "";
                    GlobalMethods.WriteError(ex.Message);
                    return message;
                }
            }
        }
        /// <summary>
        /// Only the "ddlauthority" key is answered; any other key returns null. Code picks which
        /// head group is listed, with quotes doubled and null treated as empty. For example,
        /// passing a head code returns its details, led by a "Choose" entry whose HeadDetailID is
        /// 0.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static object BindComboBox(string BindFor,string Code)
        {
            if (!UserSession.CheckSession())
            { return null; }
            else if (BindFor == "ddlauthority")
            {
                HeadDetailList ML3 = new HeadDetailList();
                string sqlCmd = "select * from View_HeadDetail with (nolock) where HeadCode='"+(Code ?? "").Replace("'", "''")+"'";
                DataTable table = VeltaVex.AlertMessage.FillDataTable(sqlCmd);
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    HeadDetail Detail = new HeadDetail();
                    Detail.HeadDetailID = Convert.ToInt32(table.Rows[i]["HeadDetailID"]);
                    Detail.HeadDetailName = table.Rows[i]["HeadDetailName"].ToString();
                    ML3.Add(Detail);
                }

                // The placeholder is inserted at index 0 after loading, so the list always has at
                // least one entry and real entries start at index 1.
                var choose = new HeadDetail { HeadDetailID = 0, HeadDetailName = "Choose" };
                ML3.Insert(0, choose);

                return ML3;
            }
            else
                return null;
        }
        [System.Web.Services.WebMethod]
        public static string CodeExist(string Code)
        {
            if (!UserSession.CheckSession())
            { return null; }
            else
            {
                try
                {
                    // Counts coupons with this code, with no deleted-flag filter. The method
                    // returns "OK" when the count text is anything but "0", and "" when it is zero
                    // or the lookup throws.
                    string result = VeltaVex.AlertMessage.Get_details("select count(*) from Coupon_CouponDetail with (nolock) where CouponCode='" + (Code ?? "").Replace("'", "''") + "'");
                    if (result == "0")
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
        [System.Web.Services.WebMethod]
        public static string DeleteCouponByID(int ID)
        {
            if (!UserSession.CheckSession())
            { return null; }
            else
            {
                if (!UserSession.HasRight("Navigation/SoftwareInfo/CouponDetail.aspx", "P_Delete"))
                    return "";
                try
                {
                    string OUTPUT = "";
                    // This is a soft delete. The coupon row keeps existing, its Deleted column
                    // becomes 1, and MAT and MBY take the server time and the current user ID.
                    // Without P_Delete, or on an error, the method returns ""; otherwise it
                    // returns the OUTPUT text from Insert.
                    VeltaVex.AlertMessage.Insert("update Coupon_CouponDetail set Deleted=1, MAT=getdate(),MBY='" + GlobalProperties.UserLogin.UserID.ToString() + "' where CouponID='" + ID.ToString() + "'", out OUTPUT);
                    return OUTPUT;
                }
                catch (Exception ex)
                {
                    Common.GlobalMethods.WriteError(ex.Message);
                    return "";
                }
            }
        }
        #endregion

    }
}
