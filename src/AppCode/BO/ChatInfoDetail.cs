/*
 * Carries a message's ID, text, date, photo and status, with the date and status kept as strings,
 * plus a List-based collection of such messages.
 */
using AppCode.BO;
using System.Collections.Generic;
using System.Web;
namespace AppCode.BO
{
    public class ChatInfoDetail
    {
        public int MessageID { get; set; }
        public string Message { get; set; }
        public string MessageDate { get; set; }
        public string Photo { get; set; }
        public string MessageStatus { get; set; }
    }
    public class ChatInfoDetailList : List<ChatInfoDetail>
    {

    }
}
