using System;
using com.ibm.team.build.client.wrappers;
using com.ibm.team.build.data;
using com.ibm.team.build.resources;
using com.ibm.team.foundation.ui;
using com.ibm.team.process.common;
using com.ibm.team.process.ui.utils;

namespace com.ibm.team.build.util
{
    /// <summary>
    /// Helpers of the build UI: icons and labels of build items, and opening the views.
    /// </summary>
    public static class BuildUtil
    {
        public static Uri GetIconUri(BuildTreeItemType type)
        {
            switch (type)
            {
                case BuildTreeItemType.BUILDS_FOLDER:
                    return BuildImageCollection.GetImageUri(BuildImageCollection.BUILDS_FOLDER_ICON);
                case BuildTreeItemType.BUILD_QUEUE:
                    return BuildImageCollection.GetImageUri(BuildImageCollection.BUILD_QUEUE_ICON);
                case BuildTreeItemType.BUILD_ENGINE:
                    return BuildImageCollection.GetImageUri(BuildImageCollection.BUILD_ENGINE_ICON);
                case BuildTreeItemType.BUILD_DEFINITION:
                    return BuildImageCollection.GetImageUri(BuildImageCollection.BUILD_DEFINITION_ICON);
                default:
                    return BuildImageCollection.GetImageUri(BuildImageCollection.FOLDER_ICON);
            }
        }

        /// <summary>
        /// The icon of a definition by the status of its last build.
        /// </summary>
        public static Uri GetDefinitionIcon(BuildDefinitionStatus status)
        {
            switch (status)
            {
                case BuildDefinitionStatus.ERROR:
                    return BuildImageCollection.GetImageUri(BuildImageCollection.BUILD_DEFINITION_ERROR_ICON);
                case BuildDefinitionStatus.WARNING:
                    return BuildImageCollection.GetImageUri(BuildImageCollection.BUILD_DEFINITION_WARN_ICON);
                default:
                    return BuildImageCollection.GetImageUri(BuildImageCollection.BUILD_DEFINITION_ICON);
            }
        }

        /// <summary>
        /// The icon of a build result: pending or in progress by its state, else by its status.
        /// </summary>
        public static Uri GetResultIcon(BuildResultWrapper result)
        {
            string icon;
            if (BuildResultWrapper.IsPending(result))
            {
                icon = BuildImageCollection.BUILD_PENDING_ICON;
            }
            else if (BuildResultWrapper.InProgress(result))
            {
                icon = BuildImageCollection.BUILD_INPROGRESS_ICON;
            }
            else if (result.IsBuildSuccess())
            {
                icon = BuildImageCollection.BUILD_OK_ICON;
            }
            else
            {
                icon = BuildResultWrapper.STATUS_WARNNG.Equals(result.BuildStatus) ? BuildImageCollection.BUILD_WARN_ICON : BuildImageCollection.BUILD_ERROR_ICON;
            }
            return BuildImageCollection.GetImageUri(icon);
        }

        /// <summary>
        /// The label of an engine: its id and its status, e.g. "engine1 (idle)".
        /// </summary>
        public static string GetEngineDisplayString(string id, BuildEngineStatusType status)
        {
            string statusText;
            switch (status)
            {
                case BuildEngineStatusType.INACTIVE:
                    statusText = BuildUIResources.EngineStatus_Inactive;
                    break;
                case BuildEngineStatusType.WARNING:
                    statusText = BuildUIResources.EngineStatus_Warning;
                    break;
                case BuildEngineStatusType.BUSY:
                    statusText = BuildUIResources.EngineStatus_Busy;
                    break;
                default:
                    statusText = BuildUIResources.EngineStatus_Idle;
                    break;
            }
            return String.Format(BuildUIResources.EngineDisplayString, id, statusText);
        }

        /// <summary>
        /// Build items sort by their label.
        /// </summary>
        public static void SetSortAttribute(TreeItem item)
        {
            item.SortAttribute = item.Name;
        }

        /// <summary>
        /// The project area of the tree the item sits in: the handle of its nearest project area
        /// node.
        /// </summary>
        public static ProjectAreaWorkingCopy GetProjectArea(TreeItem item)
        {
            return item.FindHandleOfType<ProjectAreaWorkingCopy>();
        }

        public static void OpenURI(string url)
        {
            OpenArtifactUtil.OpenArtifact(null, url);
        }

        /// <summary>
        /// Shows the results of the definition in the build results view.
        /// </summary>
        public static void ShowBuildResults(BuildDefinitionWrapper definition)
        {
            ShowBuildResults(definition, null);
        }

        /// <summary>
        /// Shows the results of the definition that carry the tag (all of them when it is empty)
        /// in the build results view.
        /// </summary>
        public static void ShowBuildResults(BuildDefinitionWrapper definition, string tag)
        {
            BuildUIPackage package = BuildUIPackage.GetInstance();
            if (package != null)
            {
                package.ShowBuildToolWindow().UserControl.ShowBuildResults(definition, tag);
            }
        }
    }
}
