using System;
using System.Globalization;
using Microsoft.VisualStudio.Shell;

namespace com.ibm.team.foundation.ui.annotation
{
    /// <summary>
    /// Registers a custom text marker type under Text Editor\External Markers\{marker type GUID}:
    /// its name, the resource id of its display name, the package that provides it and the service
    /// (an IVsTextMarkerTypeProvider) that the editor asks for the marker type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class ProvideCustomMarkerAttribute : RegistrationAttribute
    {
        private readonly string markerName;
        private readonly int displayNameId;
        private readonly Type markerType;
        private readonly Type package;
        private readonly Type service;

        public ProvideCustomMarkerAttribute(string markerName, int displayNameId, Type markerType, Type package, Type service)
        {
            this.markerName = markerName;
            this.displayNameId = displayNameId;
            this.markerType = markerType;
            this.package = package;
            this.service = service;
        }

        private string KeyName
        {
            get { return @"Text Editor\External Markers\" + markerType.GUID.ToString("B"); }
        }

        public override void Register(RegistrationContext context)
        {
            using (Key key = context.CreateKey(KeyName))
            {
                key.SetValue(string.Empty, markerName);
                key.SetValue("Service", service.GUID.ToString("B"));
                key.SetValue("DisplayName", "#" + displayNameId.ToString(CultureInfo.InvariantCulture));
                key.SetValue("Package", package.GUID.ToString("B"));
            }
        }

        public override void Unregister(RegistrationContext context)
        {
            context.RemoveKey(KeyName);
        }
    }
}
