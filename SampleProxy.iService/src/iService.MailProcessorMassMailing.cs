/*
 * Gives client code blocking and event-based asynchronous calls to SOAP operations for mail
 * processing, mass-mailing lists, messages, mailings, campaigns and link clicks, forms and service
 * levels. Each blocking method packs its arguments, in order, into an object array, passes them to
 * the inherited Invoke with the operation name, and casts the first returned element to the result
 * type. Each asynchronous pair forwards to an overload that takes a userState, creates one
 * reusable SendOrPostCallback per operation on first use, and starts InvokeAsync. When a call
 * finishes, the matching private handler wraps the outcome in typed event arguments and raises
 * that operation's Completed event. The attributed methods send host address, session and domain
 * URL headers taken from members of this class, and only FormsSubmit also reads a session header
 * back from the response.
 */
using System.ComponentModel;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace SampleProxy.iService {
    public partial class iService : System.Web.Services.Protocols.SoapHttpClientProtocol {

        /// <remarks/>
        public void MailProcessorMassMailingAsync(string tenantID, string guid, int maxTimeMilliseconds, object userState) {
            // The completion delegate is created on first use and kept in this field, so later
            // calls for this operation reuse the same callback instead of allocating a new one for
            // each request.
            if ((this.MailProcessorMassMailingOperationCompleted == null)) {
                // The delegate points at the private handler below, which InvokeAsync calls once
                // per request when the reply, a fault or a cancellation arrives.
                this.MailProcessorMassMailingOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMailProcessorMassMailingOperationCompleted);
            }
            // The operation name must match a SOAP-attributed method of this class, because the
            // protocol looks up the message layout and headers by that name. The array order
            // tenantID, guid, maxTimeMilliseconds must match that method's parameter order. The
            // call returns at once, and userState travels with the request into the completion
            // arguments, so callers can tell parallel calls apart or pass the same object to
            // CancelAsync.
            this.InvokeAsync("MailProcessorMassMailing", new object[] {
                        tenantID,
                        guid,
                        maxTimeMilliseconds}, this.MailProcessorMassMailingOperationCompleted, userState);
        }

        /// <summary>
        /// Runs through the AsyncOperation that InvokeAsync created, so it is posted to the
        /// synchronization context that was current when the call started, such as a UI thread, and
        /// not on the network thread.
        /// </summary>
        private void OnMailProcessorMassMailingOperationCompleted(object arg) {
            // With no subscriber the outcome is dropped, and so is any Error: nothing rethrows it.
            if ((this.MailProcessorMassMailingCompleted != null)) {
                // The protocol hands this callback an InvokeCompletedEventArgs, so the cast holds
                // for calls started through InvokeAsync above.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Results, Error, Cancelled and UserState are copied into the typed arguments, so
                // handlers read the reply without unpacking the object array themselves.
                this.MailProcessorMassMailingCompleted(this, new MailProcessorMassMailingCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/MailProcessorCampaigns", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public MailProcessorCampaignsResult MailProcessorCampaigns(string tenantID, string guid, int maxTimeMilliseconds) {
            // Invoke blocks until the reply is read. It serializes the three values in this order
            // inside a wrapped, literal request element named after the operation, and returns the
            // deserialized return value and any out values as an object array. A SOAP fault
            // surfaces here as an exception, not as a result.
            object[] results = this.Invoke("MailProcessorCampaigns", new object[] {
                        tenantID,
                        guid,
                        maxTimeMilliseconds});
            // Index 0 holds the return value. The method has no ref or out parameters, so the
            // array has no other entry to read.
            return ((MailProcessorCampaignsResult)(results[0]));
        }
        
        /// <remarks/>
        public void MailProcessorCampaignsAsync(string tenantID, string guid, int maxTimeMilliseconds) {
            // Forwards with a null userState, so the completion arguments carry null as UserState
            // and give no token to tell this call apart from others.
            this.MailProcessorCampaignsAsync(tenantID, guid, maxTimeMilliseconds, null);
        }
        
        /// <remarks/>
        public void MailProcessorCampaignsAsync(string tenantID, string guid, int maxTimeMilliseconds, object userState) {
            // Lazy creation as in the other operations. Each operation has its own delegate field,
            // so the completion handlers never share a callback.
            if ((this.MailProcessorCampaignsOperationCompleted == null)) {
                this.MailProcessorCampaignsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMailProcessorCampaignsOperationCompleted);
            }
            // Same three arguments as the blocking form. Before sending, the request reads the
            // header members listed on the synchronous method's attributes.
            this.InvokeAsync("MailProcessorCampaigns", new object[] {
                        tenantID,
                        guid,
                        maxTimeMilliseconds}, this.MailProcessorCampaignsOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises MailProcessorCampaignsCompleted on the captured context, once for each request
        /// that finishes, fails or is cancelled.
        /// </summary>
        private void OnMailProcessorCampaignsOperationCompleted(object arg) {
            if ((this.MailProcessorCampaignsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The typed arguments receive Results unchanged, so a handler's view of the result
                // comes from index 0 of this array, as in the blocking method.
                this.MailProcessorCampaignsCompleted(this, new MailProcessorCampaignsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/MailProcessorAlerts", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public MailProcessorAlertsResult MailProcessorAlerts(string tenantID, string guid, int maxTimeMilliseconds) {
            // The request goes to the URL set on the proxy. The action header value comes from the
            // SoapDocumentMethod attribute above, not from this string.
            object[] results = this.Invoke("MailProcessorAlerts", new object[] {
                        tenantID,
                        guid,
                        maxTimeMilliseconds});
            // Cast of the single return value. A reply element of another type makes this throw
            // InvalidCastException.
            return ((MailProcessorAlertsResult)(results[0]));
        }
        
        /// <remarks/>
        public void MailProcessorAlertsAsync(string tenantID, string guid, int maxTimeMilliseconds) {
            // Null userState, as in the other short overloads.
            this.MailProcessorAlertsAsync(tenantID, guid, maxTimeMilliseconds, null);
        }
        
        /// <remarks/>
        public void MailProcessorAlertsAsync(string tenantID, string guid, int maxTimeMilliseconds, object userState) {
            // This check leaves the field unchanged after the first call, so replacing the
            // delegate at runtime would need a change here.
            if ((this.MailProcessorAlertsOperationCompleted == null)) {
                this.MailProcessorAlertsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMailProcessorAlertsOperationCompleted);
            }
            // The request is queued and the method returns before any network reply. The results
            // only reach callers through MailProcessorAlertsCompleted.
            this.InvokeAsync("MailProcessorAlerts", new object[] {
                        tenantID,
                        guid,
                        maxTimeMilliseconds}, this.MailProcessorAlertsOperationCompleted, userState);
        }
        
        /// <summary>
        /// Invoked exactly once per InvokeAsync call, whatever the outcome.
        /// </summary>
        private void OnMailProcessorAlertsOperationCompleted(object arg) {
            if ((this.MailProcessorAlertsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The sender passed to handlers is this proxy instance, so one handler can serve
                // several proxies and still tell them apart.
                this.MailProcessorAlertsCompleted(this, new MailProcessorAlertsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/MailProcessorGetMailboxAll", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public MailProcessorGetMailboxResult MailProcessorGetMailboxAll(string tenantID, string guid, int maxTimeMilliseconds) {
            // The operation name here ends in All, while the result type omits it. Both the Invoke
            // string and the attribute must keep the All form for the lookup by name to succeed.
            object[] results = this.Invoke("MailProcessorGetMailboxAll", new object[] {
                        tenantID,
                        guid,
                        maxTimeMilliseconds});
            // Casts to MailProcessorGetMailboxResult, the type the reply is deserialized into for
            // this method's return value.
            return ((MailProcessorGetMailboxResult)(results[0]));
        }
        
        /// <remarks/>
        public void MailProcessorGetMailboxAllAsync(string tenantID, string guid, int maxTimeMilliseconds) {
            // Short overload passing null userState.
            this.MailProcessorGetMailboxAllAsync(tenantID, guid, maxTimeMilliseconds, null);
        }
        
        /// <remarks/>
        public void MailProcessorGetMailboxAllAsync(string tenantID, string guid, int maxTimeMilliseconds, object userState) {
            // Per-operation delegate, created once.
            if ((this.MailProcessorGetMailboxAllOperationCompleted == null)) {
                this.MailProcessorGetMailboxAllOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMailProcessorGetMailboxAllOperationCompleted);
            }
            // Uses the same name string as the blocking method. A typo here would fail at call
            // time, not at compile time.
            this.InvokeAsync("MailProcessorGetMailboxAll", new object[] {
                        tenantID,
                        guid,
                        maxTimeMilliseconds}, this.MailProcessorGetMailboxAllOperationCompleted, userState);
        }
        
        /// <summary>
        /// The event args type keeps the All suffix, unlike the result type above.
        /// </summary>
        private void OnMailProcessorGetMailboxAllOperationCompleted(object arg) {
            if ((this.MailProcessorGetMailboxAllCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps Results with its Error and Cancelled flags. When Error is set, Results
                // holds no usable reply.
                this.MailProcessorGetMailboxAllCompleted(this, new MailProcessorGetMailboxAllCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/MailProcessorProcessRawMail", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public MailProcessorProcessRawMailResult MailProcessorProcessRawMail(string tenantID, string guid, int maxTimeMilliseconds) {
            // maxTimeMilliseconds is sent as an integer element, and the value is not checked
            // here. Zero or negative values reach the service unchanged.
            object[] results = this.Invoke("MailProcessorProcessRawMail", new object[] {
                        tenantID,
                        guid,
                        maxTimeMilliseconds});
            // Return value at index 0, cast to the raw-mail result type.
            return ((MailProcessorProcessRawMailResult)(results[0]));
        }
        
        /// <remarks/>
        public void MailProcessorProcessRawMailAsync(string tenantID, string guid, int maxTimeMilliseconds) {
            // Null userState forward.
            this.MailProcessorProcessRawMailAsync(tenantID, guid, maxTimeMilliseconds, null);
        }
        
        /// <remarks/>
        public void MailProcessorProcessRawMailAsync(string tenantID, string guid, int maxTimeMilliseconds, object userState) {
            // One delegate per operation, reused by later calls.
            if ((this.MailProcessorProcessRawMailOperationCompleted == null)) {
                this.MailProcessorProcessRawMailOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMailProcessorProcessRawMailOperationCompleted);
            }
            // Asynchronous start with the same argument order as the blocking call.
            this.InvokeAsync("MailProcessorProcessRawMail", new object[] {
                        tenantID,
                        guid,
                        maxTimeMilliseconds}, this.MailProcessorProcessRawMailOperationCompleted, userState);
        }
        
        /// <summary>
        /// Handler bound to MailProcessorProcessRawMailCompleted only.
        /// </summary>
        private void OnMailProcessorProcessRawMailOperationCompleted(object arg) {
            if ((this.MailProcessorProcessRawMailCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Builds the typed arguments on the captured context before invoking subscribers.
                this.MailProcessorProcessRawMailCompleted(this, new MailProcessorProcessRawMailCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/MassMailingListGetAll", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("list", IsNullable=false)]
        public MassMailingListList[] MassMailingListGetAll() {
            // The operation takes no parameters, so an empty array is passed. Invoke still needs
            // an array, and its length must equal the method's parameter count, here zero.
            object[] results = this.Invoke("MassMailingListGetAll", new object[0]);
            // The reply's array is deserialized into a typed MassMailingListList array, so index 0
            // already has the right runtime type for this cast.
            return ((MassMailingListList[])(results[0]));
        }
        
        /// <remarks/>
        public void MassMailingListGetAllAsync() {
            // Null userState forward.
            this.MassMailingListGetAllAsync(null);
        }
        
        /// <remarks/>
        public void MassMailingListGetAllAsync(object userState) {
            // Lazy delegate creation for the list-retrieval operation.
            if ((this.MassMailingListGetAllOperationCompleted == null)) {
                this.MassMailingListGetAllOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMassMailingListGetAllOperationCompleted);
            }
            // Passes the shared empty-argument form. userState is the only per-call value.
            this.InvokeAsync("MassMailingListGetAll", new object[0], this.MassMailingListGetAllOperationCompleted, userState);
        }
        
        /// <summary>
        /// Fires MassMailingListGetAllCompleted once the list reply, fault or cancellation is in.
        /// </summary>
        private void OnMassMailingListGetAllOperationCompleted(object arg) {
            if ((this.MassMailingListGetAllCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The typed arguments hold the raw Results. The array is read from index 0 as in
                // the blocking method.
                this.MassMailingListGetAllCompleted(this, new MassMailingListGetAllCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/MassMailingListGetByID", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public MassMailingListGetByIDResult MassMailingListGetByID(string listID) {
            // A single-element array carrying listID as the only wrapped parameter.
            object[] results = this.Invoke("MassMailingListGetByID", new object[] {
                        listID});
            // Cast of the single return value to the list-by-ID result type.
            return ((MassMailingListGetByIDResult)(results[0]));
        }
        
        /// <remarks/>
        public void MassMailingListGetByIDAsync(string listID) {
            // Null userState forward.
            this.MassMailingListGetByIDAsync(listID, null);
        }
        
        /// <remarks/>
        public void MassMailingListGetByIDAsync(string listID, object userState) {
            // Delegate created on first asynchronous call only.
            if ((this.MassMailingListGetByIDOperationCompleted == null)) {
                this.MassMailingListGetByIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMassMailingListGetByIDOperationCompleted);
            }
            // One-argument asynchronous start, keyed by the same operation name.
            this.InvokeAsync("MassMailingListGetByID", new object[] {
                        listID}, this.MassMailingListGetByIDOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises MassMailingListGetByIDCompleted for each finished request.
        /// </summary>
        private void OnMassMailingListGetByIDOperationCompleted(object arg) {
            if ((this.MassMailingListGetByIDCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.MassMailingListGetByIDCompleted(this, new MassMailingListGetByIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/MassMailingMessageGetAll", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("message", IsNullable=false)]
        public MassMailingMessageList[] MassMailingMessageGetAll() {
            // Empty argument array, as for the other parameterless operations.
            object[] results = this.Invoke("MassMailingMessageGetAll", new object[0]);
            // Each array item is read from an element named message, as set by the XmlArrayItem
            // attribute. IsNullable=false means items are not written as nil elements.
            return ((MassMailingMessageList[])(results[0]));
        }
        
        /// <remarks/>
        public void MassMailingMessageGetAllAsync() {
            // Null userState forward.
            this.MassMailingMessageGetAllAsync(null);
        }
        
        /// <remarks/>
        public void MassMailingMessageGetAllAsync(object userState) {
            // Delegate kept in its own field, separate from the list and campaign operations.
            if ((this.MassMailingMessageGetAllOperationCompleted == null)) {
                this.MassMailingMessageGetAllOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMassMailingMessageGetAllOperationCompleted);
            }
            // The asynchronous call sends the same empty request.
            this.InvokeAsync("MassMailingMessageGetAll", new object[0], this.MassMailingMessageGetAllOperationCompleted, userState);
        }
        
        /// <summary>
        /// Handler for MassMailingMessageGetAllCompleted.
        /// </summary>
        private void OnMassMailingMessageGetAllOperationCompleted(object arg) {
            if ((this.MassMailingMessageGetAllCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Results, Error, Cancelled and UserState pass through unchanged.
                this.MassMailingMessageGetAllCompleted(this, new MassMailingMessageGetAllCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/MassMailingMailingGetByID", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public MassMailingMailingGetByIDResult MassMailingMailingGetByID(string mailingID) {
            // mailingID is the sole wrapped argument.
            object[] results = this.Invoke("MassMailingMailingGetByID", new object[] {
                        mailingID});
            // Return value cast to the mailing-by-ID result type.
            return ((MassMailingMailingGetByIDResult)(results[0]));
        }
        
        /// <remarks/>
        public void MassMailingMailingGetByIDAsync(string mailingID) {
            // Null userState forward.
            this.MassMailingMailingGetByIDAsync(mailingID, null);
        }
        
        /// <remarks/>
        public void MassMailingMailingGetByIDAsync(string mailingID, object userState) {
            // Per-operation delegate, created once.
            if ((this.MassMailingMailingGetByIDOperationCompleted == null)) {
                this.MassMailingMailingGetByIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMassMailingMailingGetByIDOperationCompleted);
            }
            // Single-argument asynchronous start.
            this.InvokeAsync("MassMailingMailingGetByID", new object[] {
                        mailingID}, this.MassMailingMailingGetByIDOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises MassMailingMailingGetByIDCompleted.
        /// </summary>
        private void OnMassMailingMailingGetByIDOperationCompleted(object arg) {
            if ((this.MassMailingMailingGetByIDCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.MassMailingMailingGetByIDCompleted(this, new MassMailingMailingGetByIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/MassMailingLinkClick", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public MassMailingLinkClickResult MassMailingLinkClick(string linkID, string contactID, string value, string hash) {
            // Four strings in the order linkID, contactID, value, hash. Swapping any two would
            // send each value under the wrong element name without a compile error, since all four
            // share one type.
            object[] results = this.Invoke("MassMailingLinkClick", new object[] {
                        linkID,
                        contactID,
                        value,
                        hash});
            // Return value cast to the link-click result type.
            return ((MassMailingLinkClickResult)(results[0]));
        }
        
        /// <remarks/>
        public void MassMailingLinkClickAsync(string linkID, string contactID, string value, string hash) {
            // Null userState forward with the four strings in the same order.
            this.MassMailingLinkClickAsync(linkID, contactID, value, hash, null);
        }
        
        /// <remarks/>
        public void MassMailingLinkClickAsync(string linkID, string contactID, string value, string hash, object userState) {
            // Delegate created once for the link-click operation.
            if ((this.MassMailingLinkClickOperationCompleted == null)) {
                this.MassMailingLinkClickOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMassMailingLinkClickOperationCompleted);
            }
            // The argument order must match the blocking method, because the protocol maps array
            // positions to that method's parameters.
            this.InvokeAsync("MassMailingLinkClick", new object[] {
                        linkID,
                        contactID,
                        value,
                        hash}, this.MassMailingLinkClickOperationCompleted, userState);
        }
        
        /// <summary>
        /// Handler for MassMailingLinkClickCompleted.
        /// </summary>
        private void OnMassMailingLinkClickOperationCompleted(object arg) {
            if ((this.MassMailingLinkClickCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Passes the reply, or the Error, to subscribers in typed form.
                this.MassMailingLinkClickCompleted(this, new MassMailingLinkClickCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/MassMailingCampaignGetAll", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("campaign", IsNullable=false)]
        public MassMailingCampaignList[] MassMailingCampaignGetAll() {
            // Empty argument array. Array items in the reply are read from elements named
            // campaign.
            object[] results = this.Invoke("MassMailingCampaignGetAll", new object[0]);
            // Cast of index 0 to the typed campaign array built by the deserializer.
            return ((MassMailingCampaignList[])(results[0]));
        }
        
        /// <remarks/>
        public void MassMailingCampaignGetAllAsync() {
            // Null userState forward.
            this.MassMailingCampaignGetAllAsync(null);
        }
        
        /// <remarks/>
        public void MassMailingCampaignGetAllAsync(object userState) {
            // Lazy delegate creation for campaign listing.
            if ((this.MassMailingCampaignGetAllOperationCompleted == null)) {
                this.MassMailingCampaignGetAllOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMassMailingCampaignGetAllOperationCompleted);
            }
            // Asynchronous start with no arguments.
            this.InvokeAsync("MassMailingCampaignGetAll", new object[0], this.MassMailingCampaignGetAllOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises MassMailingCampaignGetAllCompleted.
        /// </summary>
        private void OnMassMailingCampaignGetAllOperationCompleted(object arg) {
            if ((this.MassMailingCampaignGetAllCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.MassMailingCampaignGetAllCompleted(this, new MassMailingCampaignGetAllCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/MassMailingCampaignGetByID", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public MassMailingCampaignGetByIDResult MassMailingCampaignGetByID(string campaignID) {
            // campaignID is the only wrapped argument.
            object[] results = this.Invoke("MassMailingCampaignGetByID", new object[] {
                        campaignID});
            // Return value cast to the campaign-by-ID result type.
            return ((MassMailingCampaignGetByIDResult)(results[0]));
        }
        
        /// <remarks/>
        public void MassMailingCampaignGetByIDAsync(string campaignID) {
            // Null userState forward.
            this.MassMailingCampaignGetByIDAsync(campaignID, null);
        }
        
        /// <remarks/>
        public void MassMailingCampaignGetByIDAsync(string campaignID, object userState) {
            // Per-operation delegate, created once.
            if ((this.MassMailingCampaignGetByIDOperationCompleted == null)) {
                this.MassMailingCampaignGetByIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMassMailingCampaignGetByIDOperationCompleted);
            }
            // Single-argument asynchronous start under the same name.
            this.InvokeAsync("MassMailingCampaignGetByID", new object[] {
                        campaignID}, this.MassMailingCampaignGetByIDOperationCompleted, userState);
        }
        
        /// <summary>
        /// Handler for MassMailingCampaignGetByIDCompleted.
        /// </summary>
        private void OnMassMailingCampaignGetByIDOperationCompleted(object arg) {
            if ((this.MassMailingCampaignGetByIDCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.MassMailingCampaignGetByIDCompleted(this, new MassMailingCampaignGetByIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/FormsDisplay", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public FormsDisplayResult FormsDisplay(string formID, KeyValueOfString[] inputs) {
            // inputs is serialized as a nested array of key-value elements after formID. The array
            // object itself is only read for serialization here.
            object[] results = this.Invoke("FormsDisplay", new object[] {
                        formID,
                        inputs});
            // Return value cast to the form display result type.
            return ((FormsDisplayResult)(results[0]));
        }
        
        /// <remarks/>
        public void FormsDisplayAsync(string formID, KeyValueOfString[] inputs) {
            // Null userState forward.
            this.FormsDisplayAsync(formID, inputs, null);
        }
        
        /// <remarks/>
        public void FormsDisplayAsync(string formID, KeyValueOfString[] inputs, object userState) {
            // Delegate created on first use for form display.
            if ((this.FormsDisplayOperationCompleted == null)) {
                this.FormsDisplayOperationCompleted = new System.Threading.SendOrPostCallback(this.OnFormsDisplayOperationCompleted);
            }
            // Two-argument asynchronous start, with the same order as the blocking call.
            this.InvokeAsync("FormsDisplay", new object[] {
                        formID,
                        inputs}, this.FormsDisplayOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises FormsDisplayCompleted.
        /// </summary>
        private void OnFormsDisplayOperationCompleted(object arg) {
            if ((this.FormsDisplayCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.FormsDisplayCompleted(this, new FormsDisplayCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue", Direction=System.Web.Services.Protocols.SoapHeaderDirection.InOut)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/FormsSubmit", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public FormsSubmitResult FormsSubmit(string formID, KeyValueOfString[] inputs, AttachmentUpload[] uploads) {
            // The session header is marked InOut on this method only. Invoke sends SessionIDValue
            // and then overwrites that member with the session header from the response, so later
            // calls on this proxy send the value returned by this operation. Uploads travel inside
            // the same XML request body as the form inputs.
            object[] results = this.Invoke("FormsSubmit", new object[] {
                        formID,
                        inputs,
                        uploads});
            // Return value cast to the form submit result type, after the session header has been
            // written back.
            return ((FormsSubmitResult)(results[0]));
        }
        
        /// <remarks/>
        public void FormsSubmitAsync(string formID, KeyValueOfString[] inputs, AttachmentUpload[] uploads) {
            // Null userState forward. The asynchronous path shares the synchronous method's
            // metadata, so the InOut session header applies to it too.
            this.FormsSubmitAsync(formID, inputs, uploads, null);
        }
        
        /// <remarks/>
        public void FormsSubmitAsync(string formID, KeyValueOfString[] inputs, AttachmentUpload[] uploads, object userState) {
            // Delegate created once for form submission.
            if ((this.FormsSubmitOperationCompleted == null)) {
                this.FormsSubmitOperationCompleted = new System.Threading.SendOrPostCallback(this.OnFormsSubmitOperationCompleted);
            }
            // Three-argument asynchronous start. The session member may change when this call
            // completes, so a second call started before then sends the old value.
            this.InvokeAsync("FormsSubmit", new object[] {
                        formID,
                        inputs,
                        uploads}, this.FormsSubmitOperationCompleted, userState);
        }
        
        /// <summary>
        /// Handler for FormsSubmitCompleted, run after the response headers have been applied.
        /// </summary>
        private void OnFormsSubmitOperationCompleted(object arg) {
            if ((this.FormsSubmitCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Typed arguments built from the raw outcome, as for the other operations.
                this.FormsSubmitCompleted(this, new FormsSubmitCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/ServiceLevelsGetAll", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("serviceLevel", IsNullable=false)]
        public ServiceLevelsList[] ServiceLevelsGetAll() {
            // Empty argument array. Reply items are read from elements named serviceLevel.
            object[] results = this.Invoke("ServiceLevelsGetAll", new object[0]);
            // Cast to the typed service-level array at index 0.
            return ((ServiceLevelsList[])(results[0]));
        }
        
        /// <remarks/>
        public void ServiceLevelsGetAllAsync() {
            // Null userState forward.
            this.ServiceLevelsGetAllAsync(null);
        }
        
        /// <remarks/>
        public void ServiceLevelsGetAllAsync(object userState) {
            // Per-operation delegate, created once.
            if ((this.ServiceLevelsGetAllOperationCompleted == null)) {
                this.ServiceLevelsGetAllOperationCompleted = new System.Threading.SendOrPostCallback(this.OnServiceLevelsGetAllOperationCompleted);
            }
            // Asynchronous start with no arguments.
            this.InvokeAsync("ServiceLevelsGetAll", new object[0], this.ServiceLevelsGetAllOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises ServiceLevelsGetAllCompleted.
        /// </summary>
        private void OnServiceLevelsGetAllOperationCompleted(object arg) {
            if ((this.ServiceLevelsGetAllCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ServiceLevelsGetAllCompleted(this, new ServiceLevelsGetAllCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/ServiceLevelsGetByID", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServiceLevelsGetByIDResult ServiceLevelsGetByID(string serviceLevelID) {
            // serviceLevelID is the sole wrapped argument.
            object[] results = this.Invoke("ServiceLevelsGetByID", new object[] {
                        serviceLevelID});
            // Return value cast to the service-level-by-ID result type.
            return ((ServiceLevelsGetByIDResult)(results[0]));
        }
        
        /// <remarks/>
        public void ServiceLevelsGetByIDAsync(string serviceLevelID) {
            // Null userState forward.
            this.ServiceLevelsGetByIDAsync(serviceLevelID, null);
        }
        
        /// <remarks/>
        public void ServiceLevelsGetByIDAsync(string serviceLevelID, object userState) {
            // Delegate created once for this last operation.
            if ((this.ServiceLevelsGetByIDOperationCompleted == null)) {
                this.ServiceLevelsGetByIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnServiceLevelsGetByIDOperationCompleted);
            }
            // Single-argument asynchronous start under the same operation name.
            this.InvokeAsync("ServiceLevelsGetByID", new object[] {
                        serviceLevelID}, this.ServiceLevelsGetByIDOperationCompleted, userState);
        }
        
        /// <summary>
        /// Handler for ServiceLevelsGetByIDCompleted. With no subscriber, the outcome is dropped as
        /// for every other operation.
        /// </summary>
        private void OnServiceLevelsGetByIDOperationCompleted(object arg) {
            if ((this.ServiceLevelsGetByIDCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps the finished call's outcome in typed arguments and hands them to
                // subscribers with this proxy as sender.
                this.ServiceLevelsGetByIDCompleted(this, new ServiceLevelsGetByIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
    }
}
