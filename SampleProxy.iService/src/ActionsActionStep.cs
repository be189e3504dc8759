namespace SampleProxy.iService {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zendatra.com/iService")]
    public partial class ActionsActionStep {
        
        private ActionsActionAdminContactProperties adminContactPropertiesField;
        
        private ActionsActionAdminInteractionProperties adminInteractionPropertiesField;
        
        private ActionsActionAdminServiceLevels adminServiceLevelsField;
        
        private ActionsActionAdminAutoresponses adminAutoresponsesField;
        
        private ActionsActionAdminTopics adminTopicsField;
        
        private ActionsActionAdminMailboxes adminMailboxesField;
        
        private ActionsActionAdminAgents adminAgentsField;
        
        private ActionsActionAdminSegments adminSegmentsField;
        
        private ActionsActionAdminSubscriptions adminSubscriptionsField;
        
        private ActionsActionAdminMassMessages adminMassMessagesField;
        
        private ActionsActionAdminMassCampaigns adminMassCampaignsField;
        
        private ActionsActionAdminMassMailings adminMassMailingsField;
        
        private ActionsActionAdminMassLists adminMassListsField;
        
        private ActionsActionAdminMassCriterias adminMassCriteriasField;
        
        private ActionsActionAdminDepartments adminDepartmentsField;
        
        private ActionsActionAdminSkills adminSkillsField;
        
        private ActionsActionAdminStockResponses adminStockResponsesField;
        
        private ActionsActionAdminOpenID adminOpenIDField;
        
        private ActionsActionAdminLists adminListsField;
        
        private ActionsActionAdminUsertypes adminUsertypesField;
        
        private ActionsActionAdminWebsites adminWebsitesField;
        
        private ActionsActionAdminForms adminFormsField;
        
        private ActionsActionConfigurationSave configurationSaveField;
        
        private ActionsActionFindAnswerSubscribe findAnswerSubscribeField;
        
        private ActionsActionFindAnswerFeedback findAnswerFeedbackField;
        
        private ActionsActionFindAnswerCreate findAnswerCreateField;
        
        private ActionsActionFindAnswerModify findAnswerModifyField;
        
        private ActionsActionFindAnswerSendNotification findAnswerSendNotificationField;
        
        private ActionsActionFindAnswerDelete findAnswerDeleteField;
        
        private ActionsActionCustomerStatusSet customerStatusSetField;
        
        private ActionsActionInteractionDelete interactionDeleteField;
        
        private ActionsActionMailingsend mailingsendField;
        
        private ActionsActionCaptchaVerify captchaVerifyField;
        
        private ActionsActionCustomerInfoDetails customerInfoDetailsField;
        
        private ActionsActionCustomerInfoSubscriptions customerInfoSubscriptionsField;
        
        private ActionsActionMyAccountSubscriptions myAccountSubscriptionsField;
        
        private ActionsActionMyAccountDetails myAccountDetailsField;
        
        private ActionsActionPasswordResetSend passwordResetSendField;
        
        private ActionsActionPasswordResetConfirm passwordResetConfirmField;
        
        private ActionsActionAgentEmail agentEmailField;
        
        private ActionsActionChangeTopic changeTopicField;
        
        private ActionsActionContactFindCreate contactFindCreateField;
        
        private ActionsActionChatToggleAvailability chatToggleAvailabilityField;
        
        private ActionsActionChatGetNext chatGetNextField;
        
        private ActionsActionChatCreate chatCreateField;
        
        private ActionsActionChatKeepAlive chatKeepAliveField;
        
        private ActionsActionChatSend chatSendField;
        
        private ActionsActionChatEnd chatEndField;
        
        private ActionsActionChatForward chatForwardField;
        
        private ActionsActionMessageQueueGetNext messageQueueGetNextField;
        
        private ActionsActionMessageQueueGetApprove messageQueueGetApproveField;
        
        private ActionsActionMessageQueueSaveResolve messageQueueSaveResolveField;
        
        private ActionsActionMessageQueueUnqueue messageQueueUnqueueField;
        
        private ActionsActionMessageQueueQAReject messageQueueQARejectField;
        
        private ActionsActionMessageQueueChangeTopic messageQueueChangeTopicField;
        
        private ActionsActionMessageQueueMarkSpam messageQueueMarkSpamField;
        
        private ActionsActionMessageQueueSaveDraft messageQueueSaveDraftField;
        
        private ActionsActionMessageQueueAssign messageQueueAssignField;
        
        private ActionsActionMessageQueueChangeSegment messageQueueChangeSegmentField;
        
        private ActionsActionMessageQueueForwardExternal messageQueueForwardExternalField;
        
        private ActionsActionMessageQueueSaveNote messageQueueSaveNoteField;
        
        private ActionsActionMessageQueueSend messageQueueSendField;
        
        private ActionsActionLogout logoutField;
        
        private ActionsActionRegister registerField;
        
        private ActionsActionLoginOpenID loginOpenIDField;
        
        private ActionsActionFilter filterField;
        
        private ActionsActionForwardExternal forwardExternalField;
        
        private ActionsActionInteractionPropertySet interactionPropertySetField;
        
        private ActionsActionInteractionHistoryProperties interactionHistoryPropertiesField;
        
        private ActionsActionInteractionResolve interactionResolveField;
        
        private ActionsActionInteractionSetParent interactionSetParentField;
        
        private ActionsActionNote noteField;
        
        private ActionsActionRoundRobin roundRobinField;
        
        private ActionsActionSelectAgents selectAgentsField;
        
        private ActionsActionSendAutoResponse sendAutoResponseField;
        
        private ActionsActionTicket ticketField;
        
        public ActionsActionAdminContactProperties adminContactProperties {
            get {
                return this.adminContactPropertiesField;
            }
            set {
                this.adminContactPropertiesField = value;
            }
        }
        
        public ActionsActionAdminInteractionProperties adminInteractionProperties {
            get {
                return this.adminInteractionPropertiesField;
            }
            set {
                this.adminInteractionPropertiesField = value;
            }
        }
        
        public ActionsActionAdminServiceLevels adminServiceLevels {
            get {
                return this.adminServiceLevelsField;
            }
            set {
                this.adminServiceLevelsField = value;
            }
        }
        
        public ActionsActionAdminAutoresponses adminAutoresponses {
            get {
                return this.adminAutoresponsesField;
            }
            set {
                this.adminAutoresponsesField = value;
            }
        }
        
        public ActionsActionAdminTopics adminTopics {
            get {
                return this.adminTopicsField;
            }
            set {
                this.adminTopicsField = value;
            }
        }
        
        public ActionsActionAdminMailboxes adminMailboxes {
            get {
                return this.adminMailboxesField;
            }
            set {
                this.adminMailboxesField = value;
            }
        }
        
        public ActionsActionAdminAgents adminAgents {
            get {
                return this.adminAgentsField;
            }
            set {
                this.adminAgentsField = value;
            }
        }
        
        public ActionsActionAdminSegments adminSegments {
            get {
                return this.adminSegmentsField;
            }
            set {
                this.adminSegmentsField = value;
            }
        }
        
        public ActionsActionAdminSubscriptions adminSubscriptions {
            get {
                return this.adminSubscriptionsField;
            }
            set {
                this.adminSubscriptionsField = value;
            }
        }
        
        public ActionsActionAdminMassMessages adminMassMessages {
            get {
                return this.adminMassMessagesField;
            }
            set {
                this.adminMassMessagesField = value;
            }
        }
        
        public ActionsActionAdminMassCampaigns adminMassCampaigns {
            get {
                return this.adminMassCampaignsField;
            }
            set {
                this.adminMassCampaignsField = value;
            }
        }
        
        public ActionsActionAdminMassMailings adminMassMailings {
            get {
                return this.adminMassMailingsField;
            }
            set {
                this.adminMassMailingsField = value;
            }
        }
        
        public ActionsActionAdminMassLists adminMassLists {
            get {
                return this.adminMassListsField;
            }
            set {
                this.adminMassListsField = value;
            }
        }
        
        public ActionsActionAdminMassCriterias adminMassCriterias {
            get {
                return this.adminMassCriteriasField;
            }
            set {
                this.adminMassCriteriasField = value;
            }
        }
        
        public ActionsActionAdminDepartments adminDepartments {
            get {
                return this.adminDepartmentsField;
            }
            set {
                this.adminDepartmentsField = value;
            }
        }
        
        public ActionsActionAdminSkills adminSkills {
            get {
                return this.adminSkillsField;
            }
            set {
                this.adminSkillsField = value;
            }
        }
        
        public ActionsActionAdminStockResponses adminStockResponses {
            get {
                return this.adminStockResponsesField;
            }
            set {
                this.adminStockResponsesField = value;
            }
        }
        
        public ActionsActionAdminOpenID adminOpenID {
            get {
                return this.adminOpenIDField;
            }
            set {
                this.adminOpenIDField = value;
            }
        }
        
        public ActionsActionAdminLists adminLists {
            get {
                return this.adminListsField;
            }
            set {
                this.adminListsField = value;
            }
        }
        
        public ActionsActionAdminUsertypes adminUsertypes {
            get {
                return this.adminUsertypesField;
            }
            set {
                this.adminUsertypesField = value;
            }
        }
        
        public ActionsActionAdminWebsites adminWebsites {
            get {
                return this.adminWebsitesField;
            }
            set {
                this.adminWebsitesField = value;
            }
        }
        
        public ActionsActionAdminForms adminForms {
            get {
                return this.adminFormsField;
            }
            set {
                this.adminFormsField = value;
            }
        }
        
        public ActionsActionConfigurationSave configurationSave {
            get {
                return this.configurationSaveField;
            }
            set {
                this.configurationSaveField = value;
            }
        }
        
        public ActionsActionFindAnswerSubscribe findAnswerSubscribe {
            get {
                return this.findAnswerSubscribeField;
            }
            set {
                this.findAnswerSubscribeField = value;
            }
        }
        
        public ActionsActionFindAnswerFeedback findAnswerFeedback {
            get {
                return this.findAnswerFeedbackField;
            }
            set {
                this.findAnswerFeedbackField = value;
            }
        }
        
        public ActionsActionFindAnswerCreate findAnswerCreate {
            get {
                return this.findAnswerCreateField;
            }
            set {
                this.findAnswerCreateField = value;
            }
        }
        
        public ActionsActionFindAnswerModify findAnswerModify {
            get {
                return this.findAnswerModifyField;
            }
            set {
                this.findAnswerModifyField = value;
            }
        }
        
        public ActionsActionFindAnswerSendNotification findAnswerSendNotification {
            get {
                return this.findAnswerSendNotificationField;
            }
            set {
                this.findAnswerSendNotificationField = value;
            }
        }
        
        public ActionsActionFindAnswerDelete findAnswerDelete {
            get {
                return this.findAnswerDeleteField;
            }
            set {
                this.findAnswerDeleteField = value;
            }
        }
        
        public ActionsActionCustomerStatusSet customerStatusSet {
            get {
                return this.customerStatusSetField;
            }
            set {
                this.customerStatusSetField = value;
            }
        }
        
        public ActionsActionInteractionDelete interactionDelete {
            get {
                return this.interactionDeleteField;
            }
            set {
                this.interactionDeleteField = value;
            }
        }
        
        public ActionsActionMailingsend mailingsend {
            get {
                return this.mailingsendField;
            }
            set {
                this.mailingsendField = value;
            }
        }
        
        public ActionsActionCaptchaVerify captchaVerify {
            get {
                return this.captchaVerifyField;
            }
            set {
                this.captchaVerifyField = value;
            }
        }
        
        public ActionsActionCustomerInfoDetails customerInfoDetails {
            get {
                return this.customerInfoDetailsField;
            }
            set {
                this.customerInfoDetailsField = value;
            }
        }
        
        public ActionsActionCustomerInfoSubscriptions customerInfoSubscriptions {
            get {
                return this.customerInfoSubscriptionsField;
            }
            set {
                this.customerInfoSubscriptionsField = value;
            }
        }
        
        public ActionsActionMyAccountSubscriptions myAccountSubscriptions {
            get {
                return this.myAccountSubscriptionsField;
            }
            set {
                this.myAccountSubscriptionsField = value;
            }
        }
        
        public ActionsActionMyAccountDetails myAccountDetails {
            get {
                return this.myAccountDetailsField;
            }
            set {
                this.myAccountDetailsField = value;
            }
        }
        
        public ActionsActionPasswordResetSend passwordResetSend {
            get {
                return this.passwordResetSendField;
            }
            set {
                this.passwordResetSendField = value;
            }
        }
        
        public ActionsActionPasswordResetConfirm passwordResetConfirm {
            get {
                return this.passwordResetConfirmField;
            }
            set {
                this.passwordResetConfirmField = value;
            }
        }
        
        public ActionsActionAgentEmail agentEmail {
            get {
                return this.agentEmailField;
            }
            set {
                this.agentEmailField = value;
            }
        }
        
        public ActionsActionChangeTopic changeTopic {
            get {
                return this.changeTopicField;
            }
            set {
                this.changeTopicField = value;
            }
        }
        
        public ActionsActionContactFindCreate contactFindCreate {
            get {
                return this.contactFindCreateField;
            }
            set {
                this.contactFindCreateField = value;
            }
        }
        
        public ActionsActionChatToggleAvailability chatToggleAvailability {
            get {
                return this.chatToggleAvailabilityField;
            }
            set {
                this.chatToggleAvailabilityField = value;
            }
        }
        
        public ActionsActionChatGetNext chatGetNext {
            get {
                return this.chatGetNextField;
            }
            set {
                this.chatGetNextField = value;
            }
        }
        
        public ActionsActionChatCreate chatCreate {
            get {
                return this.chatCreateField;
            }
            set {
                this.chatCreateField = value;
            }
        }
        
        public ActionsActionChatKeepAlive chatKeepAlive {
            get {
                return this.chatKeepAliveField;
            }
            set {
                this.chatKeepAliveField = value;
            }
        }
        
        public ActionsActionChatSend chatSend {
            get {
                return this.chatSendField;
            }
            set {
                this.chatSendField = value;
            }
        }
        
        public ActionsActionChatEnd chatEnd {
            get {
                return this.chatEndField;
            }
            set {
                this.chatEndField = value;
            }
        }
        
        public ActionsActionChatForward chatForward {
            get {
                return this.chatForwardField;
            }
            set {
                this.chatForwardField = value;
            }
        }
        
        public ActionsActionMessageQueueGetNext messageQueueGetNext {
            get {
                return this.messageQueueGetNextField;
            }
            set {
                this.messageQueueGetNextField = value;
            }
        }
        
        public ActionsActionMessageQueueGetApprove messageQueueGetApprove {
            get {
                return this.messageQueueGetApproveField;
            }
            set {
                this.messageQueueGetApproveField = value;
            }
        }
        
        public ActionsActionMessageQueueSaveResolve messageQueueSaveResolve {
            get {
                return this.messageQueueSaveResolveField;
            }
            set {
                this.messageQueueSaveResolveField = value;
            }
        }
        
        public ActionsActionMessageQueueUnqueue messageQueueUnqueue {
            get {
                return this.messageQueueUnqueueField;
            }
            set {
                this.messageQueueUnqueueField = value;
            }
        }
        
        public ActionsActionMessageQueueQAReject messageQueueQAReject {
            get {
                return this.messageQueueQARejectField;
            }
            set {
                this.messageQueueQARejectField = value;
            }
        }
        
        public ActionsActionMessageQueueChangeTopic messageQueueChangeTopic {
            get {
                return this.messageQueueChangeTopicField;
            }
            set {
                this.messageQueueChangeTopicField = value;
            }
        }
        
        public ActionsActionMessageQueueMarkSpam messageQueueMarkSpam {
            get {
                return this.messageQueueMarkSpamField;
            }
            set {
                this.messageQueueMarkSpamField = value;
            }
        }
        
        public ActionsActionMessageQueueSaveDraft messageQueueSaveDraft {
            get {
                return this.messageQueueSaveDraftField;
            }
            set {
                this.messageQueueSaveDraftField = value;
            }
        }
        
        public ActionsActionMessageQueueAssign messageQueueAssign {
            get {
                return this.messageQueueAssignField;
            }
            set {
                this.messageQueueAssignField = value;
            }
        }
        
        public ActionsActionMessageQueueChangeSegment messageQueueChangeSegment {
            get {
                return this.messageQueueChangeSegmentField;
            }
            set {
                this.messageQueueChangeSegmentField = value;
            }
        }
        
        public ActionsActionMessageQueueForwardExternal messageQueueForwardExternal {
            get {
                return this.messageQueueForwardExternalField;
            }
            set {
                this.messageQueueForwardExternalField = value;
            }
        }
        
        public ActionsActionMessageQueueSaveNote messageQueueSaveNote {
            get {
                return this.messageQueueSaveNoteField;
            }
            set {
                this.messageQueueSaveNoteField = value;
            }
        }
        
        public ActionsActionMessageQueueSend messageQueueSend {
            get {
                return this.messageQueueSendField;
            }
            set {
                this.messageQueueSendField = value;
            }
        }
        
        public ActionsActionLogout logout {
            get {
                return this.logoutField;
            }
            set {
                this.logoutField = value;
            }
        }
        
        public ActionsActionRegister register {
            get {
                return this.registerField;
            }
            set {
                this.registerField = value;
            }
        }
        
        public ActionsActionLoginOpenID loginOpenID {
            get {
                return this.loginOpenIDField;
            }
            set {
                this.loginOpenIDField = value;
            }
        }
        
        public ActionsActionFilter filter {
            get {
                return this.filterField;
            }
            set {
                this.filterField = value;
            }
        }
        
        public ActionsActionForwardExternal forwardExternal {
            get {
                return this.forwardExternalField;
            }
            set {
                this.forwardExternalField = value;
            }
        }
        
        public ActionsActionInteractionPropertySet interactionPropertySet {
            get {
                return this.interactionPropertySetField;
            }
            set {
                this.interactionPropertySetField = value;
            }
        }
        
        public ActionsActionInteractionHistoryProperties interactionHistoryProperties {
            get {
                return this.interactionHistoryPropertiesField;
            }
            set {
                this.interactionHistoryPropertiesField = value;
            }
        }
        
        public ActionsActionInteractionResolve interactionResolve {
            get {
                return this.interactionResolveField;
            }
            set {
                this.interactionResolveField = value;
            }
        }
        
        public ActionsActionInteractionSetParent interactionSetParent {
            get {
                return this.interactionSetParentField;
            }
            set {
                this.interactionSetParentField = value;
            }
        }
        
        public ActionsActionNote note {
            get {
                return this.noteField;
            }
            set {
                this.noteField = value;
            }
        }
        
        public ActionsActionRoundRobin roundRobin {
            get {
                return this.roundRobinField;
            }
            set {
                this.roundRobinField = value;
            }
        }
        
        public ActionsActionSelectAgents selectAgents {
            get {
                return this.selectAgentsField;
            }
            set {
                this.selectAgentsField = value;
            }
        }
        
        public ActionsActionSendAutoResponse sendAutoResponse {
            get {
                return this.sendAutoResponseField;
            }
            set {
                this.sendAutoResponseField = value;
            }
        }
        
        public ActionsActionTicket ticket {
            get {
                return this.ticketField;
            }
            set {
                this.ticketField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zendatra.com/iService")]
    public partial class ActionsActionAdminContactProperties {
        
        private string modeField;
        
        private string definitionIDFieldField;
        
        private string detailsFieldField;
        
        private string resultNameField;
        
        public string mode {
            get {
                return this.modeField;
            }
            set {
                this.modeField = value;
            }
        }
        
        public string definitionIDField {
            get {
                return this.definitionIDFieldField;
            }
            set {
                this.definitionIDFieldField = value;
            }
        }
        
        public string detailsField {
            get {
                return this.detailsFieldField;
            }
            set {
                this.detailsFieldField = value;
            }
        }
        
        public string resultName {
            get {
                return this.resultNameField;
            }
            set {
                this.resultNameField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zendatra.com/iService")]
    public partial class ActionsActionAdminInteractionProperties {
        
        private string modeField;
        
        private string definitionIDFieldField;
        
        private string detailsFieldField;
        
        private string resultNameField;
        
        public string mode {
            get {
                return this.modeField;
            }
            set {
                this.modeField = value;
            }
        }
        
        public string definitionIDField {
            get {
                return this.definitionIDFieldField;
            }
            set {
                this.definitionIDFieldField = value;
            }
        }
        
        public string detailsField {
            get {
                return this.detailsFieldField;
            }
            set {
                this.detailsFieldField = value;
            }
        }
        
        public string resultName {
            get {
                return this.resultNameField;
            }
            set {
                this.resultNameField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zendatra.com/iService")]
    public partial class ActionsActionAdminServiceLevels {
        
        private string modeField;
        
        private string servicelevelIDFieldField;
        
        private string detailsFieldField;
        
        private string resultNameField;
        
        public string mode {
            get {
                return this.modeField;
            }
            set {
                this.modeField = value;
            }
        }
        
        public string servicelevelIDField {
            get {
                return this.servicelevelIDFieldField;
            }
            set {
                this.servicelevelIDFieldField = value;
            }
        }
        
        public string detailsField {
            get {
                return this.detailsFieldField;
            }
            set {
                this.detailsFieldField = value;
            }
        }
        
        public string resultName {
            get {
                return this.resultNameField;
            }
            set {
                this.resultNameField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zendatra.com/iService")]
    public partial class ActionsActionAdminAutoresponses {
        
        private string modeField;
        
        private string responseIDFieldField;
        
        private string detailsFieldField;
        
        private string resultNameField;
        
        public string mode {
            get {
                return this.modeField;
            }
            set {
                this.modeField = value;
            }
        }
        
        public string responseIDField {
            get {
                return this.responseIDFieldField;
            }
            set {
                this.responseIDFieldField = value;
            }
        }
        
        public string detailsField {
            get {
                return this.detailsFieldField;
            }
            set {
                this.detailsFieldField = value;
            }
        }
        
        public string resultName {
            get {
                return this.resultNameField;
            }
            set {
                this.resultNameField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zendatra.com/iService")]
    public partial class ActionsActionAdminTopics {
        
        private string modeField;
        
        private string topicIDFieldField;
        
        private string detailsFieldField;
        
        private string resultNameField;
        
        public string mode {
            get {
                return this.modeField;
            }
            set {
                this.modeField = value;
            }
        }
        
        public string topicIDField {
            get {
                return this.topicIDFieldField;
            }
            set {
                this.topicIDFieldField = value;
            }
        }
        
        public string detailsField {
            get {
                return this.detailsFieldField;
            }
            set {
                this.detailsFieldField = value;
            }
        }
        
        public string resultName {
            get {
                return this.resultNameField;
            }
            set {
                this.resultNameField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zendatra.com/iService")]
    public partial class ActionsActionAdminMailboxes {
        
        private string modeField;
        
        private string mailboxIDFieldField;
        
        private string detailsFieldField;
        
        private string resultNameField;
        
        public string mode {
            get {
                return this.modeField;
            }
            set {
                this.modeField = value;
            }
        }
        
        public string mailboxIDField {
            get {
                return this.mailboxIDFieldField;
            }
            set {
                this.mailboxIDFieldField = value;
            }
        }
        
        public string detailsField {
            get {
                return this.detailsFieldField;
            }
            set {
                this.detailsFieldField = value;
            }
        }
        
        public string resultName {
            get {
                return this.resultNameField;
            }
            set {
                this.resultNameField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zendatra.com/iService")]
    public partial class ActionsActionAdminAgents {
        
        private string modeField;
        
        private string agentIDFieldField;
        
        private string detailsFieldField;
        
        private string custinfoFieldField;
        
        private string settingsFieldField;
        
        private string resultNameField;
        
        public string mode {
            get {
                return this.modeField;
            }
            set {
                this.modeField = value;
            }
        }
        
        public string agentIDField {
            get {
                return this.agentIDFieldField;
            }
            set {
                this.agentIDFieldField = value;
            }
        }
        
        public string detailsField {
            get {
                return this.detailsFieldField;
            }
            set {
                this.detailsFieldField = value;
            }
        }
        
        public string custinfoField {
            get {
                return this.custinfoFieldField;
            }
            set {
                this.custinfoFieldField = value;
            }
        }
        
        public string settingsField {
            get {
                return this.settingsFieldField;
            }
            set {
                this.settingsFieldField = value;
            }
        }
        
        public string resultName {
            get {
                return this.resultNameField;
            }
            set {
                this.resultNameField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zendatra.com/iService")]
    public partial class ActionsActionAdminSegments {
        
        private string modeField;
        
        private string segmentIDFieldField;
        
        private string detailsFieldField;
        
        private string resultNameField;
        
        public string mode {
            get {
                return this.modeField;
            }
            set {
                this.modeField = value;
            }
        }
        
        public string segmentIDField {
            get {
                return this.segmentIDFieldField;
            }
            set {
                this.segmentIDFieldField = value;
            }
        }
        
        public string detailsField {
            get {
                return this.detailsFieldField;
            }
            set {
                this.detailsFieldField = value;
            }
        }
        
        public string resultName {
            get {
                return this.resultNameField;
            }
            set {
                this.resultNameField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zendatra.com/iService")]
    public partial class ActionsActionAdminSubscriptions {
        
        private string modeField;
        
        private string contactIDsFieldField;
        
        private string masslistIDFieldField;
        
        private string masscampaignIDFieldField;
        
        public string mode {
            get {
                return this.modeField;
            }
            set {
                this.modeField = value;
            }
        }
        
        public string contactIDsField {
            get {
                return this.contactIDsFieldField;
            }
            set {
                this.contactIDsFieldField = value;
            }
        }
        
        public string masslistIDField {
            get {
                return this.masslistIDFieldField;
            }
            set {
                this.masslistIDFieldField = value;
            }
        }
        
        public string masscampaignIDField {
            get {
                return this.masscampaignIDFieldField;
            }
            set {
                this.masscampaignIDFieldField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zendatra.com/iService")]
    public partial class ActionsActionAdminMassMessages {
        
        private string modeField;
        
        private string massmessageIDFieldField;
        
        private string detailsFieldField;
        
        private string resultNameField;
        
        public string mode {
            get {
                return this.modeField;
            }
            set {
                this.modeField = value;
            }
        }
        
        public string massmessageIDField {
            get {
                return this.massmessageIDFieldField;
            }
            set {
                this.massmessageIDFieldField = value;
            }
        }
        
        public string detailsField {
            get {
                return this.detailsFieldField;
            }
            set {
                this.detailsFieldField = value;
            }
        }
        
        public string resultName {
            get {
                return this.resultNameField;
            }
            set {
                this.resultNameField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zendatra.com/iService")]
    public partial class ActionsActionAdminMassCampaigns {
        
        private string modeField;
        
        private string masscampaignIDFieldField;
        
        private string detailsFieldField;
        
        private string resultNameField;
        
        public string mode {
            get {
                return this.modeField;
            }
            set {
                this.modeField = value;
            }
        }
        
        public string masscampaignIDField {
            get {
                return this.masscampaignIDFieldField;
            }
            set {
                this.masscampaignIDFieldField = value;
            }
        }
        
        public string detailsField {
            get {
                return this.detailsFieldField;
            }
            set {
                this.detailsFieldField = value;
            }
        }
        
        public string resultName {
            get {
                return this.resultNameField;
            }
            set {
                this.resultNameField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zendatra.com/iService")]
    public partial class ActionsActionAdminMassMailings {
        
        private string modeField;
        
        private string massmailingIDFieldField;
        
        private string detailsFieldField;
        
        private string resultNameField;
        
        public string mode {
            get {
                return this.modeField;
            }
            set {
                this.modeField = value;
            }
        }
        
        public string massmailingIDField {
            get {
                return this.massmailingIDFieldField;
            }
            set {
                this.massmailingIDFieldField = value;
            }
        }
        
        public string detailsField {
            get {
                return this.detailsFieldField;
            }
            set {
                this.detailsFieldField = value;
            }
        }
        
        public string resultName {
            get {
                return this.resultNameField;
            }
            set {
                this.resultNameField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zendatra.com/iService")]
    public partial class ActionsActionAdminMassLists {
        
        private string modeField;
        
        private string masslistIDFieldField;
        
        private string detailsFieldField;
        
        private string resultNameField;
        
        public string mode {
            get {
                return this.modeField;
            }
            set {
                this.modeField = value;
            }
        }
        
        public string masslistIDField {
            get {
                return this.masslistIDFieldField;
            }
            set {
                this.masslistIDFieldField = value;
            }
        }
        
        public string detailsField {
            get {
                return this.detailsFieldField;
            }
            set {
                this.detailsFieldField = value;
            }
        }
        
        public string resultName {
            get {
                return this.resultNameField;
            }
            set {
                this.resultNameField = value;
            }
        }
    }
}
