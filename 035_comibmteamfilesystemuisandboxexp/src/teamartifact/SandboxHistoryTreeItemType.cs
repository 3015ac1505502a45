/*
 * Lists the three kinds of node in the sandbox history tree: a root folder, other folders, and
 * individual history items. Code uses these values to tell the history nodes apart.
 */
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.filesystem.ui.sandboxexplorer.resources;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.common;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.RTC.NET.diagnostic;

using com.ibm.team.repository.common;




namespace com.ibm.team.filesystem.ui.sandboxexplorer.teamartifact
{
    public enum SandboxHistoryTreeItemType
    {
        SANDBOX_HISTORY_ROOT_FOLDER,
        SANDBOX_HISTORY_FOLDER,
        SANDBOX_HISTORY_ITEM
    };
}
