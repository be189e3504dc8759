/*
 * Holds one list of PropertyGroup entries for XML serialization; XmlSerializer writes each entry
 * as a separate answerProperty element with no wrapping element around them.
 */
using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Objects;
using SolriVan.Shared.iService.Objects.AgentEmail;
using static SolriVan.Shared.iService.Objects.Properties;
using static SolriVan.Shared.iService.Objects.Tenant;
using SolriVan.iService.WebService;

using System.Collections.Generic;
using System.Web.Services;
using System.Xml.Serialization;
using Sample;


namespace SolriVan.iService.WebService.Services.AgentEmail
{
    public class AgentEmailTopicProperties
    {
        #region public List<PropertyGroup> answerProperties = new List<PropertyGroup>();
        /// <summary>
        /// The list starts empty rather than null, so callers can add to it at once. The public
        /// parameterless constructor below lets XmlSerializer create the object.
        /// </summary>
        [XmlElement(IsNullable=false, ElementName="answerProperty")]
        public List<SolriVan.Shared.iService.Objects.Properties.PropertyGroup> answerProperties = [];
        #endregion
        #region public AgentEmailTopicProperties()
        public AgentEmailTopicProperties()
        {
        }
        #endregion
    }
}
