using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using com.ibm.team.workitem.ui.bindings;
using com.ibm.team.workitem.ui.workitemhistory.currentwork;
using com.ibm.team.workitem.ui.wrappers;

namespace com.ibm.team.workitem.ui.explorer.currentworkitem
{
    /// <summary>
    /// The current work item in the explorer's status line: its id and summary as a link that
    /// opens it in the editor; empty while there is no current work item. It follows changes of
    /// the current work item.
    /// </summary>
    public class CurrentWork : UserControl
    {
        private readonly TextBlock text = new TextBlock { Margin = new Thickness(5, 2, 5, 2), VerticalAlignment = VerticalAlignment.Center, TextTrimming = TextTrimming.CharacterEllipsis };

        public CurrentWork()
        {
            HorizontalAlignment = HorizontalAlignment.Left;
            Content = text;
            Loaded += delegate
            {
                CurrentWorkItemManager.DefaultInstance.PropertyChanged += OnCurrentWorkChanged;
                Update();
            };
            Unloaded += delegate { CurrentWorkItemManager.DefaultInstance.PropertyChanged -= OnCurrentWorkChanged; };
        }

        private void OnCurrentWorkChanged(object sender, PropertyChangedEventArgs e)
        {
            if (Dispatcher.CheckAccess())
            {
                Update();
            }
            else
            {
                Dispatcher.BeginInvoke(new Action(Update));
            }
        }

        private void Update()
        {
            text.Inlines.Clear();
            WorkItemHistoryWrapper current = CurrentWorkItemManager.DefaultInstance.CurrentWorkItem;
            if (current == null)
            {
                return;
            }
            Hyperlink link = new Hyperlink(new Run(CurrentWorkItemManager.DefaultInstance.GetCurrentWorkDisplayString()));
            link.Click += delegate { OpenWorkItemInEditorBinding.OpenWorkIteminEditor(this, current); };
            text.Inlines.Add(link);
        }
    }
}
