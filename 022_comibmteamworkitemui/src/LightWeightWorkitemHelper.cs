using System.Windows;
using com.ibm.team.workitem.ui.dialogs.lightweightworkitemcreator;
using com.ibm.team.workitem.ui.dialogs.workitemselection;

namespace com.ibm.team.workitem.ui
{
    /// <summary>Makes the dialog that creates a work item with few fields.</summary>
    public interface ILightWeightWorkitemUIProvider
    {
        /// <summary>
        /// The dialog for the context's project area and type, with the summary and description
        /// filled in (either may be null).
        /// </summary>
        Window GetLightWeightWorkitemCreationDialog(DependencyObject owner, LightweightWorkItemCreationContext context, string summary, string description);
    }

    /// <summary>
    /// Where other code gets the light-weight work item creation dialog (the Visual Studio one
    /// unless another provider is set).
    /// </summary>
    public static class LightWeightWorkitemHelper
    {
        private static ILightWeightWorkitemUIProvider provider = new VisualStudioLightWeightWorkitemUIProvider();

        public static ILightWeightWorkitemUIProvider LightWeightWorkitemUIProvider
        {
            get { return provider; }
            set { provider = value ?? new VisualStudioLightWeightWorkitemUIProvider(); }
        }

        private class VisualStudioLightWeightWorkitemUIProvider : ILightWeightWorkitemUIProvider
        {
            public Window GetLightWeightWorkitemCreationDialog(DependencyObject owner, LightweightWorkItemCreationContext context, string summary, string description)
            {
                if (context == null || !context.IsProjectAreaSet)
                {
                    return null;
                }
                if (summary != null)
                {
                    context.Summary = summary;
                }
                if (description != null)
                {
                    context.Description = description;
                }
                return new LightweightWorkItemCreationDialog(owner, context);
            }
        }
    }
}
