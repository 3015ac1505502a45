using System.Collections;
using System.Collections.Generic;

namespace com.ibm.team.filesystem.ui.core
{
    /// <summary>
    /// Hashtable subclass that assumes all values are Lists and 
    /// merges Lists contained by multiple, added keys
    /// </summary>
    /// <typeparam name="T">the value type used by all lists</typeparam>
    public class MergableHashTableForList<T> : Hashtable where T : class
    {
        /// <summary>
        /// A key that is already present has the new items appended to its existing list in place.
        /// Both values must be List&lt;T&gt;. Only Add merges; the indexer setter replaces the
        /// value.
        /// </summary>
        public override void Add(object key, object value)
        {
            List<T> valueList = value as List<T>;
            if (ContainsKey(key))
            {
                List<T> existingList =  this[key] as List<T>;
                foreach (T item in valueList)
                {
                    existingList.Add(item);
                }
            }
            else
            {
                base.Add(key, value);
            }
        }
    }
}
