using com.ibm.team.foundation.core.client;

namespace com.ibm.team.foundation.core.client
{
    /// <summary>
    /// Default implementation of a save strategy provider
    /// </summary>
    internal class DefaultSaveStrategyProvider : ISaveStrategyProvider
    {



        #region ISaveStrategyProvider Members
        /// <summary>
        /// Creates the save strategy.
        /// </summary>
        /// <returns>a new DefaultSaveStrategy instance</returns>
        public ISaveStrategy CreateSaveStrategy()
        {
            // A new strategy on every call; this default holds no state, so callers may also reuse
            // it.
            return new DefaultSaveStrategy();
        }
        #endregion
    }
}
