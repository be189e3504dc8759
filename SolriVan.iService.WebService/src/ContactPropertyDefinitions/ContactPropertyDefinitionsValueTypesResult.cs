/*
 * Holds the list of contact property definition value types returned by a service call;
 * XmlSerializer writes each entry as a repeated "type" element with no wrapping element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Objects;
using Sample;



namespace SolriVan.iService.WebService.Services.ContactPropertyDefinitions
{
  public class ContactPropertyDefinitionsValueTypesResult
  {
    [XmlElement(IsNullable=false, ElementName="type")]
    public List<SolriVan.Shared.iService.Objects.ContactPropertyDefinitions.ContactPropertyDefinitionsTypesList> types = new List<SolriVan.Shared.iService.Objects.ContactPropertyDefinitions.ContactPropertyDefinitionsTypesList>();
  }
}
