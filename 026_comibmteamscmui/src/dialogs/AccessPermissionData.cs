namespace com.ibm.team.scm.ui.dialogs
{
    public class AccessPermissionData
    {
    }
}
