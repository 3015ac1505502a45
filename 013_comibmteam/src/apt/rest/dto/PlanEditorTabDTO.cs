/*
 * Describes one plan editor tab by the widget class that shows it and its parameters;
 * PlanEditorDTO.DynamicTabs holds an array of these.
 */
using System;
using System.Runtime.Serialization;
using com.ibm.team.apt.rest.items;

namespace com.ibm.team.apt.rest.dto
{
    [DataContract(Namespace = "com.ibm.team.apt.rest.dto")]public class PlanEditorTabDTO : UIItemDTO
    {
        // Class methods to get/set each data member.
        [DataMember(Name="widgetClass" , Order=1)]
        public String WidgetClass { get; set; }
        [DataMember(Name = "parameters", Order = 2)]
        public ParameterDTO[] Parameters { get; set; }

    }

}
