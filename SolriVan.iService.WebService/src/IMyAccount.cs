/*
 * Declares account calls with no contact ID argument. They mirror the CustomerInfo,
 * InteractionHistory and subscription calls and reuse their details, history result and parameter
 * types.
 */
#pragma warning disable 1591

namespace SolriVan.iService.WebService.Services {
    public interface IMyAccount {
        
        SolriVan.iService.WebService.Services.CustomerInfo.CustomerInfoGetDetailsResult MyAccountGetDetails();
        
        SolriVan.iService.WebService.Services.CustomerInfo.CustomerInfoSetDetailsResult MyAccountSetDetails(SolriVan.iService.WebService.Services.CustomerInfo.CustomerInfoSetDetailsParameter details);

        SolriVan.iService.WebService.Services.CustomerInfo.CustomerInfoSetDetailsResult MyAccountSetDetailsAdvanced(SolriVan.Shared.iService.Objects.Properties.CustomerInfoSetDetailsAdvancedParameter details);

        /// <summary>
        /// Takes the same paging, sort and cache arguments as InteractionHistoryGetThreads, without
        /// the contactID.
        /// </summary>
        SolriVan.iService.WebService.Services.InteractionHistory.InteractionHistoryGetThreadsResult MyAccountHistoryGetThreads(int numResultsPerPage, int pageNumber, SolriVan.Shared.iService.Objects.MessageSearch.ThreadSortColumn[] sort, bool useCached);
        
        SolriVan.iService.WebService.Services.InteractionHistory.InteractionHistoryGetThreadsResult MyAccountHistoryGetThreadAll(string interactionID);
        
        SolriVan.iService.WebService.Services.InteractionHistory.InteractionHistoryGetDetailsResult MyAccountHistoryGetDetails(string interactionID);
        
        /// <summary>
        /// Subscriptions here use MyAccount types, while the CustomerInfo versions use Contact
        /// types.
        /// </summary>
        SolriVan.Shared.iService.Objects.MyAccount.MyAccountGetSubscriptionsResult MyAccountGetSubscriptions();
        
        BoolWithErrorsResult MyAccountSetSubscriptions(SolriVan.Shared.iService.Objects.MyAccount.MyAccountSetSubscriptionsParameter details);
    }
}

#pragma warning restore 1591
