/*
 * Event data for a stream whose owner changed, with the project area that owned it before.
 */
using System;
using com.ibm.team.repository.common;
using com.ibm.team.process.common;
namespace com.ibm.team.scm.common.events
{
    public class StreamOwnerChangedEventArgs : EventArgs
    {
        public readonly StreamWorkingCopy stream;
        public ProjectAreaWorkingCopy oldProjectArea;

        public StreamOwnerChangedEventArgs(StreamWorkingCopy stream, ProjectAreaWorkingCopy oldProjectArea)
        {
            this.stream = stream;
            this.oldProjectArea = oldProjectArea;
        }
    }
}
