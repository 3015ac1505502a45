/*
 * Holds the dilemma handler objects for a deliver operation. GetDefaultDeliverDilemmas builds a
 * preset that answers "continue" for component flow, non-default flow and history reordering, and
 * "no" for pending changes. The out-of-sync and sandbox-update instructions are taken from a new
 * OutOfSyncDilemma and a new UpdateSandboxDilemma.
 */
using com.ibm.team.filesystem.client.dilemma;
using com.ibm.team.filesystem.client.rest.parameters;

namespace com.ibm.team.scm.ui.util
{
    public class DeliverDilemmas
    {
        public ParmsDeliverDilemmaHandler deliverDilemmaHandler;
        public ParmsPendingChangesDilemmaHandler pendingChangesDilemmaHandler;
        public ParmsOutOfSyncInstructions outOfSyncInstructions;
        public ParmsSandboxUpdateDilemmaHandler sandboxUpdateDilemmaHandler;
        public ParmsDeliveryRequiresHistoryReorderingDilemmaHandler deliveryRequiresHistoryReorderingDilemmaHandler;

        /// <summary>
        /// Each call builds a new DeliverDilemmas, so a caller can change its fields without
        /// affecting other callers.
        /// </summary>
        public static DeliverDilemmas GetDefaultDeliverDilemmas()
        {
            DeliverDilemmas dilemmas = new DeliverDilemmas
            {
                deliverDilemmaHandler = new ParmsDeliverDilemmaHandler{flowComponents = "continue", flowToNonDefault = "continue"},
                pendingChangesDilemmaHandler = new ParmsPendingChangesDilemmaHandler{pendingChangesInstruction = "no"},
                outOfSyncInstructions = new OutOfSyncDilemma().Instruction,
                sandboxUpdateDilemmaHandler = new UpdateSandboxDilemma().Instruction,
                deliveryRequiresHistoryReorderingDilemmaHandler = new ParmsDeliveryRequiresHistoryReorderingDilemmaHandler{deliveryRequiresHistoryReordering = "continue"}
            };
            return dilemmas;
        }
    }
}
