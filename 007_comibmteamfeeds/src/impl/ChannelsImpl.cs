/*
 * Channels container backed by a list that is created the first time GetInternalContents is
 * called.
 */
using System;
using System.Collections.Generic;

using com.ibm.team.feeds.model;

namespace com.ibm.team.feeds.impl
{
    public class ChannelsImpl : Channels
    {
        private List<Channel> internalContents;

        public List<Channel> GetInternalContents()
        {
            if (internalContents == null)
            {
                internalContents = new List<Channel>();
            }

            return internalContents;
        }

        /// <summary>
        /// Compares using the argument's Equals. It never creates the list, so it returns false
        /// until a list exists.
        /// </summary>
        public bool Contains(Channel channel) 
        {
            if (internalContents != null) 
            {
                foreach (Channel c in internalContents) 
                {
                    if (channel.Equals(c)) 
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Stores the caller's list itself, so later changes to that list show up here. Passing
        /// null makes the next GetInternalContents start a new, empty list.
        /// </summary>
        public void SetInternalContents(List<Channel> internalContents)
        {
            this.internalContents = internalContents;
        }
    }
}
