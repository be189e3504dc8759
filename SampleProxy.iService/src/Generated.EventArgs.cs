using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;

namespace SampleProxy.iService {

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void AgentsGetAgentTypesCompletedEventHandler(object sender, AgentsGetAgentTypesCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class AgentsGetAgentTypesCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal AgentsGetAgentTypesCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public ContactTypesList[] Result { get { this.RaiseExceptionIfNecessary(); return ((ContactTypesList[])(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void AgentsGetSettingsCompletedEventHandler(object sender, AgentsGetSettingsCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class AgentsGetSettingsCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal AgentsGetSettingsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public CustomerInfoGetDetailsResult Result { get { this.RaiseExceptionIfNecessary(); return ((CustomerInfoGetDetailsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void AgentsLogoutCompletedEventHandler(object sender, AgentsLogoutCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class AgentsLogoutCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal AgentsLogoutCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public bool Result { get { this.RaiseExceptionIfNecessary(); return ((bool)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void AgentsGetSegmentsCompletedEventHandler(object sender, AgentsGetSegmentsCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class AgentsGetSegmentsCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal AgentsGetSegmentsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public SegmentsList[] Result { get { this.RaiseExceptionIfNecessary(); return ((SegmentsList[])(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void MessageQueueNumberAvailableCompletedEventHandler(object sender, MessageQueueNumberAvailableCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class MessageQueueNumberAvailableCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal MessageQueueNumberAvailableCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public MessageQueueNumberAvailableResult Result { get { this.RaiseExceptionIfNecessary(); return ((MessageQueueNumberAvailableResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void MessageQueueGetNextCompletedEventHandler(object sender, MessageQueueGetNextCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class MessageQueueGetNextCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal MessageQueueGetNextCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public BoolWithErrorsResult Result { get { this.RaiseExceptionIfNecessary(); return ((BoolWithErrorsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void MessageQueueGetApproveCompletedEventHandler(object sender, MessageQueueGetApproveCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class MessageQueueGetApproveCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal MessageQueueGetApproveCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public BoolWithErrorsResult Result { get { this.RaiseExceptionIfNecessary(); return ((BoolWithErrorsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void MessageQueueListInboxCompletedEventHandler(object sender, MessageQueueListInboxCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class MessageQueueListInboxCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal MessageQueueListInboxCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public MessageQueueListInboxResult Result { get { this.RaiseExceptionIfNecessary(); return ((MessageQueueListInboxResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void MessageQueueListWaitingReplyCompletedEventHandler(object sender, MessageQueueListWaitingReplyCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class MessageQueueListWaitingReplyCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal MessageQueueListWaitingReplyCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public MessageQueueListInboxResult Result { get { this.RaiseExceptionIfNecessary(); return ((MessageQueueListInboxResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void MessageQueueListApproveBoxCompletedEventHandler(object sender, MessageQueueListApproveBoxCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class MessageQueueListApproveBoxCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal MessageQueueListApproveBoxCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public MessageQueueListInboxResult Result { get { this.RaiseExceptionIfNecessary(); return ((MessageQueueListInboxResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void MessageQueueGetDetailsCompletedEventHandler(object sender, MessageQueueGetDetailsCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class MessageQueueGetDetailsCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal MessageQueueGetDetailsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public MessageQueueGetDetailsResult Result { get { this.RaiseExceptionIfNecessary(); return ((MessageQueueGetDetailsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void MessageQueueGetAgentsCompletedEventHandler(object sender, MessageQueueGetAgentsCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class MessageQueueGetAgentsCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal MessageQueueGetAgentsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public AgentsList[] Result { get { this.RaiseExceptionIfNecessary(); return ((AgentsList[])(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void MessageQueueAnswerCompletedEventHandler(object sender, MessageQueueAnswerCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class MessageQueueAnswerCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal MessageQueueAnswerCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public BoolWithErrorsResult Result { get { this.RaiseExceptionIfNecessary(); return ((BoolWithErrorsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void MessageQueueAnswerMyQueueCompletedEventHandler(object sender, MessageQueueAnswerMyQueueCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class MessageQueueAnswerMyQueueCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal MessageQueueAnswerMyQueueCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public BoolWithErrorsResult Result { get { this.RaiseExceptionIfNecessary(); return ((BoolWithErrorsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void MessageQueueSuperviseGetTopicsCompletedEventHandler(object sender, MessageQueueSuperviseGetTopicsCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class MessageQueueSuperviseGetTopicsCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal MessageQueueSuperviseGetTopicsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public MessageQueueSuperviseTopicList[] Result { get { this.RaiseExceptionIfNecessary(); return ((MessageQueueSuperviseTopicList[])(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void MessageQueueSuperviseListCompletedEventHandler(object sender, MessageQueueSuperviseListCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class MessageQueueSuperviseListCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal MessageQueueSuperviseListCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public MessageQueueSuperviseListResult Result { get { this.RaiseExceptionIfNecessary(); return ((MessageQueueSuperviseListResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void MessageQueueSuperviseGetAgentsCompletedEventHandler(object sender, MessageQueueSuperviseGetAgentsCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class MessageQueueSuperviseGetAgentsCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal MessageQueueSuperviseGetAgentsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public AgentsList[] Result { get { this.RaiseExceptionIfNecessary(); return ((AgentsList[])(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void MessageQueueGetStockResponsesCompletedEventHandler(object sender, MessageQueueGetStockResponsesCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class MessageQueueGetStockResponsesCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal MessageQueueGetStockResponsesCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public StockResponsesList[] Result { get { this.RaiseExceptionIfNecessary(); return ((StockResponsesList[])(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void CustomerInfoGetSearchFieldsCompletedEventHandler(object sender, CustomerInfoGetSearchFieldsCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class CustomerInfoGetSearchFieldsCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal CustomerInfoGetSearchFieldsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public SearchFieldList[] Result { get { this.RaiseExceptionIfNecessary(); return ((SearchFieldList[])(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void CustomerInfoSearchLoginCompletedEventHandler(object sender, CustomerInfoSearchLoginCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class CustomerInfoSearchLoginCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal CustomerInfoSearchLoginCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public BoolWithErrorsResult Result { get { this.RaiseExceptionIfNecessary(); return ((BoolWithErrorsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void CustomerInfoSearchCompletedEventHandler(object sender, CustomerInfoSearchCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class CustomerInfoSearchCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal CustomerInfoSearchCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public CustomerInfoSearchResult Result { get { this.RaiseExceptionIfNecessary(); return ((CustomerInfoSearchResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void CustomerInfoSearchAdvancedCompletedEventHandler(object sender, CustomerInfoSearchAdvancedCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class CustomerInfoSearchAdvancedCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal CustomerInfoSearchAdvancedCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public CustomerInfoSearchResult Result { get { this.RaiseExceptionIfNecessary(); return ((CustomerInfoSearchResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void CustomerInfoGetDetailsCompletedEventHandler(object sender, CustomerInfoGetDetailsCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class CustomerInfoGetDetailsCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal CustomerInfoGetDetailsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public CustomerInfoGetDetailsResult Result { get { this.RaiseExceptionIfNecessary(); return ((CustomerInfoGetDetailsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void CustomerInfoSetDetailsCompletedEventHandler(object sender, CustomerInfoSetDetailsCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class CustomerInfoSetDetailsCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal CustomerInfoSetDetailsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public CustomerInfoSetDetailsResult Result { get { this.RaiseExceptionIfNecessary(); return ((CustomerInfoSetDetailsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void CustomerInfoSetDetailsAdvancedCompletedEventHandler(object sender, CustomerInfoSetDetailsAdvancedCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class CustomerInfoSetDetailsAdvancedCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal CustomerInfoSetDetailsAdvancedCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public CustomerInfoSetDetailsResult Result { get { this.RaiseExceptionIfNecessary(); return ((CustomerInfoSetDetailsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void CustomerInfoGetSubscriptionsCompletedEventHandler(object sender, CustomerInfoGetSubscriptionsCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class CustomerInfoGetSubscriptionsCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal CustomerInfoGetSubscriptionsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public CustomerInfoGetSubscriptionsResult Result { get { this.RaiseExceptionIfNecessary(); return ((CustomerInfoGetSubscriptionsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void AutoResponsesFilteredCompletedEventHandler(object sender, AutoResponsesFilteredCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class AutoResponsesFilteredCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal AutoResponsesFilteredCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public AutoResponsesList[] Result { get { this.RaiseExceptionIfNecessary(); return ((AutoResponsesList[])(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void AutoResponsesGetByIDCompletedEventHandler(object sender, AutoResponsesGetByIDCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class AutoResponsesGetByIDCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal AutoResponsesGetByIDCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public AutoResponsesGetByIDResult Result { get { this.RaiseExceptionIfNecessary(); return ((AutoResponsesGetByIDResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void AutoResponsesModifyCompletedEventHandler(object sender, AutoResponsesModifyCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class AutoResponsesModifyCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal AutoResponsesModifyCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public BoolWithErrorsResult Result { get { this.RaiseExceptionIfNecessary(); return ((BoolWithErrorsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void AutoResponsesAddCompletedEventHandler(object sender, AutoResponsesAddCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class AutoResponsesAddCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal AutoResponsesAddCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public BoolWithErrorsResult Result { get { this.RaiseExceptionIfNecessary(); return ((BoolWithErrorsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void AutoResponsesDeleteEffectCompletedEventHandler(object sender, AutoResponsesDeleteEffectCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class AutoResponsesDeleteEffectCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal AutoResponsesDeleteEffectCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public AutoResponsesDeleteEffectResult Result { get { this.RaiseExceptionIfNecessary(); return ((AutoResponsesDeleteEffectResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void AutoResponsesDeleteConfirmCompletedEventHandler(object sender, AutoResponsesDeleteConfirmCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class AutoResponsesDeleteConfirmCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal AutoResponsesDeleteConfirmCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public BoolWithErrorsResult Result { get { this.RaiseExceptionIfNecessary(); return ((BoolWithErrorsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void TopicsGetAllCompletedEventHandler(object sender, TopicsGetAllCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class TopicsGetAllCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal TopicsGetAllCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public TopicsList[] Result { get { this.RaiseExceptionIfNecessary(); return ((TopicsList[])(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void TopicsGetByIDCompletedEventHandler(object sender, TopicsGetByIDCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class TopicsGetByIDCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal TopicsGetByIDCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public TopicsGetByIDResult Result { get { this.RaiseExceptionIfNecessary(); return ((TopicsGetByIDResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void TopicsModifyCompletedEventHandler(object sender, TopicsModifyCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class TopicsModifyCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal TopicsModifyCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public BoolWithErrorsResult Result { get { this.RaiseExceptionIfNecessary(); return ((BoolWithErrorsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void TopicsAddCompletedEventHandler(object sender, TopicsAddCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class TopicsAddCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal TopicsAddCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public BoolWithErrorsResult Result { get { this.RaiseExceptionIfNecessary(); return ((BoolWithErrorsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void TopicsGetPropertyDefinitionListCompletedEventHandler(object sender, TopicsGetPropertyDefinitionListCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class TopicsGetPropertyDefinitionListCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal TopicsGetPropertyDefinitionListCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public InteractionPropertyDefinitionsList[] Result { get { this.RaiseExceptionIfNecessary(); return ((InteractionPropertyDefinitionsList[])(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void TopicsGetAutoResponsesListCompletedEventHandler(object sender, TopicsGetAutoResponsesListCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class TopicsGetAutoResponsesListCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal TopicsGetAutoResponsesListCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public AutoResponsesList[] Result { get { this.RaiseExceptionIfNecessary(); return ((AutoResponsesList[])(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void TopicsGetAgentNotificationsListCompletedEventHandler(object sender, TopicsGetAgentNotificationsListCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class TopicsGetAgentNotificationsListCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal TopicsGetAgentNotificationsListCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public AutoResponsesList[] Result { get { this.RaiseExceptionIfNecessary(); return ((AutoResponsesList[])(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void TopicsGetSkillsCompletedEventHandler(object sender, TopicsGetSkillsCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class TopicsGetSkillsCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal TopicsGetSkillsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public SkillsList[] Result { get { this.RaiseExceptionIfNecessary(); return ((SkillsList[])(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void TopicsGetServiceLevelsCompletedEventHandler(object sender, TopicsGetServiceLevelsCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class TopicsGetServiceLevelsCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal TopicsGetServiceLevelsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public ServiceLevelsList[] Result { get { this.RaiseExceptionIfNecessary(); return ((ServiceLevelsList[])(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void FiltersGetAllCompletedEventHandler(object sender, FiltersGetAllCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class FiltersGetAllCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal FiltersGetAllCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public FiltersList[] Result { get { this.RaiseExceptionIfNecessary(); return ((FiltersList[])(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void FiltersGetByIDCompletedEventHandler(object sender, FiltersGetByIDCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class FiltersGetByIDCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal FiltersGetByIDCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public FiltersGetByIDResult Result { get { this.RaiseExceptionIfNecessary(); return ((FiltersGetByIDResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void FiltersModifyCompletedEventHandler(object sender, FiltersModifyCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class FiltersModifyCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal FiltersModifyCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public BoolWithErrorsResult Result { get { this.RaiseExceptionIfNecessary(); return ((BoolWithErrorsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void FiltersAddCompletedEventHandler(object sender, FiltersAddCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class FiltersAddCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal FiltersAddCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public BoolWithErrorsResult Result { get { this.RaiseExceptionIfNecessary(); return ((BoolWithErrorsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void FiltersDeleteEffectCompletedEventHandler(object sender, FiltersDeleteEffectCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class FiltersDeleteEffectCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal FiltersDeleteEffectCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public FiltersDeleteEffectResult Result { get { this.RaiseExceptionIfNecessary(); return ((FiltersDeleteEffectResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void FiltersDeleteConfirmCompletedEventHandler(object sender, FiltersDeleteConfirmCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class FiltersDeleteConfirmCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal FiltersDeleteConfirmCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public BoolWithErrorsResult Result { get { this.RaiseExceptionIfNecessary(); return ((BoolWithErrorsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void FiltersGroupsGetAllCompletedEventHandler(object sender, FiltersGroupsGetAllCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class FiltersGroupsGetAllCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal FiltersGroupsGetAllCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public FiltersGroupsList[] Result { get { this.RaiseExceptionIfNecessary(); return ((FiltersGroupsList[])(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void FiltersGroupsGetAllChildrenCompletedEventHandler(object sender, FiltersGroupsGetAllChildrenCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class FiltersGroupsGetAllChildrenCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal FiltersGroupsGetAllChildrenCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public FiltersGroupsList[] Result { get { this.RaiseExceptionIfNecessary(); return ((FiltersGroupsList[])(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void FiltersGroupsGetByIDCompletedEventHandler(object sender, FiltersGroupsGetByIDCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class FiltersGroupsGetByIDCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal FiltersGroupsGetByIDCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public FiltersGroupsGetByIDResult Result { get { this.RaiseExceptionIfNecessary(); return ((FiltersGroupsGetByIDResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void FiltersGroupsModifyCompletedEventHandler(object sender, FiltersGroupsModifyCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class FiltersGroupsModifyCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal FiltersGroupsModifyCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public BoolWithErrorsResult Result { get { this.RaiseExceptionIfNecessary(); return ((BoolWithErrorsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void FiltersGroupsAddCompletedEventHandler(object sender, FiltersGroupsAddCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class FiltersGroupsAddCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal FiltersGroupsAddCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public BoolWithErrorsResult Result { get { this.RaiseExceptionIfNecessary(); return ((BoolWithErrorsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void MailboxesGetAllCompletedEventHandler(object sender, MailboxesGetAllCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class MailboxesGetAllCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal MailboxesGetAllCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public MailboxesList[] Result { get { this.RaiseExceptionIfNecessary(); return ((MailboxesList[])(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void MailboxesGetByIDCompletedEventHandler(object sender, MailboxesGetByIDCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class MailboxesGetByIDCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal MailboxesGetByIDCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public MailboxesGetByIDResult Result { get { this.RaiseExceptionIfNecessary(); return ((MailboxesGetByIDResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void DepartmentsGetAllCompletedEventHandler(object sender, DepartmentsGetAllCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class DepartmentsGetAllCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal DepartmentsGetAllCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public DepartmentsList[] Result { get { this.RaiseExceptionIfNecessary(); return ((DepartmentsList[])(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void DepartmentsGetByIDCompletedEventHandler(object sender, DepartmentsGetByIDCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class DepartmentsGetByIDCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal DepartmentsGetByIDCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public DepartmentsGetByIDResult Result { get { this.RaiseExceptionIfNecessary(); return ((DepartmentsGetByIDResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void AgentsGetAllCompletedEventHandler(object sender, AgentsGetAllCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class AgentsGetAllCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal AgentsGetAllCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public AgentsList[] Result { get { this.RaiseExceptionIfNecessary(); return ((AgentsList[])(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void AgentsGetByIDCompletedEventHandler(object sender, AgentsGetByIDCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class AgentsGetByIDCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal AgentsGetByIDCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public AgentsGetByIDResult Result { get { this.RaiseExceptionIfNecessary(); return ((AgentsGetByIDResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void CustomerInfoSetSubscriptionsCompletedEventHandler(object sender, CustomerInfoSetSubscriptionsCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class CustomerInfoSetSubscriptionsCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal CustomerInfoSetSubscriptionsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public BoolWithErrorsResult Result { get { this.RaiseExceptionIfNecessary(); return ((BoolWithErrorsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void InteractionHistoryGetThreadsCompletedEventHandler(object sender, InteractionHistoryGetThreadsCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class InteractionHistoryGetThreadsCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal InteractionHistoryGetThreadsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public InteractionHistoryGetThreadsResult Result { get { this.RaiseExceptionIfNecessary(); return ((InteractionHistoryGetThreadsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void InteractionHistoryGetThreadAllCompletedEventHandler(object sender, InteractionHistoryGetThreadAllCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class InteractionHistoryGetThreadAllCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal InteractionHistoryGetThreadAllCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public InteractionHistoryGetThreadsResult Result { get { this.RaiseExceptionIfNecessary(); return ((InteractionHistoryGetThreadsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void InteractionHistoryGetDetailsCompletedEventHandler(object sender, InteractionHistoryGetDetailsCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class InteractionHistoryGetDetailsCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal InteractionHistoryGetDetailsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public InteractionHistoryGetDetailsResult Result { get { this.RaiseExceptionIfNecessary(); return ((InteractionHistoryGetDetailsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void InteractionHistoryGetPropertiesCompletedEventHandler(object sender, InteractionHistoryGetPropertiesCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class InteractionHistoryGetPropertiesCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal InteractionHistoryGetPropertiesCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public PropertyGroup[] Result { get { this.RaiseExceptionIfNecessary(); return ((PropertyGroup[])(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void InteractionHistorySetPropertiesCompletedEventHandler(object sender, InteractionHistorySetPropertiesCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class InteractionHistorySetPropertiesCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal InteractionHistorySetPropertiesCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public BoolWithErrorsResult Result { get { this.RaiseExceptionIfNecessary(); return ((BoolWithErrorsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void InteractionGetStatusAuditCompletedEventHandler(object sender, InteractionGetStatusAuditCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class InteractionGetStatusAuditCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal InteractionGetStatusAuditCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public StatusAuditRecord[] Result { get { this.RaiseExceptionIfNecessary(); return ((StatusAuditRecord[])(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void InteractionHistoryImportCompletedEventHandler(object sender, InteractionHistoryImportCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class InteractionHistoryImportCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal InteractionHistoryImportCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public BoolWithErrorsResult Result { get { this.RaiseExceptionIfNecessary(); return ((BoolWithErrorsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void InteractionGetAttachmentCompletedEventHandler(object sender, InteractionGetAttachmentCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class InteractionGetAttachmentCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal InteractionGetAttachmentCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public InteractionGetAttachmentResult Result { get { this.RaiseExceptionIfNecessary(); return ((InteractionGetAttachmentResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void MyAccountGetDetailsCompletedEventHandler(object sender, MyAccountGetDetailsCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class MyAccountGetDetailsCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal MyAccountGetDetailsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public CustomerInfoGetDetailsResult Result { get { this.RaiseExceptionIfNecessary(); return ((CustomerInfoGetDetailsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void MyAccountSetDetailsCompletedEventHandler(object sender, MyAccountSetDetailsCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class MyAccountSetDetailsCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal MyAccountSetDetailsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public CustomerInfoSetDetailsResult Result { get { this.RaiseExceptionIfNecessary(); return ((CustomerInfoSetDetailsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void MyAccountSetDetailsAdvancedCompletedEventHandler(object sender, MyAccountSetDetailsAdvancedCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class MyAccountSetDetailsAdvancedCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal MyAccountSetDetailsAdvancedCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public CustomerInfoSetDetailsResult Result { get { this.RaiseExceptionIfNecessary(); return ((CustomerInfoSetDetailsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void MyAccountHistoryGetThreadsCompletedEventHandler(object sender, MyAccountHistoryGetThreadsCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class MyAccountHistoryGetThreadsCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal MyAccountHistoryGetThreadsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public InteractionHistoryGetThreadsResult Result { get { this.RaiseExceptionIfNecessary(); return ((InteractionHistoryGetThreadsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void MyAccountHistoryGetThreadAllCompletedEventHandler(object sender, MyAccountHistoryGetThreadAllCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class MyAccountHistoryGetThreadAllCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal MyAccountHistoryGetThreadAllCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public InteractionHistoryGetThreadsResult Result { get { this.RaiseExceptionIfNecessary(); return ((InteractionHistoryGetThreadsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void MyAccountHistoryGetDetailsCompletedEventHandler(object sender, MyAccountHistoryGetDetailsCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class MyAccountHistoryGetDetailsCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal MyAccountHistoryGetDetailsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public InteractionHistoryGetDetailsResult Result { get { this.RaiseExceptionIfNecessary(); return ((InteractionHistoryGetDetailsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void MyAccountGetSubscriptionsCompletedEventHandler(object sender, MyAccountGetSubscriptionsCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class MyAccountGetSubscriptionsCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal MyAccountGetSubscriptionsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public MyAccountGetSubscriptionsResult Result { get { this.RaiseExceptionIfNecessary(); return ((MyAccountGetSubscriptionsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void MyAccountSetSubscriptionsCompletedEventHandler(object sender, MyAccountSetSubscriptionsCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class MyAccountSetSubscriptionsCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal MyAccountSetSubscriptionsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public BoolWithErrorsResult Result { get { this.RaiseExceptionIfNecessary(); return ((BoolWithErrorsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void ContactsAddCompletedEventHandler(object sender, ContactsAddCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class ContactsAddCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal ContactsAddCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public BoolWithErrorsResult Result { get { this.RaiseExceptionIfNecessary(); return ((BoolWithErrorsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void ContactsMembershipCompletedEventHandler(object sender, ContactsMembershipCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class ContactsMembershipCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal ContactsMembershipCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public BoolWithErrorsResult Result { get { this.RaiseExceptionIfNecessary(); return ((BoolWithErrorsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void AgentEmailGetPropertiesCompletedEventHandler(object sender, AgentEmailGetPropertiesCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class AgentEmailGetPropertiesCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal AgentEmailGetPropertiesCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public PropertyGroup[] Result { get { this.RaiseExceptionIfNecessary(); return ((PropertyGroup[])(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void AgentEmailCreateCompletedEventHandler(object sender, AgentEmailCreateCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class AgentEmailCreateCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal AgentEmailCreateCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public BoolWithErrorsResult Result { get { this.RaiseExceptionIfNecessary(); return ((BoolWithErrorsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void PasswordRe_setSubmitCompletedEventHandler(object sender, PasswordRe_setSubmitCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class PasswordRe_setSubmitCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal PasswordRe_setSubmitCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public BoolWithErrorsResult Result { get { this.RaiseExceptionIfNecessary(); return ((BoolWithErrorsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void PasswordRe_setConfirmCompletedEventHandler(object sender, PasswordRe_setConfirmCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class PasswordRe_setConfirmCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal PasswordRe_setConfirmCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public BoolWithErrorsResult Result { get { this.RaiseExceptionIfNecessary(); return ((BoolWithErrorsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void AlertsGetAllCompletedEventHandler(object sender, AlertsGetAllCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class AlertsGetAllCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal AlertsGetAllCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public AlertsList[] Result { get { this.RaiseExceptionIfNecessary(); return ((AlertsList[])(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void AlertsGetByIDCompletedEventHandler(object sender, AlertsGetByIDCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class AlertsGetByIDCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal AlertsGetByIDCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public AlertsGetByIDResult Result { get { this.RaiseExceptionIfNecessary(); return ((AlertsGetByIDResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void AlertsModifyCompletedEventHandler(object sender, AlertsModifyCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class AlertsModifyCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal AlertsModifyCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public BoolWithErrorsResult Result { get { this.RaiseExceptionIfNecessary(); return ((BoolWithErrorsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void AlertsAddCompletedEventHandler(object sender, AlertsAddCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class AlertsAddCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal AlertsAddCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public BoolWithErrorsResult Result { get { this.RaiseExceptionIfNecessary(); return ((BoolWithErrorsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void AlertsGetTopicsCompletedEventHandler(object sender, AlertsGetTopicsCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class AlertsGetTopicsCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal AlertsGetTopicsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public TopicsList[] Result { get { this.RaiseExceptionIfNecessary(); return ((TopicsList[])(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void MessageSearchGetSearchFieldsCompletedEventHandler(object sender, MessageSearchGetSearchFieldsCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class MessageSearchGetSearchFieldsCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal MessageSearchGetSearchFieldsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public SearchFieldList[] Result { get { this.RaiseExceptionIfNecessary(); return ((SearchFieldList[])(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void MessageSearchGetStatusesCompletedEventHandler(object sender, MessageSearchGetStatusesCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class MessageSearchGetStatusesCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal MessageSearchGetStatusesCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public StatusesList[] Result { get { this.RaiseExceptionIfNecessary(); return ((StatusesList[])(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void MessageSearchSearchCompletedEventHandler(object sender, MessageSearchSearchCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class MessageSearchSearchCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal MessageSearchSearchCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public MessageSearchResult Result { get { this.RaiseExceptionIfNecessary(); return ((MessageSearchResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void MessageSearchSearchAdvancedCompletedEventHandler(object sender, MessageSearchSearchAdvancedCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class MessageSearchSearchAdvancedCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal MessageSearchSearchAdvancedCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public MessageSearchResult Result { get { this.RaiseExceptionIfNecessary(); return ((MessageSearchResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void AskAQuestionSubmitCompletedEventHandler(object sender, AskAQuestionSubmitCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class AskAQuestionSubmitCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal AskAQuestionSubmitCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public BoolWithErrorsResult Result { get { this.RaiseExceptionIfNecessary(); return ((BoolWithErrorsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void ForwardExternalGetDetailsCompletedEventHandler(object sender, ForwardExternalGetDetailsCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class ForwardExternalGetDetailsCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal ForwardExternalGetDetailsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public MessageQueueGetDetailsResult Result { get { this.RaiseExceptionIfNecessary(); return ((MessageQueueGetDetailsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void ForwardExternalGetAttachmentCompletedEventHandler(object sender, ForwardExternalGetAttachmentCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class ForwardExternalGetAttachmentCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal ForwardExternalGetAttachmentCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public InteractionGetAttachmentResult Result { get { this.RaiseExceptionIfNecessary(); return ((InteractionGetAttachmentResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void ForwardExternalAnswerCompletedEventHandler(object sender, ForwardExternalAnswerCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class ForwardExternalAnswerCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal ForwardExternalAnswerCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public BoolWithErrorsResult Result { get { this.RaiseExceptionIfNecessary(); return ((BoolWithErrorsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void FindAnswersGetTopicsCompletedEventHandler(object sender, FindAnswersGetTopicsCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class FindAnswersGetTopicsCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal FindAnswersGetTopicsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public FindAnswersTopicList[] Result { get { this.RaiseExceptionIfNecessary(); return ((FindAnswersTopicList[])(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void FindAnswersSearchCompletedEventHandler(object sender, FindAnswersSearchCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class FindAnswersSearchCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal FindAnswersSearchCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public MessageSearchResult Result { get { this.RaiseExceptionIfNecessary(); return ((MessageSearchResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void FindAnswersCreateCompletedEventHandler(object sender, FindAnswersCreateCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class FindAnswersCreateCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal FindAnswersCreateCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public BoolWithErrorsResult Result { get { this.RaiseExceptionIfNecessary(); return ((BoolWithErrorsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void FindAnswersGetDetailsCompletedEventHandler(object sender, FindAnswersGetDetailsCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class FindAnswersGetDetailsCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal FindAnswersGetDetailsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public FindAnswersGetDetailsResult Result { get { this.RaiseExceptionIfNecessary(); return ((FindAnswersGetDetailsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void FindAnswersSubmitFeedbackCompletedEventHandler(object sender, FindAnswersSubmitFeedbackCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class FindAnswersSubmitFeedbackCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal FindAnswersSubmitFeedbackCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public BoolWithErrorsResult Result { get { this.RaiseExceptionIfNecessary(); return ((BoolWithErrorsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void FindAnswersSubscribeCompletedEventHandler(object sender, FindAnswersSubscribeCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class FindAnswersSubscribeCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal FindAnswersSubscribeCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public BoolWithErrorsResult Result { get { this.RaiseExceptionIfNecessary(); return ((BoolWithErrorsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void FindAnswersSetDetailsCompletedEventHandler(object sender, FindAnswersSetDetailsCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class FindAnswersSetDetailsCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal FindAnswersSetDetailsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public BoolWithErrorsResult Result { get { this.RaiseExceptionIfNecessary(); return ((BoolWithErrorsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void FindAnswersSendUpdateNotificationCompletedEventHandler(object sender, FindAnswersSendUpdateNotificationCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class FindAnswersSendUpdateNotificationCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal FindAnswersSendUpdateNotificationCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public BoolWithErrorsResult Result { get { this.RaiseExceptionIfNecessary(); return ((BoolWithErrorsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void MailProcessorSmtpSendCompletedEventHandler(object sender, MailProcessorSmtpSendCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class MailProcessorSmtpSendCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal MailProcessorSmtpSendCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public MailProcessorSmtpSendResult Result { get { this.RaiseExceptionIfNecessary(); return ((MailProcessorSmtpSendResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void MailProcessorMassMailingCompletedEventHandler(object sender, MailProcessorMassMailingCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class MailProcessorMassMailingCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal MailProcessorMassMailingCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public MailProcessorMassMailingResult Result { get { this.RaiseExceptionIfNecessary(); return ((MailProcessorMassMailingResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void MailProcessorCampaignsCompletedEventHandler(object sender, MailProcessorCampaignsCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class MailProcessorCampaignsCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal MailProcessorCampaignsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public MailProcessorCampaignsResult Result { get { this.RaiseExceptionIfNecessary(); return ((MailProcessorCampaignsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void MailProcessorAlertsCompletedEventHandler(object sender, MailProcessorAlertsCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class MailProcessorAlertsCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal MailProcessorAlertsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public MailProcessorAlertsResult Result { get { this.RaiseExceptionIfNecessary(); return ((MailProcessorAlertsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void MailProcessorGetMailboxAllCompletedEventHandler(object sender, MailProcessorGetMailboxAllCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class MailProcessorGetMailboxAllCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal MailProcessorGetMailboxAllCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public MailProcessorGetMailboxResult Result { get { this.RaiseExceptionIfNecessary(); return ((MailProcessorGetMailboxResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void MailProcessorProcessRawMailCompletedEventHandler(object sender, MailProcessorProcessRawMailCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class MailProcessorProcessRawMailCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal MailProcessorProcessRawMailCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public MailProcessorProcessRawMailResult Result { get { this.RaiseExceptionIfNecessary(); return ((MailProcessorProcessRawMailResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void MassMailingListGetAllCompletedEventHandler(object sender, MassMailingListGetAllCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class MassMailingListGetAllCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal MassMailingListGetAllCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public MassMailingListList[] Result { get { this.RaiseExceptionIfNecessary(); return ((MassMailingListList[])(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void MassMailingListGetByIDCompletedEventHandler(object sender, MassMailingListGetByIDCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class MassMailingListGetByIDCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal MassMailingListGetByIDCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public MassMailingListGetByIDResult Result { get { this.RaiseExceptionIfNecessary(); return ((MassMailingListGetByIDResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void MassMailingMessageGetAllCompletedEventHandler(object sender, MassMailingMessageGetAllCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class MassMailingMessageGetAllCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal MassMailingMessageGetAllCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public MassMailingMessageList[] Result { get { this.RaiseExceptionIfNecessary(); return ((MassMailingMessageList[])(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void MassMailingMailingGetByIDCompletedEventHandler(object sender, MassMailingMailingGetByIDCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class MassMailingMailingGetByIDCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal MassMailingMailingGetByIDCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public MassMailingMailingGetByIDResult Result { get { this.RaiseExceptionIfNecessary(); return ((MassMailingMailingGetByIDResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void MassMailingLinkClickCompletedEventHandler(object sender, MassMailingLinkClickCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class MassMailingLinkClickCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal MassMailingLinkClickCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public MassMailingLinkClickResult Result { get { this.RaiseExceptionIfNecessary(); return ((MassMailingLinkClickResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void MassMailingCampaignGetAllCompletedEventHandler(object sender, MassMailingCampaignGetAllCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class MassMailingCampaignGetAllCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal MassMailingCampaignGetAllCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public MassMailingCampaignList[] Result { get { this.RaiseExceptionIfNecessary(); return ((MassMailingCampaignList[])(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void MassMailingCampaignGetByIDCompletedEventHandler(object sender, MassMailingCampaignGetByIDCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class MassMailingCampaignGetByIDCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal MassMailingCampaignGetByIDCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public MassMailingCampaignGetByIDResult Result { get { this.RaiseExceptionIfNecessary(); return ((MassMailingCampaignGetByIDResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void FormsDisplayCompletedEventHandler(object sender, FormsDisplayCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class FormsDisplayCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal FormsDisplayCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public FormsDisplayResult Result { get { this.RaiseExceptionIfNecessary(); return ((FormsDisplayResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void FormsSubmitCompletedEventHandler(object sender, FormsSubmitCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class FormsSubmitCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal FormsSubmitCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public FormsSubmitResult Result { get { this.RaiseExceptionIfNecessary(); return ((FormsSubmitResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void ServiceLevelsGetAllCompletedEventHandler(object sender, ServiceLevelsGetAllCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class ServiceLevelsGetAllCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal ServiceLevelsGetAllCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public ServiceLevelsList[] Result { get { this.RaiseExceptionIfNecessary(); return ((ServiceLevelsList[])(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void ServiceLevelsGetByIDCompletedEventHandler(object sender, ServiceLevelsGetByIDCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class ServiceLevelsGetByIDCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal ServiceLevelsGetByIDCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public ServiceLevelsGetByIDResult Result { get { this.RaiseExceptionIfNecessary(); return ((ServiceLevelsGetByIDResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void ServiceLevelsModifyCompletedEventHandler(object sender, ServiceLevelsModifyCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class ServiceLevelsModifyCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal ServiceLevelsModifyCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public BoolWithErrorsResult Result { get { this.RaiseExceptionIfNecessary(); return ((BoolWithErrorsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void ServiceLevelsAddCompletedEventHandler(object sender, ServiceLevelsAddCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class ServiceLevelsAddCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal ServiceLevelsAddCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public BoolWithErrorsResult Result { get { this.RaiseExceptionIfNecessary(); return ((BoolWithErrorsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void ServiceLevelsDeleteEffectCompletedEventHandler(object sender, ServiceLevelsDeleteEffectCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class ServiceLevelsDeleteEffectCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal ServiceLevelsDeleteEffectCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public ServiceLevelsDeleteEffectResult Result { get { this.RaiseExceptionIfNecessary(); return ((ServiceLevelsDeleteEffectResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void ServiceLevelsDeleteConfirmCompletedEventHandler(object sender, ServiceLevelsDeleteConfirmCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class ServiceLevelsDeleteConfirmCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal ServiceLevelsDeleteConfirmCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public BoolWithErrorsResult Result { get { this.RaiseExceptionIfNecessary(); return ((BoolWithErrorsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void ServiceLevelsGetContactPropertiesCompletedEventHandler(object sender, ServiceLevelsGetContactPropertiesCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class ServiceLevelsGetContactPropertiesCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal ServiceLevelsGetContactPropertiesCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public ContactPropertyDefinitionsList[] Result { get { this.RaiseExceptionIfNecessary(); return ((ContactPropertyDefinitionsList[])(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void SmtpOutPendingCompletedEventHandler(object sender, SmtpOutPendingCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class SmtpOutPendingCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal SmtpOutPendingCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public SmtpOutPendingResult Result { get { this.RaiseExceptionIfNecessary(); return ((SmtpOutPendingResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void SmtpOutRecentCompletedEventHandler(object sender, SmtpOutRecentCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class SmtpOutRecentCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal SmtpOutRecentCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public SmtpOutPendingResult Result { get { this.RaiseExceptionIfNecessary(); return ((SmtpOutPendingResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void SmtpOutDelayCompletedEventHandler(object sender, SmtpOutDelayCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class SmtpOutDelayCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal SmtpOutDelayCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public SmtpOutDelayResult Result { get { this.RaiseExceptionIfNecessary(); return ((SmtpOutDelayResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void SmtpOutRemoveCompletedEventHandler(object sender, SmtpOutRemoveCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class SmtpOutRemoveCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal SmtpOutRemoveCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public BoolWithErrorsResult Result { get { this.RaiseExceptionIfNecessary(); return ((BoolWithErrorsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void LoginContactCompletedEventHandler(object sender, LoginContactCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class LoginContactCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal LoginContactCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public LoginContactResult Result { get { this.RaiseExceptionIfNecessary(); return ((LoginContactResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void LoginLoggedInCompletedEventHandler(object sender, LoginLoggedInCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class LoginLoggedInCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal LoginLoggedInCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public LoginLoggedInResult Result { get { this.RaiseExceptionIfNecessary(); return ((LoginLoggedInResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void LoginLogoutCompletedEventHandler(object sender, LoginLogoutCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class LoginLogoutCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal LoginLogoutCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public bool Result { get { this.RaiseExceptionIfNecessary(); return ((bool)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void LoginRegisterCompletedEventHandler(object sender, LoginRegisterCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class LoginRegisterCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal LoginRegisterCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public BoolWithErrorsResult Result { get { this.RaiseExceptionIfNecessary(); return ((BoolWithErrorsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void AccessRightsGetAllCompletedEventHandler(object sender, AccessRightsGetAllCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class AccessRightsGetAllCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal AccessRightsGetAllCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public AccessRightsList[] Result { get { this.RaiseExceptionIfNecessary(); return ((AccessRightsList[])(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void ContactTypesGetAllCompletedEventHandler(object sender, ContactTypesGetAllCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class ContactTypesGetAllCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal ContactTypesGetAllCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public ContactTypesList[] Result { get { this.RaiseExceptionIfNecessary(); return ((ContactTypesList[])(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void ContactTypesGetByIDCompletedEventHandler(object sender, ContactTypesGetByIDCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class ContactTypesGetByIDCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal ContactTypesGetByIDCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public ContactTypesGetByIDResult Result { get { this.RaiseExceptionIfNecessary(); return ((ContactTypesGetByIDResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void ContactTypesAddCompletedEventHandler(object sender, ContactTypesAddCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class ContactTypesAddCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal ContactTypesAddCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public BoolWithErrorsResult Result { get { this.RaiseExceptionIfNecessary(); return ((BoolWithErrorsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void ContactTypesModifyCompletedEventHandler(object sender, ContactTypesModifyCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class ContactTypesModifyCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal ContactTypesModifyCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public BoolWithErrorsResult Result { get { this.RaiseExceptionIfNecessary(); return ((BoolWithErrorsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void SegmentsGetAllCompletedEventHandler(object sender, SegmentsGetAllCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class SegmentsGetAllCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal SegmentsGetAllCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public SegmentsList[] Result { get { this.RaiseExceptionIfNecessary(); return ((SegmentsList[])(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void SegmentsGetByIDCompletedEventHandler(object sender, SegmentsGetByIDCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class SegmentsGetByIDCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal SegmentsGetByIDCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public SegmentsGetByIDResult Result { get { this.RaiseExceptionIfNecessary(); return ((SegmentsGetByIDResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void WebsitesGetAllTopicsCompletedEventHandler(object sender, WebsitesGetAllTopicsCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class WebsitesGetAllTopicsCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal WebsitesGetAllTopicsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public TopicsList[] Result { get { this.RaiseExceptionIfNecessary(); return ((TopicsList[])(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void SkillsGetAllCompletedEventHandler(object sender, SkillsGetAllCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class SkillsGetAllCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal SkillsGetAllCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public SkillsList[] Result { get { this.RaiseExceptionIfNecessary(); return ((SkillsList[])(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void SkillsAddCompletedEventHandler(object sender, SkillsAddCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class SkillsAddCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal SkillsAddCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public BoolWithErrorsResult Result { get { this.RaiseExceptionIfNecessary(); return ((BoolWithErrorsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void SkillsGetByIDCompletedEventHandler(object sender, SkillsGetByIDCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class SkillsGetByIDCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal SkillsGetByIDCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public SkillsGetByIDResult Result { get { this.RaiseExceptionIfNecessary(); return ((SkillsGetByIDResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void SkillsGetPropertiesCompletedEventHandler(object sender, SkillsGetPropertiesCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class SkillsGetPropertiesCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal SkillsGetPropertiesCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public InteractionPropertyDefinitionsList[] Result { get { this.RaiseExceptionIfNecessary(); return ((InteractionPropertyDefinitionsList[])(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void SkillsModifyCompletedEventHandler(object sender, SkillsModifyCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class SkillsModifyCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal SkillsModifyCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public BoolWithErrorsResult Result { get { this.RaiseExceptionIfNecessary(); return ((BoolWithErrorsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void SkillsDeleteEffectCompletedEventHandler(object sender, SkillsDeleteEffectCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class SkillsDeleteEffectCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal SkillsDeleteEffectCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public SkillsDeleteEffectResult Result { get { this.RaiseExceptionIfNecessary(); return ((SkillsDeleteEffectResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void SkillsDeleteConfirmCompletedEventHandler(object sender, SkillsDeleteConfirmCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class SkillsDeleteConfirmCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal SkillsDeleteConfirmCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public BoolWithErrorsResult Result { get { this.RaiseExceptionIfNecessary(); return ((BoolWithErrorsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void AdditionalDetailsGetAllCompletedEventHandler(object sender, AdditionalDetailsGetAllCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class AdditionalDetailsGetAllCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal AdditionalDetailsGetAllCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public AdditionalDetailsList[] Result { get { this.RaiseExceptionIfNecessary(); return ((AdditionalDetailsList[])(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void AdditionalDetailsGetByIDCompletedEventHandler(object sender, AdditionalDetailsGetByIDCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class AdditionalDetailsGetByIDCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal AdditionalDetailsGetByIDCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public AdditionalDetailsGetByIDResult Result { get { this.RaiseExceptionIfNecessary(); return ((AdditionalDetailsGetByIDResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void AdditionalDetailsModifyCompletedEventHandler(object sender, AdditionalDetailsModifyCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class AdditionalDetailsModifyCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal AdditionalDetailsModifyCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public BoolWithErrorsResult Result { get { this.RaiseExceptionIfNecessary(); return ((BoolWithErrorsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void AdditionalDetailsAddCompletedEventHandler(object sender, AdditionalDetailsAddCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class AdditionalDetailsAddCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal AdditionalDetailsAddCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public BoolWithErrorsResult Result { get { this.RaiseExceptionIfNecessary(); return ((BoolWithErrorsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void ContactPropertyDefinitionsGetAllCompletedEventHandler(object sender, ContactPropertyDefinitionsGetAllCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class ContactPropertyDefinitionsGetAllCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal ContactPropertyDefinitionsGetAllCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public ContactPropertyDefinitionsList[] Result { get { this.RaiseExceptionIfNecessary(); return ((ContactPropertyDefinitionsList[])(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void ContactPropertyDefinitionsGetByIDCompletedEventHandler(object sender, ContactPropertyDefinitionsGetByIDCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class ContactPropertyDefinitionsGetByIDCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal ContactPropertyDefinitionsGetByIDCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public ContactPropertyDefinitionsGetByIDResult Result { get { this.RaiseExceptionIfNecessary(); return ((ContactPropertyDefinitionsGetByIDResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void ContactPropertyDefinitionsModifyCompletedEventHandler(object sender, ContactPropertyDefinitionsModifyCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class ContactPropertyDefinitionsModifyCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal ContactPropertyDefinitionsModifyCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public BoolWithErrorsResult Result { get { this.RaiseExceptionIfNecessary(); return ((BoolWithErrorsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void ContactPropertyDefinitionsAddCompletedEventHandler(object sender, ContactPropertyDefinitionsAddCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class ContactPropertyDefinitionsAddCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal ContactPropertyDefinitionsAddCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public BoolWithErrorsResult Result { get { this.RaiseExceptionIfNecessary(); return ((BoolWithErrorsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void ContactPropertyDefinitionsValueTypesCompletedEventHandler(object sender, ContactPropertyDefinitionsValueTypesCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class ContactPropertyDefinitionsValueTypesCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal ContactPropertyDefinitionsValueTypesCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public ContactPropertyDefinitionsTypesList[] Result { get { this.RaiseExceptionIfNecessary(); return ((ContactPropertyDefinitionsTypesList[])(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void ContactPropertyDefinitionsDeleteEffectCompletedEventHandler(object sender, ContactPropertyDefinitionsDeleteEffectCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class ContactPropertyDefinitionsDeleteEffectCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal ContactPropertyDefinitionsDeleteEffectCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public ContactPropertyDefinitionsDeleteEffectResult Result { get { this.RaiseExceptionIfNecessary(); return ((ContactPropertyDefinitionsDeleteEffectResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void ContactPropertyDefinitionsDeleteConfirmCompletedEventHandler(object sender, ContactPropertyDefinitionsDeleteConfirmCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class ContactPropertyDefinitionsDeleteConfirmCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal ContactPropertyDefinitionsDeleteConfirmCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public BoolWithErrorsResult Result { get { this.RaiseExceptionIfNecessary(); return ((BoolWithErrorsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void ContactPropertyDefinitionsGetAgentSettingsCompletedEventHandler(object sender, ContactPropertyDefinitionsGetAgentSettingsCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class ContactPropertyDefinitionsGetAgentSettingsCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal ContactPropertyDefinitionsGetAgentSettingsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public ContactPropertyDefinitionsList[] Result { get { this.RaiseExceptionIfNecessary(); return ((ContactPropertyDefinitionsList[])(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void InteractionPropertyDefinitionsGetAllCompletedEventHandler(object sender, InteractionPropertyDefinitionsGetAllCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class InteractionPropertyDefinitionsGetAllCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal InteractionPropertyDefinitionsGetAllCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public InteractionPropertyDefinitionsList[] Result { get { this.RaiseExceptionIfNecessary(); return ((InteractionPropertyDefinitionsList[])(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void InteractionPropertyDefinitionsGetByIDCompletedEventHandler(object sender, InteractionPropertyDefinitionsGetByIDCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class InteractionPropertyDefinitionsGetByIDCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal InteractionPropertyDefinitionsGetByIDCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public InteractionPropertyDefinitionsGetByIDResult Result { get { this.RaiseExceptionIfNecessary(); return ((InteractionPropertyDefinitionsGetByIDResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void InteractionPropertyDefinitionsModifyCompletedEventHandler(object sender, InteractionPropertyDefinitionsModifyCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class InteractionPropertyDefinitionsModifyCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal InteractionPropertyDefinitionsModifyCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public BoolWithErrorsResult Result { get { this.RaiseExceptionIfNecessary(); return ((BoolWithErrorsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void InteractionPropertyDefinitionsAddCompletedEventHandler(object sender, InteractionPropertyDefinitionsAddCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class InteractionPropertyDefinitionsAddCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal InteractionPropertyDefinitionsAddCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public BoolWithErrorsResult Result { get { this.RaiseExceptionIfNecessary(); return ((BoolWithErrorsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void InteractionPropertyDefinitionsDeleteEffectCompletedEventHandler(object sender, InteractionPropertyDefinitionsDeleteEffectCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class InteractionPropertyDefinitionsDeleteEffectCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal InteractionPropertyDefinitionsDeleteEffectCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public InteractionPropertyDefinitionsDeleteEffectResult Result { get { this.RaiseExceptionIfNecessary(); return ((InteractionPropertyDefinitionsDeleteEffectResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void InteractionPropertyDefinitionsDeleteConfirmCompletedEventHandler(object sender, InteractionPropertyDefinitionsDeleteConfirmCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class InteractionPropertyDefinitionsDeleteConfirmCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal InteractionPropertyDefinitionsDeleteConfirmCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public BoolWithErrorsResult Result { get { this.RaiseExceptionIfNecessary(); return ((BoolWithErrorsResult)(this.results[0])); } }
    }

    [GeneratedCode("System.Web.Services", "4.8.4084.0")]
    public delegate void AutoResponsesGetAllCompletedEventHandler(object sender, AutoResponsesGetAllCompletedEventArgs e);
    [GeneratedCode("System.Web.Services", "4.8.4084.0"), DebuggerStepThrough, DesignerCategory("code")]
    public partial class AutoResponsesGetAllCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal AutoResponsesGetAllCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public AutoResponsesList[] Result { get { this.RaiseExceptionIfNecessary(); return ((AutoResponsesList[])(this.results[0])); } }
    }
}
