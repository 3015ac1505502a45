// Part of the stand-in for the team repository server: the process REST paths that the process
// client calls for development lines and iterations, answered from what a test stores here.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace stubs.RepositoryServer
{
    public class ProcessService
    {
        public const string PATH = "service/com.ibm.team.process.internal.common.service.IProcessRestService/";

        private class Item { public string Owner; public string ItemId; public string Label; public bool Archived; }

        private readonly List<Item> devLines = new List<Item>();
        private readonly List<Item> iterations = new List<Item>();
        private readonly Dictionary<string, string> teamDevLines = new Dictionary<string, string>();

        public ProcessService(RepositoryServer server)
        {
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
