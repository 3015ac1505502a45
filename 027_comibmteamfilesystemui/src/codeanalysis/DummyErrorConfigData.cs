/*
 * Describes a code analysis tool with a fixed tool ID, no home, command, name or arguments, and an
 * empty excluded-project list, while collecting sub-operation results in a list. The overridable
 * flag passes straight to the base class, and AddAddvise appends to the same list the Advises
 * property exposes.
 */
using System;
using System.Collections.Generic;
using com.ibm.team.foundation.core.codeanalysis;
using com.ibm.team.foundation.core.data;

namespace com.ibm.team.filesystem.ui.codeanalysis
{
    internal class DummyErrorConfigData : CodeAnalysisToolConfigData
    {

        public List<SubOperationData> Advises { get; private set; }

        public DummyErrorConfigData(bool overrulable)
            : base(overrulable)
        {
            // The capacity of 1 is only a starting size, and the list grows as AddAddvise appends.
            Advises = new List<SubOperationData>(1);
        }

        public override string ToolID
        {
            get { return "com.ibm.team.com.vs.tool.AlwaysError"; }
        }

        public override string ToolHome
        {
            get
            {
                return null;
            }
        }

        public override string Command
        {
            get
            {
                return null;
            }
        }

        public override string ToolName
        {
            get
            {
                return null;
            }
        }

        public override string Arguments
        {
            get
            {
                return null;
            }
        }

        public override string[] ExcludedProjects
        {
            get
            {
                return new String[0];
            }
        }

        public void AddAddvise(SubOperationData advise)
        {
            // Locks on the list instance itself, so any reader of Advises must take the same lock
            // to stay in step with writers.
            lock (Advises)
            {
                Advises.Add(advise);
            }
        }
    }
}
