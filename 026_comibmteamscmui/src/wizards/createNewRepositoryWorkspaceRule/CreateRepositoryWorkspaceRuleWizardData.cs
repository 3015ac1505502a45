using com.ibm.team.scm.ui.wizards.newrepositoryworkspace;

namespace com.ibm.team.scm.ui.wizards.createNewRepositoryWorkspaceRule
{
    /// <summary>
    /// The data of the wizard that makes a rule for creating repository workspaces: like the
    /// new workspace wizard's, a seed stream is required to go on.
    /// </summary>
    public class CreateRepositoryWorkspaceRuleWizardData : NewWorkspaceWizardData
    {
    }
}
