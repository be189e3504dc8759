/*
 * Declares read-only mailbox calls: list a segment's mailboxes or fetch one by ID.
 */
#pragma warning disable 1591

namespace SolriVan.iService.WebService.Services {
    public interface IMailboxes {
        SolriVan.Shared.iService.Objects.Mailboxes.MailboxesGetAllResult MailboxesGetAll(string segmentID);
        
        SolriVan.Shared.iService.Objects.Mailboxes.MailboxesGetByIDResult MailboxesGetByID(string mailboxID);
    }
}

#pragma warning restore 1591
