/*
 * Describes one baseline of a component with readonly fields. The repository, workspace and
 * component identity are copied from a ComponentWrapper at construction, next to the baseline's
 * own ids, name and optional backing objects. The only derived value is CompositeName, which
 * prefixes the name with a baseline number that GetBaselineNumber finds across up to four sources.
 */
using System;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.scm.common;
using com.ibm.team.repository.dtos;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.filesystem.rest.client.sync;

namespace com.ibm.team.scm.common.wrappers
{
    /// <summary>
    /// The BaselineWrapper determines the state of an individual
    /// baseline for use with the IBaselineSetService.
    /// </summary>
    public class BaselineWrapper : Wrapper
    {

        private readonly String baselineItemId;
        private readonly Nullable<Int32> baselineId;
        private readonly String name;
        private readonly Baseline baselineItem;
        private readonly Value describingDTO;
        private readonly String componentId;
        private readonly String componentName;
        private readonly String workspaceId;
        private readonly String repositoryURL;


        /// <summary>
        /// Only componentWrapper, baselineItemId and name are asserted. baselineId, baselineItem
        /// and describingDTO may be null, which GetBaselineNumber allows for.
        /// </summary>
        public BaselineWrapper(ComponentWrapper componentWrapper, Nullable<Int32> baselineId, String baselineItemId, String name, Baseline baselineItem, Value describingDTO)
        {
            AssertNotNull("componentWrapper", componentWrapper);
            AssertNotNullOrEmpty("baselineItemId", baselineItemId);
            AssertNotNull("name", name);

            // The component's values are copied into fields and the component wrapper itself is
            // not kept, so this wrapper holds no reference to it.
            this.componentId = componentWrapper.ComponentId;
            this.componentName = componentWrapper.ComponentName;
            this.workspaceId = componentWrapper.WorkspaceId;
            this.repositoryURL = componentWrapper.RepositoryURL;

            this.baselineItemId = baselineItemId;
            this.baselineId = baselineId;
            this.name = name;
            this.baselineItem = baselineItem;
            this.describingDTO = describingDTO;
        }

        public override String RepositoryURL
        {
            get
            {
                return repositoryURL;
            }
        }

        public String WorkspaceId
        {
            get
            {
                return workspaceId;
            }
        }

        public String ComponentId
        {
            get
            {
                return componentId;
            }
        }

        public String BaselineItemId
        {
            get
            {
                return baselineItemId;
            }
        }

        public Nullable<Int32> BaselineId
        {
            get
            {
                return baselineId;
            }
        }

        public String Name
        {
            get
            {
                return name;
            }
        }

        public String ComponentName
        {
            get
            {
                return componentName;
            }
        }

        public Baseline BaselineItem
        {
            get
            {
                return baselineItem;
            }
        }

        public Value DescribingDTO
        {
            get
            {
                return describingDTO;
            }
        }

        /// <summary>
        /// For example, baseline number 7 and name "Release" give "7:Release". When no number can
        /// be found, the bare name is returned.
        /// </summary>
        public string CompositeName
        {
            get
            {
                Nullable<int> baselineNo = GetBaselineNumber();
                if (!baselineNo.HasValue)
                {
                    return name;
                }
                return String.Format("{0}:{1}", baselineNo, name);
            }
        }

        /// <summary>
        /// Tries the sources in priority order: the explicit baselineId, then baselineItem.Id, then
        /// the Id of a BaselineDTO or the BaselineId of a BaselineSyncDTO held in describingDTO.
        /// The first one available wins, and null means none was present. An explicit baselineId
        /// therefore overrides a different id on the backing objects.
        /// </summary>
        private Nullable<int> GetBaselineNumber()
        {
            if (baselineId != null)
            {
                return baselineId.GetValueOrDefault();
            }

            if (baselineItem != null)
            {
                return baselineItem.Id;
            }

            // The is test is false for null, so a missing describingDTO simply falls through to
            // the next check.
            if (describingDTO is BaselineDTO)
            {
                return ((BaselineDTO)describingDTO).Id;
            }

            if (describingDTO is BaselineSyncDTO)
            {
                return ((BaselineSyncDTO)describingDTO).BaselineId;
            }

            return null;

        }

    }
}
