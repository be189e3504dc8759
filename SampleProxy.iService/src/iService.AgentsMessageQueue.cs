#pragma warning disable 1591

namespace SampleProxy.iService {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    public partial class iService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/AgentsGetAgentTypes", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("contactType", IsNullable=false)]
        public ContactTypesList[] AgentsGetAgentTypes(bool isCreateNotModify) {
            object[] results = this.Invoke("AgentsGetAgentTypes", new object[] {
                        isCreateNotModify});
            return ((ContactTypesList[])(results[0]));
        }
        
        /// <remarks/>
        public void AgentsGetAgentTypesAsync(bool isCreateNotModify) {
            this.AgentsGetAgentTypesAsync(isCreateNotModify, null);
        }
        
        /// <remarks/>
        public void AgentsGetAgentTypesAsync(bool isCreateNotModify, object userState) {
            if ((this.AgentsGetAgentTypesOperationCompleted == null)) {
                this.AgentsGetAgentTypesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAgentsGetAgentTypesOperationCompleted);
            }
            this.InvokeAsync("AgentsGetAgentTypes", new object[] {
                        isCreateNotModify}, this.AgentsGetAgentTypesOperationCompleted, userState);
        }
        
        private void OnAgentsGetAgentTypesOperationCompleted(object arg) {
            if ((this.AgentsGetAgentTypesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AgentsGetAgentTypesCompleted(this, new AgentsGetAgentTypesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/AgentsGetSettings", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public CustomerInfoGetDetailsResult AgentsGetSettings(string contactID) {
            object[] results = this.Invoke("AgentsGetSettings", new object[] {
                        contactID});
            return ((CustomerInfoGetDetailsResult)(results[0]));
        }
        
        /// <remarks/>
        public void AgentsGetSettingsAsync(string contactID) {
            this.AgentsGetSettingsAsync(contactID, null);
        }
        
        /// <remarks/>
        public void AgentsGetSettingsAsync(string contactID, object userState) {
            if ((this.AgentsGetSettingsOperationCompleted == null)) {
                this.AgentsGetSettingsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAgentsGetSettingsOperationCompleted);
            }
            this.InvokeAsync("AgentsGetSettings", new object[] {
                        contactID}, this.AgentsGetSettingsOperationCompleted, userState);
        }
        
        private void OnAgentsGetSettingsOperationCompleted(object arg) {
            if ((this.AgentsGetSettingsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AgentsGetSettingsCompleted(this, new AgentsGetSettingsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/AgentsLogout", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool AgentsLogout(string agentContactID) {
            object[] results = this.Invoke("AgentsLogout", new object[] {
                        agentContactID});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void AgentsLogoutAsync(string agentContactID) {
            this.AgentsLogoutAsync(agentContactID, null);
        }
        
        /// <remarks/>
        public void AgentsLogoutAsync(string agentContactID, object userState) {
            if ((this.AgentsLogoutOperationCompleted == null)) {
                this.AgentsLogoutOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAgentsLogoutOperationCompleted);
            }
            this.InvokeAsync("AgentsLogout", new object[] {
                        agentContactID}, this.AgentsLogoutOperationCompleted, userState);
        }
        
        private void OnAgentsLogoutOperationCompleted(object arg) {
            if ((this.AgentsLogoutCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AgentsLogoutCompleted(this, new AgentsLogoutCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/AgentsGetSegments", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("segment", IsNullable=false)]
        public SegmentsList[] AgentsGetSegments() {
            object[] results = this.Invoke("AgentsGetSegments", new object[0]);
            return ((SegmentsList[])(results[0]));
        }
        
        /// <remarks/>
        public void AgentsGetSegmentsAsync() {
            this.AgentsGetSegmentsAsync(null);
        }
        
        /// <remarks/>
        public void AgentsGetSegmentsAsync(object userState) {
            if ((this.AgentsGetSegmentsOperationCompleted == null)) {
                this.AgentsGetSegmentsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAgentsGetSegmentsOperationCompleted);
            }
            this.InvokeAsync("AgentsGetSegments", new object[0], this.AgentsGetSegmentsOperationCompleted, userState);
        }
        
        private void OnAgentsGetSegmentsOperationCompleted(object arg) {
            if ((this.AgentsGetSegmentsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AgentsGetSegmentsCompleted(this, new AgentsGetSegmentsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/MessageQueueNumberAvailable", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public MessageQueueNumberAvailableResult MessageQueueNumberAvailable() {
            object[] results = this.Invoke("MessageQueueNumberAvailable", new object[0]);
            return ((MessageQueueNumberAvailableResult)(results[0]));
        }
        
        /// <remarks/>
        public void MessageQueueNumberAvailableAsync() {
            this.MessageQueueNumberAvailableAsync(null);
        }
        
        /// <remarks/>
        public void MessageQueueNumberAvailableAsync(object userState) {
            if ((this.MessageQueueNumberAvailableOperationCompleted == null)) {
                this.MessageQueueNumberAvailableOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMessageQueueNumberAvailableOperationCompleted);
            }
            this.InvokeAsync("MessageQueueNumberAvailable", new object[0], this.MessageQueueNumberAvailableOperationCompleted, userState);
        }
        
        private void OnMessageQueueNumberAvailableOperationCompleted(object arg) {
            if ((this.MessageQueueNumberAvailableCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.MessageQueueNumberAvailableCompleted(this, new MessageQueueNumberAvailableCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/MessageQueueGetNext", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public BoolWithErrorsResult MessageQueueGetNext() {
            object[] results = this.Invoke("MessageQueueGetNext", new object[0]);
            return ((BoolWithErrorsResult)(results[0]));
        }
        
        /// <remarks/>
        public void MessageQueueGetNextAsync() {
            this.MessageQueueGetNextAsync(null);
        }
        
        /// <remarks/>
        public void MessageQueueGetNextAsync(object userState) {
            if ((this.MessageQueueGetNextOperationCompleted == null)) {
                this.MessageQueueGetNextOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMessageQueueGetNextOperationCompleted);
            }
            this.InvokeAsync("MessageQueueGetNext", new object[0], this.MessageQueueGetNextOperationCompleted, userState);
        }
        
        private void OnMessageQueueGetNextOperationCompleted(object arg) {
            if ((this.MessageQueueGetNextCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.MessageQueueGetNextCompleted(this, new MessageQueueGetNextCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/MessageQueueGetApprove", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public BoolWithErrorsResult MessageQueueGetApprove() {
            object[] results = this.Invoke("MessageQueueGetApprove", new object[0]);
            return ((BoolWithErrorsResult)(results[0]));
        }
        
        /// <remarks/>
        public void MessageQueueGetApproveAsync() {
            this.MessageQueueGetApproveAsync(null);
        }
        
        /// <remarks/>
        public void MessageQueueGetApproveAsync(object userState) {
            if ((this.MessageQueueGetApproveOperationCompleted == null)) {
                this.MessageQueueGetApproveOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMessageQueueGetApproveOperationCompleted);
            }
            this.InvokeAsync("MessageQueueGetApprove", new object[0], this.MessageQueueGetApproveOperationCompleted, userState);
        }
        
        private void OnMessageQueueGetApproveOperationCompleted(object arg) {
            if ((this.MessageQueueGetApproveCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.MessageQueueGetApproveCompleted(this, new MessageQueueGetApproveCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/MessageQueueListInbox", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public MessageQueueListInboxResult MessageQueueListInbox(ThreadSortColumn[] sort) {
            object[] results = this.Invoke("MessageQueueListInbox", new object[] {
                        sort});
            return ((MessageQueueListInboxResult)(results[0]));
        }
        
        /// <remarks/>
        public void MessageQueueListInboxAsync(ThreadSortColumn[] sort) {
            this.MessageQueueListInboxAsync(sort, null);
        }
        
        /// <remarks/>
        public void MessageQueueListInboxAsync(ThreadSortColumn[] sort, object userState) {
            if ((this.MessageQueueListInboxOperationCompleted == null)) {
                this.MessageQueueListInboxOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMessageQueueListInboxOperationCompleted);
            }
            this.InvokeAsync("MessageQueueListInbox", new object[] {
                        sort}, this.MessageQueueListInboxOperationCompleted, userState);
        }
        
        private void OnMessageQueueListInboxOperationCompleted(object arg) {
            if ((this.MessageQueueListInboxCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.MessageQueueListInboxCompleted(this, new MessageQueueListInboxCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/MessageQueueListWaitingReply", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public MessageQueueListInboxResult MessageQueueListWaitingReply(ThreadSortColumn[] sort) {
            object[] results = this.Invoke("MessageQueueListWaitingReply", new object[] {
                        sort});
            return ((MessageQueueListInboxResult)(results[0]));
        }
        
        /// <remarks/>
        public void MessageQueueListWaitingReplyAsync(ThreadSortColumn[] sort) {
            this.MessageQueueListWaitingReplyAsync(sort, null);
        }
        
        /// <remarks/>
        public void MessageQueueListWaitingReplyAsync(ThreadSortColumn[] sort, object userState) {
            if ((this.MessageQueueListWaitingReplyOperationCompleted == null)) {
                this.MessageQueueListWaitingReplyOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMessageQueueListWaitingReplyOperationCompleted);
            }
            this.InvokeAsync("MessageQueueListWaitingReply", new object[] {
                        sort}, this.MessageQueueListWaitingReplyOperationCompleted, userState);
        }
        
        private void OnMessageQueueListWaitingReplyOperationCompleted(object arg) {
            if ((this.MessageQueueListWaitingReplyCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.MessageQueueListWaitingReplyCompleted(this, new MessageQueueListWaitingReplyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/MessageQueueListApproveBox", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public MessageQueueListInboxResult MessageQueueListApproveBox(ThreadSortColumn[] sort) {
            object[] results = this.Invoke("MessageQueueListApproveBox", new object[] {
                        sort});
            return ((MessageQueueListInboxResult)(results[0]));
        }
        
        /// <remarks/>
        public void MessageQueueListApproveBoxAsync(ThreadSortColumn[] sort) {
            this.MessageQueueListApproveBoxAsync(sort, null);
        }
        
        /// <remarks/>
        public void MessageQueueListApproveBoxAsync(ThreadSortColumn[] sort, object userState) {
            if ((this.MessageQueueListApproveBoxOperationCompleted == null)) {
                this.MessageQueueListApproveBoxOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMessageQueueListApproveBoxOperationCompleted);
            }
            this.InvokeAsync("MessageQueueListApproveBox", new object[] {
                        sort}, this.MessageQueueListApproveBoxOperationCompleted, userState);
        }
        
        private void OnMessageQueueListApproveBoxOperationCompleted(object arg) {
            if ((this.MessageQueueListApproveBoxCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.MessageQueueListApproveBoxCompleted(this, new MessageQueueListApproveBoxCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/MessageQueueGetDetails", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public MessageQueueGetDetailsResult MessageQueueGetDetails(string interactionID) {
            object[] results = this.Invoke("MessageQueueGetDetails", new object[] {
                        interactionID});
            return ((MessageQueueGetDetailsResult)(results[0]));
        }
        
        /// <remarks/>
        public void MessageQueueGetDetailsAsync(string interactionID) {
            this.MessageQueueGetDetailsAsync(interactionID, null);
        }
        
        /// <remarks/>
        public void MessageQueueGetDetailsAsync(string interactionID, object userState) {
            if ((this.MessageQueueGetDetailsOperationCompleted == null)) {
                this.MessageQueueGetDetailsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMessageQueueGetDetailsOperationCompleted);
            }
            this.InvokeAsync("MessageQueueGetDetails", new object[] {
                        interactionID}, this.MessageQueueGetDetailsOperationCompleted, userState);
        }
        
        private void OnMessageQueueGetDetailsOperationCompleted(object arg) {
            if ((this.MessageQueueGetDetailsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.MessageQueueGetDetailsCompleted(this, new MessageQueueGetDetailsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/MessageQueueGetAgents", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("agent", IsNullable=false)]
        public AgentsList[] MessageQueueGetAgents(string interactionID) {
            object[] results = this.Invoke("MessageQueueGetAgents", new object[] {
                        interactionID});
            return ((AgentsList[])(results[0]));
        }
        
        /// <remarks/>
        public void MessageQueueGetAgentsAsync(string interactionID) {
            this.MessageQueueGetAgentsAsync(interactionID, null);
        }
        
        /// <remarks/>
        public void MessageQueueGetAgentsAsync(string interactionID, object userState) {
            if ((this.MessageQueueGetAgentsOperationCompleted == null)) {
                this.MessageQueueGetAgentsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMessageQueueGetAgentsOperationCompleted);
            }
            this.InvokeAsync("MessageQueueGetAgents", new object[] {
                        interactionID}, this.MessageQueueGetAgentsOperationCompleted, userState);
        }
        
        private void OnMessageQueueGetAgentsOperationCompleted(object arg) {
            if ((this.MessageQueueGetAgentsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.MessageQueueGetAgentsCompleted(this, new MessageQueueGetAgentsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zendatra.com/iService")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://zendatra.com/iService", IsNullable=false)]
    public partial class UserSpecifiedHostAddress : System.Web.Services.Protocols.SoapHeader {
        
        private string addressField;
        
        private System.Xml.XmlAttribute[] anyAttrField;
        
        /// <remarks/>
        public string address {
            get {
                return this.addressField;
            }
            set {
                this.addressField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAnyAttributeAttribute()]
        public System.Xml.XmlAttribute[] AnyAttr {
            get {
                return this.anyAttrField;
            }
            set {
                this.anyAttrField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zendatra.com/iService")]
    public partial class MessageQueueListInboxResult {
        
        private int totalCountField;
        
        private InteractionList[] interactionField;
        
        /// <remarks/>
        public int totalCount {
            get {
                return this.totalCountField;
            }
            set {
                this.totalCountField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("interaction")]
        public InteractionList[] interaction {
            get {
                return this.interactionField;
            }
            set {
                this.interactionField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zendatra.com/iService")]
    public partial class InteractionList {
        
        private string idField;
        
        private string customerIDField;
        
        private string customerNameField;
        
        private string fromAddressField;
        
        private System.DateTime dateField;
        
        private string subjectField;
        
        private string typeField;
        
        private string statusField;
        
        private string[] tagsField;
        
        private string topicIDField;
        
        private string topicNameField;
        
        private string segmentIDField;
        
        private string threadIDField;
        
        private SetProperty[] propertiesField;
        
        private string previewTextField;
        
        private bool previewIsAgentField;
        
        private bool isDeletedField;
        
        /// <remarks/>
        public string id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        /// <remarks/>
        public string customerID {
            get {
                return this.customerIDField;
            }
            set {
                this.customerIDField = value;
            }
        }
        
        /// <remarks/>
        public string customerName {
            get {
                return this.customerNameField;
            }
            set {
                this.customerNameField = value;
            }
        }
        
        /// <remarks/>
        public string fromAddress {
            get {
                return this.fromAddressField;
            }
            set {
                this.fromAddressField = value;
            }
        }
        
        /// <remarks/>
        public System.DateTime date {
            get {
                return this.dateField;
            }
            set {
                this.dateField = value;
            }
        }
        
        /// <remarks/>
        public string subject {
            get {
                return this.subjectField;
            }
            set {
                this.subjectField = value;
            }
        }
        
        /// <remarks/>
        public string type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        /// <remarks/>
        public string status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        /// <remarks/>
        public string[] tags {
            get {
                return this.tagsField;
            }
            set {
                this.tagsField = value;
            }
        }
        
        /// <remarks/>
        public string topicID {
            get {
                return this.topicIDField;
            }
            set {
                this.topicIDField = value;
            }
        }
        
        /// <remarks/>
        public string topicName {
            get {
                return this.topicNameField;
            }
            set {
                this.topicNameField = value;
            }
        }
        
        /// <remarks/>
        public string segmentID {
            get {
                return this.segmentIDField;
            }
            set {
                this.segmentIDField = value;
            }
        }
        
        /// <remarks/>
        public string threadID {
            get {
                return this.threadIDField;
            }
            set {
                this.threadIDField = value;
            }
        }
        
        /// <remarks/>
        public SetProperty[] properties {
            get {
                return this.propertiesField;
            }
            set {
                this.propertiesField = value;
            }
        }
        
        /// <remarks/>
        public string previewText {
            get {
                return this.previewTextField;
            }
            set {
                this.previewTextField = value;
            }
        }
        
        /// <remarks/>
        public bool previewIsAgent {
            get {
                return this.previewIsAgentField;
            }
            set {
                this.previewIsAgentField = value;
            }
        }
        
        /// <remarks/>
        public bool isDeleted {
            get {
                return this.isDeletedField;
            }
            set {
                this.isDeletedField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zendatra.com/iService")]
    public partial class SetProperty {
        
        private string propertyIDField;
        
        private PropertyValue[] valueField;
        
        /// <remarks/>
        public string propertyID {
            get {
                return this.propertyIDField;
            }
            set {
                this.propertyIDField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("value")]
        public PropertyValue[] value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zendatra.com/iService")]
    public partial class PropertyValue {
        
        private string descriptionField;
        
        private string valueField;

        private string valueDateUtcField;

        private string valueDatetimeUtcField;
        
        private System.Nullable<int> valueIntField;
        
        private System.Nullable<decimal> valueNumberField;
        
        /// <remarks/>
        public string description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        /// <remarks/>
        public string value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
        
        /// <remarks/>
        public string valueDateUtc {
            get {
                return this.valueDateUtcField;
            }
            set {
                this.valueDateUtcField = value;
            }
        }
        
        /// <remarks/>
        public string valueDatetimeUtc {
            get {
                return this.valueDatetimeUtcField;
            }
            set {
                this.valueDatetimeUtcField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<int> valueInt {
            get {
                return this.valueIntField;
            }
            set {
                this.valueIntField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<decimal> valueNumber {
            get {
                return this.valueNumberField;
            }
            set {
                this.valueNumberField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://zendatra.com/iService")]
    public partial class MessageQueueNumberAvailableResult {
        
        private int numAvailableField;
        
        private int numApproveField;
        
        /// <remarks/>
        public int numAvailable {
            get {
                return this.numAvailableField;
            }
            set {
                this.numAvailableField = value;
            }
        }
        
        /// <remarks/>
        public int numApprove {
            get {
                return this.numApproveField;
            }
            set {
                this.numApproveField = value;
            }
        }
    }
}

#pragma warning restore 1591
