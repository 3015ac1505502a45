namespace com.ibm.team.foundation.ui
{
    /// <summary>
    /// A tree view of CheckboxTreeItems: each shows a three-state check box before its icon and
    /// name.
    /// </summary>
    public class CheckboxTreeView : CustomTreeView
    {
        public CheckboxTreeView()
        {
            ItemTemplate = CreateItemTemplate(true);
        }
    }
}
