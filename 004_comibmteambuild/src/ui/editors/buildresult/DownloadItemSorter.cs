using System;
using System.Collections.Generic;
using com.ibm.team.build.data;
using System.Collections;

namespace com.ibm.team.build.ui.editors.buildresult
{   /// <summary>
	/// Sorts DownLoad Items
	/// </summary>
	class DownloadItemSorter : IComparer<DownloadItem>
    {
        #region IComparer<DownloadItem> Members
        /// <summary>
        /// Compares the way two DownloadItem object should be ordered.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public int Compare(DownloadItem x, DownloadItem y)
        {
            // A null Label on x sorts x before y, and two null Labels compare as equal.
            if (x.Label != null)
            {
				// A null Label on y compares as less, so y sorts first.
				int result = x.Label.CompareTo(y.Label);
                if (result == 0)
                {
					// With equal Labels, a null Name sorts first, and two null Names compare as
					// equal.
					if (x.Name == null) 
					{
						return y.Name == null ? 0 : -1;
					} 
					return x.Name.CompareTo(y.Name);
                }
                else
                    return result;
            }
            return y.Label == null ? 0 : -1;
        }
        #endregion
    }

}
