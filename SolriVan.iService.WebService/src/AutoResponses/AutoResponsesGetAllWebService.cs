/*
 * Defines XML-serializable data shapes: a filter of segment, topic and interaction identifiers
 * with list names, and a result holding auto-response lists.
 */
#region Using Directives

using System.Collections.Generic;
using static SolriVan.Shared.iService.Objects.AutoResponses;
using System.Xml.Serialization;

#endregion

namespace SolriVan.iService.WebService.Services.AutoResponses
{
    public class AutoResponsesFilter
    {
        public string segmentID;
        public string topicID;
        public string interactionID;
        public bool onlyForwardExternal;
        /// <summary>
        /// XmlElement writes each name as a repeated listName element directly inside the filter,
        /// with no wrapping list element; the response list below is laid out the same way.
        /// </summary>
        [XmlElement(IsNullable = false, ElementName = "listName")]
        public List<string> listNames = new List<string>();
    }

    public class AutoResponsesGetAllResult
    {
        [XmlElement(IsNullable = false, ElementName = "response")]
        public List<AutoResponsesList> responses = new List<AutoResponsesList>();
    }
}
