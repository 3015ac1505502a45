namespace com.ibm.team.foundation.core {
    using System;

    /// <summary>
    /// Each field holds a message code whose value equals its own name; the text beside each code
    /// shows the message it stands for. Most codes are instance fields and need a MessageId
    /// instance, while CRRTC8539E through CRRTC8543E and the W codes from CRRTC8540W on are static
    /// and are read through the type.
    /// </summary>
    public class MessageId {
        //
        // CRRTC8500E - No path specified. Use the "Target Scm Environment" option to specify a path.
        //
        public string CRRTC8500E = "CRRTC8500E";

        //
        // CRRTC8521E - The value must be an integer.
        //
        public string CRRTC8521E = "CRRTC8521E";

        //
        // CRRTC8522E - The value specified is outside of the legal range.
        //
        public string CRRTC8522E = "CRRTC8522E";

        //
        // CRRTC8523E - The support location is not empty.
        //
        public string CRRTC8523E = "CRRTC8523E";

        //
        // CRRTC8524E - The support location must be empty.
        //
        public string CRRTC8524E = "CRRTC8524E";

        //
        // CRRTC8525E - Specify an item handle as the target path.
        //
        public string CRRTC8525E = "CRRTC8525E";

        //
        // CRRTC8526E - The load rule file location must be empty.
        //
        public string CRRTC8526E = "CRRTC8526E";

        //
        // CRRTC8527E - The load rule file location is not empty.
        //
        public string CRRTC8527E = "CRRTC8527E";

        //
        // CRRTC8528E - The load rule file location does not exist.
        //
        public string CRRTC8528E = "CRRTC8528E";

        //
        // CRRTC8529E - The load rule file location is empty.  A load rule file is required.
        //
        public string CRRTC8529E = "CRRTC8529E";

        //
        // CRRTC8530E - Value in parameter {0} is out of range.  Specify a value from {1} through {2}.
        //
        public string CRRTC8530E = "CRRTC8530E";

        //
        // CRRTC8531E - The specified path is not inside a shared repository.  Specify a path relative to a shared location.
        //
        public string CRRTC8531E = "CRRTC8531E";

        //
        // CRRTC8532E - The target path is not associated with a workspace and not inside a shared repository.  Specify a path relative to a workspace or a shared repository.
        //
        public string CRRTC8532E = "CRRTC8532E";

        //
        // CRRTC8533E - The load location must be empty.
        //
        public string CRRTC8533E = "CRRTC8533E";

        /// <summary>
        /// Static, unlike the instance codes above it, so it is read as MessageId.CRRTC8539E
        /// without an instance.
        /// </summary>
        public static string CRRTC8539E = "CRRTC8539E";

        //
        // CRRTC8540E -The output location is not empty.
        //
        public static string CRRTC8540E = "CRRTC8540E";

        //
        // CRRTC8541E -The parameter is valid only for native machine types.
        //
        public static string CRRTC8541E = "CRRTC8541E";

        //
        // CRRTC8542E -The export options are valid only when exporting.
        //
        public static string CRRTC8542E = "CRRTC8542E";

        //
        // CRRTC8543E -The export option value requires export = true.
        //
        public static string CRRTC8543E = "CRRTC8543E";

        //
        // CRRTC8534E - There were {0} load rule violations
        //
        public string CRRTC8534E = "CRRTC8534E";

        //
        // CRRTC8535E - Cannot load remote zFS files using this method.  Backup and restore the remote file system before trying to load it.
        //
        public string CRRTC8535E = "CRRTC8535E";

        //
        // CRRTC8536E -  The file exists in the workspace, but not in the target location or the local repository.
        //
        public string CRRTC8536E = "CRRTC8536E";

        //
        // CRRTC8537E -  The workspace version of the component does not match the local repository version of the component.  Use the 'forceBuild' option to force global dependency calculation on the server during a command line build.
        //
        public string CRRTC8537E = "CRRTC8537E";

        //
        // CRRTC8538E - No mapping rule was found for the target of path {0}, based on the current load rules.
        //
        public string CRRTC8538E = "CRRTC8538E";

        //
        // CRRTC8500I - Support file generation was successful.
        //
        public string CRRTC8500I = "CRRTC8500I";

        //
        // CRRTC8500W - Support file generation completed with warnings.
        //
        public string CRRTC8500W = "CRRTC8500W";

        //
        // CRRTC8540W - Support file generation was successful for the specified machine type {0}.  Support files were not generated for machine type {1}
        //
        public static string CRRTC8540W = "CRRTC8540W";

        //
        // CRRTC8541W - Support file generation was successful for some machine types.  Support files were not generated for machine types {0}
        //
        public static string CRRTC8541W = "CRRTC8541W";

        //
        // CRRTC8542W - "Attention: The machine type {0} is not supported by the workspace {1}."
        //
        public static string CRRTC8542W = "CRRTC8542W";
    }
}
