/*
 * Enumerates owner kinds: contributor, project area or team area.
 */
using com.ibm.team.filesystem.ui;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.process.common;
using com.ibm.team.repository.common;
using System.Windows;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.filesystem.ui.searchdata;

namespace com.ibm.team.filesystem.ui.searchdata
{
    public enum OwnerType
    {
        /// <summary>
        /// UNKNOWN is first, so an unset OwnerType defaults to it.
        /// </summary>
        UNKNOWN, CONTRIBUTOR, PROJECT_AREA, TEAM_AREA
    }
}
