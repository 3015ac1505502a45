/*
 * Holds a fixed, ordered set of built-in external diff and merge tool descriptions, and lets a
 * caller fold a user-selected tool into that set. Each tool class answers the IExternalCompareTool
 * properties with constant values: a match key in Name, a label, flags for two-way compare and
 * three-way merge, an executable path, and argument templates. The templates keep their ${...}
 * tokens unexpanded, since nothing here replaces them. The three static lookups in
 * ExternalCompareTools match on Name alone, using ordinal, case-sensitive string equality, so a
 * tool's Name acts as its identity. defaultList is static and shared, so every call hands out the
 * same built-in instances.
 */
using System.Collections.Generic;

using com.ibm.team.scm.common;

using com.ibm.team.scm.ui.resources;

namespace com.ibm.team.scm.ui.util
{
    /// <summary>
    /// None of these helpers checks selectedTool for null, so a null argument throws
    /// NullReferenceException on the first Name access inside the loop.
    /// </summary>
    public class ExternalCompareTools
    {
        /// <summary>
        /// GetList returns tools in this array's order, with the custom entry first. The seven
        /// Names are all different, so at most one entry can match any selected tool.
        /// </summary>
        private static IExternalCompareTool[] defaultList = new IExternalCompareTool[]
        {
            new CustomCompareTool(),
            new BeyondCompareTool(),
            new KDiff3Tool(),
            new DiffMergeTool(),
            new P4MergeTool(),
            new WinMergeTool(),
            new ClearCaseDiffMergeTool()
        };

        /// <summary>
        /// Builds a new list in defaultList order, where the entry whose Name equals
        /// selectedTool.Name is replaced by selectedTool itself in the same position. If nothing
        /// matches, selectedTool is appended at the end. For example, a selected tool sharing the
        /// third default's Name yields seven entries with it at index 2, while one named "MyTool"
        /// yields eight entries with it last. The result therefore always has seven or eight
        /// entries.
        /// </summary>
        public static IList<IExternalCompareTool> GetList(IExternalCompareTool selectedTool)
        {
            IList<IExternalCompareTool> list = new List<IExternalCompareTool>();

            // Records that a default was replaced, so the selected tool is not added a second time
            // at the end.
            bool found = false;

            foreach (IExternalCompareTool eachTool in defaultList)
            {
                if (eachTool.Name == selectedTool.Name)
                {
                    // The caller's instance goes in, not the built-in one, so any values it
                    // carries survive in the returned list.
                    list.Add(selectedTool);
                    found = true;
                }
                else
                {
                    list.Add(eachTool);
                }
            }

            // This stays false only for names not among the defaults, such as a tool a user
            // defined under a name of its own.
            if (!found)
            {
                list.Add(selectedTool);
            }

            return list;
        }

        /// <summary>
        /// Returns the built-in tool's DisplayName when the Name matches, so the custom entry gets
        /// its resource label. For an unknown name it falls back to selectedTool.Name, never to
        /// selectedTool.DisplayName.
        /// </summary>
        public static string GetDisplayName(IExternalCompareTool selectedTool)
        {
            foreach (IExternalCompareTool eachTool in defaultList)
            {
                if (eachTool.Name == selectedTool.Name)
                {
                    return eachTool.DisplayName;
                }
            }

            return selectedTool.Name;
        }

        /// <summary>
        /// Swaps a selected tool for the built-in instance with the same Name, so any values the
        /// selected instance held are replaced by the constants below.
        /// </summary>
        public static IExternalCompareTool GetDefaultTool(IExternalCompareTool selectedTool)
        {
            foreach (IExternalCompareTool eachTool in defaultList)
            {
                if (eachTool.Name == selectedTool.Name)
                {
                    return eachTool;
                }
            }
            // As in GetDisplayName, a name not in defaultList returns the caller's own instance
            // unchanged.
            return selectedTool;
        }

    }

    /// <summary>
    /// Every command string of this entry is empty, so it supplies no executable or arguments of
    /// its own.
    /// </summary>
    public class CustomCompareTool : IExternalCompareTool
    {

        public string Name
        {
            get
            {
                // This is the only entry whose DisplayName differs from its Name. Matching in
                // ExternalCompareTools uses this string, not the label.
                return "<<custom>>";
            }
        }

        public string DisplayName
        {
            get
            {
                return SCMUILibraryResources.CUSTOM_COMPARE_TOOL;
            }
        }

        public bool SupportsCompare
        {
            get
            {
                return true;
            }
        }

        public string TwoWayExecutable
        {
            get
            {
                return string.Empty;
            }
        }

        public string TwoWayLocalArguments
        {
            get
            {
                return string.Empty;
            }
        }

        public string TwoWayRemoteArguments
        {
            get
            {
                return string.Empty;
            }
        }

