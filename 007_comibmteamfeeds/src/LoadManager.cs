/*
 * Downloads each channel's feed, turns its entries into news items for the feed manager, and keeps
 * the channel reloading on a timer. LoadChannel runs the download and then calls schedule, whose
 * queued work calls LoadChannel again, so each load arms the next one until CancelChannel or
 * dispose cancels that channel's runner. Per-channel state sits in two dictionaries, a reusable
 * FeedCreator and an OperationRunner, each locked by its own lock object. Exceptions raised while
 * downloading are caught in download, traced, and stored on the channel as its last error.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel.Syndication;
using System.Diagnostics;
using com.ibm.team.feeds.model;
using com.ibm.team.feeds.resources;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.feeds.impl;
using com.ibm.team.foundation.preference.data;
using com.ibm.team.feeds.utils;

namespace com.ibm.team.feeds
{
    public class LoadManager
    {

        /// <summary>
        /// Target of AddNews in download; status and edit events are fired on
        /// FeedManager.getDefault() instead.
        /// </summary>
        private FeedManager fNewsManager;
        /// <summary>
        /// One FeedCreator per channel, created on the first download and reused on later reloads;
        /// CancelChannel removes it and dispose clears all of them. Touch only under
        /// feedParserLock.
        /// </summary>
        private Dictionary<Channel, FeedCreator> fChannelToFeedParser;
        private readonly object feedParserLock = new Object();
        /// <summary>
        /// One runner per channel, holding its pending reload; a null value in the map is replaced
        /// by schedule. Touch only under operationRunnerLock.
        /// </summary>
        private Dictionary<Channel, OperationRunner<Channel, Object>> fOperationRunners;
        private readonly object operationRunnerLock = new object();

        public LoadManager(FeedManager newsManager)
        {
            fNewsManager = newsManager;
            fChannelToFeedParser = new Dictionary<Channel, FeedCreator>();
            fOperationRunners = new Dictionary<Channel, OperationRunner<Channel, object>>();
        }

        /// <summary>
        /// Cancels loading the channel if the channel is currently loading.
        /// </summary>
        /// <param name="channel"></param>
        public void CancelChannel(Channel channel)
        {
            if (channel == null)
            {
                return;
            }
            lock (feedParserLock) { fChannelToFeedParser.Remove(channel); }
            // The pending reload must be cancelled before the runner leaves the map, because
            // unschedule finds the runner through the map; the reverse order would leave the
            // scheduled load running.
            unschedule(channel);
            lock (operationRunnerLock) { fOperationRunners.Remove(channel); }
            ((ChannelImpl)channel).Dispose();   
        }

        /// <summary>
        /// Loads news items of the specified channel 
        /// </summary>
        /// <param name="channel">
        /// the news channel to be parsed</param>
        /// <param name="monitor">
        /// the progress status monitor</param>
        public void LoadChannel(Channel channel, IProgressMonitor monitor)
        {
            // Cancels a timed reload already queued for this channel so it does not also fire
            // alongside this load.
            unschedule(channel);
            channel.setIsLoading(true);
            FeedManager.getDefault().fireChannelStatusChangedEvent(new ChannelEventArgs(channel, false));
            try
            {
                monitor.BeginWork("", 1);
                download(channel, monitor);
            }
            finally
            {
                monitor.Done();
            }
            // The sign of the interval picks the unit: positive is minutes, negative is seconds,
            // and zero schedules nothing. Example: 5 gives 5*1000*60 = 300000 ms; -30 gives
            // -30*-1*1000 = 30000 ms.
            if (channel.getUpdateInterval() > 0)
            {
                schedule(channel, channel.getUpdateInterval() * 1000 * 60);
            }
            else if (channel.getUpdateInterval() < 0)
            {
                schedule(channel, channel.getUpdateInterval() * (-1) * 1000);
            }
#region To fix an NPE in the NewsFeedController
            // Sleep, to give anyone else who was trying to start this feed a chance
            // to check whether or not the feed was loading prior to trying to start
            // the load again.
            try
            {
                System.Threading.Thread.Sleep(1000);
            }
            catch { }
#endregion
        }

        /// <summary>
        /// Downloads and parses a news feed
        /// </summary>
        /// <param name="channel">
        /// the news channel to be parsed</param>
        /// <param name="monitor">
        /// the progress status monitor</param>
        private void download(Channel channel, IProgressMonitor monitor)
        {
            try
            {
                FeedCreator parser = null;

                // Get-or-create under the lock so two concurrent loads of one channel share one
                // FeedCreator; the parse itself runs outside the lock.
                lock (feedParserLock)
                {
                    if (fChannelToFeedParser.ContainsKey(channel))
                    {
                        parser = fChannelToFeedParser[channel];
                    }
                    if (parser == null)
                    {
                        parser = new FeedCreator(channel);
                        fChannelToFeedParser.Add(channel, parser);
                    }
                }
                SyndicationFeed feed = parser.parseFeed(monitor);


                // The title is replaced only while it is empty or one of the two placeholder
                // texts; any other existing title is kept across reloads.
                if (string.IsNullOrEmpty(channel.getTitle()) || FeedsResources.LoadManager_NO_TITLE.Equals(channel.getTitle())
                    || FeedsResources.LoadManager_LOADING.Equals(channel.getTitle()))
                {
                    channel.setTitle(feed.Title.Text);
                    FeedManager.getDefault().fireChannelEditedEvent(new ChannelEventArgs(channel, true));
                }

                List<NewsItem> newsItemList = new List<NewsItem>();

                foreach (SyndicationItem syndItem in feed.Items)
                {
                    NewsItem newsItem = new NewsItemImpl(syndItem);
                    newsItemList.Add(newsItem);
                }

                fNewsManager.AddNews(channel, newsItemList);
                // Records the load time as DateTime.Now ticks in string form, keyed by the feed
                // URL and the repository's current user.
                if (Preferences.Instance.EnableNotification)
                {
                    FeedTimeStampManager.Instance.UpdateTimeStamp(channel.getUrl(), ClientFeedUtils.INSTANCE.GetCurrentUserForRepository(channel.Info.RepositoryId), DateTime.Now.Ticks.ToString());
                }
            }
            catch (Exception ex)
            {
                RTCTrace.Msg(TraceLevel.Warning, "Failed to parse feed" + ex.ToString());
                // Only an empty or LOADING title becomes NO_TITLE; a title that is already
                // NO_TITLE is left alone, so repeated failures don't refire the edited event, and
                // a real title survives a failed reload.
                if (string.IsNullOrEmpty(channel.getTitle()) || FeedsResources.LoadManager_LOADING.Equals(channel.getTitle()))
                {
                    channel.setTitle(FeedsResources.LoadManager_NO_TITLE);
                    FeedManager.getDefault().fireChannelEditedEvent(new ChannelEventArgs(channel, true));
                }
                string error = formatException(ex);
                // ToString includes the stack trace, so the full exception text becomes the
                // channel's last error.
                channel.setLastError(error);
            }
        }

        private string formatException(Exception e)
        {
            return e.ToString();
        }

        /// <summary>
        /// Schedules the news channel for reloading
        /// </summary>
        /// <param name="channel">
        /// the news channel to reload</param>
        /// <param name="timeInMillisec">
        /// the delay in milliseconds</param>
        private void schedule(Channel channel, int timeInMillisec)
        {

            OperationRunner<Channel, object> operationRunner;
            // Get or create this channel's runner, swapping a null map entry for a fresh one.
            lock (operationRunnerLock)
            {
                if (fOperationRunners.ContainsKey(channel))
                {
                    operationRunner = fOperationRunners[channel];
                    if (operationRunner == null)
                    {
                        operationRunner = new OperationRunner<Channel, object>(new HiddenProgressViewer());
                        fOperationRunners[channel] = operationRunner;
                    }
                }
                else
                {
                    operationRunner = new OperationRunner<Channel, object>(new HiddenProgressViewer());
                    fOperationRunners.Add(channel, operationRunner);
                }
            }
            // Cancels whatever the runner has pending so the new schedule supersedes it.
            if (operationRunner != null &&  operationRunner.CanCancel)
            {
                operationRunner.Cancel();
            }
            // The work calls LoadChannel, which schedules itself again, forming the reload loop.
            // Whenever the completion callback is invoked it ignores its cancellation and error
            // arguments, clears the loading flag set at the start of LoadChannel and fires a
            // status event.
            if (timeInMillisec > 0)
            {
                operationRunner.Schedule(timeInMillisec, (ch, monitor) => { LoadChannel(ch, monitor); return null; }, channel, (ch, result, isCancelled, error) => { ch.setIsLoading(false); FeedManager.getDefault().fireChannelStatusChangedEvent(new ChannelEventArgs(ch, false)); });
            }
        }

        /// <summary>
        /// Cancels the scheduled news channel reloading
        /// </summary>
        /// <param name="channel">
        /// the news channel</param>
        private void unschedule(Channel channel)
        {
            lock (operationRunnerLock)
            {
                // Cancels only; the runner stays in the map and is reused by the next schedule
                // call.
                if (fOperationRunners.ContainsKey(channel))
                {
                    OperationRunner<Channel, object> operationRunner = fOperationRunners[channel];
                    if (operationRunner != null && operationRunner.CanCancel)
                    {
                        operationRunner.Cancel();
                    }
                }
            }
        }

        public void dispose()
        {
            // Cancels each cancellable runner, then empties both maps.
            lock (operationRunnerLock)
            {
                foreach (OperationRunner<Channel, Object> op in fOperationRunners.Values)
                {
                    if (op != null && op.CanCancel)
                    {
                        op.Cancel();
                    }
                }
                fOperationRunners.Clear();
            }
            lock (feedParserLock)
            {
                fChannelToFeedParser.Clear();                
            }
        }
    }
}
