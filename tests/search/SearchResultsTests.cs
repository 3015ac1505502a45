using System.Collections.Generic;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.foundation.search.data;
using com.ibm.team.foundation.search.events;
using com.ibm.team.repository.dtos;
using Xunit;

namespace Tests.search
{
    public class SearchResultsTests
    {
        private class Result : ISearchResultObject
        {
            public Value DTO { get; set; }
            public string RepositoryURL { get; set; }
            public string ObjectType { get; set; }
        }

        [Fact]
        public void OpenedResultsReachTheListenerWithTheirRepository()
        {
            // A result page raises the event on double click; the change set explorer listens.
            List<ISearchResultObject> opened = new List<ISearchResultObject> {
                new Result { DTO = new ChangeSetSyncDTO(), RepositoryURL = "https://host/ccm/", ObjectType = "ChangeSet" } };
            SearchResultsEventArgument received = null;
            System.EventHandler<SearchResultsEventArgument> listener = (s, e) => received = e;
            SearchResultsEventMediator.DefaultInstance.DoubleClicked += listener;
            try
            {
                SearchResultsEventMediator.DefaultInstance.RaiseDoubleClickedEvent(this, "https://host/ccm/", opened);
            }
            finally
            {
                SearchResultsEventMediator.DefaultInstance.DoubleClicked -= listener;
            }
            Assert.Equal("https://host/ccm/", received.RepositoryURL);
            Assert.Same(opened, received.ObjectList);
        }
    }
}
