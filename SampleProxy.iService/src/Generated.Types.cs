using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace SampleProxy.iService {

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class AccessRightsList {
        public string rightID { get; set; }
        public string name { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class AdditionalDetailsGetByIDResult {
        [XmlElement("value")] public string[] value { get; set; }
        public string name { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class AdditionalDetailsList {
        public string detailID { get; set; }
        public string name { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, XmlType(Namespace = "http://zendatra.com/iService")]
    public enum AgentEmailAction {
        NONE,
        SEND_EMAIL,
        SEND_SECURE,
        NOTE_PUBLIC,
        NOTE_PRIVATE,
        TICKET,
        ASK_A_QUESTION
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class AgentsList {
        public string contactID { get; set; }
        public string firstName { get; set; }
        public string lastName { get; set; }
        public string emailAddress { get; set; }
        public bool isLoggedIn { get; set; }
        public string departmentNames { get; set; }
        public string segentsNames { get; set; }
        public string skillsNames { get; set; }
        public bool isAvailable { get; set; }
        public bool isDeleted { get; set; }
        public string typeID { get; set; }
        public bool doReceive { get; set; }
        public bool doEmpty { get; set; }
        public string timeout { get; set; }
        public string activity { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class AttachmentList {
        public string attachmentID { get; set; }
        public string interactionID { get; set; }
        public string contentID { get; set; }
        public string name { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class AttachmentUpload {
        public string name { get; set; }
        public string mimeType { get; set; }
        public string contentID { get; set; }
        [XmlElement(DataType = "base64Binary")] public byte[] contents { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService"), XmlInclude(typeof(LoginContactResult))]
    public partial class BoolWithErrorsResult {
        public bool success { get; set; }
        public string result { get; set; }
        public string[] errors { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class ContactPropertyDefinitionsDeleteEffectResult {
        [XmlElement("contactProperties")] public ContactPropertyDefinitionsList[] contactProperties { get; set; }
        [XmlElement("interactionProperties")] public InteractionPropertyDefinitionsList[] interactionProperties { get; set; }
        [XmlElement("servicelevel")] public ServiceLevelsList[] servicelevel { get; set; }
        public int numValuesExisting { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class ContactPropertyDefinitionsGetByIDResult {
        public string segmentID { get; set; }
        public string name { get; set; }
        public string type { get; set; }
        public bool isMultiLine { get; set; }
        public bool allowMultiple { get; set; }
        public bool hasDescriptions { get; set; }
        public string typeDescription { get; set; }
        public bool isShared { get; set; }
        public bool isOwnerViewable { get; set; }
        public bool isOwnerEditable { get; set; }
        public string purpose { get; set; }
        public bool isAgentSetting { get; set; }
        public string tenantDefaultValue { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class ContactPropertyDefinitionsList {
        public string propertyID { get; set; }
        public string name { get; set; }
        public string segmentID { get; set; }
        public string segmentName { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class ContactPropertyDefinitionsTypesList {
        public string name { get; set; }
        public string typeID { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, XmlType(Namespace = "http://zendatra.com/iService")]
    public enum ContactSortColumn {
        NAME,
        NAME_REVERSE,
        COMPANY,
        COMPANY_REVERSE,
        ADDRESS,
        ADDRESS_REVERSE,
        PHONE,
        PHONE_REVERSE,
        EMAIL,
        EMAIL_REVERSE
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class ContactTypesGetByIDResult {
        public string name { get; set; }
        [XmlElement("rightID")] public string[] rightID { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class ContactTypesList {
        public string typeID { get; set; }
        public string name { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class CustomerInfoGetDetailsResult {
        [XmlElement("group")] public PropertyGroup[] group { get; set; }
        [XmlElement("segmentID")] public string[] segmentID { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class CustomerInfoGetSubscriptionsResult {
        [XmlElement("list")] public CustomerInfoSubscriptionList[] list { get; set; }
        [XmlElement("campaign")] public CustomerInfoSubscriptionCampaign[] campaign { get; set; }
        [XmlElement("article")] public CustomerInfoSubscribedArticleList[] article { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class CustomerInfoSearchResult {
        public int resultCount { get; set; }
        public int maxResultCount { get; set; }
        [XmlElement("result")] public CustomerInfoSearchResultList[] result { get; set; }
        public string[] errors { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class CustomerInfoSearchResultList {
        public string contactID { get; set; }
        public string name { get; set; }
        public string companyID { get; set; }
        public string companyName { get; set; }
        public string address { get; set; }
        public string phoneNumber { get; set; }
        public string email { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class CustomerInfoSetDetailsAdvancedParameter {
        public bool setLogins { get; set; }
        [XmlElement("property")] public SetProperty[] property { get; set; }
        [XmlElement("login")] public PropertyLogin[] login { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class CustomerInfoSetDetailsResult {
        public string[] errors { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class CustomerInfoSetSubscriptionsParameter {
        [XmlElement("listID")] public string[] listID { get; set; }
        [XmlElement("optoutID")] public string[] optoutID { get; set; }
        [XmlElement("articleID")] public string[] articleID { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class CustomerInfoSubscribedArticleList {
        public string articleID { get; set; }
        public string topicName { get; set; }
        public string subject { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class CustomerInfoSubscriptionCampaign {
        public string campaignID { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public bool isShownMyAccount { get; set; }
        public bool isOnList { get; set; }
        public bool isOptedOut { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class CustomerInfoSubscriptionList {
        public string listID { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public bool isShownMyAccount { get; set; }
        public bool isOnList { get; set; }
        public bool isOptedOut { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class DepartmentsList {
        public string departmentID { get; set; }
        public string name { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class FindAnswersGetDetailsResult {
        public string interactionID { get; set; }
        public DateTime timeStamp { get; set; }
        public string subject { get; set; }
        public string questionHtml { get; set; }
        public string answerHtml { get; set; }
        public bool isPublic { get; set; }
        public string segmentID { get; set; }
        public string segmentName { get; set; }
        public string topicID { get; set; }
        public string topicName { get; set; }
        public int viewCount { get; set; }
        public float ratingAverage { get; set; }
        public int feedbackCaller { get; set; }
        public int feedbackIPAddress { get; set; }
        public bool isSubscribed { get; set; }
        public string creatorName { get; set; }
        [XmlElement("propertyGroup")] public PropertyGroup[] propertyGroup { get; set; }
        [XmlElement("attachment")] public AttachmentList[] attachment { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class FindAnswersSetDetails {
        public string topicID { get; set; }
        public string subject { get; set; }
        public string questionText { get; set; }
        public string answerText { get; set; }
        public bool isPublic { get; set; }
        public int magic { get; set; }
        public string[] attachments { get; set; }
        [XmlElement("upload")] public AttachmentUpload[] upload { get; set; }
        [XmlElement("property")] public SetProperty[] property { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class FindAnswersTopicList {
        public string name { get; set; }
        public string topicID { get; set; }
        public string parentID { get; set; }
        public int messageCount { get; set; }
        public string segmentID { get; set; }
        public string segmentName { get; set; }
        public string visibility { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class FormsDisplayResult {
        public string body { get; set; }
        public string successRedirectUrl { get; set; }
        public string[] errors { get; set; }
        public string[] errorDetails { get; set; }
        public FormsHeader[] headers { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class FormsHeader {
        public string name { get; set; }
        public string value { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class FormsSubmitResult {
        public bool success { get; set; }
        public KeyValueOfString[] results { get; set; }
        public FormsDisplayResult redisplayData { get; set; }
        public string[] errors { get; set; }
        public string[] errorDetails { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class ForwardExternalAgentInfo {
        public string emailAddress { get; set; }
        public string nameFirst { get; set; }
        public string nameLast { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class InteractionPropertyDefinitionsDeleteEffectResult {
        public int numValuesExisting { get; set; }
        [XmlElement("skill")] public SkillsList[] skill { get; set; }
        [XmlElement("topic")] public TopicsList[] topic { get; set; }
        [XmlElement("filter")] public FiltersList[] filter { get; set; }
        [XmlElement("alert")] public AlertsList[] alert { get; set; }
        [XmlElement("servicelevel")] public ServiceLevelsList[] servicelevel { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class InteractionPropertyDefinitionsGetByIDResult {
        public string segmentID { get; set; }
        public string name { get; set; }
        public string type { get; set; }
        public bool isRequired { get; set; }
        public bool isMultiLine { get; set; }
        public bool allowMultiple { get; set; }
        public bool hasDescriptions { get; set; }
        public string typeDescription { get; set; }
        public bool isShared { get; set; }
        public bool isOwnerViewable { get; set; }
        public bool isOwnerEditable { get; set; }
        public string purpose { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class InteractionPropertyDefinitionsList {
        public string propertyID { get; set; }
        public string name { get; set; }
        public bool shared { get; set; }
        public bool isDate { get; set; }
        public string purpose { get; set; }
        public bool allowMultiple { get; set; }
        public bool hasDescriptions { get; set; }
        public string segmentID { get; set; }
        public string segmentName { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class LoginLoggedInResult {
        public string tenantID { get; set; }
        public bool isLoggedIn { get; set; }
        public string contactID { get; set; }
        public string contactName { get; set; }
        public string styleSheet { get; set; }
        public bool alsoUseDefaultCSS { get; set; }
        public bool isPasswordResetConfigured { get; set; }
        public string spamPolicyUrl { get; set; }
        public string registrationFormID { get; set; }
        public string broadcastMessage { get; set; }
        public bool isAvailable { get; set; }
        public int numChats { get; set; }
        public PropertyLogin[] logins { get; set; }
        public string[] accessRights { get; set; }
        public InteractionList[] chats { get; set; }
        public string[] accessibleSegments { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class MailProcessorAlertsResult {
        public int alertsSentCount { get; set; }
        public string[] errors { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class MailProcessorCampaignsResult {
        public int numRecipients { get; set; }
        public string[] errors { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class MailProcessorGetMailboxResult {
        public int numRead { get; set; }
        public string[] errors { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class MailProcessorMassMailingResult {
        public int numGenerated { get; set; }
        public string[] errors { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class MailProcessorProcessRawMailResult {
        public int successCount { get; set; }
        public int failCount { get; set; }
        public string[] errors { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class MailProcessorSmtpSendResult {
        public int numSent { get; set; }
        public int numFailures { get; set; }
        public string[] errors { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class MassMailingCampaignEvent {
        public string dayOffset { get; set; }
        public string messageID { get; set; }
        public string mailboxID { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class MassMailingCampaignGetByIDResult {
        public string campaignID { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public bool shown { get; set; }
        [XmlElement("segmentID")] public string[] segmentID { get; set; }
        [XmlElement("item")] public MassMailingCampaignEvent[] item { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class MassMailingCampaignList {
        public string campaignID { get; set; }
        public string name { get; set; }
        public string segments { get; set; }
        public bool isShownMyAccount { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class MassMailingLinkClickResult {
        public bool success { get; set; }
        public bool addLinkParams { get; set; }
        public string urlRedirect { get; set; }
        public string[] errors { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class MassMailingListGetByIDResult {
        public string listID { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public bool shown { get; set; }
        [XmlElement("segmentID")] public string[] segmentID { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class MassMailingListList {
        public string listID { get; set; }
        public string name { get; set; }
        public string segments { get; set; }
        public bool isShownMyAccount { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class MassMailingMailingGetByIDResult {
        public string mailingID { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public string listID { get; set; }
        public string messageID { get; set; }
        public string mailboxID { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class MassMailingMessageList {
        public string messageID { get; set; }
        public string name { get; set; }
        public string topicName { get; set; }
        public string segmentID { get; set; }
        public bool isSecure { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class MessageQueueAnswer {
        public bool isMassUpdate { get; set; }
        public string subject { get; set; }
        [XmlElement(IsNullable = true)] public bool? supressSubjectRef { get; set; }
        public string bodyHtml { get; set; }
        [XmlElement(IsNullable = true)] public bool? addQuotedQuestion { get; set; }
        public string note { get; set; }
        public bool setInAllTopics { get; set; }
        public string mailboxID { get; set; }
        public string destEmail { get; set; }
        public string destCC { get; set; }
        public string destBCC { get; set; }
        public string reassignAgentID { get; set; }
        [XmlElement("messageProperty")] public SetProperty[] messageProperty { get; set; }
        [XmlElement("threadProperty")] public SetProperty[] threadProperty { get; set; }
        public string notificationID { get; set; }
        [XmlElement(IsNullable = true)] public bool? expectReply { get; set; }
        [XmlElement(IsNullable = true)] public bool? leaveOpen { get; set; }
        public string changeTopicID { get; set; }
        public string forwardSegmentID { get; set; }
        public string forwardMailboxID { get; set; }
        public string forwardExternalAddress { get; set; }
        public MessageQueueAnswerAction action { get; set; }
        public string[] attachments { get; set; }
        [XmlElement("upload")] public AttachmentUpload[] upload { get; set; }
        [XmlElement("answerProperty")] public SetProperty[] answerProperty { get; set; }
        public string agentEmailAddress { get; set; }
        public string agentFirstName { get; set; }
        public string agentLastName { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, XmlType(Namespace = "http://zendatra.com/iService")]
    public enum MessageQueueAnswerAction {
        NOSEND,
        NOSEND_MAKE_NOTE_PRIVATE,
        NOSEND_MAKE_NOTE_PUBLIC,
        NOSEND_SAVE_RESOLVE,
        SEND_LEAVE_OPEN,
        SEND_RESOLVE,
        SEND_RESOLVE_EXPECT_REPLY,
        RESOLVE_RESPONSE_IN_MYACCOUNT_SEND_NOTIFY,
        RESOLVE_RESPONSE_IN_MYACCOUNT_SEND_NOTIFY_EXPECT_REPLY,
        UNQUEUE,
        UNQUEUE_REASSIGN,
        FORWARD_TO_SEGMENT,
        FORWARD_EXTERNAL,
        CHANGE_TOPIC,
        MARK_AS_SPAM,
        CHECK_FINALIZED_TEXT,
        CHECK_FINALIZED_HTML,
        QA_REJECT
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class Property {
        public string propertyID { get; set; }
        public string name { get; set; }
        public bool isDate { get; set; }
        public bool isDatetime { get; set; }
        public bool isInteger { get; set; }
        public bool isNumber { get; set; }
        public bool allowMultiple { get; set; }
        public bool hasDescriptions { get; set; }
        public bool isMultiLine { get; set; }
        public bool isReadOnly { get; set; }
        public bool isRequired { get; set; }
        [XmlElement("value")] public PropertyValue[] value { get; set; }
        [XmlElement("valueChoice")] public string[] valueChoice { get; set; }
        [XmlElement("descriptionChoice")] public string[] descriptionChoice { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class PropertyGroup {
        public string name { get; set; }
        [XmlElement("login")] public PropertyLogin[] login { get; set; }
        public bool canModifyLogins { get; set; }
        [XmlElement("property")] public Property[] property { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class PropertyLogin {
        public string name { get; set; }
        public string type { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class SearchAdvancedParameter {
        [XmlElement(IsNullable = true)] public DateTime? timeStart { get; set; }
        [XmlElement(IsNullable = true)] public DateTime? timeEnd { get; set; }
        public string timeStartUtc { get; set; }
        public string timeEndUtc { get; set; }
        [XmlElement("group")] public SearchGroup[] group { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class SearchFieldList {
        public string fieldID { get; set; }
        public string name { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class SearchGroup {
        public bool disregard { get; set; }
        [XmlElement("field")] public SearchParameterField[] field { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class SearchParameterField {
        public string where { get; set; }
        public string fieldID { get; set; }
        public string searchString { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class SegmentsGetByIDResult {
        public string name { get; set; }
        public string description { get; set; }
        public string parentID { get; set; }
        public bool isStandard { get; set; }
        public string servicelevelID { get; set; }
        public bool queueAllSameContact { get; set; }
        public string mailboxID { get; set; }
        public string responseIDAck { get; set; }
        public string responseIDNotify { get; set; }
        public string responseIDCreate { get; set; }
        public string responseIDArticle { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class ServiceLevelsDeleteEffectResult {
        [XmlElement("topic")] public TopicsList[] topic { get; set; }
        [XmlElement("segment")] public SegmentsList[] segment { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class ServiceLevelsGetByIDResult {
        public string name { get; set; }
        public int minutes { get; set; }
        public string intPropertyID { get; set; }
        public string intPropertyValue { get; set; }
        public string contactPropertyID { get; set; }
        public string contactPropertyValue { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class ServiceLevelsList {
        public string serviceLevelID { get; set; }
        public string name { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class SkillsDeleteEffectResult {
        [XmlElement("topic")] public TopicsList[] topic { get; set; }
        [XmlElement("agent")] public AgentsList[] agent { get; set; }
        [XmlElement("department")] public DepartmentsList[] department { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class SkillsGetByIDResult {
        public string name { get; set; }
        public string propertyID { get; set; }
        public string propertyValue { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class SkillsList {
        public string skillID { get; set; }
        public string name { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class SmtpOutDelayResult {
        public bool success { get; set; }
        public DateTime sendTime { get; set; }
        public string[] errors { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class SmtpOutList {
        public string messageID { get; set; }
        public bool isDeleted { get; set; }
        public string interactionID { get; set; }
        public string contactID { get; set; }
        public string to { get; set; }
        public string subject { get; set; }
        [XmlElement(IsNullable = true)] public DateTime? intended { get; set; }
        public string intendedUtc { get; set; }
        [XmlElement(IsNullable = true)] public DateTime? when { get; set; }
        public string whenUtc { get; set; }
        public int numberErrors { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class SmtpOutPendingResult {
        public int resultCount { get; set; }
        public int pageNumber { get; set; }
        [XmlElement(IsNullable = true)] public DateTime? lastProcessing { get; set; }
        public string lastProcessingUtc { get; set; }
        [XmlElement("message")] public SmtpOutList[] message { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class StockResponsesList {
        public string stockResponseID { get; set; }
        public string name { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, XmlType(Namespace = "http://zendatra.com/iService")]
    public enum ThreadSortColumn {
        SUBJECT,
        SUBJECT_REVERSE,
        FROM,
        FROM_REVERSE,
        EMAIL,
        EMAIL_REVERSE,
        DATE,
        DATE_REVERSE,
        OPERATOR,
        OPERATOR_REVERSE,
        TOPIC,
        TOPIC_REVERSE,
        RATING,
        RATING_REVERSE,
        COUNT,
        COUNT_REVERSE
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class KeyValueOfString {
        [XmlAttribute] public string key { get; set; }
        [XmlText] public string Value { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    [XmlRoot(Namespace = "http://zendatra.com/iService", IsNullable = false)]
    public partial class SessionID : System.Web.Services.Protocols.SoapHeader {
        public string sessionGuid { get; set; }
        [XmlAnyAttribute] public System.Xml.XmlAttribute[] AnyAttr { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    [XmlRoot(Namespace = "http://zendatra.com/iService", IsNullable = false)]
    public partial class UserSpecifiedDomainURL : System.Web.Services.Protocols.SoapHeader {
        public string url { get; set; }
        [XmlAnyAttribute] public System.Xml.XmlAttribute[] AnyAttr { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class LoginContactResult : BoolWithErrorsResult { }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class InteractionHistoryGetThreadsResult {
        [XmlElement("thread")] public InteractionHistoryInteraction[] thread { get; set; }
        public int totalCount { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class MessageQueueSuperviseTopicList {
        public string topicID { get; set; }
        public string name { get; set; }
        public string parentID { get; set; }
        public string segmentID { get; set; }
        public string visibility { get; set; }
        public int messageCount { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class MessageQueueSuperviseListResult {
        public MessageSearchResultList[] interactions { get; set; }
        public int totalCount { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class SearchParameter {
        public SearchParameterField[] fields { get; set; }
        public bool isAndNotOr { get; set; }
        [XmlElement(IsNullable = true)] public DateTime? timeStart { get; set; }
        [XmlElement(IsNullable = true)] public DateTime? timeEnd { get; set; }
    }

    public partial class FiltersGetByIDResult {
        public string segmentID { get; set; }
        public bool isGroup { get; set; }
        public bool runAllChildren { get; set; }
        public string[] childIDs { get; set; }
    }

    public partial class AlertsGetByIDResult {
        public int ageMinutes { get; set; }
        [XmlElement("topicID")] public string[] topicID { get; set; }
    }

    public partial class ActionsActionAdminAutoresponses {
        public string notificationIDField { get; set; }
    }
}
