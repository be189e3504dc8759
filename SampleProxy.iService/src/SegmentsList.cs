using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace SampleProxy.iService {

    [GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://zendatra.com/iService")]
    public class SegmentsList {
        public string segmentID { get; set; }
        public string name { get; set; }
        public string parentID { get; set; }
        public bool isStandard { get; set; }
    }

}
