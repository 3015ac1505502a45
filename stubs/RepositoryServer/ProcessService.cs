// Part of the stand-in for the team repository server: the process REST paths that the process
// client calls for development lines, iterations, project and team areas and the contributor
// search, answered from what a test stores here.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace stubs.RepositoryServer
{
    /// <summary>
    /// Keeps development lines, iterations, process areas, contributors and the
    /// team-area-to-development-line map in memory, fills them through the Add methods, and answers
    /// the registered GET paths from them as JSON. Every read and write of these collections takes
    /// the same lock, on devLines. Project areas are areas with no parent, and each area records
    /// the project area at the top of its parent chain. Hierarchy and Iterations nest their results
    /// by recursing over children. An unknown area id or team area id answers 404 through
    /// StandInException.
    /// </summary>
    public class ProcessService
    {
        public const string PATH = "service/com.ibm.team.process.internal.common.service.IProcessRestService/";

        private class Item { public string Owner; public string ItemId; public string Label; public bool Archived; }

        private readonly List<Item> devLines = new List<Item>();
        private readonly List<Item> iterations = new List<Item>();
        private readonly Dictionary<string, string> teamDevLines = new Dictionary<string, string>();

        private class Area { public string ItemId; public string Name; public string Parent; public string ProjectArea; public bool Archived; public List<string> Members = new List<string>(); }

        private readonly List<Area> areas = new List<Area>();
        private readonly List<JObject> contributors = new List<JObject>();

        public ProcessService(RepositoryServer server)
        {
            server.Handle("GET", PATH + "allProjectAreas", r => new JArray(Areas(a => a.Parent == null && (!a.Archived || r["hideArchivedProjects"] != "true")).ConvertAll(ToJson)));
            server.Handle("GET", PATH + "projectAreaByUUID", r => ToJson(Find(r["uuid"])));
            server.Handle("GET", PATH + "projectHierarchy", r => Hierarchy(Find(r["uuid"])));
            server.Handle("GET", PATH + "hierarchyForTeamArea", r => Hierarchy(Find(r["uuid"])));
            server.Handle("GET", PATH + "teamAreaByUUID", r =>
            {
                Area teamArea = Find(r["uuid"]);
                JObject json = ToJson(teamArea);
                json["processHierarchy"] = Hierarchy(Find(teamArea.ProjectArea));
                return json;
            });
            server.Handle("GET", PATH + "contributors", r =>
            {
                lock (devLines)
                {
                    string term = r["searchTerm"] ?? String.Empty;
                    List<JObject> found = contributors.FindAll(c => r["searchField"] == "NAME"
                        && ((string)c["name"]).IndexOf(term, StringComparison.OrdinalIgnoreCase) >= 0
                        && (!(bool)c["archived"] || r["hideArchivedUsers"] != "true"));
                    return new JObject { { "count", found.Count }, { "elements", new JArray(found) } };
                }
            });
            server.Handle("GET", PATH + "projectDevelopmentLines", r =>
            {
                lock (devLines)
                {
                    return new JArray(devLines.FindAll(d => d.Owner == r["uuid"] && (!d.Archived || r["includeArchived"] == "true"))
                        .ConvertAll(d => new JObject { { "itemId", d.ItemId }, { "label", d.Label }, { "archived", d.Archived } }));
                }
            });
            server.Handle("GET", PATH + "iterations", r => Iterations(r["uuid"], r["includeArchived"] == "true"));
            server.Handle("GET", PATH + "teamAreaIterations", r =>
            {
                string devLine;
                lock (devLines)
                {
                    if (!teamDevLines.TryGetValue(r["uuid"], out devLine))
                    {
                        throw new StandInException(System.Net.HttpStatusCode.NotFound, "no team area " + r["uuid"]);
                    }
                }
                return Iterations(devLine, r["includeArchived"] == "true");
            });
        }

        public void AddDevelopmentLine(string projectAreaId, string itemId, string label, bool archived)
        {
            lock (devLines) { devLines.Add(new Item { Owner = projectAreaId, ItemId = itemId, Label = label, Archived = archived }); }
        }

        /// <summary>
        /// An iteration below the development line, or below another iteration given as parent.
        /// </summary>
        public void AddIteration(string parentId, string itemId, string label, bool archived)
        {
            lock (devLines) { iterations.Add(new Item { Owner = parentId, ItemId = itemId, Label = label, Archived = archived }); }
        }

        /// <summary>
        /// The team area follows the development line's iterations.
        /// </summary>
        public void AddTeamArea(string teamAreaId, string devLineId)
        {
            lock (devLines) { teamDevLines[teamAreaId] = devLineId; }
        }

        /// <summary>
        /// A project area (parent null) or a team area below a project or team area.
        /// </summary>
        public void AddProcessArea(string itemId, string name, string parentId, bool archived)
        {
            lock (devLines)
            {
                Area parent = parentId == null ? null : areas.Find(a => a.ItemId == parentId);
                areas.Add(new Area { ItemId = itemId, Name = name, Parent = parentId, Archived = archived, ProjectArea = parent == null ? itemId : parent.ProjectArea });
            }
        }

        public void AddContributor(string itemId, string userId, string name, bool archived, params string[] processAreaIds)
        {
            lock (devLines)
            {
                contributors.Add(new JObject { { "itemId", itemId }, { "userId", userId }, { "name", name }, { "emailAddress", userId + "@example.org" }, { "archived", archived } });
                foreach (string areaId in processAreaIds)
                {
                    areas.Find(a => a.ItemId == areaId).Members.Add(itemId);
                }
            }
        }

        private List<Area> Areas(Predicate<Area> match)
        {
            lock (devLines) { return areas.FindAll(match); }
        }

        private Area Find(string itemId)
        {
            Area area = Areas(a => a.ItemId == itemId).FirstOrDefault();
            if (area == null)
            {
                throw new StandInException(System.Net.HttpStatusCode.NotFound, "no process area " + itemId);
            }
            return area;
        }

        private JObject ToJson(Area area)
        {
            lock (devLines)
            {
                return new JObject { { "itemId", area.ItemId }, { "name", area.Name }, { "archived", area.Archived },
                    { "members", new JArray(contributors.FindAll(c => area.Members.Contains((string)c["itemId"]))) } };
            }
        }

        private JObject Hierarchy(Area area)
        {
            return new JObject { { "itemId", area.ItemId }, { "name", area.Name },
                { "children", new JArray(Areas(a => a.Parent == area.ItemId).ConvertAll(Hierarchy)) } };
        }

        private JArray Iterations(string parentId, bool includeArchived)
        {
            lock (devLines)
            {
                return new JArray(iterations.FindAll(i => i.Owner == parentId && (!i.Archived || includeArchived))
                    .ConvertAll(i => new JObject { { "itemId", i.ItemId }, { "label", i.Label }, { "iterations", Iterations(i.ItemId, includeArchived) } }));
            }
        }
    }
}
