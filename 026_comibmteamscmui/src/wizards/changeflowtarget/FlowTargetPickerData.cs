namespace com.ibm.team.scm.ui.wizards.changeflowtarget
{
    public class FlowTargetPickerData
    {
    }
}
