/*
 * Command handler that shows a component's change set history in the history view. PerformExecute
 * asks the package for the view and, if there is one, gives it a history input built from the
 * component. EvaluateCanExecute decides when the command is enabled.
 */
using System.Windows;
using System.Windows.Input;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.ui.historyview.commands;
using com.ibm.team.scm.ui.historyview.view;
using com.ibm.team.scm.ui.historyview.view.inputs;
using com.ibm.team.filesystem.rest.client.sync;

namespace com.ibm.team.scm.ui.historyview.handlers {
	public class ComponentHistoryHandler : CommandHandler {
		private readonly IHistoryViewPackage historyViewPackage;
		private readonly ComponentWrapper componentWrapper;
		
		public ComponentHistoryHandler(IHistoryViewPackage historyViewPackage, com.ibm.team.scm.common.wrappers.ComponentWrapper componentWrapper) : base(null, HistoryCommands.ShowInHistoryView){
			this.historyViewPackage = historyViewPackage;
			this.componentWrapper = componentWrapper;
		}

		public override string ActionTitle {
			get { 
				return ScmUIHistoryViewResources.ComponentHistoryBinding_error_title; 
			}
		}

		protected override string ErrorMessage {
			get { 
				return ScmUIHistoryViewResources.ComponentHistoryBinding_error_message; 
			}
		}

		protected override void PerformExecute(object sender, ExecutedRoutedEventArgs args) {
			HistoryView view = historyViewPackage.GetHistoryView();
			// When the package returns no view, execution does nothing.
			if (view != null) {
				ChangeSetsFromComponent history = new ChangeSetsFromComponent(this.componentWrapper);
				view.ShowHistory(history);
			}
		}

		/// <summary>
		/// Disabled when the component has no workspace. Otherwise it is enabled unless its
		/// describing DTO is a ComponentSyncDTO flagged as locally removed; a DTO of any other
		/// type, or no DTO, leaves it enabled.
		/// </summary>
		protected override bool EvaluateCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs args) {
			if (this.componentWrapper.WorkspaceWrapper == null) {
				return false;
			}
			ComponentSyncDTO componentSync = componentWrapper.DescribingDTO as ComponentSyncDTO;
			return componentSync == null || !componentSync.LocalRemovedType;
		}
	}
}
