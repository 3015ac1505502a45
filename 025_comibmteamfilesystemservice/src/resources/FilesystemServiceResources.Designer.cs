namespace com.ibm.team.filesystem.service.resources {
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class FilesystemServiceResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal FilesystemServiceResources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("com.ibm.team.filesystem.service.resources.FilesystemServiceResources", typeof(FilesystemServiceResources).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Could not read the port and key of the SCM daemon ({0}) for {1}. Its output: {2}.
        /// </summary>
        internal static string FilesystemDaemon_error_cannot_get_key_port {
            get {
                return ResourceManager.GetString("FilesystemDaemon_error_cannot_get_key_port", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Starting the SCM daemon ({0}) for {1} failed: {2}.
        /// </summary>
        internal static string FilesystemDaemon_error_exeption_thrown {
            get {
                return ResourceManager.GetString("FilesystemDaemon_error_exeption_thrown", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The SCM command line tool was not found at {0}.
        /// </summary>
        internal static string FilesystemDaemon_error_scm_path_not_valid {
            get {
                return ResourceManager.GetString("FilesystemDaemon_error_scm_path_not_valid", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The SCM daemon ({0}) for {1} exited while starting. Its error output: {2}.
        /// </summary>
        internal static string FilesystemDaemon_error_start_error_in_output {
            get {
                return ResourceManager.GetString("FilesystemDaemon_error_start_error_in_output", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The SCM daemon ({0}) for {1} exited without naming its port and key. Its output: {2}.
        /// </summary>
        internal static string FilesystemDaemon_error_start_exited {
            get {
                return ResourceManager.GetString("FilesystemDaemon_error_start_exited", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Stopping the SCM daemon ({0}) for {1} failed: {2}.
        /// </summary>
        internal static string FilesystemDaemon_error_stop_exception_occurred {
            get {
                return ResourceManager.GetString("FilesystemDaemon_error_stop_exception_occurred", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Starting the SCM daemon.
        /// </summary>
        internal static string FilesystemDaemon_operation_start {
            get {
                return ResourceManager.GetString("FilesystemDaemon_operation_start", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Stopping the SCM daemon.
        /// </summary>
        internal static string FilesystemDaemon_operation_stop {
            get {
                return ResourceManager.GetString("FilesystemDaemon_operation_stop", resourceCulture);
            }
        }
    }
}
