/*
 * Plain data holders for mass-mailing campaign results, with public fields shaped for XML
 * serialization.
 */
using System.Collections.Generic;

using System.Xml.Serialization;


namespace SolriVan.iService.WebService.Services.MassMailing
{
    public class MassMailingCampaignList
    {
        public string campaignID;
        public string name;
        public string segments;
        public bool isShownMyAccount;
    }

    public class MassMailingCampaignGetAllResult
    {
        /// <summary>
        /// XmlElement flattens the list, so each entry appears as a repeated campaign element with
        /// no wrapping element.
        /// </summary>
        [XmlElement(IsNullable = false, ElementName = "campaign")]
        public List<MassMailingCampaignList> campaigns = new List<MassMailingCampaignList>();
    }

    public class MassMailingLinkClickResult
    {
        public bool success;
        public bool addLinkParams;
        public string urlRedirect;
        /// <summary>
        /// Starts empty, so callers can add errors without a null check.
        /// </summary>
        public List<string> errors = new List<string>();
    }
}
