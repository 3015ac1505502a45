/*
 * Represents one entry in a location combo: either a concrete workspace, stream or other item, or
 * one of four placeholder nodes (any location, workspace-or-stream, stream, baseline).
 * Placeholders come from a private constructor that sets IsSpecial and uses a localized resource
 * string as the name. The Is…Node predicates identify a placeholder by IsSpecial plus that name.
 * The static node properties build a new object on each read, so two reads are never the same
 * reference and callers must use these predicates instead of reference equality.
 */
using System;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.ui.labels;

namespace com.ibm.team.filesystem.ui.searchdata
{
    public class LocationData : ComboData
    {
        /// <summary>
        /// Read once when the type is initialized; the placeholder names and the predicates that
        /// recognise them both use these values.
        /// </summary>
        private static string ANY_LOCATION = FilesystemUIResources.AnyLocation;
        private static string WORKSPACE_STREAM = FilesystemUIResources.WorksapceOrStream;
        private static string BASELINE = FilesystemUIResources.Baseline;
        private static string STREAM = FilesystemUIResources.Stream;

        public string ItemID { get; private set; }

        public string Name { get; private set; }

        public string IdType { get; private set; }

        public bool IsSpecial { get; private set; }

        public LocationData(string itemID, string name, string type)
        {
            this.ItemID = itemID;
            this.Name = name;
            this.IsSpecial = false;
            this.IdType = type;
            // Passing false means a "workspace" type gets the workspace icon here, and any other
            // type gets the streams icon.
            this.Icon = GetIcon(type, false);
        }

        public LocationData(string itemID, string name, bool isStream)
        {
            this.ItemID = itemID;
            this.Name = name;
            this.IsSpecial = false;
            // IdType is "workspace" for both workspaces and streams, so IsWorkspaceStream is true
            // for either; only the icon tells them apart.
            this.IdType = "workspace";
            this.Icon = GetIcon(IdType, isStream);
        }

        private static string GetIcon(string type, bool isStream)
        {
            // Example: ("workspace", true) gives stream_obj.gif, ("workspace", false) gives
            // workspace_obj.gif, and any other type, including null, gives streams_obj.gif.
            switch (type)
            {
                case "workspace":
                    return isStream ? @"..\images\stream_obj.gif" : @"..\images\workspace_obj.gif";
                default:
                    return @"..\images\streams_obj.gif";
            }
        }

        private LocationData(string name)
        {
            this.ItemID = string.Empty;
            this.Name = name;
            this.IsSpecial = true;
            // IdType is null, so IsWorkspaceStream stays false for placeholders.
            this.IdType = null;
            this.Icon = @"..\images\streams_obj.gif";
        }

        public static LocationData AnyLocationNode
        {
            get { return new LocationData(ANY_LOCATION); }
        }

        public bool IsAnyLocationNode
        {
            // IsSpecial is checked first, so a real item whose name happens to match the resource
            // text is not mistaken for the placeholder.
            get { return IsSpecial && Name.Equals(ANY_LOCATION); }
        }

        public static LocationData WorkspaceStreamLocationNode
        {
            get { return new LocationData(WORKSPACE_STREAM); }
        }

        public static LocationData StreamLocationNode
        {
            get { return new LocationData(STREAM); }
        }

        public static LocationData BaselineLocationNode
        {
            get { return new LocationData(BASELINE); }
        }

        public string DisplayName
        {
            get
            {
                // Concrete names pass through LabelUtil.PreserveAcceleratorCharacter; the "{0}"
                // format returns that result unchanged. Placeholder names are returned as they
                // are.
                if (!IsSpecial)
                    return string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}", LabelUtil.PreserveAcceleratorCharacter(Name));

                return Name;
            }
        }

        public bool IsWorkspaceStreamNode
        {
            get { return IsSpecial && Name.Equals(WORKSPACE_STREAM); }
        }

        public bool IsStreamNode
        {
            get { return this.IsSpecial && Name.Equals(STREAM); }
        }

        public bool IsWorkspaceStream
        {
            get { return !IsSpecial && !String.IsNullOrEmpty(IdType) && IdType.Equals("workspace"); }
        }

        public bool IsBaselineNode
        {
            get { return IsSpecial && Name.Equals(BASELINE); }
        }
    }
}
