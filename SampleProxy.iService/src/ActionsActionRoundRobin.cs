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
    public class ActionsActionRoundRobin {
        public string departmentID { get; set; }
        public string agentSettingID { get; set; }
    }

}
