/*
 * An observable collection of ScmTreeItem with no added members, raising the standard
 * collection-change notifications.
 */
namespace com.ibm.team.scm.ui.util {
	using System.Collections.ObjectModel;
	
    public class ScmTreeViewItems : ObservableCollection<ScmTreeItem> {
		
		public ScmTreeViewItems() {
		}
    }
}
