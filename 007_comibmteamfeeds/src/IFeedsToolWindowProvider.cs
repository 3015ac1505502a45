/*
 * Contract for objects that supply a FeedsToolWindow when asked.
 */
namespace com.ibm.team.feeds
{
    public interface IFeedsToolWindowProvider
    {
        FeedsToolWindow CreateFeedsToolWindow();
    }
}
