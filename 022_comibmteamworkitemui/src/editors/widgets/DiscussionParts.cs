using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using com.ibm.team.foundation.ui;

namespace com.ibm.team.workitem.ui.editors.widgets
{
    /// <summary>
    /// A collapsible part of a flow document: a header paragraph that starts with a +/- button,
    /// and the blocks shown under it while it is expanded. InitializeTreeView lays the section out
    /// again after the header, the blocks or the state changed.
    /// </summary>
    public class CustomTreeSection : Section
    {
        public CustomTreeSection()
        {
            TreeHeader = new Paragraph();
            TreeBlocks = new List<Block>();
            toggleButton = new ToggleButton
            {
                IsChecked = true,
                Width = 14,
                Height = 14,
                Padding = new Thickness(0),
                FontSize = 9,
                VerticalContentAlignment = VerticalAlignment.Center,
                Focusable = false
            };
            toggleButton.Click += delegate { InitializeTreeView(); };
            TreeHeader.Inlines.Add(new InlineUIContainer(toggleButton) { BaselineAlignment = BaselineAlignment.Center });
        }

        /// <summary>The header line (the toggle button is its first inline).</summary>
        public Paragraph TreeHeader { get; private set; }

        /// <summary>The blocks shown while the section is expanded.</summary>
        public List<Block> TreeBlocks { get; private set; }

        /// <summary>Checked: expanded.</summary>
        public ToggleButton toggleButton;

        public bool IsCollapsed
        {
            get { return toggleButton.IsChecked != true; }
            set { toggleButton.IsChecked = !value; }
        }

        /// <summary>Shows the header, and the blocks when expanded.</summary>
        public void InitializeTreeView()
        {
            toggleButton.Content = IsCollapsed ? "+" : "\u2212";
            Blocks.Clear();
            Blocks.Add(TreeHeader);
            if (!IsCollapsed)
            {
                foreach (Block block in TreeBlocks)
                {
                    Blocks.Add(block);
                }
            }
        }
    }

    /// <summary>A link inside a comment's text: where it is (offset, length) and where it points.</summary>
    public class ActionLinkClass
    {
        public int Offset { get; set; }

        public int Length { get; set; }

        /// <summary>The URI of the linked item.</summary>
        public string LinkUri { get; set; }

        /// <summary>The web address of the linked item.</summary>
        public string WebUri { get; set; }
    }

    /// <summary>The body of a comment in the discussion tree.</summary>
    class CommentContentItem : TreeItem
    {
        public CommentContentItem(String name, System.Uri icon, TreeItem parent)
            : base(name, icon, parent) { }
    }
}
