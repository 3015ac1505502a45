/*
 * Exposes localized strings from FilesystemUIResources as static read-only properties. They cover
 * work item association, removal and resolution, ignore handling, deliver, review, check-in,
 * current-work confirmations and change request menus. Each getter reads the resource property on
 * every call and caches nothing. Several properties are published under names that differ from
 * their resource keys, so finding a string by either name means checking the mapping below.
 */
using System;
using com.ibm.team.filesystem.ui.advicehandlers.cleanworkspace;
using com.ibm.team.filesystem.ui.resources;

namespace com.ibm.team.filesystem.ui.util
{
    public static class ResourceUtil
    {
        public static String AssignComment
        {
            get { return FilesystemUIResources.AssignComment; }
        }

        public static String FetchingChangeSets
        {
            get { return FilesystemUIResources.FetchingChangeSets; }
        }

        public static String AssociateWorkItems
        {
            get { return FilesystemUIResources.AssociateWorkItems; }
        }

        public static String AssociateWorkItem_Menu
        {
            get { return FilesystemUIResources.AssociateWorkItem_Menu; }
        }

        public static String FetchingRepositories
        {
            get { return FilesystemUIResources.FetchingRepositories; }
        }

        public static String RemoveWorkItems
        {
            get { return FilesystemUIResources.RemoveWorkItems; }
        }

        public static String RemoveWorkItem_Menu
        {
            get { return FilesystemUIResources.RemoveWorkItem_Menu; }
        }

        /// <summary>
        /// The property name includes Command, but the value comes from RemoveOnWorkItem_Menu.
        /// </summary>
        public static String RemoveOnWorkItemCommand_Menu
        {
            get { return FilesystemUIResources.RemoveOnWorkItem_Menu; }
        }

        public static String NoWorkItemsInChangeSets
        {
            get { return FilesystemUIResources.NoWorkItemsInChangeSets; }
        }

        public static String RemoveWorkItemsWarning
        {
            get { return FilesystemUIResources.RemoveWorkItemsWarning; }
        }

        public static String ResolveWorkItems
        {
            get { return FilesystemUIResources.ResolveWorkItems; }
        }

        /// <summary>
        /// The value comes from ResolveWorkItem_Menu, not from a key containing Command.
        /// </summary>
        public static String ResolveWorkItemCommand_Menu
        {
            get { return FilesystemUIResources.ResolveWorkItem_Menu; }
        }

        public static String ProblemResolvingWorkItems
        {
            get { return FilesystemUIResources.ProblemResolvingWorkItems; }
        }

        public static String ResolvingWorkitems
        {
            get { return FilesystemUIResources.ResolvingWorkitems; }
        }       

        /// <summary>
        /// Maps to the shared GeneralProgressMessage resource, so changing that text changes every
        /// operation that uses it.
        /// </summary>
        public static String OperationIsInProgress
        {
            get { return FilesystemUIResources.GeneralProgressMessage; }
        }        

        /// <summary>
        /// Maps to the shared GeneralFailedMessage resource, the general counterpart of the
        /// progress text above.
        /// </summary>
        public static String OperationFailedMessage
        {
            get { return FilesystemUIResources.GeneralFailedMessage; }
        }
        
        /// <summary>
        /// The ignore strings that follow map to keys without the Command or Str suffixes used
        /// here, for example AddToIgnore_Menu and IgnoreTitle.
        /// </summary>
        public static String IgnoreCommand_Menu
        {
            get { return FilesystemUIResources.Ignore_Menu; }
        }

        public static String AddToIgnoreCommandStr
        {
            get { return FilesystemUIResources.AddToIgnore_Menu; }
        }        

        public static String RemoveFromIgnoreCommandStr
        {
            get
            {
                return FilesystemUIResources.RemoveFromIgnore_Menu;
            }
        }

        public static String IgnoreTitleStr
        {
            get { return FilesystemUIResources.IgnoreTitle; }
        }

        public static String IgnoreProgressMessage
        {
            get { return FilesystemUIResources.IgnoreProgress; }
        }

        public static String IgnoreWarningTitleStr
        {
            get { return FilesystemUIResources.IgnoreWarningTitle; }
        }        

        public static String IgnoreWarningMessage
        {
            get { return FilesystemUIResources.IgnoreWarningMessage; }
        }

        /// <summary>
        /// Reads IgnoreFailed; the Message suffix exists only on this property name.
        /// </summary>
        public static String IgnoreFailedMessage
        {
            get { return FilesystemUIResources.IgnoreFailed; }
        }

        /// <summary>
        /// Reads MovedFrom_Resource, with the underscore dropped from the property name.
        /// </summary>
        public static String MovedFromResource
        {
            get { return FilesystemUIResources.MovedFrom_Resource; }
        }

