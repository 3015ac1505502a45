/*
 * Serves as the base for build result editor tabs. It holds the tab's key and the shared editor
 * data, and gives overridable no-op hooks for setup, enabling, disabling and disposal.
 */
using System;
using System.Windows.Controls;

namespace com.ibm.team.build.ui.editors.buildresult
{
	/// <summary>
	/// Base class for the tabs contributed to the build result editor.
	/// </summary>
	internal class BuildEditorContributionTab : UserControl, IDisposable
	{
		protected BuildResultEditorData BeData;

		public string Key { get; private set; }

		/// <summary>
		/// Returned by ShouldDisplayTab; it stays true unless a subclass changes it.
		/// </summary>
		protected bool _displayTab = true;

		public BuildEditorContributionTab()
		{
		}

		public BuildEditorContributionTab(string name, BuildResultEditorData beData)
		{
			Key = name;
			BeData = beData;
		}

		public virtual void Initialize()
		{
		}

		public virtual bool ShouldDisplayTab()
		{
			return _displayTab;
		}

		public virtual void Dispose()
		{
		}

		public virtual void DisableTab()
		{
		}

		public virtual void EnableTab()
		{
		}
	}
}
