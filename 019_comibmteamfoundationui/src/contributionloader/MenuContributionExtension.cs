using System;
using com.ibm.team.foundation.ui.registry;

namespace com.ibm.team.foundation.ui.contributionloader
{
    /// <summary>
    /// A menu contribution that a part adds without being referenced by the part that shows the
    /// menu: MenuContributionRegistry finds the non-abstract subclasses that have a parameterless
    /// constructor in the loaded assemblies, makes one of each and registers it for
    /// ContributedType. A subclass may only act in its constructor (subscribe to events) and add
    /// no items.
    /// </summary>
    public abstract class MenuContributionExtension : MenuContribution
    {
        protected MenuContributionExtension(Type contributedType)
        {
            ContributedType = contributedType;
        }

        /// <summary>
        /// The type of the selected elements that this contribution applies to.
        /// </summary>
        public Type ContributedType { get; private set; }
    }
}
