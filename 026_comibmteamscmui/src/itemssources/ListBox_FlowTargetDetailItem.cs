namespace com.ibm.team.scm.ui.itemssources
{
    public class ListBox_FlowTargetDetailItem
    {
    }
}
