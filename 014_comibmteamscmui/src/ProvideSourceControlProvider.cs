/*
 * Registers the package as a Visual Studio source control provider when the package's registration
 * runs, and removes that entry again when it is unregistered. The attribute stores the registry
 * name and display name given to its constructor, while every GUID it writes comes from GuidList.
 */
using System;
using System.Globalization;
using Microsoft.VisualStudio.Shell;

namespace com.ibm.team.scm.ui
{
    [AttributeUsageAttribute(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class ProvideSourceControlProvider : RegistrationAttribute
    {
        private string regName;
        private string uiName;

        public ProvideSourceControlProvider(string regName, string uiName)
        {
            this.regName = regName;
            this.uiName = uiName;
        }

        public string RegName
        {
            get { return regName; }
        }

        public Guid RegGuid
        {
            get { return GuidList.guidSccProvider; }
        }

        public string UIName
        {
            get { return uiName; }
        }

        public Guid UINamePkg
        {
            get { return GuidList.guidSccProviderPkg; }
        }

        public Guid SccProviderService
        {
            get { return GuidList.guidSccProviderService; }
        }

        /// <summary>
        /// Writes SourceControlProviders\{provider GUID}, with RegName as its default value and a
        /// Service value holding the service GUID. It then writes a Name subkey, with UIName as its
        /// default value and a Package value holding the package GUID. Each GUID is formatted with
        /// "B", the braced and hyphenated form.
        /// </summary>
        public override void Register(RegistrationContext context)
        {
            context.Log.WriteLine(String.Format(CultureInfo.CurrentCulture, "JazzSccProvider:\t\t{0}\n", RegName));

            using (Key providers = context.CreateKey(@"SourceControlProviders"))
            {
                using (Key key = providers.CreateSubkey(RegGuid.ToString("B")))
                {
                    key.SetValue("", RegName);
                    key.SetValue("Service", SccProviderService.ToString("B"));

                    using (Key key2 = key.CreateSubkey("Name"))
                    {
                        key2.SetValue("", UIName);
                        key2.SetValue("Package", UINamePkg.ToString("B"));
                        key2.Close();
                    }
                    key.Close();
                }
                providers.Close();
            }
        }

        public override void Unregister(RegistrationContext context)
        {
            // Removes the whole provider key, including its Name subkey, by building the same
            // braced GUID path that Register writes, so both methods must format RegGuid the same
            // way.
            context.RemoveKey(@"SourceControlProviders\" + RegGuid.ToString("B"));
        }
    }
}
