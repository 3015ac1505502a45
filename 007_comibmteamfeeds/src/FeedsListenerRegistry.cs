using System;
using System.Collections.Generic;
using System.Diagnostics;
using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.feeds
{
    /// <summary>
    /// The parts that open news items (work items, builds, ...), asked in the order they
    /// registered; the first one that can handle a news item handles it.
    /// </summary>
    public class FeedsListenerRegistry
    {
        public static readonly FeedsListenerRegistry DefaultInstance = new FeedsListenerRegistry();

        private readonly List<IFeedsListener> listeners = new List<IFeedsListener>();

        public void Register(IFeedsListener listener)
        {
            lock (listeners)
            {
                if (listener != null && !listeners.Contains(listener))
                {
                    listeners.Add(listener);
                }
            }
        }

        public void Unregister(IFeedsListener listener)
        {
            lock (listeners)
            {
                listeners.Remove(listener);
            }
        }

        /// <summary>
        /// Lets the first listener that can handle the news item handle it; true when one did. A
        /// listener that fails is passed over.
        /// </summary>
        public bool NotifyListeners(Dictionary<string, string> newsItemParms)
        {
            IFeedsListener[] all;
            lock (listeners)
            {
                all = listeners.ToArray();
            }
            foreach (IFeedsListener listener in all)
            {
                try
                {
                    if (listener.CanHandle(newsItemParms) && listener.Handle(newsItemParms))
                    {
                        return true;
                    }
                }
                catch (Exception e)
                {
                    RTCTrace.Msg(TraceLevel.Warning, "A feeds listener failed on a news item: " + e.Message);
                }
            }
            return false;
        }
    }
}
