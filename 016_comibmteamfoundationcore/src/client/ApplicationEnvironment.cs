/*
 * Holds the services a client host can replace: the client context, the mode of operation, the
 * help flag and six providers for language, application preferences folder, install registry, save
 * strategy, notifications and user preferences. Each provider getter creates its internal default
 * the first time it is read while unset and keeps it in a static field, so every later read
 * returns that same instance until a setter replaces it. A host that wants its own provider should
 * assign it before the first read, because anything that read the default earlier may already hold
 * a reference to it. The defaults take the language from the UI culture and find install paths
 * through the registry, checking the local machine hive before the current user hive. They discard
 * notifications and keep preferences in memory.
 */
using System;
using com.ibm.team.foundation.core.client;
using com.ibm.team.foundation.core.data;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using com.ibm.team.RTC.NET.diagnostic;
using System.Diagnostics;
using System.Globalization;

namespace com.ibm.team.foundation.core.client
{
    /// <summary>
    /// This class is capable to tell the current client it's environment.
    /// 
    /// If you want to modifiy the current behavior of the client, you can do it with the ClientEnvironment.
    /// </summary>
    public class ClientEnvironment
    {
        /// <summary>
        /// ClientContext
        /// </summary>
        private static ClientContext clientContext = ClientContext.VS;

        /// <summary>
        /// ModeOfOperation
        /// </summary>
        private static ModeOfOperation _modeOfOperation = ModeOfOperation.Advanced;

        /// <summary>
        /// Language provider
        /// </summary>
        private static ILanguageProvider provider;

        /// <summary>
        /// ApplicationPreferencesStore provider
        /// </summary>
        private static IApplicationPreferencesStore prefStore;

        /// <summary>
        /// InstallRegistryProvider
        /// </summary>
        private static IInstallRegistryProvider regProvider;

        /// <summary>
        /// SaveStrategyProvider
        /// </summary>
        private static ISaveStrategyProvider strategyProvider;

        /// <summary>
        /// NotificationProvider
        /// </summary>
        private static INotificationProvider notificationProvider;

        /// <summary>
        /// Preference provider
        /// </summary>
        private static IPreferenceProvider preferenceProvider;

        /// <summary>
        /// HelpSystemEnabled
        /// </summary>
        private static bool isHelpSystemEnabled;
       
        /// <summary>
        /// Gets or sets the ClientContext
        /// </summary>
        public static ClientContext ClientContext
        {
            // Starts as ClientContext.VS until a host assigns another value; the setter accepts
            // any value without checks.
            get { return ClientEnvironment.clientContext; }
            set { ClientEnvironment.clientContext = value; }
        }

        /// <summary>
        /// Gets or sets the ModeOfOperation
        /// </summary>
        public static ModeOfOperation ModeOfOperation
        {
            // Starts as Advanced; like the other settings here it is process-wide static state
            // shared by every caller.
            get { return _modeOfOperation; }
            set { _modeOfOperation = value; }
        }

        /// <summary>
        /// Gets or sets the Current Language Provider
        /// </summary>
        public static ILanguageProvider CurrentLanguageProvider
        {
            get 
            {
                // Assigning null through the setter does not leave the property null; the next
                // read creates a fresh default instance here.
                if (provider == null)
                {
                    provider = new DefaultLanguageProvider();
                }
                return provider; 
            }
            set { provider = value; }
        }

        /// <summary>
        /// Gets or sets the Current Application Preferences Store
        /// </summary>
        public static IApplicationPreferencesStore CurrentApplicationPreferencesStore
        {
            get
            {
                // Same lazy pattern as the language provider: the default is created once on the
                // first read and reused until it is replaced.
                if ( prefStore  == null ) { prefStore  = new DefaultApplicationPreferencesStore(); }
                return prefStore;
            }
            set { prefStore = value; }
        } 

        /// <summary>
        /// Gets or sets the Current Install Registry Provider.
        /// </summary>
        public static IInstallRegistryProvider CurrentApplicationInstallRegistry
        {
            get
            {
                // The default instance does no work when constructed; every registry lookup
                // happens again each time one of its paths is read.
                if ( regProvider  == null ) { regProvider  = new DefaultInstallRegistryProvider(); }
                return regProvider;
            }
            set { regProvider = value; }
        }

