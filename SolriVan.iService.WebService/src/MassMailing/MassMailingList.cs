/*
 * Holds mailing-list records and the result that wraps them for XML serialization.
 */
using System.Collections.Generic;

using System.Xml.Serialization;


namespace SolriVan.iService.WebService.Services.MassMailing
{
    public class MassMailingListList
    {
        public string listID;
        public string name;
        public string segments;
        public bool isShownMyAccount;
    }

    public class MassMailingListGetAllResult
    {
        /// <summary>
        /// Entries serialize as repeated list elements, with no enclosing collection element.
        /// </summary>
        [XmlElement(IsNullable = false, ElementName = "list")]
        public List<MassMailingListList> lists = new List<MassMailingListList>();
    }
}
