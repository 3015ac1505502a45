/*
 * Command handler for comparing a file between two change sets. It keeps the file and the change
 * set ids given at construction, and on each execution it wraps them in a
 * CompareFileWithOtherOperation that the base class runs. ActionTitle and ErrorMessage only return
 * fixed resource strings.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.foundation.core.exception;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.foundation.core.status;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.foundation.json;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.scm.ui.historyview.commands;
using com.ibm.team.scm.ui.historyview.view;
using com.ibm.team.repository.common;
using com.ibm.team.scm.ui;

namespace com.ibm.team.scm.ui.historyview.handlers {
	public class CompareFileWithOtherHandler : OperationCommandHandler {
		private readonly FileItemWrapper input;
		private readonly string[] changeSetItemIds;
		
		/// <param name="input">File to compare with</param>
		/// <param name="changeSetItemIds">List with 2 changes: first is the target of compare</param>
		public CompareFileWithOtherHandler(DependencyObject parent, FileItemWrapper input, string[] changeSetItemIds)
			: base(parent, HistoryCommands.CompareWithOther) {
			this.input = input;
			this.changeSetItemIds = changeSetItemIds;
		}

		public override string ActionTitle {
			get {
				return ScmUILibraryCommonMessages.CompareWithOther;
			}
		}

		protected override string ErrorMessage {
			get {
				return ScmUIHistoryViewResources.CompareFileWithOtherBinding_error;
			}
		}

		/// <summary>
		/// A new operation is built on every execution from the same stored file and id array. The
		/// array is passed as is, so it must hold at least two ids for the operation's second
		/// lookup.
		/// </summary>
		protected override AbstractOperation CreateOperation(object sender, ExecutedRoutedEventArgs ea) {
			return new CompareFileWithOtherOperation(input, changeSetItemIds);
		}
		
	}
}
