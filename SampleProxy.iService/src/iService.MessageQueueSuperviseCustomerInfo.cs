/*
 * Client-side SOAP calls for answering and supervising queued messages and for searching, reading
 * and editing customer contacts. Each operation has a blocking method plus a pair of event-based
 * Async methods. The blocking method hands its arguments, in signature order, to the base-class
 * Invoke, which sends a wrapped literal document request with the header members named in its
 * attributes. It then casts element 0 of the reply. The Async pair starts the same operation
 * through InvokeAsync with a lazily cached callback, which turns the base-class outcome into typed
 * event args and raises that operation's Completed event.
 */
namespace SampleProxy.iService {

    public partial class iService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// Each event here is a plain C# event field: it stays null until a handler is attached
        /// with +=. Its delegate type fixes which event-args type handlers receive. None of the
        /// methods below raises any of the events declared between here and
        /// MessageQueueGetAgentsCompleted.
        /// </summary>
        public event FiltersGroupsGetAllChildrenCompletedEventHandler FiltersGroupsGetAllChildrenCompleted;
        
        public event FiltersGroupsGetByIDCompletedEventHandler FiltersGroupsGetByIDCompleted;
        
        public event FiltersGroupsModifyCompletedEventHandler FiltersGroupsModifyCompleted;
        
        public event FiltersGroupsAddCompletedEventHandler FiltersGroupsAddCompleted;
        
        public event MailboxesGetAllCompletedEventHandler MailboxesGetAllCompleted;
        
        public event MailboxesGetByIDCompletedEventHandler MailboxesGetByIDCompleted;
        
        public event DepartmentsGetAllCompletedEventHandler DepartmentsGetAllCompleted;
        
        public event DepartmentsGetByIDCompletedEventHandler DepartmentsGetByIDCompleted;
        
        public event AgentsGetAllCompletedEventHandler AgentsGetAllCompleted;
        
        public event AgentsGetByIDCompletedEventHandler AgentsGetByIDCompleted;
        
        public event AgentsGetAgentTypesCompletedEventHandler AgentsGetAgentTypesCompleted;
        
        public event AgentsGetSettingsCompletedEventHandler AgentsGetSettingsCompleted;
        
        public event AgentsLogoutCompletedEventHandler AgentsLogoutCompleted;
        
        public event AgentsGetSegmentsCompletedEventHandler AgentsGetSegmentsCompleted;
        
        public event MessageQueueNumberAvailableCompletedEventHandler MessageQueueNumberAvailableCompleted;
        
        /// <summary>
        /// Declared in the same form as its neighbours. Whether a handler is attached matters only
        /// at the moment an operation finishes, since the completion methods below test their event
        /// for null then.
        /// </summary>
        public event MessageQueueGetNextCompletedEventHandler MessageQueueGetNextCompleted;
        
        public event MessageQueueGetApproveCompletedEventHandler MessageQueueGetApproveCompleted;
        
        public event MessageQueueListInboxCompletedEventHandler MessageQueueListInboxCompleted;
        
        public event MessageQueueListWaitingReplyCompletedEventHandler MessageQueueListWaitingReplyCompleted;
        
        public event MessageQueueListApproveBoxCompletedEventHandler MessageQueueListApproveBoxCompleted;
        
        public event MessageQueueGetDetailsCompletedEventHandler MessageQueueGetDetailsCompleted;
        
        /// <summary>
        /// Last of this block of event declarations. The completion events used by the operations
        /// below are separate members with their own delegate types.
        /// </summary>
        public event MessageQueueGetAgentsCompletedEventHandler MessageQueueGetAgentsCompleted;
        
