using System;
using System.Windows;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.operations;

namespace com.ibm.team.filesystem.client.operations
{
    /// <summary>
    /// Links change sets of a repository to the change requests (OSLC resources) that the user
    /// picked: one link from each change set to each change request, each link made by the
    /// change sets' repository.
    /// </summary>
    public class AssociateChangeRequestOperation : AbstractOperation
    {
        public class Arguments
        {
            /// <summary>
            /// A picked change request: its label and link, and the repository that holds it
            /// when that is known.
            /// </summary>
            public class OslcData
            {
                public string Label;
                public string OslcLink;
                public string repoId;
                public string repoUrl;
            }

            public string SourceRepo;

            /// <summary>
            /// The change sets, with their web URIs and comments at the same index.
            /// </summary>
            public string[] ChangesetIDs;
            public string[] changesetUri;
            public string[] changesetComment;

            public DependencyObject parent;

            public OslcData[] OslcLinks;
        }

        private readonly Arguments arguments;

        public AssociateChangeRequestOperation(Arguments arguments)
        {
            this.arguments = arguments;
        }

        public override bool Run(IProgressMonitor monitor)
        {
            string[] changeSets = arguments.ChangesetIDs ?? new string[0];
            Arguments.OslcData[] links = arguments.OslcLinks ?? new Arguments.OslcData[0];
            monitor = ProgressMonitorUtil.BeginWork(monitor, null, Math.Max(changeSets.Length * links.Length, 1));
            try
            {
                for (int i = 0; i < changeSets.Length; i++)
                {
                    foreach (Arguments.OslcData link in links)
                    {
                        ProgressMonitorUtil.CheckCancel(monitor);
                        FilesystemClient.DefaultInstance.AddChangeRequest(arguments.SourceRepo, new ParmsAddChangeRequest
                        {
                            changeSetItemId = changeSets[i],
                            changeSetUri = At(arguments.changesetUri, i),
                            changeSetComment = At(arguments.changesetComment, i),
                            targetUri = link.OslcLink,
                            label = link.Label,
                            targetRepositoryId = link.repoId,
                            targetRepositoryUrl = link.repoUrl
                        }, new SubProgressMonitor(monitor, 1));
                    }
                }
                return true;
            }
            finally
            {
                monitor.Done();
            }
        }

        private static string At(string[] values, int index)
        {
            return values != null && index < values.Length ? values[index] : null;
        }
    }
}
