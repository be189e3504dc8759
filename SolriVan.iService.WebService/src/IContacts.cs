/*
 * Declares two contact calls: adding a contact of a given type, and setting a contact's segment
 * membership from a list of segment IDs.
 */
#pragma warning disable 1591

namespace SolriVan.iService.WebService.Services {
    using System.Xml.Serialization;
    using System.Collections.Generic;
    
    public interface IContacts {
        
        BoolWithErrorsResult ContactsAdd(string contactTypeID);
        
        BoolWithErrorsResult ContactsMembership(string contactID, List <string> segmentIDs);
    }
}

#pragma warning restore 1591
