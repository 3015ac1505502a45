using System;
using System.Collections;
using System.Collections.Generic;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.client.rest;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common;

namespace com.ibm.team.scm.ui
{
    /// <summary>
    /// The input data to pass into the wizard
    /// </summary>
    public class WizardInput
    {
        /// <summary>
        /// The root path of a sandbox
        /// </summary>
        public string Sandbox { get; set; }

        /// <summary>
        /// The root paths of shares
        /// </summary>
        public IList<string> ShareRoots { get; set; }

        /// <summary>
        /// The roots of shares that the user has already selected
        /// </summary>
        public IList<string> SelectedShareRoots { get; set; }

        /// <summary>
        /// Ignore configuration
        /// </summary>
        public IList<Pattern> DefaultIgnoreList { get; set; }

        /// <summary>
        /// When true, WizardLauncher opens ReviewIgnoresPage first instead of SelectComponentPage.
        /// </summary>
        public bool ReviewIgnores { get; set; }

        /// <summary>
        /// True when folders (not projects) are shared: the pages are titled so.
        /// </summary>
        public bool ShareFolders { get; set; }

        /// <summary>
        /// List of directories inside the sandbox
        /// </summary>
        public IList<string> SubDirectoriesList { get; set; }

        /// <summary>
        ///  Relative path root -->
        ///  owning project
        /// </summary>
        public Hashtable RootProperties { get; set; }

        /// <summary>
        /// Project UUID -->
        /// Project Name
        /// </summary>
        public Hashtable ProjectNames { get; set; }

        /// <summary>
        /// Every property starts null or false, so the caller must set the lists and tables the
        /// pages read. RootProperties and ProjectNames are non-generic Hashtables, so their keys
        /// and values must be cast when read.
        /// </summary>
        public WizardInput()
        {

        }

    }

    /// <summary>
    /// Results from a wizard.
    /// </summary>
    public class WizardOutput
    {
        /// <summary>
        /// The first data item returned from the wizard.
        /// </summary>
        public String DataItem1 { get; set; }

        /// <summary>
        /// The second data item returned from the wizard.
        /// </summary>
        public String DataItem2 { get; set; }

        /// <summary>
        /// The third data item returned from the wizard.
        /// </summary>
        public String DataItem3 { get; set; }

        /// <summary>
        /// The Repository accessed during the wizard.
        /// </summary>
        public ITeamRepository Repository { get; set; }

        /// <summary>
        /// The Component created in the wizard.
        /// </summary>
        public com.ibm.team.scm.Component Component { get; set; }

        /// <summary>
        /// The Workspace created in the wizard.
        /// </summary>
        public com.ibm.team.scm.Workspace Workspace { get; set; }

        /// <summary>
        /// The new Workspace created in the wizard.
        /// </summary>
        public String NewWorkspace { get; set; }

        /// <summary>
        /// The Workspace that was said to seed the creation of a new Workspace.
        /// </summary>
        public com.ibm.team.scm.Workspace SeedWorkspace { get; set; }

        /// <summary>
        /// Array of IgnoreRuleDTO objects representing a configuration's ignores.
        /// Used in the ReviewIgnoresPage
        /// </summary>
        public IgnoreRuleDTO[] ExistingIgnoreRules { get; set; }

        /// <summary>
        /// List of pattern strings.
        /// Used in the ReviewIgnoresPage
        /// </summary>
        public ParmsJazzIgnoreRule[] NewIgnoreRules { get; set; }

        /// <summary>
        /// List of all selected share roots
        /// </summary>
        public IList<string> ShareRoots { get; set; }

        /// <summary>
        /// All results start null. WizardLauncher creates one instance and hands that same object
        /// to the first page, so pages fill in the results by setting its properties rather than
        /// returning a new object.
        /// </summary>
        public WizardOutput()
        {
        }
    }
}
