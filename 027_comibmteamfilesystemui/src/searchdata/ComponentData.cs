/*
 * Represents one entry in a component combo. An entry is either a real component, built from one
 * of three component DTO shapes, or a special entry (any component, browse, processing) whose name
 * comes from localized resources. Special entries have an empty ItemID and Owner and have
 * IsSpecial set. They are recognised only by that flag plus a name comparison against the same
 * resource strings. The display text appends the owner in brackets when one is known.
 */
using System;
using System.Globalization;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.ui.labels;
using com.ibm.team.repository;
using com.ibm.team.repository.dtos;
using com.ibm.team.scm;
using com.ibm.team.scm.rest.dto;

namespace com.ibm.team.filesystem.ui.searchdata
{


	public class ComponentData : ComboData
	{

		private static string ANY_COMPONENT = FilesystemUIResources.AnyComponent;
		private static string BROWSE = FilesystemUIResources.Browse;
		private static string PROCESSING = FilesystemUIResources.Processing;

		public String ItemID { get; private set; }

		public String Name { get; private set; }

		public String Owner { get; private set; }

   	    public bool IsSpecial { get; private set; }

        /// <summary>
        /// Each of the three public constructors copies the ID and name from its DTO shape and
        /// marks the entry as a real component. The owner string comes from the caller.
        /// </summary>
        public ComponentData(ComponentDTO component, String owner)
                : base()
        {
            ItemID = component.Component.ItemId;
            Name = component.Component.Name;
            Owner = owner;
            IsSpecial = false;
            Icon = SetIcon();
        }

        public ComponentData(global::com.ibm.team.scm.rich.rest.dto.ScmComponent component, String owner)
            : base()
        {
            ItemID = component.ItemId;
            Name = component.Name;
            Owner = owner;
            IsSpecial = false;
            Icon = SetIcon();
        }

        public ComponentData(Component component, String owner)
            : base()
        {
            ItemID = component.ItemId;
            Name = component.Name;
            Owner = owner;
            IsSpecial = false;
            Icon = SetIcon();
        }
        private String SetIcon()
        {
            return "..\\images\\compont_obj.gif";
        }
        /// <summary>
        /// This is the only way to build a special entry. The name is the resource string that
        /// IsBrowseNode and IsAnyComponentNode later compare against.
        /// </summary>
        private ComponentData(String name)
            : base()
        {
            ItemID = String.Empty;
            Name = name;
            Owner = String.Empty;
            IsSpecial = true;
            Icon = SetIcon();
        }

        /// <summary>
        /// Each access creates a new instance, so test for this entry with IsAnyComponentNode
        /// rather than by reference.
        /// </summary>
        public static ComponentData AnyComponentNode
        {
            get
            {
                return new ComponentData(ANY_COMPONENT);
            }
        }

        public static ComponentData ProcessingNode
        {
            get
            {
                return new ComponentData(PROCESSING);
            }
        }

        /// <summary>
        /// A real component whose name equals the browse resource string is not matched, because
        /// its IsSpecial is false.
        /// </summary>
        public bool IsBrowseNode { 
                    get
                    {
                        return IsSpecial && Name.Equals(BROWSE);
                    }
        }

        public bool IsAnyComponentNode
        {
            get
            {
                return IsSpecial && Name.Equals(ANY_COMPONENT);
            }
        }

        public static ComponentData BrowseComponetNode
        {
            get
            {
                return new ComponentData(BROWSE);
            }
        }

        /// <summary>
        /// With an owner the text is Name[Owner], with both parts passed through
        /// LabelUtil.PreserveAcceleratorCharacter. For example, Name Core and Owner Stream1 give
        /// Core[Stream1] before that call. Without an owner, Name is returned unchanged and without
        /// that call.
        /// </summary>
        public String DisplayName
        {
            get
            {
                if (!String.IsNullOrEmpty(Owner))
                {
                    return String.Format(CultureInfo.CurrentCulture,
                        "{0}[{1}]", LabelUtil.PreserveAcceleratorCharacter(Name), LabelUtil.PreserveAcceleratorCharacter(Owner));
                }
                return Name;
            }
        }
	}
}
