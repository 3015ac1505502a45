/*
 * Holds one build property as a bindable object: a name, a shown value, a separately kept internal
 * value, a description, a kind, a status and two nullable flags. Only the Name, Value and
 * Description setters raise PropertyChanged, so bound views refresh for those three alone. The
 * description also carries markers: the whole word HIDDEN makes HiddenProperty true, and a leading
 * PULLDOWN on a string-kind property makes IsEnumBuildProperty true. Every constructor chains to
 * the seven-argument one, which sets status to ORIGINAL.
 */
using System;
using System.ComponentModel;

namespace com.ibm.team.build.client.wrappers
{
    public class BuildPropertyData : INotifyPropertyChanged
    {
        public static String STRING_KIND = "com.ibm.team.build.property.string";
        public static String WORKSPACE_KIND = "com.ibm.team.scm.property.workspace";
        public static String SCHEDULED_PROPERTY = "scheduledBuild";
        public static string BUILDFORGE_HIDDEN_PROPERTY_KEYWORD = "HIDDEN";
        public static readonly string DEFAULT_HIDDEN_VALUE = "******";

        public static String PULLDOWN_PROPERTY_DESC_TEXT = "PULLDOWN";
        public static char PULLDOWN_PROPERTY_START_DELIM = '{';
        public static char PULLDOWN_PROPERTY_END_DELIM = '}';
        public static char PULLDOWN_PROPERTY_SEPARATOR_CHAR = '|';

        #region Public Properties
        private string name;
        public string Name
        {
            get { return name; }
            set {
                name = value;
                OnPropertyChanged("Name");
            }
        }

        private string value;
        public string Value
        {
            get { return value; }
            set
            {
                this.value = value;
                OnPropertyChanged("Value");
            }
        }

        /// <summary>
        /// Auto-property with no change notification, so bound views are not told when it changes.
        /// </summary>
        public String InternalValue
        {
            get;
            set;
        }

        private string description;
        public string Description
        {
            get { return description; }
            set
            {
                description = value;
                OnPropertyChanged("Description");
            }
        }

        public BuildPropertyStatus Status
        {
            get;
            set;
        }

        public String Kind
        {
            get;
            set;
        }

        public bool? GenericEditAllowed
        {
            get;
            set;
        }

        public bool? Required
        {
            get;
            set;
        }

        /// <summary>
        /// Computed on every read from Description, with a case-sensitive match on a whole word.
        /// "Password, HIDDEN" gives true, while "hidden" or "HIDDENX" give false, and a null or
        /// empty description gives false.
        /// </summary>
        public bool HiddenProperty
        {
            get
            {
                if (!String.IsNullOrEmpty(Description))
                {
                    // Splitting on both characters turns ", " into an empty entry, which the empty
                    // check below skips.
                    String[] words = Description.Split(new char[] {',', ' '});
                    foreach (String word in words)
                    {
                        String trimmedWord = word.Trim();
                        if (!String.IsNullOrEmpty(trimmedWord))
                        {
                            if (trimmedWord.Equals(BUILDFORGE_HIDDEN_PROPERTY_KEYWORD))
                            {
                                return true;
                            }
                        }
                    }
                }
                return false;
            }
        }

        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// Defaults kind to STRING_KIND and leaves both flags null.
        /// </summary>
        public BuildPropertyData(String name, string value, String description)
            : this(name, value, description, STRING_KIND, default(bool?), default(bool?))
        {
        }
        /// <summary>
        /// Passes value twice, so the internal value starts equal to the shown value.
        /// </summary>
        public BuildPropertyData(String name, string value, String description, String kind, bool? genericEditAllowed, bool? required)
            : this(name, value, value, description, kind, genericEditAllowed, required)
        {
        }

        /// <summary>
        /// The setters raise PropertyChanged here too, but nothing can have subscribed before
        /// construction ends.
        /// </summary>
        public BuildPropertyData(String name, string value, String internalValue, String description, String kind, bool? genericEditAllowed, bool? required)
        {
            Name = name;
            Value = value; // visible value
            InternalValue = internalValue; // real value (could be hidden token)
            Description = description;
            Status = BuildPropertyStatus.ORIGINAL;
            Kind = kind;
            GenericEditAllowed = genericEditAllowed;
            Required = required;
        }
        #endregion Constructors

        #region Event Stuff

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {

            // The event field is null while there are no subscribers.
            if (this.PropertyChanged != null)
            {
                // Invokes the delegates.
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion Event Stuff

        #region Static Methods
        /// <summary>
        /// bpData, its Description and its Kind must be non-null. Leading spaces are trimmed first,
        /// and the match is case-sensitive. "PULLDOWN{a|b}" with STRING_KIND gives true, and the
        /// same description with WORKSPACE_KIND gives false.
        /// </summary>
        public static bool IsEnumBuildProperty(BuildPropertyData bpData)
        {
            String desc = bpData.Description.Trim();
            if (desc.StartsWith(PULLDOWN_PROPERTY_DESC_TEXT) && bpData.Kind.Equals(STRING_KIND))
            {
                return true;
            }

            return false;
        }
        #endregion Static Methods

    }
}
