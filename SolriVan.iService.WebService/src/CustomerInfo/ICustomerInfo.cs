/*
 * Declares the contact sort-order enum and the customer information contract. The contract covers
 * the search fields, paged contact search, a login check, reading and writing one contact's
 * details, and reading and writing its subscriptions. Warning 1591, raised for public members
 * without XML documentation, is off for these declarations and restored at the end.
 */
#pragma warning disable 1591

namespace SolriVan.iService.WebService.Services.CustomerInfo {
    /// <summary>
    /// Columns come in pairs, each plain value followed by its _REVERSE partner; with no explicit
    /// values NAME is 0, NAME_REVERSE is 1 and EMAIL_REVERSE is 9, so inserting or reordering
    /// members shifts every later numeric value.
    /// </summary>
    public enum ContactSortColumn {
        
        NAME,
        
        NAME_REVERSE,
        
        COMPANY,
        
        COMPANY_REVERSE,
        
        ADDRESS,
        
        ADDRESS_REVERSE,
        
        PHONE,
        
        PHONE_REVERSE,
        
        EMAIL,
        
        EMAIL_REVERSE,
    }
}
namespace SolriVan.iService.WebService.Services {
    public interface ICustomerInfo {
        SolriVan.Shared.iService.Objects.FormMaker.MessageQueueSearch.SearchGetFieldsResult CustomerInfoGetSearchFields();
        
        SolriVan.iService.WebService.Services.CustomerInfo.CustomerInfoSearchResult CustomerInfoSearch(SolriVan.iService.WebService.Services.Search.SearchParameter parameter, int numResultsPerPage, int pageNumber);
        
        /// <summary>
        /// Unlike the simpler overload, this one takes an array of sort columns and a useCached
        /// flag, so one call can order by several columns.
        /// </summary>
        SolriVan.iService.WebService.Services.CustomerInfo.CustomerInfoSearchResult CustomerInfoSearch(SolriVan.Shared.iService.Objects.Search.SearchAdvancedParameter parameter, int numResultsPerPage, int pageNumber, SolriVan.iService.WebService.Services.CustomerInfo.ContactSortColumn[] sort, bool useCached);
        
        BoolWithErrorsResult CustomerInfoSearchLogin(string login);
        
        SolriVan.iService.WebService.Services.CustomerInfo.CustomerInfoGetDetailsResult CustomerInfoGetDetails(string contactID);
        
        SolriVan.iService.WebService.Services.CustomerInfo.CustomerInfoSetDetailsResult CustomerInfoSetDetails(string contactID, SolriVan.iService.WebService.Services.CustomerInfo.CustomerInfoSetDetailsParameter details);

        /// <summary>
        /// Returns the same result type as CustomerInfoSetDetails; only the details parameter type
        /// differs.
        /// </summary>
        SolriVan.iService.WebService.Services.CustomerInfo.CustomerInfoSetDetailsResult CustomerInfoSetDetailsAdvanced(string contactID, SolriVan.Shared.iService.Objects.Properties.CustomerInfoSetDetailsAdvancedParameter details);
        
        SolriVan.Shared.iService.Objects.Contact.CustomerInfoGetSubscriptionsResult CustomerInfoGetSubscriptions(string contactID);
        
        BoolWithErrorsResult CustomerInfoSetSubscriptions(string contactID, SolriVan.Shared.iService.Objects.Contact.CustomerInfoSetSubscriptionsParameter details);
    }
}

#pragma warning restore 1591