        /// <summary>
        /// Gets or sets the ISaveStrategyProvider
        /// </summary>
        public static ISaveStrategyProvider CurrentSaveStrategyProvider
        {
            get
            {
                // Created on demand like the others, so reading this property alone is enough to
                // fix the default as the current provider.
                if ( strategyProvider == null ) { strategyProvider = new DefaultSaveStrategyProvider(); }
                return strategyProvider;
            }
            set { strategyProvider = value; }
        }

        /// <summary>
        /// Gets or sets the INotificationProvider
        /// </summary>
        public static INotificationProvider CurrentINotificationProvider
        {
            get
            {
                // The default provider ignores every notification, so notifications only reach the
                // user when the host sets its own provider.
                if (notificationProvider == null) { notificationProvider = new DefaultNotificationProvider(); }
                return notificationProvider;
            }
            set { notificationProvider = value; }
        } 

        /// <summary>
        /// Gets or sets the IPreferenceProvider: the user's choices that the client parts read.
        /// </summary>
        public static IPreferenceProvider CurrentPreferenceProvider
        {
            get
            {
                // The default keeps AutoSubscribeOnComment only in memory, so the value lasts only
                // as long as this cached instance.
                if (preferenceProvider == null) { preferenceProvider = new DefaultPreferenceProvider(); }
                return preferenceProvider;
            }
            set { preferenceProvider = value; }
        }

        /// <summary>
        /// Gets or sets true if the help system should be enabled.
        /// </summary>
        public static bool IsHelpSystemEnabled
        {
            // The backing field is never initialized, so the help system reports disabled (false)
            // until a host sets it.
            get { return ClientEnvironment.isHelpSystemEnabled; }
            set { ClientEnvironment.isHelpSystemEnabled = value; }
        }
    }

    /// <summary>
    /// The user's choices that the client parts read: whether web pages open in the external
    /// browser, and whether commenting on a work item subscribes to it.
    /// </summary>
    public interface IPreferenceProvider
    {
        /// <summary>
        /// Read-only in the interface, so the provider alone decides it; the default always answers
        /// false.
        /// </summary>
        bool UseExternalBrowser { get; }

        /// <summary>
        /// Settable through the interface, so client code can record the user's choice on whichever
        /// provider is current.
        /// </summary>
        bool AutoSubscribeOnComment { get; set; }
    }

    /// <summary>
    /// Used when the host sets no provider: the internal browser, and the subscription choice
    /// held in memory.
    /// </summary>
    internal class DefaultPreferenceProvider : IPreferenceProvider
    {
        public bool UseExternalBrowser
        {
            // Always false, so without a host provider web pages stay in the internal browser.
            get { return false; }
        }

        /// <summary>
        /// Auto-property that starts as false and is never persisted.
        /// </summary>
        public bool AutoSubscribeOnComment { get; set; }
    }

    /// <summary>
    /// A default concrete implementation of the abstract ApplicationPreferencesStore class
    /// </summary>
    internal class DefaultApplicationPreferencesStore : IApplicationPreferencesStore
    {
        public string ApplicationDataFolder
        {
            // A fixed relative path ending in a backslash, not rooted anywhere, and the same for
            // every user and install.
            get { return "IBM\\Rational\\Team Concert Client\\"; }
        }
    }

    /// <summary>
    /// A default concrete implementation of the abstract ILanguageProvider class
    /// </summary>
    internal class DefaultLanguageProvider : ILanguageProvider
    {
        #region ILanguageProvider Members

        public string GetLanguage()
        {
            // Takes the name of the current thread's UI culture and replaces dashes with
            // underscores, so "en-US" becomes "en_US" and a neutral name such as "de" is returned
            // unchanged.
            return CultureInfo.CurrentUICulture.Name.Replace('-', '_');
        }

        #endregion
    }

    /// <summary>
    /// A default concrete implementation of the abstract InstallRegistryProvider class
    /// </summary>
    internal class DefaultInstallRegistryProvider : IInstallRegistryProvider
    {
        /// <summary>
        /// The folder name of the 3rd Party Folder
        /// </summary>
        private const string tpFolderName = "3rd Party";

        /// <summary>
        /// The registry value holding the install location
        /// </summary>
        private const string REG_INSTALL_KEY = "InstallLocation";

        public string InstallRegKey
        {
            // A subkey path that is opened first under LocalMachine and then under CurrentUser; it
            // is not a full registry path with a hive.
            get { return "SOFTWARE\\IBM\\RTC.NET Client\\"; }
        }