        public bool SupportsMerge
        {
            get
            {
                // Tied to SupportsCompare, so both flags are true here and change together if
                // SupportsCompare is edited. Every tool below uses the same pattern except the one
                // that returns false outright.
                return SupportsCompare;
            }
        }

        public string ThreeWayExecutable
        {
            get
            {
                return string.Empty;
            }
        }

        public string ThreeWayArguments
        {
            get
            {
                return string.Empty;
            }
        }
    }

    /// <summary>
    /// The two-way and three-way commands use the same hard-coded absolute executable path,
    /// returned as is with no check that the file exists.
    /// </summary>
    public class BeyondCompareTool : IExternalCompareTool
    {
        public string Name
        {
            get
            {
                return "Beyond Compare";
            }
        }

        public string DisplayName
        {
            get
            {
                return Name;
            }
        }

        public bool SupportsCompare
        {
            get
            {
                return true;
            }
        }

        public string TwoWayExecutable
        {
            get
            {
                return @"C:\Program Files\Beyond Compare 3\BComp.exe";
            }
        }

        public string TwoWayLocalArguments
        {
            get
            {
                // The local and remote templates are identical except that the remote one adds one
                // more read-only flag, for the left side.
                return "\"${file1Path}\" \"${file2Path}\" /title1=\"${file1Title}\" /title2=\"${file2Title}\" /rightreadonly";
            }
        }

        public string TwoWayRemoteArguments
        {
            get
            {
                return "\"${file1Path}\" \"${file2Path}\" /title1=\"${file1Title}\" /title2=\"${file2Title}\" /leftreadonly /rightreadonly";
            }
        }

        public bool SupportsMerge
        {
            get
            {
                return SupportsCompare;
            }
        }

        public string ThreeWayExecutable
        {
            get
            {
                return @"C:\Program Files\Beyond Compare 3\BComp.exe";
            }
        }

        public string ThreeWayArguments
        {
            get
            {
                // Split over two literals joined with +. The four file paths come first, then one
                // title option per path in the same order.
                return "\"${file1Path}\" \"${file2Path}\" \"${ancestorFilePath}\" \"${mergeFilePath}\" " +
                        "/title1=\"${file1Title}\" /title2=\"${file2Title}\" /title3=\"${ancestorFileTitle}\" /title4=\"${mergeFileTitle}\"";
            }
        }
    }

    public class KDiff3Tool : IExternalCompareTool
    {
        public string Name
        {
            get
            {
                return "KDiff3";
            }
        }

        public string DisplayName
        {
            get
            {
                return Name;
            }
        }

        public bool SupportsCompare
        {
            get
            {
                return true;
            }
        }

        public string TwoWayExecutable
        {
            get
            {
                return @"C:\Program Files\KDiff3\kdiff3.exe";
            }
        }

        public string TwoWayLocalArguments
        {
            get
            {
                // Unlike the remote form below, the local form also passes ${mergeFilePath} as an
                // output target.
                return "\"${file1Path}\" \"${file2Path}\" --L1 \"${file1Title}\" --L2 \"${file2Title}\" --output \"${mergeFilePath}\"";
            }
        }

        public string TwoWayRemoteArguments
        {
            get
            {
                return "\"${file1Path}\" \"${file2Path}\" --L1 \"${file1Title}\" --L2 \"${file2Title}\"";
            }
        }

        public bool SupportsMerge
        {
            get
            {
                return SupportsCompare;
            }
        }

        public string ThreeWayExecutable
        {
            get
            {
                return @"C:\Program Files\KDiff3\kdiff3.exe";
            }
        }

        public string ThreeWayArguments
        {
            get
            {
                // Here the ancestor is the first path and gets the first label, with the two
                // versions after it. Token order differs from tool to tool, so each template must
                // follow its own tool's argument order.
                return "\"${ancestorFilePath}\" \"${file1Path}\" \"${file2Path}\" --L1 \"${ancestorFileTitle}\" --L2 \"${file1Title}\" --L3 \"${file2Title}\" --output \"${mergeFilePath}\"";
            }
        }
    }

    public class DiffMergeTool : IExternalCompareTool
    {
        public string Name
        {
            get
            {
                return "DiffMerge";
            }
        }

        public string DisplayName
        {
            get
            {
                return Name;
            }
        }

        public bool SupportsCompare
        {
            get
            {
                return true;
            }
        }

        public string TwoWayExecutable
        {
            get
            {
                return @"C:\Program Files\SourceGear\DiffMerge\DiffMerge.exe";
            }
        }

        public string TwoWayLocalArguments
        {
            get
            {
                // In this tool's templates the options come before the paths. The remote form adds
                // a read-only flag for the first file as well as the second.
                return "/ro2 /title1=\"${file1Title}\" /title2=\"${file2Title}\" \"${file1Path}\" \"${file2Path}\"";
            }
        }

