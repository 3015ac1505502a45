/*
 * Describes one compile contribution: its item id, name, error and warning counts and flags for
 * whether detail data exists. The constructor leaves the data strings and the package list empty,
 * and Update fills them later.
 */
using System;
using System.Collections.Generic;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.build.common.model;

namespace com.ibm.team.build.client.wrappers.compilation
{
    public class CompileContributionWrapper
    {
        // Build result contribution item id
        public string ItemId { get; set; }

        /// <summary>
        /// Itemids of all packages
        /// </summary>
        public List<string> CompilePackageItemIds { get; set; }

        public String Name { get; set; }

        /// <summary>
        /// Counts and these flags are set independently, so a nonzero count does not by itself mean
        /// detail data exists.
        /// </summary>
        public bool HasErrorData { get; set; }

        public bool HasWarningData { get; set; }

        public String ErrorData {get;set; }

        public String WarningData { get; set; }

        public int ErrorCount { get; set; }

        public int WarningCount { get; set; }



        public CompileContributionWrapper(String _ItemId, String _Name, int _ErrorCount, int _WarningCount, bool _HasErrorData, bool _HasWarningData)
        {
            this.ItemId = _ItemId;
            this.Name = _Name;
            this.ErrorCount = _ErrorCount;
            this.WarningCount = _WarningCount;
            this.HasErrorData = _HasErrorData;
            this.HasWarningData = _HasWarningData;
            this.ErrorData = string.Empty;
            this.WarningData = string.Empty;
            this.CompilePackageItemIds = new List<String>();
        }

        /// <summary>
        /// Package ids are appended, so repeated calls accumulate and keep duplicates, while the
        /// error and warning data are replaced; a null list makes AddRange throw
        /// ArgumentNullException.
        /// </summary>
        public void Update(List<String> packageItemIds, String errorData, String warningData)
        {
            this.CompilePackageItemIds.AddRange(packageItemIds);
            this.ErrorData = errorData;
            this.WarningData = warningData;
        }


    }


}
