/*
 * Builds client-side route links into the customer-info page for a contact's summary and
 * subscriptions views, with the contact ID as a path segment.
 */
namespace SolriVan.iService.WebApp.PageObject.CustomerInfo
{
    public class Contact
    {
        public static string MakeUrlContactSubscriptions(PageCommon Page, string contactID)
        {
            return string.Format("customer-info#/contact/{0}/subscriptions", contactID);
        }

        public static string MakeUrlContactSummary(PageCommon Page, string contactID)
        {
            return string.Format("customer-info#/contact/{0}/summary", contactID);
        }
    }
}
