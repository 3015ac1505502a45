namespace com.ibm.team.scm.ui.usercontrols
{
    public class ConfirmOverwriteContent : System.Windows.Controls.UserControl { }
}