        public string InstallPath
        {
            // Not cached: each read queries the registry again and gives an empty string when no
            // install is recorded.
            get { return GetInstallPath(); }
        }

        public string ThirdPartyFolderPath
        {
            get { return Get3rdPartyFolderPath(); }
        }

        public string InstallBinPath
        {
            // When InstallPath is empty, Path.Combine returns just "bin", a relative path that
            // resolves against the current directory; the same holds for the JRE and help paths.
            get { return Path.Combine(InstallPath, "bin"); }
        }
        
        public string JREBinPath
        {
            // Built from the registry install path only, without the parent-folder search that
            // ThirdPartyFolderPath does, so the two can name different folders.
            get { return Path.Combine(InstallPath, "3rd Party\\jre\\bin"); }
        }

        public string HelpPath
        {
            get { return Path.Combine(InstallPath, "help"); }
        }

        /// <summary>
        /// Gets the 3rd party folder path.
        /// </summary>
        ///
        /// <remarks>
        /// First it is checked whether the 3rd party folder is located in a parent folder of the current .NET client.
        /// Otherwise the registry is checked for the installation path of the RTC.NET client.
        /// </remarks> 
        /// 
        /// <exception cref="Exception">
        /// if third party folder could not be found
        /// </exception>

        /// <returns> the 3rd party path</returns>
        private string Get3rdPartyFolderPath()
        {
            //first check parent folders of executing exe
            string exePath = Assembly.GetExecutingAssembly().Location;
            // Walks up from the executing assembly's folder to the drive root, so for an assembly
            // in …\x\y\bin it tests …\x\y\bin\3rd Party, then …\x\y\3rd Party, and so on; the
            // nearest existing folder wins.
            for (DirectoryInfo folder = new FileInfo(exePath).Directory; folder != null; folder = folder.Parent)
            {
                string candidate = Path.Combine(folder.FullName, tpFolderName);
                if (Directory.Exists(candidate))
                {
                    return candidate;
                }
            }

            //then check install location from registry
            RTCTrace.Msg(TraceLevel.Info, "No 3rdParty folder found in parents of " + exePath);
            // CurrentUser is tried only when the key itself is missing under LocalMachine; if the
            // LocalMachine key exists but has no InstallLocation value, CurrentUser is never
            // consulted.
            RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(InstallRegKey);
            if (rk == null)
            {
                rk = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(InstallRegKey);
            }
            if (rk != null)
            {
                // Disposes the key on both paths, whether this branch returns or falls through to
                // the exception.
                using (rk)
                {
                    object installValue = rk.GetValue(REG_INSTALL_KEY);
                    if (installValue != null)
                    {
                        string installLocation = installValue.ToString();
                        string install3rdParty = Path.Combine(installLocation, tpFolderName);
                        // A registry location counts only if its "3rd Party" subfolder actually
                        // exists; otherwise the search fails.
                        if (Directory.Exists(install3rdParty))
                        {
                            return install3rdParty;
                        }
                    }
                }
            }
            // Thrown as a plain Exception, which reaches the callers of ThirdPartyFolderPath
            // through its getter; the message names the assembly path that the search started
            // from.
            throw new Exception("Can not find 3rd party folder: " + exePath);
        }

        /// <summary>
        /// trys to find the installation path in the registry
        /// </summary>
        /// <returns>the path or String.Empty if there was no installation found.</returns>
        private string GetInstallPath()
        {
            // Uses the same hive order as the third-party search, with the same rule that a
            // LocalMachine key without the value hides CurrentUser.
            RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(InstallRegKey);
            if (rk == null)
            {
                rk = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(InstallRegKey);
            }
            if (rk != null)
            {
                using (rk)
                {
                    if (rk.GetValue(REG_INSTALL_KEY) != null)
                    {
                        // The value is read a second time and converted with ToString, so a
                        // non-string registry value is returned in its string form.
                        return rk.GetValue(REG_INSTALL_KEY).ToString();
                    }
                }
            }
            // Returned when neither hive has the key, or when the key that was found has no
            // InstallLocation value.
            return string.Empty;
        }


    }

    /// <summary>
    /// A dummy implementation of the notification provider
    /// </summary>
    internal class DefaultNotificationProvider : INotificationProvider
    {
        #region INotificationProvider Members

        /// <summary>
        /// Sets the notification.
        /// </summary>
        /// <param name="data">the data.</param>
        public void SetNotification(NotificationData data)
        {
            //do nothing..
        }

        #endregion
    }
}
