/*
 * Pairs a display name with a team repository, so a combo box can show the name while the chosen
 * entry still carries its repository. Both values are fixed when it is constructed.
 */
namespace com.ibm.team.scm.ui.util
{
    using System;
    using com.ibm.team.repository.common;

    public class ComboBox_RepositorySourceItem
    {
        private String name;
        private ITeamRepository handle;

        public ComboBox_RepositorySourceItem(String name,ITeamRepository handle)
        {
            this.name = name;
            this.handle = handle;
        }

        public String Name
        {
            get { return name; }
        }

        public ITeamRepository Handle
        {
            get { return handle; }
        }
    }
}
