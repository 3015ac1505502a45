using System;
using com.ibm.team.foundation.core.client;

namespace com.ibm.team.foundation.core.client {
    /// <summary>
    /// Default implementation of a save strategy
    /// Just invokes the passed delegate method for saving.
    /// </summary>
    internal class DefaultSaveStrategy : ISaveStrategy {
        /// <summary>
        /// Implementation that just calls the delegate..
        /// </summary>
        /// <param name="methodToRun">The method to run for saving.</param>
        /// <param name="Params">the params to pass to this method call.</param>
        public void Save(Delegate methodToRun, Object[] Params) {
            // Params must match the delegate's parameters in count and type; an exception thrown
            // by the method arrives wrapped in a TargetInvocationException.
            methodToRun.DynamicInvoke(Params);
        }

        /// <summary>
        /// Applies this instance.
        /// </summary>
        public void Apply() { }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public void Clear() { }
    }
}
