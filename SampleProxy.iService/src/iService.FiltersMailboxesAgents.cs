/*
 * Sends SOAP requests to a remote service for filter, filter group, mailbox, department and agent
 * operations, each offered as a blocking call and as an event-based asynchronous call. Each
 * blocking method packs its arguments in order into an object array, passes it to the base class
 * Invoke with the operation name, and casts the first element of the returned array to the
 * declared result type. Each asynchronous pair works the same way: the short overload forwards a
 * null userState; the long overload creates and caches a SendOrPostCallback, then calls
 * InvokeAsync. When the call finishes, that callback wraps the outcome in typed event args and
 * raises the matching Completed event. Every operation sends three SOAP headers, read when the
 * call starts from the members UserSpecifiedHostAddressValue, SessionIDValue and
 * UserSpecifiedDomainURLValue.
 */
namespace SampleProxy.iService {
    public partial class iService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// Completion callback for the FiltersGetAll asynchronous call, run after the response
        /// arrives or the call fails or is cancelled. It converts the untyped argument into typed
        /// event args. When nobody has subscribed to FiltersGetAllCompleted, the result, any error
        /// and the cancellation flag are all dropped without a trace.
        /// </summary>
        private void OnFiltersGetAllOperationCompleted(object arg) {
            if ((this.FiltersGetAllCompleted != null)) {
                // The cast holds because InvokeAsync always hands its callback an
                // InvokeCompletedEventArgs. Results holds the deserialized response values, Error
                // holds any SOAP fault or transport exception, and Cancelled is set when
                // CancelAsync was called with the same userState.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // InvokeAsync posts this callback through the synchronization context that was
                // current when the call started. In a UI application the handler therefore runs on
                // the UI thread and may touch controls directly.
                this.FiltersGetAllCompleted(this, new FiltersGetAllCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// The three header attributes make the values of the named members go out as SOAP headers
        /// on every FiltersGetByID request, so the session and address values must be set before
        /// the call. The action URI and namespaces must match the service contract. Wrapped means
        /// filterID travels as a child element, named after the parameter, inside an element named
        /// after the operation. Literal means the XML follows the schema with no SOAP encoding.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/FiltersGetByID", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public FiltersGetByIDResult FiltersGetByID(string filterID) {
            // Invoke blocks until the response is parsed. The string must equal this method's own
            // name, because the base class finds the attributes above by that name; renaming one
            // without the other breaks the call. SOAP faults surface here as SoapException and
            // network failures as WebException, thrown straight to the caller.
            object[] results = this.Invoke("FiltersGetByID", new object[] {
                        filterID});
            // The return value always comes back as element 0 of the results array; out parameters
            // would follow it, and this operation has none.
            return ((FiltersGetByIDResult)(results[0]));
        }
        
        /// <summary>
        /// Passes null as userState. The base class keys outstanding calls by userState, so
        /// starting a second call through this overload while the first is still pending is
        /// rejected.
        /// </summary>
        public void FiltersGetByIDAsync(string filterID) {
            this.FiltersGetByIDAsync(filterID, null);
        }
        
        /// <summary>
        /// userState comes back unchanged in the completed event args, so the caller can tell
        /// overlapping calls apart. It is also the key that CancelAsync takes to cancel this call.
        /// </summary>
        public void FiltersGetByIDAsync(string filterID, object userState) {
            // The delegate is built on first use and kept in the field, so later calls reuse it.
            // The check is not locked. Two racing threads may each build one, but both point at
            // the same handler, so either delegate works.
            if ((this.FiltersGetByIDOperationCompleted == null)) {
                this.FiltersGetByIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnFiltersGetByIDOperationCompleted);
            }
            // InvokeAsync returns at once. The argument array must list values in the same order
            // as the parameters of the blocking FiltersGetByID, because both map onto the same
            // operation metadata.
            this.InvokeAsync("FiltersGetByID", new object[] {
                        filterID}, this.FiltersGetByIDOperationCompleted, userState);
        }
        
        /// <summary>
        /// Runs when an asynchronous FiltersGetByID call ends. The typed args wrap Results, so the
        /// subscriber gets the FiltersGetByIDResult without casting, or the Error when the call
        /// failed.
        /// </summary>
        private void OnFiltersGetByIDOperationCompleted(object arg) {
            if ((this.FiltersGetByIDCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.FiltersGetByIDCompleted(this, new FiltersGetByIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// FiltersModify sends two parameters in order inside the wrapper element: filterID, then
        /// details. details has the same type that FiltersGetByID returns, so an object fetched
        /// there can be edited and passed here directly.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/FiltersModify", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public BoolWithErrorsResult FiltersModify(string filterID, FiltersGetByIDResult details) {
            // The array order filterID, details must match the signature. Swapping the two would
            // put each value into the wrong request element.
            object[] results = this.Invoke("FiltersModify", new object[] {
                        filterID,
                        details});
            // The service's answer is cast to BoolWithErrorsResult. Only SOAP faults and transport
            // failures raise an exception here; any other outcome comes back inside this object.
            return ((BoolWithErrorsResult)(results[0]));
        }
        
        /// <summary>
        /// Null userState. Only one call through this overload can be pending at a time on this
        /// client instance.
        /// </summary>
        public void FiltersModifyAsync(string filterID, FiltersGetByIDResult details) {
            this.FiltersModifyAsync(filterID, details, null);
        }
        
        /// <summary>
        /// Both the filter ID and the details object are captured in the argument array when this
        /// method is called. They are serialized later, on the background request, so the details
        /// object should not be changed until the Completed event fires.
        /// </summary>
        public void FiltersModifyAsync(string filterID, FiltersGetByIDResult details, object userState) {
            // Lazy creation of the cached callback, as in the other asynchronous methods. The
            // handler is bound to this client instance.
            if ((this.FiltersModifyOperationCompleted == null)) {
                this.FiltersModifyOperationCompleted = new System.Threading.SendOrPostCallback(this.OnFiltersModifyOperationCompleted);
            }
            // Same operation name and argument order as the blocking FiltersModify. The cached
            // callback routes the outcome to OnFiltersModifyOperationCompleted.
            this.InvokeAsync("FiltersModify", new object[] {
                        filterID,
                        details}, this.FiltersModifyOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises FiltersModifyCompleted with typed args built from the raw completion data. If no
        /// handler is attached, the modify result is discarded, even though the request itself has
        /// already run on the service.
        /// </summary>
        private void OnFiltersModifyOperationCompleted(object arg) {
            if ((this.FiltersModifyCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.FiltersModifyCompleted(this, new FiltersModifyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// FiltersAdd takes a name and a segment ID as two wrapped child elements, with the same
        /// three SOAP headers as every other operation.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/FiltersAdd", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public BoolWithErrorsResult FiltersAdd(string filterName, string segmentID) {
            // Values are sent in the order filterName, segmentID. Both are strings, so swapping
            // them still compiles but sends each value under the wrong element name.
            object[] results = this.Invoke("FiltersAdd", new object[] {
                        filterName,
                        segmentID});
            // Element 0 of the response array is cast to BoolWithErrorsResult, as FiltersModify
            // does.
            return ((BoolWithErrorsResult)(results[0]));
        }
        
        /// <summary>
        /// Null userState overload of FiltersAddAsync.
        /// </summary>
        public void FiltersAddAsync(string filterName, string segmentID) {
            this.FiltersAddAsync(filterName, segmentID, null);
        }
        
        /// <summary>
        /// Starts FiltersAdd without blocking. Subscribe to FiltersAddCompleted before calling;
        /// otherwise a fast completion can fire before any handler is attached, and its outcome is
        /// lost.
        /// </summary>
        public void FiltersAddAsync(string filterName, string segmentID, object userState) {
            if ((this.FiltersAddOperationCompleted == null)) {
                this.FiltersAddOperationCompleted = new System.Threading.SendOrPostCallback(this.OnFiltersAddOperationCompleted);
            }
            // Argument order mirrors the blocking FiltersAdd exactly.
            this.InvokeAsync("FiltersAdd", new object[] {
                        filterName,
                        segmentID}, this.FiltersAddOperationCompleted, userState);
        }
        
        /// <summary>
        /// Delivers the FiltersAdd outcome. The typed args carry Results, Error, Cancelled and the
        /// caller's userState, in that constructor order.
        /// </summary>
        private void OnFiltersAddOperationCompleted(object arg) {
            if ((this.FiltersAddCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.FiltersAddCompleted(this, new FiltersAddCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// FiltersDeleteEffect returns its own result type, FiltersDeleteEffectResult, unlike
        /// FiltersDeleteConfirm, which takes the same filterID and returns BoolWithErrorsResult.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/FiltersDeleteEffect", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public FiltersDeleteEffectResult FiltersDeleteEffect(string filterID) {
            // One-argument call. The array still has to be built, because Invoke always takes the
            // parameters as an object array.
            object[] results = this.Invoke("FiltersDeleteEffect", new object[] {
                        filterID});
            // The cast fails with InvalidCastException only if the deserializer produced a
            // different type, which would mean the declared return type and the service response
            // disagree.
            return ((FiltersDeleteEffectResult)(results[0]));
        }
        
        /// <summary>
        /// Null userState overload of FiltersDeleteEffectAsync.
        /// </summary>
        public void FiltersDeleteEffectAsync(string filterID) {
            this.FiltersDeleteEffectAsync(filterID, null);
        }
        
        /// <summary>
        /// Non-blocking FiltersDeleteEffect, following the same cache-then-invoke pattern as every
        /// other asynchronous method here.
        /// </summary>
        public void FiltersDeleteEffectAsync(string filterID, object userState) {
            if ((this.FiltersDeleteEffectOperationCompleted == null)) {
                this.FiltersDeleteEffectOperationCompleted = new System.Threading.SendOrPostCallback(this.OnFiltersDeleteEffectOperationCompleted);
            }
            // The cached callback ties this call's completion to
            // OnFiltersDeleteEffectOperationCompleted.
            this.InvokeAsync("FiltersDeleteEffect", new object[] {
                        filterID}, this.FiltersDeleteEffectOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises FiltersDeleteEffectCompleted if anyone has subscribed. Otherwise the outcome is
        /// dropped.
        /// </summary>
        private void OnFiltersDeleteEffectOperationCompleted(object arg) {
            if ((this.FiltersDeleteEffectCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.FiltersDeleteEffectCompleted(this, new FiltersDeleteEffectCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// FiltersDeleteConfirm is a separate operation with its own action URI, called with a
        /// filter ID.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/FiltersDeleteConfirm", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public BoolWithErrorsResult FiltersDeleteConfirm(string filterID) {
            // Blocking call. An exception from Invoke leaves the results array unassigned and
            // skips the cast below.
            object[] results = this.Invoke("FiltersDeleteConfirm", new object[] {
                        filterID});
            // Cast to the same BoolWithErrorsResult type that the add and modify operations
            // return.
            return ((BoolWithErrorsResult)(results[0]));
        }
        
        /// <summary>
        /// Null userState overload of FiltersDeleteConfirmAsync.
        /// </summary>
        public void FiltersDeleteConfirmAsync(string filterID) {
            this.FiltersDeleteConfirmAsync(filterID, null);
        }
        
        /// <summary>
        /// Starts FiltersDeleteConfirm asynchronously. The userState given here is the key
        /// CancelAsync needs; cancelling after the request has reached the service does not undo
        /// work already done there.
        /// </summary>
        public void FiltersDeleteConfirmAsync(string filterID, object userState) {
            if ((this.FiltersDeleteConfirmOperationCompleted == null)) {
                this.FiltersDeleteConfirmOperationCompleted = new System.Threading.SendOrPostCallback(this.OnFiltersDeleteConfirmOperationCompleted);
            }
            // The argument array holds only filterID, matching the blocking form.
            this.InvokeAsync("FiltersDeleteConfirm", new object[] {
                        filterID}, this.FiltersDeleteConfirmOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises FiltersDeleteConfirmCompleted with the unpacked completion data.
        /// </summary>
        private void OnFiltersDeleteConfirmOperationCompleted(object arg) {
            if ((this.FiltersDeleteConfirmCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.FiltersDeleteConfirmCompleted(this, new FiltersDeleteConfirmCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Returns an array. The return attribute names the repeated items inside the wrapped
        /// response as group elements and marks them as not nillable, so each item is read from a
        /// child element named group.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/FiltersGroupsGetAll", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("group", IsNullable=false)]
        public FiltersGroupsList[] FiltersGroupsGetAll(string segmentID) {
            // Only segmentID is sent. The service decides which groups fall under that segment.
            object[] results = this.Invoke("FiltersGroupsGetAll", new object[] {
                        segmentID});
            // Element 0 is already a FiltersGroupsList array built by the XML deserializer, so it
            // is cast to the array type rather than copied element by element.
            return ((FiltersGroupsList[])(results[0]));
        }
        
        /// <summary>
        /// Null userState overload of FiltersGroupsGetAllAsync.
        /// </summary>
        public void FiltersGroupsGetAllAsync(string segmentID) {
            this.FiltersGroupsGetAllAsync(segmentID, null);
        }
        
        /// <summary>
        /// Asynchronous form of FiltersGroupsGetAll. The array arrives through
        /// FiltersGroupsGetAllCompleted instead of a return value.
        /// </summary>
        public void FiltersGroupsGetAllAsync(string segmentID, object userState) {
            if ((this.FiltersGroupsGetAllOperationCompleted == null)) {
                this.FiltersGroupsGetAllOperationCompleted = new System.Threading.SendOrPostCallback(this.OnFiltersGroupsGetAllOperationCompleted);
            }
            // Same operation name and arguments as the blocking call, so both produce identical
            // requests.
            this.InvokeAsync("FiltersGroupsGetAll", new object[] {
                        segmentID}, this.FiltersGroupsGetAllOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises FiltersGroupsGetAllCompleted, whose args wrap the deserialized group array from
        /// Results.
        /// </summary>
        private void OnFiltersGroupsGetAllOperationCompleted(object arg) {
            if ((this.FiltersGroupsGetAllCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.FiltersGroupsGetAllCompleted(this, new FiltersGroupsGetAllCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Same signature, item element name and result type as FiltersGroupsGetAll, but a separate
        /// operation with its own action URI.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/FiltersGroupsGetAllChildren", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("group", IsNullable=false)]
        public FiltersGroupsList[] FiltersGroupsGetAllChildren(string segmentID) {
            // Operation name FiltersGroupsGetAllChildren must match this method's name for Invoke
            // to find the attributes above.
            object[] results = this.Invoke("FiltersGroupsGetAllChildren", new object[] {
                        segmentID});
            // The cast is to the same FiltersGroupsList array type that FiltersGroupsGetAll
            // returns, so callers can handle both results alike.
            return ((FiltersGroupsList[])(results[0]));
        }
        
        /// <summary>
        /// Null userState overload of FiltersGroupsGetAllChildrenAsync.
        /// </summary>
        public void FiltersGroupsGetAllChildrenAsync(string segmentID) {
            this.FiltersGroupsGetAllChildrenAsync(segmentID, null);
        }
        
        /// <summary>
        /// Asynchronous FiltersGroupsGetAllChildren. It has its own cached callback field, separate
        /// from FiltersGroupsGetAll's, so completions of the two operations never cross.
        /// </summary>
        public void FiltersGroupsGetAllChildrenAsync(string segmentID, object userState) {
            if ((this.FiltersGroupsGetAllChildrenOperationCompleted == null)) {
                this.FiltersGroupsGetAllChildrenOperationCompleted = new System.Threading.SendOrPostCallback(this.OnFiltersGroupsGetAllChildrenOperationCompleted);
            }
            // Starts the request with segmentID as the single wrapped argument.
            this.InvokeAsync("FiltersGroupsGetAllChildren", new object[] {
                        segmentID}, this.FiltersGroupsGetAllChildrenOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises FiltersGroupsGetAllChildrenCompleted with the typed wrapper around the completion
        /// data.
        /// </summary>
        private void OnFiltersGroupsGetAllChildrenOperationCompleted(object arg) {
            if ((this.FiltersGroupsGetAllChildrenCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.FiltersGroupsGetAllChildrenCompleted(this, new FiltersGroupsGetAllChildrenCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// The parameter is named filterID, and that name is the element name sent inside the
        /// wrapper. Renaming the parameter changes the request XML the service receives.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/FiltersGroupsGetByID", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public FiltersGroupsGetByIDResult FiltersGroupsGetByID(string filterID) {
            // Blocking request for one group by ID.
            object[] results = this.Invoke("FiltersGroupsGetByID", new object[] {
                        filterID});
            // The cast to FiltersGroupsGetByIDResult is the same type FiltersGroupsModify accepts
            // as details.
            return ((FiltersGroupsGetByIDResult)(results[0]));
        }
        
        /// <summary>
        /// Null userState overload of FiltersGroupsGetByIDAsync.
        /// </summary>
        public void FiltersGroupsGetByIDAsync(string filterID) {
            this.FiltersGroupsGetByIDAsync(filterID, null);
        }
        
        /// <summary>
        /// Non-blocking FiltersGroupsGetByID. The result is read from the
        /// FiltersGroupsGetByIDCompleted args.
        /// </summary>
        public void FiltersGroupsGetByIDAsync(string filterID, object userState) {
            if ((this.FiltersGroupsGetByIDOperationCompleted == null)) {
                this.FiltersGroupsGetByIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnFiltersGroupsGetByIDOperationCompleted);
            }
            // Single-argument InvokeAsync for FiltersGroupsGetByID, using the cached completion
            // callback.
            this.InvokeAsync("FiltersGroupsGetByID", new object[] {
                        filterID}, this.FiltersGroupsGetByIDOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises FiltersGroupsGetByIDCompleted when it has subscribers.
        /// </summary>
        private void OnFiltersGroupsGetByIDOperationCompleted(object arg) {
            if ((this.FiltersGroupsGetByIDCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.FiltersGroupsGetByIDCompleted(this, new FiltersGroupsGetByIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// FiltersGroupsModify pairs an ID with a FiltersGroupsGetByIDResult. The whole object is
        /// serialized into the request, not just changed fields.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/FiltersGroupsModify", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public BoolWithErrorsResult FiltersGroupsModify(string filterID, FiltersGroupsGetByIDResult details) {
            // The order filterID, details must match the parameter list.
            object[] results = this.Invoke("FiltersGroupsModify", new object[] {
                        filterID,
                        details});
            // Element 0 is cast to BoolWithErrorsResult, the same as for FiltersModify.
            return ((BoolWithErrorsResult)(results[0]));
        }
        
        /// <summary>
        /// Null userState overload of FiltersGroupsModifyAsync.
        /// </summary>
        public void FiltersGroupsModifyAsync(string filterID, FiltersGroupsGetByIDResult details) {
            this.FiltersGroupsModifyAsync(filterID, details, null);
        }
        
        /// <summary>
        /// Captures details by reference for the later background serialization, so the object
        /// should be left unchanged while the call is pending.
        /// </summary>
        public void FiltersGroupsModifyAsync(string filterID, FiltersGroupsGetByIDResult details, object userState) {
            if ((this.FiltersGroupsModifyOperationCompleted == null)) {
                this.FiltersGroupsModifyOperationCompleted = new System.Threading.SendOrPostCallback(this.OnFiltersGroupsModifyOperationCompleted);
            }
            // Starts FiltersGroupsModify with the two arguments in signature order.
            this.InvokeAsync("FiltersGroupsModify", new object[] {
                        filterID,
                        details}, this.FiltersGroupsModifyOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises FiltersGroupsModifyCompleted with Results, Error, Cancelled and userState.
        /// </summary>
        private void OnFiltersGroupsModifyOperationCompleted(object arg) {
            if ((this.FiltersGroupsModifyCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.FiltersGroupsModifyCompleted(this, new FiltersGroupsModifyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// FiltersGroupsAdd takes groupName and segmentID, mirroring FiltersAdd for groups.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/FiltersGroupsAdd", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public BoolWithErrorsResult FiltersGroupsAdd(string groupName, string segmentID) {
            // groupName goes first, then segmentID. Both are strings, so the compiler cannot catch
            // a swap.
            object[] results = this.Invoke("FiltersGroupsAdd", new object[] {
                        groupName,
                        segmentID});
            // Element 0 of the response is cast to BoolWithErrorsResult.
            return ((BoolWithErrorsResult)(results[0]));
        }
        
        /// <summary>
        /// Null userState overload of FiltersGroupsAddAsync.
        /// </summary>
        public void FiltersGroupsAddAsync(string groupName, string segmentID) {
            this.FiltersGroupsAddAsync(groupName, segmentID, null);
        }
        
        /// <summary>
        /// Asynchronous FiltersGroupsAdd using its own cached callback field.
        /// </summary>
        public void FiltersGroupsAddAsync(string groupName, string segmentID, object userState) {
            if ((this.FiltersGroupsAddOperationCompleted == null)) {
                this.FiltersGroupsAddOperationCompleted = new System.Threading.SendOrPostCallback(this.OnFiltersGroupsAddOperationCompleted);
            }
            // Starts the request with groupName and segmentID in signature order.
            this.InvokeAsync("FiltersGroupsAdd", new object[] {
                        groupName,
                        segmentID}, this.FiltersGroupsAddOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises FiltersGroupsAddCompleted if subscribed; otherwise the outcome is lost.
        /// </summary>
        private void OnFiltersGroupsAddOperationCompleted(object arg) {
            if ((this.FiltersGroupsAddCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.FiltersGroupsAddCompleted(this, new FiltersGroupsAddCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Items of the returned array are read from child elements named mailbox, marked as not
        /// nillable.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/MailboxesGetAll", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("mailbox", IsNullable=false)]
        public MailboxesList[] MailboxesGetAll(string segmentID) {
            // Sends segmentID as the only argument, as the group listing calls do.
            object[] results = this.Invoke("MailboxesGetAll", new object[] {
                        segmentID});
            // Element 0 is cast to a MailboxesList array.
            return ((MailboxesList[])(results[0]));
        }
        
        /// <summary>
        /// Null userState overload of MailboxesGetAllAsync.
        /// </summary>
        public void MailboxesGetAllAsync(string segmentID) {
            this.MailboxesGetAllAsync(segmentID, null);
        }
        
        /// <summary>
        /// Asynchronous form of MailboxesGetAll; the array is delivered through
        /// MailboxesGetAllCompleted.
        /// </summary>
        public void MailboxesGetAllAsync(string segmentID, object userState) {
            if ((this.MailboxesGetAllOperationCompleted == null)) {
                this.MailboxesGetAllOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMailboxesGetAllOperationCompleted);
            }
            // Starts MailboxesGetAll with the cached callback and the caller's userState.
            this.InvokeAsync("MailboxesGetAll", new object[] {
                        segmentID}, this.MailboxesGetAllOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises MailboxesGetAllCompleted with the mailbox array wrapped in typed args.
        /// </summary>
        private void OnMailboxesGetAllOperationCompleted(object arg) {
            if ((this.MailboxesGetAllCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.MailboxesGetAllCompleted(this, new MailboxesGetAllCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Fetches a single mailbox by the mailboxID element, with the usual three headers
        /// attached.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/MailboxesGetByID", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public MailboxesGetByIDResult MailboxesGetByID(string mailboxID) {
            // Blocking call for MailboxesGetByID.
            object[] results = this.Invoke("MailboxesGetByID", new object[] {
                        mailboxID});
            // Element 0 is cast to MailboxesGetByIDResult.
            return ((MailboxesGetByIDResult)(results[0]));
        }
        
        /// <summary>
        /// Null userState overload of MailboxesGetByIDAsync.
        /// </summary>
        public void MailboxesGetByIDAsync(string mailboxID) {
            this.MailboxesGetByIDAsync(mailboxID, null);
        }
        
        /// <summary>
        /// Asynchronous MailboxesGetByID with lazy callback caching.
        /// </summary>
        public void MailboxesGetByIDAsync(string mailboxID, object userState) {
            if ((this.MailboxesGetByIDOperationCompleted == null)) {
                this.MailboxesGetByIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMailboxesGetByIDOperationCompleted);
            }
            // Starts the request with mailboxID as the only argument.
            this.InvokeAsync("MailboxesGetByID", new object[] {
                        mailboxID}, this.MailboxesGetByIDOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises MailboxesGetByIDCompleted when a handler is attached.
        /// </summary>
        private void OnMailboxesGetByIDOperationCompleted(object arg) {
            if ((this.MailboxesGetByIDCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.MailboxesGetByIDCompleted(this, new MailboxesGetByIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Takes no arguments. The wrapped request is still an empty element named after the
        /// operation, and the three headers are still sent. Items come back as department elements.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/DepartmentsGetAll", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("department", IsNullable=false)]
        public DepartmentsList[] DepartmentsGetAll() {
            // An empty array, not null, stands for no parameters, because the serializer walks the
            // argument list for the wrapper element.
            object[] results = this.Invoke("DepartmentsGetAll", new object[0]);
            // Element 0 is cast to a DepartmentsList array.
            return ((DepartmentsList[])(results[0]));
        }
        
        /// <summary>
        /// Null userState overload of DepartmentsGetAllAsync.
        /// </summary>
        public void DepartmentsGetAllAsync() {
            this.DepartmentsGetAllAsync(null);
        }
        
        /// <summary>
        /// Asynchronous DepartmentsGetAll. Its only argument is userState, which keys this pending
        /// call.
        /// </summary>
        public void DepartmentsGetAllAsync(object userState) {
            if ((this.DepartmentsGetAllOperationCompleted == null)) {
                this.DepartmentsGetAllOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDepartmentsGetAllOperationCompleted);
            }
            // Passes an empty argument array, as the blocking form does.
            this.InvokeAsync("DepartmentsGetAll", new object[0], this.DepartmentsGetAllOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises DepartmentsGetAllCompleted with the department array wrapped in typed args.
        /// </summary>
        private void OnDepartmentsGetAllOperationCompleted(object arg) {
            if ((this.DepartmentsGetAllCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DepartmentsGetAllCompleted(this, new DepartmentsGetAllCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Looks up one department by the departmentID element.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/DepartmentsGetByID", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public DepartmentsGetByIDResult DepartmentsGetByID(string departmentID) {
            // Blocking call for DepartmentsGetByID.
            object[] results = this.Invoke("DepartmentsGetByID", new object[] {
                        departmentID});
            // Element 0 is cast to DepartmentsGetByIDResult.
            return ((DepartmentsGetByIDResult)(results[0]));
        }
        
        /// <summary>
        /// Null userState overload of DepartmentsGetByIDAsync.
        /// </summary>
        public void DepartmentsGetByIDAsync(string departmentID) {
            this.DepartmentsGetByIDAsync(departmentID, null);
        }
        
        /// <summary>
        /// Asynchronous DepartmentsGetByID with its own cached callback field.
        /// </summary>
        public void DepartmentsGetByIDAsync(string departmentID, object userState) {
            if ((this.DepartmentsGetByIDOperationCompleted == null)) {
                this.DepartmentsGetByIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDepartmentsGetByIDOperationCompleted);
            }
            // Starts the request with departmentID as the only argument.
            this.InvokeAsync("DepartmentsGetByID", new object[] {
                        departmentID}, this.DepartmentsGetByIDOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises DepartmentsGetByIDCompleted if anyone has subscribed.
        /// </summary>
        private void OnDepartmentsGetByIDOperationCompleted(object arg) {
            if ((this.DepartmentsGetByIDCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DepartmentsGetByIDCompleted(this, new DepartmentsGetByIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Parameterless listing whose items arrive as agent elements, with the same three headers.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/AgentsGetAll", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("agent", IsNullable=false)]
        public AgentsList[] AgentsGetAll() {
            // Empty argument array, as in DepartmentsGetAll.
            object[] results = this.Invoke("AgentsGetAll", new object[0]);
            // Element 0 is cast to an AgentsList array.
            return ((AgentsList[])(results[0]));
        }
        
        /// <summary>
        /// Null userState overload of AgentsGetAllAsync.
        /// </summary>
        public void AgentsGetAllAsync() {
            this.AgentsGetAllAsync(null);
        }
        
        /// <summary>
        /// Asynchronous AgentsGetAll, keyed by userState for tracking and cancellation.
        /// </summary>
        public void AgentsGetAllAsync(object userState) {
            if ((this.AgentsGetAllOperationCompleted == null)) {
                this.AgentsGetAllOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAgentsGetAllOperationCompleted);
            }
            // Starts AgentsGetAll with no arguments through the cached callback.
            this.InvokeAsync("AgentsGetAll", new object[0], this.AgentsGetAllOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises AgentsGetAllCompleted with the agent array wrapped in typed args.
        /// </summary>
        private void OnAgentsGetAllOperationCompleted(object arg) {
            if ((this.AgentsGetAllCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AgentsGetAllCompleted(this, new AgentsGetAllCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// The lookup argument is named contactID rather than an agent ID, and that name is the
        /// element the service receives.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/AgentsGetByID", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public AgentsGetByIDResult AgentsGetByID(string contactID) {
            // Blocking AgentsGetByID call with contactID as the single wrapped argument.
            object[] results = this.Invoke("AgentsGetByID", new object[] {
                        contactID});
            // Element 0 is cast to AgentsGetByIDResult.
            return ((AgentsGetByIDResult)(results[0]));
        }
        
        /// <summary>
        /// Null userState overload of AgentsGetByIDAsync.
        /// </summary>
        public void AgentsGetByIDAsync(string contactID) {
            this.AgentsGetByIDAsync(contactID, null);
        }
        
        /// <summary>
        /// Asynchronous AgentsGetByID following the shared pattern: cache the callback, then
        /// invoke.
        /// </summary>
        public void AgentsGetByIDAsync(string contactID, object userState) {
            if ((this.AgentsGetByIDOperationCompleted == null)) {
                this.AgentsGetByIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAgentsGetByIDOperationCompleted);
            }
            // Starts the request with contactID, in the same order as the blocking form.
            this.InvokeAsync("AgentsGetByID", new object[] {
                        contactID}, this.AgentsGetByIDOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises AgentsGetByIDCompleted. If no handler is attached, the agent result or error is
        /// silently discarded.
        /// </summary>
        private void OnAgentsGetByIDOperationCompleted(object arg) {
            if ((this.AgentsGetByIDCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AgentsGetByIDCompleted(this, new AgentsGetByIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
    }
}
