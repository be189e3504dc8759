using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace SampleProxy.iService {

    public partial class ActionsActionStep {
        public ActionsActionAdminFilters adminFilters { get; set; }
        public ActionsActionProcesses processes { get; set; }
        public ActionsActionAdminAlerts adminAlerts { get; set; }
        public ActionsActionAdminSmtpOut adminSmtpOut { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class ActionsActionAdminAlerts {
        public string mode { get; set; }
        public string alertIDField { get; set; }
        public string detailsField { get; set; }
        public string resultName { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class ActionsActionAdminDepartments {
        public string mode { get; set; }
        public string departmentIDField { get; set; }
        public string detailsField { get; set; }
        public string resultName { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class ActionsActionAdminFilters {
        public string mode { get; set; }
        public string filterIDField { get; set; }
        public string detailsField { get; set; }
        public string resultName { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class ActionsActionAdminForms {
        public string accessRight { get; set; }
        public string mode { get; set; }
        public string formIDField { get; set; }
        public string detailsField { get; set; }
        public string resultName { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class ActionsActionAdminLists {
        public string mode { get; set; }
        public string listIDField { get; set; }
        public string detailsField { get; set; }
        public string resultName { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class ActionsActionAdminMassCriterias {
        public string mode { get; set; }
        public string masscriteriaIDField { get; set; }
        public string detailsField { get; set; }
        public string resultName { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class ActionsActionAdminOpenID {
        public string detailsField { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class ActionsActionAdminSkills {
        public string mode { get; set; }
        public string skillIDField { get; set; }
        public string detailsField { get; set; }
        public string resultName { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class ActionsActionAdminSmtpOut {
        public string mode { get; set; }
        public string messageIDField { get; set; }
        public string minutesField { get; set; }
        public string resultName { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class ActionsActionAdminStockResponses {
        public string mode { get; set; }
        public string stockIDField { get; set; }
        public string detailsField { get; set; }
        public string resultName { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class ActionsActionAdminUsertypes {
        public string mode { get; set; }
        public string usertypeIDField { get; set; }
        public string detailsField { get; set; }
        public string replaceTypeIDField { get; set; }
        public string resultName { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class ActionsActionAdminWebsites {
        public string accessRight { get; set; }
        public string mode { get; set; }
        public string websiteIDField { get; set; }
        public string detailsField { get; set; }
        public string resultName { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class ActionsActionAgentEmail {
        public string fullDetails { get; set; }
        public string groupName { get; set; }
        public string parentID { get; set; }
        public bool isSecure { get; set; }
        public bool addSubjectRefNum { get; set; }
        public bool expectingResponse { get; set; }
        public string notificationID { get; set; }
        public string mailboxID { get; set; }
        public string contactID { get; set; }
        public string emailAddress { get; set; }
        public string cc { get; set; }
        public string bcc { get; set; }
        public string topicID { get; set; }
        public string subject { get; set; }
        public string bodyHtml { get; set; }
        public bool onlyPlain { get; set; }
        public string note { get; set; }
        public string resultName { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class ActionsActionCaptchaVerify {
        public string secretKey { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class ActionsActionChangeTopic {
        public string segmentID { get; set; }
        public string topicID { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class ActionsActionChatCreate {
        public string groupName { get; set; }
        public string contactID { get; set; }
        public string topicID { get; set; }
        public string subject { get; set; }
        public string bodyHtml { get; set; }
        public string resultIDName { get; set; }
        public string resultGuidName { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class ActionsActionChatEnd {
        public string chatGuid { get; set; }
        public string interactionID { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class ActionsActionChatForward {
        public string interactionID { get; set; }
        public string mode { get; set; }
        public string assignToID { get; set; }
        public string topicID { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class ActionsActionChatGetNext {
        public string resultName { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class ActionsActionChatKeepAlive {
        public string chatGuid { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class ActionsActionChatSend {
        public string chatGuid { get; set; }
        public string interactionID { get; set; }
        public string messageHtml { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class ActionsActionChatToggleAvailability {
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class ActionsActionConfigurationSave {
        public string itemsField { get; set; }
        public string applicationField { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class ActionsActionContactFindCreate {
        public string groupName { get; set; }
        public string emailSearch { get; set; }
        public string idSearch { get; set; }
        public bool ignoreBlankFields { get; set; }
        public bool validateEmail { get; set; }
        public string propertiesField { get; set; }
        public string resultName { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class ActionsActionCustomerInfoDetails {
        public string contactID { get; set; }
        public string detailsField { get; set; }
        public string membershipField { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class ActionsActionCustomerInfoSubscriptions {
        public string contactID { get; set; }
        public string subscriptionsField { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class ActionsActionCustomerStatusSet {
        public string interactionIDsField { get; set; }
        public string name { get; set; }
        public string value { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class ActionsActionFindAnswerCreate {
        public string detailsField { get; set; }
        public string resultName { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class ActionsActionFindAnswerDelete {
        public string articleID { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class ActionsActionFindAnswerFeedback {
        public string articleID { get; set; }
        public string rating { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class ActionsActionFindAnswerModify {
        public string articleID { get; set; }
        public string detailsField { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class ActionsActionFindAnswerSendNotification {
        public string articleID { get; set; }
        public string resultName { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class ActionsActionFindAnswerSubscribe {
        public string articleID { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class ActionsActionInteractionDelete {
        public string interactionID { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class ActionsActionMailingsend {
        public string mode { get; set; }
        public string mailingID { get; set; }
        public string detailsField { get; set; }
        public string resultName { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class ActionsActionMessageQueueGetNext {
        public string resultName { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class ActionsActionMyAccountDetails {
        public string detailsField { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class ActionsActionMyAccountSubscriptions {
        public string subscriptionsField { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class ActionsActionPasswordResetConfirm {
        public string confirmGuid { get; set; }
        public string newPassword { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class ActionsActionPasswordResetSend {
        public string emailAddress { get; set; }
        public string resetUrl { get; set; }
    }

    [GeneratedCode("System.Xml", "4.8.4084.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace = "http://zendatra.com/iService")]
    public partial class ActionsActionProcesses {
        public string itemsField { get; set; }
    }
}
