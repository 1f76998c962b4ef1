/*
 * Backs a machine settings page. Page_Load checks the session, decodes the Navigation query value
 * and loads the caller's permission row for that navigation entry, matched by role when UserType
 * is 0 and by user otherwise. SetPermissionDetail then copies the save, update, delete and print
 * flags into hidden fields for the page script. The static web methods serve that script:
 * GetMachineDetail and GetMachineByID read View_GridMachineDetail into MachineInfo objects, Save
 * sends a machine to Pro_Machine_MachineDetail as an insert or an update, and DeleteMachine marks
 * a row as deleted. Each web method returns null when UserSession.CheckSession fails, and Save and
 * DeleteMachine also check the page's rights before writing.
 */
using AppCode.BO;
using Common;
using Database.Common;
using VeltaVex;
using Security.BusinessLogic.UserAccess;
using System;
using System.Data;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelriNo.Navigation.Machine
{
    public class MachineDetail : Page
    {
        protected HiddenField hdfmachineid;
        /// <summary>
        /// These hidden fields receive the text of the permission columns in SetPermissionDetail,
        /// so client script reads them as strings, not booleans.
        /// </summary>
        protected HiddenField hdfadd;
        protected HiddenField hdfupdate;
        protected HiddenField hdfprint;
        protected HiddenField hdfdelete;
        protected void Page_Load(object sender, EventArgs e)
        {
            // The redirect sends a caller without a session to the start page before any
            // permission lookup.
            if (!GlobalProperties.SessionView())
                Response.Redirect(ResolveClientUrl("~/Default.aspx"));
            try
            {
                // A missing Navigation key fails at ToString, and a decoded value outside the
                // Int16 range makes Convert.ToInt16 throw. Either way, control falls to the catch
                // and redirects to AccessDenied.
                int navigationID = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                DataTable dt = new DataTable();
                // UserType 0 filters by the user's RoleID. Any other value filters by the UserID
                // itself.
                if (GlobalProperties.UserLogin.UserType == 0)
                    dt = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + navigationID + " and RoleID=" + GlobalProperties.UserLogin.RoleID);
                else
                    dt = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + navigationID + " and UserID=" + GlobalProperties.UserLogin.UserID);
                // If no row matches, Rows[0] in SetPermissionDetail throws. That call logs and
                // rethrows, so the catch below turns a missing permission row into the
                // AccessDenied redirect.
                SetPermissionDetail(dt);
            }
            catch (Exception)
            {
                Response.Redirect(ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }
        /// <summary>
        /// Reads only the first row, so when several rows match, the rest are ignored.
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
                // Rethrows after logging so the caller sees the failure, and Page_Load relies on
                // this to deny access.
                throw;
            }
        }

        [WebMethod]
        public static MachineInfoList GetMachineDetail()
        {
            // A failed session returns null, while a failed query returns an empty or partly
            // filled list. The client has to treat these two results differently.
            if (!UserSession.CheckSession())
                return null;
            MachineInfoList obj = new MachineInfoList();
            try
            {
                string sqlqry = "select * from View_GridMachineDetail with (nolock)";
                DataTable dtdetail = AlertMessage.FillDataTable(sqlqry);
                // Each row becomes one MachineInfo. A DBNull in MachineID, MachineNumber,
                // IsMachinePort or Active makes Convert throw, which ends the loop early.
                for (int i = 0; i < dtdetail.Rows.Count; i++)
                {
                    MachineInfo info = new MachineInfo();
                    info.MachineID = Convert.ToInt32(dtdetail.Rows[i]["MachineID"]);
                    info.MachineNumber = Convert.ToInt32(dtdetail.Rows[i]["MachineNumber"]);
                    info.MachineCode = dtdetail.Rows[i]["MachineCode"].ToString();
                    info.MachineName = dtdetail.Rows[i]["MachineName"].ToString();
                    info.MachinePort = dtdetail.Rows[i]["MachinePort"].ToString();
                    info.BaurdRate = dtdetail.Rows[i]["BaurdRate"].ToString();
                    info.Databits = dtdetail.Rows[i]["Databits"].ToString();
                    info.Stopbits = dtdetail.Rows[i]["Stopbits"].ToString();
                    info.Handshake = dtdetail.Rows[i]["Handshake"].ToString();
                    info.Parity = dtdetail.Rows[i]["Parity"].ToString();
                    info.IPAddressNo = dtdetail.Rows[i]["IPAddressNo"].ToString();
                    info.IPPort = dtdetail.Rows[i]["IPPort"].ToString();
                    info.IsMachinePort = Convert.ToBoolean(dtdetail.Rows[i]["IsMachinePort"]);
                    info.TransferType = dtdetail.Rows[i]["TransferType"].ToString();
                    info.Active = Convert.ToBoolean(dtdetail.Rows[i]["Active"]);
                    obj.Add(info);
                }
                return obj;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                // Returns the list built before the failure, so rows read before a bad row still
                // reach the client.
                return obj;
            }
        }

        [WebMethod]
        public static MachineInfo GetMachineByID(int ID)
        {
            if (!UserSession.CheckSession())
                return null;
            MachineInfo obj = new MachineInfo();
            try
            {
                // ID is an int, so the concatenation can only add a number to the filter.
                string sqlqry = "select * from View_GridMachineDetail with (nolock) where MachineID=" + ID;
                DataTable dtdetail = AlertMessage.FillDataTable(sqlqry);
                // Every matching row overwrites the same object, so the last row wins. When no row
                // matches, the MachineInfo is returned just as it was constructed.
                for (int i = 0; i < dtdetail.Rows.Count; i++)
                {                    
                    obj.MachineID = Convert.ToInt32(dtdetail.Rows[i]["MachineID"]);
                    obj.MachineNumber = Convert.ToInt32(dtdetail.Rows[i]["MachineNumber"]);
                    obj.MachineCode = dtdetail.Rows[i]["MachineCode"].ToString();
                    obj.MachineName = dtdetail.Rows[i]["MachineName"].ToString();
                    obj.MachinePort = dtdetail.Rows[i]["MachinePort"].ToString();
                    obj.BaurdRate = dtdetail.Rows[i]["BaurdRate"].ToString();
                    obj.Databits = dtdetail.Rows[i]["Databits"].ToString();
                    obj.Stopbits = dtdetail.Rows[i]["Stopbits"].ToString();
                    obj.Handshake = dtdetail.Rows[i]["Handshake"].ToString();
                    obj.Parity = dtdetail.Rows[i]["Parity"].ToString();
                    obj.IPAddressNo = dtdetail.Rows[i]["IPAddressNo"].ToString();
                    obj.IPPort = dtdetail.Rows[i]["IPPort"].ToString();
                    obj.IsMachinePort = Convert.ToBoolean(dtdetail.Rows[i]["IsMachinePort"]);
                    obj.TransferType = dtdetail.Rows[i]["TransferType"].ToString();
                    obj.Active = Convert.ToBoolean(dtdetail.Rows[i]["Active"]);                   
                }
                return obj;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return obj;
            }
        }

        [WebMethod]
        public static MessageDetail Save(MachineInfo obj)
        {
            // The message is built first but is not used when the session check fails, because
            // that path returns null.
            MessageDetail msg = new MessageDetail();
            if (!UserSession.CheckSession())
                return null;
            // MachineID 0 marks a new machine, which needs P_Save. Any other ID is an edit and
            // needs P_Update. A refused right returns an empty MessageName with no database call.
            if (!UserSession.HasRight("Navigation/Machine/MachineDetail.aspx", obj.MachineID == 0 ? "P_Save" : "P_Update"))
            {
                msg.MessageName = "";
                return msg;
            }
            try
            {
                ParameterList objList = new ParameterList();
                string dbName = "Pro_Machine_MachineDetail";
                objList.Add(new SQLParameter("@MachineID", obj.MachineID));
                // @MachineID must stay the first parameter, because the procedure's written-back
                // value is read from index 0 after the call.
                objList[0].ParameterDirection = ParameterDirection.InputOutput;
                objList.Add(new SQLParameter("@MachineNumber", obj.MachineNumber));
                objList.Add(new SQLParameter("@MachineCode", obj.MachineCode));
                objList.Add(new SQLParameter("@MachineName", obj.MachineName));
                objList.Add(new SQLParameter("@MachinePort", obj.MachinePort));
                objList.Add(new SQLParameter("@BaurdRate", obj.BaurdRate));
                objList.Add(new SQLParameter("@Databits", obj.Databits));
                objList.Add(new SQLParameter("@Stopbits", obj.Stopbits));
                objList.Add(new SQLParameter("@Handshake", obj.Handshake));
                objList.Add(new SQLParameter("@Parity", obj.Parity));
                objList.Add(new SQLParameter("@IPAddressNo", obj.IPAddressNo));
                objList.Add(new SQLParameter("@IPPort", obj.IPPort));
                objList.Add(new SQLParameter("@IsMachinePort", obj.IsMachinePort));
                objList.Add(new SQLParameter("@TransferType", obj.TransferType));
                objList.Add(new SQLParameter("@Active", obj.Active));
                objList.Add(new SQLParameter("@LoginID", GlobalProperties.UserLogin.UserID));
                if (obj.MachineID == 0)
                    objList.Add(new SQLParameter("@Action", "I"));
                else
                    objList.Add(new SQLParameter("@Action", "U"));
                Database.DatabaseHelper.ExecuteQuery.ExecuteNonQuery(dbName, objList, 0);
                // MessageID takes whatever the procedure wrote back into @MachineID.
                msg.MessageID = Convert.ToInt32(objList[0].ParameterValue);
                // The text depends on the MachineID that came in, not on the value the procedure
                // wrote back.
                if (obj.MachineID == 0)
                    msg.MessageName = "Save Done";
                else
                    msg.MessageName = "Modify Done";
                return msg;
            }
            catch (Exception ex)
            {
                // An empty MessageName is the failure signal here, the same as the refused-right
                // case above.
                msg.MessageName = "";
                GlobalMethods.WriteError(ex.Message);
                return msg;
            }
        }

        [WebMethod]
        public static MessageDetail DeleteMachine(int ID)
        {
            if (!UserSession.CheckSession())
                return null;
            MessageDetail msg = new MessageDetail();
            // A refused delete right returns the message with its default fields, and unlike Save
            // it sets no MessageName.
            if (!UserSession.HasRight("Navigation/Machine/MachineDetail.aspx", "P_Delete"))
                return msg;
            try
            {
                string saveOutput = "";
                // The row is not removed. It is flagged Deleted=1, with MAT set to the server time
                // and MBY set to the user. The saveOutput text is not inspected.
                AlertMessage.Insert("update Machine_Machinedetail set Deleted=1,MAT=getdate(),MBY='" + GlobalProperties.UserLogin.UserID + "' where MachineID=" + ID, out saveOutput);
                // Success is reported whenever Insert does not throw, whether or not any row
                // matched ID.
                msg.MessageID = 1;
                msg.MessageName = "Work Done";
                return msg;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return msg;
            }
        }
    }
}
