/*
 * Holds one chat message in the shape that ChatDetail's BindOnlineMessage fills, plus a typed list
 * of them that it returns.
 */
namespace AppCode.BO
{
    using System.Collections.Generic;

    public class ChatInfoDetail
    {
        public int MessageID { get; set; }
        public string Message { get; set; }
        public string MessageDate { get; set; }
        public string Photo { get; set; }
        public string MessageStatus { get; set; }
    }
    public class ChatInfoDetailList : List<ChatInfoDetail>
    { }
}
