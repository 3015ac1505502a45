/*
 * Chooses the tree item template from the node's RepositoryItemType: COMPONENT, FOLDER, FILE and
 * SYM_LINK each map to their own template property, set from XAML, and any other type gets
 * DefaultDataTemplate.
 */
using System;
using System.Diagnostics;
using com.ibm.team.RTC.NET.diagnostic;
using System.Windows.Controls;
using System.Windows;

namespace com.ibm.team.scm.ui.filebrowser.view
{
    /// <summary>
    /// Tree view templates defined for the view.
    /// </summary>
    public class FileBrowserTemplateSelector : DataTemplateSelector
    {

        public DataTemplate ComponentDataTemplate { get; set; }

        public DataTemplate FolderDataTemplate { get; set; }

        public DataTemplate FileDataTemplate { get; set; }

        public DataTemplate SymLinkDataTemplate { get; set; }

        public DataTemplate DefaultDataTemplate { get; set; }

        public override DataTemplate SelectTemplate(object node, DependencyObject container)
        {
            try
            {
                RepositoryItemViewModel viewModel = node as RepositoryItemViewModel;
                // Items that are not a RepositoryItemViewModel skip the switch and fall through to
                // the null return below.
                if (node != null && viewModel != null)
                {
                    switch (viewModel.ItemType)
                    {
                        case RepositoryItemType.COMPONENT:
                            // A template property left unset in XAML is returned as null as well.
                            return this.ComponentDataTemplate;
                        case RepositoryItemType.FOLDER:
                            return this.FolderDataTemplate;
                        case RepositoryItemType.FILE:
                            return this.FileDataTemplate;
                        case RepositoryItemType.SYM_LINK:
                            return this.SymLinkDataTemplate;
                        default:
                            return this.DefaultDataTemplate;
                    }
                }
            }
            catch (Exception err)
            {
                // Any exception in the lookup is logged as a warning and also ends in the null
                // return.
                RTCTrace.Msg(TraceLevel.Warning, "Error getting TemplateHandler: " + err.ToString());
            }
            return null;
        }
    }
}
