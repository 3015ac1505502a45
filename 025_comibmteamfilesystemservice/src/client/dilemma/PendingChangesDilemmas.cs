using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.rest.client.resource;
using com.ibm.team.foundation.ui;

namespace com.ibm.team.filesystem.client.dilemma
{
    /// <summary>
    /// What a check-in does with files whose line delimiters or encoding it cannot keep: by
    /// default it stops; when the user agrees, the next run checks them in as they are.
    /// </summary>
    public class CommitDilemma
    {
        public const string CONTINUE = "continue";

        internal const string LINE_DELIMITER_FAILURES = "The line delimiters of these files cannot be kept as the files say. Check them in as they are?";
        internal const string ENCODING_FAILURES = "These files cannot be read in the encoding they are set to. Check them in as they are?";

        public CommitDilemma()
        {
            Instruction = new ParmsCommitDilemmaHandler { lineDelimiterInstruction = PendingChangesDilemma.CANCEL, encodingInstruction = PendingChangesDilemma.CANCEL };
            LineDelimiterDilemma = new LineDelimiterDilemma(Instruction);
            EncodingDilemma = new EncodingDilemma(Instruction);
        }

        public ParmsCommitDilemmaHandler Instruction { get; private set; }

        public LineDelimiterDilemma LineDelimiterDilemma { get; private set; }

        public EncodingDilemma EncodingDilemma { get; private set; }

        internal static string Paths(ResourcePathDTO[] failures)
        {
            return String.Join("\n", (failures ?? new ResourcePathDTO[0]).Select(f => f.RelativePath == null || f.RelativePath.Segments == null
                ? f.SandboxPath : String.Join("/", f.RelativePath.Segments)).ToArray());
        }
    }

    public class LineDelimiterDilemma
    {
        private readonly ParmsCommitDilemmaHandler instruction;

        internal LineDelimiterDilemma(ParmsCommitDilemmaHandler instruction)
        {
            this.instruction = instruction;
        }

        /// <summary>
        /// Asks whether to check the files in with their line delimiters as they are; true when
        /// the user cancels.
        /// </summary>
        public bool Handle(DependencyObject parent, string title, ResourcePathDTO[] failures)
        {
            if (MessageDialog.DetailedOkCancel(parent, title, CommitDilemma.LINE_DELIMITER_FAILURES, CommitDilemma.Paths(failures), MessageBoxResult.Cancel) != MessageBoxResult.OK)
            {
                return true;
            }
            instruction.lineDelimiterInstruction = CommitDilemma.CONTINUE;
            return false;
        }
    }

    public class EncodingDilemma
    {
        private readonly ParmsCommitDilemmaHandler instruction;

        internal EncodingDilemma(ParmsCommitDilemmaHandler instruction)
        {
            this.instruction = instruction;
        }

        /// <summary>
        /// Asks whether to check the files in with their encoding as it is; true when the user
        /// agrees (the check-in goes on).
        /// </summary>
        public bool Handle(DependencyObject parent, string title, ResourcePathDTO[] failures)
        {
            if (MessageDialog.DetailedOkCancel(parent, title, CommitDilemma.ENCODING_FAILURES, CommitDilemma.Paths(failures), MessageBoxResult.Cancel) != MessageBoxResult.OK)
            {
                return false;
            }
            instruction.encodingInstruction = CommitDilemma.CONTINUE;
            return true;
        }
    }

    /// <summary>
    /// The files a deliver takes (paths below the sandbox), and which of them it adds or
    /// deletes: a deliver of only some of the changes may leave projects without files they name.
    /// </summary>
    public class PartialDeliverDilemma
    {
        public PartialDeliverDilemma()
        {
            FileList = new List<string>();
            AdditionList = new List<string>();
            DeletionList = new List<string>();
        }

        public List<string> FileList { get; private set; }

        public List<string> AdditionList { get; private set; }

        public List<string> DeletionList { get; private set; }
    }

    /// <summary>
    /// The project files an operation changes, and whether the user wants them unloaded before
    /// and reloaded after it (null: the user cancelled).
    /// </summary>
    public class ProjectsReloadDilemma
    {
        public ProjectsReloadDilemma()
        {
            ProjectFiles = new List<string>();
        }

        public IList<string> ProjectFiles { get; set; }

        public bool? UserChoice { get; set; }
    }
}
