/*
 * Finds or creates a contact record in the remote service for data supplied by a Contact.Source.
 * The source supplies the search field, the search value and the property values, and it also
 * holds the ContactID that the methods read and write. FindContact writes any ID it finds back to
 * the source. UpdateContact then creates a customer contact if the ID is still null, and sends the
 * source's properties to it. Failures return false and put a message, prefixed with the source's
 * Label, into the ref error string.
 */
using System;
using Sample;
using SampleProxy.iService;

namespace Sample {
    public class Contact {
        public Contact(Source source) {
            this.source = source;
        }

        /// <summary>
        /// ContactID is settable because FindContact and UpdateContact store the found or newly
        /// created ID back into the source.
        /// </summary>
        public interface Source {
            string ContactID { get; set; }

            string Label { get; }

            string ContactSearchFieldID { get; }
            string ContactSearchValue { get; }

            SetProperty[] GetContactProperties();
        }

        Source source;

        public bool FindContact(SampleProxy.iService.iService proxy, ref string error) {
            var fieldID = source.ContactSearchFieldID;
            string[] errors = null;
            string contactID = null;

            // A non-empty ID that is already set short-circuits the search, with no service call.
            if (source.ContactID != null && source.ContactID.Length > 0) {
                return true;
            } else if(string.Compare(fieldID, "login", true) == 0) {
                var result = proxy.CustomerInfoSearchLogin(source.ContactSearchValue);
                errors = result.errors;
                contactID = result.result;
            } else {
                var param = new SearchAdvancedParameter();
                param.group = new SearchGroup[] { new SearchGroup() };
                param.group[0].field = new SearchParameterField[] { new SearchParameterField() };
                param.group[0].field[0].fieldID = source.ContactSearchFieldID;
                param.group[0].field[0].searchString = source.ContactSearchValue;
                param.group[0].field[0].where = "entire";
                var result = proxy.CustomerInfoSearchAdvanced(param, 1, 0, new ContactSortColumn[] {
                    ContactSortColumn.COMPANY
                }, true);
                errors = result.errors;
                // Only the first returned row is used. With no rows, contactID stays null, so the
                // method still succeeds and leaves ContactID null, which makes UpdateContact
                // create a new contact.
                if(result.result != null && result.result.Length != 0) {
                    contactID = result.result[0].contactID;
                }
            }


            if(errors != null && errors.Length != 0) {
                error = String.Format("{0}Error while searching for contact with property '{1}' with value '{2}': {3}", source.Label, source.ContactSearchFieldID, source.ContactSearchValue, Program.Errors(errors));
                return false;
            } else {
                source.ContactID = contactID;
                return true;
            }
        }

        public bool UpdateContact(SampleProxy.iService.iService proxy, ref string error) {
            // Only null triggers creation. An empty ContactID goes straight to the property
            // update.
            if(source.ContactID == null) {
                BoolWithErrorsResult contactAdd = proxy.ContactsAdd(ContactTypeIDCustomer(proxy));
                if(!contactAdd.success) {
                    error = String.Format("{0}Error creating new contact: {1}", source.Label, Program.Errors(contactAdd.errors));
                    return false;
                } else {
                    source.ContactID = contactAdd.result;
                }
            }
            CustomerInfoSetDetailsResult updateResult = proxy.CustomerInfoSetDetails(source.ContactID, source.GetContactProperties());
            if(updateResult.errors != null && updateResult.errors.Length != 0) {
                error = String.Format("{0}Error updating properties for contact ID {1}: {2}", source.Label, source.ContactID, Program.Errors(updateResult.errors));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Caches the customer type ID per Contact instance. "" is cached when no type is named
        /// "Customer", so the type list is fetched at most once.
        /// </summary>
        string contactTypeIDCustomer = null;

        string ContactTypeIDCustomer(SampleProxy.iService.iService proxy) {
            if(contactTypeIDCustomer != null) {
                return contactTypeIDCustomer;
            }
            foreach(ContactTypesList c in proxy.ContactTypesGetAll()) {
                if(String.Compare(c.name, "Customer", true) == 0) {
                    return contactTypeIDCustomer = c.typeID;
                }
            }
            return contactTypeIDCustomer = "";
        }
    }
}
