using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.wizards;
using com.ibm.team.repository.common;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.process.client;
using System.Web;
using com.ibm.team.process.ui.resources;
using com.ibm.team.process.common;

namespace com.ibm.team.process.ui.wizards.connecttoprojectarea
{
    #region Listbox RepositorySourceItem class

    /// <summary>
    /// A "data class" that will be displayed on the UI and represent the list of repositories
    /// displayed to the user. This object will specify the name of the repository to display.
    /// </summary>
    public class ListBox_RepositorySourceItem
    {
        /// <summary>
        /// Display name, fixed at construction; only the handle can be replaced later.
        /// </summary>
        private string name;
        private ITeamRepository handle;

        /// <summary>
        /// Pairs a display name with its repository for a list box of repositories.
        /// </summary>
        public ListBox_RepositorySourceItem(string name, ITeamRepository handle)
        {
            this.name = name;
            this.handle = handle;
        }

        public string Name
        {
            get { return name; }
        }

        public ITeamRepository Handle
        {
            get { return handle; }
            set { handle = value; }
        }

    }
    #endregion
}
