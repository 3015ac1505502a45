/*
 * Wraps a flow target working copy for a list box. The shown name starts as the handle's display
 * name, can be changed later, and raises PropertyChanged for "Name" so bound views refresh;
 * ToString gives that same name.
 */
using System.ComponentModel;
using com.ibm.team.scm.common;

namespace com.ibm.team.scm.ui.itemssources
{
    /// <summary>
    /// A flow target as the workspace editor's list shows it.
    /// </summary>
    public class ListBox_FlowTargetDetailItem : INotifyPropertyChanged
    {
        private string name;

        public ListBox_FlowTargetDetailItem(FlowTargetWorkingCopy handle)
        {
            Handle = handle;
            name = handle.DisplayName;
        }

        public FlowTargetWorkingCopy Handle { get; private set; }

        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                // The event is null while no view has subscribed. A new name changes only this
                // item; the handle's display name stays as it was.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Name"));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public override string ToString()
        {
            return name;
        }
    }
}
