/*
 * Declares an internal AddCommentHandler class in the feeds namespace with no members, so it
 * carries no state or behavior of its own.
 */
using com.ibm.team.feeds;
using com.ibm.team.feeds.events;
using com.ibm.team.feeds.model;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.client;
using com.ibm.team.workitem.client.internalimpl;
using com.ibm.team.workitem.rest.dto;
using com.ibm.team.workitem.ui.editors.openworkitem;
using com.ibm.team.workitem.ui.resources;

namespace com.ibm.team.workitem.ui.feeds
{
    class AddCommentHandler
    {
    }
}
