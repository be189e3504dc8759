using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace SampleProxy.iService {

    [GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [SerializableAttribute()]
    [DebuggerStepThrough()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://zendatra.com/iService")]
    public class AutoResponsesDeleteEffectResult {
        [XmlElement("alert")]
        public AlertsList[] alert { get; set; }
        [XmlElement("topic")]
        public TopicsList[] topic { get; set; }
        [XmlElement("segment")]
        public SegmentsList[] segment { get; set; }
        [XmlElement("website")]
        public WebsitesList[] website { get; set; }
    }

}
