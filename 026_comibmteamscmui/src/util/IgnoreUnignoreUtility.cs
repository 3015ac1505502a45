/*
 * Lets the user choose files to ignore or un-ignore in a shared sandbox, and writes ignore
 * patterns into .jazzignore files. Ignore shows its pattern window first and fetches the share
 * directory's properties only after the user accepts. Unignore fetches the properties first and
 * shows its window only for a shared, logged-in repository. Both then hand the work to
 * FilesystemUtil progress operations. CreateIgnoreFiles groups patterns by target directory,
 * rewrites one ignore file per existing directory and deletes ignore files under the share roots
 * that received no patterns. GetText formats one pattern list as a continued property value.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.filesystem.rest.client.resource;
using com.ibm.team.foundation.ui;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.common.exceptions;
using com.ibm.team.foundation.core.io;
using com.ibm.team.foundation.core;
using com.ibm.team.process.ui.authentication;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common;

namespace com.ibm.team.scm.ui.util
{
    public partial class IgnoreUnignoreUtility
    {
        /// <summary>
        /// The name of the file written for each directory, and of the files searched for when old
        /// ones are pruned.
        /// </summary>
        private const String JAZZIGNORE_FILE = ".jazzignore";

        /// <summary>
        /// Header for ignore files written at a share root, where core.ignore.recursive applies
        /// project-wide according to this text.
        /// </summary>
        public const String GLOBAL_TEXT =
@"### Jazz Ignore 0
# Default value for core.ignore.recursive is *.class
#  Changing this value changes check-in behaviour for the entire project. 
#
# Default value for core.ignore is bin
#  Changing this value changes check-in behaviour for the local directory.
#
# Ignore properties should contain a space separated list of filename patterns.
# Each pattern is case sensitive and surrounded by braces ('{' and '}'). 
# ""*"" matches zero or more characters, and ""?"" matches single characters. 
#
#   e.g: {*.sh} {\.*}    ignores shell scripts and hidden files

# NOTE: modifying ignore files will not change the ignore status of derived 
# resources.

";

        /// <summary>
        /// Header for ignore files in directories that are not share roots; its text states that
        /// core.ignore.recursive is ignored there.
        /// </summary>
        public const string LOCAL_TEXT =
@"### Jazz Ignore 0
# The property core.ignore specifies a list of file patterns that will be
# ignored in this directory. 
#
# The value of core.ignore.recursive will be ignored.
#
# Ignore properties should contain a space separated list of filename patterns.
# Each pattern is case sensitive and surrounded by braces ('{' and '}'). 
# ""*"" matches zero or more characters, and ""?"" matches single characters. 
#
#   e.g: {*.sh} {\.*}    ignores shell scripts and hidden files

# NOTE: modifying ignore files will not change the ignore status of derived 
# resources.

";

        public static void Ignore(String sandbox, String sharedir, List<String> selectedFiles)
        {
            // The list is copied into an array because the window takes a string array.
            var array = new String[selectedFiles.Count];
            selectedFiles.CopyTo(array, 0);
            IgnoreListWindow window = new IgnoreListWindow(sandbox, sharedir, array);
            WPFUtil.ParentToWin32Window(window);
            WPFUtil.ShowModalDialog(window);
            // DialogResult is a nullable bool, so closing the window without accepting (null or
            // false) skips the whole operation.
            if (window.DialogResult == true)
            {
                FilesystemClient client = FilesystemClient.DefaultInstance;
                IList<Pattern> ignorePatterns = window.NewPatterns;
                IList<string> ignoreFiles = window.IgnoredFiles;

                ProgressMonitorDialog pm = new ProgressMonitorDialog(null, SCMUILibraryResources.IGNORE);
                OperationRunner<FilesystemUtil.GetResourcePropertiesArgs, ResourcePropertiesDTO> runner = new OperationRunner<FilesystemUtil.GetResourcePropertiesArgs, ResourcePropertiesDTO>(pm);
                // Properties are read for the share directory, not the selected files, because the
                // share supplies the repository and the context item the ignores are applied to.
                runner.Run(FilesystemUtil.DoGetResourceProperties, new FilesystemUtil.GetResourcePropertiesArgs(sandbox, sharedir), delegate(FilesystemUtil.GetResourcePropertiesArgs args, ResourcePropertiesDTO properties, bool isCancelled, Exception error)
                {
                    if (isCancelled)
                        return;
                    if (error != null)
                    {
                        if (error is WorkspaceOutofSyncException)
                            FilesystemUtil.WarnOutOfSyncWorkspaces(error as WorkspaceOutofSyncException);
                        else
                            ExceptionHandler.Handle(SCMUILibraryResources.IGNORE, SCMUILibraryResources.ERROR_RESOURCE_PROPERTIES, error);
                        return;
                    }
                    if (properties.Shared)
                    {
                        String repoUrl = FilesystemClient.DefaultInstance.GetRepositoryUrl(properties.Share.RepositoryId);
                        ITeamRepository repository = RepositoryConnectionUtils.ValidateRepositoryConnection(null, repoUrl);
                        // If the repository is not logged in, nothing happens and no message is
                        // shown.
                        if (RepositoryConnectionUtils.IsRepoLoggedIn(repository))
                        {
                            // The user can still back out here after being told of pending changes
                            // on the files about to be ignored; the patterns were already chosen
                            // in the window.
                            if (!PreferencesUtil.ConfirmPendingChanges(ignoreFiles))
                                return;
                            String shareItemId = properties.Share.ContextItemId;
                            FilesystemUtil.IgnoreWithProgress(sandbox, repoUrl, shareItemId, ignorePatterns);
                        }
                    }
                });
            }
        }

        public static void Unignore(String sandbox, String shareDir, List<String> selectedFiles)
        {
            ProgressMonitorDialog pm = new ProgressMonitorDialog(null, SCMUILibraryResources.UPDATING_IGNORES);
            OperationRunner<FilesystemUtil.GetResourcePropertiesArgs, ResourcePropertiesDTO> runner = new OperationRunner<FilesystemUtil.GetResourcePropertiesArgs, ResourcePropertiesDTO>(pm);
            // Unlike Ignore, the error, shared and login checks run before any window is shown, so
            // the un-ignore window never opens for an unshared or logged-out share.
            runner.Run(FilesystemUtil.DoGetResourceProperties, new FilesystemUtil.GetResourcePropertiesArgs(sandbox, shareDir), delegate(FilesystemUtil.GetResourcePropertiesArgs args, ResourcePropertiesDTO properties, bool isCancelled, Exception error)
            {
                if (isCancelled)
                    return;
                if (error != null)
                {
                    if (error is WorkspaceOutofSyncException)
                        FilesystemUtil.WarnOutOfSyncWorkspaces(error as WorkspaceOutofSyncException);
                    else
                        ExceptionHandler.Handle(SCMUILibraryResources.IGNORE, SCMUILibraryResources.ERROR_RESOURCE_PROPERTIES, error);
                    return;
                }
                if (properties.Shared)
                {
                    String repoUrl = FilesystemClient.DefaultInstance.GetRepositoryUrl(properties.Share.RepositoryId);
                    ITeamRepository repository = RepositoryConnectionUtils.ValidateRepositoryConnection(null, repoUrl);
                    if (RepositoryConnectionUtils.IsRepoLoggedIn(repository))
                    {
                        var array = new String[selectedFiles.Count];
                        selectedFiles.CopyTo(array, 0);
                        UnIgnoreListWindow window = new UnIgnoreListWindow(sandbox, shareDir, array);
                        WPFUtil.ParentToWin32Window(window);
                        WPFUtil.ShowModalDialog(window);
                        if (window.DialogResult == true)
                        {
                            IList<JazzIgnoreRuleDTO> ruleList = window.IgnoreRuleList;
                            // An empty rule list starts no operation, even when the window was
                            // accepted.
                            if(ruleList.Count>0)FilesystemUtil.UnIgnoreWithProgress(sandbox, selectedFiles, ruleList);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Patterns are first grouped in a Hashtable keyed by target directory, each value an
        /// ArrayList of patterns; the keys then drive both the writing and the pruning below.
        /// </summary>
        public static void CreateIgnoreFiles(Collection<Pattern> patterns, IList<string> listOfShareRoots)
        {
            Hashtable temp = new Hashtable();
            foreach (Pattern pattern in patterns)
            {
                string root = pattern.Directory;
                // A project-global pattern moves to a share root that contains its directory. If
                // several roots contain it, the last one in the list wins; if none does, it stays
                // in its own directory.
                if (pattern.Scope == "project-global")
                {
                    foreach (string path in listOfShareRoots)
                    {
                        if (ResilientPath.IsSameOrChildOf(pattern.Directory, path))
                        {
                            root = path;
                        }
                    }
                }
                // An existing key that ResilientPath treats as equal is reused, so two spellings
                // of one directory share a single entry instead of being split by the Hashtable's
                // exact string match.
                foreach (String key in temp.Keys)
                {
                    if (ResilientPath.Equals(key, root))
                    {
                        root = key;
                        break;
                    }
                }

                if (!temp.Contains(root))
                {
                    temp[root] = new ArrayList();
                }
                ((ArrayList)temp[root]).Add(pattern);
            }
            foreach (String path in temp.Keys)
            {
                // Directories that do not exist get no file written.
                if (ResilientPath.Exists(path))
                {
                    String txt = LOCAL_TEXT;
                    // A directory that is itself a share root gets the global header; every other
                    // directory gets the local one.
                    if (ResilientPath.Contains(listOfShareRoots, path))
                    {
                        txt = GLOBAL_TEXT;
                    }
                    ArrayList ignores = (ArrayList)temp[path];
                    ArrayList recursive = new ArrayList();
                    ArrayList local = new ArrayList();
                    foreach (Pattern pattern in ignores)
                    {
                        // project-global and directory-recursive patterns go to
                        // core.ignore.recursive; every other scope goes to core.ignore.
                        if (pattern.Scope == "project-global" || pattern.Scope == "directory-recursive")
                        {
                            recursive.Add(pattern);
                        }
                        else
                        {
                            local.Add(pattern);
                        }
                    }

                    // Example: recursive patterns *.class and bin give the lines
                    // "core.ignore.recursive=  \", "\t{*.class} \" and "\t{bin} ". The backslashes
                    // continue the value, and an empty list leaves nothing after "= ".
                    txt += "core.ignore.recursive= ";
                    txt += GetText(recursive);
                    txt += "\n\n";

                    txt += "core.ignore=";
                    txt += GetText(local);

                    // The StreamWriter overwrites any existing file, so earlier content is
                    // replaced, not merged.
                    using (StreamWriter writer = new StreamWriter(ResilientPath.Combine(path, JAZZIGNORE_FILE)))
                    {
                        // Re-reading the text line by line turns each "\n" and each line break in
                        // the verbatim headers into the writer's newline. The last line is written
                        // with Write, so the file ends without a trailing newline.
                        StringReader strReader = new StringReader(txt);
                        String line = strReader.ReadLine();
                        String nextLine = null;
                        while (line != null)
                        {
                            nextLine = strReader.ReadLine();
                            if(nextLine!=null){
                                writer.WriteLine(line);
                            }
                            else writer.Write(line);
                            line = nextLine;
                        }

                    }
                }
            }
            // Any .jazzignore under a share root whose directory got no patterns in this call is
            // deleted, so the patterns passed in are the complete ignore set for those roots.
            foreach (String root in listOfShareRoots)
            {
                String[] paths = Directory.GetFiles(root, JAZZIGNORE_FILE, SearchOption.AllDirectories);
                foreach (String path in paths)
                {
                    String direc = ResilientPath.GetDirectoryName(path);
                    // The same equality lookup as above maps the file's directory onto a stored
                    // key before the Contains test.
                    foreach (String key in temp.Keys)
                    {
                        if (ResilientPath.Equals(key, direc))
                        {
                            direc = key;
                            break;
                        }
                    }
                    if (!temp.Contains(direc))
                    {
                        File.Delete(path);
                    }
                }
            }
        }

        /// <summary>
        /// Returns an empty string for an empty list. Otherwise each pattern becomes a
        /// backslash-continued, tab-indented line with its name in braces, and one final space ends
        /// the value.
        /// </summary>
        private static string GetText(ArrayList list)
        {
            string txt = string.Empty;
            if (list.Count > 0)
            {
                foreach (Pattern pattern in list)
                {
                    txt += " \\\n";
                    txt += "\t{" + pattern.Name + "}";
                }
                txt += " ";
            }
            return txt;
        }
    }
}
