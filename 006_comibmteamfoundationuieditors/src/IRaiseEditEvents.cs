/*
 * Declares a page-dirty event and a method that raises it.
 */
using System;

namespace com.ibm.team.foundation.ui.editors {
	public interface IRaiseEditEvents {
		event System.EventHandler<System.EventArgs> PageDirtyEvent;
		void RaisePageDirty(object sender, System.EventArgs e);
	}
}
