/*
 * Represents one repository entry in a search dialog's repository combo, or, when built with a
 * null repository, the trailing "new repository" placeholder. Each instance holds a user list and
 * a component list for search filters. Both are seeded with fixed placeholder nodes in the
 * constructor and later refilled from the server by FillUserList and FillComponents, which put the
 * same placeholders back at the top. Login state decides the icon and whether either fill does any
 * work. The fill methods and the current-user getters all act on the repository held in the
 * repository field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui.labels;
using com.ibm.team.process.client;
using com.ibm.team.process.client.internalimpl;
using com.ibm.team.process.common;
using com.ibm.team.process.@internal.common.rest;
using com.ibm.team.process.ui.authentication;
using com.ibm.team.repository;
using com.ibm.team.repository.common;
using com.ibm.team.repository.client;
using com.ibm.team.scm;
using com.ibm.team.scm.client;
using com.ibm.team.scm.rich.rest.dto;
using com.ibm.team.repository.service.rest.internalimpl;
using com.ibm.team.repository.service.rest;
using com.ibm.team.process;
using com.ibm.team.process.web;

namespace com.ibm.team.filesystem.ui.searchdata
{
    public class RepositoryInfo : ComboData
    {
        private ITeamRepository repository;

        private List<UserData> usersData;

        private List<ComponentData> components;

        private static readonly string NEW_REPOSITORY = FilesystemUIResources.NewRepository;

        private string displayString;

        private bool fetchedUserList;

        /// <summary>
        /// Maps user item IDs to names; rebuilt from Users by CreateUserMap.
        /// </summary>
        private Hashtable userMap;

        private readonly IProcessClient processClient;


        public List<UserData> Users
        {
            get { return this.usersData; }
            private set { this.usersData = value; }
        }

        public List<ComponentData> Components
        {
            get { return this.components; }
            private set { this.components = value; }
        }

        public RepositoryInfo(ITeamRepository repository)
        {
            this.repository = repository;
            processClient = ProcessClient.GetInstance();

            // AnyUser comes first and CurrentUserNode second; FillUserList restores this same
            // order after a fetch.
            usersData = new List<UserData>(new UserData[] { UserData.AnyUser, UserData.CurrentUserNode });
            components = new List<ComponentData>(new ComponentData[] { ComponentData.AnyComponentNode, ComponentData.BrowseComponetNode});
            fetchedUserList = false;
            userMap = new Hashtable();
            SetDisplayString();
            Icon = SetIcon();
        }

        private string SetIcon()
        {
            // Chosen from IsLoggedIn at the time of the call; only the constructor and Login
            // refresh it.
            return @"..\" + (IsLoggedIn() ? Icons.REPOSITORY_LOGIN : Icons.REPOSITORY_LOGOUT);
        }

        public void Login(DependencyObject parent)
        {
            RepositoryConnectionUtils.Login(parent, GetRepository());
            Icon = SetIcon();
        }

        private void SetDisplayString()
        {
            if (this.repository != null)
                displayString = LabelUtil.PreserveAcceleratorCharacter(this.repository.ConnectionInfo.DisplayName);
            else
                displayString = NEW_REPOSITORY;
        }

        public bool IsNewRepository()
        {
            // Requires both a null repository and the placeholder label. After SetRepository
            // attaches a connection, this returns false.
            return (this.repository == null && displayString.Equals(NEW_REPOSITORY));
        }

        public bool IsLoggedIn()
        {
            // The placeholder check comes first, so repository is not dereferenced when it is
            // null.
            return !IsNewRepository() && (this.repository.State == TeamRepositoryState.STATE_LOGGED_IN || this.repository.State == TeamRepositoryState.STATE_LOGGED_OUT);
        }

        public string DisplayName
        {
            get { return this.displayString; }
        }

        public ITeamRepository GetRepository()
        {
            return repository;
        }

        public void SetRepository(ITeamRepository repo)
        {
            // A null argument is ignored, so a cancelled connection attempt leaves a placeholder
            // as it was.
            if (repo != null)
            {
                this.repository = repo;
                SetDisplayString();
            }
        }

        /// <summary>
        /// Each of these getters asks the platform client for the contributor currently logged in
        /// to this repository and returns null when there is none.
        /// </summary>
        public string GetCurrentUserItemId()
        {
            Contributor currentUser = TeamPlatform.GetTeamRepositoryClient().GetCurrentLoggedInContributor(this.repository);
            return (currentUser != null) ? currentUser.ItemId : null;
        }

        public string GetCurrentUserId()
        {
            Contributor currentUser = TeamPlatform.GetTeamRepositoryClient().GetCurrentLoggedInContributor(this.repository);
            return (currentUser != null) ? currentUser.UserId : null;
        }

        public string GetCurrentUserName()
        {
            Contributor currentUser = TeamPlatform.GetTeamRepositoryClient().GetCurrentLoggedInContributor(this.repository);
            return (currentUser != null) ? currentUser.Name : null;
        }

        public void FillUserList(IProgressMonitor monitor)
        {
            // Locks on the list itself, so concurrent fills of the same instance run one at a
            // time.
            lock (Users)
            {
                monitor = ProgressMonitorUtil.BeginWork(monitor, FilesystemUIResources.FetchingUserList, 100);
                // The server is queried only until one fetch completes. If the fetch throws, the
                // flag stays false and the next call tries again.
                if (!fetchedUserList && IsLoggedIn())
                {
                    Users.Clear();
                    try
                    {
                        // All 100 units of this monitor go to the REST call.
                        ResultSetDTO resultSet = GetUserListDTO(repository, new SubProgressMonitor(monitor, 100));

                        if (resultSet != null && resultSet.Elements != null)
                        {
                            foreach (RepoItemDTO dto in resultSet.Elements)
                            {
                                // Each element is cast to ContributorDTO; an element of any other
                                // type makes the cast throw.
                                ContributorDTO cDTO = (ContributorDTO)dto;
                                Users.Add(new UserData(cDTO));
                            }
                        }
                        fetchedUserList = true;
                    }
                    finally
                    {
                        // Runs even when the fetch throws. Inserting at 0 twice in this order
                        // leaves AnyUser first and CurrentUserNode second, above the fetched
                        // users.
                        Users.Insert(0, UserData.CurrentUserNode);
                        Users.Insert(0, UserData.AnyUser);
                        monitor.Done();                        
                    }
                }
                else
                {
                    monitor.Done();
                }
            }
        }

        /// <summary>
        /// Asks the process web UI REST service for contributors of the given repository and
        /// returns its raw result set.
        /// </summary>
        public static ResultSetDTO GetUserListDTO(ITeamRepository repository, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, FilesystemUIResources.FetchingUserList, 100);
            Contributor user = TeamPlatform.GetTeamRepositoryClient().GetCurrentLoggedInContributor(repository);
            ServiceInterfaceManager sim = RepositoryRestServiceProxy.DefaultInstance.GetServiceInterfaceManagerForRepository(repository);
            IProcessWebUIService processService = sim.GetModeledRestServiceInterface<IProcessWebUIService>();
            try
            {
                // Only page 0 with a page size of 512 is requested, so one call returns at most
                // one page of users. Archived and unassigned users are hidden; admin and guest
                // users are not.
                ParmsGetContributors userParams = new ParmsGetContributors()
                {
                    searchTerm = "%%%",
                    searchField = "name",
                    hideAdminGuest = false,
                    hideArchivedUsers = true,
                    pageSize = 512,
                    hideUnassigned = true,
                    pageNum = 0
                };

                return processService.getContributors(userParams, new SubProgressMonitor(monitor, 100));
            }
            finally
            {
               
                monitor.Done();
            }
        }

        /// <summary>
        /// An empty or null container ID lists every component in the repository; otherwise only
        /// those of that workspace or stream. The fixed entries added in the constructor are
        /// removed by the Clear and restored at the end.
        /// </summary>
        public void FillComponents(IProgressMonitor monitor, string containerItemId)
        {
            if (IsLoggedIn())
            {
                monitor = ProgressMonitorUtil.BeginWork(monitor, FilesystemUIResources.FetchingComponents, 60);
                // Rebuilds the user map from Users as they are now, so users fetched later are not
                // in it until the next call.
                CreateUserMap();
                Components.Clear();
                // 10 of the 60 units are reported here; the remaining 50 go to whichever component
                // query runs.
                monitor.Worked(10);
                try
                {
                    if (containerItemId == null || containerItemId.Equals(String.Empty))
                    {
                        List<ScmComponent> componentList = ScmClient.DefaultInstance.GetAllComponentsInRepository(repository, new SubProgressMonitor(monitor, 50));
                        if (componentList != null)
                        {
                            foreach (ScmComponent component in componentList)
                            {
                                Components.Add(new ComponentData(component, null));
                            }
                        }
                    }
                    else
                    {
                        Component[] compList = ScmClient.DefaultInstance.GetComponentsByWorkspace(repository, containerItemId, new SubProgressMonitor(monitor, 50));
                        if (compList != null)
                        {
                            foreach (Component comp in compList)
                            {
                                Components.Add(new ComponentData(comp, null));
                            }
                        }
                    }
                }
                finally
                {
                    // Same reverse-order insert as in FillUserList: AnyComponentNode ends first
                    // and BrowseComponetNode second. If the method was not logged in, neither the
                    // list nor the monitor is touched.
                    Components.Insert(0, ComponentData.BrowseComponetNode);
                    Components.Insert(0, ComponentData.AnyComponentNode);
                    monitor.Done();
                }
            }
        }

        private void CreateUserMap()
        {
            // Later users with the same ItemID overwrite earlier ones.
            userMap.Clear();
            foreach (UserData user in Users)
            {
                userMap[user.ItemID] = user.Name;
            }
        }
    }
}
