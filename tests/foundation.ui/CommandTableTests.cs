/*
 * Checks each Visual Studio package's command table (.vsct) against the compiled package. The
 * project file gives the table's path and resource name. The table's GUID and id symbols are read
 * into maps, and these are compared with the table's buttons, the package GUID, and the fields of
 * the package's GUID and id classes, found by reflection. The repository root is found by walking
 * up from the test output folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Xunit;

namespace Tests.foundation.ui
{
    /// <summary>
    /// The command table (.vsct) of each package that binds commands holds exactly the commands that
    /// the package binds, under the ids and command-set GUIDs of the package's id and guid classes,
    /// and the package names the table's resource. The tables compile only on Windows, so they are
    /// read here as XML.
    /// </summary>
    public class CommandTableTests
    {
        /// <summary>
        /// Every element lookup in a table must be qualified with this namespace; an unqualified
        /// Descendants call finds nothing.
        /// </summary>
        private static readonly XNamespace Vsct = "http://schemas.microsoft.com/VisualStudio/2005-10-18/CommandTable";

        [Fact]
        public void EachPackagesTableHoldsTheCommandsItBindsUnderTheCodesIdsAndGuids()
        {
            // Expected commands are written as "GuidSymbol:IDSymbol", the same form CheckTable
            // builds from each Button's guid and id attributes.
            CheckTable(typeof(com.ibm.team.build.BuildUIPackage), @"004_comibmteambuild\com.ibm.team.build.csproj",
                "com.ibm.team.build.PkgCmdIDList", "com.ibm.team.build.GuidList",
                "guidBuildPackageCmdSet:cmdidRTCBuilds");
            CheckTable(typeof(com.ibm.team.scm.ui.JazzSccProvider), @"014_comibmteamscmui\ScmUI.csproj",
                "com.ibm.team.scm.ui.CommandId", "com.ibm.team.scm.ui.GuidList",
                "guidFilesystemClientCmdSet:cmdidFilesystemClientPCToolWin", "guidScmUIHistoryViewCmdSet:cmdidHistoryView",
                "guidChangeSetExplorerCmdSet:cmdidChangesExplorerCommand", "guidRepositoryFileBrowserCmdSet:icmdFileBrowser",
                "guidSccProviderCmdSet:cmdidSandboxToolWindow", "guidSccProviderCmdSet:cmdidJazzSearch",
                "guidSccProviderCmdSet:icmdSearchChangeSets", "guidSccProviderCmdSet:icmdSearchComponents",
                "guidSccProviderCmdSet:icmdSearchWorksapceStream", "guidSccProviderCmdSet:icmdSearchSnapshots",
                "guidSccProviderCmdSet:icmdSearchLocks", "guidSccProviderCmdSet:icmdShowHistory");
            CheckTable(typeof(com.ibm.team.workitem.ui.WorkItemUI), @"022_comibmteamworkitemui\WorkItemUI.csproj",
                "com.ibm.team.workitem.ui.PkgCmdIDList", "com.ibm.team.workitem.ui.GuidList",
                "guidWorkItemUICmdSet:cmdidWorkItems", "guidWorkItemWebUICmdSet:cmdidAssociateWI",
                "guidActiveWorkItemCmdSet:cmdidActiveWorkToolbar");
            CheckTable(typeof(com.ibm.team.process.ui.teamartifacts.TeamArtifactPackage),
                @"039_comibmteamprocessuiteamartifacts\com.ibm.team.process.ui.teamartifacts.csproj",
                "com.ibm.team.process.ui.teamartifacts.PkgCmdIDList", "com.ibm.team.process.ui.teamartifacts.GuidList",
                "guidTeamArtifactCmdSet:cmdidTeamArtifactToolWindow", "guidTeamArtifactCmdSet:cmdidTeamDashboardToolWindow",
                "guidTeamArtifactCmdSet:icmdAcceptTeamInvite");
        }

        /// <summary>
        /// The table that the project compiles: its commands are the expected ones, each GUID and id
        /// that the code names has the code's value, its package is the package class, and the
        /// package's menu resource is the one the table is compiled to.
        /// </summary>
        private static void CheckTable(Type package, string project, string idClassName, string guidClassName, params string[] commands)
        {
            // Project paths are written with backslashes. Replacing them lets the paths resolve
            // where '/' is the separator.
            string projectPath = Path.Combine(RepositoryRoot(), project.Replace('\\', Path.DirectorySeparatorChar));
            // Single requires each project to compile exactly one command table; none or several
            // fails the test.
            XElement vsctCompile = XDocument.Load(projectPath).Descendants("VSCTCompile").Single();
            string tablePath = Path.Combine(Path.GetDirectoryName(projectPath), vsctCompile.Attribute("Include").Value.Replace('\\', Path.DirectorySeparatorChar));
            // The attribute is found by its type name. Its first constructor argument is the
            // resource name, which must equal the ResourceName the project gives VSCTCompile.
            CustomAttributeData menuResource = package.GetCustomAttributesData().Single(a => a.AttributeType.Name == "ProvideMenuResourceAttribute");
            Assert.Equal(vsctCompile.Attribute("ResourceName").Value, Convert.ToString(menuResource.ConstructorArguments[0].Value));

            XDocument table = XDocument.Load(tablePath);
            // guids is keyed by symbol name. ids is keyed by "guidName:idName", the same form as
            // the button list and the expected commands.
            Dictionary<string, Guid> guids = new Dictionary<string, Guid>();
            Dictionary<string, long> ids = new Dictionary<string, long>();
            foreach (XElement guidSymbol in table.Descendants(Vsct + "GuidSymbol"))
            {
                string guidName = guidSymbol.Attribute("name").Value;
                guids[guidName] = new Guid(guidSymbol.Attribute("value").Value);
                foreach (XElement idSymbol in guidSymbol.Elements(Vsct + "IDSymbol"))
                {
                    string value = idSymbol.Attribute("value").Value;
                    // An id starting with "0x" is read as hex, so "0x0100" gives 256; any other id
                    // is read as decimal.
                    ids[guidName + ":" + idSymbol.Attribute("name").Value] = value.StartsWith("0x") ? Convert.ToInt64(value.Substring(2), 16) : long.Parse(value);
                }
            }
            // The Commands element's package attribute names a GuidSymbol, and that GUID must
            // equal the package type's GUID.
            Assert.Equal(package.GUID, guids[table.Root.Element(Vsct + "Commands").Attribute("package").Value]);

            List<string> buttons = table.Descendants(Vsct + "Button").Select(b => b.Attribute("guid").Value + ":" + b.Attribute("id").Value).ToList();
            // Both lists are sorted, so button order in the table does not matter, but each
            // command must appear as often as it is expected.
            Assert.Equal(commands.OrderBy(c => c), buttons.OrderBy(c => c));

            // Passing true makes GetType throw if the named class is missing from the package's
            // assembly.
            Type idClass = package.Assembly.GetType(idClassName, true);
            Type guidClass = package.Assembly.GetType(guidClassName, true);
            const BindingFlags statics = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static;
            foreach (KeyValuePair<string, Guid> guid in guids)
            {
                FieldInfo field = guidClass.GetField(guid.Key, statics);
                // A GUID symbol may lack a field only if no button uses it.
                Assert.True(field != null || !buttons.Any(b => b.StartsWith(guid.Key + ":")), guid.Key + " is no field of " + guidClassName);
                if (field != null)
                {
                    Assert.Equal((Guid)field.GetValue(null), guid.Value);
                }
            }
            foreach (KeyValuePair<string, long> id in ids)
            {
                // Only the id's name after the colon is looked up, whichever GUID symbol it sits
                // under.
                FieldInfo field = idClass.GetField(id.Key.Split(':')[1], statics);
                Assert.True(field != null || !buttons.Contains(id.Key), id.Key + " is no constant of " + idClassName);
                if (field != null)
                {
                    // GetRawConstantValue needs a const field. Values of any integer type are
                    // widened to long so they compare with the parsed table value.
                    Assert.Equal(Convert.ToInt64(field.GetRawConstantValue()), id.Value);
                }
            }
        }

        private static string RepositoryRoot()
        {
            DirectoryInfo folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // If no ancestor folder holds the solution file, folder becomes null past the root and
            // the loop ends with an exception.
            while (!File.Exists(Path.Combine(folder.FullName, "TeamRepositoryExtension.slnx")))
            {
                folder = folder.Parent;
            }
            return folder.FullName;
        }
    }
}
