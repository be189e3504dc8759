/*
 * Declares the mail processing contract. Each call takes a tenant ID, a GUID and a time limit, and
 * covers one job: SMTP sending, mass mailing, campaigns, alerts, reading all mailboxes, or
 * processing raw mail.
 */
#pragma warning disable 1591

namespace SolriVan.iService.WebService.Services {
    public interface IMailProcessor {
        /// <summary>
        /// This is the only call with its limit in seconds and the only one with a debug flag; the
        /// others take milliseconds, so 30 here matches 30000 there.
        /// </summary>
        SolriVan.iService.WebService.Services.MailProcessor.MailProcessorSmtpSendResult MailProcessorSmtpSend(string tenantID, string guid, int maxTimeSeconds, bool isDebugNoSend);
        
        SolriVan.iService.WebService.Services.MailProcessor.MailProcessorMassMailingResult MailProcessorMassMailing(string tenantID, string guid, int maxTimeMilliseconds);
        
        SolriVan.iService.WebService.Services.MailProcessor.MailProcessorCampaignsResult MailProcessorCampaigns(string tenantID, string guid, int maxTimeMilliseconds);
        
        SolriVan.iService.WebService.Services.MailProcessor.MailProcessorAlertsResult MailProcessorAlerts(string tenantID, string guid, int maxTimeMilliseconds);
        
        SolriVan.iService.WebService.Services.MailProcessor.MailProcessorGetMailboxResult MailProcessorGetMailboxAll(string tenantID, string guid, int maxTimeMilliseconds);
        
        SolriVan.iService.WebService.Services.MailProcessor.MailProcessorProcessRawMailResult MailProcessorProcessRawMail(string tenantID, string guid, int maxTimeMilliseconds);
    }
}

#pragma warning restore 1591
