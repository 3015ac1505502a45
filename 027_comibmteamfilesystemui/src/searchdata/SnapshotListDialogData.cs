/*
 * Wraps a BaselineSetDTO for a snapshot list, exposing the DTO and a display name that combines
 * the snapshot name with a label for its creation timestamp.
 */
using System;
using com.ibm.team.repository.common;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.ui.labels;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.rest.client.core;

namespace com.ibm.team.filesystem.ui.searchdata
{
    public class SnapshotListDialogData
    {
        private readonly BaselineSetDTO baselineSetDTO;

        public SnapshotListDialogData(BaselineSetDTO baselineSetDTO)
        {
            this.baselineSetDTO = baselineSetDTO;
        }

        public BaselineSetDTO BaselineSet
        {
            get { return this.baselineSetDTO; }
        }

        public string DisplayName
        {
            get
            {
                // Computed on every read, so the text follows the DTO's current name and creation
                // date.
                String date = DateLabelProvider.GetDateLabelFromTimeStamp(this.baselineSetDTO.CreationDate);
                return string.Format(FilesystemUIResources.SnapshotListDialogDisplayName, this.baselineSetDTO.Name, date);
            }

        }
    }
}
