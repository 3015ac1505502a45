namespace com.ibm.team.build.ui
{
    using System;
    
    /// <summary>
    /// The CaptionArgs class is an implmentation of the EventArgs that holds the Dynamic Title, in the form of a string input.
    /// </summary>
    public class CaptionArgs : EventArgs
    {
        private string input;

        /// <summary>
        /// The title text is stored as given, with no check for null.
        /// </summary>
        public CaptionArgs(string input)
        {
            this.input = input;
        }

        public string Input
        {
            get
            {
                return input;
            }
        }
    }    
}
