/*
 * Serializable payload of SegmentsGetAll: a list of segment entries, each written as a "segment"
 * XML element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SolriVan.iService.WebService.Services.Segments
{
    public class SegmentsGetAllResult
    {
        [XmlElement(IsNullable = false, ElementName = "segment")]
        public List<SolriVan.Shared.iService.Objects.Segments.SegmentsList> segments = new List<SolriVan.Shared.iService.Objects.Segments.SegmentsList>();
    }
}
