using com.ibm.team.build.ui;
using com.ibm.team.build.client.wrappers;
using com.ibm.team.repository.common;
using System.Windows;

namespace com.ibm.team.build.menucontributions
{
    /// <summary>
    /// Methods that providers of build data should implement.
    /// </summary>
    public interface IBuildProviderInterface
    {

        /// <summary>
        /// Tests if the repository provider wishes to allow rich text editing for the rtc build property.
        /// </summary>
        /// <param name="propertyType"> The type of the build property. </param>
        /// <returns> True if rich text editing should be allowed; false otherwise. </returns>
        bool IsProprtyRichEditable(string propertyType);

        /// <summary>
        /// Allow the user to get a property value from a component specific editor
        /// </summary>
        /// <param name="parent"> The parent owner for this dialog. </param>
        /// <param name="repository"> The repository that this editor should be connected to. </param>
        /// <param name="internalValue"> The property value that is saved to the build definition. </param>
        /// <param name="displayValue"> The text that is displayed in the user interface. </param>
        void GetPropertyFromUser(DependencyObject parent, ITeamRepository repository, out string internalValue,
            out string displayValue);

        /// <summary>
        /// Gets a parameterized request build object representing the specified build definition.
        /// </summary>
        /// <param name="parent"> The parent component. </param>
        /// <param name="wrapper"> The build definition wrapper. </param>
        /// <returns> The request build object. </returns>
        RequestBuild GetRequestBuild(DependencyObject parent, BuildDefinitionWrapper wrapper);
    }
}
