/*
 * Names a list of Form, used as the sub-menu of a main menu entry.
 */
using System.Collections.Generic;

namespace Security.BusinessObjects
{
    public class FormList : List<Form>
    {
    }
}
