/*
 * History input for a symbolic link that reuses ChangeSetsFromFile, either by converting a symlink
 * wrapper into a file item wrapper or by taking a file item wrapper directly.
 */
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.repository.common;
using com.ibm.team.scm.rich.rest.dto;

namespace com.ibm.team.scm.ui.historyview.view.inputs
{
    public class ChangeSetsFromSymlink : ChangeSetsFromFile
    {
        public ChangeSetsFromSymlink(SymbolicLinkItemWrapper symlinkWrapper) : base(symlinkWrapper.ConvertToFileItemWrapper())
        {
        }
        public ChangeSetsFromSymlink(FileItemWrapper fileItemWrapper) : base(fileItemWrapper)
        {
        }
    }
}
