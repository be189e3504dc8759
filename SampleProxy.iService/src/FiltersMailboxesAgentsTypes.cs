namespace SampleProxy.iService {
    using System.Xml.Serialization;
    
    
    #pragma warning disable 1591

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zendatra.com/iService")]
    public partial class AgentsGetByIDResult {
        
        private string[] skillIDField;
        
        private string[] segmentIDField;
        
        private string[] departmentIDField;
        
        private string windowsLoginNameField;
        
        private bool isActiveField;
        
        private string lastActivityField;
        
        private string userTypeIDField;
        
        private string emailAddressField;
        
        private string passwordField;
        
        [System.Xml.Serialization.XmlElementAttribute("skillID")]
        public string[] skillID {
            get {
                return this.skillIDField;
            }
            set {
                this.skillIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("segmentID")]
        public string[] segmentID {
            get {
                return this.segmentIDField;
            }
            set {
                this.segmentIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("departmentID")]
        public string[] departmentID {
            get {
                return this.departmentIDField;
            }
            set {
                this.departmentIDField = value;
            }
        }
        
        public string windowsLoginName {
            get {
                return this.windowsLoginNameField;
            }
            set {
                this.windowsLoginNameField = value;
            }
        }
        
        public bool isActive {
            get {
                return this.isActiveField;
            }
            set {
                this.isActiveField = value;
            }
        }
        
        public string lastActivity {
            get {
                return this.lastActivityField;
            }
            set {
                this.lastActivityField = value;
            }
        }
        
        public string userTypeID {
            get {
                return this.userTypeIDField;
            }
            set {
                this.userTypeIDField = value;
            }
        }
        
        public string emailAddress {
            get {
                return this.emailAddressField;
            }
            set {
                this.emailAddressField = value;
            }
        }
        
        public string password {
            get {
                return this.passwordField;
            }
            set {
                this.passwordField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zendatra.com/iService")]
    public partial class DepartmentsGetByIDResult {
        
        private string nameField;
        
        private string[] skillIDField;
        
        private string[] segmentIDField;
        
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("skillID")]
        public string[] skillID {
            get {
                return this.skillIDField;
            }
            set {
                this.skillIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("segmentID")]
        public string[] segmentID {
            get {
                return this.segmentIDField;
            }
            set {
                this.segmentIDField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zendatra.com/iService")]
    public partial class MailboxesUserErrorList {
        
        private System.DateTime timeStampField;
        
        private string timeUTCField;
        
        private string messageField;
        
        public System.DateTime timeStamp {
            get {
                return this.timeStampField;
            }
            set {
                this.timeStampField = value;
            }
        }
        
        public string timeUTC {
            get {
                return this.timeUTCField;
            }
            set {
                this.timeUTCField = value;
            }
        }
        
        public string message {
            get {
                return this.messageField;
            }
            set {
                this.messageField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zendatra.com/iService")]
    public partial class MailboxesGetByIDResult {
        
        private string ownerSegmentIDField;
        
        private string displayNameField;
        
        private string replyToField;
        
        private string topicIDField;
        
        private string filterIDField;
        
        private bool enabledField;
        
        private bool defaultSegmentMailboxField;
        
        private string inProtocolField;
        
        private string inServerField;
        
        private int inPortField;
        
        private bool inEncryptField;
        
        private string inUsernameField;
        
        private string inPasswordField;
        
        private string outProtocolField;
        
        private string outServerField;
        
        private int outPortField;
        
        private bool outEncryptField;
        
        private string outUsernameField;
        
        private string outPasswordField;
        
        private string ewsAppIDField;
        
        private string ewsSecretField;
        
        private string ewsTenantIDField;
        
        private MailboxesUserErrorList[] userErrorField;
        
        public string ownerSegmentID {
            get {
                return this.ownerSegmentIDField;
            }
            set {
                this.ownerSegmentIDField = value;
            }
        }

        public string displayName {
            get {
                return this.displayNameField;
            }
            set {
                this.displayNameField = value;
            }
        }
        
        public string replyTo {
            get {
                return this.replyToField;
            }
            set {
                this.replyToField = value;
            }
        }
        
        public string topicID {
            get {
                return this.topicIDField;
            }
            set {
                this.topicIDField = value;
            }
        }
        
        public string filterID {
            get {
                return this.filterIDField;
            }
            set {
                this.filterIDField = value;
            }
        }
        
        public bool enabled {
            get {
                return this.enabledField;
            }
            set {
                this.enabledField = value;
            }
        }
        
        public bool defaultSegmentMailbox {
            get {
                return this.defaultSegmentMailboxField;
            }
            set {
                this.defaultSegmentMailboxField = value;
            }
        }
        
        public string inProtocol {
            get {
                return this.inProtocolField;
            }
            set {
                this.inProtocolField = value;
            }
        }
        
        public string inServer {
            get {
                return this.inServerField;
            }
            set {
                this.inServerField = value;
            }
        }
        
        public int inPort {
            get {
                return this.inPortField;
            }
            set {
                this.inPortField = value;
            }
        }
        
        public bool inEncrypt {
            get {
                return this.inEncryptField;
            }
            set {
                this.inEncryptField = value;
            }
        }
        
        public string inUsername {
            get {
                return this.inUsernameField;
            }
            set {
                this.inUsernameField = value;
            }
        }
        
        public string inPassword {
            get {
                return this.inPasswordField;
            }
            set {
                this.inPasswordField = value;
            }
        }
        
        public string outProtocol {
            get {
                return this.outProtocolField;
            }
            set {
                this.outProtocolField = value;
            }
        }
        
        public string outServer {
            get {
                return this.outServerField;
            }
            set {
                this.outServerField = value;
            }
        }
        
        public int outPort {
            get {
                return this.outPortField;
            }
            set {
                this.outPortField = value;
            }
        }
        
        public bool outEncrypt {
            get {
                return this.outEncryptField;
            }
            set {
                this.outEncryptField = value;
            }
        }
        
        public string outUsername {
            get {
                return this.outUsernameField;
            }
            set {
                this.outUsernameField = value;
            }
        }
        
        public string outPassword {
            get {
                return this.outPasswordField;
            }
            set {
                this.outPasswordField = value;
            }
        }
        
        public string ewsAppID {
            get {
                return this.ewsAppIDField;
            }
            set {
                this.ewsAppIDField = value;
            }
        }
        
        public string ewsSecret {
            get {
                return this.ewsSecretField;
            }
            set {
                this.ewsSecretField = value;
            }
        }
        
        public string ewsTenantID {
            get {
                return this.ewsTenantIDField;
            }
            set {
                this.ewsTenantIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("userError")]
        public MailboxesUserErrorList[] userError {
            get {
                return this.userErrorField;
            }
            set {
                this.userErrorField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zendatra.com/iService")]
    public partial class FiltersGroupsGetByIDResult {
        
        private string nameField;
        
        private string descriptionField;
        
        private bool runAllChildrenField;
        
        private string[] filterIDField;
        
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        public string description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        public bool runAllChildren {
            get {
                return this.runAllChildrenField;
            }
            set {
                this.runAllChildrenField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("filterID")]
        public string[] filterID {
            get {
                return this.filterIDField;
            }
            set {
                this.filterIDField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zendatra.com/iService")]
    public partial class FiltersGroupsList {
        
        private string filterIDField;
        
        private string nameField;
        
        private string segmentIDField;
        
        private bool isGroupField;
        
        public string filterID {
            get {
                return this.filterIDField;
            }
            set {
                this.filterIDField = value;
            }
        }
        
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        public string segmentID {
            get {
                return this.segmentIDField;
            }
            set {
                this.segmentIDField = value;
            }
        }
        
        public bool isGroup {
            get {
                return this.isGroupField;
            }
            set {
                this.isGroupField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zendatra.com/iService")]
    public partial class MailboxesList {
        private string mailboxIDField;
        
        private string nameField;
        
        private string segmentIDField;
        
        private string segmentNameField;
        
        private string topicNameField;
        
        private string filterNameField;
        
        private bool isDefaultField;
        
        private bool enabledField;
        
        private int userErrorCountField;
        
        public string mailboxID {
            get {
                return this.mailboxIDField;
            }
            set {
                this.mailboxIDField = value;
            }
        }
        
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        public string segmentID {
            get {
                return this.segmentIDField;
            }
            set {
                this.segmentIDField = value;
            }
        }
        
        public string segmentName {
            get {
                return this.segmentNameField;
            }
            set {
                this.segmentNameField = value;
            }
        }
        
        public string topicName {
            get {
                return this.topicNameField;
            }
            set {
                this.topicNameField = value;
            }
        }
        
        public string filterName {
            get {
                return this.filterNameField;
            }
            set {
                this.filterNameField = value;
            }
        }
        
        public bool isDefault {
            get {
                return this.isDefaultField;
            }
            set {
                this.isDefaultField = value;
            }
        }
        
        public bool enabled {
            get {
                return this.enabledField;
            }
            set {
                this.enabledField = value;
            }
        }
        
        public int userErrorCount {
            get {
                return this.userErrorCountField;
            }
            set {
                this.userErrorCountField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zendatra.com/iService")]
    public partial class FiltersDeleteEffectResult {
        
        private TopicsList[] topicField;
        
        private MailboxesList[] mailboxField;
        
        private FiltersGroupsList[] filterGroupField;
        
        private FiltersList[] filterField;
        
        private AlertsList[] alertField;
        
        [System.Xml.Serialization.XmlElementAttribute("topic")]
        public TopicsList[] topic {
            get {
                return this.topicField;
            }
            set {
                this.topicField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("mailbox")]
        public MailboxesList[] mailbox {
            get {
                return this.mailboxField;
            }
            set {
                this.mailboxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("filterGroup")]
        public FiltersGroupsList[] filterGroup {
            get {
                return this.filterGroupField;
            }
            set {
                this.filterGroupField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("filter")]
        public FiltersList[] filter {
            get {
                return this.filterField;
            }
            set {
                this.filterField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("alert")]
        public AlertsList[] alert {
            get {
                return this.alertField;
            }
            set {
                this.alertField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zendatra.com/iService")]
    public partial class TopicsList {
        private string topicIDField;
        
        private string nameField;
        
        private string parentIDField;
        
        private bool isDeletedField;
        
        private string visibilityField;
        
        private string segmentIDField;
        
        private string segmentNameField;
        
        public string topicID {
            get {
                return this.topicIDField;
            }
            set {
                this.topicIDField = value;
            }
        }
        
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        public string parentID {
            get {
                return this.parentIDField;
            }
            set {
                this.parentIDField = value;
            }
        }
        
        public bool isDeleted {
            get {
                return this.isDeletedField;
            }
            set {
                this.isDeletedField = value;
            }
        }
        
        public string visibility {
            get {
                return this.visibilityField;
            }
            set {
                this.visibilityField = value;
            }
        }
        
        public string segmentID {
            get {
                return this.segmentIDField;
            }
            set {
                this.segmentIDField = value;
            }
        }
        
        public string segmentName {
            get {
                return this.segmentNameField;
            }
            set {
                this.segmentNameField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zendatra.com/iService")]
    public partial class FiltersList {
        private string filterIDField;
        
        private string nameField;
        
        private string segmentIDField;
        
        public string filterID {
            get {
                return this.filterIDField;
            }
            set {
                this.filterIDField = value;
            }
        }
        
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        public string segmentID {
            get {
                return this.segmentIDField;
            }
            set {
                this.segmentIDField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zendatra.com/iService")]
    public partial class AlertsList {
        private string alertIDField;
        
        private string nameField;
        
        private bool enabledField;
        
        public string alertID {
            get {
                return this.alertIDField;
            }
            set {
                this.alertIDField = value;
            }
        }
        
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        public bool enabled {
            get {
                return this.enabledField;
            }
            set {
                this.enabledField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zendatra.com/iService")]
    public partial class FiltersGetByIDResult {
        
        private string nameField;
        
        private string descriptionField;
        
        private string expressionField;
        
        private bool matchSubjectField;
        
        private bool matchBodyField;
        
        private bool matchToField;
        
        private bool matchFromField;
        
        private bool matchContactPropertyField;
        
        private bool matchAttachmentsField;
        
        private ActionsAction actionField;
        
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        public string description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        public string expression {
            get {
                return this.expressionField;
            }
            set {
                this.expressionField = value;
            }
        }
        
        public bool matchSubject {
            get {
                return this.matchSubjectField;
            }
            set {
                this.matchSubjectField = value;
            }
        }
        
        public bool matchBody {
            get {
                return this.matchBodyField;
            }
            set {
                this.matchBodyField = value;
            }
        }
        
        public bool matchTo {
            get {
                return this.matchToField;
            }
            set {
                this.matchToField = value;
            }
        }
        
        public bool matchFrom {
            get {
                return this.matchFromField;
            }
            set {
                this.matchFromField = value;
            }
        }
        
        public bool matchContactProperty {
            get {
                return this.matchContactPropertyField;
            }
            set {
                this.matchContactPropertyField = value;
            }
        }
        
        public bool matchAttachments {
            get {
                return this.matchAttachmentsField;
            }
            set {
                this.matchAttachmentsField = value;
            }
        }
        
        public ActionsAction action {
            get {
                return this.actionField;
            }
            set {
                this.actionField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zendatra.com/iService")]
    public partial class ActionsAction {
        
        private bool dummyField;
        
        private ActionsActionStep[] stepField;
        
        public bool dummy {
            get {
                return this.dummyField;
            }
            set {
                this.dummyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("step")]
        public ActionsActionStep[] step {
            get {
                return this.stepField;
            }
            set {
                this.stepField = value;
            }
        }
    }

    #pragma warning restore 1591
}