        public static String DeliverAndResolveWorkItemTitleStr
        {
            get { return FilesystemUIResources.DeliverAndResolveWorkItemTitle; }
        }

        public static String DeliverAndResolveWorkItem_Menu
        {
            get
            {
                return FilesystemUIResources.DeliverAndResolveWorkItem_Menu;
            }
        }

        public static String DeliverAndResolveWorkItemFailed
        {
            get { return FilesystemUIResources.DeliverAndResolveWorkItemFailed; }
        }

        /// <summary>
        /// The review properties map to SubmitChangeSetForReview keys, so the change-set part
        /// appears only in the resource names.
        /// </summary>
        public static String SubmitForReviewTitleStr
        {
            get { return FilesystemUIResources.SubmitChangeSetForReviewTitle; }
        }

        public static String SubmitForReviewCommand_Menu
        {
            get
            {
                return FilesystemUIResources.SubmitChangeSetForReview_Menu;
            }
        }

        public static String SubmitForReviewFailed
        {
            get { return FilesystemUIResources.SubmitChangeSetForReviewFailed; }
        }

        /// <summary>
        /// Maps to the general ConfirmCheckInChanges resource rather than a review-specific key.
        /// </summary>
        public static String SubmitForReviewSuspendCheckInChanges
        {
            get { return FilesystemUIResources.ConfirmCheckInChanges; }
        }

        /// <summary>
        /// Reads SubmitChangeSetForReviewWarningCheckIn, the review-specific check-in warning.
        /// </summary>
        public static String SubmitForReviewSuspendWarningCheckIn
        {
            get { return FilesystemUIResources.SubmitChangeSetForReviewWarningCheckIn; }
        }

        public static String CheckInAndAssociateWorkItemTitleStr
        {
            get { return FilesystemUIResources.CheckInAndAssociateWorkItemTitle; }
        }

        public static String CheckInAndAssociateWorkItem_Menu
        {
            get
            {
                return FilesystemUIResources.CheckInAndAssociateWorkItem_Menu;
            }
        }

        public static String CheckInAndAssociateWorkItemFailed
        {
            get { return FilesystemUIResources.CheckInAndAssociateWorkItemFailed; }
        }

        /// <summary>
        /// The current-work confirmations come as title and message pairs for suspend, activate and
        /// deliver, each mapped to matching resource keys.
        /// </summary>
        public static String CurrentWorkSuspendConfirmTitleStr
        {
            get { return FilesystemUIResources.CurrentWorkSuspendConfirmTitle; }
        }

        public static String CurrentWorkSuspendConfirmMessage
        {
            get { return FilesystemUIResources.CurrentWorkSuspendConfirmMessage; }
        }

        public static String CurrentWorkActivateConfirmTitleStr
        {
            get { return FilesystemUIResources.CurrentWorkActivateConfirmTitle; }
        }

        public static String CurrentWorkActivateConfirmMessage
        {
            get { return FilesystemUIResources.CurrentWorkActivateConfirmMessage; }
        }

        public static String CurrentWorkDeliverConfirmTitleStr
        {
            get { return FilesystemUIResources.CurrentWorkDeliverConfirmTitle; }
        }

        public static String CurrentWorkDeliverConfirmMessage
        {
            get { return FilesystemUIResources.CurrentWorkDeliverConfirmMessage; }
        }

        /// <summary>
        /// The message used when a deliver has no work item; the review counterpart follows.
        /// </summary>
        public static String MissingWorkItemForDeliver
        {
            get
            {
                return FilesystemUIResources.MissingWorkItemForDeliver;
            }
        }

        public static String MissingWorkItemForReview
        {
            get
            {
                return FilesystemUIResources.MissingWorkItemForReview;
            }
        }
        /// <summary>
        /// Reads AssociateChangeRequest; the property name is used as it is spelled here.
        /// </summary>
        public static String AssocateChangeRequestMenu 
        {
            get
            {
                return FilesystemUIResources.AssociateChangeRequest;
            }
        }

        public static String RemoveChangeRequestsMenu
        {
            get
            {
                return FilesystemUIResources.RemoveChangeRequestsMenu;
            }
        }

        /// <summary>
        /// Reads OpenChangeRequests, without the Menu suffix of the property name.
        /// </summary>
        public static String OpenChangeRequestsMenu
        {
            get
            {
                return FilesystemUIResources.OpenChangeRequests;
            }
        }

        /// <summary>
        /// Reads SelectChangeRequestTitle, whose key matches the property name exactly.
        /// </summary>
        public static String SelectChangeRequestTitle
        {
            get
            {
                return FilesystemUIResources.SelectChangeRequestTitle;
            }
        }
    }
}
