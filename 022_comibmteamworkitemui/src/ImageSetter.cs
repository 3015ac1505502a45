using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.common;
using com.ibm.team.repository.common.exception;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.workitem.client.internalimpl;
using com.ibm.team.workitem.client.util;
using com.ibm.team.process.ui.authentication;
using com.ibm.team.workitem.ui.resources;


namespace com.ibm.team.workitem.ui
{
    /// <summary>
    /// Utility for setting image to an Image control.
    /// It checks whether the image is available in cache first and if not asynchronously fetches the image.
    /// </summary>
    public class ImageSetter
    {
        private readonly ITeamRepository repository;
        private readonly Image imageControl;

        public ImageSetter(ITeamRepository repository, Image imageControl)
        {
            this.repository = repository;
            this.imageControl = imageControl;
        }

        /// <summary>
        /// Sets the image from iconURL to the Image control.
        /// Takes the image from the cache first.
        /// If image is not there in cache then asynchronously fetches the image and set it.
        /// </summary>
        /// <param name="iconURL">URL of the image to be fetched</param>
        public void SetImageSource(string iconURL)
        {
            // A null or empty URL clears the control to an empty image instead of fetching
            // anything.
            if (!string.IsNullOrEmpty(iconURL))
            {
                string localPath = WorkItemPathUtility.GetFilePathFromIconURL(iconURL);
                // The local cache is read synchronously; only cache misses go to the server on a
                // background runner.
                if (File.Exists(localPath))
                {
                    //set from cache
                    BitmapImage imageSource = new BitmapImage(new Uri(localPath));
                    SetSource(imageSource);
                }
                else
                {
                    //get image from server
                    IProgressViewer progressViewer = new HiddenProgressViewer();
                    OperationRunner<string, string> runner = new OperationRunner<string, string>(progressViewer);
                    runner.Run(GetImage, iconURL, SetImage);
                }
            }
            else
            {
                SetSource(new BitmapImage());
            }
        }

        String GetImage(String iconURL, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.FETCHING_ICON, 100);
            try
            {
                String iconLocation = ImageContentClient.DefaultInstance.GetImageLocation(iconURL, repository, monitor);

                return iconLocation;
            }
            finally
            {
                ProgressMonitorUtil.Done(monitor);
            }
        }

        /// <summary>
        /// Completion callback for the background fetch; on cancellation the control is left
        /// unchanged.
        /// </summary>
        void SetImage(string iconURL, string imageLocation, bool isCancelled, Exception error)
        {
            if (isCancelled)
            {
                return;
            }

            // An expired session marks the repository as down with authentication required, then
            // prompts a login owned by the image control.
            if (error != null && error is AuthenticationRequiredException)
            {
                repository.State = TeamRepositoryState.STATE_LOGGING_IN;
                repository.ErrorState = TeamRepositoryErrorState.ERROR_STATE_AUTH_REQUIRED;
                RepositoryConnectionUtils.Login(imageControl, repository);
                if (repository != null && repository.State == TeamRepositoryState.STATE_LOGGED_IN)
                {
                    // After a successful re-login the whole lookup restarts, which may hit the
                    // cache or fetch again.
                    SetImageSource(iconURL);
                    return;
                }
            }
                
            try
            {
                // A null location yields an empty image; a malformed location throws and is only
                // traced.
                BitmapImage imageSource = imageLocation != null ? new BitmapImage(new Uri(imageLocation)) : new BitmapImage();
                SetSource(imageSource);
            }
            catch (Exception e)
            {
                RTCTrace.Msg(TraceLevel.Warning, "ImageSetter::SetImage error " + e);
            }
        }

        private void SetSource(BitmapImage image)
        {
            // Allows construction without a control; the image is then discarded.
            if (imageControl != null)
            {
                imageControl.Source = image;
            }
        }
    }
}
