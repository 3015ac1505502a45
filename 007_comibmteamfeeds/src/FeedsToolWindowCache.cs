/*
 * Process-wide registry of feed tool windows, keyed by string, so an existing window can be found
 * and reused. The singleton is created under a static lock. Its constructor subscribes to the
 * mediator's ChannelRemoved and FeedsToolWindowDisposed events, which remove entries. Channel
 * removal looks entries up by channel URL. Writes take the same lock as instance creation, but
 * reads do not.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using com.ibm.team.RTC.NET.diagnostic;

using com.ibm.team.feeds.model;
using com.ibm.team.feeds.events;

namespace com.ibm.team.feeds
{
    public class FeedsToolWindowCache
    {

        private static Object lockinstance = new Object();

        private static FeedsToolWindowCache instance;

        private Dictionary<String, FeedsToolWindow> toolWindowRegistry;

        private FeedsToolWindowCache() {
          this.toolWindowRegistry = new Dictionary<String, FeedsToolWindow>();
          FeedsEventMediator.DefaultInstance.ChannelRemoved += new EventHandler<ChannelEventArgs>(OnChannelDeleted);
          FeedsEventMediator.DefaultInstance.FeedsToolWindowDisposed += new EventHandler<FeedsToolWindowEventArgs>(OnToolWindowDisposed);
        }

        /// <summary>
        /// If the constructor throws, the error is traced and null is returned. The next access
        /// tries again, because instance is still null.
        /// </summary>
        public static FeedsToolWindowCache DefaultInstance 
        {
            get { 
                lock (lockinstance)
                {
                    if (instance == null)
                    {
                        try
                        {
                            instance = new FeedsToolWindowCache();
                        }
                        catch (Exception e)
                        {
                            RTCTrace.Msg(TraceLevel.Error, "FeedsToolWindowCache: Default instance could not be created. Feeds will open in single document only - " + e);
                        }
                    }
                }
                return instance; 
            }
        }

        /// <summary>
        /// Returns null when the key is not registered.
        /// </summary>
        public FeedsToolWindow GetToolWindow(String key)
        {
            if (ExistsToolWindow(key))
            {
                return toolWindowRegistry[key];
            }
            return null;
        }

        public bool ExistsToolWindow(String key) {
          return this.toolWindowRegistry != null && this.toolWindowRegistry.ContainsKey(key);
        }

        /// <summary>
        /// If the key is already present, the first window is kept. The new window is neither
        /// stored nor disposed.
        /// </summary>
        public void AddToolWindow(String key, FeedsToolWindow toolWindow) {
          lock (lockinstance)
          {
              if (!this.toolWindowRegistry.ContainsKey(key))
              {
                  this.toolWindowRegistry.Add(key, toolWindow);
              }
          }
        }

        /// <summary>
        /// The entry is removed before Dispose is called. If the mediator raises
        /// FeedsToolWindowDisposed on this thread, OnToolWindowDisposed re-enters the lock, which
        /// Monitor allows, and finds nothing left to remove.
        /// </summary>
        public void DeleteToolWindow(String key) {
          lock (lockinstance)
          {
              if (this.toolWindowRegistry.ContainsKey(key))
              {
                  FeedsToolWindow toolWindow = this.toolWindowRegistry[key];
                  this.toolWindowRegistry.Remove(key);
                  if (toolWindow != null)
                  {
                      toolWindow.Dispose();
                  }
              }
          }
        }

        /// <summary>
        /// Searches by value, because the event carries only the window. The break and the removal
        /// after the loop are needed, since changing the dictionary during enumeration throws.
        /// </summary>
        private void OnToolWindowDisposed(object sender, FeedsToolWindowEventArgs args) {
            lock (lockinstance)
            {
                FeedsToolWindow toolWindow = args.ToolWindow;
                String keyToDelete = null;
                foreach (String key in this.toolWindowRegistry.Keys) 
                {
                    if (this.toolWindowRegistry[key].Equals(toolWindow)) 
                    {
                        keyToDelete = key;
                        break;
                    }
                }
                if (keyToDelete != null) {
                    this.toolWindowRegistry.Remove(keyToDelete);
                }
            }
        }

        /// <summary>
        /// Only forgets the window registered under the channel URL; the window itself is not
        /// disposed here.
        /// </summary>
        private void OnChannelDeleted(Object sender, ChannelEventArgs args) {
            lock (lockinstance)
            {
                String channelKey = args.Channel.getUrl();
                if (this.toolWindowRegistry.ContainsKey(channelKey))
                {
                    this.toolWindowRegistry.Remove(channelKey);
                }
            }
        }
    }
}
