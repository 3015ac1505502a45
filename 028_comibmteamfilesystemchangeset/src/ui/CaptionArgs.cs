using System;

namespace com.ibm.team.filesystem.changeset.ui
{
    /// <summary>
    /// The caption that the change set explorer's view asks its tool window to show.
    /// </summary>
    public class CaptionArgs : EventArgs
    {
        public CaptionArgs(string input)
        {
            Input = input;
        }

        public string Input { get; private set; }
    }
}
