/*
 * Names a list of Messages for passing several messages together.
 */
using System.Collections.Generic;

namespace Security.BusinessObjects
{
    public class MessagesList: List<Messages>
    {
    }
}
