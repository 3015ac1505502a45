using System;

namespace com.ibm.team.filesystem.changesummary.view {
	/// <summary>
	/// Carries the caption text raised by the CaptionSet event; the value is fixed at construction
	/// and is passed through unchanged, including null.
	/// </summary>
	public class CaptionArgs : System.EventArgs {
        #region Instances Fields

        private string input;

        #endregion

        #region Public Instance Constructors

        /// <summary>
        /// Creates a new instance of the <code>CaptionArgs</code> class that will be associated with the 
        /// <code>CaptionSet</code> event.
        /// </summary>
        /// <param name="input"> The caption to set.</param>
        public CaptionArgs(string input) {
            this.input = input;
        }

        #endregion

        #region Public Instance Properties

        /// <summary>
        /// Read-only, so a handler cannot alter the caption seen by later handlers.
        /// </summary>
        public string Input {
            get {
                return input;
            }
        }

        #endregion
    }
}
