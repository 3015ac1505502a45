/*
 * Lists the three kinds of node in the sandbox explorer tree: a sandbox, a folder and a file. Code
 * uses these values to tell the kinds apart.
 */
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.foundation.core.exception;
using com.ibm.team.filesystem.client;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.filesystem.ui.sandboxexplorer.resources;
using com.ibm.team.filesystem.common;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;


namespace com.ibm.team.filesystem.ui.sandboxexplorer
{
    public enum SandboxTreeItemType
    {
        SANDBOX,
        FOLDER,
        FILE
    };
}
