using com.ibm.team.foundation.ui;
using com.ibm.team.workitem.common.model;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.client.internalimpl;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.process.client;
using com.ibm.team.process.common;
using com.ibm.team.repository.client;

namespace com.ibm.team.workitem.ui.usercontrols
{
    /// <summary>
    /// Multi-select query picker whose tree comes from StaticQueryTreeViewDataProvider instead of
    /// the base provider.
    /// </summary>
    class StaticQueryPickerWithMultiSelect : QueryPickerWithMultiSelect
    {
        /// <summary>
        /// This function is used to return the data provider which is used to create the tree
        /// </summary>
        /// <param name="projectArea">The project area whose queries are required</param>
        /// <returns></returns>
        protected override navigator.WorkItemTreeViewDataProvider GetWorkitemDataProvider(ProjectAreaWorkingCopy projectArea)
        {
            // A new provider is created on each call, so no tree state is shared between picker
            // instances.
            return new navigator.StaticQueryTreeViewDataProvider(projectArea);
        }
        
    }
}
