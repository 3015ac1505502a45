/*
 * A single shared factory, created once and reached through Instance, picks the editor for a build
 * property. Enum properties get EditEnumBuildProperty, and every other property gets
 * EditBuildProperty. Both editors are handed the same parent, repository and property data.
 */
using com.ibm.team.repository.common;
using com.ibm.team.repository.client;
using com.ibm.team.build.client.wrappers;
using System.Windows;

namespace com.ibm.team.build.ui
{
    // Class provides a factory for creating build property editors.
    //
    public class BuildPropertyEditorFactory
    {
        // Singleton usage
        //
        private static BuildPropertyEditorFactory instance;
        
        public static BuildPropertyEditorFactory Instance
        {
            get
            {
                return BuildPropertyEditorFactory.instance;
            }
        }
        
        /// <summary>
        /// The static constructor runs before Instance is first read, so Instance never returns
        /// null.
        /// </summary>
        static BuildPropertyEditorFactory()
        {
            instance = new BuildPropertyEditorFactory();
        }

        public BuildPropertyEditor GetBuildPropertyEditor(DependencyObject parent, ITeamRepository repository, BuildPropertyData bpData)
        {
            // The property kind is checked on each call, so one factory serves both editor types.
            if (BuildPropertyData.IsEnumBuildProperty(bpData))
            {
                return new EditEnumBuildProperty(parent, repository, bpData);
            }
            else
            {
                return new EditBuildProperty(parent, repository, bpData);
            }
        }
    }
}
