/*
 * Backs a chat page. Page_Load checks the session and loads the caller's permission flags for the
 * decoded navigation ID. Three web methods, each gated by UserSession.CheckSession, list online
 * users, load a two-person conversation and store a new message. Every web method returns null
 * when the session check fails or any exception is thrown, so the client must treat null as
 * failure.
 */
namespace SelriNo.Navigation.Chat
{
    using Common;
    using AppCode.BO;
    using System;
    using System.Data;
    using System.Web.Services;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using VeltaVex;
    using static Security.Encryption;
    using System.Globalization;
    using Security.BusinessLogic.UserAccess;

    public class ChatDetail : Page
    {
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
                // A missing or out-of-range Navigation value throws and ends in the access-denied
                // redirect, the same as a user with no permission row.
                int nId = Convert.ToInt16(Decode(Request.QueryString["Navigation"].ToString()));
                DataTable navigationAuthority;

                if (GlobalProperties.UserLogin.UserType == 0)
                    navigationAuthority = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + nId.ToString() + " and RoleID=" + GlobalProperties.UserLogin.RoleID.ToString());
                else
                    navigationAuthority = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + nId.ToString() + " and UserID=" + GlobalProperties.UserLogin.UserID.ToString());

                SetPermissionDetail(navigationAuthority);
            }
            catch (Exception ex)
            {
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }

        /// <summary>
        /// Uses only the first permission row. An empty table makes Rows[0] throw, and the error is
        /// logged, rethrown and turned into a redirect by Page_Load.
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

        #region Common Function

        [WebMethod]
        public static UserInfoList BindOnlineUser(string Username)
        {
            if (!UserSession.CheckSession()) return null;

            try
            {
                UserInfoList liUserInfo = new UserInfoList();
                string CommandText = "";
                // An empty Username lists every online user except the caller. Any other value
                // adds a LIKE filter with single quotes doubled, so a'b becomes a''b in the SQL
                // text. A null Username skips the first branch but puts nothing between the
                // percent signs, so it also matches every name.
                if (Username == "")
                    CommandText = "select * from View_OnlineChatUser with (nolock) where UserID<>'" + GlobalProperties.UserLogin.UserID.ToString() + "'";
                else
                    CommandText = "select * from View_OnlineChatUser with (nolock) where Username like '%" + Username?.Replace("'", "''") + "%' and  UserID<>'" + GlobalProperties.UserLogin.UserID.ToString() + "'";
                DataTable liDataTable = AlertMessage.FillDataTable(CommandText);
                for (int i = 0; i < liDataTable.Rows.Count; i++)
                {
                    UserInfo uInfo = new UserInfo();
                    uInfo.UserID = Convert.ToInt32(liDataTable.Rows[i]["UserID"]);
                    uInfo.UserName = liDataTable.Rows[i]["UserName"].ToString();
                    uInfo.RoleName = liDataTable.Rows[i]["RoleName"].ToString();
                    uInfo.LastLogin = liDataTable.Rows[i]["OnlineTime"].ToString();
                    uInfo.Photo = liDataTable.Rows[i]["Photo"].ToString();
                    uInfo.Active = Convert.ToBoolean(liDataTable.Rows[i]["Active"]);
                    liUserInfo.Add(uInfo);
                }
                return liUserInfo;
            }
            catch (Exception ex)
            {
                return null;
            }

        }

        [WebMethod]
        public static ChatInfoDetailList BindOnlineMessage(int UserID)
        {
            if (!UserSession.CheckSession()) return null;

            try
            {
                ChatInfoDetailList liChatInfo = new ChatInfoDetailList();
                // AND binds tighter than OR, so the filter selects messages in both directions
                // between the caller and UserID. The computed sender column is S when the caller
                // sent the message and F otherwise, and it becomes MessageStatus.
                string CommandText = "select * ,(case when (senderid=" + GlobalProperties.UserLogin.UserID.ToString() + ") then 'S' else 'F' end) as sender   from View_ChatMessageDetail with (nolock) " +
                                     "where SenderID=" + UserID.ToString() + " and ReceiveID=" + GlobalProperties.UserLogin.UserID.ToString() + " or SenderID=" + GlobalProperties.UserLogin.UserID.ToString() + " and ReceiveID=" + UserID.ToString() + " order by MessageID asc";
                DataTable liDataTable = AlertMessage.FillDataTable(CommandText);
                // Rows become ChatInfoDetail items in MessageID order, and the MessageName column
                // feeds Message.
                for (int i = 0; i < liDataTable.Rows.Count; i++)
                {
                    ChatInfoDetail cInfo = new ChatInfoDetail();
                    cInfo.MessageID = Convert.ToInt32(liDataTable.Rows[i]["MessageID"]);
                    cInfo.Message = liDataTable.Rows[i]["MessageName"].ToString();
                    cInfo.MessageDate = liDataTable.Rows[i]["MessageDate"].ToString();
                    cInfo.Photo = liDataTable.Rows[i]["Photo"].ToString();
                    cInfo.MessageStatus = liDataTable.Rows[i]["sender"].ToString();
                    liChatInfo.Add(cInfo);
                }
                return liChatInfo;
            }
            catch (Exception ex)
            {
                return null;
            }

        }

        [WebMethod]
        public static string savemessage(string Message, int UserID)
        {
            if (!UserSession.CheckSession()) return null;

            try
            {
                string outputid = "";
                // The message text has its single quotes doubled. The current time is cut to whole
                // seconds by the format round trip and written as yyyyMMdd HH:mm:ss with the
                // invariant culture.
                string qry =  "insert into Chat_OnlineMessageDetail (MessageName,MessageDate) values('"+Message?.Replace("'", "''")+"','"+DateTime.ParseExact(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"), "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture).ToString("yyyyMMdd HH:mm:ss", CultureInfo.InvariantCulture)+"')";

                // The new message's ID is read back with SCOPE_IDENTITY() in the same batch as the
                // insert, so it is the ID of this message.
                string Messageid;
                AlertMessage.Insert(qry + "; select cast(SCOPE_IDENTITY() as int)", out outputid, out Messageid);
                // A second row links the new MessageID to UserID as receiver and to the caller as
                // sender. If this call throws after the first insert, the message row stays
                // without a link and the method returns null.
                AlertMessage.Insert("insert into Chat_OnlineUserMessageDetail (MessageID,ReceiveID,SenderID) values('"+Messageid+"','"+UserID.ToString()+"','"+GlobalProperties.UserLogin.UserID.ToString()+"')",out outputid);
                // The result is the out value of the link insert, not the new message ID.
                return outputid;
            }
            catch (Exception ex)
            {
                return null;
            }

        }
        #endregion
    }
}
