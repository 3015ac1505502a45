/*
 * Holds process-wide static services for the SCM client UI: a load helper and a file-open utility.
 * The load helper is created lazily as a default implementation on first read unless a setter has
 * supplied one. The file-open utility has no default and stays null until something assigns it.
 */
namespace com.ibm.team.scm.ui
{
    public class ScmClientUIEnvironment
    {
        private static com.ibm.team.scm.ui.wizards.loadrepositoryworkspace.IScmClientLoadHelper
            loadHelper;
        private static IFileOpenUtility fileOpenUtility;

        public static com.ibm.team.scm.ui.wizards.loadrepositoryworkspace.IScmClientLoadHelper
                    CurrentClientLoadHelper
        {
            get
            {
                // Assigning null through the setter makes the next read create and keep a fresh
                // default instance.
                if (loadHelper == null)
                {
                    loadHelper = new com.ibm.team.scm.ui.wizards.loadrepositoryworkspace.DefaultScmClientLoadHelper
                        ();
                }
                return loadHelper;
            }
            set
            {
                loadHelper = value;
            }
        }

        public static IFileOpenUtility CurrentFileOpenUtility
        {
            get
            {
                return fileOpenUtility;
            }
            set
            {
                fileOpenUtility = value;
            }
        }
    }
}