        /// <summary>
        /// Each SoapHeader attribute names a member of this proxy. Whatever value that member holds
        /// when the call starts is written into the request's SOAP header block. The
        /// SoapDocumentMethod attribute fixes the SOAPAction, the request and response namespaces,
        /// literal encoding, and a wrapper element around the arguments.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/MessageQueueAnswer", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public BoolWithErrorsResult MessageQueueAnswer(string[] interactionIDs, MessageQueueAnswer answer) {
            // Invoke finds this method's SOAP settings by the string name, so the string must stay
            // equal to the C# method name. The object array must list the arguments in signature
            // order, because they are matched to the parameters by position. The call blocks until
            // the reply arrives, and a SOAP fault from the service surfaces here as an exception.
            object[] results = this.Invoke("MessageQueueAnswer", new object[] {
                        interactionIDs,
                        answer});
            // The operation has no out or ref parameters, so the return value is the first and
            // only element the caller needs from the result array.
            return ((BoolWithErrorsResult)(results[0]));
        }
        
        /// <summary>
        /// Forwards with a null user state, so the Completed handler sees UserState as null. Use
        /// the overload below when several answers are in flight and their completions must be told
        /// apart.
        /// </summary>
        public void MessageQueueAnswerAsync(string[] interactionIDs, MessageQueueAnswer answer) {
            this.MessageQueueAnswerAsync(interactionIDs, answer, null);
        }
        
        public void MessageQueueAnswerAsync(string[] interactionIDs, MessageQueueAnswer answer, object userState) {
            // The SendOrPostCallback is built on the first asynchronous call and kept in a field.
            // Later calls reuse that one delegate instead of allocating a new one each time.
            if ((this.MessageQueueAnswerOperationCompleted == null)) {
                this.MessageQueueAnswerOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMessageQueueAnswerOperationCompleted);
            }
            // InvokeAsync returns at once. The callback runs after the request finishes, through
            // the synchronization context captured when the call started, such as the UI thread in
            // a forms application. userState stays on the client and is handed back unchanged; it
            // is not sent to the service.
            this.InvokeAsync("MessageQueueAnswer", new object[] {
                        interactionIDs,
                        answer}, this.MessageQueueAnswerOperationCompleted, userState);
        }
        
        /// <summary>
        /// arg is the base class's InvokeCompletedEventArgs. Its Results, Error, Cancelled and
        /// UserState are copied into the typed args in that constructor order.
        /// </summary>
        private void OnMessageQueueAnswerOperationCompleted(object arg) {
            // The handler check happens at completion time, not at start. A handler attached while
            // the call is pending still gets the result. With no handler attached, the outcome is
            // dropped, including any Error.
            if ((this.MessageQueueAnswerCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The proxy itself is passed as sender, so one handler shared by several proxies
                // can tell which instance finished.
                this.MessageQueueAnswerCompleted(this, new MessageQueueAnswerCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Same headers and document style as MessageQueueAnswer, but this request carries a single
        /// interaction ID string instead of an array of them.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/MessageQueueAnswerMyQueue", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public BoolWithErrorsResult MessageQueueAnswerMyQueue(string interactionID, MessageQueueAnswer answer) {
            // Because the argument array is typed object, swapping the ID and the answer would
            // still compile. The mismatch would only be caught at run time, when the request is
            // serialised.
            object[] results = this.Invoke("MessageQueueAnswerMyQueue", new object[] {
                        interactionID,
                        answer});
            return ((BoolWithErrorsResult)(results[0]));
        }
        
        public void MessageQueueAnswerMyQueueAsync(string interactionID, MessageQueueAnswer answer) {
            // A null user state suits a single pending call. Pass a distinct object through the
            // overload below to match each completion to its request.
            this.MessageQueueAnswerMyQueueAsync(interactionID, answer, null);
        }
        
        public void MessageQueueAnswerMyQueueAsync(string interactionID, MessageQueueAnswer answer, object userState) {
            // Each operation caches its own callback. Completions of this operation therefore
            // raise MessageQueueAnswerMyQueueCompleted and never the MessageQueueAnswer event,
            // even though both return the same result type.
            if ((this.MessageQueueAnswerMyQueueOperationCompleted == null)) {
                this.MessageQueueAnswerMyQueueOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMessageQueueAnswerMyQueueOperationCompleted);
            }
            this.InvokeAsync("MessageQueueAnswerMyQueue", new object[] {
                        interactionID,
                        answer}, this.MessageQueueAnswerMyQueueOperationCompleted, userState);
        }
        
        private void OnMessageQueueAnswerMyQueueOperationCompleted(object arg) {
            // Results are passed on whole. The typed args class, not this method, decides how
            // element 0 is exposed to handlers.
            if ((this.MessageQueueAnswerMyQueueCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.MessageQueueAnswerMyQueueCompleted(this, new MessageQueueAnswerMyQueueCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// The XmlArrayItem attribute on the return value tells the serializer that each array
        /// entry arrives as an element named topics. Items under any other element name are not
        /// read into the array, because XmlSerializer skips unknown elements.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/MessageQueueSuperviseGetTopics", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("topics", IsNullable=false)]
        public MessageQueueSuperviseTopicList[] MessageQueueSuperviseGetTopics(bool recursiveCount) {
            // A one-element argument array; the bool is boxed here and written as an xs:boolean
            // element of the wrapped request.
            object[] results = this.Invoke("MessageQueueSuperviseGetTopics", new object[] {
                        recursiveCount});
            // The cast is to the array type itself. The item element name declared in the
            // attribute above shapes how the array is read, not how it is cast.
            return ((MessageQueueSuperviseTopicList[])(results[0]));
        }
        
        public void MessageQueueSuperviseGetTopicsAsync(bool recursiveCount) {
            this.MessageQueueSuperviseGetTopicsAsync(recursiveCount, null);
        }
        
        public void MessageQueueSuperviseGetTopicsAsync(bool recursiveCount, object userState) {
            // Same lazy caching as the other operations. The first asynchronous call of this
            // operation creates the delegate, and later ones reuse it.
            if ((this.MessageQueueSuperviseGetTopicsOperationCompleted == null)) {
                this.MessageQueueSuperviseGetTopicsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMessageQueueSuperviseGetTopicsOperationCompleted);
            }
            this.InvokeAsync("MessageQueueSuperviseGetTopics", new object[] {
                        recursiveCount}, this.MessageQueueSuperviseGetTopicsOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raised on the context captured at the start of the call, so a handler may touch objects
        /// owned by that thread. The typed args carry the same Results array the base class
        /// produced.
        /// </summary>
        private void OnMessageQueueSuperviseGetTopicsOperationCompleted(object arg) {
            if ((this.MessageQueueSuperviseGetTopicsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.MessageQueueSuperviseGetTopicsCompleted(this, new MessageQueueSuperviseGetTopicsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Six request values: a topic, a recursion flag, paging, a sort list and a cache flag. All
        /// six travel inside one wrapper element named after the operation.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/MessageQueueSuperviseList", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public MessageQueueSuperviseListResult MessageQueueSuperviseList(string topicID, bool recursive, int numResultsPerPage, int pageNumber, ThreadSortColumn[] sort, bool useCached) {
            // For MessageQueueSuperviseList("T1", true, 25, 2, sorts, false), the array is {"T1",
            // true, 25, 2, sorts, false}. Page size and page number go to the service exactly as
            // given, with no range check on the client, so zero or negative values are left to the
            // service.
            object[] results = this.Invoke("MessageQueueSuperviseList", new object[] {
                        topicID,
                        recursive,
                        numResultsPerPage,
                        pageNumber,
                        sort,
                        useCached});
            // One result object is returned for the page, rather than a bare array as in
            // MessageQueueSuperviseGetTopics.
            return ((MessageQueueSuperviseListResult)(results[0]));
        }
        
        public void MessageQueueSuperviseListAsync(string topicID, bool recursive, int numResultsPerPage, int pageNumber, ThreadSortColumn[] sort, bool useCached) {
            this.MessageQueueSuperviseListAsync(topicID, recursive, numResultsPerPage, pageNumber, sort, useCached, null);
        }
        
        /// <summary>
        /// Seven parameters: the six request values plus userState. Only the first six are
        /// serialised into the request.
        /// </summary>
        public void MessageQueueSuperviseListAsync(string topicID, bool recursive, int numResultsPerPage, int pageNumber, ThreadSortColumn[] sort, bool useCached, object userState) {
            if ((this.MessageQueueSuperviseListOperationCompleted == null)) {
                this.MessageQueueSuperviseListOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMessageQueueSuperviseListOperationCompleted);
            }
            // The argument order here must match the synchronous method's parameter order, since
            // InvokeAsync uses that method's metadata under the same name string.
            this.InvokeAsync("MessageQueueSuperviseList", new object[] {
                        topicID,
                        recursive,
                        numResultsPerPage,
                        pageNumber,
                        sort,
                        useCached}, this.MessageQueueSuperviseListOperationCompleted, userState);
        }
        
        /// <summary>
        /// Delivers the page result, or the Error if the call failed, to
        /// MessageQueueSuperviseListCompleted handlers.
        /// </summary>
        private void OnMessageQueueSuperviseListOperationCompleted(object arg) {
            if ((this.MessageQueueSuperviseListCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.MessageQueueSuperviseListCompleted(this, new MessageQueueSuperviseListCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Same headers as the other operations. The returned array's entries are read from
        /// elements named agent, per the return attribute.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/MessageQueueSuperviseGetAgents", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("agent", IsNullable=false)]
        public AgentsList[] MessageQueueSuperviseGetAgents(string topicID) {
            // Only the topic ID is sent. A null topicID is boxed as null in the array, and how the
            // serializer writes it follows the base class, not this method.
            object[] results = this.Invoke("MessageQueueSuperviseGetAgents", new object[] {
                        topicID});
            // The cast assumes the reply deserialised to AgentsList[]. That type comes from the
            // return type of this method, which Invoke reads through the name string.
            return ((AgentsList[])(results[0]));
        }
        
        public void MessageQueueSuperviseGetAgentsAsync(string topicID) {
            this.MessageQueueSuperviseGetAgentsAsync(topicID, null);
        }
        
        /// <summary>
        /// A distinct userState per call lets a handler match agent lists to the topic that was
        /// asked for. The topic ID itself is not echoed in the event args by this method.
        /// </summary>
        public void MessageQueueSuperviseGetAgentsAsync(string topicID, object userState) {
            if ((this.MessageQueueSuperviseGetAgentsOperationCompleted == null)) {
                this.MessageQueueSuperviseGetAgentsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMessageQueueSuperviseGetAgentsOperationCompleted);
            }
            this.InvokeAsync("MessageQueueSuperviseGetAgents", new object[] {
                        topicID}, this.MessageQueueSuperviseGetAgentsOperationCompleted, userState);
        }
        
        private void OnMessageQueueSuperviseGetAgentsOperationCompleted(object arg) {
            if ((this.MessageQueueSuperviseGetAgentsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.MessageQueueSuperviseGetAgentsCompleted(this, new MessageQueueSuperviseGetAgentsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Entries of the returned array arrive as elements named stockResponse. The request
        /// carries one interaction ID.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/MessageQueueGetStockResponses", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("stockResponse", IsNullable=false)]
        public StockResponsesList[] MessageQueueGetStockResponses(string interactionID) {
            // One-argument array holding the interaction ID, sent inside the operation's wrapper
            // element.
            object[] results = this.Invoke("MessageQueueGetStockResponses", new object[] {
                        interactionID});
            return ((StockResponsesList[])(results[0]));
        }
        
        public void MessageQueueGetStockResponsesAsync(string interactionID) {
            this.MessageQueueGetStockResponsesAsync(interactionID, null);
        }
        
        /// <summary>
        /// The user state is the only value a handler gets back besides the result, error and
        /// cancel flag. Keep the interaction ID in it if the handler needs that ID.
        /// </summary>
        public void MessageQueueGetStockResponsesAsync(string interactionID, object userState) {
            if ((this.MessageQueueGetStockResponsesOperationCompleted == null)) {
                this.MessageQueueGetStockResponsesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMessageQueueGetStockResponsesOperationCompleted);
            }
            this.InvokeAsync("MessageQueueGetStockResponses", new object[] {
                        interactionID}, this.MessageQueueGetStockResponsesOperationCompleted, userState);
        }
        
        /// <summary>
        /// When the call was cancelled or failed, Cancelled or Error is set on the args. The
        /// handler is still raised, so handlers should check those flags before using the result.
        /// </summary>
        private void OnMessageQueueGetStockResponsesOperationCompleted(object arg) {
            if ((this.MessageQueueGetStockResponsesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.MessageQueueGetStockResponsesCompleted(this, new MessageQueueGetStockResponsesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Entries of the returned array arrive as elements named field. This operation takes no
        /// arguments, but the three header members are still sent.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/CustomerInfoGetSearchFields", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("field", IsNullable=false)]
        public SearchFieldList[] CustomerInfoGetSearchFields() {
            // An empty array, not null, is passed because the operation has no parameters. The
            // wrapper element is still written, just with no children.
            object[] results = this.Invoke("CustomerInfoGetSearchFields", new object[0]);
            return ((SearchFieldList[])(results[0]));
        }
        
        public void CustomerInfoGetSearchFieldsAsync() {
            // Forwards with a null user state. The overload below also accepts just the state.
            this.CustomerInfoGetSearchFieldsAsync(null);
        }
        
        public void CustomerInfoGetSearchFieldsAsync(object userState) {
            if ((this.CustomerInfoGetSearchFieldsOperationCompleted == null)) {
                this.CustomerInfoGetSearchFieldsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCustomerInfoGetSearchFieldsOperationCompleted);
            }
            // Same empty argument array as the blocking call, so the request sent asynchronously
            // matches the synchronous one exactly.
            this.InvokeAsync("CustomerInfoGetSearchFields", new object[0], this.CustomerInfoGetSearchFieldsOperationCompleted, userState);
        }
        
        private void OnCustomerInfoGetSearchFieldsOperationCompleted(object arg) {
            if ((this.CustomerInfoGetSearchFieldsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CustomerInfoGetSearchFieldsCompleted(this, new CustomerInfoGetSearchFieldsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Takes one login string and returns the same BoolWithErrorsResult type as the answer
        /// operations.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/CustomerInfoSearchLogin", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public BoolWithErrorsResult CustomerInfoSearchLogin(string login) {
            // The login is the sole argument and is sent as written, with no trimming or case
            // change on the client.
            object[] results = this.Invoke("CustomerInfoSearchLogin", new object[] {
                        login});
            return ((BoolWithErrorsResult)(results[0]));
        }
        
        public void CustomerInfoSearchLoginAsync(string login) {
            this.CustomerInfoSearchLoginAsync(login, null);
        }
        
        /// <summary>
        /// Lazily creates this operation's own callback. Sharing one proxy between threads means
        /// two first calls can each assign it, and both assign an equivalent delegate.
        /// </summary>
        public void CustomerInfoSearchLoginAsync(string login, object userState) {
            if ((this.CustomerInfoSearchLoginOperationCompleted == null)) {
                this.CustomerInfoSearchLoginOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCustomerInfoSearchLoginOperationCompleted);
            }
            this.InvokeAsync("CustomerInfoSearchLogin", new object[] {
                        login}, this.CustomerInfoSearchLoginOperationCompleted, userState);
        }
        
        /// <summary>
        /// Forwards the outcome to CustomerInfoSearchLoginCompleted, with the login's result still
        /// inside the Results array.
        /// </summary>
        private void OnCustomerInfoSearchLoginOperationCompleted(object arg) {
            if ((this.CustomerInfoSearchLoginCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CustomerInfoSearchLoginCompleted(this, new CustomerInfoSearchLoginCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Simple search: a parameter object plus page size and page number, with no sort list or
        /// cache flag, unlike CustomerInfoSearchAdvanced.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/CustomerInfoSearch", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public CustomerInfoSearchResult CustomerInfoSearch(SearchParameter parameters, int numResultsPerPage, int pageNumber) {
            // Three arguments in signature order. For (p, 10, 1) the array is {p, 10, 1}, and both
            // numbers pass through unchanged.
            object[] results = this.Invoke("CustomerInfoSearch", new object[] {
                        parameters,
                        numResultsPerPage,
                        pageNumber});
            return ((CustomerInfoSearchResult)(results[0]));
        }
        
        public void CustomerInfoSearchAsync(SearchParameter parameters, int numResultsPerPage, int pageNumber) {
            this.CustomerInfoSearchAsync(parameters, numResultsPerPage, pageNumber, null);
        }
        
        /// <summary>
        /// userState comes fourth, after the three request values, and is never serialised.
        /// </summary>
        public void CustomerInfoSearchAsync(SearchParameter parameters, int numResultsPerPage, int pageNumber, object userState) {
            if ((this.CustomerInfoSearchOperationCompleted == null)) {
                this.CustomerInfoSearchOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCustomerInfoSearchOperationCompleted);
            }
            this.InvokeAsync("CustomerInfoSearch", new object[] {
                        parameters,
                        numResultsPerPage,
                        pageNumber}, this.CustomerInfoSearchOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises CustomerInfoSearchCompleted even though the result type is shared with the
        /// advanced search. Each operation keeps its own event and args type.
        /// </summary>
        private void OnCustomerInfoSearchOperationCompleted(object arg) {
            if ((this.CustomerInfoSearchCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CustomerInfoSearchCompleted(this, new CustomerInfoSearchCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Advanced search adds a ContactSortColumn list and a useCached flag to the paging values,
        /// in the same positions MessageQueueSuperviseList uses for its own sort and cache flag.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/CustomerInfoSearchAdvanced", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public CustomerInfoSearchResult CustomerInfoSearchAdvanced(SearchAdvancedParameter parameter, int numResultsPerPage, int pageNumber, ContactSortColumn[] sort, bool useCached) {
            // Five arguments, in order: parameter, numResultsPerPage, pageNumber, sort, useCached.
            // Reordering the two ints here would swap page size and page number without any
            // compile error.
            object[] results = this.Invoke("CustomerInfoSearchAdvanced", new object[] {
                        parameter,
                        numResultsPerPage,
                        pageNumber,
                        sort,
                        useCached});
            return ((CustomerInfoSearchResult)(results[0]));
        }
        
        public void CustomerInfoSearchAdvancedAsync(SearchAdvancedParameter parameter, int numResultsPerPage, int pageNumber, ContactSortColumn[] sort, bool useCached) {
            this.CustomerInfoSearchAdvancedAsync(parameter, numResultsPerPage, pageNumber, sort, useCached, null);
        }
        
        /// <summary>
        /// Same five request values, then userState. The cached callback belongs to this operation
        /// alone.
        /// </summary>
        public void CustomerInfoSearchAdvancedAsync(SearchAdvancedParameter parameter, int numResultsPerPage, int pageNumber, ContactSortColumn[] sort, bool useCached, object userState) {
            if ((this.CustomerInfoSearchAdvancedOperationCompleted == null)) {
                this.CustomerInfoSearchAdvancedOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCustomerInfoSearchAdvancedOperationCompleted);
            }
            this.InvokeAsync("CustomerInfoSearchAdvanced", new object[] {
                        parameter,
                        numResultsPerPage,
                        pageNumber,
                        sort,
                        useCached}, this.CustomerInfoSearchAdvancedOperationCompleted, userState);
        }
        
        /// <summary>
        /// The handler receives a CustomerInfoSearchAdvancedCompletedEventArgs, even though the
        /// synchronous result type matches CustomerInfoSearch.
        /// </summary>
        private void OnCustomerInfoSearchAdvancedOperationCompleted(object arg) {
            if ((this.CustomerInfoSearchAdvancedCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CustomerInfoSearchAdvancedCompleted(this, new CustomerInfoSearchAdvancedCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Reads one contact's details by its ID.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/CustomerInfoGetDetails", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public CustomerInfoGetDetailsResult CustomerInfoGetDetails(string contactID) {
            // Single-argument array holding the contact ID.
            object[] results = this.Invoke("CustomerInfoGetDetails", new object[] {
                        contactID});
            return ((CustomerInfoGetDetailsResult)(results[0]));
        }
        
        public void CustomerInfoGetDetailsAsync(string contactID) {
            this.CustomerInfoGetDetailsAsync(contactID, null);
        }
        
        /// <summary>
        /// Pairs with CustomerInfoSetDetailsAsync for a read-then-write flow. The two calls are
        /// independent, so nothing here orders them; the caller must wait for the get to complete
        /// before starting the set.
        /// </summary>
        public void CustomerInfoGetDetailsAsync(string contactID, object userState) {
            if ((this.CustomerInfoGetDetailsOperationCompleted == null)) {
                this.CustomerInfoGetDetailsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCustomerInfoGetDetailsOperationCompleted);
            }
            this.InvokeAsync("CustomerInfoGetDetails", new object[] {
                        contactID}, this.CustomerInfoGetDetailsOperationCompleted, userState);
        }
        
        private void OnCustomerInfoGetDetailsOperationCompleted(object arg) {
            if ((this.CustomerInfoGetDetailsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CustomerInfoGetDetailsCompleted(this, new CustomerInfoGetDetailsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// The XmlArrayItem attribute on details makes each SetProperty go out as an element named
        /// property inside the details element.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/CustomerInfoSetDetails", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public CustomerInfoSetDetailsResult CustomerInfoSetDetails(string contactID, [System.Xml.Serialization.XmlArrayItemAttribute("property", IsNullable=false)] SetProperty[] details) {
            // The contact ID comes first and the property array second, matching the parameter
            // order the serializer expects.
            object[] results = this.Invoke("CustomerInfoSetDetails", new object[] {
                        contactID,
                        details});
            return ((CustomerInfoSetDetailsResult)(results[0]));
        }
        
        /// <summary>
        /// This overload's details parameter has no XmlArrayItem attribute. That is harmless,
        /// because InvokeAsync uses the synchronous CustomerInfoSetDetails metadata by name, so the
        /// items are still written as property elements.
        /// </summary>
        public void CustomerInfoSetDetailsAsync(string contactID, SetProperty[] details) {
            this.CustomerInfoSetDetailsAsync(contactID, details, null);
        }
        
        public void CustomerInfoSetDetailsAsync(string contactID, SetProperty[] details, object userState) {
            // Cached once per proxy, like every other completion callback here.
            if ((this.CustomerInfoSetDetailsOperationCompleted == null)) {
                this.CustomerInfoSetDetailsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCustomerInfoSetDetailsOperationCompleted);
            }
            this.InvokeAsync("CustomerInfoSetDetails", new object[] {
                        contactID,
                        details}, this.CustomerInfoSetDetailsOperationCompleted, userState);
        }
        
        /// <summary>
        /// Handlers receive CustomerInfoSetDetailsCompletedEventArgs, which is built from the same
        /// four values every completion method copies.
        /// </summary>
        private void OnCustomerInfoSetDetailsOperationCompleted(object arg) {
            if ((this.CustomerInfoSetDetailsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CustomerInfoSetDetailsCompleted(this, new CustomerInfoSetDetailsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Advanced set sends one CustomerInfoSetDetailsAdvancedParameter instead of a property
        /// array, but returns the same result type as CustomerInfoSetDetails.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/CustomerInfoSetDetailsAdvanced", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public CustomerInfoSetDetailsResult CustomerInfoSetDetailsAdvanced(string contactID, CustomerInfoSetDetailsAdvancedParameter details) {
            // Two arguments, in order: the contact ID, then the advanced details object.
            object[] results = this.Invoke("CustomerInfoSetDetailsAdvanced", new object[] {
                        contactID,
                        details});
            return ((CustomerInfoSetDetailsResult)(results[0]));
        }
        
        public void CustomerInfoSetDetailsAdvancedAsync(string contactID, CustomerInfoSetDetailsAdvancedParameter details) {
            this.CustomerInfoSetDetailsAdvancedAsync(contactID, details, null);
        }
        
        /// <summary>
        /// Its own cached callback and name string keep completions separate from the plain
        /// CustomerInfoSetDetails operation.
        /// </summary>
        public void CustomerInfoSetDetailsAdvancedAsync(string contactID, CustomerInfoSetDetailsAdvancedParameter details, object userState) {
            if ((this.CustomerInfoSetDetailsAdvancedOperationCompleted == null)) {
                this.CustomerInfoSetDetailsAdvancedOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCustomerInfoSetDetailsAdvancedOperationCompleted);
            }
            this.InvokeAsync("CustomerInfoSetDetailsAdvanced", new object[] {
                        contactID,
                        details}, this.CustomerInfoSetDetailsAdvancedOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises CustomerInfoSetDetailsAdvancedCompleted, not the plain set-details event, so a
        /// handler on one does not see results of the other.
        /// </summary>
        private void OnCustomerInfoSetDetailsAdvancedOperationCompleted(object arg) {
            if ((this.CustomerInfoSetDetailsAdvancedCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CustomerInfoSetDetailsAdvancedCompleted(this, new CustomerInfoSetDetailsAdvancedCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Reads the subscription data for one contact ID, with the same headers and document style
        /// as the other calls.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/CustomerInfoGetSubscriptions", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public CustomerInfoGetSubscriptionsResult CustomerInfoGetSubscriptions(string contactID) {
            // Single-argument array with the contact ID, sent inside the operation's wrapper
            // element.
            object[] results = this.Invoke("CustomerInfoGetSubscriptions", new object[] {
                        contactID});
            // Element 0 holds the whole subscriptions result object.
            return ((CustomerInfoGetSubscriptionsResult)(results[0]));
        }
        
        /// <summary>
        /// Forwards with a null user state, so the completion cannot be matched to a particular
        /// contact unless only one request is pending.
        /// </summary>
        public void CustomerInfoGetSubscriptionsAsync(string contactID) {
            this.CustomerInfoGetSubscriptionsAsync(contactID, null);
        }
    }
}
