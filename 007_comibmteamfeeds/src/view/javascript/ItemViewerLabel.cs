using System;
using System.Collections.Generic;
using System.Drawing;

namespace com.ibm.team.feeds.view.javascript
{
    /// <summary>
    /// What the item viewer shows for one element, as a label provider fills it: title and link,
    /// icon and overlay, the HTML description (with the CSS its head takes), date and colour.
    /// </summary>
    public class ItemViewerLabel
    {
        public ItemViewerLabel()
        {
            CSS = new Dictionary<string, string>();
            Color = Color.Empty;
        }

        public string Title { get; set; }
        public string Link { get; set; }
        public Uri Image { get; set; }
        public string ImageToolTip { get; set; }
        public Uri SecondaryImage { get; set; }
        public string SecondaryImageTooltip { get; set; }
        public string Description { get; set; }
        public DateTime Date { get; set; }
        public Color Color { get; set; }

        /// <summary>
        /// The style rules, by selector, that the description's HTML needs in its head.
        /// </summary>
        public Dictionary<string, string> CSS { get; private set; }
    }
}
