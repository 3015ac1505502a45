using System;
using System.IO;
using System.Windows;
using com.ibm.team.foundation.json;
using com.ibm.team.process.ui.web;
using com.ibm.team.repository.common;
using com.ibm.team.repository.service.rest.internalimpl;

namespace com.ibm.team.process.ui.richhover
{
    /// <summary>
    /// Shows the preview (rich hover) of a repository resource, such as a linked work item, in a
    /// RichHoverWindow.
    /// </summary>
    public static class RichHoverUtil
    {
        /// <summary>
        /// Reads the resource's preview from its repository and shows it at the location. The data
        /// is returned, so that the caller can show it again without reading it.
        /// </summary>
        public static RichHoverData ShowHover(ITeamRepository repository, String uri, String iconUrl, String title, Point location)
        {
            RichHoverData hoverData = GetHoverData(repository, uri, iconUrl, title);
            ShowHover(hoverData, location);
            return hoverData;
        }

        public static void ShowHover(RichHoverData hoverData, Point location)
        {
            new RichHoverWindow().OpenURL(hoverData, location);
        }

        /// <summary>
        /// The server renders the resource compactly, as JSON or as XML. A JSON answer may ask for
        /// authentication instead, which RequiresAuthentication tells. The title and icon given
        /// stand in for those the answer does not carry.
        /// </summary>
        public static RichHoverData GetHoverData(ITeamRepository repository, String uri, String iconUrl, String title)
        {
            String response = RepositoryRestServiceProxy.DefaultInstance.GetServiceInterfaceManagerForRepository(repository)
                .GetModeledRestServiceInterface<ICompactRenderingContentService>().postCompactRender(uri);
            RichHoverData hoverData;
            if (response != null && response.TrimStart().StartsWith("{"))
            {
                JSONObject json = JSONObject.ParseAny(new StringReader(response)) as JSONObject;
                String token;
                hoverData = ResourcePreviewParser.AuthRequired(json, uri, out token)
                    ? new RichHoverData { RequiresAuthentication = true }
                    : ResourcePreviewParser.ParseCompactRenderingJson(json, uri);
            }
            else
            {
                hoverData = ResourcePreviewParser.ParseResponseXML(response);
            }
            if (hoverData == null)
            {
                hoverData = new RichHoverData();
            }
            if (String.IsNullOrEmpty(hoverData.Title))
            {
                hoverData.Title = title;
            }
            if (String.IsNullOrEmpty(hoverData.IconUrl))
            {
                hoverData.IconUrl = iconUrl;
            }
            return hoverData;
        }
    }
}
