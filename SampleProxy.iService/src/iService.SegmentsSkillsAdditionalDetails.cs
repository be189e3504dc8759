#pragma warning disable 1591

namespace SampleProxy.iService {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.ComponentModel;
    using System.Xml.Serialization;
    
    
    public partial class iService : System.Web.Services.Protocols.SoapHttpClientProtocol {

        /// <remarks/>
        public void ContactTypesAddAsync(string typeName, object userState) {
            // The callback is built once per proxy instance and kept in this field, so repeated
            // ContactTypesAddAsync calls reuse one delegate instead of allocating a new one each
            // time.
            if ((this.ContactTypesAddOperationCompleted == null)) {
                // The delegate targets OnContactTypesAddOperationCompleted. InvokeAsync posts it,
                // with an InvokeCompletedEventArgs as its argument, to the synchronization context
                // that was current when the call started, so in a UI application the handler runs
                // on the UI thread.
                this.ContactTypesAddOperationCompleted = new System.Threading.SendOrPostCallback(this.OnContactTypesAddOperationCompleted);
            }
            // The string must name a SOAP method of this class, because InvokeAsync looks the
            // operation up by that name to get its action, namespaces and headers. Renaming the C#
            // method without changing this literal fails at run time, not at build time. A
            // non-null userState must not be shared by two calls still outstanding, since the
            // protocol uses it to tell them apart and to cancel one.
            this.InvokeAsync("ContactTypesAdd", new object[] {
                        typeName}, this.ContactTypesAddOperationCompleted, userState);
        }
        
