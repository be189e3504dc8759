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
    public class TopicsGetByIDResult {
        public string segmentID { get; set; }
        public string name { get; set; }
        public string parentID { get; set; }
        public string autoResponseID { get; set; }
        public bool neverAutoResponse { get; set; }
        public string agentNotifyID { get; set; }
        public bool neverAgentNotify { get; set; }
        public string askAQuestionFilterID { get; set; }
        public string visibility { get; set; }
        public string serviceLevelID { get; set; }
        [XmlElement("skill")]
        public string[] skill { get; set; }
        [XmlElement("propertyDefinition")]
        public string[] propertyDefinition { get; set; }
    }

}
