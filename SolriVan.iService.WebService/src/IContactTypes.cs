/*
 * Declares the contact type contract: list all, fetch one, add by name, and modify with the type
 * the fetch returns; it has no removal call.
 */
#pragma warning disable 1591

namespace SolriVan.iService.WebService.Services {
    public interface IContactTypes{
        SolriVan.iService.WebService.Services.ContactTypes.ContactTypesGetAllResult ContactTypesGetAll();
        
        SolriVan.Shared.iService.Objects.ContactTypes.ContactTypesGetByIDResult ContactTypesGetByID(string contactTypeID);
        
        BoolWithErrorsResult ContactTypesAdd(string typeName);
        
        BoolWithErrorsResult ContactTypesModify(string contactTypeID, SolriVan.Shared.iService.Objects.ContactTypes.ContactTypesGetByIDResult details);
    }
}

#pragma warning restore 1591
