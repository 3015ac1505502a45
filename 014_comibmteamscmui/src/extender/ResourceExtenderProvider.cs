using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

using com.ibm.team.filesystem.client;
using com.ibm.team.foundation.core.io;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.scm.ui.jazzproperties;
using com.ibm.team.scm.ui.resources;

using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

using EnvDTE;

namespace com.ibm.team.scm.ui.extender
{
    /// <summary>
    /// Provide the extender context for SCC extended properties windows.
    /// <remarks>
    /// When extenders are requested by the DTE, this provider will extend
    /// extender objects that can be associated with repository resources.
    /// </remarks>
    /// </summary>
    public class ResourceExtenderProvider : EnvDTE.IExtenderProvider
    {
        private static string extenderName = "ResourceExtender";
        public static string[] providedCATIDs = new string[] {
            "{A2392464-7C22-11d3-BDCA-00C04F688E50}",
            "{610d4611-d0d5-11d2-8599-006097c68e81}",
            "{610d4616-d0d5-11d2-8599-006097c68e81}",
            "{610d4612-d0d5-11d2-8599-006097c68e81}",
            "{610d4613-d0d5-11d2-8599-006097c68e81}",
            "{610D4614-D0D5-11D2-8599-006097C68E81}",
            "{610D4615-D0D5-11D2-8599-006097C68E81}",
            "{4EF9F003-DE95-4d60-96B0-212979F2A857}",
            "{8D58E6AF-ED4E-48B0-8C7B-C74EF0735451}",
            "{914FE278-054A-45DB-BF9E-5F22484CC84C}",
            "{E0FDC879-C32A-4751-A3D3-0B3824BD575F}",
            "{EA5BD05D-3C72-40A5-95A0-28A2773311CA}",
            "{932DC619-2EAA-4192-B7E6-3D15AD31DF49}",
            "{AC2912B2-50ED-4E62-8DFF-429B4B88FC9E}",
            "{79231B36-6213-481D-AA7D-0F931E8F2CF9}",
            "{EE8299CB-19B6-4f20-ABEA-E1FD9A33B683}",
            "{EE8299C9-19B6-4f20-ABEA-E1FD9A33B683}",
            "{EE8299CA-19B6-4f20-ABEA-E1FD9A33B683}",
            "{E6FDF86C-F3D1-11D4-8576-0002A516ECE8}",
            "{E6FDF869-F3D1-11D4-8576-0002A516ECE8}",
            "{E6FDF86A-F3D1-11D4-8576-0002A516ECE8}",
            "{EEF81A81-D390-4725-B16D-E103E0F967B4}",
            "{E231573C-C018-4768-A383-18B73F267E71}",
            "{0A7F7E5E-5D30-41DD-9065-1A294D736F44}",
        };
        private SccProviderService sccService;
        private readonly BasicResourceExtenderProvider basicExtenderProvider = new BasicResourceExtenderProvider(false);

        // use this to track active extenders. We use this so we can have our extenders notified when the 
        // state of a resource changes. The structure is cleared when the solution is closed.
        // A Hashtable is used so that we can provide a case insensitive comparer.
        private Hashtable trackedExtenders = new Hashtable(new ResilientPathComparer());

        public ResourceExtenderProvider(SccProviderService sccService)
        {
            String methodName = MethodBase.GetCurrentMethod().DeclaringType.FullName + @"::" + MethodBase.GetCurrentMethod().Name;

            RTCTrace.Msg(TraceLevel.Verbose, "Entering " + methodName);

            this.sccService = sccService;
            // Both subscriptions are made once per provider instance and are never removed here.
            SyncCache.Instance.SyncStatusEvent += new SyncCache.SyncStatusHandler(SyncCache_SyncStatusEvent);
            sccService.AfterCloseSolution += new EventHandler(sccService_AfterCloseSolution);

            RTCTrace.Msg(TraceLevel.Verbose, "Leaving " + methodName);
        }

        public static string ExtenderName
        {
            get
            {
                return extenderName;
            }
        }

