/*
 * Keeps one process-wide registry of editor view controllers, indexed both by a unique file name
 * and by a numeric document id, and builds new controllers through a factory the caller supplies.
 * New editors get a name made of a time stamp and a counter. A name that is already registered is
 * reused only while its controller still has an editor; otherwise a new controller replaces it.
 * UpdateEditor later re-keys a controller from its generated name to an artifact id, and
 * DeleteController removes it from both maps. Each creation path enters the controller in both
 * dictionaries with the same counter value while holding lockControllers.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace com.ibm.team.foundation.ui.editors
{
    public class RtcEditorManager
    {
        /// <summary>
        /// Guards the lazy creation below, so callers that arrive at the same time on first use
        /// still share a single instance.
        /// </summary>
        private static object lockClass = new object();
        private static RtcEditorManager instance = null;
        public static RtcEditorManager DefaultInstance
        {
            get
            {
                lock (lockClass)
                {
                    if (instance == null)
                    {
                        instance = new RtcEditorManager();
                    }
                    return RtcEditorManager.instance;
                }
            }
        }

        /// <summary>
        /// Shared id source for both creation paths. It starts at 1, so an id of 0 never names a
        /// controller, and DeleteController relies on that to mean "not found". Each registration
        /// takes the current value and then increments it, so three editors in a row get ids 1, 2
        /// and 3.
        /// </summary>
        private static uint runningEditorCounter = 1;
        private string editFolder;
        public string EditFolder
        {
            get { return editFolder; }
            private set { editFolder = value; }
        }

        private Dictionary<string, RtcEditViewController> controllersByFileName = new Dictionary<string, RtcEditViewController>();
        private Dictionary<UInt32, RtcEditViewController> controllersById = new Dictionary<UInt32, RtcEditViewController>();
        private Object lockControllers = new Object();

        private RtcEditorManager()
        {
            // Fixed once, when the singleton is first built: ".jazz-edit-" followed by that
            // moment's date and time in yyyyMMdd-HHmmss form.
            this.EditFolder = System.String.Format(".jazz-edit-{0}", System.DateTime.Now.ToString("yyyyMMdd-HHmmss"));
        }

        public RtcEditViewController GetControllerForNew(DependencyObject parent, IRtcEditViewControllerFactory factory)
        {
            RtcEditViewController controller = null;
            lock (lockControllers)
            {
                // The time stamp has one-second resolution, so the running counter is appended
                // to keep names of new editors created in the same second distinct.
                string uniqueFileName = System.DateTime.Now.ToString("yyyyMMdd-HHmmss") + "-" + runningEditorCounter;
                // true marks the controller as a brand-new editor; the by-name path passes false.
                controller = factory.CreateController(parent, uniqueFileName, runningEditorCounter, true);
                controllersByFileName.Add(uniqueFileName, controller);
                controllersById.Add(runningEditorCounter, controller);
                runningEditorCounter++;
            }
            return controller;
        }

        public RtcEditViewController GetController(DependencyObject parent, string uniqueFileName, out bool exists, IRtcEditViewControllerFactory factory)
        {
            RtcEditViewController controller = null;
            lock (lockControllers)
            {
                if (controllersByFileName.ContainsKey(uniqueFileName))
                {
                    var c = controllersByFileName[uniqueFileName];
                    // A controller whose editor is gone is not handed back; it is cleaned up and a
                    // fresh controller with a new id is registered under the same name.
                    if (c.Editor != null)
                    {
                        exists = true;
                        return c;
                    }
                    else
                    {
                        c.CleanupController();
                    }
                }
                // Dictionary.Add throws ArgumentException if uniqueFileName is still a key at this
                // point, and the id map would then be left unchanged.
                controller = factory.CreateController(parent, uniqueFileName, runningEditorCounter, false);
                controllersByFileName.Add(uniqueFileName, controller);
                controllersById.Add(runningEditorCounter, controller);
                runningEditorCounter++;
                exists = false;
            }
            return controller;
        }

        public RtcEditViewController GetController(string uniqueFileName)
        {
            RtcEditViewController controller = null;
            lock (lockControllers)
            {
                // Returns null for an unknown name.
                if (controllersByFileName.ContainsKey(uniqueFileName)) return controllersByFileName[uniqueFileName];
            }
            return controller;
        }

        public RtcEditViewController GetControllerById(uint documentId)
        {
            // Returns null for an unknown id.
            if (controllersById.ContainsKey(documentId))
            {
                return controllersById[documentId];
            }
            return null;
        }

        internal void DeleteController(string uniqueFileName)
        {
            lock (lockControllers)
            {
                RtcEditViewController controller = null;
                if (!string.IsNullOrEmpty(uniqueFileName))
                {
                    if (controllersByFileName.ContainsKey(uniqueFileName))
                    {
                        controller = controllersByFileName[uniqueFileName];
                        controllersByFileName.Remove(uniqueFileName);
                    }
                    // controllersById is keyed only by id, so the id is found by scanning values,
                    // which takes time in step with the number of open editors.
                    if (controllersById.ContainsValue(controller))
                    {
                        UInt32 found = 0;
                        foreach(KeyValuePair<UInt32, RtcEditViewController> pair in controllersById){
                            if (pair.Value == controller)
                            {
                                found = pair.Key;
                                break;
                            }
                        }
                        // 0 is the not-found value, because ids start at 1.
                        if(found != 0){
                            controllersById.Remove(found);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Re-keys the controller with this id from whatever name it had to artifactId, so lookups
        /// by the artifact id find the open editor; its id entry stays the same.
        /// </summary>
        internal void UpdateEditor(uint documentId, string artifactId)
        {
            lock (lockControllers)
            {
                if (controllersById.ContainsKey(documentId))
                {
                    RtcEditViewController controller = controllersById[documentId];
                    if (controller != null)
                    {
                        string existingUniqueFileName = string.Empty;
                        foreach (KeyValuePair<string, RtcEditViewController> pair in controllersByFileName)
                        {
                            if (pair.Value == controller)
                            {
                                existingUniqueFileName = pair.Key;
                                break;
                            }
                        }
                        if (existingUniqueFileName != null) { controllersByFileName.Remove(existingUniqueFileName); }
                        // Add throws if artifactId already names a controller.
                        controllersByFileName.Add(artifactId, controller);
                    }
                }
            }
        }

    }
}
