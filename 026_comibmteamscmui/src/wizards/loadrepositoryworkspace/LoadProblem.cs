namespace com.ibm.team.scm.ui.wizards.loadrepositoryworkspace
{
    public class LoadProblem
    {
    }
}
