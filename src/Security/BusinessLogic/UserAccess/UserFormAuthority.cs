/*
 * Builds one user's rights on one form by copying five flags from a FormAuthority lookup, and
 * sends the current web request to /Default.aspx when the user holds none of them.
 */
using System;

namespace Security.BusinessLogic.UserAccess
{
    public class UserFormAuthority : BusinessObjects.FormAuthority
    {
        public UserFormAuthority(int userID, short formID)
        {
            try
            {
                // Field initializers run before the constructor body, so the lookup object already
                // exists here.
                BusinessObjects.FormAuthority objFormAuthority = oBLFormAuthority.GetFormAuthority(userID, formID);
                if (objFormAuthority != null)
                {
                    this.CanAdd = objFormAuthority.CanAdd;
                    this.CanDelete = objFormAuthority.CanDelete;
                    this.CanModify = objFormAuthority.CanModify;
                    this.CanPrint = objFormAuthority.CanPrint;
                    this.CanBrowse = objFormAuthority.CanBrowse;
                }
                else
                {
                    // A missing record counts as holding no rights at all, which triggers the
                    // redirect below.
                    this.CanAdd = this.CanDelete = this.CanModify = this.CanPrint = this.CanBrowse = false;
                }

                // This runs inside the constructor, so it needs a live HttpContext, and the
                // one-argument Redirect ends the response.
                if (!this.CanAdd && !this.CanDelete && !this.CanModify && !this.CanPrint && !this.CanBrowse)
                    System.Web.HttpContext.Current.Response.Redirect("/Default.aspx");

            }
            catch (Exception)
            {
                throw;
            }

        }
        FormAuthority oBLFormAuthority = new FormAuthority();



    }
}
