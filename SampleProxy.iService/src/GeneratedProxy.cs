namespace SampleProxy.iService {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.ComponentModel;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zendatra.com/iService")]
    public class MessageQueueGetDetailsResult {
        
        private string interactionIDField;
        
        private string interactionTypeField;
        
        private string threadIDField;
        
        private string threadTypeField;
        
        private string subjectField;
        
        private System.DateTime timeStampField;
        
        private System.DateTime timeResolvedField;
        
        private string textBodyField;
        
        private string textHtmlBodyField;
        
        private string customerNameField;
        
        private string fromAddressField;
        
        private string composerAddressField;
        
        private string reCCField;
        
        private string[] customerEmailsField;
        
        private PropertyLogin[] customerLoginsField;
        
        private string customerIDField;
        
        private string assignedToNameField;
        
        private string resolvedByNameField;
        
        private string segmentIDField;
        
        private string segmentNameField;
        
        private string topicIDField;
        
        private string topicNameField;
        
        private string statusField;
        
        private string unsentResponseIDField;
        
        private string subjectPrefixField;
        
        private string responseSubjectField;
        
        private string responseBodyHtmlField;
        
        private string responseFinalHtmlField;
        
        private string responseFinalPlainField;
        
        private string responseNoteField;
        
        private PropertyGroup[] propertyGroupField;
        
        private PropertyGroup[] threadPropertyGroupField;
        
        private AttachmentList[] attachmentField;
        
        private PropertyGroup[] responsePropertyGroupField;
        
        private AttachmentList[] responseAttachmentField;
        
        public string interactionID {
            get {
                return this.interactionIDField;
            }
            set {
                this.interactionIDField = value;
            }
        }
        
        public string interactionType {
            get {
                return this.interactionTypeField;
            }
            set {
                this.interactionTypeField = value;
            }
        }
        
        public string threadID {
            get {
                return this.threadIDField;
            }
            set {
                this.threadIDField = value;
            }
        }
        
        public string threadType {
            get {
                return this.threadTypeField;
            }
            set {
                this.threadTypeField = value;
            }
        }
        
        public string subject {
            get {
                return this.subjectField;
            }
            set {
                this.subjectField = value;
            }
        }
        
        public System.DateTime timeStamp {
            get {
                return this.timeStampField;
            }
            set {
                this.timeStampField = value;
            }
        }
        
        public System.DateTime timeResolved {
            get {
                return this.timeResolvedField;
            }
            set {
                this.timeResolvedField = value;
            }
        }
        
        public string textBody {
            get {
                return this.textBodyField;
            }
            set {
                this.textBodyField = value;
            }
        }
        
        public string textHtmlBody {
            get {
                return this.textHtmlBodyField;
            }
            set {
                this.textHtmlBodyField = value;
            }
        }
        
        public string customerName {
            get {
                return this.customerNameField;
            }
            set {
                this.customerNameField = value;
            }
        }
        
        public string fromAddress {
            get {
                return this.fromAddressField;
            }
            set {
                this.fromAddressField = value;
            }
        }
        
        public string composerAddress {
            get {
                return this.composerAddressField;
            }
            set {
                this.composerAddressField = value;
            }
        }
        
        public string reCC {
            get {
                return this.reCCField;
            }
            set {
                this.reCCField = value;
            }
        }
        
        public string[] customerEmails {
            get {
                return this.customerEmailsField;
            }
            set {
                this.customerEmailsField = value;
            }
        }
        
        public PropertyLogin[] customerLogins {
            get {
                return this.customerLoginsField;
            }
            set {
                this.customerLoginsField = value;
            }
        }
        
        public string customerID {
            get {
                return this.customerIDField;
            }
            set {
                this.customerIDField = value;
            }
        }
        
        public string assignedToName {
            get {
                return this.assignedToNameField;
            }
            set {
                this.assignedToNameField = value;
            }
        }
        
        public string resolvedByName {
            get {
                return this.resolvedByNameField;
            }
            set {
                this.resolvedByNameField = value;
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
        
        public string topicID {
            get {
                return this.topicIDField;
            }
            set {
                this.topicIDField = value;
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
        
        public string status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        public string unsentResponseID {
            get {
                return this.unsentResponseIDField;
            }
            set {
                this.unsentResponseIDField = value;
            }
        }
        
        public string subjectPrefix {
            get {
                return this.subjectPrefixField;
            }
            set {
                this.subjectPrefixField = value;
            }
        }
        
        public string responseSubject {
            get {
                return this.responseSubjectField;
            }
            set {
                this.responseSubjectField = value;
            }
        }
        
        public string responseBodyHtml {
            get {
                return this.responseBodyHtmlField;
            }
            set {
                this.responseBodyHtmlField = value;
            }
        }
        
        public string responseFinalHtml {
            get {
                return this.responseFinalHtmlField;
            }
            set {
                this.responseFinalHtmlField = value;
            }
        }
        
        public string responseFinalPlain {
            get {
                return this.responseFinalPlainField;
            }
            set {
                this.responseFinalPlainField = value;
            }
        }
        
        public string responseNote {
            get {
                return this.responseNoteField;
            }
            set {
                this.responseNoteField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("propertyGroup")]
        public PropertyGroup[] propertyGroup {
            get {
                return this.propertyGroupField;
            }
            set {
                this.propertyGroupField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("threadPropertyGroup")]
        public PropertyGroup[] threadPropertyGroup {
            get {
                return this.threadPropertyGroupField;
            }
            set {
                this.threadPropertyGroupField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("attachment")]
        public AttachmentList[] attachment {
            get {
                return this.attachmentField;
            }
            set {
                this.attachmentField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("responsePropertyGroup")]
        public PropertyGroup[] responsePropertyGroup {
            get {
                return this.responsePropertyGroupField;
            }
            set {
                this.responsePropertyGroupField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("responseAttachment")]
        public AttachmentList[] responseAttachment {
            get {
                return this.responseAttachmentField;
            }
            set {
                this.responseAttachmentField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zendatra.com/iService")]
    public class MessageSearchResult {
        
        private int resultCountField;
        
        private int pageNumberField;
        
        private MessageSearchResultList[] resultField;
        
        private string[] errorsField;
        
        public int resultCount {
            get {
                return this.resultCountField;
            }
            set {
                this.resultCountField = value;
            }
        }
        
        public int pageNumber {
            get {
                return this.pageNumberField;
            }
            set {
                this.pageNumberField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("result")]
        public MessageSearchResultList[] result {
            get {
                return this.resultField;
            }
            set {
                this.resultField = value;
            }
        }
        
        public string[] errors {
            get {
                return this.errorsField;
            }
            set {
                this.errorsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zendatra.com/iService")]
    public class MessageSearchResultList {
        
        private string interactionIDField;
        
        private string subjectField;
        
        private System.DateTime dateField;
        
        private string topicIDField;
        
        private string topicNameField;
        
        private string customerIDField;
        
        private string customerNameField;
        
        private string fromAddressField;
        
        private string agentNameField;
        
        private string agentIDField;
        
        private string typeField;
        
        private string statusField;
        
        private string[] tagsField;
        
        private SetProperty[] propertiesField;
        
        private float ratingField;
        
        private int viewCountField;
        
        private bool isPublicAnswerField;
        
        public string interactionID {
            get {
                return this.interactionIDField;
            }
            set {
                this.interactionIDField = value;
            }
        }
        
        public string subject {
            get {
                return this.subjectField;
            }
            set {
                this.subjectField = value;
            }
        }
        
        public System.DateTime date {
            get {
                return this.dateField;
            }
            set {
                this.dateField = value;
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
        
        public string topicName {
            get {
                return this.topicNameField;
            }
            set {
                this.topicNameField = value;
            }
        }
        
        public string customerID {
            get {
                return this.customerIDField;
            }
            set {
                this.customerIDField = value;
            }
        }
        
        public string customerName {
            get {
                return this.customerNameField;
            }
            set {
                this.customerNameField = value;
            }
        }
        
        public string fromAddress {
            get {
                return this.fromAddressField;
            }
            set {
                this.fromAddressField = value;
            }
        }
        
        public string agentName {
            get {
                return this.agentNameField;
            }
            set {
                this.agentNameField = value;
            }
        }
        
        public string agentID {
            get {
                return this.agentIDField;
            }
            set {
                this.agentIDField = value;
            }
        }
        
        public string type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        public string status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        public string[] tags {
            get {
                return this.tagsField;
            }
            set {
                this.tagsField = value;
            }
        }
        
        public SetProperty[] properties {
            get {
                return this.propertiesField;
            }
            set {
                this.propertiesField = value;
            }
        }
        
        public float rating {
            get {
                return this.ratingField;
            }
            set {
                this.ratingField = value;
            }
        }
        
        public int viewCount {
            get {
                return this.viewCountField;
            }
            set {
                this.viewCountField = value;
            }
        }
        
        public bool isPublicAnswer {
            get {
                return this.isPublicAnswerField;
            }
            set {
                this.isPublicAnswerField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zendatra.com/iService")]
    public class StatusesList {
        
        private string statusIDField;
        
        private string nameField;
        
        public string statusID {
            get {
                return this.statusIDField;
            }
            set {
                this.statusIDField = value;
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
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zendatra.com/iService")]
    public class AlertsConditionUnanswered {
        
        private string conditionIDField;
        
        private int ageMinutesField;
        
        private string[] topicIDField;
        
        public string conditionID {
            get {
                return this.conditionIDField;
            }
            set {
                this.conditionIDField = value;
            }
        }
        
        public int ageMinutes {
            get {
                return this.ageMinutesField;
            }
            set {
                this.ageMinutesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("topicID")]
        public string[] topicID {
            get {
                return this.topicIDField;
            }
            set {
                this.topicIDField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zendatra.com/iService")]
    public class AlertsCondition {
        
        private AlertsConditionUnanswered unansweredField;
        
        public AlertsConditionUnanswered unanswered {
            get {
                return this.unansweredField;
            }
            set {
                this.unansweredField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zendatra.com/iService")]
    public partial class AlertsGetByIDResult {
        
        private string nameField;
        
        private int frequencyMinutesField;
        
        private bool isAndNotOrField;
        
        private bool enabledField;
        
        private AlertsCondition[] conditionField;
        
        private ActionsAction actionField;
        
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        public int frequencyMinutes {
            get {
                return this.frequencyMinutesField;
            }
            set {
                this.frequencyMinutesField = value;
            }
        }
        
        public bool isAndNotOr {
            get {
                return this.isAndNotOrField;
            }
            set {
                this.isAndNotOrField = value;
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
        
        [System.Xml.Serialization.XmlElementAttribute("condition")]
        public AlertsCondition[] condition {
            get {
                return this.conditionField;
            }
            set {
                this.conditionField = value;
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
    public class AgentEmailCreateDetails {
        
        private int magicField;
        
        private string contactIDField;
        
        private string inResponseToIDField;
        
        private string segmentIDField;
        
        private string mailboxIDField;
        
        private string topicIDField;
        
        private string[] tagsField;
        
        private string destEmailField;
        
        private string ccField;
        
        private string bccField;
        
        private string subjectField;
        
        private System.Nullable<bool> addSubjectRefNumField;
        
        private string bodyField;
        
        private string bodyHtmlField;
        
        private string noteField;
        
        private System.Nullable<bool> autoGenerateHtmlIfMisingField;
        
        private AgentEmailAction actionField;
        
        private string notificationIDField;
        
        private bool expectingResponseField;
        
        private string assignToAgentIDField;
        
        private string[] attachmentsField;
        
        private AttachmentUpload[] uploadField;
        
        private SetProperty[] propertyField;
        
        private SetProperty[] casePropertyField;
        
        public int magic {
            get {
                return this.magicField;
            }
            set {
                this.magicField = value;
            }
        }
        
        public string contactID {
            get {
                return this.contactIDField;
            }
            set {
                this.contactIDField = value;
            }
        }
        
        public string inResponseToID {
            get {
                return this.inResponseToIDField;
            }
            set {
                this.inResponseToIDField = value;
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
        
        public string mailboxID {
            get {
                return this.mailboxIDField;
            }
            set {
                this.mailboxIDField = value;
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
        
        public string[] tags {
            get {
                return this.tagsField;
            }
            set {
                this.tagsField = value;
            }
        }
        
        public string destEmail {
            get {
                return this.destEmailField;
            }
            set {
                this.destEmailField = value;
            }
        }
        
        public string cc {
            get {
                return this.ccField;
            }
            set {
                this.ccField = value;
            }
        }
        
        public string bcc {
            get {
                return this.bccField;
            }
            set {
                this.bccField = value;
            }
        }
        
        public string subject {
            get {
                return this.subjectField;
            }
            set {
                this.subjectField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<bool> addSubjectRefNum {
            get {
                return this.addSubjectRefNumField;
            }
            set {
                this.addSubjectRefNumField = value;
            }
        }
        
        public string body {
            get {
                return this.bodyField;
            }
            set {
                this.bodyField = value;
            }
        }
        
        public string bodyHtml {
            get {
                return this.bodyHtmlField;
            }
            set {
                this.bodyHtmlField = value;
            }
        }
        
        public string note {
            get {
                return this.noteField;
            }
            set {
                this.noteField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<bool> autoGenerateHtmlIfMising {
            get {
                return this.autoGenerateHtmlIfMisingField;
            }
            set {
                this.autoGenerateHtmlIfMisingField = value;
            }
        }
        
        public AgentEmailAction action {
            get {
                return this.actionField;
            }
            set {
                this.actionField = value;
            }
        }
        
        public string notificationID {
            get {
                return this.notificationIDField;
            }
            set {
                this.notificationIDField = value;
            }
        }
        
        public bool expectingResponse {
            get {
                return this.expectingResponseField;
            }
            set {
                this.expectingResponseField = value;
            }
        }
        
        public string assignToAgentID {
            get {
                return this.assignToAgentIDField;
            }
            set {
                this.assignToAgentIDField = value;
            }
        }
        
        public string[] attachments {
            get {
                return this.attachmentsField;
            }
            set {
                this.attachmentsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("upload")]
        public AttachmentUpload[] upload {
            get {
                return this.uploadField;
            }
            set {
                this.uploadField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("property")]
        public SetProperty[] property {
            get {
                return this.propertyField;
            }
            set {
                this.propertyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("caseProperty")]
        public SetProperty[] caseProperty {
            get {
                return this.casePropertyField;
            }
            set {
                this.casePropertyField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zendatra.com/iService")]
    public class MyAccountSetSubscriptionsParameter {
        
        private string[] listIDField;
        
        private string[] campaignIDField;
        
        private string[] articleIDField;
        
        [System.Xml.Serialization.XmlElementAttribute("listID")]
        public string[] listID {
            get {
                return this.listIDField;
            }
            set {
                this.listIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("campaignID")]
        public string[] campaignID {
            get {
                return this.campaignIDField;
            }
            set {
                this.campaignIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("articleID")]
        public string[] articleID {
            get {
                return this.articleIDField;
            }
            set {
                this.articleIDField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zendatra.com/iService")]
    public class MyAccountSubscribedArticleList {
        
        private string articleIDField;
        
        private string topicNameField;
        
        private string subjectField;
        
        private string formFieldIDField;
        
        public string articleID {
            get {
                return this.articleIDField;
            }
            set {
                this.articleIDField = value;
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
        
        public string subject {
            get {
                return this.subjectField;
            }
            set {
                this.subjectField = value;
            }
        }
        
        public string formFieldID {
            get {
                return this.formFieldIDField;
            }
            set {
                this.formFieldIDField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zendatra.com/iService")]
    public class MyAccountSubscriptionList {
        
        private string listIDField;
        
        private string nameField;
        
        private string descriptionField;
        
        private bool isOnListField;
        
        private string formFieldIDField;
        
        public string listID {
            get {
                return this.listIDField;
            }
            set {
                this.listIDField = value;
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
        
        public string description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        public bool isOnList {
            get {
                return this.isOnListField;
            }
            set {
                this.isOnListField = value;
            }
        }
        
        public string formFieldID {
            get {
                return this.formFieldIDField;
            }
            set {
                this.formFieldIDField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zendatra.com/iService")]
    public class MyAccountGetSubscriptionsResult {
        
        private MyAccountSubscriptionList[] listField;
        
        private MyAccountSubscriptionList[] campaignField;
        
        private MyAccountSubscribedArticleList[] articleField;
        
        [System.Xml.Serialization.XmlElementAttribute("list")]
        public MyAccountSubscriptionList[] list {
            get {
                return this.listField;
            }
            set {
                this.listField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("campaign")]
        public MyAccountSubscriptionList[] campaign {
            get {
                return this.campaignField;
            }
            set {
                this.campaignField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("article")]
        public MyAccountSubscribedArticleList[] article {
            get {
                return this.articleField;
            }
            set {
                this.articleField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zendatra.com/iService")]
    public class InteractionGetAttachmentResult {
        
        private string nameField;
        
        private string mimeTypeField;
        
        private byte[] contentsField;
        
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        public string mimeType {
            get {
                return this.mimeTypeField;
            }
            set {
                this.mimeTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] contents {
            get {
                return this.contentsField;
            }
            set {
                this.contentsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zendatra.com/iService")]
    public class InteractionHistoryImportDetails {
        
        private int magicIDField;
        
        private string contactIDField;
        
        private string agentIDField;
        
        private int emailMagicIDField;
        
        private string topicIDField;
        
        private System.DateTime timeStampField;
        
        private string subjectField;
        
        private string bodyField;
        
        public int magicID {
            get {
                return this.magicIDField;
            }
            set {
                this.magicIDField = value;
            }
        }
        
        public string contactID {
            get {
                return this.contactIDField;
            }
            set {
                this.contactIDField = value;
            }
        }
        
        public string agentID {
            get {
                return this.agentIDField;
            }
            set {
                this.agentIDField = value;
            }
        }
        
        public int emailMagicID {
            get {
                return this.emailMagicIDField;
            }
            set {
                this.emailMagicIDField = value;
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
        
        public System.DateTime timeStamp {
            get {
                return this.timeStampField;
            }
            set {
                this.timeStampField = value;
            }
        }
        
        public string subject {
            get {
                return this.subjectField;
            }
            set {
                this.subjectField = value;
            }
        }
        
        public string body {
            get {
                return this.bodyField;
            }
            set {
                this.bodyField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zendatra.com/iService")]
    public class StatusAuditRecord {
        
        private System.DateTime timeStampField;
        
        private string dateField;
        
        private string actionField;
        
        private string modifierIDField;
        
        private string modifierNameField;
        
        private string topicIDField;
        
        private string topicNameField;
        
        private string assignedToIDField;
        
        private string assignedToNameField;
        
        private string statusIDField;
        
        private string statusNameField;
        
        public System.DateTime timeStamp {
            get {
                return this.timeStampField;
            }
            set {
                this.timeStampField = value;
            }
        }
        
        public string date {
            get {
                return this.dateField;
            }
            set {
                this.dateField = value;
            }
        }
        
        public string action {
            get {
                return this.actionField;
            }
            set {
                this.actionField = value;
            }
        }
        
        public string modifierID {
            get {
                return this.modifierIDField;
            }
            set {
                this.modifierIDField = value;
            }
        }
        
        public string modifierName {
            get {
                return this.modifierNameField;
            }
            set {
                this.modifierNameField = value;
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
        
        public string topicName {
            get {
                return this.topicNameField;
            }
            set {
                this.topicNameField = value;
            }
        }
        
        public string assignedToID {
            get {
                return this.assignedToIDField;
            }
            set {
                this.assignedToIDField = value;
            }
        }
        
        public string assignedToName {
            get {
                return this.assignedToNameField;
            }
            set {
                this.assignedToNameField = value;
            }
        }
        
        public string statusID {
            get {
                return this.statusIDField;
            }
            set {
                this.statusIDField = value;
            }
        }
        
        public string statusName {
            get {
                return this.statusNameField;
            }
            set {
                this.statusNameField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zendatra.com/iService")]
    public class InteractionHistoryGetDetailsResult {
        
        private string interactionIDField;
        
        private System.DateTime dateField;
        
        private string interactionTypeField;
        
        private string subjectField;
        
        private string statusField;
        
        private string contactIDField;
        
        private string bodyField;
        
        private string bodyHtmlField;
        
        private string noteField;
        
        private PropertyGroup[] propertyGroupField;
        
        private AttachmentList[] attachmentField;
        
        private string segmentIDField;
        
        private string segmentNameField;
        
        private string topicIDField;
        
        private string topicNameField;
        
        private string operatorNameField;
        
        private string fromAddressField;
        
        private string toAddressField;
        
        private string ccAddressField;
        
        private string bccAddressField;
        
        private bool canCreateNoteField;
        
        private bool canCreateTicketField;
        
        private bool canAgentEmailField;
        
        private bool canAnswerField;
        
        private bool canModifyPropertiesField;
        
        public string interactionID {
            get {
                return this.interactionIDField;
            }
            set {
                this.interactionIDField = value;
            }
        }
        
        public System.DateTime date {
            get {
                return this.dateField;
            }
            set {
                this.dateField = value;
            }
        }
        
        public string interactionType {
            get {
                return this.interactionTypeField;
            }
            set {
                this.interactionTypeField = value;
            }
        }
        
        public string subject {
            get {
                return this.subjectField;
            }
            set {
                this.subjectField = value;
            }
        }
        
        public string status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        public string contactID {
            get {
                return this.contactIDField;
            }
            set {
                this.contactIDField = value;
            }
        }
        
        public string body {
            get {
                return this.bodyField;
            }
            set {
                this.bodyField = value;
            }
        }
        
        public string bodyHtml {
            get {
                return this.bodyHtmlField;
            }
            set {
                this.bodyHtmlField = value;
            }
        }
        
        public string note {
            get {
                return this.noteField;
            }
            set {
                this.noteField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("propertyGroup")]
        public PropertyGroup[] propertyGroup {
            get {
                return this.propertyGroupField;
            }
            set {
                this.propertyGroupField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("attachment")]
        public AttachmentList[] attachment {
            get {
                return this.attachmentField;
            }
            set {
                this.attachmentField = value;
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
        
        public string topicID {
            get {
                return this.topicIDField;
            }
            set {
                this.topicIDField = value;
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
        
        public string operatorName {
            get {
                return this.operatorNameField;
            }
            set {
                this.operatorNameField = value;
            }
        }
        
        public string fromAddress {
            get {
                return this.fromAddressField;
            }
            set {
                this.fromAddressField = value;
            }
        }
        
        public string toAddress {
            get {
                return this.toAddressField;
            }
            set {
                this.toAddressField = value;
            }
        }
        
        public string ccAddress {
            get {
                return this.ccAddressField;
            }
            set {
                this.ccAddressField = value;
            }
        }
        
        public string bccAddress {
            get {
                return this.bccAddressField;
            }
            set {
                this.bccAddressField = value;
            }
        }
        
        public bool canCreateNote {
            get {
                return this.canCreateNoteField;
            }
            set {
                this.canCreateNoteField = value;
            }
        }
        
        public bool canCreateTicket {
            get {
                return this.canCreateTicketField;
            }
            set {
                this.canCreateTicketField = value;
            }
        }
        
        public bool canAgentEmail {
            get {
                return this.canAgentEmailField;
            }
            set {
                this.canAgentEmailField = value;
            }
        }
        
        public bool canAnswer {
            get {
                return this.canAnswerField;
            }
            set {
                this.canAnswerField = value;
            }
        }
        
        public bool canModifyProperties {
            get {
                return this.canModifyPropertiesField;
            }
            set {
                this.canModifyPropertiesField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zendatra.com/iService")]
    public class InteractionHistoryInteraction {
        
        private string interactionIDField;
        
        private System.DateTime dateField;
        
        private string interactionTypeField;
        
        private string subjectField;
        
        private string statusField;
        
        public string interactionID {
            get {
                return this.interactionIDField;
            }
            set {
                this.interactionIDField = value;
            }
        }
        
        public System.DateTime date {
            get {
                return this.dateField;
            }
            set {
                this.dateField = value;
            }
        }
        
        public string interactionType {
            get {
                return this.interactionTypeField;
            }
            set {
                this.interactionTypeField = value;
            }
        }
        
        public string subject {
            get {
                return this.subjectField;
            }
            set {
                this.subjectField = value;
            }
        }
        
        public string status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
    }
}
