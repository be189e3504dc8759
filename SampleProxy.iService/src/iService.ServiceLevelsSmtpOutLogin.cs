/*
 * Wraps remote SOAP operations for service levels, queued outgoing mail, login and session
 * handling, access rights and contact types as typed methods on the iService client proxy. Each
 * operation has a synchronous method, which passes its arguments to the base Invoke and casts the
 * first returned object. It also has a pair of Async overloads that start the call through
 * InvokeAsync and later raise a Completed event through a private callback. Every request sends
 * the host address and domain URL headers held in members of the class. Most operations also send
 * the session ID header, but LoginContact and LoginRegister read it back from the response, so the
 * session value they receive is what later calls send. Each callback delegate is created on first
 * asynchronous use and then reused.
 */
namespace SampleProxy.iService {
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    public partial class iService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/ServiceLevelsModify", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public BoolWithErrorsResult ServiceLevelsModify(string serviceLevelID, ServiceLevelsGetByIDResult details) {
            // Invoke finds the SOAP action and namespaces from the attributes on the method named
            // by this string, so the string must match the method name. The argument array is
            // matched to the parameters by position, so serviceLevelID must come before details. A
            // SOAP fault returned by the server is thrown here as a SoapException, before the cast
            // below is reached.
            object[] results = this.Invoke("ServiceLevelsModify", new object[] {
                        serviceLevelID,
                        details});
            // The wrapped response is unpacked into an object array whose first slot holds the
            // return value. The declared return type of this method tells the serializer what to
            // build, and the cast relies on that.
            return ((BoolWithErrorsResult)(results[0]));
        }
        
        /// <remarks/>
        public void ServiceLevelsModifyAsync(string serviceLevelID, ServiceLevelsGetByIDResult details) {
            // Forwards with a null userState. A handler then cannot tell this call apart from
            // other pending ServiceLevelsModify calls, and the call cannot be cancelled on its own
            // through CancelAsync.
            this.ServiceLevelsModifyAsync(serviceLevelID, details, null);
        }
        
        /// <remarks/>
        public void ServiceLevelsModifyAsync(string serviceLevelID, ServiceLevelsGetByIDResult details, object userState) {
            // The callback delegate is built once and stored in a field, so later asynchronous
            // calls reuse the same SendOrPostCallback instead of allocating one per call.
            if ((this.ServiceLevelsModifyOperationCompleted == null)) {
                this.ServiceLevelsModifyOperationCompleted = new System.Threading.SendOrPostCallback(this.OnServiceLevelsModifyOperationCompleted);
            }
            // InvokeAsync returns at once. When the response arrives, the callback is posted
            // through the synchronization context captured here, so a call started on a UI thread
            // raises its Completed event on that thread. The base class throws if a non-null
            // userState matches that of a call still pending.
            this.InvokeAsync("ServiceLevelsModify", new object[] {
                        serviceLevelID,
                        details}, this.ServiceLevelsModifyOperationCompleted, userState);
        }
        
        /// <summary>
        /// Runs once for each asynchronous call when it ends, whether it succeeded, failed or was
        /// cancelled. The base class passes its InvokeCompletedEventArgs as arg.
        /// </summary>
        private void OnServiceLevelsModifyOperationCompleted(object arg) {
            // If no handler is subscribed, the outcome is dropped, including any Error. The null
            // check also keeps an empty event from being raised.
            if ((this.ServiceLevelsModifyCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Results, Error, Cancelled and UserState are passed unchanged into the
                // operation-specific event args. The handler therefore sees the error, the
                // cancellation flag and the state object that the base class recorded, with this
                // proxy as sender.
                this.ServiceLevelsModifyCompleted(this, new ServiceLevelsModifyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/ServiceLevelsAdd", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public BoolWithErrorsResult ServiceLevelsAdd(string name) {
            // Only the name is sent. The reply has the same BoolWithErrorsResult type used by
            // ServiceLevelsModify, ServiceLevelsDeleteConfirm, SmtpOutRemove, LoginRegister and
            // ContactTypesAdd, so callers can handle these replies the same way.
            object[] results = this.Invoke("ServiceLevelsAdd", new object[] {
                        name});
            // If the response holds no result element, the slot is null. The reference cast then
            // yields null rather than throwing, and a caller that dereferences the result straight
            // away would fail there instead.
            return ((BoolWithErrorsResult)(results[0]));
        }
        
        /// <remarks/>
        public void ServiceLevelsAddAsync(string name) {
            // Forwards with a null userState, so the completion carries no caller state.
            this.ServiceLevelsAddAsync(name, null);
        }
        
        /// <remarks/>
        public void ServiceLevelsAddAsync(string name, object userState) {
            if ((this.ServiceLevelsAddOperationCompleted == null)) {
                // The delegate points at this instance's private handler, which is why the
                // Completed event later names this proxy as its sender.
                this.ServiceLevelsAddOperationCompleted = new System.Threading.SendOrPostCallback(this.OnServiceLevelsAddOperationCompleted);
            }
            // The argument array has a single element. The name goes inside the wrapped
            // ServiceLevelsAdd request element under the request namespace set in the attribute.
            this.InvokeAsync("ServiceLevelsAdd", new object[] {
                        name}, this.ServiceLevelsAddOperationCompleted, userState);
        }
        
        private void OnServiceLevelsAddOperationCompleted(object arg) {
            if ((this.ServiceLevelsAddCompleted != null)) {
                // The cast targets the base-class args type because the base class posts its own
                // object; the typed args are built from its fields on the next line.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ServiceLevelsAddCompleted(this, new ServiceLevelsAddCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/ServiceLevelsDeleteEffect", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServiceLevelsDeleteEffectResult ServiceLevelsDeleteEffect(string serviceLevelID) {
            // Unlike the other service-level calls, this one has its own result type,
            // ServiceLevelsDeleteEffectResult. The proxy only forwards the ID and keeps no record
            // of the call.
            object[] results = this.Invoke("ServiceLevelsDeleteEffect", new object[] {
                        serviceLevelID});
            // The cast succeeds only because the serializer built the first slot from this
            // method's declared return type.
            return ((ServiceLevelsDeleteEffectResult)(results[0]));
        }
        
        /// <remarks/>
        public void ServiceLevelsDeleteEffectAsync(string serviceLevelID) {
            // Forwards with a null userState, as the other short Async overloads do.
            this.ServiceLevelsDeleteEffectAsync(serviceLevelID, null);
        }
        
        /// <remarks/>
        public void ServiceLevelsDeleteEffectAsync(string serviceLevelID, object userState) {
            if ((this.ServiceLevelsDeleteEffectOperationCompleted == null)) {
                this.ServiceLevelsDeleteEffectOperationCompleted = new System.Threading.SendOrPostCallback(this.OnServiceLevelsDeleteEffectOperationCompleted);
            }
            // The ID is the only argument, so the array has one slot. Its position has to match
            // the single parameter of the synchronous method with the same name.
            this.InvokeAsync("ServiceLevelsDeleteEffect", new object[] {
                        serviceLevelID}, this.ServiceLevelsDeleteEffectOperationCompleted, userState);
        }
        
        private void OnServiceLevelsDeleteEffectOperationCompleted(object arg) {
            if ((this.ServiceLevelsDeleteEffectCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The handler receives ServiceLevelsDeleteEffectCompletedEventArgs, which wrap the
                // same Results array whose first slot holds the deserialized result.
                this.ServiceLevelsDeleteEffectCompleted(this, new ServiceLevelsDeleteEffectCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/ServiceLevelsDeleteConfirm", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public BoolWithErrorsResult ServiceLevelsDeleteConfirm(string serviceLevelID) {
            // Takes the same single ID as ServiceLevelsDeleteEffect. The proxy holds no state
            // linking the two calls, so any pairing between them is left to the caller and the
            // server.
            object[] results = this.Invoke("ServiceLevelsDeleteConfirm", new object[] {
                        serviceLevelID});
            // A null here means the response had no result element. A failed call that comes back
            // as a SOAP fault throws from Invoke instead.
            return ((BoolWithErrorsResult)(results[0]));
        }
        
        /// <remarks/>
        public void ServiceLevelsDeleteConfirmAsync(string serviceLevelID) {
            // Forwards with a null userState.
            this.ServiceLevelsDeleteConfirmAsync(serviceLevelID, null);
        }
        
        /// <remarks/>
        public void ServiceLevelsDeleteConfirmAsync(string serviceLevelID, object userState) {
            if ((this.ServiceLevelsDeleteConfirmOperationCompleted == null)) {
                this.ServiceLevelsDeleteConfirmOperationCompleted = new System.Threading.SendOrPostCallback(this.OnServiceLevelsDeleteConfirmOperationCompleted);
            }
            // The same ID string is passed as is. The client does no check for empty or null IDs,
            // so such values are sent as given.
            this.InvokeAsync("ServiceLevelsDeleteConfirm", new object[] {
                        serviceLevelID}, this.ServiceLevelsDeleteConfirmOperationCompleted, userState);
        }
        
        private void OnServiceLevelsDeleteConfirmOperationCompleted(object arg) {
            if ((this.ServiceLevelsDeleteConfirmCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ServiceLevelsDeleteConfirmCompleted(this, new ServiceLevelsDeleteConfirmCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/ServiceLevelsGetContactProperties", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("property", IsNullable=false)]
        public ContactPropertyDefinitionsList[] ServiceLevelsGetContactProperties() {
            // An empty argument array is passed because the operation takes no parameters, which
            // makes the request body an empty wrapped element.
            object[] results = this.Invoke("ServiceLevelsGetContactProperties", new object[0]);
            // The XmlArrayItem attribute on the return value makes each array entry an element
            // named property, and IsNullable false means entries are not expected as nil elements.
            // An empty wrapper element gives an empty array, while a missing wrapper gives null,
            // so callers may see either.
            return ((ContactPropertyDefinitionsList[])(results[0]));
        }
        
        /// <remarks/>
        public void ServiceLevelsGetContactPropertiesAsync() {
            // Forwards with a null userState.
            this.ServiceLevelsGetContactPropertiesAsync(null);
        }
        
        /// <remarks/>
        public void ServiceLevelsGetContactPropertiesAsync(object userState) {
            if ((this.ServiceLevelsGetContactPropertiesOperationCompleted == null)) {
                this.ServiceLevelsGetContactPropertiesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnServiceLevelsGetContactPropertiesOperationCompleted);
            }
            // Starts the call with no arguments. Completion still goes through the cached callback
            // created just above.
            this.InvokeAsync("ServiceLevelsGetContactProperties", new object[0], this.ServiceLevelsGetContactPropertiesOperationCompleted, userState);
        }
        
        private void OnServiceLevelsGetContactPropertiesOperationCompleted(object arg) {
            if ((this.ServiceLevelsGetContactPropertiesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The typed args built here expose the array result once the handler reads them.
                this.ServiceLevelsGetContactPropertiesCompleted(this, new ServiceLevelsGetContactPropertiesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/SmtpOutPending", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SmtpOutPendingResult SmtpOutPending(int numResultsPerPage, int pageNumber) {
            // The two integers are sent in parameter order, so SmtpOutPending(25, 3) sends
            // numResultsPerPage 25 and then pageNumber 3. Nothing on the client checks their
            // range, so zero or negative values go out unchanged, and the server decides whether
            // page numbers start at 0 or 1.
            object[] results = this.Invoke("SmtpOutPending", new object[] {
                        numResultsPerPage,
                        pageNumber});
            // The page of results comes back as one SmtpOutPendingResult object, not as an array.
            return ((SmtpOutPendingResult)(results[0]));
        }
        
        /// <remarks/>
        public void SmtpOutPendingAsync(int numResultsPerPage, int pageNumber) {
            // Forwards both paging values with a null userState.
            this.SmtpOutPendingAsync(numResultsPerPage, pageNumber, null);
        }
        
        /// <remarks/>
        public void SmtpOutPendingAsync(int numResultsPerPage, int pageNumber, object userState) {
            if ((this.SmtpOutPendingOperationCompleted == null)) {
                this.SmtpOutPendingOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSmtpOutPendingOperationCompleted);
            }
            // The argument order in this array must match the synchronous method, or the page size
            // and page number would be swapped on the wire.
            this.InvokeAsync("SmtpOutPending", new object[] {
                        numResultsPerPage,
                        pageNumber}, this.SmtpOutPendingOperationCompleted, userState);
        }
        
        private void OnSmtpOutPendingOperationCompleted(object arg) {
            if ((this.SmtpOutPendingCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The handler receives the paged result wrapped in
                // SmtpOutPendingCompletedEventArgs.
                this.SmtpOutPendingCompleted(this, new SmtpOutPendingCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/SmtpOutRecent", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SmtpOutPendingResult SmtpOutRecent() {
            // Takes no paging arguments, yet it deserializes into the same SmtpOutPendingResult
            // type as SmtpOutPending, so code that reads one result can also read the other.
            object[] results = this.Invoke("SmtpOutRecent", new object[0]);
            return ((SmtpOutPendingResult)(results[0]));
        }
        
        /// <remarks/>
        public void SmtpOutRecentAsync() {
            // Forwards with a null userState.
            this.SmtpOutRecentAsync(null);
        }
        
        /// <remarks/>
        public void SmtpOutRecentAsync(object userState) {
            if ((this.SmtpOutRecentOperationCompleted == null)) {
                this.SmtpOutRecentOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSmtpOutRecentOperationCompleted);
            }
            // The callback field for this operation is separate from the one used by
            // SmtpOutPending, even though both return the same result type.
            this.InvokeAsync("SmtpOutRecent", new object[0], this.SmtpOutRecentOperationCompleted, userState);
        }
        
        private void OnSmtpOutRecentOperationCompleted(object arg) {
            if ((this.SmtpOutRecentCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The handler is given SmtpOutRecentCompletedEventArgs rather than the args type
                // used by SmtpOutPending.
                this.SmtpOutRecentCompleted(this, new SmtpOutRecentCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/SmtpOutDelay", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SmtpOutDelayResult SmtpOutDelay(string messageID, int numMinutes) {
            // The message ID is sent as a string and the minutes as an int. SmtpOutDelay(id, 30),
            // for example, sends 30 unchanged, with no range check and no conversion to a time
            // span, so the server alone decides what the number means.
            object[] results = this.Invoke("SmtpOutDelay", new object[] {
                        messageID,
                        numMinutes});
            // The reply has its own SmtpOutDelayResult type rather than the shared
            // BoolWithErrorsResult.
            return ((SmtpOutDelayResult)(results[0]));
        }
        
        /// <remarks/>
        public void SmtpOutDelayAsync(string messageID, int numMinutes) {
            // Forwards the message ID and minutes with a null userState.
            this.SmtpOutDelayAsync(messageID, numMinutes, null);
        }
        
        /// <remarks/>
        public void SmtpOutDelayAsync(string messageID, int numMinutes, object userState) {
            if ((this.SmtpOutDelayOperationCompleted == null)) {
                this.SmtpOutDelayOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSmtpOutDelayOperationCompleted);
            }
            // Keeps messageID before numMinutes to match the parameter order of the synchronous
            // method.
            this.InvokeAsync("SmtpOutDelay", new object[] {
                        messageID,
                        numMinutes}, this.SmtpOutDelayOperationCompleted, userState);
        }
        
        private void OnSmtpOutDelayOperationCompleted(object arg) {
            if ((this.SmtpOutDelayCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SmtpOutDelayCompleted(this, new SmtpOutDelayCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/SmtpOutRemove", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public BoolWithErrorsResult SmtpOutRemove(string messageID) {
            // Only the message ID is sent, and the reply has the shared BoolWithErrorsResult type.
            object[] results = this.Invoke("SmtpOutRemove", new object[] {
                        messageID});
            return ((BoolWithErrorsResult)(results[0]));
        }
        
        /// <remarks/>
        public void SmtpOutRemoveAsync(string messageID) {
            // Forwards with a null userState.
            this.SmtpOutRemoveAsync(messageID, null);
        }
        
        /// <remarks/>
        public void SmtpOutRemoveAsync(string messageID, object userState) {
            if ((this.SmtpOutRemoveOperationCompleted == null)) {
                this.SmtpOutRemoveOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSmtpOutRemoveOperationCompleted);
            }
            // The request is started without waiting, and its result is delivered only through
            // SmtpOutRemoveCompleted.
            this.InvokeAsync("SmtpOutRemove", new object[] {
                        messageID}, this.SmtpOutRemoveOperationCompleted, userState);
        }
        
        private void OnSmtpOutRemoveOperationCompleted(object arg) {
            if ((this.SmtpOutRemoveCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SmtpOutRemoveCompleted(this, new SmtpOutRemoveCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue", Direction=System.Web.Services.Protocols.SoapHeaderDirection.Out)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/LoginContact", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public LoginContactResult LoginContact(string contactEmail, string givenPassword) {
            // The session header is marked Out for this operation, so no session value is sent
            // with this request. Once the response is read, the header value it carries is stored
            // in the SessionIDValue member, and later operations marked In send it back.
            object[] results = this.Invoke("LoginContact", new object[] {
                        contactEmail,
                        givenPassword});
            // The login outcome is returned as a LoginContactResult, and the session value travels
            // separately in the header.
            return ((LoginContactResult)(results[0]));
        }
        
        /// <remarks/>
        public void LoginContactAsync(string contactEmail, string givenPassword) {
            // Forwards the email and password with a null userState.
            this.LoginContactAsync(contactEmail, givenPassword, null);
        }
        
        /// <remarks/>
        public void LoginContactAsync(string contactEmail, string givenPassword, object userState) {
            if ((this.LoginContactOperationCompleted == null)) {
                this.LoginContactOperationCompleted = new System.Threading.SendOrPostCallback(this.OnLoginContactOperationCompleted);
            }
            // With the asynchronous form, SessionIDValue is set while the response is processed,
            // so a call that needs the new session should start only after LoginContactCompleted
            // has fired.
            this.InvokeAsync("LoginContact", new object[] {
                        contactEmail,
                        givenPassword}, this.LoginContactOperationCompleted, userState);
        }
        
        private void OnLoginContactOperationCompleted(object arg) {
            if ((this.LoginContactCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // By the time this event is raised, the Out header from the response has already
                // been copied into SessionIDValue.
                this.LoginContactCompleted(this, new LoginContactCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/LoginLoggedIn", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public LoginLoggedInResult LoginLoggedIn() {
            // Sends whatever SessionIDValue the proxy holds at the moment of the call, so the
            // answer reflects that session value.
            object[] results = this.Invoke("LoginLoggedIn", new object[0]);
            // A null result means the response carried no result element.
            return ((LoginLoggedInResult)(results[0]));
        }
        
        /// <remarks/>
        public void LoginLoggedInAsync() {
            // Forwards with a null userState.
            this.LoginLoggedInAsync(null);
        }
        
        /// <remarks/>
        public void LoginLoggedInAsync(object userState) {
            if ((this.LoginLoggedInOperationCompleted == null)) {
                this.LoginLoggedInOperationCompleted = new System.Threading.SendOrPostCallback(this.OnLoginLoggedInOperationCompleted);
            }
            // The session header is read when the request is built, so changing SessionIDValue
            // after this line does not affect a request that has already started.
            this.InvokeAsync("LoginLoggedIn", new object[0], this.LoginLoggedInOperationCompleted, userState);
        }
        
        private void OnLoginLoggedInOperationCompleted(object arg) {
            if ((this.LoginLoggedInCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.LoginLoggedInCompleted(this, new LoginLoggedInCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/LoginLogout", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool LoginLogout() {
            // Sends the current session header. The proxy does not clear SessionIDValue
            // afterwards, so later calls still send the same value unless the caller changes it.
            object[] results = this.Invoke("LoginLogout", new object[0]);
            // Unlike most operations here, the result is a plain bool, so this cast unboxes the
            // first slot instead of casting a reference.
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void LoginLogoutAsync() {
            // Forwards with a null userState.
            this.LoginLogoutAsync(null);
        }
        
        /// <remarks/>
        public void LoginLogoutAsync(object userState) {
            if ((this.LoginLogoutOperationCompleted == null)) {
                this.LoginLogoutOperationCompleted = new System.Threading.SendOrPostCallback(this.OnLoginLogoutOperationCompleted);
            }
            // The bool result reaches the handler only through LoginLogoutCompletedEventArgs.
            this.InvokeAsync("LoginLogout", new object[0], this.LoginLogoutOperationCompleted, userState);
        }
        
        private void OnLoginLogoutOperationCompleted(object arg) {
            if ((this.LoginLogoutCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.LoginLogoutCompleted(this, new LoginLogoutCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue", Direction=System.Web.Services.Protocols.SoapHeaderDirection.Out)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/LoginRegister", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public BoolWithErrorsResult LoginRegister(KeyValueOfString[] inputs) {
            // The key/value entries are sent in the order given. Duplicate keys are not detected
            // on the client and go out as separate entries. Like LoginContact, this operation
            // reads the session header from the response instead of sending it.
            object[] results = this.Invoke("LoginRegister", new object[] {
                        inputs});
            // Returns the shared BoolWithErrorsResult, while any new session value is delivered in
            // the header.
            return ((BoolWithErrorsResult)(results[0]));
        }
        
        /// <remarks/>
        public void LoginRegisterAsync(KeyValueOfString[] inputs) {
            // Forwards the inputs array with a null userState.
            this.LoginRegisterAsync(inputs, null);
        }
        
        /// <remarks/>
        public void LoginRegisterAsync(KeyValueOfString[] inputs, object userState) {
            if ((this.LoginRegisterOperationCompleted == null)) {
                this.LoginRegisterOperationCompleted = new System.Threading.SendOrPostCallback(this.OnLoginRegisterOperationCompleted);
            }
            // The whole array is placed in one argument slot, and the serializer expands it into
            // repeated elements.
            this.InvokeAsync("LoginRegister", new object[] {
                        inputs}, this.LoginRegisterOperationCompleted, userState);
        }
        
        private void OnLoginRegisterOperationCompleted(object arg) {
            if ((this.LoginRegisterCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // As with LoginContact, the session header has already been stored when this event
                // is raised.
                this.LoginRegisterCompleted(this, new LoginRegisterCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/AccessRightsGetAll", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("accessRight", IsNullable=false)]
        public AccessRightsList[] AccessRightsGetAll() {
            // No arguments are sent. Each entry of the returned array arrives as an element named
            // accessRight, as set by the attribute on the return value.
            object[] results = this.Invoke("AccessRightsGetAll", new object[0]);
            // As with the other list operations, a missing wrapper element yields null while an
            // empty wrapper yields an empty array.
            return ((AccessRightsList[])(results[0]));
        }
        
        /// <remarks/>
        public void AccessRightsGetAllAsync() {
            // Forwards with a null userState.
            this.AccessRightsGetAllAsync(null);
        }
        
        /// <remarks/>
        public void AccessRightsGetAllAsync(object userState) {
            if ((this.AccessRightsGetAllOperationCompleted == null)) {
                this.AccessRightsGetAllOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAccessRightsGetAllOperationCompleted);
            }
            // The array result is delivered through AccessRightsGetAllCompletedEventArgs once the
            // call ends.
            this.InvokeAsync("AccessRightsGetAll", new object[0], this.AccessRightsGetAllOperationCompleted, userState);
        }
        
        private void OnAccessRightsGetAllOperationCompleted(object arg) {
            if ((this.AccessRightsGetAllCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AccessRightsGetAllCompleted(this, new AccessRightsGetAllCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/ContactTypesGetAll", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("contactType", IsNullable=false)]
        public ContactTypesList[] ContactTypesGetAll() {
            // Works like AccessRightsGetAll, except that each array entry is an element named
            // contactType.
            object[] results = this.Invoke("ContactTypesGetAll", new object[0]);
            return ((ContactTypesList[])(results[0]));
        }
        
        /// <remarks/>
        public void ContactTypesGetAllAsync() {
            // Forwards with a null userState.
            this.ContactTypesGetAllAsync(null);
        }
        
        /// <remarks/>
        public void ContactTypesGetAllAsync(object userState) {
            if ((this.ContactTypesGetAllOperationCompleted == null)) {
                this.ContactTypesGetAllOperationCompleted = new System.Threading.SendOrPostCallback(this.OnContactTypesGetAllOperationCompleted);
            }
            // Starts the parameterless request and returns before any reply arrives.
            this.InvokeAsync("ContactTypesGetAll", new object[0], this.ContactTypesGetAllOperationCompleted, userState);
        }
        
        private void OnContactTypesGetAllOperationCompleted(object arg) {
            if ((this.ContactTypesGetAllCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ContactTypesGetAllCompleted(this, new ContactTypesGetAllCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/ContactTypesGetByID", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ContactTypesGetByIDResult ContactTypesGetByID(string contactTypeID) {
            // The single contactTypeID is sent as given. The reply is one
            // ContactTypesGetByIDResult object rather than an array, so no array item name
            // applies.
            object[] results = this.Invoke("ContactTypesGetByID", new object[] {
                        contactTypeID});
            return ((ContactTypesGetByIDResult)(results[0]));
        }
        
        /// <remarks/>
        public void ContactTypesGetByIDAsync(string contactTypeID) {
            // Forwards with a null userState.
            this.ContactTypesGetByIDAsync(contactTypeID, null);
        }
        
        /// <remarks/>
        public void ContactTypesGetByIDAsync(string contactTypeID, object userState) {
            if ((this.ContactTypesGetByIDOperationCompleted == null)) {
                this.ContactTypesGetByIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnContactTypesGetByIDOperationCompleted);
            }
            // The ID goes out as the only element of the wrapped request.
            this.InvokeAsync("ContactTypesGetByID", new object[] {
                        contactTypeID}, this.ContactTypesGetByIDOperationCompleted, userState);
        }
        
        private void OnContactTypesGetByIDOperationCompleted(object arg) {
            if ((this.ContactTypesGetByIDCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ContactTypesGetByIDCompleted(this, new ContactTypesGetByIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/ContactTypesAdd", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public BoolWithErrorsResult ContactTypesAdd(string typeName) {
            // Sends only the type name. The reply has the shared BoolWithErrorsResult type, so it
            // is handled like the other add and modify calls.
            object[] results = this.Invoke("ContactTypesAdd", new object[] {
                        typeName});
            // A null result means the response carried no result element.
            return ((BoolWithErrorsResult)(results[0]));
        }
        
        /// <remarks/>
        public void ContactTypesAddAsync(string typeName) {
            // Forwards with a null userState, so the resulting call cannot be singled out by its
            // state in a completion handler or by CancelAsync.
            this.ContactTypesAddAsync(typeName, null);
        }
    }
}
