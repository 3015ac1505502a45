/*
 * Carries the inputs for an annotation command: repository, file path, remote flag, parent element
 * and handler, with the file, workspace and component ids read from the FileItemWrapper.
 */
using System;
using System.Windows; 
using com.ibm.team.filesystem.common.wrappers; 
using com.ibm.team.foundation.ui.handlers; 
using com.ibm.team.repository.common; 
using com.ibm.team.scm.common.wrappers;

namespace com.ibm.team.scm.ui.util
{

	internal class ParmsAnnotation
	{
        public ITeamRepository Repository { get; set; }
        public String FilePath { get; set; }
        /// <summary>
        /// These getters read Wrapper on every access, so Wrapper must be set first or they throw
        /// NullReferenceException.
        /// </summary>
        public String FileItemId
        {
            get { return Wrapper.FileItemId; }
        }
        public String WorkspaceId
        {
            get { return Wrapper.WorkspaceId; }
        }
        public String ComponentId
        {
            get { return Wrapper.ComponentId; }
        }
        public FileItemWrapper Wrapper {get;set;}
        public Boolean IsRemoteFile { get; set; }
        public DependencyObject Parent { get; set; }
        public CommandHandler Command { get; set; }
	}
}