        #region IExtenderProvider Members
        public bool CanExtend(string ExtenderCATID, string ExtenderName, object ExtendeeObject)
        {
            // Don't try to extend anything while the solution is closing.
            if (!this.sccService.Active || this.sccService.IsSolutionClosing)
            {
                return false;
            }

            bool canExtend = false;

            // if the extender is one we support
            // Workaround: JBUG 48054: SCM - Extending a ProjectItem returns non-extenable object that fails
            // Some projects do not have an extender CATID. In that situation, we can't tell what kind of 
            // extendee we have. We get a desgin time exception. To prevent this, we'll check whether the extendee 
            // has the CATID property and only extend the object if it does have it.
            PropertyDescriptor extenderCATIDProp = TypeDescriptor.GetProperties(ExtendeeObject)["ExtenderCATID"];
            // Four checks must all pass: the name is ours, the requested CATID is listed, and the
            // extendee exposes its own ExtenderCATID, which is also listed. An extendee lacking
            // that property is never extended. The && order keeps GetValue from running when the
            // property is absent.
            if (ExtenderName.Equals(ResourceExtenderProvider.ExtenderName) && ExtenderEquals(ExtenderCATID) 
                && extenderCATIDProp != null && ExtenderEquals(extenderCATIDProp.GetValue(ExtendeeObject).ToString()) )
            {
                //// if the extendee object is one we will extend
                String fullPath = GetFullPath(ExtenderCATID, ExtendeeObject);

                //Get this resource Properties, we only care if the resource is Shared
                SyncCache.SyncInfo cachedResource = SyncCache.Instance.GetSyncStatus(fullPath);
                // Only shared resources get an extender. Unshared or unknown paths return false,
                // so the properties window shows no SCM properties for them.
                canExtend = cachedResource.Shared;
            }
            else
            {
                canExtend = false;
            }

            return canExtend;
        }

        public object GetExtender(string ExtenderCATID, string ExtenderName, object ExtendeeObject,
            IExtenderSite ExtenderSite, int Cookie)
        {
            BasicResourceExtender extender = null;
            if (CanExtend(ExtenderCATID, ExtenderName, ExtendeeObject))
            {
                // The path is computed again with the same inputs CanExtend used, so it should
                // match the path whose Shared status was checked.
                String strFullPath = GetFullPath(ExtenderCATID, ExtendeeObject);

                Debug.Assert(!String.IsNullOrEmpty(strFullPath));
                extender = CreateExtender(strFullPath);
                extender.Init(ExtenderCATID, ExtendeeObject, ExtenderSite, Cookie, this);

                // Registration is keyed by full path. A later extender for the same path replaces
                // the earlier one, so only the newest receives MarkDirty.
                trackedExtenders[strFullPath] = extender;
            }

            return extender;
        }

        public BasicResourceExtender GetExtender(string strFullPath)
        {
            // An existing tracked extender is reused. Otherwise a fresh one is built and
            // initialised by path only, and it is not tracked, so it never gets sync
            // notifications.
            if (trackedExtenders.Contains(strFullPath))
            {
                return trackedExtenders[strFullPath] as BasicResourceExtender;
            }

            BasicResourceExtender e = CreateExtender(strFullPath);
            e.Init(strFullPath);

            return e;
        }

        /// <summary>
        /// The extender of the resource's kind: whether the path is an existing file, and whether
        /// SyncCache marks it ignored (ScmUILibrary's extenders, whose edits apply at once).
        /// </summary>
        private BasicResourceExtender CreateExtender(String strFullPath)
        {
            return basicExtenderProvider.CreateExtender(strFullPath, PROPERTIES_EDIT_MODE.IMMEDIATE);
        }

        #endregion

        #region Helpers
        /// <summary>
        /// Determines whether the extender guid provided is equal to the one specifed in the underlying VS package element
        /// Our extenders can be applied to several extendeetypes, these types are specified in the CATID (guid) list. We only want to 
        /// add our extender to extendeeobjects that match one of the ones in the list
        /// </summary>
        /// <param name="providedCATID">The extender guid provided by the DTE to our provider</param>
        /// <param name="CATID">One of the guids from the CATID list in the vspackage element</param>
        /// <returns>Whether the guid are equal or not</returns>
        private bool ExtenderEquals(string providedCATID, string CATID)
        {
            // The comparison ignores case because the CATID list mixes upper and lower case hex
            // digits.
            return CATID.Equals(providedCATID, StringComparison.OrdinalIgnoreCase);
        }
        private bool ExtenderEquals(string[] providedCATIDs, string CATID)
        {
            foreach (string providedCATID in providedCATIDs)
            {
                if (ExtenderEquals(providedCATID, CATID))
                {
                    return true;
                }
            }
            return false;
        }
        private bool ExtenderEquals(string CATID)
        {
            return ExtenderEquals(providedCATIDs, CATID);
        }

