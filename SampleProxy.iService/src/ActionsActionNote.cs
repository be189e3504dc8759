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
    public class ActionsActionNote {
        public string fullDetails { get; set; }
        public string groupName { get; set; }
        public string parentID { get; set; }
        public bool isPublic { get; set; }
        public string contactID { get; set; }
        public string topicID { get; set; }
        public string subject { get; set; }
        public string bodyHtml { get; set; }
        public string note { get; set; }
        public string resultName { get; set; }
    }

}
