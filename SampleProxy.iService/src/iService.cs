namespace SampleProxy.iService {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="iServiceSoap", Namespace="http://zendatra.com/iService")]
    public partial class iService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private SessionID sessionIDValueField;
        
        private UserSpecifiedDomainURL userSpecifiedDomainURLValueField;
        
        private UserSpecifiedHostAddress userSpecifiedHostAddressValueField;

        private System.Threading.SendOrPostCallback MessageQueueAnswerOperationCompleted;
        
        private System.Threading.SendOrPostCallback MessageQueueAnswerMyQueueOperationCompleted;
        
        private System.Threading.SendOrPostCallback MessageQueueSuperviseGetTopicsOperationCompleted;
        
        private System.Threading.SendOrPostCallback MessageQueueSuperviseListOperationCompleted;
        
        private System.Threading.SendOrPostCallback MessageQueueSuperviseGetAgentsOperationCompleted;
        
        private System.Threading.SendOrPostCallback MessageQueueGetStockResponsesOperationCompleted;
        
        private System.Threading.SendOrPostCallback CustomerInfoGetSearchFieldsOperationCompleted;
        
        private System.Threading.SendOrPostCallback CustomerInfoSearchLoginOperationCompleted;
        
        private System.Threading.SendOrPostCallback CustomerInfoSearchOperationCompleted;
        
        private System.Threading.SendOrPostCallback CustomerInfoSearchAdvancedOperationCompleted;
        
        private System.Threading.SendOrPostCallback CustomerInfoGetDetailsOperationCompleted;
        
        private System.Threading.SendOrPostCallback CustomerInfoSetDetailsOperationCompleted;
        
        private System.Threading.SendOrPostCallback CustomerInfoSetDetailsAdvancedOperationCompleted;
        
        private System.Threading.SendOrPostCallback CustomerInfoGetSubscriptionsOperationCompleted;
        
        private System.Threading.SendOrPostCallback CustomerInfoSetSubscriptionsOperationCompleted;
        
        private System.Threading.SendOrPostCallback InteractionHistoryGetThreadsOperationCompleted;
        
        private System.Threading.SendOrPostCallback InteractionHistoryGetThreadAllOperationCompleted;
        
        private System.Threading.SendOrPostCallback InteractionHistoryGetDetailsOperationCompleted;
        
        private System.Threading.SendOrPostCallback InteractionHistoryGetPropertiesOperationCompleted;
        
        private System.Threading.SendOrPostCallback InteractionHistorySetPropertiesOperationCompleted;
        
        private System.Threading.SendOrPostCallback InteractionGetStatusAuditOperationCompleted;
        
        private System.Threading.SendOrPostCallback InteractionHistoryImportOperationCompleted;
        
        private System.Threading.SendOrPostCallback InteractionGetAttachmentOperationCompleted;
        
        private System.Threading.SendOrPostCallback MyAccountGetDetailsOperationCompleted;
        
        private System.Threading.SendOrPostCallback MyAccountSetDetailsOperationCompleted;
        
        private System.Threading.SendOrPostCallback MyAccountSetDetailsAdvancedOperationCompleted;
        
        private System.Threading.SendOrPostCallback MyAccountHistoryGetThreadsOperationCompleted;
        
        private System.Threading.SendOrPostCallback MyAccountHistoryGetThreadAllOperationCompleted;
        
        private System.Threading.SendOrPostCallback MyAccountHistoryGetDetailsOperationCompleted;
        
        private System.Threading.SendOrPostCallback MyAccountGetSubscriptionsOperationCompleted;
        
        private System.Threading.SendOrPostCallback MyAccountSetSubscriptionsOperationCompleted;
        
        private System.Threading.SendOrPostCallback ContactsAddOperationCompleted;
        
        private System.Threading.SendOrPostCallback ContactsMembershipOperationCompleted;
        
        private System.Threading.SendOrPostCallback AgentEmailGetPropertiesOperationCompleted;
        
        private System.Threading.SendOrPostCallback AgentEmailCreateOperationCompleted;
        
        private System.Threading.SendOrPostCallback PasswordRe_setSubmitOperationCompleted;
        
        private System.Threading.SendOrPostCallback PasswordRe_setConfirmOperationCompleted;
        
        private System.Threading.SendOrPostCallback AlertsGetAllOperationCompleted;
        
        private System.Threading.SendOrPostCallback AlertsGetByIDOperationCompleted;
        
        private System.Threading.SendOrPostCallback AlertsModifyOperationCompleted;
        
        private System.Threading.SendOrPostCallback AlertsAddOperationCompleted;
        
        private System.Threading.SendOrPostCallback AlertsGetTopicsOperationCompleted;
        
        private System.Threading.SendOrPostCallback MessageSearchGetSearchFieldsOperationCompleted;
        
        private System.Threading.SendOrPostCallback MessageSearchGetStatusesOperationCompleted;
        
        private System.Threading.SendOrPostCallback MessageSearchSearchOperationCompleted;
        
        private System.Threading.SendOrPostCallback MessageSearchSearchAdvancedOperationCompleted;
        
        private System.Threading.SendOrPostCallback AskAQuestionSubmitOperationCompleted;
        
        private System.Threading.SendOrPostCallback ForwardExternalGetDetailsOperationCompleted;
        
        private System.Threading.SendOrPostCallback ForwardExternalGetAttachmentOperationCompleted;
        
        private System.Threading.SendOrPostCallback ForwardExternalAnswerOperationCompleted;
        
        private System.Threading.SendOrPostCallback FindAnswersGetTopicsOperationCompleted;
        
        private System.Threading.SendOrPostCallback FindAnswersSearchOperationCompleted;
        
        private System.Threading.SendOrPostCallback FindAnswersCreateOperationCompleted;
        
        private System.Threading.SendOrPostCallback FindAnswersGetDetailsOperationCompleted;
        
        private System.Threading.SendOrPostCallback FindAnswersSubmitFeedbackOperationCompleted;
        
        private System.Threading.SendOrPostCallback FindAnswersSubscribeOperationCompleted;
        
        private System.Threading.SendOrPostCallback FindAnswersSetDetailsOperationCompleted;
        
        private System.Threading.SendOrPostCallback FindAnswersSendUpdateNotificationOperationCompleted;
        
        private System.Threading.SendOrPostCallback MailProcessorSmtpSendOperationCompleted;
        
        private System.Threading.SendOrPostCallback MailProcessorMassMailingOperationCompleted;
        
        private System.Threading.SendOrPostCallback MailProcessorCampaignsOperationCompleted;
        
        private System.Threading.SendOrPostCallback MailProcessorAlertsOperationCompleted;
        
        private System.Threading.SendOrPostCallback MailProcessorGetMailboxAllOperationCompleted;
        
        private System.Threading.SendOrPostCallback MailProcessorProcessRawMailOperationCompleted;
        
        private System.Threading.SendOrPostCallback MassMailingListGetAllOperationCompleted;
        
        private System.Threading.SendOrPostCallback MassMailingListGetByIDOperationCompleted;
        
        private System.Threading.SendOrPostCallback MassMailingMessageGetAllOperationCompleted;
        
        private System.Threading.SendOrPostCallback MassMailingMailingGetByIDOperationCompleted;
        
        private System.Threading.SendOrPostCallback MassMailingLinkClickOperationCompleted;
        
        private System.Threading.SendOrPostCallback MassMailingCampaignGetAllOperationCompleted;
        
        private System.Threading.SendOrPostCallback MassMailingCampaignGetByIDOperationCompleted;
        
        private System.Threading.SendOrPostCallback FormsDisplayOperationCompleted;
        
        private System.Threading.SendOrPostCallback FormsSubmitOperationCompleted;
        
        private System.Threading.SendOrPostCallback ServiceLevelsGetAllOperationCompleted;
        
        private System.Threading.SendOrPostCallback ServiceLevelsGetByIDOperationCompleted;
        
        private System.Threading.SendOrPostCallback ServiceLevelsModifyOperationCompleted;
        
        private System.Threading.SendOrPostCallback ServiceLevelsAddOperationCompleted;
        
        private System.Threading.SendOrPostCallback ServiceLevelsDeleteEffectOperationCompleted;
        
        private System.Threading.SendOrPostCallback ServiceLevelsDeleteConfirmOperationCompleted;
        
        private System.Threading.SendOrPostCallback ServiceLevelsGetContactPropertiesOperationCompleted;
        
        private System.Threading.SendOrPostCallback SmtpOutPendingOperationCompleted;
        
        private System.Threading.SendOrPostCallback SmtpOutRecentOperationCompleted;
        
        private System.Threading.SendOrPostCallback SmtpOutDelayOperationCompleted;
        
        private System.Threading.SendOrPostCallback SmtpOutRemoveOperationCompleted;
        
        private System.Threading.SendOrPostCallback LoginContactOperationCompleted;
        
        private System.Threading.SendOrPostCallback LoginLoggedInOperationCompleted;
        
        private System.Threading.SendOrPostCallback LoginLogoutOperationCompleted;
        
        private System.Threading.SendOrPostCallback LoginRegisterOperationCompleted;
        
        private System.Threading.SendOrPostCallback AccessRightsGetAllOperationCompleted;
        
        private System.Threading.SendOrPostCallback ContactTypesGetAllOperationCompleted;
        
        private System.Threading.SendOrPostCallback ContactTypesGetByIDOperationCompleted;
        
        private System.Threading.SendOrPostCallback ContactTypesAddOperationCompleted;
        
        private System.Threading.SendOrPostCallback ContactTypesModifyOperationCompleted;
        
        private System.Threading.SendOrPostCallback SegmentsGetAllOperationCompleted;
        
        private System.Threading.SendOrPostCallback SegmentsGetByIDOperationCompleted;
        
        private System.Threading.SendOrPostCallback WebsitesGetAllTopicsOperationCompleted;
        
        private System.Threading.SendOrPostCallback SkillsGetAllOperationCompleted;
        
        private System.Threading.SendOrPostCallback SkillsAddOperationCompleted;
        
        private System.Threading.SendOrPostCallback SkillsGetByIDOperationCompleted;
        
        private System.Threading.SendOrPostCallback SkillsGetPropertiesOperationCompleted;
        
        private System.Threading.SendOrPostCallback SkillsModifyOperationCompleted;
        
        private System.Threading.SendOrPostCallback SkillsDeleteEffectOperationCompleted;
        
        private System.Threading.SendOrPostCallback SkillsDeleteConfirmOperationCompleted;
        
        private System.Threading.SendOrPostCallback AdditionalDetailsGetAllOperationCompleted;
        
        private System.Threading.SendOrPostCallback AdditionalDetailsGetByIDOperationCompleted;
        
        private System.Threading.SendOrPostCallback AdditionalDetailsModifyOperationCompleted;
        
        private System.Threading.SendOrPostCallback AdditionalDetailsAddOperationCompleted;
        
        private System.Threading.SendOrPostCallback ContactPropertyDefinitionsGetAllOperationCompleted;
        
        private System.Threading.SendOrPostCallback ContactPropertyDefinitionsGetByIDOperationCompleted;
        
        private System.Threading.SendOrPostCallback ContactPropertyDefinitionsModifyOperationCompleted;
        
        private System.Threading.SendOrPostCallback ContactPropertyDefinitionsAddOperationCompleted;
        
        private System.Threading.SendOrPostCallback ContactPropertyDefinitionsValueTypesOperationCompleted;
        
        private System.Threading.SendOrPostCallback ContactPropertyDefinitionsDeleteEffectOperationCompleted;
        
        private System.Threading.SendOrPostCallback ContactPropertyDefinitionsDeleteConfirmOperationCompleted;
        
        private System.Threading.SendOrPostCallback ContactPropertyDefinitionsGetAgentSettingsOperationCompleted;
        
        private System.Threading.SendOrPostCallback InteractionPropertyDefinitionsGetAllOperationCompleted;
        
        private System.Threading.SendOrPostCallback InteractionPropertyDefinitionsGetByIDOperationCompleted;
        
        private System.Threading.SendOrPostCallback InteractionPropertyDefinitionsModifyOperationCompleted;
        
        private System.Threading.SendOrPostCallback InteractionPropertyDefinitionsAddOperationCompleted;
        
        private System.Threading.SendOrPostCallback InteractionPropertyDefinitionsDeleteEffectOperationCompleted;
        
        private System.Threading.SendOrPostCallback InteractionPropertyDefinitionsDeleteConfirmOperationCompleted;
        
        private System.Threading.SendOrPostCallback AutoResponsesGetAllOperationCompleted;
        
        private System.Threading.SendOrPostCallback AutoResponsesFilteredOperationCompleted;
        
        private System.Threading.SendOrPostCallback AutoResponsesGetByIDOperationCompleted;
        
        private System.Threading.SendOrPostCallback AutoResponsesModifyOperationCompleted;
        
        private System.Threading.SendOrPostCallback AutoResponsesAddOperationCompleted;
        
        private System.Threading.SendOrPostCallback AutoResponsesDeleteEffectOperationCompleted;
        
        private System.Threading.SendOrPostCallback AutoResponsesDeleteConfirmOperationCompleted;
        
        private System.Threading.SendOrPostCallback TopicsGetAllOperationCompleted;
        
        private System.Threading.SendOrPostCallback TopicsGetByIDOperationCompleted;
        
        private System.Threading.SendOrPostCallback TopicsModifyOperationCompleted;
        
        private System.Threading.SendOrPostCallback TopicsAddOperationCompleted;
        
        private System.Threading.SendOrPostCallback TopicsGetPropertyDefinitionListOperationCompleted;
        
        private System.Threading.SendOrPostCallback TopicsGetAutoResponsesListOperationCompleted;
        
        private System.Threading.SendOrPostCallback TopicsGetAgentNotificationsListOperationCompleted;
        
        private System.Threading.SendOrPostCallback TopicsGetSkillsOperationCompleted;
        
        private System.Threading.SendOrPostCallback TopicsGetServiceLevelsOperationCompleted;
        
        private System.Threading.SendOrPostCallback FiltersGetAllOperationCompleted;
        
        private System.Threading.SendOrPostCallback FiltersGetByIDOperationCompleted;
        
        private System.Threading.SendOrPostCallback FiltersModifyOperationCompleted;
        
        private System.Threading.SendOrPostCallback FiltersAddOperationCompleted;
        
        private System.Threading.SendOrPostCallback FiltersDeleteEffectOperationCompleted;
        
        private System.Threading.SendOrPostCallback FiltersDeleteConfirmOperationCompleted;
        
        private System.Threading.SendOrPostCallback FiltersGroupsGetAllOperationCompleted;
        
        private System.Threading.SendOrPostCallback FiltersGroupsGetAllChildrenOperationCompleted;
        
        private System.Threading.SendOrPostCallback FiltersGroupsGetByIDOperationCompleted;
        
        private System.Threading.SendOrPostCallback FiltersGroupsModifyOperationCompleted;
        
        private System.Threading.SendOrPostCallback FiltersGroupsAddOperationCompleted;
        
        private System.Threading.SendOrPostCallback MailboxesGetAllOperationCompleted;
        
        private System.Threading.SendOrPostCallback MailboxesGetByIDOperationCompleted;
        
        private System.Threading.SendOrPostCallback DepartmentsGetAllOperationCompleted;
        
        private System.Threading.SendOrPostCallback DepartmentsGetByIDOperationCompleted;
        
        private System.Threading.SendOrPostCallback AgentsGetAllOperationCompleted;
        
        private System.Threading.SendOrPostCallback AgentsGetByIDOperationCompleted;
        
        private System.Threading.SendOrPostCallback AgentsGetAgentTypesOperationCompleted;
        
        private System.Threading.SendOrPostCallback AgentsGetSettingsOperationCompleted;
        
        private System.Threading.SendOrPostCallback AgentsLogoutOperationCompleted;
        
        private System.Threading.SendOrPostCallback AgentsGetSegmentsOperationCompleted;
        
        private System.Threading.SendOrPostCallback MessageQueueNumberAvailableOperationCompleted;
        
        private System.Threading.SendOrPostCallback MessageQueueGetNextOperationCompleted;
        
        private System.Threading.SendOrPostCallback MessageQueueGetApproveOperationCompleted;
        
        private System.Threading.SendOrPostCallback MessageQueueListInboxOperationCompleted;
        
        private System.Threading.SendOrPostCallback MessageQueueListWaitingReplyOperationCompleted;
        
        private System.Threading.SendOrPostCallback MessageQueueListApproveBoxOperationCompleted;
        
        private System.Threading.SendOrPostCallback MessageQueueGetDetailsOperationCompleted;
        
        private System.Threading.SendOrPostCallback MessageQueueGetAgentsOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        /// <remarks/>
        public iService() {
            this.Url = global::SampleProxy.Properties.Settings.Default.SampleProxy_iService_iService;
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public SessionID SessionIDValue {
            get {
                return this.sessionIDValueField;
            }
            set {
                this.sessionIDValueField = value;
            }
        }
        
        public UserSpecifiedDomainURL UserSpecifiedDomainURLValue {
            get {
                return this.userSpecifiedDomainURLValueField;
            }
            set {
                this.userSpecifiedDomainURLValueField = value;
            }
        }
        
        public UserSpecifiedHostAddress UserSpecifiedHostAddressValue {
            get {
                return this.userSpecifiedHostAddressValueField;
            }
            set {
                this.userSpecifiedHostAddressValueField = value;
            }
        }
        
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        /// <remarks/>
        public event MessageQueueAnswerCompletedEventHandler MessageQueueAnswerCompleted;
        
        /// <remarks/>
        public event MessageQueueAnswerMyQueueCompletedEventHandler MessageQueueAnswerMyQueueCompleted;
        
        /// <remarks/>
        public event MessageQueueSuperviseGetTopicsCompletedEventHandler MessageQueueSuperviseGetTopicsCompleted;
        
        /// <remarks/>
        public event MessageQueueSuperviseListCompletedEventHandler MessageQueueSuperviseListCompleted;
        
        /// <remarks/>
        public event MessageQueueSuperviseGetAgentsCompletedEventHandler MessageQueueSuperviseGetAgentsCompleted;
        
        /// <remarks/>
        public event MessageQueueGetStockResponsesCompletedEventHandler MessageQueueGetStockResponsesCompleted;
        
        /// <remarks/>
        public event CustomerInfoGetSearchFieldsCompletedEventHandler CustomerInfoGetSearchFieldsCompleted;
        
        /// <remarks/>
        public event CustomerInfoSearchLoginCompletedEventHandler CustomerInfoSearchLoginCompleted;
        
        /// <remarks/>
        public event CustomerInfoSearchCompletedEventHandler CustomerInfoSearchCompleted;
        
        /// <remarks/>
        public event CustomerInfoSearchAdvancedCompletedEventHandler CustomerInfoSearchAdvancedCompleted;
        
        /// <remarks/>
        public event CustomerInfoGetDetailsCompletedEventHandler CustomerInfoGetDetailsCompleted;
        
        /// <remarks/>
        public event CustomerInfoSetDetailsCompletedEventHandler CustomerInfoSetDetailsCompleted;
        
        /// <remarks/>
        public event CustomerInfoSetDetailsAdvancedCompletedEventHandler CustomerInfoSetDetailsAdvancedCompleted;
        
        /// <remarks/>
        public event CustomerInfoGetSubscriptionsCompletedEventHandler CustomerInfoGetSubscriptionsCompleted;
        
        /// <remarks/>
        public event CustomerInfoSetSubscriptionsCompletedEventHandler CustomerInfoSetSubscriptionsCompleted;
        
        /// <remarks/>
        public event InteractionHistoryGetThreadsCompletedEventHandler InteractionHistoryGetThreadsCompleted;
        
        /// <remarks/>
        public event InteractionHistoryGetThreadAllCompletedEventHandler InteractionHistoryGetThreadAllCompleted;
        
        /// <remarks/>
        public event InteractionHistoryGetDetailsCompletedEventHandler InteractionHistoryGetDetailsCompleted;
        
        /// <remarks/>
        public event InteractionHistoryGetPropertiesCompletedEventHandler InteractionHistoryGetPropertiesCompleted;
        
        /// <remarks/>
        public event InteractionHistorySetPropertiesCompletedEventHandler InteractionHistorySetPropertiesCompleted;
        
        /// <remarks/>
        public event InteractionGetStatusAuditCompletedEventHandler InteractionGetStatusAuditCompleted;
        
        /// <remarks/>
        public event InteractionHistoryImportCompletedEventHandler InteractionHistoryImportCompleted;
        
        /// <remarks/>
        public event InteractionGetAttachmentCompletedEventHandler InteractionGetAttachmentCompleted;
        
        /// <remarks/>
        public event MyAccountGetDetailsCompletedEventHandler MyAccountGetDetailsCompleted;
        
        /// <remarks/>
        public event MyAccountSetDetailsCompletedEventHandler MyAccountSetDetailsCompleted;
        
        /// <remarks/>
        public event MyAccountSetDetailsAdvancedCompletedEventHandler MyAccountSetDetailsAdvancedCompleted;
        
        /// <remarks/>
        public event MyAccountHistoryGetThreadsCompletedEventHandler MyAccountHistoryGetThreadsCompleted;
        
        /// <remarks/>
        public event MyAccountHistoryGetThreadAllCompletedEventHandler MyAccountHistoryGetThreadAllCompleted;
        
        /// <remarks/>
        public event MyAccountHistoryGetDetailsCompletedEventHandler MyAccountHistoryGetDetailsCompleted;
        
        /// <remarks/>
        public event MyAccountGetSubscriptionsCompletedEventHandler MyAccountGetSubscriptionsCompleted;
        
        /// <remarks/>
        public event MyAccountSetSubscriptionsCompletedEventHandler MyAccountSetSubscriptionsCompleted;
        
        /// <remarks/>
        public event ContactsAddCompletedEventHandler ContactsAddCompleted;
        
        /// <remarks/>
        public event ContactsMembershipCompletedEventHandler ContactsMembershipCompleted;
        
        /// <remarks/>
        public event AgentEmailGetPropertiesCompletedEventHandler AgentEmailGetPropertiesCompleted;
        
        /// <remarks/>
        public event AgentEmailCreateCompletedEventHandler AgentEmailCreateCompleted;
        
        /// <remarks/>
        public event PasswordRe_setSubmitCompletedEventHandler PasswordRe_setSubmitCompleted;
        
        /// <remarks/>
        public event PasswordRe_setConfirmCompletedEventHandler PasswordRe_setConfirmCompleted;
        
        /// <remarks/>
        public event AlertsGetAllCompletedEventHandler AlertsGetAllCompleted;
        
        /// <remarks/>
        public event AlertsGetByIDCompletedEventHandler AlertsGetByIDCompleted;
        
        /// <remarks/>
        public event AlertsModifyCompletedEventHandler AlertsModifyCompleted;
        
        /// <remarks/>
        public event AlertsAddCompletedEventHandler AlertsAddCompleted;
        
        /// <remarks/>
        public event AlertsGetTopicsCompletedEventHandler AlertsGetTopicsCompleted;
        
        /// <remarks/>
        public event MessageSearchGetSearchFieldsCompletedEventHandler MessageSearchGetSearchFieldsCompleted;
        
        /// <remarks/>
        public event MessageSearchGetStatusesCompletedEventHandler MessageSearchGetStatusesCompleted;
        
        /// <remarks/>
        public event MessageSearchSearchCompletedEventHandler MessageSearchSearchCompleted;
        
        /// <remarks/>
        public event MessageSearchSearchAdvancedCompletedEventHandler MessageSearchSearchAdvancedCompleted;
        
        /// <remarks/>
        public event AskAQuestionSubmitCompletedEventHandler AskAQuestionSubmitCompleted;
        
        /// <remarks/>
        public event ForwardExternalGetDetailsCompletedEventHandler ForwardExternalGetDetailsCompleted;
        
        /// <remarks/>
        public event ForwardExternalGetAttachmentCompletedEventHandler ForwardExternalGetAttachmentCompleted;
        
        /// <remarks/>
        public event ForwardExternalAnswerCompletedEventHandler ForwardExternalAnswerCompleted;
        
        /// <remarks/>
        public event FindAnswersGetTopicsCompletedEventHandler FindAnswersGetTopicsCompleted;
        
        /// <remarks/>
        public event FindAnswersSearchCompletedEventHandler FindAnswersSearchCompleted;
        
        /// <remarks/>
        public event FindAnswersCreateCompletedEventHandler FindAnswersCreateCompleted;
        
        /// <remarks/>
        public event FindAnswersGetDetailsCompletedEventHandler FindAnswersGetDetailsCompleted;
        
        /// <remarks/>
        public event FindAnswersSubmitFeedbackCompletedEventHandler FindAnswersSubmitFeedbackCompleted;
        
        /// <remarks/>
        public event FindAnswersSubscribeCompletedEventHandler FindAnswersSubscribeCompleted;
        
        /// <remarks/>
        public event FindAnswersSetDetailsCompletedEventHandler FindAnswersSetDetailsCompleted;
        
        /// <remarks/>
        public event FindAnswersSendUpdateNotificationCompletedEventHandler FindAnswersSendUpdateNotificationCompleted;
        
        /// <remarks/>
        public event MailProcessorSmtpSendCompletedEventHandler MailProcessorSmtpSendCompleted;
        
        /// <remarks/>
        public event MailProcessorMassMailingCompletedEventHandler MailProcessorMassMailingCompleted;
        
        /// <remarks/>
        public event MailProcessorCampaignsCompletedEventHandler MailProcessorCampaignsCompleted;
        
        /// <remarks/>
        public event MailProcessorAlertsCompletedEventHandler MailProcessorAlertsCompleted;
        
        /// <remarks/>
        public event MailProcessorGetMailboxAllCompletedEventHandler MailProcessorGetMailboxAllCompleted;
        
        /// <remarks/>
        public event MailProcessorProcessRawMailCompletedEventHandler MailProcessorProcessRawMailCompleted;
        
        /// <remarks/>
        public event MassMailingListGetAllCompletedEventHandler MassMailingListGetAllCompleted;
        
        /// <remarks/>
        public event MassMailingListGetByIDCompletedEventHandler MassMailingListGetByIDCompleted;
        
        /// <remarks/>
        public event MassMailingMessageGetAllCompletedEventHandler MassMailingMessageGetAllCompleted;
        
        /// <remarks/>
        public event MassMailingMailingGetByIDCompletedEventHandler MassMailingMailingGetByIDCompleted;
        
        /// <remarks/>
        public event MassMailingLinkClickCompletedEventHandler MassMailingLinkClickCompleted;
        
        /// <remarks/>
        public event MassMailingCampaignGetAllCompletedEventHandler MassMailingCampaignGetAllCompleted;
        
        /// <remarks/>
        public event MassMailingCampaignGetByIDCompletedEventHandler MassMailingCampaignGetByIDCompleted;
        
        /// <remarks/>
        public event FormsDisplayCompletedEventHandler FormsDisplayCompleted;
        
        /// <remarks/>
        public event FormsSubmitCompletedEventHandler FormsSubmitCompleted;
        
        /// <remarks/>
        public event ServiceLevelsGetAllCompletedEventHandler ServiceLevelsGetAllCompleted;
        
        /// <remarks/>
        public event ServiceLevelsGetByIDCompletedEventHandler ServiceLevelsGetByIDCompleted;
        
        /// <remarks/>
        public event ServiceLevelsModifyCompletedEventHandler ServiceLevelsModifyCompleted;
        
        /// <remarks/>
        public event ServiceLevelsAddCompletedEventHandler ServiceLevelsAddCompleted;
        
        /// <remarks/>
        public event ServiceLevelsDeleteEffectCompletedEventHandler ServiceLevelsDeleteEffectCompleted;
        
        /// <remarks/>
        public event ServiceLevelsDeleteConfirmCompletedEventHandler ServiceLevelsDeleteConfirmCompleted;
        
        /// <remarks/>
        public event ServiceLevelsGetContactPropertiesCompletedEventHandler ServiceLevelsGetContactPropertiesCompleted;
        
        /// <remarks/>
        public event SmtpOutPendingCompletedEventHandler SmtpOutPendingCompleted;
        
        /// <remarks/>
        public event SmtpOutRecentCompletedEventHandler SmtpOutRecentCompleted;
        
        /// <remarks/>
        public event SmtpOutDelayCompletedEventHandler SmtpOutDelayCompleted;
        
        /// <remarks/>
        public event SmtpOutRemoveCompletedEventHandler SmtpOutRemoveCompleted;
        
        /// <remarks/>
        public event LoginContactCompletedEventHandler LoginContactCompleted;
        
        /// <remarks/>
        public event LoginLoggedInCompletedEventHandler LoginLoggedInCompleted;
        
        /// <remarks/>
        public event LoginLogoutCompletedEventHandler LoginLogoutCompleted;
        
        /// <remarks/>
        public event LoginRegisterCompletedEventHandler LoginRegisterCompleted;
        
        /// <remarks/>
        public event AccessRightsGetAllCompletedEventHandler AccessRightsGetAllCompleted;
        
        /// <remarks/>
        public event ContactTypesGetAllCompletedEventHandler ContactTypesGetAllCompleted;
        
        /// <remarks/>
        public event ContactTypesGetByIDCompletedEventHandler ContactTypesGetByIDCompleted;
        
        /// <remarks/>
        public event ContactTypesAddCompletedEventHandler ContactTypesAddCompleted;
        
        /// <remarks/>
        public event ContactTypesModifyCompletedEventHandler ContactTypesModifyCompleted;
        
        /// <remarks/>
        public event SegmentsGetAllCompletedEventHandler SegmentsGetAllCompleted;
        
        /// <remarks/>
        public event SegmentsGetByIDCompletedEventHandler SegmentsGetByIDCompleted;
        
        /// <remarks/>
        public event WebsitesGetAllTopicsCompletedEventHandler WebsitesGetAllTopicsCompleted;
        
        /// <remarks/>
        public event SkillsGetAllCompletedEventHandler SkillsGetAllCompleted;
        
        /// <remarks/>
        public event SkillsAddCompletedEventHandler SkillsAddCompleted;
        
        /// <remarks/>
        public event SkillsGetByIDCompletedEventHandler SkillsGetByIDCompleted;
        
        /// <remarks/>
        public event SkillsGetPropertiesCompletedEventHandler SkillsGetPropertiesCompleted;
        
        /// <remarks/>
        public event SkillsModifyCompletedEventHandler SkillsModifyCompleted;
        
        /// <remarks/>
        public event SkillsDeleteEffectCompletedEventHandler SkillsDeleteEffectCompleted;
        
        /// <remarks/>
        public event SkillsDeleteConfirmCompletedEventHandler SkillsDeleteConfirmCompleted;
        
        /// <remarks/>
        public event AdditionalDetailsGetAllCompletedEventHandler AdditionalDetailsGetAllCompleted;
        
        /// <remarks/>
        public event AdditionalDetailsGetByIDCompletedEventHandler AdditionalDetailsGetByIDCompleted;
        
        /// <remarks/>
        public event AdditionalDetailsModifyCompletedEventHandler AdditionalDetailsModifyCompleted;
        
        /// <remarks/>
        public event AdditionalDetailsAddCompletedEventHandler AdditionalDetailsAddCompleted;
        
        /// <remarks/>
        public event ContactPropertyDefinitionsGetAllCompletedEventHandler ContactPropertyDefinitionsGetAllCompleted;
        
        /// <remarks/>
        public event ContactPropertyDefinitionsGetByIDCompletedEventHandler ContactPropertyDefinitionsGetByIDCompleted;
        
        /// <remarks/>
        public event ContactPropertyDefinitionsModifyCompletedEventHandler ContactPropertyDefinitionsModifyCompleted;
        
        /// <remarks/>
        public event ContactPropertyDefinitionsAddCompletedEventHandler ContactPropertyDefinitionsAddCompleted;
        
        /// <remarks/>
        public event ContactPropertyDefinitionsValueTypesCompletedEventHandler ContactPropertyDefinitionsValueTypesCompleted;
        
        /// <remarks/>
        public event ContactPropertyDefinitionsDeleteEffectCompletedEventHandler ContactPropertyDefinitionsDeleteEffectCompleted;
        
        /// <remarks/>
        public event ContactPropertyDefinitionsDeleteConfirmCompletedEventHandler ContactPropertyDefinitionsDeleteConfirmCompleted;
        
        /// <remarks/>
        public event ContactPropertyDefinitionsGetAgentSettingsCompletedEventHandler ContactPropertyDefinitionsGetAgentSettingsCompleted;
        
        /// <remarks/>
        public event InteractionPropertyDefinitionsGetAllCompletedEventHandler InteractionPropertyDefinitionsGetAllCompleted;
        
        /// <remarks/>
        public event InteractionPropertyDefinitionsGetByIDCompletedEventHandler InteractionPropertyDefinitionsGetByIDCompleted;
        
        /// <remarks/>
        public event InteractionPropertyDefinitionsModifyCompletedEventHandler InteractionPropertyDefinitionsModifyCompleted;
        
        /// <remarks/>
        public event InteractionPropertyDefinitionsAddCompletedEventHandler InteractionPropertyDefinitionsAddCompleted;
        
        /// <remarks/>
        public event InteractionPropertyDefinitionsDeleteEffectCompletedEventHandler InteractionPropertyDefinitionsDeleteEffectCompleted;
        
        /// <remarks/>
        public event InteractionPropertyDefinitionsDeleteConfirmCompletedEventHandler InteractionPropertyDefinitionsDeleteConfirmCompleted;
        
        /// <remarks/>
        public event AutoResponsesGetAllCompletedEventHandler AutoResponsesGetAllCompleted;
        
        /// <remarks/>
        public event AutoResponsesFilteredCompletedEventHandler AutoResponsesFilteredCompleted;
        
        /// <remarks/>
        public event AutoResponsesGetByIDCompletedEventHandler AutoResponsesGetByIDCompleted;
        
        /// <remarks/>
        public event AutoResponsesModifyCompletedEventHandler AutoResponsesModifyCompleted;
        
        /// <remarks/>
        public event AutoResponsesAddCompletedEventHandler AutoResponsesAddCompleted;
        
        /// <remarks/>
        public event AutoResponsesDeleteEffectCompletedEventHandler AutoResponsesDeleteEffectCompleted;
        
        /// <remarks/>
        public event AutoResponsesDeleteConfirmCompletedEventHandler AutoResponsesDeleteConfirmCompleted;
        
        /// <remarks/>
        public event TopicsGetAllCompletedEventHandler TopicsGetAllCompleted;
        
        /// <remarks/>
        public event TopicsGetByIDCompletedEventHandler TopicsGetByIDCompleted;
        
        /// <remarks/>
        public event TopicsModifyCompletedEventHandler TopicsModifyCompleted;
        
        /// <remarks/>
        public event TopicsAddCompletedEventHandler TopicsAddCompleted;
        
        /// <remarks/>
        public event TopicsGetPropertyDefinitionListCompletedEventHandler TopicsGetPropertyDefinitionListCompleted;
        
        /// <remarks/>
        public event TopicsGetAutoResponsesListCompletedEventHandler TopicsGetAutoResponsesListCompleted;
        
        /// <remarks/>
        public event TopicsGetAgentNotificationsListCompletedEventHandler TopicsGetAgentNotificationsListCompleted;
        
        /// <remarks/>
        public event TopicsGetSkillsCompletedEventHandler TopicsGetSkillsCompleted;
        
        /// <remarks/>
        public event TopicsGetServiceLevelsCompletedEventHandler TopicsGetServiceLevelsCompleted;
        
        /// <remarks/>
        public event FiltersGetAllCompletedEventHandler FiltersGetAllCompleted;
        
        /// <remarks/>
        public event FiltersGetByIDCompletedEventHandler FiltersGetByIDCompleted;
        
        /// <remarks/>
        public event FiltersModifyCompletedEventHandler FiltersModifyCompleted;
        
        /// <remarks/>
        public event FiltersAddCompletedEventHandler FiltersAddCompleted;
        
        /// <remarks/>
        public event FiltersDeleteEffectCompletedEventHandler FiltersDeleteEffectCompleted;
        
        /// <remarks/>
        public event FiltersDeleteConfirmCompletedEventHandler FiltersDeleteConfirmCompleted;
        
        /// <remarks/>
        public event FiltersGroupsGetAllCompletedEventHandler FiltersGroupsGetAllCompleted;
    }
}
