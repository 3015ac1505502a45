/*
 * Carries an inline comment on a news item: the comment text, item id, channel, repository, and
 * the WPF element it came from.
 */
using System;
using System.Windows;

using com.ibm.team.feeds.model;
using com.ibm.team.repository.common;


namespace com.ibm.team.feeds
{
    public class InlineCommentEventArgs : EventArgs
    {
        public NewsItem NewsItem { get; set; }

        public String Comment { get; set; }

        public String ItemId { get; set; }

        public Channel Channel { get; set; }

        public ITeamRepository Repository { get; set; }

        public DependencyObject Parent { get; set; }
        
    }
}
