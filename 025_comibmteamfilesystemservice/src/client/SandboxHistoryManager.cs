using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using com.ibm.team.filesystem.common;
using com.ibm.team.foundation.core;
using com.ibm.team.foundation.core.io;

namespace com.ibm.team.filesystem.client
{
    /// <summary>
    /// The sandboxes the user worked in, with the time each was last connected, kept in a file of
    /// the client's application data folder ("sandboxHistory.txt", one "time TAB path" line for
    /// each sandbox, read again on each call so that several IDE instances share it).
    /// </summary>
    public class SandboxHistoryManager
    {
        public const String HISTORY_FILE = "sandboxHistory.txt";

        private static readonly SandboxHistoryManager defaultInstance = new SandboxHistoryManager();

        private readonly object sync = new object();

        public static SandboxHistoryManager DefaultInstance
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Raised when an entry is added or removed.
        /// </summary>
        public event EventHandler<EventArgs> SandboxHistoryNodesRefreshed;

        private static String HistoryFilePath
        {
            get
            {
                return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    EnvironmentUtil.GetRelativeApplicationDirectory().Replace('\\', Path.DirectorySeparatorChar)), HISTORY_FILE);
            }
        }

        /// <summary>
        /// Records the sandbox as connected now (its earlier entry replaced).
        /// </summary>
        public void AddHistoryEntry(SandboxWorkingCopy sandbox)
        {
            lock (sync)
            {
                List<KeyValuePair<String, DateTime>> entries = Read().Where(e => !ResilientPath.Equals(e.Key, sandbox.DisplayName)).ToList();
                entries.Insert(0, new KeyValuePair<String, DateTime>(sandbox.DisplayName, DateTime.Now));
                Write(entries);
            }
            OnSandboxHistoryNodesRefreshed();
        }

        /// <summary>
        /// Takes the sandbox off the list.
        /// </summary>
        public void RemoveHistoryEntry(SandboxWorkingCopy sandbox)
        {
            if (sandbox == null)
            {
                return;
            }
            lock (sync)
            {
                Write(Read().Where(e => !ResilientPath.Equals(e.Key, sandbox.DisplayName)).ToList());
            }
            OnSandboxHistoryNodesRefreshed();
        }

        /// <summary>
        /// The sandboxes by how long ago they were last connected, most recent first in each list:
        /// 0 today, 1 yesterday, 2 and 3 that many days ago, 4 within the last week, 5 older.
        /// </summary>
        public Dictionary<int, List<SandboxWorkingCopy>> GetMapOnDays()
        {
            Dictionary<int, List<SandboxWorkingCopy>> map = new Dictionary<int, List<SandboxWorkingCopy>>();
            List<KeyValuePair<String, DateTime>> entries;
            lock (sync)
            {
                entries = Read();
            }
            foreach (KeyValuePair<String, DateTime> entry in entries.OrderByDescending(e => e.Value))
            {
                int days = Math.Max(0, (DateTime.Today - entry.Value.Date).Days);
                int key = days <= 3 ? days : days <= 7 ? 4 : 5;
                List<SandboxWorkingCopy> list;
                if (!map.TryGetValue(key, out list))
                {
                    list = new List<SandboxWorkingCopy>();
                    map.Add(key, list);
                }
                list.Add(new SandboxWorkingCopy(entry.Key));
            }
            return map;
        }

        private void OnSandboxHistoryNodesRefreshed()
        {
            EventHandler<EventArgs> handler = SandboxHistoryNodesRefreshed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private static List<KeyValuePair<String, DateTime>> Read()
        {
            List<KeyValuePair<String, DateTime>> entries = new List<KeyValuePair<String, DateTime>>();
            String file = HistoryFilePath;
            if (!File.Exists(file))
            {
                return entries;
            }
            foreach (String line in File.ReadAllLines(file))
            {
                int tab = line.IndexOf('\t');
                DateTime time;
                if (tab > 0 && DateTime.TryParse(line.Substring(0, tab), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out time))
                {
                    entries.Add(new KeyValuePair<String, DateTime>(line.Substring(tab + 1), time));
                }
            }
            return entries;
        }

        private static void Write(List<KeyValuePair<String, DateTime>> entries)
        {
            String file = HistoryFilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllLines(file, entries.Select(e => e.Value.ToString("o", CultureInfo.InvariantCulture) + "\t" + e.Key).ToArray());
        }
    }
}
