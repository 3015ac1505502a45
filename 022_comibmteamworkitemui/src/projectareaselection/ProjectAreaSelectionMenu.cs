/*
 * Builds menu or combo entries for choosing a project area from the shared ConnectedProjectAreas
 * instance. When no project area is connected and repository fallback is on, it offers a choice
 * among repositories instead. Choosing a project area stores it as the shared default and then
 * calls the ProjectAreaSelected hook; choosing a repository is kept only in currentRepository. The
 * entry shown as selected is tracked in menuItemSelected so that a later choice can swap the
 * selected and unselected icons. An optional repository restriction and the inactive-on-default
 * flag change which areas are listed and whether the control is enabled. UpdateEnablement is
 * raised after every list build and on UpdateConnectionStatus, so hosts know to call GetEnablement
 * again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.process.common;
using com.ibm.team.workitem.ui.wrappers;
using com.ibm.team.workitem.ui.utils;
using com.ibm.team.workitem.ui.utils.comparer;
using com.ibm.team.workitem.ui.explorer;

namespace com.ibm.team.workitem.ui.projectareaselection
{
    public class ProjectAreaSelectionMenu
    {
        /// <summary>
        /// Shared DefaultInstance: the constructor subscribes to its DefaultProjectAreaChanged
        /// event, and selections are written back to it.
        /// </summary>
        readonly private ConnectedProjectAreas projectAreas;
        /// <summary>
        /// Repository used when no project area resolves. GetTeamRepository replaces it when it is
        /// null or not logged in, a repository list build resets it, and choosing a repository
        /// entry sets it.
        /// </summary>
        private ITeamRepository currentRepository;
        /// <summary>
        /// When true, an empty project-area list yields repository entries, and enablement without
        /// a default project area depends on finding a repository.
        /// </summary>
        readonly private bool repositoryFallback;

        /// <summary>
        /// When non-null, project-area lookups and listings are limited to this repository; null
        /// means all connections.
        /// </summary>
        private ITeamRepository restrictingRepository;
        /// <summary>
        /// When true and a default project area exists, the control is enabled only if there is
        /// more than one area to choose from.
        /// </summary>
        private bool inactiveOnDefault;
        private bool enableNotLoggedIn;
        /// <summary>
        /// Wrapper currently showing the selected icon. It stays null until a list build finds a
        /// selected entry, and while it is null the click handlers do not swap icons.
        /// </summary>
        private WorkItemMenuWrapper menuItemSelected;

        /// <summary>
        /// Hosts handle this by calling GetEnablement again; it is raised even when a list build
        /// produced no entries.
        /// </summary>
        public event EventHandler UpdateEnablement;

        /// <summary>
        /// This default constructor disables the the repository selection.
        /// </summary>
        public ProjectAreaSelectionMenu()
            : this(false) { }

        /// <summary>
        /// The handler subscribed here does nothing in this class; subclasses override it to react
        /// to default changes.
        /// </summary>
        public ProjectAreaSelectionMenu(bool repositoryFallback)
        {
            this.repositoryFallback = repositoryFallback;
            this.projectAreas = ConnectedProjectAreas.DefaultInstance;
            this.projectAreas.DefaultProjectAreaChanged += new ConnectedProjectAreas.DefaultProjectAreaChangedEventHandler(projectAreas_DefaultProjectAreaChanged);
        }

        /// <summary>
        /// Returns the current project area or null
        /// </summary>
        public ProjectAreaWorkingCopy GetProjectArea()
        {
            // With no restriction, the default is looked up across all connections; otherwise only
            // within restrictingRepository.
            if (restrictingRepository == null)
            {
                return projectAreas.GetDefaultProjectAreaFallBack();
            }
            return projectAreas.GetDefaultProjectAreaFallBack(restrictingRepository);
        }

        /// <summary>
        /// Returns the current project area or null, includes the option to pickup project areas from non active connections
        /// </summary>
        /// <param name="includeLoggedOut"></param>
        public ProjectAreaWorkingCopy GetProjectArea(bool includeLoggedOut)
        {
            if (restrictingRepository == null)
            {
                return projectAreas.GetDefaultProjectAreaFallBack(includeLoggedOut);
            }
            return projectAreas.GetDefaultProjectAreaFallBack(restrictingRepository, includeLoggedOut);
        }

        /// <summary>
        /// Returns the current teamrepository or null
        /// </summary>
        public ITeamRepository GetTeamRepository()
        {
            // A resolved project area decides the repository, so currentRepository is consulted
            // only when there is none.
            ProjectAreaWorkingCopy projectArea = GetProjectArea();
            if (projectArea != null)
            {
                return projectArea.Parent;
            }

            // A cached repository is kept while it stays logged in; otherwise the first logged-in
            // repository is taken, or null if none is logged in.
            if (currentRepository == null || currentRepository.State != TeamRepositoryState.STATE_LOGGED_IN)
            {
                currentRepository = GetDefaultTeamRepository();
            }
            return currentRepository;
        }

        /// <summary>
        /// Without a default project area, the control is enabled only if fallback is on and a
        /// repository resolves. With a default and inactiveOnDefault set, one connected area gives
        /// false and two give true. In every other case it is true. The first check uses the
        /// unrestricted default.
        /// </summary>
        public bool GetEnablement()
        {
            bool enable = true;

            if (projectAreas.GetDefaultProjectAreaFallBack() == null)
            {
                enable = repositoryFallback && GetTeamRepository() != null;
            }
            else if (inactiveOnDefault)
            {
                enable = GetConnectedProjectAreas().Count > 1;
            }
            return enable;
        }

        /// <summary>
        /// Compares with ProjectAreaComparer rather than by reference, and returns false whenever
        /// no current project area resolves.
        /// </summary>
        public bool IsSelected(ProjectAreaWorkingCopy projectArea)
        {
            ProjectAreaWorkingCopy selectedProjectArea = GetProjectArea();
            if (selectedProjectArea == null)
            {
                return false;
            }
            return new ProjectAreaComparer().Equals(selectedProjectArea, projectArea);
        }

        /// <summary>
        /// Passing null removes the restriction. The change affects later lookups and list builds;
        /// wrappers already returned are not rebuilt.
        /// </summary>
        public void RestrictToRepository(ITeamRepository repository)
        {
            restrictingRepository = repository;
        }

        public void SetInactiveOnDefault(bool inactive)
        {
            inactiveOnDefault = inactive;
        }

        public void SetEnableNotLoggedIn(bool enable)
        {
            enableNotLoggedIn = enable;
        }

        /// <summary>
        /// Returns an empty collection for exactly one connected area, for none with fallback off,
        /// and for fallback with one or no repositories. Entries are routed to Menu_Click.
        /// </summary>
        public ObservableCollection<WorkItemMenuWrapper> GetWorkItemMenuWrappers()
        {
            ObservableCollection<WorkItemMenuWrapper> wrappers = new ObservableCollection<WorkItemMenuWrapper>();

            List<ProjectAreaWorkingCopy> connectedProjectAreas = GetConnectedProjectAreas();

            // In case, no project area was found but there are repository connections...
            if (connectedProjectAreas.Count == 0 && repositoryFallback)
            {
                ITeamRepository[] repositories = TeamPlatform.GetTeamRepositoryClient().GetTeamRepositories();
                if (repositories != null && repositories.Length > 1)
                {
                    // The cached repository is reset to the first logged-in one so that the
                    // selected mark follows that choice.
                    currentRepository = GetDefaultTeamRepository();
                    foreach (ITeamRepository repository in repositories)
                    {
                        bool selected = new RepositoryComparer().Equals(currentRepository, repository);
                        string name = repository.ConnectionInfo.Name;

                        System.Windows.Controls.Image icon = GetIcon(repository, selected);
                        WorkItemMenuWrapper wrapper = new WorkItemMenuWrapper(repository, name, icon, new RoutedEventHandler(Menu_Click));
                        wrappers.Add(wrapper);
                        if (selected)
                        {
                            menuItemSelected = wrapper;
                        }
                    }
                }
            }
            else if (connectedProjectAreas.Count > 1)
            {
                // A first pass counts each name. In the second pass, a name that occurs more than
                // once is shown as DisplayName instead. For example, with two areas named Dev and
                // one named Test, both Dev entries use DisplayName and Test keeps its name.
                connectedProjectAreas.Sort(new ProjectAreaNameComparer());
                Dictionary<string, int> duplicateNames = new Dictionary<string, int>();

                foreach (ProjectAreaWorkingCopy projectArea in connectedProjectAreas)
                {
                    if (duplicateNames != null && duplicateNames.ContainsKey(projectArea.DTO.Name))
                    {
                        duplicateNames[projectArea.DTO.Name] = duplicateNames[projectArea.DTO.Name] + 1;
                    }
                    else
                    {
                        duplicateNames.Add(projectArea.DTO.Name, 1);
                    }
                }

                // Each entry asks IsSelected, so the current default project area gets the
                // selected icon and becomes menuItemSelected.
                foreach (ProjectAreaWorkingCopy projectArea in connectedProjectAreas)
                {
                    bool selected = IsSelected(projectArea);
                    string name = projectArea.DTO.Name;
                    System.Windows.Controls.Image icon = GetIcon(projectArea, selected);
                    if (duplicateNames != null && duplicateNames.ContainsKey(projectArea.DTO.Name) && duplicateNames[projectArea.DTO.Name] > 1)
                    {
                        name = projectArea.DisplayName;
                    }
                    WorkItemMenuWrapper wrapper = new WorkItemMenuWrapper(projectArea, name, icon, new RoutedEventHandler(Menu_Click));
                    wrappers.Add(wrapper);
                    if (selected)
                    {
                        menuItemSelected = wrapper;
                    }
                }
            }
            RaiseUpdateEnablementEvent();
            return wrappers;
        }

        /// <summary>
        /// Unlike the menu, even a single connected area is listed, entries are labelled by
        /// DisplayName, and they are routed to Combo_Select.
        /// </summary>
        public ObservableCollection<WorkItemMenuWrapper> GetWorkItemComboWrappers()
        {
            ObservableCollection<WorkItemMenuWrapper> wrappers = new ObservableCollection<WorkItemMenuWrapper>();

            List<ProjectAreaWorkingCopy> connectedProjectAreas = GetConnectedProjectAreas();

            // In case, no project area was found but there are repository connections...
            if (connectedProjectAreas.Count == 0 && repositoryFallback)
            {
                ITeamRepository[] repositories = TeamPlatform.GetTeamRepositoryClient().GetTeamRepositories();
                if (repositories != null && repositories.Length > 1)
                {
                    currentRepository = GetDefaultTeamRepository();
                    foreach (ITeamRepository repository in repositories)
                    {
                        bool selected = new RepositoryComparer().Equals(currentRepository, repository);
                        string name = repository.ConnectionInfo.Name;

                        System.Windows.Controls.Image icon = GetIcon(repository, selected);
                        WorkItemMenuWrapper wrapper = new WorkItemMenuWrapper(repository, name, icon, new RoutedEventHandler(Combo_Select));
                        wrappers.Add(wrapper);
                        if (selected)
                        {
                            menuItemSelected = wrapper;
                        }
                    }
                }
            }
            else if (connectedProjectAreas.Count >= 1)
            {
                connectedProjectAreas.Sort(new ProjectAreaNameComparer());
                foreach (ProjectAreaWorkingCopy projectArea in connectedProjectAreas)
                {
                    bool selected = IsSelected(projectArea);
                    string name = projectArea.DisplayName;
                    // Only an empty DisplayName falls back to the DTO name; a null DisplayName
                    // does not match string.Empty and is kept.
                    if (string.Empty.Equals(name))
                    {
                        name = projectArea.DTO.Name;
                    }
                    System.Windows.Controls.Image icon = GetIcon(projectArea, selected);
                    WorkItemMenuWrapper wrapper = new WorkItemMenuWrapper(projectArea, name, icon, new RoutedEventHandler(Combo_Select));
                    wrappers.Add(wrapper);
                    if (selected)
                    {
                        menuItemSelected = wrapper;
                    }
                }
            }
            RaiseUpdateEnablementEvent();
            return wrappers;
        }

        /// <summary>
        /// Called after the shared default has been set, so an override runs after the new default
        /// is stored.
        /// </summary>
        protected virtual void ProjectAreaSelected(ProjectAreaWorkingCopy projectArea)
        {
            //nop
        }

        /// <summary>
        /// Only raises UpdateEnablement here; overrides can refresh more before or after that.
        /// </summary>
        public virtual void UpdateConnectionStatus()
        {
            RaiseUpdateEnablementEvent();
        }

        protected virtual void projectAreas_DefaultProjectAreaChanged(ProjectAreaWorkingCopy before, ProjectAreaWorkingCopy after)
        {
            //nop
        }

        /// <summary>
        /// Reads the wrapper from the Header of the MenuItem that raised the event; the cast
        /// requires the original source to be a MenuItem.
        /// </summary>
        private void Menu_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = (MenuItem)e.OriginalSource;

            if (menuItem.Header is WorkItemMenuWrapper)
            {
                WorkItemMenuWrapper wim = (WorkItemMenuWrapper)menuItem.Header;

                // Icons are swapped only when a previous selection exists and a different entry
                // was chosen. Choosing the current entry again changes no icon.
                if (menuItemSelected != null && menuItemSelected != wim)
                {
                    menuItemSelected.Icon = GetIcon(menuItemSelected.DescribingObject, false);

                    wim.Icon = GetIcon(wim.DescribingObject, true);

                    menuItemSelected = wim;
                }

                //select new project area
                if (wim.DescribingObject is ProjectAreaWorkingCopy)
                {                    
                    ProjectAreaWorkingCopy projectArea = (ProjectAreaWorkingCopy)wim.DescribingObject;
                    // The choice is stored as the shared default before the hook is called.
                    this.projectAreas.SetDefaultProjectArea(projectArea);
                    ProjectAreaSelected(projectArea);
                }
                else if (wim.DescribingObject is ITeamRepository)
                {
                    ITeamRepository teamRepository = (ITeamRepository)wim.DescribingObject;
                    // A repository choice lives only in this instance. GetTeamRepository still
                    // prefers a project area's parent and replaces this value once it is no longer
                    // logged in.
                    currentRepository = teamRepository;
                }
            }
        }

        /// <summary>
        /// Mirrors Menu_Click but takes the wrapper from the SelectedItem of the ComboBox that
        /// raised the event.
        /// </summary>
        private void Combo_Select(object sender, RoutedEventArgs e)
        {
            ComboBox combo = (ComboBox)e.OriginalSource;

            if (combo.SelectedItem is WorkItemMenuWrapper)
            {
                WorkItemMenuWrapper wim = (WorkItemMenuWrapper)combo.SelectedItem;

                if (menuItemSelected != null && menuItemSelected != wim)
                {
                    menuItemSelected.Icon = GetIcon(menuItemSelected.DescribingObject, false);

                    wim.Icon = GetIcon(wim.DescribingObject, true);

                    menuItemSelected = wim;
                }

                //select new project area
                if (wim.DescribingObject is ProjectAreaWorkingCopy)
                {
                    ProjectAreaWorkingCopy projectArea = (ProjectAreaWorkingCopy)wim.DescribingObject;
                    this.projectAreas.SetDefaultProjectArea(projectArea);
                    ProjectAreaSelected(projectArea);
                }
                else if (wim.DescribingObject is ITeamRepository)
                {
                    ITeamRepository teamRepository = (ITeamRepository)wim.DescribingObject;
                    currentRepository = teamRepository;
               }
            }
        }

        /// <summary>
        /// Picks the first logged-in repository in client order; returns null when the list is
        /// null, empty or has none logged in.
        /// </summary>
        private static ITeamRepository GetDefaultTeamRepository()
        {
            ITeamRepository[] repositories = TeamPlatform.GetTeamRepositoryClient().GetTeamRepositories();
            if (repositories != null && repositories.Length > 0)
            {
                foreach (ITeamRepository repository in repositories)
                {
                    if (repository.State == TeamRepositoryState.STATE_LOGGED_IN)
                    {
                        return repository;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Uses the restricting repository when one is set, so the listings and the enablement
        /// count follow the restriction.
        /// </summary>
        private List<ProjectAreaWorkingCopy> GetConnectedProjectAreas()
        {
            List<ProjectAreaWorkingCopy> connectedProeject = restrictingRepository != null ? ProjectAreaPicker.GetAllConnectedProjectAreas(restrictingRepository, false)
                : ProjectAreaPicker.GetAllConnectedProjectAreas(false);
            return connectedProeject;
        }

        /// <summary>
        /// Project areas and repositories use the same pair of images, chosen by the selected flag.
        /// Any other object gets no file name.
        /// </summary>
        private static System.Windows.Controls.Image GetIcon(Object describingObject, bool selected)
        {
            string @select = string.Empty;
            if (describingObject is ProjectAreaWorkingCopy)
            {
                @select = selected ? "project-area-sel.gif" : "project-area-not-sel.gif";
            }
            else if (describingObject is ITeamRepository)
            {
                @select = selected
                    ? "project-area-sel.gif"
                    : "project-area-not-sel.gif";
            }

            return WorkItemImagePool.GetImage(@select, "Dialog/");
        }

        private void RaiseUpdateEnablementEvent()
        {
            // The null check skips raising when nothing is subscribed.
            if (UpdateEnablement != null)
            {
                UpdateEnablement(this, new EventArgs());
            }
        }
    }
}
