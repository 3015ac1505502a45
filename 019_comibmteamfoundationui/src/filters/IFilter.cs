namespace com.ibm.team.foundation.ui.filters
{
    /// <summary>
    /// Decides which items a view shows.
    /// </summary>
    public interface IFilter
    {
        bool Include(object item);

        bool Exclude(object item);
    }
}
