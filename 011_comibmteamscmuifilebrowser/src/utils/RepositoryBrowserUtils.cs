/*
 * Holds one static method taking a Workspace; its empty body returns immediately without effect.
 */
using com.ibm.team.scm;
using System.Windows.Forms;

namespace com.ibm.team.scm.ui.filebrowser.utils
{
    class RepositoryBrowserUtils
    {
        public static void PickRepositoryFile(Workspace workspcae)
        {
        }
    }
}
