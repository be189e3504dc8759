/*
 * Declares calls that work on a message given by a GUID: reading its details, fetching an
 * attachment by file ID, and answering it with agent information attached.
 */
#pragma warning disable 1591

namespace SolriVan.iService.WebService.Services {
    public interface IForwardExternal {
        SolriVan.Shared.iService.Objects.MyQueue.MessageQueueGetDetailsResult ForwardExternalGetDetails(string messageGuid);

        SolriVan.iService.WebService.Services.InteractionHistory.InteractionGetAttachmentResult ForwardExternalGetAttachment(string guid, string fileID);

        BoolWithErrorsResult ForwardExternalAnswer(string messageGuid, SolriVan.iService.WebService.Services.ForwardExternal.ForwardExternalAgentInfo agent, SolriVan.Shared.iService.Objects.ActionSteps.MessageQueue.MessageQueueAnswer answer);
    }
}

#pragma warning restore 1591
