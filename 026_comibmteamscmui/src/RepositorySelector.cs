/*
 * Chooses the item template for a repository: one whose connection info has a null or empty user
 * name gets DummyTemplate, and any other gets LocationTemplate.
 */
using System.Windows;
using System.Windows.Controls;

using com.ibm.team.repository.common;

namespace com.ibm.team.scm.ui
{

    internal class RepositorySelector : DataTemplateSelector
    {
        public DataTemplate DummyTemplate { get; set; }
        public DataTemplate LocationTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Items must be ITeamRepository instances; any other item type makes this cast throw.
            ITeamRepository repository = (ITeamRepository)item;

            if (string.IsNullOrEmpty(repository.ConnectionInfo.UserName))
            {
                return DummyTemplate;
            }
            return LocationTemplate;
        }
    }
}