        public string TwoWayRemoteArguments
        {
            get
            {
                return "/ro1 /ro2 /title1=\"${file1Title}\" /title2=\"${file2Title}\" \"${file1Path}\" \"${file2Path}\"";
            }
        }

        public bool SupportsMerge
        {
            get
            {
                return SupportsCompare;
            }
        }

        public string ThreeWayExecutable
        {
            get
            {
                return @"C:\Program Files\SourceGear\DiffMerge\DiffMerge.exe";
            }
        }

        public string ThreeWayArguments
        {
            get
            {
                // The result path leads, and the ancestor sits between the two version paths.
                return "/result=\"${mergeFilePath}\" /ro2 /title1=\"${file1Title}\" /title2=\"${file2Title}\" /title3=\"${file2Title}\" \"${file1Path}\" \"${ancestorFilePath}\" \"${file2Path}\"";
            }
        }
    }

    public class P4MergeTool : IExternalCompareTool
    {
        public string Name
        {
            get
            {
                return "P4Merge";
            }
        }

        public string DisplayName
        {
            get
            {
                return Name;
            }
        }

        public bool SupportsCompare
        {
            get
            {
                return true;
            }
        }

        public string TwoWayExecutable
        {
            get
            {
                return @"C:\Program Files\Perforce\p4merge.exe";
            }
        }

        public string TwoWayLocalArguments
        {
            get
            {
                // The local and remote templates are the same plain pair of paths, with no titles.
                return "\"${file1Path}\" \"${file2Path}\"";
            }
        }

        public string TwoWayRemoteArguments
        {
            get
            {
                return "\"${file1Path}\" \"${file2Path}\"";
            }
        }

        public bool SupportsMerge
        {
            get
            {
                return SupportsCompare;
            }
        }

        public string ThreeWayExecutable
        {
            get
            {
                return @"C:\Program Files\Perforce\p4merge.exe";
            }
        }

        public string ThreeWayArguments
        {
            get
            {
                // Paths run ancestor first, then file2 before file1, then the merge output, so the
                // two versions appear in reverse of their token numbering.
                return "\"${ancestorFilePath}\" \"${file2Path}\" \"${file1Path}\" \"${mergeFilePath}\"";
            }
        }
    }

    public class WinMergeTool : IExternalCompareTool
    {
        public string Name
        {
            get
            {
                return "WinMerge";
            }
        }

        public string DisplayName
        {
            get
            {
                return Name;
            }
        }

        public bool SupportsCompare
        {
            get
            {
                return true;
            }
        }

        public string TwoWayExecutable
        {
            get
            {
                return @"C:\Program Files\WinMerge\WinMergeU.exe";
            }
        }

        public string TwoWayLocalArguments
        {
            get
            {
                // The remote form differs only by an extra flag placed before the trailing one.
                return "\"${file1Path}\" \"${file2Path}\" /dl \"${file1Title}\" /dr \"${file2Title}\" /wr";
            }
        }

        public string TwoWayRemoteArguments
        {
            get
            {
                return "\"${file1Path}\" \"${file2Path}\" /dl \"${file1Title}\" /dr \"${file2Title}\" /lr /wr";
            }
        }

        public bool SupportsMerge
        {
            get
            {
                return false;    // WinMerge does not support 3-way merge
            }
        }

        public string ThreeWayExecutable
        {
            get
            {
                // These return null rather than empty strings, unlike the custom entry, so code
                // reading the three-way properties must handle null when SupportsMerge is false.
                return null;
            }
        }

        public string ThreeWayArguments
        {
            get
            {
                return null;
            }
        }
    }

    public class ClearCaseDiffMergeTool : IExternalCompareTool
    {
        public string Name
        {
            get
            {
                return "ClearCase Diff Merge";
            }
        }

        public string DisplayName
        {
            get
            {
                return Name;
            }
        }

        public bool SupportsCompare
        {
            get
            {
                return true;
            }
        }

        public string TwoWayExecutable
        {
            get
            {
                // Both executables point at the same absolute path.
                return @"C:\Program Files\IBM\RationalSDLC\ClearCase\bin\cleardiffmrg.exe";
            }
        }

        public string TwoWayLocalArguments
        {
            get
            {
                return "\"${file1Path}\" \"${file2Path}\"";
            }
        }

        public string TwoWayRemoteArguments
        {
            get
            {
                return "\"${file1Path}\" \"${file2Path}\"";
            }
        }

        public bool SupportsMerge
        {
            get
            {
                return SupportsCompare;
            }
        }

        public string ThreeWayExecutable
        {
            get
            {
                return @"C:\Program Files\IBM\RationalSDLC\ClearCase\bin\cleardiffmrg.exe";
            }
        }

        public string ThreeWayArguments
        {
            get
            {
                // Base and output are given by named options ahead of the two version paths.
                return "-base \"${ancestorFilePath}\" -out \"${mergeFilePath}\" \"${file1Path}\" \"${file2Path}\"";
            }
        }
    }
}
