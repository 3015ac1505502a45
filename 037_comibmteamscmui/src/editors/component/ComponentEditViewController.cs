namespace com.ibm.team.scm.ui.editors.component
{
    public class ComponentEditViewController
    {
    }
}
