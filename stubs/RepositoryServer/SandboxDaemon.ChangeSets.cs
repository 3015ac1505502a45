// Part of the stand-in SCM daemon (SandboxDaemon.cs): the change sets of the sandbox's workspaces
// with their changes grouped by folder, as the change set explorer asks for them by id.
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace stubs.RepositoryServer
{
    public partial class SandboxDaemon
    {
        /// <summary>
        /// Checks the component's local changes in to a new outgoing change set with the comment;
        /// returns its id.
        /// </summary>
        public string CheckInToNewChangeSet(string workspaceItemId, string componentItemId, string comment)
        {
            lock (workspaces)
            {
                Component component = Find(workspaceItemId, componentItemId);
                ChangeSet changeSet = NewChangeSet(component, comment);
                changeSet.Changes.AddRange(component.LocalChanges);
                component.LocalChanges.Clear();
                return changeSet.Id;
            }
        }

        /// <summary>
        /// The change sets with the ids (changeSetItemIds), each with its component and its
        /// changes by folder; an unknown id is left out.
        /// </summary>
        private JArray GetChangeSets(StandInRequest request)
        {
            return new JArray((request.Query.GetValues("changeSetItemIds") ?? new string[0]).Select(OwnChangeSet).Where(c => c != null));
        }

        /// <summary>The outgoing or suspended change set of the sandbox with the id, as GetChangeSets answers it; null when the sandbox holds none.</summary>
        internal JObject OwnChangeSet(string id)
        {
            lock (workspaces)
            {
                return workspaces.SelectMany(w => w.Components.SelectMany(c => c.Outgoing.Concat(c.Suspended)
                    .Where(s => s.Id == id).Select(s =>
                    {
                        JObject dto = ToJson(w, c, s);
                        dto["componentName"] = c.Name;
                        return dto;
                    }))).FirstOrDefault();
            }
        }

        /// <summary>The changes of the change set by folder, as the sync view and the change sets carry them.</summary>
        private static JArray Changes(ChangeSet changeSet)
        {
            return new JArray(changeSet.Changes.GroupBy(f => Path.GetDirectoryName((string)f["path"]).Replace('\\', '/')).Select(folder => new JObject
            {
                { "path", folder.Key },
                { "changes", new JArray(folder.Select(f => new JObject { { "versionableItemId", f["targetVersionableItemId"] }, { "versionableName", f["name"] },
                    { "versionableItemType", f["versionableItemType"] }, { "pathHint", f["path"] }, { "modifyType", true } })) }
            }));
        }
    }
}
