/*
 * Shows a status text in a Label and colours it by message type: black for Normal and Success, red
 * for Critical and Failure.
 */
using System;
using System.Web.UI.WebControls;

namespace Common
{
    public class Message
    {
        public static void ShowMessage(Label controlMessage, String message, MessageType msgType)
        {
            controlMessage.Text = message;

            // A type that matches no case keeps the label's current ForeColor, which may be left
            // over from an earlier message.
            switch (msgType)
            {
                case MessageType.Normal:
                    controlMessage.ForeColor = System.Drawing.Color.Black;
                    break;
                case MessageType.Success:
                    controlMessage.ForeColor = System.Drawing.Color.Black;
                    break;
                case MessageType.Critical:
                    controlMessage.ForeColor = System.Drawing.Color.Red;
                    break;
                case MessageType.Failure:
                    controlMessage.ForeColor = System.Drawing.Color.Red;
                    break;
            }
        }
    }
}
