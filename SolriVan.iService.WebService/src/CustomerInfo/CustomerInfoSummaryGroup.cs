using System.Collections.Generic;
using System.Xml.Serialization;

namespace SolriVan.iService.WebService.Services.CustomerInfo
{
    /// <summary>
    /// CustomerInfoSummaryGroup class for request service
    /// </summary>
    public class CustomerInfoSummaryGroup
    {
        /// <summary>
        /// Contains the name of the summary group
        /// </summary>
        public string name;

        /// <summary>
        /// Contains a custom heading about the group
        /// </summary>
        public string heading;

        /// <summary>
        /// Contains custom html to render before the group
        /// </summary>
        public string htmlBefore;

        /// <summary>
        /// Contains custom html to render after the group
        /// </summary>
        public string htmlAfter;

        /// <summary>
        /// Contains a list of items in the group
        /// </summary>
        [XmlElement(IsNullable = false, ElementName = "item")]
        public List<CustomerInfoSummaryList> items = new List<CustomerInfoSummaryList>();
    }
}
