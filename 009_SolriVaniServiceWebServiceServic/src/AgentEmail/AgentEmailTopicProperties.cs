using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Objects;
using SolriVan.Shared.iService.Objects.AgentEmail;
using SolriVan.Shared.iService.Objects.Properties;
using SolriVan.Shared.iService.Objects.Tenant;
using SolriVan.Shared.iService.Objects.User;
using SolriVan.iService.WebService;
using FieldID = SolriVan.Shared.iService.Objects.AgentEmail.AgentEmailFormat.FieldID;
using Types = SolriVan.Shared.iService.Objects.AgentEmail.AgentEmailSingleton.Types;

using System.Collections.Generic;
using System.Web.Services;
using System.Xml.Serialization;
using Sample;
using AgentType = SolriVan.Shared.iService.Objects.AgentType;

using Format = SolriVan.Shared.iService.Objects.AgentEmail.AgentEmailFormat;
using Setup = SolriVan.Shared.iService.Objects.AgentEmail.AgentEmailSingleton;

namespace SolriVan.iService.WebService.Services.AgentEmail
{
    /// <summary>
    /// Serialization wrapper for answer property groups. Each group is written as its own
    /// "answerProperty" element.
    /// </summary>
    public class AgentEmailTopicProperties
    {
        #region public List<PropertyGroup> answerProperties = new List<PropertyGroup>();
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
