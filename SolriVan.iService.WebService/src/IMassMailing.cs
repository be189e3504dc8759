/*
 * Declares read calls for mass mailing lists, messages and campaigns, each with a list-all and a
 * by-ID form, plus a link-click call.
 */
#pragma warning disable 1591

namespace SolriVan.iService.WebService.Services {
    public interface IMassMailing {
        SolriVan.iService.WebService.Services.MassMailing.MassMailingListGetAllResult MassMailingListGetAll();
        
        SolriVan.Shared.iService.Objects.MassMailingList.MassMailingListGetByIDResult MassMailingListGetByID(string listID);

        SolriVan.iService.WebService.Services.MassMailing.MassMailingMessageGetAllResult MassMailingMessageGetAll();

        SolriVan.Shared.iService.Objects.MassMailingMailing.MassMailingMailingGetByIDResult MassMailingMailingGetByID(string mailingID);
        
        SolriVan.iService.WebService.Services.MassMailing.MassMailingCampaignGetAllResult MassMailingCampaignGetAll();

        SolriVan.Shared.iService.Objects.MassMailingCampaign.MassMailingCampaignGetByIDResult MassMailingCampaignGetByID(string campaignID);

        /// <summary>
        /// Takes four strings, a link ID, a contact ID, a value and a hash, and returns its own
        /// result type.
        /// </summary>
        SolriVan.iService.WebService.Services.MassMailing.MassMailingLinkClickResult MassMailingLinkClick(string linkID, string contactID, string value, string hash);
    }
}

#pragma warning restore 1591
