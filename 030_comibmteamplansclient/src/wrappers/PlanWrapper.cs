/*
 * Represents one node of the planning tree: a development line, an iteration or a plan, told apart
 * by its PlanType. PlansClient builds these nodes and links them with AddChild into a parent-child
 * tree. Plan nodes also carry a relative web path that WebURI joins to the repository URL, and
 * GetPlanType maps server plan-type ids to PlanType values.
 */
using System;
using System.Collections.Generic;
using com.ibm.team.foundation.core.wrappers;

namespace com.ibm.team.plans.client.wrappers
{
    public class PlanWrapper : Wrapper
    {
        /**
         * Plan types
         */
        private const String PRODUCT_BACKLOG = "com.ibm.team.apt.plantype.product.backlog";
        private const String DEFAULT_PLAN = "com.ibm.team.apt.plantype.default";
        private const String PRJ_RELEASE_PLAN = "com.ibm.team.apt.plantype.release.project";
        private const String RELEASE_PLAN = "com.ibm.team.apt.plantype.release";

        public String Label { get; private set; }
        public String ItemID { get; private set; }
        public PlanType Type { get; private set; }
        public String ProjectAreaID { get; private set; }
        public string OwnerIterationID { get; private set; }

        /// <summary>
        /// The list is created on the first AddChild, so GetChildren returns null for a node that
        /// never got a child; check HasChildren first.
        /// </summary>
        private List<PlanWrapper> children = null;
        private readonly String repositoryURL;
        private string webURI;

        /// <summary>
        /// Only the repository URL and item id go through AssertNotNullOrEmpty; label and project
        /// area may be null.
        /// </summary>
        public PlanWrapper(String repositoryURL, String label, String itemID, PlanType type, String owningPaId)
        {
            AssertNotNullOrEmpty(repositoryURL, "Repository should not be null");
            AssertNotNullOrEmpty(itemID, "ItemID should not be null");
			
			this.repositoryURL = repositoryURL;
            Label = label;
            ItemID = itemID;
            Type = type;
            ProjectAreaID = owningPaId;
        }


        /// <summary>
        /// Used for plan nodes, which also carry their iteration id and relative web path.
        /// </summary>
        public PlanWrapper(String repositoryURL, String label, String itemID, PlanType type, String owningPaId, String ownerIterId, String webURI)
            : this(repositoryURL, label, itemID, type, owningPaId)
        {
            OwnerIterationID = ownerIterId;
            this.webURI = webURI;
        }

        public void AddChild(PlanWrapper child)
        {
            if(children == null)
            {
                children = new List<PlanWrapper>(1);
            }
            children.Add(child);
        }

        public List<PlanWrapper> GetChildren()
        {
            return children;
        }

        public bool HasChildren
        {
            get { return children != null && (children.Count > 0); }
        }

        public Boolean IsPlan
        {
            // CURR_PLAN counts as a plan here, although GetPlanType never returns it.
            get { return (Type == PlanType.PLAN) || (Type == PlanType.CURR_PLAN) || (Type == PlanType.RELEASE_PLAN) || (Type == PlanType.PRODUCT_BACKLOG); }
        }

        public Boolean IsDevLine
        {
            get { return Type == PlanType.DEVELOPMENT_LINE; }
        }

        public Boolean IsIteration
        {
            get { return Type == PlanType.ITERATION; }
        }

        public string WebURI
        {
            // Joins the repository URL and the relative path with exactly one slash, adding one
            // only when the URL lacks a trailing slash; a null path formats as empty and leaves
            // just the URL and separator.
            get { return repositoryURL.EndsWith("/") ? String.Format("{0}{1}", repositoryURL, webURI) : String.Format("{0}/{1}", repositoryURL, webURI); }
        }

        public override string RepositoryURL
        {
            get { return repositoryURL; }
        }


        /// <summary>
        /// Both the project and the plain release ids map to RELEASE_PLAN; any other id, null
        /// included, falls back to PLAN.
        /// </summary>
        public static PlanType GetPlanType(String planTypeId)
        {
            if (PRODUCT_BACKLOG.Equals(planTypeId))
            {
                return PlanType.PRODUCT_BACKLOG;
            }
            else if (PRJ_RELEASE_PLAN.Equals(planTypeId) || RELEASE_PLAN.Equals(planTypeId))
            {
                return PlanType.RELEASE_PLAN;
            }
            else
            {
                return PlanType.PLAN;
            }

        }
    }
}
