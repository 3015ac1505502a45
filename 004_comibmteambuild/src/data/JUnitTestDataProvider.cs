/*
 * Builds the JUnit tests tree of a build result in four levels: component, test suite
 * contribution, test class and test case. The roots come from components already fetched. Each
 * component and contribution gets a placeholder whose provider fetches the next level from the
 * repository when it is resolved. Test cases come inside their class wrapper, so classes get no
 * placeholder. The showSuccessful flag filters every level when nodes are made, but only the roots
 * are filtered again by GetRootItems.
 */
using System.Collections.Generic;
using com.ibm.team.build.client;
using com.ibm.team.build.client.wrappers;
using com.ibm.team.build.client.wrappers.tests;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;

namespace com.ibm.team.build.data
{
    /// <summary>
    /// Builds the tests tree of a build result: its components, whose test suite contributions,
    /// test classes and test cases are fetched as the nodes are expanded. While successful tests
    /// are not to be shown, only the nodes with errors or failures are made.
    /// </summary>
    public class JUnitTestDataProvider
    {
        /// <summary>
        /// Supplies the repository URL for each fetch.
        /// </summary>
        private readonly BuildResultWrapper result;
        /// <summary>
        /// Kept unfiltered so GetRootItems can filter the roots again after SetFlags, without
        /// fetching.
        /// </summary>
        private List<JUnitTestTreeViewItem> rootItems = new List<JUnitTestTreeViewItem>();
        /// <summary>
        /// Read by the children providers handed to the placeholders as GetChildrenInBackground
        /// delegates; volatile so a change made on another thread is seen there.
        /// </summary>
        private volatile bool showSuccessful = true;

        public JUnitTestDataProvider(BuildResultWrapper result)
        {
            this.result = result;
        }

        /// <summary>
        /// After this, only GetRootItems and children fetched later follow the new flag; nodes
        /// already made stay as they are.
        /// </summary>
        public void SetFlags(bool showSuccessful)
        {
            this.showSuccessful = showSuccessful;
        }

        public List<TreeItem> CreateRootItems(List<JUnitTestComponentWrapper> components)
        {
            // Replaces any earlier roots instead of adding to them.
            rootItems = new List<JUnitTestTreeViewItem>();
            foreach (JUnitTestComponentWrapper component in components)
            {
                JUnitTestTreeViewItem item = new JUnitTestTreeViewItem(component.ComponentName, JUnitTestItemType.JUNITTEST_COMPONENT, component.ErrorCount, component.FailureCount, component);
                // The component's contributions are fetched only when this placeholder is
                // resolved.
                AddPlaceholder(item, ContributionsOf);
                rootItems.Add(item);
            }
            return GetRootItems();
        }

        /// <summary>
        /// The component nodes that the flag lets show.
        /// </summary>
        public List<TreeItem> GetRootItems()
        {
            List<TreeItem> items = new List<TreeItem>();
            foreach (JUnitTestTreeViewItem item in rootItems)
            {
                if (Shown(item))
                {
                    items.Add(item);
                }
            }
            return items;
        }

        private bool Shown(JUnitTestTreeViewItem item)
        {
            // A node is hidden only when the flag is off and it has no errors and no failures.
            return showSuccessful || item.ErrorCount > 0 || item.FailureCount > 0;
        }

        private ITeamRepository Repository
        {
            // Looked up again on every access; ClassesOf keeps it in a local for its many content
            // fetches.
            get { return TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(result.RepositoryURL); }
        }

        private static void AddPlaceholder(TreeItem item, PendingChildrenComputer.GetChildrenInBackground provider)
        {
            // The placeholder stands for the unfetched children, and its provider computes them
            // when it is resolved.
            UnresolvedChildrenPlaceholderItem placeholder = new UnresolvedChildrenPlaceholderItem(item);
            placeholder.ChildrenProviders += provider;
            item.Add(placeholder);
        }

        private List<TreeItem> ContributionsOf(TreeItem parent, IProgressMonitor monitor)
        {
            // The Handle is the wrapper given when the node was made; component nodes are made
            // only in CreateRootItems.
            JUnitTestComponentWrapper component = (JUnitTestComponentWrapper)parent.Handle;
            List<TreeItem> items = new List<TreeItem>();
            // One call fetches every contribution of the component by its item ids.
            foreach (JUnitTestContributionWrapper contribution in BuildClient.DefaultInstance.GetBuildResultJUnitTestContributions(Repository, component.ItemIds, monitor))
            {
                JUnitTestTreeViewItem item = new JUnitTestTreeViewItem(contribution.TestContributionLabel, JUnitTestItemType.JUNITTEST_CONTRIBUTION, contribution.ErrorCount, contribution.FailureCount, contribution);
                AddPlaceholder(item, ClassesOf);
                Add(items, item);
            }
            return items;
        }

        private List<TreeItem> ClassesOf(TreeItem parent, IProgressMonitor monitor)
        {
            JUnitTestContributionWrapper contribution = (JUnitTestContributionWrapper)parent.Handle;
            ITeamRepository repository = Repository;
            List<TreeItem> items = new List<TreeItem>();
            // Classes are fetched with their test cases, so their nodes are filled here and get no
            // placeholder.
            foreach (JUnitTestClassWrapper testClass in BuildClient.DefaultInstance.GetBuildResultJUnitTestClassWrappers(repository, contribution.JUnitTestClassItemIds, monitor))
            {
                JUnitTestTreeViewItem item = new JUnitTestTreeViewItem(testClass.TestClassName, JUnitTestItemType.JUNITTEST_TESTCLASS, testClass.ErrorCount, testClass.FailureCount, testClass);
                if (testClass.TestCaseWrappers != null)
                {
                    foreach (JUnitTestCaseWrapper testCase in testClass.TestCaseWrappers)
                    {
                        // Each case counts as one error or one failure, which Shown uses to keep
                        // or hide it.
                        JUnitTestTreeViewItem caseItem = new JUnitTestTreeViewItem(testCase.Name, JUnitTestItemType.JUNITTEST_TESTCASE, testCase.Error ? 1 : 0, testCase.Failure ? 1 : 0, testCase);
                        // An error wins over a failure when choosing which stored content to show.
                        string contentId = testCase.Error ? testCase.ErrorContentId : testCase.FailureContentId;
                        // The content is fetched only for cases that will be shown, which saves a
                        // repository call per hidden case.
                        if (contentId != null && Shown(caseItem))
                        {
                            caseItem.ContentString = BuildClient.DefaultInstance.GetContentString(repository, contentId);
                        }
                        // Parent is set whether or not the case is added under the class.
                        caseItem.Parent = item;
                        if (Shown(caseItem))
                        {
                            item.Add(caseItem);
                        }
                    }
                }
                // The class node is kept or dropped by its own counts, not by how many of its
                // cases are shown.
                Add(items, item);
            }
            return items;
        }

        private void Add(List<TreeItem> items, JUnitTestTreeViewItem item)
        {
            if (Shown(item))
            {
                items.Add(item);
            }
        }
    }
}