        /// <summary>
        /// Determine the full path of the resource we are getting an extender for. 
        /// </summary>
        /// <param name="ExtenderCATID">Parameter from the get extender request</param>
        /// <param name="ExtendeeObject">Parameter from the get extender request</param>
        /// <returns>Full path to resource</returns>
        public String GetFullPath(String ExtenderCATID, object ExtendeeObject)
        {
            PropertyDescriptor propertyDescriptor = null;

            // How to get the path varies depending on whether the extendee is the solution or a project
            if (IsSolution(ExtenderCATID))
            {
                propertyDescriptor = TypeDescriptor.GetProperties(ExtendeeObject)["Path"];
            }
            else
            {
                propertyDescriptor = TypeDescriptor.GetProperties(ExtendeeObject)["FullPath"];
            }

            // Some projects have neither Path nor FullPath and expose ProjectFile instead. Any
            // other extendee without a path property throws, and CanExtend lets that exception
            // propagate.
            if (propertyDescriptor == null)
            {
                if (IsProject(ExtenderCATID))
                {
                    propertyDescriptor = TypeDescriptor.GetProperties(ExtendeeObject)["ProjectFile"];
                }

                if (propertyDescriptor == null)
                {
                    throw new NullReferenceException(ScmUIResources.FAILED_PROPERTY);
                }
            }

            string strFullPath = propertyDescriptor.GetValue(ExtendeeObject) as String;
            if (strFullPath == null)
            {
                throw new NullReferenceException(ScmUIResources.FAILED_PROPERTY_VALUE);
            }

            // Some project extendees report a folder as FullPath. Appending FileName turns it into
            // the project file path, which is the key SyncCache and trackedExtenders use. If
            // FileName is missing or empty, the folder path is returned as is.
            if (IsProject(ExtenderCATID) && Directory.Exists(strFullPath))  //The full path is actually just a folder.
            {
                PropertyDescriptor fileNameProperty = TypeDescriptor.GetProperties(ExtendeeObject)["FileName"];
                if (fileNameProperty != null)
                {
                    string fileName = fileNameProperty.GetValue(ExtendeeObject) as String;
                    if (!String.IsNullOrEmpty(fileName))
                    {
                        strFullPath = ResilientPath.Combine(strFullPath, fileName);
                    }
                }
            }

            return strFullPath;
        }
        public bool IsSolution(String ExtenderCATID)
        {
            // This is the first entry of providedCATIDs. The solution exposes its path as "Path"
            // rather than "FullPath".
            return ExtenderEquals("{A2392464-7C22-11d3-BDCA-00C04F688E50}", ExtenderCATID);
        }
        public bool IsProject(String ExtenderCATID)
        {
            // This is a subset of providedCATIDs. Only these CATIDs get the ProjectFile fallback
            // and the folder-to-file correction in GetFullPath.
            string[] CATIDs = { "{610d4616-d0d5-11d2-8599-006097c68e81}", "{610d4612-d0d5-11d2-8599-006097c68e81}",
                "{610D4614-D0D5-11D2-8599-006097C68E81}", "{4EF9F003-DE95-4d60-96B0-212979F2A857}",
                "{E0FDC879-C32A-4751-A3D3-0B3824BD575F}", "{EE8299CB-19B6-4f20-ABEA-E1FD9A33B683}", "{E6FDF86C-F3D1-11D4-8576-0002A516ECE8}" };
            return ExtenderEquals(CATIDs, ExtenderCATID);
        }

        #endregion

        private void SyncCache_SyncStatusEvent(object o, SyncCache.SyncStatusEventArgs e)
        {
            //Update extender.
            String copyFileArea = SyncCache.Instance.GetCopyFileArea();
            // With no copy file area, resource paths cannot be mapped to OS paths, so no extender
            // is marked dirty. The property browser refresh below still runs.
            if (!String.IsNullOrEmpty(copyFileArea))
            {
                if (e.resourcePaths != null)
                {
                    foreach (String resourcePath in e.resourcePaths)
                    {
                        // Null or empty relative paths are skipped so they are never converted
                        // into a lookup key.
                        if (String.IsNullOrEmpty(resourcePath))
                        {
                            continue;
                        }

                        String fullPath = FilesystemClient.DefaultInstance.GetOSPath(copyFileArea, resourcePath, null);
                        // Lookup goes through ResilientPathComparer, so the OS path built here
                        // matches keys stored in GetExtender even when they differ in case.
                        if (trackedExtenders.ContainsKey(fullPath))
                        {
                            BasicResourceExtender extender = trackedExtenders[fullPath] as BasicResourceExtender;
                            // Only extenders already handed to the DTE are marked dirty. Paths
                            // with no tracked extender are skipped, and untracked extenders are
                            // left alone.
                            extender.MarkDirty();
                        }
                    }
                }
            }
            
            //Update Solution Explorer's Properties.
            if (e.pscp2Projects != null || e.resourcePaths != null)
            {
                //If Sync actually finds out different SCC resource, refresh explorer properties.
                IVsUIShell shell = Package.GetGlobalService(typeof(SVsUIShell)) as IVsUIShell;
                if (shell != null)
                {
                    // Passing this value to RefreshPropertyBrowser makes the properties window
                    // re-read every property of the current selection, so new extender values
                    // appear without reselecting.
                    shell.RefreshPropertyBrowser(-2147352570);
                }
            }
        }

        private void sccService_AfterCloseSolution(object sender, EventArgs e)
        {
            // Tracked extenders are dropped when the solution closes so they do not outlive their
            // extendee objects and so keys from the old solution cannot collide with the next one.
            trackedExtenders.Clear();
        }
    }//end of Resource Extender Provider
}//end of namespace
