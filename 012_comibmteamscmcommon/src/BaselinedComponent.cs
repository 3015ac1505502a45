/*
 * Pairs a component baseline with the id and name of the component it belongs to. One constructor
 * copies the id and name from a Component object; the other takes them as plain strings. Event
 * arguments in this library build it from a baseline, id and name.
 */
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.process.client;
using com.ibm.team.process.common;
using com.ibm.team.repository.common;
using component = com.ibm.team.scm.common;
namespace com.ibm.team.scm.common
{
    public class BaselinedComponent
    {
        // Component Baseline (required)
        public BaselineDTO Baseline { get; set; }

        public string ComponentId { get; set; }

        public string ComponentName { get; set; }


        public BaselinedComponent(BaselineDTO baseline, Component component)
        {
            Baseline = baseline;            // required, Component Baseline ref
            // The component is read here, so a null component throws a NullReferenceException.
            ComponentId= component.ItemId;
            ComponentName = component.Name;
        }

        public BaselinedComponent(BaselineDTO baseline, string componentId, string componentName)
        {
           Baseline = baseline;           // required, Component Baseline ref
           ComponentId = componentId;
           ComponentName = componentName; 
        }
    }
}
