using System;
using System.Collections.Generic;

namespace com.ibm.team.feeds.utils
{
    /// <summary>
    /// The icon that the parts give for the news of each category, as the feeds view shows it.
    /// </summary>
    public class FeedsIconRegistry
    {
        public static readonly FeedsIconRegistry INSTANCE = new FeedsIconRegistry();

        private readonly Dictionary<string, Uri> images = new Dictionary<string, Uri>();

        private FeedsIconRegistry()
        {
        }

        /// <summary>
        /// A later image of the same category takes the place of the earlier one.
        /// </summary>
        public void AddImage(string category, Uri imageUri)
        {
            lock (images)
            {
                images[category] = imageUri;
            }
        }

        /// <summary>
        /// The icon of the category, or null.
        /// </summary>
        public Uri GetImageUri(string category)
        {
            Uri uri;
            lock (images)
            {
                return category != null && images.TryGetValue(category, out uri) ? uri : null;
            }
        }
    }
}
