/*
 * Declares calls for pending outgoing SMTP messages: a paged list, delaying one by a number of
 * minutes, and removing one.
 */
#pragma warning disable 1591

namespace SolriVan.iService.WebService.Services {
    public interface ISmtpOut{
        SolriVan.Shared.iService.Objects.FormMaker.AdminSmtpOut.SmtpOutPendingResult SmtpOutPending(int numResultsPerPage, int pageNumber);
        
        SolriVan.iService.WebService.Services.SmtpOut.SmtpOutDelayResult SmtpOutDelay(string messageID, int numMinutes);
        
        BoolWithErrorsResult SmtpOutRemove(string messageID);
    }
}

#pragma warning restore 1591
