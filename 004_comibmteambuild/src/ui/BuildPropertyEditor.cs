using System.Windows;
using com.ibm.team.build.client.wrappers;

namespace com.ibm.team.build.ui
{
    /// <summary>
    /// A dialog that edits one build property (see BuildPropertyEditorFactory); after it closes
    /// with OK, GetEditedProperty gives the property as edited.
    /// </summary>
    public abstract class BuildPropertyEditor : Window
    {
        public abstract BuildPropertyData GetEditedProperty();
    }
}
