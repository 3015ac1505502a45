/*
 * REST contract that the attribute binds to a named remote feed service; each call returns feed
 * content as a raw byte array.
 */
using com.ibm.team.feeds.dto.rest;
using com.ibm.team.foundation.dtos;
namespace com.ibm.team.feeds.rest
{

    [RestServiceNameAttribute("com.ibm.team.repository.common.internal.IFeedService")]
    public interface IFeedsContentService
    {
        /// <summary>
        /// The overloads differ only by parameter type, which selects build, work item or team feed
        /// content.
        /// </summary>
        byte[] getFeedContent(ParmsGetContentForBuildFeed parmsFor);
        byte[] getFeedContent(ParmsGetContentForWorkitemFeed parmsFor);
        byte[] getFeedContent(ParmsGetContentForTeamFeed parmsFor);
        byte[] getContentFromUrl(ParmsGetContentFromUrl parmsFor);
    }
}
