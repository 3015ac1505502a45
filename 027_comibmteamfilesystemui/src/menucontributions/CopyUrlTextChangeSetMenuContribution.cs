/*
 * Adds a Copy URL entry to context menus when every selected element is a change set wrapper. The
 * item carries its own command binding, so executing it runs CmdExecuted_CopyURL with the first
 * selected change set as parameter. That handler replaces the clipboard contents with the change
 * set's web URI, and any failure is shown in an error dialog.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.labels;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.repository.common;
using com.ibm.team.repository.client;
using com.ibm.team.scm.common;
using com.ibm.team.filesystem.client;
using com.ibm.team.repository.common.util;
using com.ibm.team.repository.client.internalimpl;
using System.Windows;
using com.ibm.team.foundation.ui.wizards;

using com.ibm.team.filesystem.common.@internal;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.util;
using com.ibm.team.process.common;
using System.Web;


namespace com.ibm.team.filesystem.ui.menucontributions {
    public class CopyUrlTextChangeSetMenuContribution : MenuContribution
    {
        public override void CreateMenuItems(Selection selection, ICollection<ContributedMenuItem> result)
        {
            if (selection.AreAllOfType(typeof(ChangeSetWrapper)))
            {
                ContributedMenuItem item = new ContributedMenuItem();
                item.Header = FilesystemUIResources.CopyUrl_Menu;
                item.MenuGroup = MenuGroup.OTHER;
                item.Relevance = 10;
                item.Command = FilesystemCommands.CopyChangeSetUri;
                // The first element is always the parameter. The item is enabled only when exactly
                // one element is selected, so a multiple selection shows it disabled.
                item.CommandParameter = selection.SelectedElements[0];
                item.IsEnabled = (selection.Count == 1);

                // The binding routes FilesystemCommands.CopyChangeSetUri from this item to the
                // static handlers below.
                item.CommandBindings.Add(CreateCopyURLCommandBinding());

                result.Add(item);
            }
        }

        static CommandBinding CreateCopyURLCommandBinding()
        {
            return new CommandBinding(
                FilesystemCommands.CopyChangeSetUri, CmdExecuted_CopyURL, CmdCanExecute_CopyURL);
        }

        static void CmdCanExecute_CopyURL(object sender, CanExecuteRoutedEventArgs e)
        {
            // Always true. Enablement comes from IsEnabled, which is set when the menu item is
            // created.
            e.CanExecute = true;
        }

        static void CmdExecuted_CopyURL(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // A parameter that is not a ChangeSetWrapper gives null, and the clipboard is left
                // untouched.
                ChangeSetWrapper changeSetWrapper = e.Parameter as ChangeSetWrapper;

                if (changeSetWrapper != null)
                {
                    // The clipboard is cleared first, then the URI string is placed on it.
                    // Clipboard calls can throw when the clipboard is unavailable, and the catch
                    // below reports that.
                    Clipboard.Clear();
                    // The web URI is copied as is, so characters such as "&" stay intact in the
                    // copied text.
                    Clipboard.SetDataObject(changeSetWrapper.GetWebURI());
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is shown, under the common error title.
                MessageDialog.Error(CommonMessages.ERROR_TITLE, ex.Message);
            }
        }
    }
}
