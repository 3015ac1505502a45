using com.ibm.team.foundation.core.utils;
using System.Xml.Serialization;

namespace com.ibm.team.foundation.core.codeanalysis
{
    /// <summary>
    /// Abstract class to serialize Tool Config Data
    /// </summary>
    public abstract class CodeAnalysisToolConfigData
    {
        /// <summary>
        /// true if the user can edit the configuration, false if user cannot edit the configuration.
        /// </summary>
        public bool IsOverrulable { get; private set; }

        public abstract string ToolID
        {
            get;
        }

        public abstract string ToolHome
        {
            get;
        }

        public abstract string Command
        {
            get;
        }
        public abstract string ToolName
        {
            get;
        }

        public abstract string Arguments
        {
            get;
        }

        /// <summary>
        /// Projects named here are left out when the tool runs.
        /// </summary>
        public abstract string[] ExcludedProjects
        {
            get;
        }


        protected CodeAnalysisToolConfigData(bool overrulable)
        {
            IsOverrulable = overrulable;
        }
    }
}
