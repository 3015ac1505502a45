using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Threading;

namespace com.ibm.team.foundation.ui
{
    /// <summary>
    /// An observable collection that worker threads may change: each change is made on the UI
    /// thread (the thread of the application's dispatcher, else of the one that made the
    /// collection), so the views bound to it are told of it on their own thread.
    /// </summary>
    public class WorkerThreadObservableCollection<T> : ObservableCollection<T>
    {
        private readonly Dispatcher dispatcher;

        public WorkerThreadObservableCollection()
        {
            dispatcher = Application.Current != null ? Application.Current.Dispatcher : Dispatcher.CurrentDispatcher;
        }

        protected override void InsertItem(int index, T item)
        {
            OnUiThread(delegate { base.InsertItem(index, item); });
        }

        protected override void RemoveItem(int index)
        {
            OnUiThread(delegate { base.RemoveItem(index); });
        }

        protected override void SetItem(int index, T item)
        {
            OnUiThread(delegate { base.SetItem(index, item); });
        }

        protected override void MoveItem(int oldIndex, int newIndex)
        {
            OnUiThread(delegate { base.MoveItem(oldIndex, newIndex); });
        }

        protected override void ClearItems()
        {
            OnUiThread(delegate { base.ClearItems(); });
        }

        private void OnUiThread(Action change)
        {
            if (dispatcher.CheckAccess())
            {
                change();
            }
            else
            {
                dispatcher.Invoke(change);
            }
        }
    }
}
