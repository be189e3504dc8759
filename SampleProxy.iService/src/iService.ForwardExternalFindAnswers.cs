/*
 * Wraps the operations of a remote SOAP service as methods on this client: message search,
 * question submission, forwarded external messages with their attachments and answers, the
 * find-answers article workflow, and mail-processor sends. Each blocking method passes its
 * operation name and an ordered argument array to Invoke and casts the first result element to its
 * return type. Each Async overload instead calls InvokeAsync with a callback that is created once
 * and kept in a field. When the reply arrives, the matching private handler wraps it in typed
 * event args and raises the Completed event, if it has subscribers. Each blocking method here
 * sends the three headers held in UserSpecifiedHostAddressValue, SessionIDValue and
 * UserSpecifiedDomainURLValue, so set those members before calling.
 */
namespace SampleProxy.iService {
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    public partial class iService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public void MessageSearchSearchAsync(SearchParameter parameter, int numResultsPerPage, int pageNumber, ThreadSortColumn[] sort, bool useCached, object userState) {
            // The callback delegate is built only on the first asynchronous call and then reused,
            // so later calls do not allocate a new SendOrPostCallback each time.
            if ((this.MessageSearchSearchOperationCompleted == null)) {
                // The handler runs on the synchronization context that InvokeAsync captured when
                // it was called, not on the network thread. Any state the handler touches is
                // therefore read on the caller's context.
                this.MessageSearchSearchOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMessageSearchSearchOperationCompleted);
            }
            // InvokeAsync returns at once. The string must name a method of this class that
            // carries the SOAP attributes, because the library reads the action, namespaces and
            // headers from that method. A non-null userState is also the key that CancelAsync uses
            // to find this call.
            this.InvokeAsync("MessageSearchSearch", new object[] {
                        parameter,
                        numResultsPerPage,
                        pageNumber,
                        sort,
                        useCached}, this.MessageSearchSearchOperationCompleted, userState);
        }
        
        /// <summary>
        /// The framework passes the completion data as object. This handler turns it into the typed
        /// args that MessageSearchSearchCompleted subscribers expect.
        /// </summary>
        private void OnMessageSearchSearchOperationCompleted(object arg) {
            // If nobody subscribed, the result, any error and the cancelled flag are all dropped
            // silently. Subscribe before starting the call.
            if ((this.MessageSearchSearchCompleted != null)) {
                // The cast holds because the library always completes InvokeAsync calls with
                // InvokeCompletedEventArgs.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Results, Error, Cancelled and UserState are passed through unchanged. A fault
                // reaches subscribers in Error rather than as a thrown exception.
                this.MessageSearchSearchCompleted(this, new MessageSearchSearchCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/MessageSearchSearchAdvanced", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public MessageSearchResult MessageSearchSearchAdvanced(SearchAdvancedParameter parameter, int numResultsPerPage, int pageNumber, ThreadSortColumn[] sort, bool useCached) {
            // The argument order must match the parameter order of this method, because the
            // wrapped document serializer maps array slots to parameters by position. For example,
            // swapping numResultsPerPage and pageNumber here would send page 3 of 10 results as
            // page 10 of 3.
            object[] results = this.Invoke("MessageSearchSearchAdvanced", new object[] {
                        parameter,
                        numResultsPerPage,
                        pageNumber,
                        sort,
                        useCached});
            // Invoke puts the return value at index 0, ahead of any out parameters. A null return
            // element passes through this reference cast as null instead of throwing.
            return ((MessageSearchResult)(results[0]));
        }
        
        /// <remarks/>
        public void MessageSearchSearchAdvancedAsync(SearchAdvancedParameter parameter, int numResultsPerPage, int pageNumber, ThreadSortColumn[] sort, bool useCached) {
            // A null userState means this call cannot be picked out later by CancelAsync. It also
            // lets several of these calls be outstanding at once without clashing on a state key.
            this.MessageSearchSearchAdvancedAsync(parameter, numResultsPerPage, pageNumber, sort, useCached, null);
        }
        
        /// <remarks/>
        public void MessageSearchSearchAdvancedAsync(SearchAdvancedParameter parameter, int numResultsPerPage, int pageNumber, ThreadSortColumn[] sort, bool useCached, object userState) {
            // This uses its own cached callback field, separate from the plain search callback
            // above, so completions of the two searches are never mixed up.
            if ((this.MessageSearchSearchAdvancedOperationCompleted == null)) {
                this.MessageSearchSearchAdvancedOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMessageSearchSearchAdvancedOperationCompleted);
            }
            // The paging and sort values are sent exactly as given, with no range check on the
            // client side. A zero or negative page number or page size reaches the server
            // unchanged.
            this.InvokeAsync("MessageSearchSearchAdvanced", new object[] {
                        parameter,
                        numResultsPerPage,
                        pageNumber,
                        sort,
                        useCached}, this.MessageSearchSearchAdvancedOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises MessageSearchSearchAdvancedCompleted, so subscribers of the plain search event
        /// never see results from this call.
        /// </summary>
        private void OnMessageSearchSearchAdvancedOperationCompleted(object arg) {
            if ((this.MessageSearchSearchAdvancedCompleted != null)) {
                // The cast holds because InvokeAsync always completes with
                // InvokeCompletedEventArgs.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The typed args wrap the raw results array, and subscribers read the result from
                // them. When Error is set, the result should not be relied on.
                this.MessageSearchSearchAdvancedCompleted(this, new MessageSearchSearchAdvancedCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/AskAQuestionSubmit", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public BoolWithErrorsResult AskAQuestionSubmit(AgentEmailCreateDetails details) {
            // This sends a single wrapped argument. A null details object is still serialized into
            // the request instead of being rejected here.
            object[] results = this.Invoke("AskAQuestionSubmit", new object[] {
                        details});
            // The returned object carries both a success flag and errors, so a call can return
            // without a SOAP fault and still report failure inside this result.
            return ((BoolWithErrorsResult)(results[0]));
        }
        
        /// <remarks/>
        public void AskAQuestionSubmitAsync(AgentEmailCreateDetails details) {
            // Sends with null userState. Use the two-argument overload to tell concurrent
            // submissions apart in the completion event.
            this.AskAQuestionSubmitAsync(details, null);
        }
        
        /// <remarks/>
        public void AskAQuestionSubmitAsync(AgentEmailCreateDetails details, object userState) {
            // The callback is created lazily on the first asynchronous submission and reused for
            // every later one.
            if ((this.AskAQuestionSubmitOperationCompleted == null)) {
                this.AskAQuestionSubmitOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAskAQuestionSubmitOperationCompleted);
            }
            // The completion handler below receives the outcome. The caller gets nothing back from
            // this method.
            this.InvokeAsync("AskAQuestionSubmit", new object[] {
                        details}, this.AskAQuestionSubmitOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises AskAQuestionSubmitCompleted only when it has subscribers; otherwise the outcome
        /// is discarded.
        /// </summary>
        private void OnAskAQuestionSubmitOperationCompleted(object arg) {
            if ((this.AskAQuestionSubmitCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Errors and cancellation travel in the args instead of being thrown on the
                // caller's context.
                this.AskAQuestionSubmitCompleted(this, new AskAQuestionSubmitCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/ForwardExternalGetDetails", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public MessageQueueGetDetailsResult ForwardExternalGetDetails(string messageGuid) {
            // The message guid is sent as a plain string. The client does not check its format, so
            // a malformed value fails only on the server, as a SOAP fault thrown from Invoke.
            object[] results = this.Invoke("ForwardExternalGetDetails", new object[] {
                        messageGuid});
            // A fault makes Invoke throw before this line runs, so reaching the cast means the
            // server answered normally.
            return ((MessageQueueGetDetailsResult)(results[0]));
        }
        
        /// <remarks/>
        public void ForwardExternalGetDetailsAsync(string messageGuid) {
            // Delegates to the overload that takes a userState, passing null.
            this.ForwardExternalGetDetailsAsync(messageGuid, null);
        }
        
        /// <remarks/>
        public void ForwardExternalGetDetailsAsync(string messageGuid, object userState) {
            // The callback is lazily created and cached, like every other operation in this class.
            if ((this.ForwardExternalGetDetailsOperationCompleted == null)) {
                this.ForwardExternalGetDetailsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnForwardExternalGetDetailsOperationCompleted);
            }
            // This operation takes one argument, so the object array has exactly one slot, in the
            // same position as the blocking method's parameter.
            this.InvokeAsync("ForwardExternalGetDetails", new object[] {
                        messageGuid}, this.ForwardExternalGetDetailsOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises ForwardExternalGetDetailsCompleted. Results arrive on the context captured when
        /// the call started.
        /// </summary>
        private void OnForwardExternalGetDetailsOperationCompleted(object arg) {
            if ((this.ForwardExternalGetDetailsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The typed args exist so subscribers can read a MessageQueueGetDetailsResult
                // without casting the raw results array themselves.
                this.ForwardExternalGetDetailsCompleted(this, new ForwardExternalGetDetailsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/ForwardExternalGetAttachment", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public InteractionGetAttachmentResult ForwardExternalGetAttachment(string messageGuid, string fileID) {
            // The guid comes first and the file id second. That order must match this method's
            // parameters, or the server receives the two values in swapped elements.
            object[] results = this.Invoke("ForwardExternalGetAttachment", new object[] {
                        messageGuid,
                        fileID});
            // The attachment result is whatever the server put in the response. No size limit or
            // content check is applied on the client.
            return ((InteractionGetAttachmentResult)(results[0]));
        }
        
        /// <remarks/>
        public void ForwardExternalGetAttachmentAsync(string messageGuid, string fileID) {
            // Passes null userState, so concurrent attachment downloads cannot be told apart in
            // the completion event.
            this.ForwardExternalGetAttachmentAsync(messageGuid, fileID, null);
        }
        
        /// <remarks/>
        public void ForwardExternalGetAttachmentAsync(string messageGuid, string fileID, object userState) {
            // The callback field is created once per client instance and then reused.
            if ((this.ForwardExternalGetAttachmentOperationCompleted == null)) {
                this.ForwardExternalGetAttachmentOperationCompleted = new System.Threading.SendOrPostCallback(this.OnForwardExternalGetAttachmentOperationCompleted);
            }
            // The two arguments keep the same order as in the blocking method.
            this.InvokeAsync("ForwardExternalGetAttachment", new object[] {
                        messageGuid,
                        fileID}, this.ForwardExternalGetAttachmentOperationCompleted, userState);
        }
        
        /// <summary>
        /// The handler is reached only through the callback created above.
        /// </summary>
        private void OnForwardExternalGetAttachmentOperationCompleted(object arg) {
            if ((this.ForwardExternalGetAttachmentCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Error holds any transport or SOAP fault, and Cancelled is true if CancelAsync
                // stopped the call.
                this.ForwardExternalGetAttachmentCompleted(this, new ForwardExternalGetAttachmentCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/ForwardExternalAnswer", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public BoolWithErrorsResult ForwardExternalAnswer(string messageGuid, ForwardExternalAgentInfo agent, MessageQueueAnswer answer) {
            // Three arguments are sent in signature order: message guid, agent info, then the
            // answer. Null agent or answer objects are passed to the serializer unchanged.
            object[] results = this.Invoke("ForwardExternalAnswer", new object[] {
                        messageGuid,
                        agent,
                        answer});
            // Check the errors inside the returned BoolWithErrorsResult as well as catching
            // exceptions, since the server can report failure in either way.
            return ((BoolWithErrorsResult)(results[0]));
        }
        
        /// <remarks/>
        public void ForwardExternalAnswerAsync(string messageGuid, ForwardExternalAgentInfo agent, MessageQueueAnswer answer) {
            // Forwards to the four-argument overload with null userState.
            this.ForwardExternalAnswerAsync(messageGuid, agent, answer, null);
        }
        
        /// <remarks/>
        public void ForwardExternalAnswerAsync(string messageGuid, ForwardExternalAgentInfo agent, MessageQueueAnswer answer, object userState) {
            // The callback is created lazily on the first asynchronous answer.
            if ((this.ForwardExternalAnswerOperationCompleted == null)) {
                this.ForwardExternalAnswerOperationCompleted = new System.Threading.SendOrPostCallback(this.OnForwardExternalAnswerOperationCompleted);
            }
            // Argument order matches the blocking method: guid, agent, answer.
            this.InvokeAsync("ForwardExternalAnswer", new object[] {
                        messageGuid,
                        agent,
                        answer}, this.ForwardExternalAnswerOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises ForwardExternalAnswerCompleted only if someone has subscribed.
        /// </summary>
        private void OnForwardExternalAnswerOperationCompleted(object arg) {
            if ((this.ForwardExternalAnswerCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The outcome is wrapped in typed args. Any error stays in Error rather than being
                // thrown.
                this.ForwardExternalAnswerCompleted(this, new ForwardExternalAnswerCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/FindAnswersGetTopics", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("topic", IsNullable=false)]
        public FindAnswersTopicList[] FindAnswersGetTopics(string language, bool recursive) {
            // The response array is read back from elements named topic, as set by the
            // XmlArrayItem attribute on the return value. Renaming that attribute breaks how the
            // reply is read.
            object[] results = this.Invoke("FindAnswersGetTopics", new object[] {
                        language,
                        recursive});
            // Because IsNullable is false on the array items, the serializer does not expect nil
            // topic entries. An empty topic list comes back as an array or null, depending on what
            // the server sends.
            return ((FindAnswersTopicList[])(results[0]));
        }
        
        /// <remarks/>
        public void FindAnswersGetTopicsAsync(string language, bool recursive) {
            // Delegates with null userState.
            this.FindAnswersGetTopicsAsync(language, recursive, null);
        }
        
        /// <remarks/>
        public void FindAnswersGetTopicsAsync(string language, bool recursive, object userState) {
            // The callback field is initialized once and reused.
            if ((this.FindAnswersGetTopicsOperationCompleted == null)) {
                this.FindAnswersGetTopicsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnFindAnswersGetTopicsOperationCompleted);
            }
            // The language string and the recursive flag are sent unchanged, and the client does
            // not check the language value.
            this.InvokeAsync("FindAnswersGetTopics", new object[] {
                        language,
                        recursive}, this.FindAnswersGetTopicsOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises FindAnswersGetTopicsCompleted on the captured context.
        /// </summary>
        private void OnFindAnswersGetTopicsOperationCompleted(object arg) {
            if ((this.FindAnswersGetTopicsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Subscribers get the topic array through the typed args instead of the raw
                // results.
                this.FindAnswersGetTopicsCompleted(this, new FindAnswersGetTopicsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/FindAnswersSearch", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public MessageSearchResult FindAnswersSearch(SearchAdvancedParameter parameter, int numResultsPerPage, int pageNumber, ThreadSortColumn[] sort, bool useCached, string articleIDToShow) {
            // This takes the same first five arguments as MessageSearchSearchAdvanced, plus
            // articleIDToShow as a sixth. All six must stay in this order.
            object[] results = this.Invoke("FindAnswersSearch", new object[] {
                        parameter,
                        numResultsPerPage,
                        pageNumber,
                        sort,
                        useCached,
                        articleIDToShow});
            // It returns the same MessageSearchResult type as the message searches, so callers can
            // handle both kinds of result with the same code.
            return ((MessageSearchResult)(results[0]));
        }
        
        /// <remarks/>
        public void FindAnswersSearchAsync(SearchAdvancedParameter parameter, int numResultsPerPage, int pageNumber, ThreadSortColumn[] sort, bool useCached, string articleIDToShow) {
            // Passes every search argument through and adds null userState.
            this.FindAnswersSearchAsync(parameter, numResultsPerPage, pageNumber, sort, useCached, articleIDToShow, null);
        }
        
        /// <remarks/>
        public void FindAnswersSearchAsync(SearchAdvancedParameter parameter, int numResultsPerPage, int pageNumber, ThreadSortColumn[] sort, bool useCached, string articleIDToShow, object userState) {
            // The callback is created lazily and kept separate from the message-search callbacks.
            if ((this.FindAnswersSearchOperationCompleted == null)) {
                this.FindAnswersSearchOperationCompleted = new System.Threading.SendOrPostCallback(this.OnFindAnswersSearchOperationCompleted);
            }
            // This is the six-argument array in signature order, and it is dispatched without
            // blocking.
            this.InvokeAsync("FindAnswersSearch", new object[] {
                        parameter,
                        numResultsPerPage,
                        pageNumber,
                        sort,
                        useCached,
                        articleIDToShow}, this.FindAnswersSearchOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises FindAnswersSearchCompleted only when it has subscribers.
        /// </summary>
        private void OnFindAnswersSearchOperationCompleted(object arg) {
            if ((this.FindAnswersSearchCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Results, error, cancelled flag and state are passed through unchanged.
                this.FindAnswersSearchCompleted(this, new FindAnswersSearchCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/FindAnswersCreate", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public BoolWithErrorsResult FindAnswersCreate(FindAnswersSetDetails details) {
            // A single details argument is sent. It has the same type that FindAnswersSetDetails
            // takes as its second parameter.
            object[] results = this.Invoke("FindAnswersCreate", new object[] {
                        details});
            // Creation failures can come back as errors inside the result rather than as
            // exceptions.
            return ((BoolWithErrorsResult)(results[0]));
        }
        
        /// <remarks/>
        public void FindAnswersCreateAsync(FindAnswersSetDetails details) {
            // Forwards with null userState.
            this.FindAnswersCreateAsync(details, null);
        }
        
        /// <remarks/>
        public void FindAnswersCreateAsync(FindAnswersSetDetails details, object userState) {
            // The callback is lazily created and cached for later create calls.
            if ((this.FindAnswersCreateOperationCompleted == null)) {
                this.FindAnswersCreateOperationCompleted = new System.Threading.SendOrPostCallback(this.OnFindAnswersCreateOperationCompleted);
            }
            // The single-slot argument array is dispatched asynchronously.
            this.InvokeAsync("FindAnswersCreate", new object[] {
                        details}, this.FindAnswersCreateOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises FindAnswersCreateCompleted on the caller's captured context.
        /// </summary>
        private void OnFindAnswersCreateOperationCompleted(object arg) {
            if ((this.FindAnswersCreateCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Errors are carried in the args and are not thrown.
                this.FindAnswersCreateCompleted(this, new FindAnswersCreateCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/FindAnswersGetDetails", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public FindAnswersGetDetailsResult FindAnswersGetDetails(string interactionID) {
            // The interaction id is sent as an unchecked string.
            object[] results = this.Invoke("FindAnswersGetDetails", new object[] {
                        interactionID});
            // The cast gives the typed details result. A server fault makes Invoke throw before
            // this line.
            return ((FindAnswersGetDetailsResult)(results[0]));
        }
        
        /// <remarks/>
        public void FindAnswersGetDetailsAsync(string interactionID) {
            // Delegates with null userState.
            this.FindAnswersGetDetailsAsync(interactionID, null);
        }
        
        /// <remarks/>
        public void FindAnswersGetDetailsAsync(string interactionID, object userState) {
            // The callback is created once and reused.
            if ((this.FindAnswersGetDetailsOperationCompleted == null)) {
                this.FindAnswersGetDetailsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnFindAnswersGetDetailsOperationCompleted);
            }
            // The id is dispatched asynchronously, and the reply goes to the handler below.
            this.InvokeAsync("FindAnswersGetDetails", new object[] {
                        interactionID}, this.FindAnswersGetDetailsOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises FindAnswersGetDetailsCompleted only if subscribed.
        /// </summary>
        private void OnFindAnswersGetDetailsOperationCompleted(object arg) {
            if ((this.FindAnswersGetDetailsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps the raw completion data in the typed args for subscribers.
                this.FindAnswersGetDetailsCompleted(this, new FindAnswersGetDetailsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/FindAnswersSubmitFeedback", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public BoolWithErrorsResult FindAnswersSubmitFeedback(string interactionID, int rating) {
            // The rating is sent as given, and the client does not check its range. For example, a
            // rating of 0 or -5 reaches the server unchanged.
            object[] results = this.Invoke("FindAnswersSubmitFeedback", new object[] {
                        interactionID,
                        rating});
            // Whether the feedback was accepted is reported in the returned result.
            return ((BoolWithErrorsResult)(results[0]));
        }
        
        /// <remarks/>
        public void FindAnswersSubmitFeedbackAsync(string interactionID, int rating) {
            // Forwards with null userState.
            this.FindAnswersSubmitFeedbackAsync(interactionID, rating, null);
        }
        
        /// <remarks/>
        public void FindAnswersSubmitFeedbackAsync(string interactionID, int rating, object userState) {
            // The callback field is lazily initialized.
            if ((this.FindAnswersSubmitFeedbackOperationCompleted == null)) {
                this.FindAnswersSubmitFeedbackOperationCompleted = new System.Threading.SendOrPostCallback(this.OnFindAnswersSubmitFeedbackOperationCompleted);
            }
            // The id comes first and the rating second, matching the blocking method's parameter
            // order.
            this.InvokeAsync("FindAnswersSubmitFeedback", new object[] {
                        interactionID,
                        rating}, this.FindAnswersSubmitFeedbackOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises FindAnswersSubmitFeedbackCompleted when it has subscribers.
        /// </summary>
        private void OnFindAnswersSubmitFeedbackOperationCompleted(object arg) {
            if ((this.FindAnswersSubmitFeedbackCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Passes the outcome through unchanged in the typed args.
                this.FindAnswersSubmitFeedbackCompleted(this, new FindAnswersSubmitFeedbackCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/FindAnswersSubscribe", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public BoolWithErrorsResult FindAnswersSubscribe(string interactionID) {
            // Sends the interaction id as the only argument.
            object[] results = this.Invoke("FindAnswersSubscribe", new object[] {
                        interactionID});
            // Subscription success or failure is read from the returned result.
            return ((BoolWithErrorsResult)(results[0]));
        }
        
        /// <remarks/>
        public void FindAnswersSubscribeAsync(string interactionID) {
            // Delegates with null userState.
            this.FindAnswersSubscribeAsync(interactionID, null);
        }
        
        /// <remarks/>
        public void FindAnswersSubscribeAsync(string interactionID, object userState) {
            // The callback is created lazily on the first call.
            if ((this.FindAnswersSubscribeOperationCompleted == null)) {
                this.FindAnswersSubscribeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnFindAnswersSubscribeOperationCompleted);
            }
            // The single argument is dispatched asynchronously.
            this.InvokeAsync("FindAnswersSubscribe", new object[] {
                        interactionID}, this.FindAnswersSubscribeOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises FindAnswersSubscribeCompleted only when subscribed.
        /// </summary>
        private void OnFindAnswersSubscribeOperationCompleted(object arg) {
            if ((this.FindAnswersSubscribeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The typed args carry the result along with any error.
                this.FindAnswersSubscribeCompleted(this, new FindAnswersSubscribeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/FindAnswersSetDetails", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public BoolWithErrorsResult FindAnswersSetDetails(string interactionID, FindAnswersSetDetails details) {
            // The interaction id goes first and the details object second. This method shares its
            // name with the FindAnswersSetDetails type, so the string here refers to the method,
            // which is how Invoke looks up its SOAP metadata.
            object[] results = this.Invoke("FindAnswersSetDetails", new object[] {
                        interactionID,
                        details});
            // The outcome comes back inside the result, which can include errors.
            return ((BoolWithErrorsResult)(results[0]));
        }
        
        /// <remarks/>
        public void FindAnswersSetDetailsAsync(string interactionID, FindAnswersSetDetails details) {
            // Forwards with null userState.
            this.FindAnswersSetDetailsAsync(interactionID, details, null);
        }
        
        /// <remarks/>
        public void FindAnswersSetDetailsAsync(string interactionID, FindAnswersSetDetails details, object userState) {
            // The callback is lazily created and cached.
            if ((this.FindAnswersSetDetailsOperationCompleted == null)) {
                this.FindAnswersSetDetailsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnFindAnswersSetDetailsOperationCompleted);
            }
            // The two arguments are dispatched in signature order.
            this.InvokeAsync("FindAnswersSetDetails", new object[] {
                        interactionID,
                        details}, this.FindAnswersSetDetailsOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises FindAnswersSetDetailsCompleted when it has subscribers.
        /// </summary>
        private void OnFindAnswersSetDetailsOperationCompleted(object arg) {
            if ((this.FindAnswersSetDetailsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Passes results, error, cancelled flag and state through to subscribers.
                this.FindAnswersSetDetailsCompleted(this, new FindAnswersSetDetailsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/FindAnswersSendUpdateNotification", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public BoolWithErrorsResult FindAnswersSendUpdateNotification(string answerID) {
            // The answer id is sent as an unchecked string.
            object[] results = this.Invoke("FindAnswersSendUpdateNotification", new object[] {
                        answerID});
            // The returned result tells whether the notification request was accepted.
            return ((BoolWithErrorsResult)(results[0]));
        }
        
        /// <remarks/>
        public void FindAnswersSendUpdateNotificationAsync(string answerID) {
            // Delegates with null userState.
            this.FindAnswersSendUpdateNotificationAsync(answerID, null);
        }
        
        /// <remarks/>
        public void FindAnswersSendUpdateNotificationAsync(string answerID, object userState) {
            // The callback is created once per client instance.
            if ((this.FindAnswersSendUpdateNotificationOperationCompleted == null)) {
                this.FindAnswersSendUpdateNotificationOperationCompleted = new System.Threading.SendOrPostCallback(this.OnFindAnswersSendUpdateNotificationOperationCompleted);
            }
            // The single argument is dispatched asynchronously.
            this.InvokeAsync("FindAnswersSendUpdateNotification", new object[] {
                        answerID}, this.FindAnswersSendUpdateNotificationOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises FindAnswersSendUpdateNotificationCompleted only if subscribed.
        /// </summary>
        private void OnFindAnswersSendUpdateNotificationOperationCompleted(object arg) {
            if ((this.FindAnswersSendUpdateNotificationCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The typed args wrap the raw completion data unchanged.
                this.FindAnswersSendUpdateNotificationCompleted(this, new FindAnswersSendUpdateNotificationCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/MailProcessorSmtpSend", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public MailProcessorSmtpSendResult MailProcessorSmtpSend(string tenantID, string guid, int maxTimeMilliseconds, bool isDebugNoSend) {
            // The four values go in signature order: tenant, guid, time limit in milliseconds, and
            // the debug flag. The time limit is forwarded to the server as an argument and does
            // not change this client's own request timeout.
            object[] results = this.Invoke("MailProcessorSmtpSend", new object[] {
                        tenantID,
                        guid,
                        maxTimeMilliseconds,
                        isDebugNoSend});
            // The typed send result is whatever the server returned. A fault throws from Invoke
            // before this line.
            return ((MailProcessorSmtpSendResult)(results[0]));
        }
        
        /// <remarks/>
        public void MailProcessorSmtpSendAsync(string tenantID, string guid, int maxTimeMilliseconds, bool isDebugNoSend) {
            // Forwards with null userState.
            this.MailProcessorSmtpSendAsync(tenantID, guid, maxTimeMilliseconds, isDebugNoSend, null);
        }
        
        /// <remarks/>
        public void MailProcessorSmtpSendAsync(string tenantID, string guid, int maxTimeMilliseconds, bool isDebugNoSend, object userState) {
            // The callback is lazily created and reused.
            if ((this.MailProcessorSmtpSendOperationCompleted == null)) {
                this.MailProcessorSmtpSendOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMailProcessorSmtpSendOperationCompleted);
            }
            // The four-argument array is dispatched asynchronously in the same order as the
            // blocking method.
            this.InvokeAsync("MailProcessorSmtpSend", new object[] {
                        tenantID,
                        guid,
                        maxTimeMilliseconds,
                        isDebugNoSend}, this.MailProcessorSmtpSendOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises MailProcessorSmtpSendCompleted only when it has subscribers.
        /// </summary>
        private void OnMailProcessorSmtpSendOperationCompleted(object arg) {
            if ((this.MailProcessorSmtpSendCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Errors and cancellation reach subscribers in the args instead of being thrown.
                this.MailProcessorSmtpSendCompleted(this, new MailProcessorSmtpSendCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/MailProcessorMassMailing", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public MailProcessorMassMailingResult MailProcessorMassMailing(string tenantID, string guid, int maxTimeMilliseconds) {
            // Three arguments are sent in order: tenant, guid, and a time limit in milliseconds.
            // This is like MailProcessorSmtpSend but without the debug flag.
            object[] results = this.Invoke("MailProcessorMassMailing", new object[] {
                        tenantID,
                        guid,
                        maxTimeMilliseconds});
            // The cast gives the typed mass-mailing result from slot 0 of the response.
            return ((MailProcessorMassMailingResult)(results[0]));
        }

        /// <remarks/>
        public void MailProcessorMassMailingAsync(string tenantID, string guid, int maxTimeMilliseconds) {
            // Calls the overload that takes a userState, passing null, so the pending call cannot
            // be targeted by CancelAsync.
            this.MailProcessorMassMailingAsync(tenantID, guid, maxTimeMilliseconds, null);
        }
    }
}
