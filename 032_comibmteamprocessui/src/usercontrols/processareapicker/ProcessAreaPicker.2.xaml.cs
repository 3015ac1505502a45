/*
 * Lists the three kinds of node in a process area tree: project area, team area and contributor.
 * PROJECTAREA is zero, so it is the default value of the type.
 */
using System.Windows;
using System.Windows.Controls;

using com.ibm.team.foundation.ui;
using com.ibm.team.process.client;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.process.common;
using com.ibm.team.process.ui.resources;
using com.ibm.team.repository.service;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.process.@internal.common.rest;

namespace com.ibm.team.process.ui.usercontrols.processareapicker
{
    public enum ProcessAreaTreeItemType
    {
        PROJECTAREA,
        TEAMAREA,
        CONTRIBUTOR
    }
}
