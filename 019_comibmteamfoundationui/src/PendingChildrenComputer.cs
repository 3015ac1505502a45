using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.foundation.ui
{
    /// <summary>
    /// Computes the children of tree items that hold an UnresolvedChildrenPlaceholderItem: on a
    /// worker thread it asks the providers (its own and the placeholder's) for the children, then
    /// on the dispatcher's thread puts them where the placeholder was.
    /// Hook OnNodeExpanded to TreeViewItem.ExpandedEvent of the tree.
    /// </summary>
    public class PendingChildrenComputer
    {
        public delegate List<TreeItem> GetChildrenInBackground(TreeItem parent, IProgressMonitor monitor);

        private readonly Dispatcher dispatcher;

        public PendingChildrenComputer(Dispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
        }

        public event GetChildrenInBackground ChildrenProviders;

        /// <summary>
        /// Raised on the dispatcher's thread once children have been put in place; the sender is
        /// their parent item.
        /// </summary>
        public event EventHandler ChildrenAdded;

        public void OnNodeExpanded(object sender, RoutedEventArgs e)
        {
            TreeViewItem node = e.OriginalSource as TreeViewItem;
            TreeItem item = node != null ? node.DataContext as TreeItem : null;
            if (item != null && HasUnresolvedChildren(item))
            {
                StartPendingChildrenComputation(item);
            }
        }

        /// <summary>
        /// Computes the children of parent in the background, if it holds a placeholder that no
        /// computation has taken yet.
        /// </summary>
        public void StartPendingChildrenComputation(TreeItem parent)
        {
            UnresolvedChildrenPlaceholderItem placeholder = FindPlaceholder(parent);
            if (placeholder == null || Interlocked.Exchange(ref placeholder.Taken, 1) == 1)
            {
                return;
            }
            List<Delegate> targets = new List<Delegate>();
            GetChildrenInBackground providers = ChildrenProviders;
            if (providers != null)
            {
                targets.AddRange(providers.GetInvocationList());
            }
            placeholder.AddChildrenProviderDelegates(targets);
            OperationRunner<TreeItem, List<TreeItem>> runner = new OperationRunner<TreeItem, List<TreeItem>>(new HiddenProgressViewer());
            runner.Run(delegate(TreeItem item, IProgressMonitor monitor)
            {
                return RaiseChildrenComputation(targets.ToArray(), item, monitor);
            }, parent, delegate(TreeItem item, List<TreeItem> children, bool cancelled, Exception error)
            {
                if (error != null)
                {
                    RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "Computing the children of " + item.Name + " failed: " + error);
                }
                dispatcher.BeginInvoke(new Action(delegate { Replace(item, placeholder, children); }));
            });
        }

        private void Replace(TreeItem parent, UnresolvedChildrenPlaceholderItem placeholder, List<TreeItem> children)
        {
            int index = parent.IndexOf(placeholder);
            if (index < 0)
            {
                return;
            }
            parent.RemoveAt(index);
            if (children != null)
            {
                foreach (TreeItem child in children)
                {
                    child.Parent = parent;
                    parent.Insert(index++, child);
                }
            }
            EventHandler handler = ChildrenAdded;
            if (handler != null)
            {
                handler(parent, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Asks each provider for the children of parent, each with an equal share of the monitor,
        /// and returns them all in order. A provider that fails gives none.
        /// </summary>
        public static List<TreeItem> RaiseChildrenComputation(Delegate[] targets, TreeItem parent, IProgressMonitor monitor)
        {
            List<TreeItem> children = new List<TreeItem>();
            monitor = ProgressMonitorUtil.BeginWork(monitor, null, targets.Length * 10);
            try
            {
                foreach (Delegate target in targets)
                {
                    ProgressMonitorUtil.CheckCancel(monitor);
                    GetChildrenInBackground provider = target as GetChildrenInBackground;
                    if (provider == null)
                    {
                        continue;
                    }
                    try
                    {
                        List<TreeItem> provided = provider(parent, new SubProgressMonitor(monitor, 10));
                        if (provided != null)
                        {
                            children.AddRange(provided);
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        throw;
                    }
                    catch (Exception e)
                    {
                        RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "A children provider failed: " + e);
                    }
                }
            }
            finally
            {
                monitor.Done();
            }
            return children;
        }

        public static bool HasUnresolvedChildren(TreeItem item)
        {
            return FindPlaceholder(item) != null;
        }

        /// <summary>
        /// Toggles the expansion of the tree node that was double-clicked, which computes its
        /// children when they are not known yet.
        /// </summary>
        public static void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            for (DependencyObject d = e.OriginalSource as DependencyObject; d != null; d = VisualTreeHelper.GetParent(d))
            {
                TreeViewItem node = d as TreeViewItem;
                if (node != null)
                {
                    node.IsExpanded = !node.IsExpanded;
                    e.Handled = true;
                    return;
                }
            }
        }

        private static UnresolvedChildrenPlaceholderItem FindPlaceholder(TreeItem item)
        {
            if (item == null)
            {
                return null;
            }
            foreach (TreeItem child in item)
            {
                UnresolvedChildrenPlaceholderItem placeholder = child as UnresolvedChildrenPlaceholderItem;
                if (placeholder != null)
                {
                    return placeholder;
                }
            }
            return null;
        }
    }
}
