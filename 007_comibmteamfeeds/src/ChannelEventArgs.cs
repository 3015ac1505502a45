/*
 * Event data holding a Channel, a store flag fixed at construction, and a string set that starts
 * empty; only the set can be replaced afterwards.
 */
using System;
using System.Collections.Generic;
using com.ibm.team.feeds.model;

namespace com.ibm.team.feeds
{
    public class ChannelEventArgs : EventArgs
    {
        private bool store;
        private Channel fChannel;
        private HashSet<string> readItems;

        /// <summary>
        /// Delegates to the two-argument constructor with the store flag set to false.
        /// </summary>
        public ChannelEventArgs(Channel channel): this(channel, false) {
        }

        public ChannelEventArgs(Channel channel, bool store) 
        {
            this.store = store;
            fChannel = channel;
            readItems = new HashSet<string>();
        }

        public Channel Channel
        {
            get
            {
                return fChannel;
            }
        }

        public bool Store
        {
            get
            {
                return store;
            }
        }

        public HashSet<string> ReadItems 
        {
            get 
            {
                return readItems;
            }
            // Takes any value, null included, and replaces the empty set the constructor made.
            set 
            {
                readItems = value;
            }
        }
    }
}
