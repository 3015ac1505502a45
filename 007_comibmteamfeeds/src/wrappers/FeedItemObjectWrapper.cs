/*
 * Subclass of Wrapper that adds no members of its own.
 */
using com.ibm.team.foundation.core.wrappers;

namespace com.ibm.team.feeds.wrappers
{
    class FeedItemObjectWrapper : Wrapper
    {
    }
}
