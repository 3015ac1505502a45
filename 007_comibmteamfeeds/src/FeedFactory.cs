/*
 * Creates feed model objects and registers default feeds for project and team areas. The Create
 * methods return new implementation instances. The Add methods ask FeedHelper to build a channel,
 * then hand it to FeedManager's default instance for the owning repository.
 */
using System;
using System.ServiceModel.Syndication;
using com.ibm.team.feeds.model;
using com.ibm.team.feeds.impl;
using com.ibm.team.process.common;
using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.feeds
{
    public class FeedFactory
    {
        private static FeedFactory instance;

        /// <summary>
        /// Creates the shared factory on the first call, and returns that same object on every
        /// later call.
        /// </summary>
        public static FeedFactory DefaultInstance()
        {
            if (instance == null)
            {
                instance = new FeedFactory();
            }
            return instance;
        }

        public Channel CreateChannel()
        {
            return new ChannelImpl();
        }

        public Channels CreateChannels()
        {
            return new ChannelsImpl();
        }

        public NewsItem CreateNewsItem()
        {
            // Wraps a new, empty SyndicationItem, so the news item starts with no content.
            return new NewsItemImpl(new SyndicationItem());
        }

        public NewsItem CreateNewsItem(SyndicationItem item)
        {
            return new NewsItemImpl(item);
        }

        public void AddProjectAreaFeed(ProjectAreaWorkingCopy projectArea)
        {
            com.ibm.team.repository.common.ITeamRepository repo = projectArea.Parent;
            // Passes the area's DTO rather than the working copy itself, unlike the team-area
            // overload, which receives the working copy.
            Channel channel = FeedHelper.CreateFeedForProjectArea(repo, projectArea.DTO);
            FeedManager.getDefault().AddFeedToRepository(repo, channel);
        }

        public void AddTeamAreaFeed(TeamAreaWorkingCopy teamArea)
        {
            // A team area's repository is two Parent steps away, going through its project area,
            // while a project area reaches it in one step.
            com.ibm.team.repository.common.ITeamRepository repo = teamArea.Parent.Parent;
            Channel channel = FeedHelper.CreateFeedForTeamArea(repo, teamArea);
            FeedManager.getDefault().AddFeedToRepository(repo, channel);
        }

        /// <summary>
        /// Needs only ids and a name, so a default team-area feed can be added without loading a
        /// working copy.
        /// </summary>
        public void AddTeamAreaFeed(com.ibm.team.repository.common.ITeamRepository repository, String projectAreaId, String teamAreaId, String teamAreaName)
        {
            // create default teame area feed
            Channel channel = FeedHelper.CreateDefaultTeamAreaFeed(repository, projectAreaId, teamAreaId, teamAreaName);
            // add it to the repository
            FeedManager.getDefault().AddFeedToRepository(repository, channel);
        }

        public void AddBuildDefinitionFeed()
        {
        }

    }
}
