using System;
using System.Collections.Generic;
using System.Windows;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.foundation.ui;

namespace com.ibm.team.filesystem.client.dilemma
{
    /// <summary>
    /// What an operation does with changes that are not checked in: by default it stops; when
    /// the user agrees, the changes are checked in first.
    /// </summary>
    public class PendingChangesDilemma
    {
        public const string CHECK_IN = "check-in";
        public const string NO = "no";
        public const string CANCEL = "cancel";

        public PendingChangesDilemma()
        {
            Instruction = new ParmsPendingChangesDilemmaHandler { pendingChangesInstruction = CANCEL };
        }

        public ParmsPendingChangesDilemmaHandler Instruction { get; private set; }

        /// <summary>
        /// Asks whether to check the changes in; true when the user cancels. On OK the next run
        /// checks them in.
        /// </summary>
        public bool Handle(DependencyObject parent, string title, string message)
        {
            if (MessageDialog.OkCancel(parent, title, message, MessageBoxResult.Cancel) != MessageBoxResult.OK)
            {
                return true;
            }
            Instruction.pendingChangesInstruction = CHECK_IN;
            return false;
        }
    }

    /// <summary>
    /// What an operation does with shares that are out of sync with their workspace: it stops,
    /// and the user is told which shares to reload.
    /// </summary>
    public class OutOfSyncDilemma
    {
        public OutOfSyncDilemma()
        {
            Instruction = new ParmsOutOfSyncInstructions { outOfSyncNoPendingChanges = "cancel", outOfSyncWithPendingChanges = "cancel" };
        }

        public ParmsOutOfSyncInstructions Instruction { get; private set; }

        public void Handle(DependencyObject parent, string title, ShareDTO[] shares)
        {
            List<string> names = new List<string>();
            foreach (ShareDTO share in shares ?? new ShareDTO[0])
            {
                string name = share.ComponentName ?? share.ComponentItemId;
                if (!names.Contains(name))
                {
                    names.Add(name);
                }
            }
            MessageDialog.Error(parent, title, FilesystemClientCommonMessages.OUT_OF_SYNC_WORKSPACE + " "
                + FilesystemClientCommonMessages.OUT_OF_SYNC_WORKSPACE_RELOAD_COMPONENT_INSTRUCTION + "\n\n" + String.Join("\n", names.ToArray()));
        }
    }

    /// <summary>
    /// How the sandbox is updated: files about to be overwritten are backed up to the shed.
    /// </summary>
    public class UpdateSandboxDilemma
    {
        public UpdateSandboxDilemma()
        {
            Instruction = new ParmsSandboxUpdateDilemmaHandler { backupDilemmaHandler = true, deletedContentDirection = "continue" };
        }

        public ParmsSandboxUpdateDilemmaHandler Instruction { get; private set; }
    }

    /// <summary>
    /// A baseline is made even of a component with no changes since its last baseline.
    /// </summary>
    public class CreateBaselineDilemma : ParmsCreateBaselineDilemmaHandler
    {
        private static readonly CreateBaselineDilemma defaultInstance = new CreateBaselineDilemma { noChangesInstruction = "continue" };

        public static CreateBaselineDilemma DefaultInstance
        {
            get { return defaultInstance; }
        }
    }
}
