namespace com.ibm.team.scm.common {

    /// <summary>
    /// Describes an external tool the client can launch for two-way compares and three-way merges.
    /// A tool may support either or both, and the executable and argument strings for a kind of
    /// operation only matter when the matching Supports flag is true. Argument strings are
    /// templates whose braced identifiers are replaced with paths or the version date before
    /// launch, so any other text in them is passed through as written.
    /// </summary>
    public interface IExternalCompareTool {
        // / <summary>
        // / This is how the tool should identify itself. It is the lowercase of display name.
        // / </summary>
        string Name { get; }
        // / <summary>
        // / This is the display name of the external compare tool which desribes itself in the UI.
        // / </summary>
        string DisplayName { get; }
        // / <summary>
        // / True if the tool can be used for 2 way compares.
        // / </summary>
        bool SupportsCompare { get; }

        // / <summary>
        // / The executable for a 2 way compare or merge. If the executable is not in the path then the full path is needed in the executable.
        // / </summary>
        string TwoWayExecutable { get; }

        // / <summary>
        // / The arguments for doing a 2 way compare with the local sandbox file as the first file.
        // / The following identifiers can be used in the argument to represent the corresponding information
        // / {sandbox} = the full path to the sandbox file.
        // / {version} = the version created date of the remote file. Version created date is the UTC number of milliseconds since 1970-01-01T00:00:00Z 
        // / {remote} = the full path for the remote file which will have been downloaded as a temp file from the repository
        // / </summary>
        string TwoWayLocalArguments { get; }

        // / <summary>
        // / The arguments for doing a 2 way compare with the the remote file as the first file.
        // / The following identifiers can be used in the argument to represent the corresponding information
        // / {sandbox} = the full path to the sandbox file.
        // / {version} = the version created date of the remote file. Version created date is the UTC number of milliseconds since 1970-01-01T00:00:00Z 
        // / {remote} = the full path for the remote file which will have been downloaded as a temp file from the repository
        // / </summary>
        string TwoWayRemoteArguments { get; }

        // / <summary>
        // / True if the tool can be used for 3 way merges.
        // / </summary>
        bool SupportsMerge { get; }

        // / <summary>
        // / The executable for a 3 way merge. If the executable is not in the path then the full path is needed in the executable.
        // / </summary>
        string ThreeWayExecutable { get; }

        // / <summary>
        // / The arguments for doing a 3 way merge .
        // / The following identifiers can be used in the argument to represent the corresponding information
        // / {base} - the path for the base temp file which will have been downloaded from the repository.
        // / {ours} - the path for the ours temp file which will have been downloaded from the repository.
        // / {theirs} - the path for the theirs temp file which will have been downloaded from the repository.
        // / </summary>
        string ThreeWayArguments { get; }
    }
}
