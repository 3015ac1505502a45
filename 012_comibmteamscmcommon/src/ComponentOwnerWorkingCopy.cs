/*
 * Describes who owns a component, either a contributor or a process area, for display and
 * visibility lookups. Which constructor is called sets ContributorOwned; only the process-area
 * constructor sets OwnerType.
 */
using System;

namespace com.ibm.team.scm.common
{
    public class ComponentOwnerWorkingCopy
    {
        public ComponentOwnerWorkingCopy(String id, String name)
        {
            OwnerId = id;
            OwnerName = name;
            ContributorOwned = true;
        }


        /// <summary>
        /// Process-area owner; processAreaType is stored as OwnerType and ContributorOwned is
        /// false.
        /// </summary>
        public ComponentOwnerWorkingCopy(String id, String name, String processAreaType)
        {
            OwnerId = id;
            OwnerName = name;
            ContributorOwned = false;
            OwnerType = processAreaType;
        }

        public String OwnerId { get; private set; }
        public String OwnerType { get; private set; }
        public bool ContributorOwned { get; private set; }
        public string OwnerName { get; private set; }
        /// <summary>
        /// The only settable member; ComponentWorkingCopy reads it for project-scoped visibility.
        /// </summary>
        public String OptionalProjectAreaName { get; set; }

    }
}
