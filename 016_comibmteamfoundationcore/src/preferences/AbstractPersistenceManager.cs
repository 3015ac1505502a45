using System;
using System.Collections.Generic;

namespace com.ibm.team.foundation.core.preferences
{
    /// <summary>
    /// A part's store of user settings (history, current work, editor settings), written when
    /// Save is called. Every manager made is remembered, so that SaveAll can write them all (for
    /// example when the IDE closes).
    /// </summary>
    public abstract class AbstractPersistenceManager
    {
        private static readonly List<WeakReference> managers = new List<WeakReference>();

        protected AbstractPersistenceManager()
        {
            lock (managers)
            {
                managers.Add(new WeakReference(this));
            }
        }

        /// <summary>Writes the settings to their file.</summary>
        public abstract void Save();

        /// <summary>Saves every manager that is still in use.</summary>
        public static void SaveAll()
        {
            List<AbstractPersistenceManager> alive = new List<AbstractPersistenceManager>();
            lock (managers)
            {
                managers.RemoveAll(reference => !reference.IsAlive);
                foreach (WeakReference reference in managers)
                {
                    AbstractPersistenceManager manager = reference.Target as AbstractPersistenceManager;
                    if (manager != null)
                    {
                        alive.Add(manager);
                    }
                }
            }
            foreach (AbstractPersistenceManager manager in alive)
            {
                manager.Save();
            }
        }
    }
}
