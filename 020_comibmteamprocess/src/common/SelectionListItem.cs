namespace com.ibm.team.process.common
{
    /// <summary>
    /// One choice of a selection list: the label shown, and the object it stands for (Handle).
    /// </summary>
    public class SelectionListItem
    {
        public SelectionListItem(string label, object handle)
        {
            Label = label;
            Handle = handle;
        }

        public string Label { get; private set; }

        public object Handle { get; private set; }

        public override string ToString()
        {
            return Label;
        }
    }
}
