using System;
using System.Collections.Generic;

namespace com.ibm.team.foundation.core.data
{
    /// <summary>
    /// Base class for collecting information about an operation that will be executed on the server.
    /// All subclasses will encapsulate the relevant information in meaningful classes to create a flexible and extensible model.
    /// </summary>
    public abstract class OperationData: AdviseData
    {
        /// <summary>
        /// Defines a contract to define log severity
        /// </summary>
        public abstract Severity Severity { get; }

        /// <summary>
        /// Gets the title of the operation.
        /// </summary>
        public abstract String OperationTitle { get; }

        /// <summary>
        /// Inits this instance..
        /// Will create a new list for advises.
        /// </summary>
        protected OperationData() : base()
        {
            // Created here so the list is never null; it starts with room for one entry and grows
            // as needed.
            this.advises = new List<SubOperationData>(1);
        }
        #region Advise related

        /// <summary>
        /// this list is used to register advisors for this operation
        /// </summary>
        private readonly List<SubOperationData> advises;

        /// <summary>
        /// add a new advise
        /// </summary>
        /// <param name="subOperation">the subOperation.</param>
        public void AddAdvise(SubOperationData subOperation)
        {
            // Null entries are skipped, so HasAdvises counts only real advises; the same advise
            // may be added twice.
            if (subOperation != null)
            {
                this.advises.Add(subOperation);
            }
        }

        /// <summary>
        /// clear all sub operations in operation data
        /// </summary>
        public void ClearAdvises()
        {
            this.advises.Clear();
        }

        /// <summary>
        /// returns true if operation has any advises
        /// </summary>
        public Boolean HasAdvises
        {
            get
            {
                return this.advises.Count > 0;
            }
        }

        /// <summary>
        /// returns a list of sub operations to be executed
        /// </summary>
        public SubOperationData[] SubOperations
        {
            get
            {
                // Returns a copy: changing the array leaves the list alone, and later adds do not
                // appear in it.
                return this.advises.ToArray();
            }
        }
        #endregion

    }
}
