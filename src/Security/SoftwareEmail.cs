/*
 * Sends email and SMS messages using delivery settings read from the database, and records send
 * outcomes through stored procedures. Each sender except SendPasswordToEmail first looks in
 * Common.GlobalProperties.SettingDetail for an active entry with its code (EMAIL, FMAIL or SMS)
 * and does nothing when none exists. The ordinary mail senders take the first default, active,
 * non-deleted Email_EmailSetting row for the sender address, SMTP host, port and login. SENDSMS
 * fills a URL template from SMS_SMSSetting. The send methods catch their failures and turn them
 * into return codes or log entries.
 */
using System;
using System.Linq;
using System.Net.Mail;
using System.Net.NetworkInformation;
using Security;
using System.Net;
using System.Web;
using System.IO;
using System.Data.SqlClient;
using Database.DatabaseHelper;
using Database.Common;
using System.Data;
using AppCode.BO;

using System.Security.Cryptography;


namespace Security
{
    /// <summary>
    /// This class will validate the software by sending the authorize email to the admin email
    /// and sends the Email and SMS of the application.
    /// </summary>
    public class SoftwareEmail
    {
        /// <summary>
        /// This function is used to send the Email with the proper attactment
        /// </summary>
        /// <param name="Email"></param>
        /// <param name="Subject"></param>
        /// <param name="Body"></param>
        /// <param name="path"></param>
        public static int SendEmailWithAttatchment(string email,string subject, string Body, string path)
        {
            try
            {
                bool emailactive = false;
                // The query keeps only active EMAIL settings, so the loop sets emailactive to true
                // when at least one such setting exists and leaves it false otherwise.
                var errr = from o in Common.GlobalProperties.SettingDetail
                           where o.SettingCode == "EMAIL" && o.Active == true
                           select o;
                foreach (SettingInfo im in errr)
                    emailactive = im.Active;

                if (emailactive)
                {
                    
                    // With no matching row, Rows[0] throws, and the catch turns that into a return
                    // value of 0.
                    string qry = "select top 1 * from Email_EmailSetting where Deleted=0 and Active=1 and IsDefault=1";
                    DataTable dtb = VeltaVex.AlertMessage.FillDataTable(qry);
                    // The default row's EmailID serves as both the From address and the SMTP user
                    // name.
                    string emailFrom = dtb.Rows[0]["EmailID"].ToString();
                    MailMessage mailMessage = new MailMessage();
                    mailMessage.From = new MailAddress(emailFrom);
                    mailMessage.To.Add(email);
                    mailMessage.Subject = subject;
                    mailMessage.Body = Body;
                    // The attachment is built from the file at path, so a missing or unreadable
                    // file raises an exception, here or at Send, and the method returns 0 without
                    // sending.
                    Attachment attachment = new Attachment(path);
                    mailMessage.Attachments.Add(attachment);
                    mailMessage.IsBodyHtml = true;
                   
                    SmtpClient smtpClient = new SmtpClient();
                    smtpClient.Host = dtb.Rows[0]["SMTP"].ToString();
                    System.Net.NetworkCredential basicCredential = new
                    System.Net.NetworkCredential();
                    basicCredential.UserName = dtb.Rows[0]["EmailID"].ToString();
                    basicCredential.Password = dtb.Rows[0]["Password"].ToString();
                    // UseDefaultCredentials is set before Credentials because changing it
                    // afterwards would replace the credentials just assigned.
                    smtpClient.UseDefaultCredentials = false;
                    smtpClient.Credentials = basicCredential;
                    // Port is stored as text; a value that is not a whole number throws
                    // FormatException, giving 0.
                    smtpClient.Port = Convert.ToInt32(dtb.Rows[0]["Port"].ToString());
                    smtpClient.EnableSsl = true;
                    smtpClient.Send(mailMessage);
                 
                    // 1 is returned only after Send completes; Send blocks until the SMTP exchange
                    // finishes or fails.
                    return 1;
                }
                // 0 means either that mail is switched off in the settings or that an exception
                // occurred; the caught exception is not logged.
                return 0;
            }
            catch (Exception ex) {
                return 0;
            }

        }
        /// <summary>
        /// This function is used to send the Email without the proper attactment
        /// </summary>
        /// <param name="Email"></param>
        /// <param name="Subject"></param>
        /// <param name="Body"></param>
        /// <param name="ID"></param>
        public static int SendEmailWithoutAttatchment(string email, string subject, string Body,int ID=0)
        {
            try
            {
                bool emailactive = false;
                var errr = from o in Common.GlobalProperties.SettingDetail
                           where o.SettingCode == "EMAIL" && o.Active == true
                           select o;
                foreach (SettingInfo im in errr)
                    emailactive = im.Active;

                if (emailactive)
                {

                    string qry = "select top 1 * from Email_EmailSetting where Deleted=0 and Active=1 and IsDefault=1";
                    DataTable dtb = VeltaVex.AlertMessage.FillDataTable(qry);
                    string emailFrom = dtb.Rows[0]["EmailID"].ToString();
                    MailMessage mailMessage = new MailMessage();
                    mailMessage.From = new MailAddress(emailFrom);
                    mailMessage.To.Add(email);
                    mailMessage.Subject = subject;
                    mailMessage.Body = Body;
                    mailMessage.IsBodyHtml = true;
                    
                    SmtpClient smtpClient = new SmtpClient();
                    smtpClient.Host = dtb.Rows[0]["SMTP"].ToString();
                    System.Net.NetworkCredential basicCredential = new
                    System.Net.NetworkCredential();
                    basicCredential.UserName = dtb.Rows[0]["EmailID"].ToString();
                    basicCredential.Password = dtb.Rows[0]["Password"].ToString();
                    smtpClient.UseDefaultCredentials = false;
                    smtpClient.Credentials = basicCredential;
                    smtpClient.Port = Convert.ToInt32(dtb.Rows[0]["Port"].ToString());
                    smtpClient.EnableSsl = true;
                    smtpClient.Send(mailMessage);
                }
                // Unlike the attachment variant, this returns 1 even when the EMAIL setting is off
                // and nothing was sent, so only 0 signals anything.
                return 1;
            }
            catch (Exception ex)
            {
                return 0;
            }
           

        }
        /// <summary>
        /// This function is used to send the software authentication email , it has been executed at the time development
        /// </summary>
        /// <param name="MachineName"></param>
        public static void SendSoftwareMail(string MachineName)
        {
            try
            {
                bool emailactive = false;
                // This mail is governed by the FMAIL setting code, separate from the EMAIL switch
                // used for ordinary messages.
                var errr = from o in Common.GlobalProperties.SettingDetail
                           where o.SettingCode == "FMAIL" && o.Active == true
                           select o;
                foreach (SettingInfo im in errr)
                    emailactive = im.Active;

                if (emailactive)
                {
                    MailMessage mailMessage = new MailMessage();
                    mailMessage.From = new MailAddress("licence@mail.example");
                    mailMessage.To.Add("licence@mail.example");
                    mailMessage.Subject = "Security Software Authentication";

                    // Joins the domain, system folder, OS version, machine name, working folder
                    // and platform with hyphens, then encodes the result with Encryption.Encode.
                    string softwarePath = Environment.UserDomainName + "-" + Environment.SystemDirectory + "-" + Environment.OSVersion.VersionString + "-" + Environment.MachineName + "-" + Environment.CurrentDirectory + "-" + Environment.OSVersion.Platform.ToString();
                    softwarePath = Encryption.Encode(softwarePath);

                    // Decoding the encoded value again means the body carries both the readable
                    // text and its encoded form.
                    string removeEncoded = Encryption.Decode(softwarePath);
                    mailMessage.Body = "*****************Machine Name :<h1> " + MachineName + "</h1>  ***********************Decode" + removeEncoded + "<br/>Encode" + softwarePath;
                    mailMessage.IsBodyHtml = true;
                    SmtpClient smtpClient = new SmtpClient();
                    smtpClient.Host = "smtp.gmail.com";
                    System.Net.NetworkCredential basicCredential = new
                    System.Net.NetworkCredential("licence@mail.example", "SMTP_PASSWORD_PLACEHOLDER");
                    // Credentials is assigned after UseDefaultCredentials is turned on, so the
                    // explicit account still replaces the process identity.
                    smtpClient.UseDefaultCredentials = true;
                    smtpClient.Credentials = basicCredential;
                    smtpClient.Port = 587;
                    smtpClient.EnableSsl = true;
                    smtpClient.Send(mailMessage);
                }

            }
            catch (Exception ex) { Common.GlobalMethods.WriteError(ex.Message); }
        }
        /// <summary>
        /// This function send the SMS to patient after successful validation of billing/Lab etc  ,mobileno,message etc parameter
        /// </summary>
        /// <param name="MobileNo"></param>
        /// <param name="Message"></param>
        /// <param name="Linkdetail"></param>
        /// <returns></returns>
        public static bool SENDSMS(string MobileNo, string Message,string Linkdetail)
        {
            bool IsValid = false;
            try {
                // SMS sending is governed by the SMS setting code; when no such setting is active,
                // no request is made.
                bool smsactive = false;
                var errr = from o in Common.GlobalProperties.SettingDetail
                           where o.SettingCode == "SMS" && o.Active == true
                           select o;
                foreach (SettingInfo im in errr)
                    smsactive = im.Active;

                if (smsactive)
                {
                    string qry = "select top 1 * from SMS_SMSSetting where Deleted=0 and Active=1 and IsDefault=1";
                    DataTable dtb = VeltaVex.AlertMessage.FillDataTable(qry);
                    string SenderID = dtb.Rows[0]["SenderID"].ToString();
                    string UserName = dtb.Rows[0]["APIUserName"].ToString();
                    string Password = dtb.Rows[0]["APIPassword"].ToString();
                    string URL = dtb.Rows[0]["URL"].ToString();
                    string APIParameter = dtb.Rows[0]["URLParameter"].ToString();
                    string Success_Code = dtb.Rows[0]["SuccessCode"].ToString();
                    // Each placeholder in the URLParameter template is replaced by its
                    // percent-escaped value. For example, @MESSAGE with Message "Bill paid" and
                    // Linkdetail " ok" becomes Bill%20paid%20ok. The filled template is then
                    // appended to URL as it stands.
                    string finalurl = APIParameter.Replace("@USERNAME", Uri.EscapeDataString(UserName)).Replace("@PASSWORD", Uri.EscapeDataString(Password)).Replace("@SENDERID", Uri.EscapeDataString(SenderID)).Replace("@TO", Uri.EscapeDataString(MobileNo)).Replace("@MESSAGE", Uri.EscapeDataString(Message + Linkdetail));
                   
                        // GetResponse sends a GET request and blocks. A 4xx or 5xx status raises
                        // WebException, which ends in a false result.
                        System.Net.HttpWebResponse HttpResult = (HttpWebResponse)WebRequest.Create(URL + finalurl).GetResponse();
                        System.IO.Stream Street = HttpResult.GetResponseStream();
                        System.IO.StreamReader StrResult = new System.IO.StreamReader(Street);
                        var resultcheck = StrResult.ReadToEnd();
                        // Success is judged only by whether the response text contains the
                        // configured SuccessCode anywhere, not by the HTTP status.
                        if (resultcheck.Contains(Success_Code))
                            IsValid = true;
                        HttpResult.Close();
                        Street.Close();
                        StrResult.Close();
                    
                    
                    
                }

                // False covers both an SMS switch that is off and a gateway reply without the
                // success code.
                return IsValid;
                
            }

            catch (Exception ex) { return false; }
        }
        /// <summary>
        /// This Function send the Email of the UserName and password to the defined email address.
        /// </summary>
        /// <param name="Email"></param>
        /// <param name="Subject"></param>
        /// <param name="Body"></param>
        /// <returns></returns>
        public static int SendPasswordToEmail(string email, string subject, string Body)
        {
            try
            {
                // No setting switch is checked here, unlike the other mail senders, so a message
                // is attempted whenever a default email setting row exists.
                string qry = "select top 1 * from Email_EmailSetting where Deleted=0 and Active=1 and IsDefault=1";
                DataTable dtb = VeltaVex.AlertMessage.FillDataTable(qry);
                string emailFrom = dtb.Rows[0]["EmailID"].ToString();
                MailMessage mailMessage = new MailMessage();
                mailMessage.From = new MailAddress(emailFrom);
                mailMessage.To.Add(email);
                mailMessage.Subject = subject;
                mailMessage.Body = Body;
                mailMessage.IsBodyHtml = true;
                SmtpClient smtpClient = new SmtpClient();

                smtpClient.Host = dtb.Rows[0]["SMTP"].ToString();
                
                System.Net.NetworkCredential basicCredential = new
                System.Net.NetworkCredential();
                basicCredential.UserName = dtb.Rows[0]["EmailID"].ToString();
                basicCredential.Password = dtb.Rows[0]["Password"].ToString();
                // UseDefaultCredentials is turned on, but Credentials is assigned next, which
                // replaces the default credentials with the stored account.
                smtpClient.UseDefaultCredentials = true;
                smtpClient.Credentials = basicCredential;
                smtpClient.Port = Convert.ToInt32(dtb.Rows[0]["Port"].ToString());
                smtpClient.EnableSsl = true;
                smtpClient.Send(mailMessage);
                return 1;
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        /// <summary>
        /// Stores one email send record through Pro_Email_SendMailDetail. Returns null when
        /// CheckSession fails, and otherwise an empty string whether or not the insert succeeded.
        /// </summary>
        public static string SaveEmailDetail(EmailSendDetail obj)
        {

            MessageDetail objmessage = new MessageDetail();
            // The session check runs outside the try block, so an exception from it reaches the
            // caller instead of being logged.
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;

            try
            {
                ParameterList lstParam = new ParameterList();
                string actionname = "Pro_Email_SendMailDetail";
                lstParam.Add(new SQLParameter("@ESID", obj.ESID));
                // @ESID must stay the first parameter, because it is marked InputOutput by index 0
                // and the value the procedure writes back is read from the same index after the
                // call.
                lstParam[0].ParameterDirection = ParameterDirection.InputOutput;
                lstParam.Add(new SQLParameter("@EmailStatus", obj.EmailStatus));
                lstParam.Add(new SQLParameter("@EmailSuccessCount", obj.EmailSuccessCount));
                lstParam.Add(new SQLParameter("@EmailFailCount", obj.EmailFailCount));
                lstParam.Add(new SQLParameter("@Message", obj.Message));
                lstParam.Add(new SQLParameter("@EmailID", obj.EmailID));
                lstParam.Add(new SQLParameter("@Subject", obj.Subject));
                lstParam.Add(new SQLParameter("@Detail", obj.Detail));
                lstParam.Add(new SQLParameter("@Attatchment", obj.Attatchment));
                // The login ID comes from the shared Common.GlobalProperties.UserLogin, not from
                // obj.
                lstParam.Add(new SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                lstParam.Add(new SQLParameter("@Action", "I"));
                ExecuteQuery.ExecuteNonQuery(actionname, lstParam, (int)Actions.Insert);
                objmessage.MessageID = Convert.ToInt32(lstParam[0].ParameterValue);
                return "";
            }
            catch (Exception ex)
            {
                objmessage.MessageName = "";
                // Errors are logged by message text only, and the empty-string return matches the
                // success case.
                Common.GlobalMethods.WriteError(ex.Message);
                return "";
            }
        }

        /// <summary>
        /// Mirrors SaveEmailDetail for SMS records, calling Pro_SMS_SendSMSDetail with the same
        /// null, empty-string and logging rules.
        /// </summary>
        public static string SaveSMSDetail(SMSReportingDetail obj)
        {

            MessageDetail objmessage = new MessageDetail();
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;

            try
            {
                ParameterList lstParam = new ParameterList();
                string actionname = "Pro_SMS_SendSMSDetail";
                lstParam.Add(new SQLParameter("@SSID", obj.SSID));
                // @SSID is the InputOutput parameter at index 0 and is read back after the call,
                // so new parameters must be added after it.
                lstParam[0].ParameterDirection = ParameterDirection.InputOutput;
                lstParam.Add(new SQLParameter("@SMSStatus", obj.SMSStatus));
                lstParam.Add(new SQLParameter("@SuccessCount", obj.SuccessCount));
                lstParam.Add(new SQLParameter("@FailCount", obj.FailCount));
                lstParam.Add(new SQLParameter("@Message", obj.Message));
                lstParam.Add(new SQLParameter("@Mobile", obj.Mobile));
                lstParam.Add(new SQLParameter("@Detail", obj.Detail));
                lstParam.Add(new SQLParameter("@LinkDetail", obj.LinkDetail));
                lstParam.Add(new SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                lstParam.Add(new SQLParameter("@Action", "I"));
                ExecuteQuery.ExecuteNonQuery(actionname, lstParam, (int)Actions.Insert);
                objmessage.MessageID = Convert.ToInt32(lstParam[0].ParameterValue);
                return "";
            }
            catch (Exception ex)
            {
                objmessage.MessageName = "";
                // As with the email record, a failure is only logged, and the caller receives the
                // same empty string as on success.
                Common.GlobalMethods.WriteError(ex.Message);
                return "";
            }
        }
    }
}
