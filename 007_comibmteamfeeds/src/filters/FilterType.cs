/*
 * Enumerates three input control kinds: checkbox, radio button and text box.
 */
namespace com.ibm.team.feeds.filters
{
    public enum FilterType
    {
        Checkbox,
        RadioButton,
        TextBox
    }
}
