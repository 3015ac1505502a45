namespace com.ibm.team.workitem.common.workflow
{
    /// <summary>
    /// The groups a workflow state belongs to, as the server numbers them (a state's group tells
    /// whether a work item in it is open, in progress or closed).
    /// </summary>
    public static class WorkFlowInfo
    {
        public const int OPEN_STATES = 1;
        public const int CLOSED_STATES = 2;
        public const int IN_PROGRESS_STATES = 3;
    }
}
