namespace com.ibm.team.filesystem.ui.codeanalysis
{
    /// <summary>
    /// Config of FxCop: read from the same attributes as that of a generic tool (name, home,
    /// excluded projects, arguments, command), under FxCop's tool id.
    /// </summary>
    class FxCopConfigData : GenericConfigData
    {
        public FxCopConfigData(bool overrulable, string configXML)
            : base(overrulable, configXML)
        {
        }

        public override string ToolID
        {
            get { return ToolFxCop.TOOL_ID; }
        }
    }
}
