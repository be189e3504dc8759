/*
 * Client-side SOAP calls for auto responses, topics, skills, service levels and filters, each
 * following one pattern. A blocking method passes its arguments to Invoke, which builds a wrapped,
 * literal request, attaches the three header members, waits for the reply and returns its first
 * value cast to the declared type. An Async pair starts the same call through InvokeAsync with a
 * lazily created callback field. That callback, an On...OperationCompleted method, wraps the
 * framework's result in a typed event-args object and raises the matching Completed event. Calls
 * share only the header members and these cached callback fields, so no call order is required.
 */
namespace SampleProxy.iService {
    using System.Xml.Serialization;
    using System.Web.Services.Protocols;
    using System.ComponentModel;
    using System.Web.Services;
    
    
    public partial class iService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// Completion callback for the asynchronous AutoResponsesGetAll call, passed to InvokeAsync
        /// as a SendOrPostCallback and run by the event-based async pattern on the synchronization
        /// context captured when the call started, usually the UI thread in a forms app.
        /// </summary>
        private void OnAutoResponsesGetAllOperationCompleted(object arg) {
            // With no subscribers the result, including any error, is dropped without notice, so
            // subscribe to the event before starting the call.
            if ((this.AutoResponsesGetAllCompleted != null)) {
                // The framework always passes an InvokeCompletedEventArgs here, so the cast holds;
                // its Results array carries the return value at index 0.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Error and Cancelled are passed through unchanged, so a failed or cancelled call
                // still raises the event and handlers must check them before reading the result.
                this.AutoResponsesGetAllCompleted(this, new AutoResponsesGetAllCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Each SoapHeaderAttribute names a member of this class whose current value is written as
        /// a SOAP header at the moment the call starts, so set the host address, session and domain
        /// members before calling; later changes affect only later calls.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/AutoResponsesFiltered", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("response", IsNullable=false)]
        public AutoResponsesList[] AutoResponsesFiltered(AutoResponsesFilter filter) {
            // Invoke finds this client method by the name string, so the string must match the C#
            // method name exactly. Array positions must follow the parameter order, because
            // wrapped style writes each value under its parameter's name.
            object[] results = this.Invoke("AutoResponsesFiltered", new object[] {
                        filter});
            // For a wrapped method with no out parameters the reply holds one value, the return
            // value, at index 0. The XmlArrayItem attribute above means each array entry is read
            // from an element named response.
            return ((AutoResponsesList[])(results[0]));
        }
        
        /// <summary>
        /// Shorthand that starts the call with a null userState; a call started this way cannot be
        /// picked out later by CancelAsync with a state key.
        /// </summary>
        public void AutoResponsesFilteredAsync(AutoResponsesFilter filter) {
            this.AutoResponsesFilteredAsync(filter, null);
        }
        
        /// <summary>
        /// Returns as soon as the request is queued. The outcome arrives only through
        /// AutoResponsesFilteredCompleted, and userState comes back in the event args so callers
        /// can match replies to requests.
        /// </summary>
        public void AutoResponsesFilteredAsync(AutoResponsesFilter filter, object userState) {
            // The delegate is created once and cached in the field, so every asynchronous call of
            // this operation shares one callback instance.
            if ((this.AutoResponsesFilteredOperationCompleted == null)) {
                this.AutoResponsesFilteredOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAutoResponsesFilteredOperationCompleted);
            }
            // The operation name here must match the blocking method's name, because InvokeAsync
            // reads the SOAP attributes from that method.
            this.InvokeAsync("AutoResponsesFiltered", new object[] {
                        filter}, this.AutoResponsesFilteredOperationCompleted, userState);
        }
        
        /// <summary>
        /// Runs when an AutoResponsesFiltered request started by the Async overloads finishes,
        /// whether it succeeded, failed or was cancelled.
        /// </summary>
        private void OnAutoResponsesFilteredOperationCompleted(object arg) {
            if ((this.AutoResponsesFilteredCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The new event-args object holds the raw Results array; it does no extra
                // processing and hands over the same array the framework produced.
                this.AutoResponsesFilteredCompleted(this, new AutoResponsesFilteredCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Same three headers as the other operations; the request body is one wrapped element
        /// carrying only responseID.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/AutoResponsesGetByID", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public AutoResponsesGetByIDResult AutoResponsesGetByID(string responseID) {
            // A SOAP fault from the server, or a transport failure, surfaces here as an exception
            // on the calling thread, because this blocking path has no error channel other than
            // throwing.
            object[] results = this.Invoke("AutoResponsesGetByID", new object[] {
                        responseID});
            // The returned object has the same type that AutoResponsesModify accepts as details,
            // so a record read here can be edited and passed back.
            return ((AutoResponsesGetByIDResult)(results[0]));
        }
        
        public void AutoResponsesGetByIDAsync(string responseID) {
            this.AutoResponsesGetByIDAsync(responseID, null);
        }
        
        /// <summary>
        /// Pending calls are tracked by userState for CancelAsync, so pass a distinct object for
        /// each call you may want to cancel on its own.
        /// </summary>
        public void AutoResponsesGetByIDAsync(string responseID, object userState) {
            if ((this.AutoResponsesGetByIDOperationCompleted == null)) {
                this.AutoResponsesGetByIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAutoResponsesGetByIDOperationCompleted);
            }
            this.InvokeAsync("AutoResponsesGetByID", new object[] {
                        responseID}, this.AutoResponsesGetByIDOperationCompleted, userState);
        }
        
        /// <summary>
        /// Bridges the untyped framework callback to the typed AutoResponsesGetByIDCompleted event;
        /// when nothing has subscribed, it does no work.
        /// </summary>
        private void OnAutoResponsesGetByIDOperationCompleted(object arg) {
            if ((this.AutoResponsesGetByIDCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AutoResponsesGetByIDCompleted(this, new AutoResponsesGetByIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// The headers and namespaces repeat the other operations; only the action name in
        /// SoapDocumentMethodAttribute changes, and it must match what the service expects.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/AutoResponsesModify", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public BoolWithErrorsResult AutoResponsesModify(string responseID, AutoResponsesGetByIDResult details) {
            // Two values in signature order: responseID first and then details. Swapping them
            // would send each under the other's element name, because the name comes from the
            // parameter position.
            object[] results = this.Invoke("AutoResponsesModify", new object[] {
                        responseID,
                        details});
            // BoolWithErrorsResult is the shared result type of the modify, add and delete-confirm
            // calls in this class.
            return ((BoolWithErrorsResult)(results[0]));
        }
        
        public void AutoResponsesModifyAsync(string responseID, AutoResponsesGetByIDResult details) {
            this.AutoResponsesModifyAsync(responseID, details, null);
        }
        
        /// <summary>
        /// Passes both arguments in the same order as the blocking method, then hands the cached
        /// callback and userState to the framework.
        /// </summary>
        public void AutoResponsesModifyAsync(string responseID, AutoResponsesGetByIDResult details, object userState) {
            if ((this.AutoResponsesModifyOperationCompleted == null)) {
                this.AutoResponsesModifyOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAutoResponsesModifyOperationCompleted);
            }
            // The parameter array is built fresh on each call, so later changes to the caller's
            // variables do not affect a call already queued.
            this.InvokeAsync("AutoResponsesModify", new object[] {
                        responseID,
                        details}, this.AutoResponsesModifyOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises AutoResponsesModifyCompleted with the framework's result, error, cancel flag and
        /// userState wrapped in the typed args.
        /// </summary>
        private void OnAutoResponsesModifyOperationCompleted(object arg) {
            if ((this.AutoResponsesModifyCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AutoResponsesModifyCompleted(this, new AutoResponsesModifyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Creation call: it takes a name and a segment identifier and returns a
        /// BoolWithErrorsResult, not the new record.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/AutoResponsesAdd", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public BoolWithErrorsResult AutoResponsesAdd(string responseName, string segmentID) {
            // Order is responseName, then segmentID, matching the signature.
            object[] results = this.Invoke("AutoResponsesAdd", new object[] {
                        responseName,
                        segmentID});
            return ((BoolWithErrorsResult)(results[0]));
        }
        
        public void AutoResponsesAddAsync(string responseName, string segmentID) {
            this.AutoResponsesAddAsync(responseName, segmentID, null);
        }
        
        /// <summary>
        /// Lazily sets up its completion delegate and then queues the request; nothing is sent
        /// through this method until InvokeAsync runs.
        /// </summary>
        public void AutoResponsesAddAsync(string responseName, string segmentID, object userState) {
            if ((this.AutoResponsesAddOperationCompleted == null)) {
                this.AutoResponsesAddOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAutoResponsesAddOperationCompleted);
            }
            this.InvokeAsync("AutoResponsesAdd", new object[] {
                        responseName,
                        segmentID}, this.AutoResponsesAddOperationCompleted, userState);
        }
        
        /// <summary>
        /// Typed dispatch for AutoResponsesAdd completions; the pattern matches every other
        /// On...OperationCompleted method in this class.
        /// </summary>
        private void OnAutoResponsesAddOperationCompleted(object arg) {
            if ((this.AutoResponsesAddCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AutoResponsesAddCompleted(this, new AutoResponsesAddCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Returns its own result type, AutoResponsesDeleteEffectResult, unlike
        /// AutoResponsesDeleteConfirm. The code here does not tie the two calls together, so any
        /// ordering between them is up to the caller.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/AutoResponsesDeleteEffect", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public AutoResponsesDeleteEffectResult AutoResponsesDeleteEffect(string responseID) {
            // The single argument responseID is sent as the only child of the wrapped request
            // element.
            object[] results = this.Invoke("AutoResponsesDeleteEffect", new object[] {
                        responseID});
            return ((AutoResponsesDeleteEffectResult)(results[0]));
        }
        
        public void AutoResponsesDeleteEffectAsync(string responseID) {
            this.AutoResponsesDeleteEffectAsync(responseID, null);
        }
        
        /// <summary>
        /// Fire-and-notify: this overload returns immediately, and its outcome appears only on
        /// AutoResponsesDeleteEffectCompleted.
        /// </summary>
        public void AutoResponsesDeleteEffectAsync(string responseID, object userState) {
            if ((this.AutoResponsesDeleteEffectOperationCompleted == null)) {
                this.AutoResponsesDeleteEffectOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAutoResponsesDeleteEffectOperationCompleted);
            }
            this.InvokeAsync("AutoResponsesDeleteEffect", new object[] {
                        responseID}, this.AutoResponsesDeleteEffectOperationCompleted, userState);
        }
        
        /// <summary>
        /// Unpacks the InvokeCompletedEventArgs and raises AutoResponsesDeleteEffectCompleted when
        /// someone has subscribed.
        /// </summary>
        private void OnAutoResponsesDeleteEffectOperationCompleted(object arg) {
            if ((this.AutoResponsesDeleteEffectCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AutoResponsesDeleteEffectCompleted(this, new AutoResponsesDeleteEffectCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Sends only responseID and returns a BoolWithErrorsResult; the code gives no link to
        /// AutoResponsesDeleteEffect beyond the shared argument.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/AutoResponsesDeleteConfirm", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public BoolWithErrorsResult AutoResponsesDeleteConfirm(string responseID) {
            // Invoke blocks until the reply arrives or the client's timeout expires.
            object[] results = this.Invoke("AutoResponsesDeleteConfirm", new object[] {
                        responseID});
            return ((BoolWithErrorsResult)(results[0]));
        }
        
        public void AutoResponsesDeleteConfirmAsync(string responseID) {
            this.AutoResponsesDeleteConfirmAsync(responseID, null);
        }
        
        /// <summary>
        /// Uses the same lazily cached delegate as the other operations, so each operation keeps
        /// its own callback field.
        /// </summary>
        public void AutoResponsesDeleteConfirmAsync(string responseID, object userState) {
            if ((this.AutoResponsesDeleteConfirmOperationCompleted == null)) {
                this.AutoResponsesDeleteConfirmOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAutoResponsesDeleteConfirmOperationCompleted);
            }
            this.InvokeAsync("AutoResponsesDeleteConfirm", new object[] {
                        responseID}, this.AutoResponsesDeleteConfirmOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises AutoResponsesDeleteConfirmCompleted; an exception thrown by a handler escapes
        /// into the posting context rather than back to the caller.
        /// </summary>
        private void OnAutoResponsesDeleteConfirmOperationCompleted(object arg) {
            if ((this.AutoResponsesDeleteConfirmCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AutoResponsesDeleteConfirmCompleted(this, new AutoResponsesDeleteConfirmCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// The XmlArrayItem attribute on the return value makes each returned item read from an
        /// element named topic; IsNullable=false means items are not read or written as nil
        /// elements.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/TopicsGetAll", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("topic", IsNullable=false)]
        public TopicsList[] TopicsGetAll(string segmentID, bool includeDeleted) {
            // includeDeleted is boxed into the object array and written as an XML boolean, so both
            // true and false are sent explicitly.
            object[] results = this.Invoke("TopicsGetAll", new object[] {
                        segmentID,
                        includeDeleted});
            // The cast fails with an exception if index 0 holds anything but a TopicsList array; a
            // null value casts to null.
            return ((TopicsList[])(results[0]));
        }
        
        public void TopicsGetAllAsync(string segmentID, bool includeDeleted) {
            this.TopicsGetAllAsync(segmentID, includeDeleted, null);
        }
        
        /// <summary>
        /// The bool argument travels with segmentID in the same order as the blocking TopicsGetAll.
        /// </summary>
        public void TopicsGetAllAsync(string segmentID, bool includeDeleted, object userState) {
            if ((this.TopicsGetAllOperationCompleted == null)) {
                this.TopicsGetAllOperationCompleted = new System.Threading.SendOrPostCallback(this.OnTopicsGetAllOperationCompleted);
            }
            this.InvokeAsync("TopicsGetAll", new object[] {
                        segmentID,
                        includeDeleted}, this.TopicsGetAllOperationCompleted, userState);
        }
        
        /// <summary>
        /// Passes the TopicsGetAll outcome to subscribers of TopicsGetAllCompleted.
        /// </summary>
        private void OnTopicsGetAllOperationCompleted(object arg) {
            if ((this.TopicsGetAllCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.TopicsGetAllCompleted(this, new TopicsGetAllCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Single-record fetch by topicID; the returned type is the one TopicsModify takes as
        /// details.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/TopicsGetByID", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TopicsGetByIDResult TopicsGetByID(string topicID) {
            object[] results = this.Invoke("TopicsGetByID", new object[] {
                        topicID});
            return ((TopicsGetByIDResult)(results[0]));
        }
        
        public void TopicsGetByIDAsync(string topicID) {
            this.TopicsGetByIDAsync(topicID, null);
        }
        
        public void TopicsGetByIDAsync(string topicID, object userState) {
            if ((this.TopicsGetByIDOperationCompleted == null)) {
                this.TopicsGetByIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnTopicsGetByIDOperationCompleted);
            }
            this.InvokeAsync("TopicsGetByID", new object[] {
                        topicID}, this.TopicsGetByIDOperationCompleted, userState);
        }
        
        private void OnTopicsGetByIDOperationCompleted(object arg) {
            if ((this.TopicsGetByIDCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.TopicsGetByIDCompleted(this, new TopicsGetByIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Update call: topicID names the record and details carries its new values, using the type
        /// TopicsGetByID returns.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/TopicsModify", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public BoolWithErrorsResult TopicsModify(string topicID, TopicsGetByIDResult details) {
            // Two arguments, topicID then details, in signature order; details goes through
            // XmlSerializer as a nested element.
            object[] results = this.Invoke("TopicsModify", new object[] {
                        topicID,
                        details});
            return ((BoolWithErrorsResult)(results[0]));
        }
        
        public void TopicsModifyAsync(string topicID, TopicsGetByIDResult details) {
            this.TopicsModifyAsync(topicID, details, null);
        }
        
        public void TopicsModifyAsync(string topicID, TopicsGetByIDResult details, object userState) {
            if ((this.TopicsModifyOperationCompleted == null)) {
                this.TopicsModifyOperationCompleted = new System.Threading.SendOrPostCallback(this.OnTopicsModifyOperationCompleted);
            }
            this.InvokeAsync("TopicsModify", new object[] {
                        topicID,
                        details}, this.TopicsModifyOperationCompleted, userState);
        }
        
        private void OnTopicsModifyOperationCompleted(object arg) {
            if ((this.TopicsModifyCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.TopicsModifyCompleted(this, new TopicsModifyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Takes three strings and, like the other add calls, returns BoolWithErrorsResult.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/TopicsAdd", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public BoolWithErrorsResult TopicsAdd(string topicName, string segmentID, string parentID) {
            // Three positional values, topicName, segmentID and parentID. For example, a call
            // TopicsAdd("A", "S", "P") sends A under topicName, S under segmentID and P under
            // parentID; any other array order would misplace them.
            object[] results = this.Invoke("TopicsAdd", new object[] {
                        topicName,
                        segmentID,
                        parentID});
            return ((BoolWithErrorsResult)(results[0]));
        }
        
        public void TopicsAddAsync(string topicName, string segmentID, string parentID) {
            this.TopicsAddAsync(topicName, segmentID, parentID, null);
        }
        
        /// <summary>
        /// The four-argument overload carries userState as its last parameter, after the three
        /// string arguments.
        /// </summary>
        public void TopicsAddAsync(string topicName, string segmentID, string parentID, object userState) {
            if ((this.TopicsAddOperationCompleted == null)) {
                this.TopicsAddOperationCompleted = new System.Threading.SendOrPostCallback(this.OnTopicsAddOperationCompleted);
            }
            // The array mirrors the blocking method's order so that both paths send identical
            // request bodies.
            this.InvokeAsync("TopicsAdd", new object[] {
                        topicName,
                        segmentID,
                        parentID}, this.TopicsAddOperationCompleted, userState);
        }
        
        private void OnTopicsAddOperationCompleted(object arg) {
            if ((this.TopicsAddCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.TopicsAddCompleted(this, new TopicsAddCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Each returned item is read from an element named property into an
        /// InteractionPropertyDefinitionsList array.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/TopicsGetPropertyDefinitionList", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("property", IsNullable=false)]
        public InteractionPropertyDefinitionsList[] TopicsGetPropertyDefinitionList(string topicID) {
            // Sends only topicID; the three header members still go with the request.
            object[] results = this.Invoke("TopicsGetPropertyDefinitionList", new object[] {
                        topicID});
            return ((InteractionPropertyDefinitionsList[])(results[0]));
        }
        
        public void TopicsGetPropertyDefinitionListAsync(string topicID) {
            this.TopicsGetPropertyDefinitionListAsync(topicID, null);
        }
        
        public void TopicsGetPropertyDefinitionListAsync(string topicID, object userState) {
            if ((this.TopicsGetPropertyDefinitionListOperationCompleted == null)) {
                this.TopicsGetPropertyDefinitionListOperationCompleted = new System.Threading.SendOrPostCallback(this.OnTopicsGetPropertyDefinitionListOperationCompleted);
            }
            this.InvokeAsync("TopicsGetPropertyDefinitionList", new object[] {
                        topicID}, this.TopicsGetPropertyDefinitionListOperationCompleted, userState);
        }
        
        private void OnTopicsGetPropertyDefinitionListOperationCompleted(object arg) {
            if ((this.TopicsGetPropertyDefinitionListCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.TopicsGetPropertyDefinitionListCompleted(this, new TopicsGetPropertyDefinitionListCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Returns AutoResponsesList items read from response elements, the same item type and
        /// element name as AutoResponsesFiltered.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/TopicsGetAutoResponsesList", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("response", IsNullable=false)]
        public AutoResponsesList[] TopicsGetAutoResponsesList(string segmentID) {
            // Takes a segment identifier, not a topic identifier, despite the Topics prefix.
            object[] results = this.Invoke("TopicsGetAutoResponsesList", new object[] {
                        segmentID});
            return ((AutoResponsesList[])(results[0]));
        }
        
        public void TopicsGetAutoResponsesListAsync(string segmentID) {
            this.TopicsGetAutoResponsesListAsync(segmentID, null);
        }
        
        public void TopicsGetAutoResponsesListAsync(string segmentID, object userState) {
            if ((this.TopicsGetAutoResponsesListOperationCompleted == null)) {
                this.TopicsGetAutoResponsesListOperationCompleted = new System.Threading.SendOrPostCallback(this.OnTopicsGetAutoResponsesListOperationCompleted);
            }
            this.InvokeAsync("TopicsGetAutoResponsesList", new object[] {
                        segmentID}, this.TopicsGetAutoResponsesListOperationCompleted, userState);
        }
        
        private void OnTopicsGetAutoResponsesListOperationCompleted(object arg) {
            if ((this.TopicsGetAutoResponsesListCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.TopicsGetAutoResponsesListCompleted(this, new TopicsGetAutoResponsesListCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Returns the same AutoResponsesList item type and response element name as
        /// TopicsGetAutoResponsesList, so code that handles one list can handle the other.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/TopicsGetAgentNotificationsList", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("response", IsNullable=false)]
        public AutoResponsesList[] TopicsGetAgentNotificationsList(string segmentID) {
            object[] results = this.Invoke("TopicsGetAgentNotificationsList", new object[] {
                        segmentID});
            // Index 0 holds the return value; a null value comes back as null.
            return ((AutoResponsesList[])(results[0]));
        }
        
        public void TopicsGetAgentNotificationsListAsync(string segmentID) {
            this.TopicsGetAgentNotificationsListAsync(segmentID, null);
        }
        
        public void TopicsGetAgentNotificationsListAsync(string segmentID, object userState) {
            if ((this.TopicsGetAgentNotificationsListOperationCompleted == null)) {
                this.TopicsGetAgentNotificationsListOperationCompleted = new System.Threading.SendOrPostCallback(this.OnTopicsGetAgentNotificationsListOperationCompleted);
            }
            this.InvokeAsync("TopicsGetAgentNotificationsList", new object[] {
                        segmentID}, this.TopicsGetAgentNotificationsListOperationCompleted, userState);
        }
        
        private void OnTopicsGetAgentNotificationsListOperationCompleted(object arg) {
            if ((this.TopicsGetAgentNotificationsListCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.TopicsGetAgentNotificationsListCompleted(this, new TopicsGetAgentNotificationsListCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Parameterless operation; the request body is an empty wrapped element, but the three
        /// headers are still attached.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/TopicsGetSkills", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("skill", IsNullable=false)]
        public SkillsList[] TopicsGetSkills() {
            // An empty array, not null, is passed because Invoke maps array entries to parameters
            // and there are none.
            object[] results = this.Invoke("TopicsGetSkills", new object[0]);
            return ((SkillsList[])(results[0]));
        }
        
        public void TopicsGetSkillsAsync() {
            this.TopicsGetSkillsAsync(null);
        }
        
        /// <summary>
        /// With no call arguments, userState is this overload's only parameter.
        /// </summary>
        public void TopicsGetSkillsAsync(object userState) {
            if ((this.TopicsGetSkillsOperationCompleted == null)) {
                this.TopicsGetSkillsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnTopicsGetSkillsOperationCompleted);
            }
            // Queues the parameterless request with the cached callback.
            this.InvokeAsync("TopicsGetSkills", new object[0], this.TopicsGetSkillsOperationCompleted, userState);
        }
        
        private void OnTopicsGetSkillsOperationCompleted(object arg) {
            if ((this.TopicsGetSkillsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.TopicsGetSkillsCompleted(this, new TopicsGetSkillsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Parameterless like TopicsGetSkills; items are read from serviceLevel elements.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/TopicsGetServiceLevels", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("serviceLevel", IsNullable=false)]
        public ServiceLevelsList[] TopicsGetServiceLevels() {
            // Same empty-argument Invoke pattern as TopicsGetSkills, returning a ServiceLevelsList
            // array.
            object[] results = this.Invoke("TopicsGetServiceLevels", new object[0]);
            return ((ServiceLevelsList[])(results[0]));
        }
        
        public void TopicsGetServiceLevelsAsync() {
            this.TopicsGetServiceLevelsAsync(null);
        }
        
        /// <summary>
        /// Creates the completion delegate on first use, then queues the request.
        /// </summary>
        public void TopicsGetServiceLevelsAsync(object userState) {
            if ((this.TopicsGetServiceLevelsOperationCompleted == null)) {
                this.TopicsGetServiceLevelsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnTopicsGetServiceLevelsOperationCompleted);
            }
            this.InvokeAsync("TopicsGetServiceLevels", new object[0], this.TopicsGetServiceLevelsOperationCompleted, userState);
        }
        
        private void OnTopicsGetServiceLevelsOperationCompleted(object arg) {
            if ((this.TopicsGetServiceLevelsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.TopicsGetServiceLevelsCompleted(this, new TopicsGetServiceLevelsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Items come back from filter elements; the call takes only segmentID.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/FiltersGetAll", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("filter", IsNullable=false)]
        public FiltersList[] FiltersGetAll(string segmentID) {
            // Sends segmentID alone and blocks until the FiltersGetAll reply arrives.
            object[] results = this.Invoke("FiltersGetAll", new object[] {
                        segmentID});
            return ((FiltersList[])(results[0]));
        }
        
        public void FiltersGetAllAsync(string segmentID) {
            this.FiltersGetAllAsync(segmentID, null);
        }
        
        /// <summary>
        /// Caches FiltersGetAllOperationCompleted on first use, like the other operations, then
        /// queues the request.
        /// </summary>
        public void FiltersGetAllAsync(string segmentID, object userState) {
            if ((this.FiltersGetAllOperationCompleted == null)) {
                this.FiltersGetAllOperationCompleted = new System.Threading.SendOrPostCallback(this.OnFiltersGetAllOperationCompleted);
            }
            // The result goes to the cached callback, which raises the FiltersGetAll completion
            // event.
            this.InvokeAsync("FiltersGetAll", new object[] {
                        segmentID}, this.FiltersGetAllOperationCompleted, userState);
        }
    }
}
