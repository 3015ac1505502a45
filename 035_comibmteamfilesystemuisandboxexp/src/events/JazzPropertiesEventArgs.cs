/*
 * Event data that carries a list of paths, copied from the list given to the constructor.
 */
using System;
using com.ibm.team.foundation.ui;
using com.ibm.team.repository.common;
using System.Collections.Generic;

namespace com.ibm.team.filesystem.ui.sandboxexplorer.events
{
    public class JazzPropertiesEventArgs : EventArgs
    {
        public List<string> pathList = new List<string>();

        public JazzPropertiesEventArgs(IList<string> pathList)
        {
            // A null list makes AddRange throw ArgumentNullException.
            this.pathList.AddRange(pathList);
        }

        
    }
}
