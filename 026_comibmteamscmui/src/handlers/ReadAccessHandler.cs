/*
 * Data holders for read access handling. ReadAccessHandlerArguments carries a repository URL, a
 * component, the selected versionables, change-access scope settings and parent-seed details. Each
 * VersionableInfo names one item by id, type and type namespace.
 */
using System;
using System.Collections.Generic;

namespace com.ibm.team.scm.ui.handlers
{
    #region ReadAccessHandlerArguments
    public class ReadAccessHandlerArguments
    {
        public String repositoryURL;
        public String componentID;
        public List<VersionableInfo> versionables;

        /// <summary>
        /// IsFolderSelected starts false. The other fields start null or false until a caller fills
        /// them.
        /// </summary>
        public bool IsFolderSelected = false;

        public bool changeAccess_IncludeChildrenTrue;
        public String changeAccess_ScopeVisibility;
        public String changeAccess_ScopeItemID;
        
        public String parentSeed_ItemID;
        public String parentSeed_Type;
        public String parentSeed_repoUrl;

        public ReadAccessHandlerArguments() : base()
        {
        }
    }

     #endregion ReadAccessHandlerArguments

    #region VersionableInfo
    public class VersionableInfo
    {
        public String ItemID;
        public String Type;
        public String TypeNamespace;
    }
    #endregion VersionableInfo
}
