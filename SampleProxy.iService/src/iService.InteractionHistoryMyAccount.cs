/*
 * Provides blocking and event-based asynchronous client calls for SOAP operations on
 * subscriptions, interaction history, properties, attachments and the caller's own account, as
 * part of a partial SoapHttpClientProtocol proxy. Each blocking method packs its arguments into an
 * object array in declared parameter order, passes that array to Invoke under the operation's
 * name, and casts element 0 of the reply to the result type. Asynchronous calls go through an
 * overload that takes userState; the shorter overloads pass null for it. That overload creates one
 * SendOrPostCallback per operation on first use, keeps it in a field, and hands it to InvokeAsync.
 * When a call finishes, the matching private handler unwraps InvokeCompletedEventArgs and raises
 * the operation's completed event with a typed args object, but only if a handler is subscribed.
 */
namespace SampleProxy.iService {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    
    
    public partial class iService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public void CustomerInfoGetSubscriptionsAsync(string contactID, object userState) {
            // The completion delegate is created on the first asynchronous call of this operation
            // and stored in a field, so every later call of the same operation reuses that one
            // instance.
            if ((this.CustomerInfoGetSubscriptionsOperationCompleted == null)) {
                this.CustomerInfoGetSubscriptionsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCustomerInfoGetSubscriptionsOperationCompleted);
            }
            // InvokeAsync returns at once and the exchange runs in the background. The stored
            // callback is posted through the synchronization context captured when the call
            // started, so on a UI thread the completed event is raised on that thread. userState
            // comes back unchanged in the completion args.
            this.InvokeAsync("CustomerInfoGetSubscriptions", new object[] {
                        contactID}, this.CustomerInfoGetSubscriptionsOperationCompleted, userState);
        }
        
        /// <summary>
        /// Runs once per finished call, whether the call succeeded, failed or was cancelled. arg is
        /// the InvokeCompletedEventArgs that the framework built for that call.
        /// </summary>
        private void OnCustomerInfoGetSubscriptionsOperationCompleted(object arg) {
            // If no handler is subscribed, the reply and any error are dropped. For an
            // asynchronous call, this event is the only way the result reaches the caller.
            if ((this.CustomerInfoGetSubscriptionsCompleted != null)) {
                // The cast is needed because SendOrPostCallback only passes a plain object.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Results, Error, Cancelled and UserState are copied into the operation-specific
                // args type so subscribers get a typed reply. On success, Results holds the return
                // value at index 0, the same position the blocking method reads.
                this.CustomerInfoGetSubscriptionsCompleted(this, new CustomerInfoGetSubscriptionsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/CustomerInfoSetSubscriptions", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public BoolWithErrorsResult CustomerInfoSetSubscriptions(string contactID, CustomerInfoSetSubscriptionsParameter details) {
            // Invoke blocks until the reply arrives. It looks up this method's SOAP attributes by
            // the name string, so the string must match the method name. Elements are serialized
            // by position, so the array order must be contactID and then details, matching the
            // declared parameters.
            object[] results = this.Invoke("CustomerInfoSetSubscriptions", new object[] {
                        contactID,
                        details});
            // Element 0 is the deserialized return value. A SOAP fault makes Invoke throw a
            // SoapException before this line, so the cast only runs on a successful reply.
            return ((BoolWithErrorsResult)(results[0]));
        }
        
        /// <remarks/>
        public void CustomerInfoSetSubscriptionsAsync(string contactID, CustomerInfoSetSubscriptionsParameter details) {
            // With userState null, the completion args carry null. A handler therefore cannot tell
            // apart overlapping calls started through this overload.
            this.CustomerInfoSetSubscriptionsAsync(contactID, details, null);
        }
        
        /// <remarks/>
        public void CustomerInfoSetSubscriptionsAsync(string contactID, CustomerInfoSetSubscriptionsParameter details, object userState) {
            // Lazy creation, as for the other operations: the first asynchronous call stores the
            // delegate, and later calls find it already set.
            if ((this.CustomerInfoSetSubscriptionsOperationCompleted == null)) {
                this.CustomerInfoSetSubscriptionsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCustomerInfoSetSubscriptionsOperationCompleted);
            }
            // The same two arguments, in the same order as the blocking call, are sent in the
            // background. Passing the operation name also applies the header and SOAP attributes
            // declared on the blocking method.
            this.InvokeAsync("CustomerInfoSetSubscriptions", new object[] {
                        contactID,
                        details}, this.CustomerInfoSetSubscriptionsOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion handler for the set-subscriptions call. It reaches subscribers only through
        /// CustomerInfoSetSubscriptionsCompleted.
        /// </summary>
        private void OnCustomerInfoSetSubscriptionsOperationCompleted(object arg) {
            // Without a subscriber, the BoolWithErrorsResult and any exception from the call are
            // discarded.
            if ((this.CustomerInfoSetSubscriptionsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The typed args wrap the raw results so a handler can read the
                // BoolWithErrorsResult, or see Error or Cancelled, together with the userState it
                // supplied.
                this.CustomerInfoSetSubscriptionsCompleted(this, new CustomerInfoSetSubscriptionsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/InteractionHistoryGetThreads", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public InteractionHistoryGetThreadsResult InteractionHistoryGetThreads(string contactID, int numResultsPerPage, int pageNumber, ThreadSortColumn[] sort, bool useCached) {
            // Five arguments are serialized in this fixed order: contactID, numResultsPerPage,
            // pageNumber, sort, useCached. The client checks no ranges. For example,
            // numResultsPerPage 25 and pageNumber 3 are sent exactly as given, and the service
            // alone decides which rows that page holds and how sort and useCached affect them.
            object[] results = this.Invoke("InteractionHistoryGetThreads", new object[] {
                        contactID,
                        numResultsPerPage,
                        pageNumber,
                        sort,
                        useCached});
            // The reply is cast to InteractionHistoryGetThreadsResult.
            // InteractionHistoryGetThreadAll and both MyAccountHistory thread calls cast to this
            // same type.
            return ((InteractionHistoryGetThreadsResult)(results[0]));
        }
        
        /// <remarks/>
        public void InteractionHistoryGetThreadsAsync(string contactID, int numResultsPerPage, int pageNumber, ThreadSortColumn[] sort, bool useCached) {
            // Forwards all five paging and sorting arguments unchanged, adding a null userState.
            this.InteractionHistoryGetThreadsAsync(contactID, numResultsPerPage, pageNumber, sort, useCached, null);
        }
        
        /// <remarks/>
        public void InteractionHistoryGetThreadsAsync(string contactID, int numResultsPerPage, int pageNumber, ThreadSortColumn[] sort, bool useCached, object userState) {
            // The delegate field for this operation is set once and then reused by every
            // asynchronous thread query.
            if ((this.InteractionHistoryGetThreadsOperationCompleted == null)) {
                this.InteractionHistoryGetThreadsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnInteractionHistoryGetThreadsOperationCompleted);
            }
            // The array order here must stay identical to the blocking call's order above. Both
            // serialize by position against the parameters of InteractionHistoryGetThreads.
            this.InvokeAsync("InteractionHistoryGetThreads", new object[] {
                        contactID,
                        numResultsPerPage,
                        pageNumber,
                        sort,
                        useCached}, this.InteractionHistoryGetThreadsOperationCompleted, userState);
        }
        
        /// <summary>
        /// Handler for the background thread query. It converts the raw completion data into
        /// InteractionHistoryGetThreadsCompletedEventArgs.
        /// </summary>
        private void OnInteractionHistoryGetThreadsOperationCompleted(object arg) {
            // Only a subscribed handler sees the page of threads. Otherwise the result is lost.
            if ((this.InteractionHistoryGetThreadsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The handler receives the original userState, which helps when several pages are
                // requested at once and replies arrive in any order.
                this.InteractionHistoryGetThreadsCompleted(this, new InteractionHistoryGetThreadsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/InteractionHistoryGetThreadAll", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public InteractionHistoryGetThreadsResult InteractionHistoryGetThreadAll(string interactionID) {
            // Sends a single interaction ID. Unlike the paged query, no page size, page number or
            // sort order is passed to the service.
            object[] results = this.Invoke("InteractionHistoryGetThreadAll", new object[] {
                        interactionID});
            // Returns the same result type as the paged query, so callers can handle both replies
            // with one code path.
            return ((InteractionHistoryGetThreadsResult)(results[0]));
        }
        
        /// <remarks/>
        public void InteractionHistoryGetThreadAllAsync(string interactionID) {
            // Null userState is passed on, so completions of this overload carry no caller state.
            this.InteractionHistoryGetThreadAllAsync(interactionID, null);
        }
        
        /// <remarks/>
        public void InteractionHistoryGetThreadAllAsync(string interactionID, object userState) {
            // First-use creation of the completion delegate for the full-thread call.
            if ((this.InteractionHistoryGetThreadAllOperationCompleted == null)) {
                this.InteractionHistoryGetThreadAllOperationCompleted = new System.Threading.SendOrPostCallback(this.OnInteractionHistoryGetThreadAllOperationCompleted);
            }
            // The interaction ID is the only argument, wrapped in a one-element array.
            this.InvokeAsync("InteractionHistoryGetThreadAll", new object[] {
                        interactionID}, this.InteractionHistoryGetThreadAllOperationCompleted, userState);
        }
        
        /// <summary>
        /// Handler for the full-thread call. It raises InteractionHistoryGetThreadAllCompleted with
        /// typed args.
        /// </summary>
        private void OnInteractionHistoryGetThreadAllOperationCompleted(object arg) {
            // Skipped entirely when nobody has subscribed to the completed event.
            if ((this.InteractionHistoryGetThreadAllCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The typed args carry the raw results; on success, the thread result sits at
                // index 0.
                this.InteractionHistoryGetThreadAllCompleted(this, new InteractionHistoryGetThreadAllCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/InteractionHistoryGetDetails", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public InteractionHistoryGetDetailsResult InteractionHistoryGetDetails(string interactionID) {
            // Requests the details of one interaction, identified only by interactionID.
            object[] results = this.Invoke("InteractionHistoryGetDetails", new object[] {
                        interactionID});
            // Element 0 is cast to InteractionHistoryGetDetailsResult. MyAccountHistoryGetDetails
            // returns this same type.
            return ((InteractionHistoryGetDetailsResult)(results[0]));
        }
        
        /// <remarks/>
        public void InteractionHistoryGetDetailsAsync(string interactionID) {
            // Forwards to the userState overload with null.
            this.InteractionHistoryGetDetailsAsync(interactionID, null);
        }
        
        /// <remarks/>
        public void InteractionHistoryGetDetailsAsync(string interactionID, object userState) {
            // Creates the stored completion delegate on the first asynchronous details request.
            if ((this.InteractionHistoryGetDetailsOperationCompleted == null)) {
                this.InteractionHistoryGetDetailsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnInteractionHistoryGetDetailsOperationCompleted);
            }
            // Starts the details request in the background with the single interactionID argument.
            this.InvokeAsync("InteractionHistoryGetDetails", new object[] {
                        interactionID}, this.InteractionHistoryGetDetailsOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion handler for the details request.
        /// </summary>
        private void OnInteractionHistoryGetDetailsOperationCompleted(object arg) {
            // A missing subscriber means the details reply is not delivered anywhere.
            if ((this.InteractionHistoryGetDetailsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps results, error, cancellation flag and userState into
                // InteractionHistoryGetDetailsCompletedEventArgs.
                this.InteractionHistoryGetDetailsCompleted(this, new InteractionHistoryGetDetailsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/InteractionHistoryGetProperties", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("propertyGroup", IsNullable=false)]
        public PropertyGroup[] InteractionHistoryGetProperties(string interactionID) {
            // The return attribute tells the XML serializer that each item of the reply array is
            // an element named propertyGroup. The array comes back as PropertyGroup instances.
            object[] results = this.Invoke("InteractionHistoryGetProperties", new object[] {
                        interactionID});
            // Casts element 0 directly to PropertyGroup[], so the array is returned without
            // copying or filtering.
            return ((PropertyGroup[])(results[0]));
        }
        
        /// <remarks/>
        public void InteractionHistoryGetPropertiesAsync(string interactionID) {
            // Forwards with a null userState.
            this.InteractionHistoryGetPropertiesAsync(interactionID, null);
        }
        
        /// <remarks/>
        public void InteractionHistoryGetPropertiesAsync(string interactionID, object userState) {
            // Creates the completion delegate for the get-properties call once and keeps it in its
            // field.
            if ((this.InteractionHistoryGetPropertiesOperationCompleted == null)) {
                this.InteractionHistoryGetPropertiesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnInteractionHistoryGetPropertiesOperationCompleted);
            }
            // Passes interactionID alone. The name string must match the blocking method so its
            // return attribute applies when the reply is read.
            this.InvokeAsync("InteractionHistoryGetProperties", new object[] {
                        interactionID}, this.InteractionHistoryGetPropertiesOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion handler for the get-properties call.
        /// </summary>
        private void OnInteractionHistoryGetPropertiesOperationCompleted(object arg) {
            // When no handler is subscribed, the property groups fetched in the background are
            // thrown away.
            if ((this.InteractionHistoryGetPropertiesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The typed args expose the PropertyGroup array from index 0 of the raw results.
                this.InteractionHistoryGetPropertiesCompleted(this, new InteractionHistoryGetPropertiesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/InteractionHistorySetProperties", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public BoolWithErrorsResult InteractionHistorySetProperties(string interactionID, [System.Xml.Serialization.XmlArrayItemAttribute("property", IsNullable=false)] SetProperty[] properties) {
            // The parameter attribute makes each item of properties serialize as an element named
            // property. interactionID goes first and the array second, in declared order.
            object[] results = this.Invoke("InteractionHistorySetProperties", new object[] {
                        interactionID,
                        properties});
            // The service's outcome comes back as a BoolWithErrorsResult, the same type used by
            // the subscription and import calls.
            return ((BoolWithErrorsResult)(results[0]));
        }
        
        /// <remarks/>
        public void InteractionHistorySetPropertiesAsync(string interactionID, SetProperty[] properties) {
            // Adds a null userState and forwards both arguments.
            this.InteractionHistorySetPropertiesAsync(interactionID, properties, null);
        }
        
        /// <remarks/>
        public void InteractionHistorySetPropertiesAsync(string interactionID, SetProperty[] properties, object userState) {
            // Creates the delegate for the set-properties operation on first use only.
            if ((this.InteractionHistorySetPropertiesOperationCompleted == null)) {
                this.InteractionHistorySetPropertiesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnInteractionHistorySetPropertiesOperationCompleted);
            }
            // Keeps interactionID first and properties second, matching the blocking method's
            // parameter order.
            this.InvokeAsync("InteractionHistorySetProperties", new object[] {
                        interactionID,
                        properties}, this.InteractionHistorySetPropertiesOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion handler for the set-properties call.
        /// </summary>
        private void OnInteractionHistorySetPropertiesOperationCompleted(object arg) {
            // Without a subscriber, the caller never learns whether the properties were stored.
            if ((this.InteractionHistorySetPropertiesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Delivers the BoolWithErrorsResult, or the error or cancellation, through
                // InteractionHistorySetPropertiesCompletedEventArgs.
                this.InteractionHistorySetPropertiesCompleted(this, new InteractionHistorySetPropertiesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/InteractionGetStatusAudit", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("change", IsNullable=false)]
        public StatusAuditRecord[] InteractionGetStatusAudit(string interactionID) {
            // The return attribute names each item of the reply array change. The items are
            // deserialized as StatusAuditRecord.
            object[] results = this.Invoke("InteractionGetStatusAudit", new object[] {
                        interactionID});
            // Returns the StatusAuditRecord array from element 0 as it was deserialized.
            return ((StatusAuditRecord[])(results[0]));
        }
        
        /// <remarks/>
        public void InteractionGetStatusAuditAsync(string interactionID) {
            // Forwards with null userState.
            this.InteractionGetStatusAuditAsync(interactionID, null);
        }
        
        /// <remarks/>
        public void InteractionGetStatusAuditAsync(string interactionID, object userState) {
            // Creates the status-audit completion delegate on the first asynchronous request.
            if ((this.InteractionGetStatusAuditOperationCompleted == null)) {
                this.InteractionGetStatusAuditOperationCompleted = new System.Threading.SendOrPostCallback(this.OnInteractionGetStatusAuditOperationCompleted);
            }
            // Sends interactionID as the only argument in the background.
            this.InvokeAsync("InteractionGetStatusAudit", new object[] {
                        interactionID}, this.InteractionGetStatusAuditOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion handler for the status-audit call.
        /// </summary>
        private void OnInteractionGetStatusAuditOperationCompleted(object arg) {
            // The audit records reach a caller only through InteractionGetStatusAuditCompleted.
            if ((this.InteractionGetStatusAuditCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps the raw completion data so subscribers read the audit array in typed form.
                this.InteractionGetStatusAuditCompleted(this, new InteractionGetStatusAuditCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/InteractionHistoryImport", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public BoolWithErrorsResult InteractionHistoryImport(InteractionHistoryImportDetails details) {
            // The whole import is carried by one InteractionHistoryImportDetails object. It is
            // serialized as the single element of the argument array.
            object[] results = this.Invoke("InteractionHistoryImport", new object[] {
                        details});
            // The import outcome is read as BoolWithErrorsResult from element 0.
            return ((BoolWithErrorsResult)(results[0]));
        }
        
        /// <remarks/>
        public void InteractionHistoryImportAsync(InteractionHistoryImportDetails details) {
            // Passes null as userState.
            this.InteractionHistoryImportAsync(details, null);
        }
        
        /// <remarks/>
        public void InteractionHistoryImportAsync(InteractionHistoryImportDetails details, object userState) {
            // Creates the import completion delegate on first use.
            if ((this.InteractionHistoryImportOperationCompleted == null)) {
                this.InteractionHistoryImportOperationCompleted = new System.Threading.SendOrPostCallback(this.OnInteractionHistoryImportOperationCompleted);
            }
            // Starts the import in the background. The details object is serialized when the
            // request is sent, after this call returns.
            this.InvokeAsync("InteractionHistoryImport", new object[] {
                        details}, this.InteractionHistoryImportOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion handler for the import call.
        /// </summary>
        private void OnInteractionHistoryImportOperationCompleted(object arg) {
            // No subscriber means the import result and any failure are ignored.
            if ((this.InteractionHistoryImportCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Hands subscribers typed access to the BoolWithErrorsResult.
                this.InteractionHistoryImportCompleted(this, new InteractionHistoryImportCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/InteractionGetAttachment", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public InteractionGetAttachmentResult InteractionGetAttachment(string interactionID, string fileID) {
            // Two string arguments, interactionID then fileID, select the attachment. Swapping
            // them in this array would send each value under the other parameter's name.
            object[] results = this.Invoke("InteractionGetAttachment", new object[] {
                        interactionID,
                        fileID});
            // Casts element 0 to InteractionGetAttachmentResult.
            return ((InteractionGetAttachmentResult)(results[0]));
        }
        
        /// <remarks/>
        public void InteractionGetAttachmentAsync(string interactionID, string fileID) {
            // Forwards both IDs with a null userState.
            this.InteractionGetAttachmentAsync(interactionID, fileID, null);
        }
        
        /// <remarks/>
        public void InteractionGetAttachmentAsync(string interactionID, string fileID, object userState) {
            // Creates the attachment completion delegate once.
            if ((this.InteractionGetAttachmentOperationCompleted == null)) {
                this.InteractionGetAttachmentOperationCompleted = new System.Threading.SendOrPostCallback(this.OnInteractionGetAttachmentOperationCompleted);
            }
            // The argument order matches the blocking call: interactionID, then fileID.
            this.InvokeAsync("InteractionGetAttachment", new object[] {
                        interactionID,
                        fileID}, this.InteractionGetAttachmentOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion handler for the attachment download.
        /// </summary>
        private void OnInteractionGetAttachmentOperationCompleted(object arg) {
            // The attachment result is only delivered when InteractionGetAttachmentCompleted has a
            // handler.
            if ((this.InteractionGetAttachmentCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps the raw result so subscribers get the attachment result in typed form
                // along with their userState.
                this.InteractionGetAttachmentCompleted(this, new InteractionGetAttachmentCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/MyAccountGetDetails", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public CustomerInfoGetDetailsResult MyAccountGetDetails() {
            // An empty argument array sends no parameters. The request body names no account, and
            // only the SOAP headers listed above travel with it.
            object[] results = this.Invoke("MyAccountGetDetails", new object[0]);
            // The reply uses CustomerInfoGetDetailsResult, the customer-details result type.
            return ((CustomerInfoGetDetailsResult)(results[0]));
        }
        
        /// <remarks/>
        public void MyAccountGetDetailsAsync() {
            // Forwards with null userState.
            this.MyAccountGetDetailsAsync(null);
        }
        
        /// <remarks/>
        public void MyAccountGetDetailsAsync(object userState) {
            // Creates the delegate for the parameterless account call on first use.
            if ((this.MyAccountGetDetailsOperationCompleted == null)) {
                this.MyAccountGetDetailsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMyAccountGetDetailsOperationCompleted);
            }
            // The empty array matches the blocking call, so the background request also carries no
            // parameters besides the headers.
            this.InvokeAsync("MyAccountGetDetails", new object[0], this.MyAccountGetDetailsOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion handler for the account-details read.
        /// </summary>
        private void OnMyAccountGetDetailsOperationCompleted(object arg) {
            // If nobody subscribed, the fetched account details are discarded.
            if ((this.MyAccountGetDetailsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Typed args expose the CustomerInfoGetDetailsResult at index 0 of the raw
                // results.
                this.MyAccountGetDetailsCompleted(this, new MyAccountGetDetailsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/MyAccountSetDetails", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public CustomerInfoSetDetailsResult MyAccountSetDetails([System.Xml.Serialization.XmlArrayItemAttribute("property", IsNullable=false)] SetProperty[] details) {
            // Each SetProperty in details is serialized as an element named property, as for
            // interaction properties. The array is the only argument.
            object[] results = this.Invoke("MyAccountSetDetails", new object[] {
                        details});
            // Returns CustomerInfoSetDetailsResult. MyAccountSetDetailsAdvanced returns this same
            // type.
            return ((CustomerInfoSetDetailsResult)(results[0]));
        }
        
        /// <remarks/>
        public void MyAccountSetDetailsAsync(SetProperty[] details) {
            // Forwards with null userState.
            this.MyAccountSetDetailsAsync(details, null);
        }
        
        /// <remarks/>
        public void MyAccountSetDetailsAsync(SetProperty[] details, object userState) {
            // Creates the delegate for the account update once.
            if ((this.MyAccountSetDetailsOperationCompleted == null)) {
                this.MyAccountSetDetailsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMyAccountSetDetailsOperationCompleted);
            }
            // Sends the property array as the only argument in the background.
            this.InvokeAsync("MyAccountSetDetails", new object[] {
                        details}, this.MyAccountSetDetailsOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion handler for the property-based account update.
        /// </summary>
        private void OnMyAccountSetDetailsOperationCompleted(object arg) {
            // Without a subscriber, the update's result and any error are lost.
            if ((this.MyAccountSetDetailsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps the CustomerInfoSetDetailsResult for subscribers.
                this.MyAccountSetDetailsCompleted(this, new MyAccountSetDetailsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/MyAccountSetDetailsAdvanced", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public CustomerInfoSetDetailsResult MyAccountSetDetailsAdvanced(CustomerInfoSetDetailsAdvancedParameter details) {
            // Sends a CustomerInfoSetDetailsAdvancedParameter object instead of a property array.
            // The reply type is the same as for MyAccountSetDetails.
            object[] results = this.Invoke("MyAccountSetDetailsAdvanced", new object[] {
                        details});
            // Element 0 is cast to CustomerInfoSetDetailsResult.
            return ((CustomerInfoSetDetailsResult)(results[0]));
        }
        
        /// <remarks/>
        public void MyAccountSetDetailsAdvancedAsync(CustomerInfoSetDetailsAdvancedParameter details) {
            // Forwards with null userState.
            this.MyAccountSetDetailsAdvancedAsync(details, null);
        }
        
        /// <remarks/>
        public void MyAccountSetDetailsAdvancedAsync(CustomerInfoSetDetailsAdvancedParameter details, object userState) {
            // Creates the delegate for the advanced update on first use.
            if ((this.MyAccountSetDetailsAdvancedOperationCompleted == null)) {
                this.MyAccountSetDetailsAdvancedOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMyAccountSetDetailsAdvancedOperationCompleted);
            }
            // Sends the single details object in the background.
            this.InvokeAsync("MyAccountSetDetailsAdvanced", new object[] {
                        details}, this.MyAccountSetDetailsAdvancedOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion handler for the advanced account update.
        /// </summary>
        private void OnMyAccountSetDetailsAdvancedOperationCompleted(object arg) {
            // The result is dropped when no handler is attached.
            if ((this.MyAccountSetDetailsAdvancedCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Typed args carry the result, error, cancellation flag and userState.
                this.MyAccountSetDetailsAdvancedCompleted(this, new MyAccountSetDetailsAdvancedCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/MyAccountHistoryGetThreads", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public InteractionHistoryGetThreadsResult MyAccountHistoryGetThreads(int numResultsPerPage, int pageNumber, ThreadSortColumn[] sort, bool useCached) {
            // Same paging arguments as InteractionHistoryGetThreads, minus contactID, in the order
            // numResultsPerPage, pageNumber, sort, useCached. Values pass through unchecked.
            object[] results = this.Invoke("MyAccountHistoryGetThreads", new object[] {
                        numResultsPerPage,
                        pageNumber,
                        sort,
                        useCached});
            // Returns the same InteractionHistoryGetThreadsResult type as the contact-specific
            // thread query.
            return ((InteractionHistoryGetThreadsResult)(results[0]));
        }
        
        /// <remarks/>
        public void MyAccountHistoryGetThreadsAsync(int numResultsPerPage, int pageNumber, ThreadSortColumn[] sort, bool useCached) {
            // Forwards all four arguments with a null userState.
            this.MyAccountHistoryGetThreadsAsync(numResultsPerPage, pageNumber, sort, useCached, null);
        }
        
        /// <remarks/>
        public void MyAccountHistoryGetThreadsAsync(int numResultsPerPage, int pageNumber, ThreadSortColumn[] sort, bool useCached, object userState) {
            // Creates the delegate for the account thread query on first use.
            if ((this.MyAccountHistoryGetThreadsOperationCompleted == null)) {
                this.MyAccountHistoryGetThreadsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMyAccountHistoryGetThreadsOperationCompleted);
            }
            // The four-element array order must match the blocking method's parameters for
            // positional serialization.
            this.InvokeAsync("MyAccountHistoryGetThreads", new object[] {
                        numResultsPerPage,
                        pageNumber,
                        sort,
                        useCached}, this.MyAccountHistoryGetThreadsOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion handler for the account thread query.
        /// </summary>
        private void OnMyAccountHistoryGetThreadsOperationCompleted(object arg) {
            // The page of threads reaches callers only through
            // MyAccountHistoryGetThreadsCompleted.
            if ((this.MyAccountHistoryGetThreadsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps the raw reply so subscribers can read the thread page and match it to
                // their userState.
                this.MyAccountHistoryGetThreadsCompleted(this, new MyAccountHistoryGetThreadsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/MyAccountHistoryGetThreadAll", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public InteractionHistoryGetThreadsResult MyAccountHistoryGetThreadAll(string interactionID) {
            // Fetches one whole thread by interaction ID within the caller's account history. No
            // paging arguments are sent.
            object[] results = this.Invoke("MyAccountHistoryGetThreadAll", new object[] {
                        interactionID});
            // Casts to InteractionHistoryGetThreadsResult, as the other thread calls do.
            return ((InteractionHistoryGetThreadsResult)(results[0]));
        }
        
        /// <remarks/>
        public void MyAccountHistoryGetThreadAllAsync(string interactionID) {
            // Forwards with null userState.
            this.MyAccountHistoryGetThreadAllAsync(interactionID, null);
        }
        
        /// <remarks/>
        public void MyAccountHistoryGetThreadAllAsync(string interactionID, object userState) {
            // Creates the delegate for the account full-thread call once.
            if ((this.MyAccountHistoryGetThreadAllOperationCompleted == null)) {
                this.MyAccountHistoryGetThreadAllOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMyAccountHistoryGetThreadAllOperationCompleted);
            }
            // Sends interactionID alone in the background.
            this.InvokeAsync("MyAccountHistoryGetThreadAll", new object[] {
                        interactionID}, this.MyAccountHistoryGetThreadAllOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion handler for the account full-thread call.
        /// </summary>
        private void OnMyAccountHistoryGetThreadAllOperationCompleted(object arg) {
            // Without a subscriber, the thread data is discarded.
            if ((this.MyAccountHistoryGetThreadAllCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps the raw result for subscribers in
                // MyAccountHistoryGetThreadAllCompletedEventArgs.
                this.MyAccountHistoryGetThreadAllCompleted(this, new MyAccountHistoryGetThreadAllCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/MyAccountHistoryGetDetails", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public InteractionHistoryGetDetailsResult MyAccountHistoryGetDetails(string interactionID) {
            // Sends one interaction ID and blocks until the account-history details arrive or
            // Invoke throws.
            object[] results = this.Invoke("MyAccountHistoryGetDetails", new object[] {
                        interactionID});
            // Returns InteractionHistoryGetDetailsResult, the same type
            // InteractionHistoryGetDetails uses.
            return ((InteractionHistoryGetDetailsResult)(results[0]));
        }
    }
}
