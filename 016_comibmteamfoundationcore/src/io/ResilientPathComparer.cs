using System;
using System.Collections;
using System.IO;

namespace com.ibm.team.foundation.core.io
{
    /// <summary>
    /// Compares path keys as <see cref="ResilientPath.Equals(String, String)"/> does, so that a
    /// hashtable finds a path under any of its spellings.
    /// </summary>
    public class ResilientPathComparer : IEqualityComparer
    {
        public new bool Equals(object x, object y)
        {
            return ResilientPath.Equals(x as String, y as String);
        }

        public int GetHashCode(object obj)
        {
            string plain = ResilientPath.GetResilientPath(obj as String) ?? String.Empty;
            return Path.DirectorySeparatorChar == '\\'
                ? StringComparer.OrdinalIgnoreCase.GetHashCode(plain)
                : StringComparer.Ordinal.GetHashCode(plain);
        }
    }
}
