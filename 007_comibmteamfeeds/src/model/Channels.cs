using System.Collections.Generic;
using com.ibm.team.feeds.impl;

namespace com.ibm.team.feeds.model
{
    /// <summary>
    /// Models Channels as described by RSS v2.0
    /// </summary>
    public interface Channels
    {
        /// <summary>
        /// Gives the list of contained channels.
        /// </summary>
        List<Channel> GetInternalContents();


        bool Contains(Channel channel);
    }
}
