/*
 * Exposes one shared static string-to-string dictionary that any code may read or modify directly.
 */
using System.IO.IsolatedStorage;
using System.Web;
using System.Collections.Generic;
using System.Windows.Forms;


namespace com.ibm.team.filesystem.ui.util
{
    public class ChangeRequestCookieMap
    {

        public static Dictionary<string, string> map = new Dictionary<string, string>();
    }
}
