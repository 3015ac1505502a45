using System;
using System.Collections.Generic;

namespace com.ibm.team.feeds
{
    /// <summary>
    /// This interface is used by external components that wish to listen
    /// for external events that take the form of a news item.
    /// 
    /// The HandleNewsItemParms member function will be presented with a
    /// dictionary that is loaded with the elements of the news item.
    /// 
    /// 
    /// </summary>
    public interface IFeedsListener
    {
        /// <summary>
        /// CanHandle is asked before Handle with the same dictionary of news item fields.
        /// </summary>
        bool CanHandle(Dictionary<String, String> newsItemParms);
        bool Handle(Dictionary<String, String> newsItemParms);
    }
}
