namespace com.ibm.team.foundation.core.resources {
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class CoreResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal CoreResources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("com.ibm.team.foundation.core.resources.CoreResources", typeof(CoreResources).Assembly);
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
        ///   Looks up a localized string similar to {0}: [{1}] {2} (exception: {3}).
        /// </summary>
        internal static string Category_Status {
            get {
                return ResourceManager.GetString("Category_Status", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The certificate could not be read from the file.
        /// </summary>
        internal static string ErrorReadingFromCertFile {
            get {
                return ResourceManager.GetString("ErrorReadingFromCertFile", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The certificate could not be read from the certificate store.
        /// </summary>
        internal static string ErrorReadingFromCertStore {
            get {
                return ResourceManager.GetString("ErrorReadingFromCertStore", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error.
        /// </summary>
        internal static string Status_error_label {
            get {
                return ResourceManager.GetString("Status_error_label", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Info.
        /// </summary>
        internal static string Status_info_label {
            get {
                return ResourceManager.GetString("Status_info_label", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to OK.
        /// </summary>
        internal static string Status_ok_label {
            get {
                return ResourceManager.GetString("Status_ok_label", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0}: {1} (exception: {2}).
        /// </summary>
        internal static string Status_summary {
            get {
                return ResourceManager.GetString("Status_summary", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Warning.
        /// </summary>
        internal static string Status_warning_label {
            get {
                return ResourceManager.GetString("Status_warning_label", resourceCulture);
            }
        }
    }
}
