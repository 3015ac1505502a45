using System;
using System.Collections.Generic;
using System.Windows;
using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.foundation.ui.registry
{
    /// <summary>
    /// The parts that open URLs inside the IDE, asked in the order they registered.
    /// </summary>
    public class OpenUrlListenerRegistry
    {
        public static readonly OpenUrlListenerRegistry DefaultInstance = new OpenUrlListenerRegistry();

        private readonly List<IOpenUrlListener> listeners = new List<IOpenUrlListener>();

        public void Register(IOpenUrlListener listener)
        {
            lock (listeners)
            {
                if (!listeners.Contains(listener))
                {
                    listeners.Add(listener);
                }
            }
        }

        /// <summary>
        /// Lets the first listener that can open the URL open it; true when one did. A listener
        /// that fails is passed over.
        /// </summary>
        public bool NotifyListeners(DependencyObject dependencyObject, string url)
        {
            IOpenUrlListener[] all;
            lock (listeners)
            {
                all = listeners.ToArray();
            }
            foreach (IOpenUrlListener listener in all)
            {
                try
                {
                    if (listener.CanOpen(url) && listener.Open(dependencyObject, url))
                    {
                        return true;
                    }
                }
                catch (Exception e)
                {
                    RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "Opening " + url + " failed: " + e);
                }
            }
            return false;
        }
    }
}