        /// <summary>
        /// Runs when the request ends, whether it succeeded, failed or was cancelled; all three
        /// outcomes arrive through the one argument.
        /// </summary>
        private void OnContactTypesAddOperationCompleted(object arg) {
            // With no subscriber the outcome is dropped silently, errors included. A caller must
            // attach to ContactTypesAddCompleted before starting the call to learn anything about
            // it.
            if ((this.ContactTypesAddCompleted != null)) {
                // The cast matches what InvokeAsync hands its callback, an
                // InvokeCompletedEventArgs built from the finished request.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Results is the raw object array read from the response. It is passed on
                // unchanged with the error, cancel flag and the caller's userState, so a handler
                // can match the outcome to the request it started.
                this.ContactTypesAddCompleted(this, new ContactTypesAddCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/ContactTypesModify", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public BoolWithErrorsResult ContactTypesModify(string contactTypeID, ContactTypesGetByIDResult details) {
            // Invoke blocks until the response arrives. It writes contactTypeID and details, in
            // this order, as children of a wrapped literal request element, and on a SOAP fault or
            // a transport failure it throws instead of returning.
            object[] results = this.Invoke("ContactTypesModify", new object[] {
                        contactTypeID,
                        details});
            // results holds the response values with the return value first, so for this
            // single-value reply it has length 1. A null results[0] passes the cast, and the
            // caller then receives null rather than an exception.
            return ((BoolWithErrorsResult)(results[0]));
        }
        
        /// <remarks/>
        public void ContactTypesModifyAsync(string contactTypeID, ContactTypesGetByIDResult details) {
            // Passing null as userState leaves the call without a caller token, and the
            // ContactTypesModifyCompleted event then reports a null UserState.
            this.ContactTypesModifyAsync(contactTypeID, details, null);
        }
        
        /// <remarks/>
        public void ContactTypesModifyAsync(string contactTypeID, ContactTypesGetByIDResult details, object userState) {
            // The field starts null and is filled on first use, after which this test is false and
            // the cached delegate is reused.
            if ((this.ContactTypesModifyOperationCompleted == null)) {
                this.ContactTypesModifyOperationCompleted = new System.Threading.SendOrPostCallback(this.OnContactTypesModifyOperationCompleted);
            }
            // details is serialized by XmlSerializer as one element after contactTypeID, mirroring
            // the parameter order of the blocking ContactTypesModify.
            this.InvokeAsync("ContactTypesModify", new object[] {
                        contactTypeID,
                        details}, this.ContactTypesModifyOperationCompleted, userState);
        }
        
        /// <summary>
        /// Invoked by the protocol through the cached delegate, never directly by callers.
        /// </summary>
        private void OnContactTypesModifyOperationCompleted(object arg) {
            // Cancelled is set when the call was stopped through CancelAsync with its userState,
            // and Error is set when Invoke would have thrown; either way the event fires only when
            // a handler is attached.
            if ((this.ContactTypesModifyCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The four values are handed over in the same order that every other completion
                // handler in this class uses.
                this.ContactTypesModifyCompleted(this, new ContactTypesModifyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/SegmentsGetAll", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("segment", IsNullable=false)]
        public SegmentsList[] SegmentsGetAll() {
            // An empty parameter array fits an operation without inputs, so the request body is
            // just the empty wrapper element.
            object[] results = this.Invoke("SegmentsGetAll", new object[0]);
            // Each array item is read from an element named segment, per the XmlArrayItem
            // attribute on the return value, and IsNullable=false declares those item elements as
            // not nillable. A reply with three segment elements becomes a SegmentsList array of
            // length 3 in results[0].
            return ((SegmentsList[])(results[0]));
        }
        
        /// <remarks/>
        public void SegmentsGetAllAsync() {
            // Forwards with a null userState, which is enough when only one SegmentsGetAll call is
            // in flight at a time.
            this.SegmentsGetAllAsync(null);
        }
        
        /// <remarks/>
        public void SegmentsGetAllAsync(object userState) {
            if ((this.SegmentsGetAllOperationCompleted == null)) {
                this.SegmentsGetAllOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSegmentsGetAllOperationCompleted);
            }
            // Like the blocking method, this sends an empty parameter array; the operation name
            // ties it to the same attributes, so the three headers are sent here too.
            this.InvokeAsync("SegmentsGetAll", new object[0], this.SegmentsGetAllOperationCompleted, userState);
        }
        
        private void OnSegmentsGetAllOperationCompleted(object arg) {
            // Without a SegmentsGetAllCompleted subscriber the fetched list is thrown away.
            if ((this.SegmentsGetAllCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The raw Results array is passed through unchanged, with the segment array still
                // inside it as its first element.
                this.SegmentsGetAllCompleted(this, new SegmentsGetAllCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/SegmentsGetByID", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SegmentsGetByIDResult SegmentsGetByID(string segmentID) {
            // segmentID is sent as a plain string. No null or empty check is made here, so
            // whatever the caller passes is handed to the serializer as is.
            object[] results = this.Invoke("SegmentsGetByID", new object[] {
                        segmentID});
            // The single returned element is cast to SegmentsGetByIDResult; a missing one gives
            // null, not an error.
            return ((SegmentsGetByIDResult)(results[0]));
        }
        
        /// <remarks/>
        public void SegmentsGetByIDAsync(string segmentID) {
            // Convenience overload that forwards with no caller token.
            this.SegmentsGetByIDAsync(segmentID, null);
        }
        
        /// <remarks/>
        public void SegmentsGetByIDAsync(string segmentID, object userState) {
            // Lazy creation of the shared SegmentsGetByID callback, the same pattern as the other
            // Async methods.
            if ((this.SegmentsGetByIDOperationCompleted == null)) {
                this.SegmentsGetByIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSegmentsGetByIDOperationCompleted);
            }
            // The parameter order here must match the blocking SegmentsGetByID, because both are
            // described by the same operation name.
            this.InvokeAsync("SegmentsGetByID", new object[] {
                        segmentID}, this.SegmentsGetByIDOperationCompleted, userState);
        }
        
        private void OnSegmentsGetByIDOperationCompleted(object arg) {
            // A call with no SegmentsGetByIDCompleted handler still goes over the wire, but its
            // reply is ignored.
            if ((this.SegmentsGetByIDCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SegmentsGetByIDCompleted(this, new SegmentsGetByIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/WebsitesGetAllTopics", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("topic", IsNullable=false)]
        public TopicsList[] WebsitesGetAllTopics() {
            // No inputs are sent; the reply is read as a list whose items are named topic.
            object[] results = this.Invoke("WebsitesGetAllTopics", new object[0]);
            // The cast expects a TopicsList array; a reply with no topic elements gives an empty
            // or null array depending on what the response holds, and both reach the caller
            // unchanged.
            return ((TopicsList[])(results[0]));
        }
        
        /// <remarks/>
        public void WebsitesGetAllTopicsAsync() {
            // Forwards with a null userState.
            this.WebsitesGetAllTopicsAsync(null);
        }
        
        /// <remarks/>
        public void WebsitesGetAllTopicsAsync(object userState) {
            if ((this.WebsitesGetAllTopicsOperationCompleted == null)) {
                // Built once and reused by every later WebsitesGetAllTopicsAsync call on this
                // proxy instance.
                this.WebsitesGetAllTopicsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnWebsitesGetAllTopicsOperationCompleted);
            }
            // Starts the request and returns at once; the topics arrive only through
            // WebsitesGetAllTopicsCompleted.
            this.InvokeAsync("WebsitesGetAllTopics", new object[0], this.WebsitesGetAllTopicsOperationCompleted, userState);
        }
        
        private void OnWebsitesGetAllTopicsOperationCompleted(object arg) {
            // Checked on the thread the completion was posted to, so a handler added after the
            // call started but before it ended is still invoked.
            if ((this.WebsitesGetAllTopicsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.WebsitesGetAllTopicsCompleted(this, new WebsitesGetAllTopicsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/SkillsGetAll", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("skill", IsNullable=false)]
        public SkillsList[] SkillsGetAll() {
            // Reads every skill in one request with no parameters; item elements are named skill.
            object[] results = this.Invoke("SkillsGetAll", new object[0]);
            // results[0] is the deserialized skill array.
            return ((SkillsList[])(results[0]));
        }
        
        /// <remarks/>
        public void SkillsGetAllAsync() {
            // Forwards with a null userState.
            this.SkillsGetAllAsync(null);
        }
        
        /// <remarks/>
        public void SkillsGetAllAsync(object userState) {
            if ((this.SkillsGetAllOperationCompleted == null)) {
                this.SkillsGetAllOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSkillsGetAllOperationCompleted);
            }
            // The callback field is non-null by this point because the block above fills it on
            // first use.
            this.InvokeAsync("SkillsGetAll", new object[0], this.SkillsGetAllOperationCompleted, userState);
        }
        
        private void OnSkillsGetAllOperationCompleted(object arg) {
            // Without a SkillsGetAllCompleted handler any fault from the service goes unreported.
            if ((this.SkillsGetAllCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SkillsGetAllCompleted(this, new SkillsGetAllCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/SkillsAdd", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public BoolWithErrorsResult SkillsAdd(string skillName) {
            // skillName is the only input. The reply is a BoolWithErrorsResult, so a refusal by
            // the service can come back inside that object rather than as a thrown exception.
            object[] results = this.Invoke("SkillsAdd", new object[] {
                        skillName});
            // A call such as SkillsAdd("Chat") sends one string and gets back one element, so
            // results has length 1 and index 0 holds the BoolWithErrorsResult.
            return ((BoolWithErrorsResult)(results[0]));
        }
        
        /// <remarks/>
        public void SkillsAddAsync(string skillName) {
            // Overload without a caller token; use the two-argument form when several adds run at
            // once so each completion can be told apart.
            this.SkillsAddAsync(skillName, null);
        }
        
        /// <remarks/>
        public void SkillsAddAsync(string skillName, object userState) {
            // Same caching rule as the other Async methods: one SendOrPostCallback per operation
            // per proxy instance.
            if ((this.SkillsAddOperationCompleted == null)) {
                this.SkillsAddOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSkillsAddOperationCompleted);
            }
            // Parameters are passed positionally, so their order has to match the blocking
            // SkillsAdd.
            this.InvokeAsync("SkillsAdd", new object[] {
                        skillName}, this.SkillsAddOperationCompleted, userState);
        }
        
        private void OnSkillsAddOperationCompleted(object arg) {
            // When no one listens for SkillsAddCompleted, the BoolWithErrorsResult and any error
            // are both lost.
            if ((this.SkillsAddCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SkillsAddCompleted(this, new SkillsAddCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/SkillsGetByID", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SkillsGetByIDResult SkillsGetByID(string skillID) {
            // Fetches one skill by its string ID; the returned SkillsGetByIDResult is the same
            // type that SkillsModify accepts as details.
            object[] results = this.Invoke("SkillsGetByID", new object[] {
                        skillID});
            // A reply without a return element gives null after the cast.
            return ((SkillsGetByIDResult)(results[0]));
        }
        
        /// <remarks/>
        public void SkillsGetByIDAsync(string skillID) {
            // Forwards with a null userState.
            this.SkillsGetByIDAsync(skillID, null);
        }
        
        /// <remarks/>
        public void SkillsGetByIDAsync(string skillID, object userState) {
            // The callback is created on the first SkillsGetByIDAsync call only.
            if ((this.SkillsGetByIDOperationCompleted == null)) {
                this.SkillsGetByIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSkillsGetByIDOperationCompleted);
            }
            // skillID is the sole parameter, exactly as in the blocking SkillsGetByID.
            this.InvokeAsync("SkillsGetByID", new object[] {
                        skillID}, this.SkillsGetByIDOperationCompleted, userState);
        }
        
        private void OnSkillsGetByIDOperationCompleted(object arg) {
            // The event is raised only if a handler is attached; otherwise the fetched skill is
            // discarded.
            if ((this.SkillsGetByIDCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SkillsGetByIDCompleted(this, new SkillsGetByIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/SkillsGetProperties", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("property", IsNullable=false)]
        public InteractionPropertyDefinitionsList[] SkillsGetProperties(bool addDescription) {
            // addDescription is serialized as an xsd boolean, so it travels as true or false. Item
            // elements of the reply are named property.
            object[] results = this.Invoke("SkillsGetProperties", new object[] {
                        addDescription});
            // results[0] is cast to an InteractionPropertyDefinitionsList array.
            return ((InteractionPropertyDefinitionsList[])(results[0]));
        }
        
        /// <remarks/>
        public void SkillsGetPropertiesAsync(bool addDescription) {
            // Forwards with a null userState.
            this.SkillsGetPropertiesAsync(addDescription, null);
        }
        
        /// <remarks/>
        public void SkillsGetPropertiesAsync(bool addDescription, object userState) {
            // One callback per proxy instance, created lazily on the first call.
            if ((this.SkillsGetPropertiesOperationCompleted == null)) {
                this.SkillsGetPropertiesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSkillsGetPropertiesOperationCompleted);
            }
            // The bool is boxed into the object array; InvokeAsync serializes it from there.
            this.InvokeAsync("SkillsGetProperties", new object[] {
                        addDescription}, this.SkillsGetPropertiesOperationCompleted, userState);
        }
        
        private void OnSkillsGetPropertiesOperationCompleted(object arg) {
            // A missing SkillsGetPropertiesCompleted handler means the property list is dropped.
            if ((this.SkillsGetPropertiesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SkillsGetPropertiesCompleted(this, new SkillsGetPropertiesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/SkillsModify", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public BoolWithErrorsResult SkillsModify(string skillID, SkillsGetByIDResult details) {
            // Sends skillID first and the full details object second. The whole object is
            // serialized, so every serializable member it holds goes into the request.
            object[] results = this.Invoke("SkillsModify", new object[] {
                        skillID,
                        details});
            // The BoolWithErrorsResult at index 0 is the whole reply, since no other values are
            // returned.
            return ((BoolWithErrorsResult)(results[0]));
        }
        
        /// <remarks/>
        public void SkillsModifyAsync(string skillID, SkillsGetByIDResult details) {
            // Forwards with a null userState.
            this.SkillsModifyAsync(skillID, details, null);
        }
        
        /// <remarks/>
        public void SkillsModifyAsync(string skillID, SkillsGetByIDResult details, object userState) {
            // Lazy creation of the SkillsModify callback, reused afterwards.
            if ((this.SkillsModifyOperationCompleted == null)) {
                this.SkillsModifyOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSkillsModifyOperationCompleted);
            }
            // The two parameters keep the same order as the blocking SkillsModify, as the shared
            // operation name requires.
            this.InvokeAsync("SkillsModify", new object[] {
                        skillID,
                        details}, this.SkillsModifyOperationCompleted, userState);
        }
        
        private void OnSkillsModifyOperationCompleted(object arg) {
            // Raises SkillsModifyCompleted only when a handler is attached.
            if ((this.SkillsModifyCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SkillsModifyCompleted(this, new SkillsModifyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/SkillsDeleteEffect", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SkillsDeleteEffectResult SkillsDeleteEffect(string skillID) {
            // Sends only the skill ID and returns a SkillsDeleteEffectResult, a type distinct from
            // the BoolWithErrorsResult that SkillsDeleteConfirm returns. The proxy links the two
            // calls in no way; each is its own request.
            object[] results = this.Invoke("SkillsDeleteEffect", new object[] {
                        skillID});
            // The cast targets SkillsDeleteEffectResult; a null element passes through as null.
            return ((SkillsDeleteEffectResult)(results[0]));
        }
        
        /// <remarks/>
        public void SkillsDeleteEffectAsync(string skillID) {
            // Forwards with a null userState.
            this.SkillsDeleteEffectAsync(skillID, null);
        }
        
        /// <remarks/>
        public void SkillsDeleteEffectAsync(string skillID, object userState) {
            // Built once and cached for later SkillsDeleteEffectAsync calls.
            if ((this.SkillsDeleteEffectOperationCompleted == null)) {
                this.SkillsDeleteEffectOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSkillsDeleteEffectOperationCompleted);
            }
            // Starts the request and returns without waiting; the outcome comes back through
            // SkillsDeleteEffectCompleted.
            this.InvokeAsync("SkillsDeleteEffect", new object[] {
                        skillID}, this.SkillsDeleteEffectOperationCompleted, userState);
        }
        
        private void OnSkillsDeleteEffectOperationCompleted(object arg) {
            // No handler means the reply from SkillsDeleteEffect is ignored.
            if ((this.SkillsDeleteEffectCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SkillsDeleteEffectCompleted(this, new SkillsDeleteEffectCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/SkillsDeleteConfirm", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public BoolWithErrorsResult SkillsDeleteConfirm(string skillID) {
            // Sends the skill ID; the result reports success along with any errors the service
            // returns.
            object[] results = this.Invoke("SkillsDeleteConfirm", new object[] {
                        skillID});
            // results[0] holds the BoolWithErrorsResult for this request.
            return ((BoolWithErrorsResult)(results[0]));
        }
        
        /// <remarks/>
        public void SkillsDeleteConfirmAsync(string skillID) {
            // Forwards with a null userState.
            this.SkillsDeleteConfirmAsync(skillID, null);
        }
        
        /// <remarks/>
        public void SkillsDeleteConfirmAsync(string skillID, object userState) {
            // Same one-time callback creation as the other Async methods.
            if ((this.SkillsDeleteConfirmOperationCompleted == null)) {
                this.SkillsDeleteConfirmOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSkillsDeleteConfirmOperationCompleted);
            }
            // The single string parameter mirrors the blocking SkillsDeleteConfirm.
            this.InvokeAsync("SkillsDeleteConfirm", new object[] {
                        skillID}, this.SkillsDeleteConfirmOperationCompleted, userState);
        }
        
        private void OnSkillsDeleteConfirmOperationCompleted(object arg) {
            // The outcome reaches the caller only through SkillsDeleteConfirmCompleted, so attach
            // to it before calling.
            if ((this.SkillsDeleteConfirmCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SkillsDeleteConfirmCompleted(this, new SkillsDeleteConfirmCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/AdditionalDetailsGetAll", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("detail", IsNullable=false)]
        public AdditionalDetailsList[] AdditionalDetailsGetAll() {
            // Takes no inputs; reply items are named detail.
            object[] results = this.Invoke("AdditionalDetailsGetAll", new object[0]);
            // The cast yields an AdditionalDetailsList array taken from results[0].
            return ((AdditionalDetailsList[])(results[0]));
        }
        
        /// <remarks/>
        public void AdditionalDetailsGetAllAsync() {
            // Forwards with a null userState.
            this.AdditionalDetailsGetAllAsync(null);
        }
        
        /// <remarks/>
        public void AdditionalDetailsGetAllAsync(object userState) {
            // The callback is created once and then reused.
            if ((this.AdditionalDetailsGetAllOperationCompleted == null)) {
                this.AdditionalDetailsGetAllOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAdditionalDetailsGetAllOperationCompleted);
            }
            // An empty parameter array, matching the blocking AdditionalDetailsGetAll.
            this.InvokeAsync("AdditionalDetailsGetAll", new object[0], this.AdditionalDetailsGetAllOperationCompleted, userState);
        }
        
        private void OnAdditionalDetailsGetAllOperationCompleted(object arg) {
            // Without an AdditionalDetailsGetAllCompleted handler the list is discarded.
            if ((this.AdditionalDetailsGetAllCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AdditionalDetailsGetAllCompleted(this, new AdditionalDetailsGetAllCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/AdditionalDetailsGetByID", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public AdditionalDetailsGetByIDResult AdditionalDetailsGetByID(string detailID) {
            // Fetches one detail by its string ID; the returned type is what
            // AdditionalDetailsModify accepts as details.
            object[] results = this.Invoke("AdditionalDetailsGetByID", new object[] {
                        detailID});
            // A missing return element gives null after the cast.
            return ((AdditionalDetailsGetByIDResult)(results[0]));
        }
        
        /// <remarks/>
        public void AdditionalDetailsGetByIDAsync(string detailID) {
            // Forwards with a null userState.
            this.AdditionalDetailsGetByIDAsync(detailID, null);
        }
        
        /// <remarks/>
        public void AdditionalDetailsGetByIDAsync(string detailID, object userState) {
            // Lazy creation of the AdditionalDetailsGetByID callback.
            if ((this.AdditionalDetailsGetByIDOperationCompleted == null)) {
                this.AdditionalDetailsGetByIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAdditionalDetailsGetByIDOperationCompleted);
            }
            // Started without blocking; the detail arrives through
            // AdditionalDetailsGetByIDCompleted.
            this.InvokeAsync("AdditionalDetailsGetByID", new object[] {
                        detailID}, this.AdditionalDetailsGetByIDOperationCompleted, userState);
        }
        
        private void OnAdditionalDetailsGetByIDOperationCompleted(object arg) {
            // The handler must be attached before the reply comes back, or the detail is lost.
            if ((this.AdditionalDetailsGetByIDCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AdditionalDetailsGetByIDCompleted(this, new AdditionalDetailsGetByIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/AdditionalDetailsModify", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public BoolWithErrorsResult AdditionalDetailsModify(string detailID, AdditionalDetailsGetByIDResult details) {
            // Sends detailID and then the whole details object, in that order, as wrapped literal
            // XML.
            object[] results = this.Invoke("AdditionalDetailsModify", new object[] {
                        detailID,
                        details});
            // The single returned element is the BoolWithErrorsResult.
            return ((BoolWithErrorsResult)(results[0]));
        }
        
        /// <remarks/>
        public void AdditionalDetailsModifyAsync(string detailID, AdditionalDetailsGetByIDResult details) {
            // Forwards with a null userState.
            this.AdditionalDetailsModifyAsync(detailID, details, null);
        }
        
        /// <remarks/>
        public void AdditionalDetailsModifyAsync(string detailID, AdditionalDetailsGetByIDResult details, object userState) {
            // Created on first use and cached in the field.
            if ((this.AdditionalDetailsModifyOperationCompleted == null)) {
                this.AdditionalDetailsModifyOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAdditionalDetailsModifyOperationCompleted);
            }
            // Parameter order must match the blocking AdditionalDetailsModify, since both share
            // the operation name.
            this.InvokeAsync("AdditionalDetailsModify", new object[] {
                        detailID,
                        details}, this.AdditionalDetailsModifyOperationCompleted, userState);
        }
        
        private void OnAdditionalDetailsModifyOperationCompleted(object arg) {
            // Raises AdditionalDetailsModifyCompleted only if a handler is attached.
            if ((this.AdditionalDetailsModifyCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AdditionalDetailsModifyCompleted(this, new AdditionalDetailsModifyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/AdditionalDetailsAdd", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public BoolWithErrorsResult AdditionalDetailsAdd(string detailName) {
            // Sends only detailName; any failure reported by the service comes back inside the
            // BoolWithErrorsResult.
            object[] results = this.Invoke("AdditionalDetailsAdd", new object[] {
                        detailName});
            // results has one element here, cast to BoolWithErrorsResult.
            return ((BoolWithErrorsResult)(results[0]));
        }
        
        /// <remarks/>
        public void AdditionalDetailsAddAsync(string detailName) {
            // Forwards with a null userState.
            this.AdditionalDetailsAddAsync(detailName, null);
        }
        
        /// <remarks/>
        public void AdditionalDetailsAddAsync(string detailName, object userState) {
            // One callback per proxy instance, built on the first call.
            if ((this.AdditionalDetailsAddOperationCompleted == null)) {
                this.AdditionalDetailsAddOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAdditionalDetailsAddOperationCompleted);
            }
            // A single string parameter, mirroring the blocking AdditionalDetailsAdd.
            this.InvokeAsync("AdditionalDetailsAdd", new object[] {
                        detailName}, this.AdditionalDetailsAddOperationCompleted, userState);
        }
        
        private void OnAdditionalDetailsAddOperationCompleted(object arg) {
            // Without an AdditionalDetailsAddCompleted handler the reply and any error are
            // dropped.
            if ((this.AdditionalDetailsAddCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AdditionalDetailsAddCompleted(this, new AdditionalDetailsAddCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/ContactPropertyDefinitionsGetAll", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("property", IsNullable=false)]
        public ContactPropertyDefinitionsList[] ContactPropertyDefinitionsGetAll(string segmentID) {
            // Sends segmentID and reads back a list whose items are named property; a call with
            // segmentID "7" sends that one string and gets the list in results[0].
            object[] results = this.Invoke("ContactPropertyDefinitionsGetAll", new object[] {
                        segmentID});
            // The cast expects a ContactPropertyDefinitionsList array.
            return ((ContactPropertyDefinitionsList[])(results[0]));
        }
        
        /// <remarks/>
        public void ContactPropertyDefinitionsGetAllAsync(string segmentID) {
            // Forwards with a null userState.
            this.ContactPropertyDefinitionsGetAllAsync(segmentID, null);
        }
        
        /// <remarks/>
        public void ContactPropertyDefinitionsGetAllAsync(string segmentID, object userState) {
            // The callback field is filled on the first call and reused afterwards.
            if ((this.ContactPropertyDefinitionsGetAllOperationCompleted == null)) {
                this.ContactPropertyDefinitionsGetAllOperationCompleted = new System.Threading.SendOrPostCallback(this.OnContactPropertyDefinitionsGetAllOperationCompleted);
            }
            // Dispatches through the cached callback, which routes the reply to
            // OnContactPropertyDefinitionsGetAllOperationCompleted.
            this.InvokeAsync("ContactPropertyDefinitionsGetAll", new object[] {
                        segmentID}, this.ContactPropertyDefinitionsGetAllOperationCompleted, userState);
        }
    }
}

#pragma warning restore 1591
