/*
 * Holds one page title string as a static readonly field.
 */
namespace Common
{
   public class PageTitle
    {
       public PageTitle()
       {

       }

       public static readonly string XYLO_HOME = " WELCOME";
    }
}
