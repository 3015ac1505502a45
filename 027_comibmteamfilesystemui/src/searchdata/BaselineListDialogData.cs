/*
 * Wraps a baseline DTO for a list dialog and exposes the DTO itself plus a display line built from
 * its id, name and formatted creation date.
 */
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.foundation.ui.labels;

namespace com.ibm.team.filesystem.ui.searchdata
{
    /// <summary>
    /// wrapper class for BaselineDTO
    /// </summary>
    public class BaselineListDialogData
    {
        private readonly BaselineDTO baselineDTO;

        public BaselineListDialogData(BaselineDTO baselineDTO)
        {
            this.baselineDTO = baselineDTO;
        }

        public BaselineDTO Baseline
        {
            get { return baselineDTO; }
        }

        public string DisplayName
        {
            get
            {
                // A null DTO yields the pending placeholder text instead of a formatted line.
                if (baselineDTO != null)
                {
                    string modifiedDate = DateLabelProvider.GetDateLabelFromTimeStamp(baselineDTO.CreationDate);
                    return string.Format(FilesystemUIResources.BaselineListDialogDisplayName, baselineDTO.Id, baselineDTO.Name, modifiedDate);
                }
                return FilesystemUIResources.Pending;
            }
        }
    }
}
