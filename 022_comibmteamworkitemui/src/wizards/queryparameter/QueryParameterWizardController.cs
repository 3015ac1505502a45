/*
 * Drives a wizard with one QueryParameterWizard_Page per attribute presentation, in list order.
 * All pages share a single QueryParameterWizardData through WizardData. Pages are built lazily and
 * chained through NextPage. currentIndex tracks the index of the newest page created.
 */
using System;
using System.Collections.Generic;

using com.ibm.team.process.common;
using com.ibm.team.workitem.query.rest.dto;

using com.ibm.team.foundation.ui.wizards;

namespace com.ibm.team.workitem.ui.wizards.queryparameter {
    public class QueryParameterWizardController : WizardController {
	
        private QueryParameterWizardData data;
	    private int currentIndex;
	    private List<QueryAttributePresentation> queryPresentations;
	
        public QueryParameterWizardController(System.Windows.DependencyObject parent, ProjectAreaWorkingCopy projectArea, String dialogTitle, List<QueryAttributePresentation> presentations) : base(parent, dialogTitle) {
		    data = new QueryParameterWizardData(projectArea, presentations);
            WizardData = data;
            this.queryPresentations = presentations;
		    currentIndex = 0;
	    }

        public override System.Windows.Controls.Page CreateFirstPage() {
		    return new QueryParameterWizard_Page(Parent, 0, DialogTitle, this);
	    }

	    /// <summary>
	    /// Each step forward first saves the current page's selection into the shared data. A page
	    /// that already has a NextPage, because the user went back and then forward, gets that same
	    /// page back. In that case currentIndex is not touched. Example: with 3 presentations,
	    /// leaving page 0 the first time creates page 1 and sets currentIndex to 1.
	    /// </summary>
	    public override System.Windows.Controls.Page CreateNextPage(System.Windows.Controls.Page currentPage) {
            ((QueryParameterWizard_Page)currentPage).UpdateSelectData();
		    if (((QueryParameterWizard_Page)currentPage).NextPage == null) {
			    currentIndex ++;
			    if (currentIndex < queryPresentations.Count) {
				    QueryParameterWizard_Page page = new QueryParameterWizard_Page(Parent, currentIndex, DialogTitle,  this);
				    ((QueryParameterWizard_Page)currentPage).NextPage = page;
                    return page;
			    }
		    } else {
                return ((QueryParameterWizard_Page)currentPage).NextPage;
		    }

		    // Reached when the incremented index is past the last presentation, so no further page
		    // exists.
		    return null;
	    }
    }
}
