/*
 * Names a list of MainMenu, one element per top-level menu entry.
 */
using System.Collections.Generic;

namespace Security.BusinessObjects
{
    public class MainMenuList : List<MainMenu>
    {
    }
}
