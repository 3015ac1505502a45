/*
 * An immutable pair of an integer index and an attribute identifier string. Both are set once in
 * the constructor and exposed through read-only properties, and nothing here checks or interprets
 * either value.
 */
using System;
using com.ibm.team.process.common;
using com.ibm.team.workitem.client;

namespace com.ibm.team.workitem.ui.explorer.attributes
{
    public class Constraint
    {
        private readonly int index;
        private readonly string identifier;

        public Constraint (int index, string attributeIdentifier)
        {
            this.index = index;
            this.identifier = attributeIdentifier;
        }

        public int Index
        {
            get
            {
                return index;
            }
        }

        public string Identifier
        {
            get
            {
                return identifier;
            }
        }
    }
}
