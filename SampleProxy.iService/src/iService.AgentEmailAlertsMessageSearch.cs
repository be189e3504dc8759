#pragma warning disable 1591

namespace SampleProxy.iService {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    public partial class iService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public void MyAccountHistoryGetDetailsAsync(string interactionID) {
            // Forwards with a null userState, so handlers of the completed event see UserState as
            // null; callers running several of these requests at once and needing to match replies
            // to requests should use the overload that takes userState.
            this.MyAccountHistoryGetDetailsAsync(interactionID, null);
        }
        
        /// <remarks/>
        public void MyAccountHistoryGetDetailsAsync(string interactionID, object userState) {
            // The callback delegate is created only on the first asynchronous call of this
            // operation and then kept in this field, so later calls reuse the same instance
            // instead of allocating a new one each time.
            if ((this.MyAccountHistoryGetDetailsOperationCompleted == null)) {
                this.MyAccountHistoryGetDetailsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMyAccountHistoryGetDetailsOperationCompleted);
            }
            // InvokeAsync returns at once; interactionID is the only element of the argument
            // array, and the stored callback runs when the reply, an error or a cancellation comes
            // back, with userState handed back unchanged.
            this.InvokeAsync("MyAccountHistoryGetDetails", new object[] {
                        interactionID}, this.MyAccountHistoryGetDetailsOperationCompleted, userState);
        }
        
        /// <summary>
        /// Runs as the SendOrPostCallback handed to InvokeAsync; arg carries the outcome the base
        /// class built for this one operation.
        /// </summary>
        private void OnMyAccountHistoryGetDetailsOperationCompleted(object arg) {
            // With no handler attached the outcome is dropped here, including any exception it
            // carried, so a failed asynchronous call with no subscriber goes unnoticed.
            if ((this.MyAccountHistoryGetDetailsCompleted != null)) {
                // arg arrives as object because SendOrPostCallback takes a single object
                // parameter, so it is cast back to the base class completion arguments before its
                // parts can be read.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Copies the four parts of the base result into the operation-specific event
                // arguments: the reply values, any exception, the cancel flag and the caller's
                // userState. This client is passed as the sender.
                this.MyAccountHistoryGetDetailsCompleted(this, new MyAccountHistoryGetDetailsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/MyAccountGetSubscriptions", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public MyAccountGetSubscriptionsResult MyAccountGetSubscriptions() {
            // Sends an empty argument array because the operation has no parameters, yet the
            // request still carries the three SOAP headers read from this client's header members
            // at call time; Invoke blocks until the reply is parsed or throws on a transport or
            // SOAP fault.
            object[] results = this.Invoke("MyAccountGetSubscriptions", new object[0]);
            // Element 0 of the returned array holds the operation's return value; the cast relies
            // on the response having been read as exactly this type.
            return ((MyAccountGetSubscriptionsResult)(results[0]));
        }
        
        /// <remarks/>
        public void MyAccountGetSubscriptionsAsync() {
            // Delegates with a null userState, so the completed event reports null there.
            this.MyAccountGetSubscriptionsAsync(null);
        }
        
        /// <remarks/>
        public void MyAccountGetSubscriptionsAsync(object userState) {
            // Each operation keeps its own callback field, so completions of this operation reach
            // only OnMyAccountGetSubscriptionsOperationCompleted and never another operation's
            // handler.
            if ((this.MyAccountGetSubscriptionsOperationCompleted == null)) {
                this.MyAccountGetSubscriptionsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMyAccountGetSubscriptionsOperationCompleted);
            }
            // new object[0] mirrors the parameterless blocking method; userState goes to the base
            // class so it comes back on the completed event.
            this.InvokeAsync("MyAccountGetSubscriptions", new object[0], this.MyAccountGetSubscriptionsOperationCompleted, userState);
        }
        
        /// <summary>
        /// Turns the generic completion into the MyAccountGetSubscriptions event; it is reached
        /// only through the callback stored by the asynchronous overload.
        /// </summary>
        private void OnMyAccountGetSubscriptionsOperationCompleted(object arg) {
            // Unsubscribed completions end here with their result and any error discarded.
            if ((this.MyAccountGetSubscriptionsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Results is passed whole to the event arguments, not unwrapped here, so reading
                // the typed value is left to those arguments.
                this.MyAccountGetSubscriptionsCompleted(this, new MyAccountGetSubscriptionsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/MyAccountSetSubscriptions", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public BoolWithErrorsResult MyAccountSetSubscriptions(MyAccountSetSubscriptionsParameter details) {
            // The details object becomes the single child of the wrapped request element, and a
            // BoolWithErrorsResult is read back from the reply.
            object[] results = this.Invoke("MyAccountSetSubscriptions", new object[] {
                        details});
            // The reply's first value is the operation result; no other output values are read.
            return ((BoolWithErrorsResult)(results[0]));
        }
        
        /// <remarks/>
        public void MyAccountSetSubscriptionsAsync(MyAccountSetSubscriptionsParameter details) {
            // Forwards details unchanged with a null userState.
            this.MyAccountSetSubscriptionsAsync(details, null);
        }
        
        /// <remarks/>
        public void MyAccountSetSubscriptionsAsync(MyAccountSetSubscriptionsParameter details, object userState) {
            // Callback is built once per client instance and then reused for every later
            // MyAccountSetSubscriptions asynchronous call.
            if ((this.MyAccountSetSubscriptionsOperationCompleted == null)) {
                this.MyAccountSetSubscriptionsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMyAccountSetSubscriptionsOperationCompleted);
            }
            // details is element 0 of the argument array, matching the single parameter of the
            // blocking method, so both paths send the same request shape.
            this.InvokeAsync("MyAccountSetSubscriptions", new object[] {
                        details}, this.MyAccountSetSubscriptionsOperationCompleted, userState);
        }
        
        /// <summary>
        /// Reached when an asynchronous MyAccountSetSubscriptions call finishes, whether it
        /// succeeded, failed or was cancelled.
        /// </summary>
        private void OnMyAccountSetSubscriptionsOperationCompleted(object arg) {
            // The event is checked for subscribers before any work, so with none the cast and
            // allocation below are skipped.
            if ((this.MyAccountSetSubscriptionsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Error and Cancelled are passed through as the base class reported them, so a
                // handler must check them before trusting the reply values.
                this.MyAccountSetSubscriptionsCompleted(this, new MyAccountSetSubscriptionsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/ContactsAdd", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public BoolWithErrorsResult ContactsAdd(string contactTypeID) {
            // contactTypeID is the only request value; the three headers from this client's
            // members travel with it.
            object[] results = this.Invoke("ContactsAdd", new object[] {
                        contactTypeID});
            // Casts the first reply value to the shared BoolWithErrorsResult type that several
            // write operations here return.
            return ((BoolWithErrorsResult)(results[0]));
        }
        
        /// <remarks/>
        public void ContactsAddAsync(string contactTypeID) {
            // Null userState is supplied, so concurrent ContactsAdd completions can't be told
            // apart by that value.
            this.ContactsAddAsync(contactTypeID, null);
        }
        
        /// <remarks/>
        public void ContactsAddAsync(string contactTypeID, object userState) {
            // First asynchronous ContactsAdd call creates the callback; later ones find the field
            // already set.
            if ((this.ContactsAddOperationCompleted == null)) {
                this.ContactsAddOperationCompleted = new System.Threading.SendOrPostCallback(this.OnContactsAddOperationCompleted);
            }
            // The string is wrapped in a one-element array to match the positional parameter list
            // Invoke expects.
            this.InvokeAsync("ContactsAdd", new object[] {
                        contactTypeID}, this.ContactsAddOperationCompleted, userState);
        }
        
        /// <summary>
        /// Routes the base class completion for ContactsAdd to its own event.
        /// </summary>
        private void OnContactsAddOperationCompleted(object arg) {
            if ((this.ContactsAddCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Sender is this client instance, and the caller's userState from the original
                // call comes back in the event arguments.
                this.ContactsAddCompleted(this, new ContactsAddCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/ContactsMembership", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public BoolWithErrorsResult ContactsMembership(string contactID, string[] segmentIDs) {
            // Values must follow the parameter list, contactID at index 0 and segmentIDs at index
            // 1, because Invoke pairs array entries with the method's parameters by position.
            object[] results = this.Invoke("ContactsMembership", new object[] {
                        contactID,
                        segmentIDs});
            // The reply's first value becomes the returned BoolWithErrorsResult.
            return ((BoolWithErrorsResult)(results[0]));
        }
        
        /// <remarks/>
        public void ContactsMembershipAsync(string contactID, string[] segmentIDs) {
            // Passes both arguments through in the same order and adds a null userState.
            this.ContactsMembershipAsync(contactID, segmentIDs, null);
        }
        
        /// <remarks/>
        public void ContactsMembershipAsync(string contactID, string[] segmentIDs, object userState) {
            // Lazily creates the ContactsMembership callback once and keeps it for later
            // asynchronous calls.
            if ((this.ContactsMembershipOperationCompleted == null)) {
                this.ContactsMembershipOperationCompleted = new System.Threading.SendOrPostCallback(this.OnContactsMembershipOperationCompleted);
            }
            // Same two-element order as the blocking call, contactID then segmentIDs, so both
            // paths build the same request.
            this.InvokeAsync("ContactsMembership", new object[] {
                        contactID,
                        segmentIDs}, this.ContactsMembershipOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion handler for ContactsMembership, invoked through the stored callback.
        /// </summary>
        private void OnContactsMembershipOperationCompleted(object arg) {
            if ((this.ContactsMembershipCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps the base outcome in ContactsMembershipCompletedEventArgs and raises the
                // event with this client as sender.
                this.ContactsMembershipCompleted(this, new ContactsMembershipCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/AgentEmailGetProperties", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("answerProperty", IsNullable=false)]
        public PropertyGroup[] AgentEmailGetProperties(string topicID, bool isQuestionNotAnswer) {
            // topicID goes at index 0 and the bool at index 1, where it is boxed into the object
            // array.
            object[] results = this.Invoke("AgentEmailGetProperties", new object[] {
                        topicID,
                        isQuestionNotAnswer});
            // The return attribute makes each array item an answerProperty element in the
            // response, and items may not be nil, so the reply is read as a PropertyGroup array.
            return ((PropertyGroup[])(results[0]));
        }
        
        /// <remarks/>
        public void AgentEmailGetPropertiesAsync(string topicID, bool isQuestionNotAnswer) {
            // Keeps the argument order and supplies a null userState.
            this.AgentEmailGetPropertiesAsync(topicID, isQuestionNotAnswer, null);
        }
        
        /// <remarks/>
        public void AgentEmailGetPropertiesAsync(string topicID, bool isQuestionNotAnswer, object userState) {
            // The callback for AgentEmailGetProperties is created on first use and reused
            // afterwards.
            if ((this.AgentEmailGetPropertiesOperationCompleted == null)) {
                this.AgentEmailGetPropertiesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAgentEmailGetPropertiesOperationCompleted);
            }
            // Same argument layout as the blocking call: topicID, then isQuestionNotAnswer.
            this.InvokeAsync("AgentEmailGetProperties", new object[] {
                        topicID,
                        isQuestionNotAnswer}, this.AgentEmailGetPropertiesOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises AgentEmailGetPropertiesCompleted when an asynchronous request for the properties
        /// finishes.
        /// </summary>
        private void OnAgentEmailGetPropertiesOperationCompleted(object arg) {
            if ((this.AgentEmailGetPropertiesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The reply values stay as an object array inside the event arguments.
                this.AgentEmailGetPropertiesCompleted(this, new AgentEmailGetPropertiesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/AgentEmailCreate", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public BoolWithErrorsResult AgentEmailCreate(AgentEmailCreateDetails details) {
            // The details object is sent as the wrapped request's only child.
            object[] results = this.Invoke("AgentEmailCreate", new object[] {
                        details});
            // A BoolWithErrorsResult is read from the first reply value.
            return ((BoolWithErrorsResult)(results[0]));
        }
        
        /// <remarks/>
        public void AgentEmailCreateAsync(AgentEmailCreateDetails details) {
            // Forwards details with a null userState.
            this.AgentEmailCreateAsync(details, null);
        }
        
        /// <remarks/>
        public void AgentEmailCreateAsync(AgentEmailCreateDetails details, object userState) {
            // Creates the AgentEmailCreate callback once per client and reuses it.
            if ((this.AgentEmailCreateOperationCompleted == null)) {
                this.AgentEmailCreateOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAgentEmailCreateOperationCompleted);
            }
            // Single-element array holding details, matching the blocking method.
            this.InvokeAsync("AgentEmailCreate", new object[] {
                        details}, this.AgentEmailCreateOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion route for asynchronous AgentEmailCreate calls.
        /// </summary>
        private void OnAgentEmailCreateOperationCompleted(object arg) {
            if ((this.AgentEmailCreateCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Event arguments are built only when a handler is attached.
                this.AgentEmailCreateCompleted(this, new AgentEmailCreateCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/PasswordRe_setSubmit", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public BoolWithErrorsResult PasswordRe_setSubmit(string loginEmailAddress, string linkUrl) {
            // loginEmailAddress and linkUrl are sent as two sibling elements inside the wrapped
            // request, in that order.
            object[] results = this.Invoke("PasswordRe_setSubmit", new object[] {
                        loginEmailAddress,
                        linkUrl});
            // First reply value is cast to BoolWithErrorsResult.
            return ((BoolWithErrorsResult)(results[0]));
        }
        
        /// <remarks/>
        public void PasswordRe_setSubmitAsync(string loginEmailAddress, string linkUrl) {
            // Both strings pass through unchanged with a null userState.
            this.PasswordRe_setSubmitAsync(loginEmailAddress, linkUrl, null);
        }
        
        /// <remarks/>
        public void PasswordRe_setSubmitAsync(string loginEmailAddress, string linkUrl, object userState) {
            // Callback for PasswordRe_setSubmit is built on first asynchronous use.
            if ((this.PasswordRe_setSubmitOperationCompleted == null)) {
                this.PasswordRe_setSubmitOperationCompleted = new System.Threading.SendOrPostCallback(this.OnPasswordRe_setSubmitOperationCompleted);
            }
            // loginEmailAddress at index 0 and linkUrl at index 1, the same positions as the
            // blocking call.
            this.InvokeAsync("PasswordRe_setSubmit", new object[] {
                        loginEmailAddress,
                        linkUrl}, this.PasswordRe_setSubmitOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises PasswordRe_setSubmitCompleted from the generic completion.
        /// </summary>
        private void OnPasswordRe_setSubmitOperationCompleted(object arg) {
            if ((this.PasswordRe_setSubmitCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Passes Results, Error, Cancelled and UserState straight through.
                this.PasswordRe_setSubmitCompleted(this, new PasswordRe_setSubmitCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/PasswordRe_setConfirm", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public BoolWithErrorsResult PasswordRe_setConfirm(string confirmGuid, string newPassword) {
            // confirmGuid is a plain string here, so its format is not checked on the client
            // before sending; it goes at index 0 and newPassword at index 1.
            object[] results = this.Invoke("PasswordRe_setConfirm", new object[] {
                        confirmGuid,
                        newPassword});
            // Reply's first value becomes the BoolWithErrorsResult.
            return ((BoolWithErrorsResult)(results[0]));
        }
        
        /// <remarks/>
        public void PasswordRe_setConfirmAsync(string confirmGuid, string newPassword) {
            // Forwards both values with a null userState.
            this.PasswordRe_setConfirmAsync(confirmGuid, newPassword, null);
        }
        
        /// <remarks/>
        public void PasswordRe_setConfirmAsync(string confirmGuid, string newPassword, object userState) {
            // Lazy one-time creation of the PasswordRe_setConfirm callback.
            if ((this.PasswordRe_setConfirmOperationCompleted == null)) {
                this.PasswordRe_setConfirmOperationCompleted = new System.Threading.SendOrPostCallback(this.OnPasswordRe_setConfirmOperationCompleted);
            }
            // Order matches the blocking call: confirmGuid, then newPassword.
            this.InvokeAsync("PasswordRe_setConfirm", new object[] {
                        confirmGuid,
                        newPassword}, this.PasswordRe_setConfirmOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion route for asynchronous PasswordRe_setConfirm calls.
        /// </summary>
        private void OnPasswordRe_setConfirmOperationCompleted(object arg) {
            if ((this.PasswordRe_setConfirmCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The event's sender is this client, and its arguments carry the original
                // userState.
                this.PasswordRe_setConfirmCompleted(this, new PasswordRe_setConfirmCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/AlertsGetAll", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("alert", IsNullable=false)]
        public AlertsList[] AlertsGetAll() {
            // No parameters are sent; the return attribute names each response item alert, and
            // items may not be nil, giving an AlertsList array.
            object[] results = this.Invoke("AlertsGetAll", new object[0]);
            // Element 0 holds the whole array, not a single alert.
            return ((AlertsList[])(results[0]));
        }
        
        /// <remarks/>
        public void AlertsGetAllAsync() {
            // Forwards with a null userState.
            this.AlertsGetAllAsync(null);
        }
        
        /// <remarks/>
        public void AlertsGetAllAsync(object userState) {
            // Creates the AlertsGetAll callback once and keeps it.
            if ((this.AlertsGetAllOperationCompleted == null)) {
                this.AlertsGetAllOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAlertsGetAllOperationCompleted);
            }
            // Empty argument array, as in the blocking method.
            this.InvokeAsync("AlertsGetAll", new object[0], this.AlertsGetAllOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises AlertsGetAllCompleted when an asynchronous fetch ends.
        /// </summary>
        private void OnAlertsGetAllOperationCompleted(object arg) {
            if ((this.AlertsGetAllCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The array result stays inside Results until read through the event arguments.
                this.AlertsGetAllCompleted(this, new AlertsGetAllCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/AlertsGetByID", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public AlertsGetByIDResult AlertsGetByID(string alertID) {
            // alertID is the only request value.
            object[] results = this.Invoke("AlertsGetByID", new object[] {
                        alertID});
            // The reply is read as AlertsGetByIDResult, the same type AlertsModify accepts as
            // details.
            return ((AlertsGetByIDResult)(results[0]));
        }
        
        /// <remarks/>
        public void AlertsGetByIDAsync(string alertID) {
            // Null userState is supplied for the simple overload.
            this.AlertsGetByIDAsync(alertID, null);
        }
        
        /// <remarks/>
        public void AlertsGetByIDAsync(string alertID, object userState) {
            // AlertsGetByID callback is created on first asynchronous use.
            if ((this.AlertsGetByIDOperationCompleted == null)) {
                this.AlertsGetByIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAlertsGetByIDOperationCompleted);
            }
            // alertID as element 0, matching the blocking call.
            this.InvokeAsync("AlertsGetByID", new object[] {
                        alertID}, this.AlertsGetByIDOperationCompleted, userState);
        }
        
        /// <summary>
        /// Routes completion to AlertsGetByIDCompleted.
        /// </summary>
        private void OnAlertsGetByIDOperationCompleted(object arg) {
            if ((this.AlertsGetByIDCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Built only when a handler is attached; otherwise the reply is discarded.
                this.AlertsGetByIDCompleted(this, new AlertsGetByIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/AlertsModify", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public BoolWithErrorsResult AlertsModify(string alertID, AlertsGetByIDResult details) {
            // alertID goes at index 0 and details at index 1; details has the type AlertsGetByID
            // returns, so a fetched alert can be passed back here.
            object[] results = this.Invoke("AlertsModify", new object[] {
                        alertID,
                        details});
            // First reply value is the BoolWithErrorsResult.
            return ((BoolWithErrorsResult)(results[0]));
        }
        
        /// <remarks/>
        public void AlertsModifyAsync(string alertID, AlertsGetByIDResult details) {
            // Passes alertID and details through with a null userState.
            this.AlertsModifyAsync(alertID, details, null);
        }
        
        /// <remarks/>
        public void AlertsModifyAsync(string alertID, AlertsGetByIDResult details, object userState) {
            // One-time creation of the AlertsModify callback.
            if ((this.AlertsModifyOperationCompleted == null)) {
                this.AlertsModifyOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAlertsModifyOperationCompleted);
            }
            // Same two-element layout as the blocking call.
            this.InvokeAsync("AlertsModify", new object[] {
                        alertID,
                        details}, this.AlertsModifyOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion handler for asynchronous AlertsModify calls.
        /// </summary>
        private void OnAlertsModifyOperationCompleted(object arg) {
            if ((this.AlertsModifyCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps the base outcome in AlertsModifyCompletedEventArgs.
                this.AlertsModifyCompleted(this, new AlertsModifyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/AlertsAdd", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public BoolWithErrorsResult AlertsAdd(string name) {
            // name is the only request value for this operation.
            object[] results = this.Invoke("AlertsAdd", new object[] {
                        name});
            // Reply is read as BoolWithErrorsResult.
            return ((BoolWithErrorsResult)(results[0]));
        }
        
        /// <remarks/>
        public void AlertsAddAsync(string name) {
            // Forwards name with a null userState.
            this.AlertsAddAsync(name, null);
        }
        
        /// <remarks/>
        public void AlertsAddAsync(string name, object userState) {
            // Creates the AlertsAdd callback on first use.
            if ((this.AlertsAddOperationCompleted == null)) {
                this.AlertsAddOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAlertsAddOperationCompleted);
            }
            // name is element 0, as in the blocking call.
            this.InvokeAsync("AlertsAdd", new object[] {
                        name}, this.AlertsAddOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises AlertsAddCompleted from the generic completion.
        /// </summary>
        private void OnAlertsAddOperationCompleted(object arg) {
            if ((this.AlertsAddCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Sender is this client; userState is the one from the originating call.
                this.AlertsAddCompleted(this, new AlertsAddCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/AlertsGetTopics", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("topic", IsNullable=false)]
        public TopicsList[] AlertsGetTopics() {
            // No parameters; each response item is a topic element that may not be nil, read into
            // a TopicsList array.
            object[] results = this.Invoke("AlertsGetTopics", new object[0]);
            // Element 0 holds the full topics array.
            return ((TopicsList[])(results[0]));
        }
        
        /// <remarks/>
        public void AlertsGetTopicsAsync() {
            // Forwards with a null userState.
            this.AlertsGetTopicsAsync(null);
        }
        
        /// <remarks/>
        public void AlertsGetTopicsAsync(object userState) {
            // AlertsGetTopics callback is created once and reused.
            if ((this.AlertsGetTopicsOperationCompleted == null)) {
                this.AlertsGetTopicsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAlertsGetTopicsOperationCompleted);
            }
            // Empty argument array, as in the blocking method.
            this.InvokeAsync("AlertsGetTopics", new object[0], this.AlertsGetTopicsOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion route for asynchronous AlertsGetTopics calls.
        /// </summary>
        private void OnAlertsGetTopicsOperationCompleted(object arg) {
            if ((this.AlertsGetTopicsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Event arguments are built only when a handler is attached.
                this.AlertsGetTopicsCompleted(this, new AlertsGetTopicsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/MessageSearchGetSearchFields", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("field", IsNullable=false)]
        public SearchFieldList[] MessageSearchGetSearchFields() {
            // No parameters; each response item is a field element that may not be nil, read into
            // a SearchFieldList array.
            object[] results = this.Invoke("MessageSearchGetSearchFields", new object[0]);
            // Element 0 is the whole list of search fields.
            return ((SearchFieldList[])(results[0]));
        }
        
        /// <remarks/>
        public void MessageSearchGetSearchFieldsAsync() {
            // Forwards with a null userState.
            this.MessageSearchGetSearchFieldsAsync(null);
        }
        
        /// <remarks/>
        public void MessageSearchGetSearchFieldsAsync(object userState) {
            // Creates the MessageSearchGetSearchFields callback once per client.
            if ((this.MessageSearchGetSearchFieldsOperationCompleted == null)) {
                this.MessageSearchGetSearchFieldsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMessageSearchGetSearchFieldsOperationCompleted);
            }
            // Empty argument array matching the blocking method.
            this.InvokeAsync("MessageSearchGetSearchFields", new object[0], this.MessageSearchGetSearchFieldsOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises MessageSearchGetSearchFieldsCompleted from the base outcome.
        /// </summary>
        private void OnMessageSearchGetSearchFieldsOperationCompleted(object arg) {
            if ((this.MessageSearchGetSearchFieldsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Passes the four base result parts straight through.
                this.MessageSearchGetSearchFieldsCompleted(this, new MessageSearchGetSearchFieldsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/MessageSearchGetStatuses", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("status", IsNullable=false)]
        public StatusesList[] MessageSearchGetStatuses() {
            // No parameters; each response item is a status element that may not be nil, read into
            // a StatusesList array.
            object[] results = this.Invoke("MessageSearchGetStatuses", new object[0]);
            // Element 0 is the whole statuses array.
            return ((StatusesList[])(results[0]));
        }
        
        /// <remarks/>
        public void MessageSearchGetStatusesAsync() {
            // Forwards with a null userState.
            this.MessageSearchGetStatusesAsync(null);
        }
        
        /// <remarks/>
        public void MessageSearchGetStatusesAsync(object userState) {
            // MessageSearchGetStatuses callback is created on first asynchronous use.
            if ((this.MessageSearchGetStatusesOperationCompleted == null)) {
                this.MessageSearchGetStatusesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMessageSearchGetStatusesOperationCompleted);
            }
            // Empty argument array, same as the blocking call.
            this.InvokeAsync("MessageSearchGetStatuses", new object[0], this.MessageSearchGetStatusesOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion route for asynchronous MessageSearchGetStatuses calls.
        /// </summary>
        private void OnMessageSearchGetStatusesOperationCompleted(object arg) {
            if ((this.MessageSearchGetStatusesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps the base outcome in MessageSearchGetStatusesCompletedEventArgs with this
                // client as sender.
                this.MessageSearchGetStatusesCompleted(this, new MessageSearchGetStatusesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/MessageSearchSearch", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public MessageSearchResult MessageSearchSearch(SearchParameter parameter, int numResultsPerPage, int pageNumber, ThreadSortColumn[] sort, bool useCached) {
            // Five values go in parameter order: parameter at 0, numResultsPerPage at 1,
            // pageNumber at 2, sort at 3, useCached at 4, with the two ints and the bool boxed.
            // For example, numResultsPerPage 25 and pageNumber 3 put 25 at index 1 and 3 at index
            // 2; both are int, so swapping them would still send without error but ask the service
            // for different values.
            object[] results = this.Invoke("MessageSearchSearch", new object[] {
                        parameter,
                        numResultsPerPage,
                        pageNumber,
                        sort,
                        useCached});
            // The first reply value is cast to MessageSearchResult; no other output values are
            // read.
            return ((MessageSearchResult)(results[0]));
        }
        
        /// <remarks/>
        public void MessageSearchSearchAsync(SearchParameter parameter, int numResultsPerPage, int pageNumber, ThreadSortColumn[] sort, bool useCached) {
            // Forwards all five search arguments unchanged, in the same order, to the overload
            // that also takes userState, passing null there.
            this.MessageSearchSearchAsync(parameter, numResultsPerPage, pageNumber, sort, useCached, null);
        }
    }
}

#pragma warning restore 1591
