/*
 * Client-side proxy calls for a SOAP web service that manages contact property definitions,
 * interaction property definitions and auto responses, built on SoapHttpClientProtocol. Each
 * operation has a blocking method that hands its arguments to Invoke and casts the first
 * deserialized result, plus two Async overloads that start InvokeAsync with a SendOrPostCallback
 * field created on first use. When an asynchronous request finishes, the matching private
 * On...OperationCompleted handler wraps the framework's InvokeCompletedEventArgs in an
 * operation-specific event args object and raises the public Completed event. Each operation here
 * is marked to send three SOAP headers read from the proxy's UserSpecifiedHostAddressValue,
 * SessionIDValue and UserSpecifiedDomainURLValue members, so whatever those members hold at call
 * time goes out with the request.
 */
namespace SampleProxy.iService {
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    public partial class iService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        private void OnContactPropertyDefinitionsGetAllOperationCompleted(object arg) {
            // Runs when an asynchronous contact property GetAll request finishes. If no handler is
            // subscribed to ContactPropertyDefinitionsGetAllCompleted, the outcome is dropped
            // without notice, and that includes any error.
            if ((this.ContactPropertyDefinitionsGetAllCompleted != null)) {
                // The framework passes its completion data as a plain object, so it is cast back
                // to InvokeCompletedEventArgs to reach Results, Error, Cancelled and UserState.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // All four values are forwarded unchanged. A failed or cancelled call still raises
                // the event with Error or Cancelled set, so subscribers should check those before
                // using the result.
                this.ContactPropertyDefinitionsGetAllCompleted(this, new ContactPropertyDefinitionsGetAllCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/ContactPropertyDefinitionsGetByID", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ContactPropertyDefinitionsGetByIDResult ContactPropertyDefinitionsGetByID(string propertyID) {
            // Invoke looks up this operation's SOAP metadata by the method name string, so that
            // string must stay equal to the method's own name. The object array supplies
            // parameters by position, and a SOAP fault returned by the server surfaces here as a
            // SoapException.
            object[] results = this.Invoke("ContactPropertyDefinitionsGetByID", new object[] {
                        propertyID});
            // Invoke returns the return value and any out values in one array, with the return
            // value at index 0. This operation has no out parameters, so nothing else in the array
            // is read.
            return ((ContactPropertyDefinitionsGetByIDResult)(results[0]));
        }
        
        /// <remarks/>
        public void ContactPropertyDefinitionsGetByIDAsync(string propertyID) {
            // Convenience overload that passes a null userState. Calls made this way all report
            // the same null UserState, so the completed event cannot tell them apart.
            this.ContactPropertyDefinitionsGetByIDAsync(propertyID, null);
        }
        
        /// <remarks/>
        public void ContactPropertyDefinitionsGetByIDAsync(string propertyID, object userState) {
            // The callback delegate is built on the first async call and kept in a field, so later
            // calls reuse the same instance instead of allocating a new one each time.
            if ((this.ContactPropertyDefinitionsGetByIDOperationCompleted == null)) {
                this.ContactPropertyDefinitionsGetByIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnContactPropertyDefinitionsGetByIDOperationCompleted);
            }
            // Starts the request without blocking. The outcome arrives only through
            // OnContactPropertyDefinitionsGetByIDOperationCompleted, and userState comes back
            // untouched in the event args so the caller can match replies to requests.
            this.InvokeAsync("ContactPropertyDefinitionsGetByID", new object[] {
                        propertyID}, this.ContactPropertyDefinitionsGetByIDOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion handler for GetByID. It turns the generic completion data into
        /// ContactPropertyDefinitionsGetByIDCompletedEventArgs so subscribers receive a typed
        /// result instead of a raw object array.
        /// </summary>
        private void OnContactPropertyDefinitionsGetByIDOperationCompleted(object arg) {
            // With no subscriber the event field is null, and this check keeps the raise from
            // throwing a NullReferenceException.
            if ((this.ContactPropertyDefinitionsGetByIDCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Results is passed whole; the typed event args pick the operation's value out of
                // it.
                this.ContactPropertyDefinitionsGetByIDCompleted(this, new ContactPropertyDefinitionsGetByIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/ContactPropertyDefinitionsModify", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public BoolWithErrorsResult ContactPropertyDefinitionsModify(string propertyID, ContactPropertyDefinitionsGetByIDResult details) {
            // The property ID and the edited details go out as two wrapped parameters in the order
            // of the method signature. The array order has to match that signature, because Invoke
            // binds values by position.
            object[] results = this.Invoke("ContactPropertyDefinitionsModify", new object[] {
                        propertyID,
                        details});
            // Returns a BoolWithErrorsResult, the same type returned by both Add operations and
            // both DeleteConfirm operations, so one code path can inspect all of those replies.
            return ((BoolWithErrorsResult)(results[0]));
        }
        
        /// <remarks/>
        public void ContactPropertyDefinitionsModifyAsync(string propertyID, ContactPropertyDefinitionsGetByIDResult details) {
            // Forwards to the full overload with a null userState.
            this.ContactPropertyDefinitionsModifyAsync(propertyID, details, null);
        }
        
        /// <remarks/>
        public void ContactPropertyDefinitionsModifyAsync(string propertyID, ContactPropertyDefinitionsGetByIDResult details, object userState) {
            // The delegate is created once and never reset, so it stays bound to this proxy
            // instance for as long as the proxy lives.
            if ((this.ContactPropertyDefinitionsModifyOperationCompleted == null)) {
                this.ContactPropertyDefinitionsModifyOperationCompleted = new System.Threading.SendOrPostCallback(this.OnContactPropertyDefinitionsModifyOperationCompleted);
            }
            // InvokeAsync uses the same metadata as the blocking call, found by the same name
            // string, so the three SOAP headers and the parameter order apply here too.
            this.InvokeAsync("ContactPropertyDefinitionsModify", new object[] {
                        propertyID,
                        details}, this.ContactPropertyDefinitionsModifyOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion handler for ContactPropertyDefinitionsModify, run once the asynchronous
        /// request finishes.
        /// </summary>
        private void OnContactPropertyDefinitionsModifyOperationCompleted(object arg) {
            // Skips all work when no subscriber is attached; the modification itself has already
            // been sent by then.
            if ((this.ContactPropertyDefinitionsModifyCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Error and Cancelled travel alongside Results, so a subscriber should check them
                // before reading the typed result.
                this.ContactPropertyDefinitionsModifyCompleted(this, new ContactPropertyDefinitionsModifyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/ContactPropertyDefinitionsAdd", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public BoolWithErrorsResult ContactPropertyDefinitionsAdd(string propertyName, string segmentID) {
            // Only a property name and a segment ID are sent. The detailed fields that
            // ContactPropertyDefinitionsModify accepts are not part of this request.
            object[] results = this.Invoke("ContactPropertyDefinitionsAdd", new object[] {
                        propertyName,
                        segmentID});
            // The single return value sits at index 0 and is cast to BoolWithErrorsResult.
            return ((BoolWithErrorsResult)(results[0]));
        }
        
        /// <remarks/>
        public void ContactPropertyDefinitionsAddAsync(string propertyName, string segmentID) {
            // Forwards with a null userState, which makes this call indistinguishable from other
            // null-state calls in the completed event.
            this.ContactPropertyDefinitionsAddAsync(propertyName, segmentID, null);
        }
        
        /// <remarks/>
        public void ContactPropertyDefinitionsAddAsync(string propertyName, string segmentID, object userState) {
            // Creates the completion delegate on first use; every later Add call reuses it.
            if ((this.ContactPropertyDefinitionsAddOperationCompleted == null)) {
                this.ContactPropertyDefinitionsAddOperationCompleted = new System.Threading.SendOrPostCallback(this.OnContactPropertyDefinitionsAddOperationCompleted);
            }
            // The argument order, name then segment ID, mirrors the blocking
            // ContactPropertyDefinitionsAdd and has to keep doing so.
            this.InvokeAsync("ContactPropertyDefinitionsAdd", new object[] {
                        propertyName,
                        segmentID}, this.ContactPropertyDefinitionsAddOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion handler for ContactPropertyDefinitionsAdd.
        /// </summary>
        private void OnContactPropertyDefinitionsAddOperationCompleted(object arg) {
            // Without a subscriber the result is discarded, including any failure reported in
            // Error.
            if ((this.ContactPropertyDefinitionsAddCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps the four completion values in
                // ContactPropertyDefinitionsAddCompletedEventArgs for typed access.
                this.ContactPropertyDefinitionsAddCompleted(this, new ContactPropertyDefinitionsAddCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/ContactPropertyDefinitionsValueTypes", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("type", IsNullable=false)]
        public ContactPropertyDefinitionsTypesList[] ContactPropertyDefinitionsValueTypes() {
            // The operation takes no arguments, so an empty array is passed as its parameter list.
            object[] results = this.Invoke("ContactPropertyDefinitionsValueTypes", new object[0]);
            // The XmlArrayItem attribute on the return tells the serializer that each array
            // element appears in the response as a "type" element, and IsNullable=false means
            // those items are not written as nil elements.
            return ((ContactPropertyDefinitionsTypesList[])(results[0]));
        }
        
        /// <remarks/>
        public void ContactPropertyDefinitionsValueTypesAsync() {
            // Forwards with a null userState.
            this.ContactPropertyDefinitionsValueTypesAsync(null);
        }
        
        /// <remarks/>
        public void ContactPropertyDefinitionsValueTypesAsync(object userState) {
            // Lazily creates the completion delegate so calls after the first allocate only the
            // request itself.
            if ((this.ContactPropertyDefinitionsValueTypesOperationCompleted == null)) {
                this.ContactPropertyDefinitionsValueTypesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnContactPropertyDefinitionsValueTypesOperationCompleted);
            }
            // A fresh empty argument array is created on each call; the callback field routes
            // completion to OnContactPropertyDefinitionsValueTypesOperationCompleted.
            this.InvokeAsync("ContactPropertyDefinitionsValueTypes", new object[0], this.ContactPropertyDefinitionsValueTypesOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion handler for the value-type list request.
        /// </summary>
        private void OnContactPropertyDefinitionsValueTypesOperationCompleted(object arg) {
            // Returns quietly when ContactPropertyDefinitionsValueTypesCompleted has no
            // subscribers.
            if ((this.ContactPropertyDefinitionsValueTypesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The typed event args receive the raw Results array, whose index 0 holds the
                // deserialized ContactPropertyDefinitionsTypesList array.
                this.ContactPropertyDefinitionsValueTypesCompleted(this, new ContactPropertyDefinitionsValueTypesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/ContactPropertyDefinitionsDeleteEffect", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ContactPropertyDefinitionsDeleteEffectResult ContactPropertyDefinitionsDeleteEffect(string propertyID) {
            // Requests a ContactPropertyDefinitionsDeleteEffectResult for one property ID. Nothing
            // in this client links the call to ContactPropertyDefinitionsDeleteConfirm, so any
            // ordering between the two is left to the caller.
            object[] results = this.Invoke("ContactPropertyDefinitionsDeleteEffect", new object[] {
                        propertyID});
            // The reply is cast to ContactPropertyDefinitionsDeleteEffectResult, a type used only
            // by this operation.
            return ((ContactPropertyDefinitionsDeleteEffectResult)(results[0]));
        }
        
        /// <remarks/>
        public void ContactPropertyDefinitionsDeleteEffectAsync(string propertyID) {
            // Forwards with a null userState.
            this.ContactPropertyDefinitionsDeleteEffectAsync(propertyID, null);
        }
        
        /// <remarks/>
        public void ContactPropertyDefinitionsDeleteEffectAsync(string propertyID, object userState) {
            // The delegate is created once and reused by every later DeleteEffect call.
            if ((this.ContactPropertyDefinitionsDeleteEffectOperationCompleted == null)) {
                this.ContactPropertyDefinitionsDeleteEffectOperationCompleted = new System.Threading.SendOrPostCallback(this.OnContactPropertyDefinitionsDeleteEffectOperationCompleted);
            }
            // Sends the property ID as the only wrapped parameter; completion arrives through the
            // cached callback.
            this.InvokeAsync("ContactPropertyDefinitionsDeleteEffect", new object[] {
                        propertyID}, this.ContactPropertyDefinitionsDeleteEffectOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion handler for ContactPropertyDefinitionsDeleteEffect.
        /// </summary>
        private void OnContactPropertyDefinitionsDeleteEffectOperationCompleted(object arg) {
            // When nobody subscribes, the DeleteEffect result is dropped.
            if ((this.ContactPropertyDefinitionsDeleteEffectCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Forwards Results, Error, Cancelled and UserState unchanged in the typed event
                // args.
                this.ContactPropertyDefinitionsDeleteEffectCompleted(this, new ContactPropertyDefinitionsDeleteEffectCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/ContactPropertyDefinitionsDeleteConfirm", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public BoolWithErrorsResult ContactPropertyDefinitionsDeleteConfirm(string propertyID) {
            // Takes only the property ID and does not receive the DeleteEffect result, so the
            // client passes no sign that DeleteEffect was called first.
            object[] results = this.Invoke("ContactPropertyDefinitionsDeleteConfirm", new object[] {
                        propertyID});
            // Outcome comes back as a BoolWithErrorsResult, the same type the Modify and Add calls
            // use.
            return ((BoolWithErrorsResult)(results[0]));
        }
        
        /// <remarks/>
        public void ContactPropertyDefinitionsDeleteConfirmAsync(string propertyID) {
            // Forwards with a null userState.
            this.ContactPropertyDefinitionsDeleteConfirmAsync(propertyID, null);
        }
        
        /// <remarks/>
        public void ContactPropertyDefinitionsDeleteConfirmAsync(string propertyID, object userState) {
            // Lazily builds and caches the DeleteConfirm completion delegate.
            if ((this.ContactPropertyDefinitionsDeleteConfirmOperationCompleted == null)) {
                this.ContactPropertyDefinitionsDeleteConfirmOperationCompleted = new System.Threading.SendOrPostCallback(this.OnContactPropertyDefinitionsDeleteConfirmOperationCompleted);
            }
            // Issues the confirm request asynchronously. Because completion can arrive later, the
            // caller should not treat the property as removed until the completed event reports no
            // Error.
            this.InvokeAsync("ContactPropertyDefinitionsDeleteConfirm", new object[] {
                        propertyID}, this.ContactPropertyDefinitionsDeleteConfirmOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion handler for ContactPropertyDefinitionsDeleteConfirm.
        /// </summary>
        private void OnContactPropertyDefinitionsDeleteConfirmOperationCompleted(object arg) {
            // A null event means no listener, and the result is discarded.
            if ((this.ContactPropertyDefinitionsDeleteConfirmCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Packages the completion data as
                // ContactPropertyDefinitionsDeleteConfirmCompletedEventArgs.
                this.ContactPropertyDefinitionsDeleteConfirmCompleted(this, new ContactPropertyDefinitionsDeleteConfirmCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/ContactPropertyDefinitionsGetAgentSettings", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("property", IsNullable=false)]
        public ContactPropertyDefinitionsList[] ContactPropertyDefinitionsGetAgentSettings() {
            // Takes no arguments, so unlike the interaction property and auto response lists it
            // carries no segment ID; an empty array is passed.
            object[] results = this.Invoke("ContactPropertyDefinitionsGetAgentSettings", new object[0]);
            // Array items are read from "property" elements, as the XmlArrayItem attribute on the
            // return declares.
            return ((ContactPropertyDefinitionsList[])(results[0]));
        }
        
        /// <remarks/>
        public void ContactPropertyDefinitionsGetAgentSettingsAsync() {
            // Forwards with a null userState.
            this.ContactPropertyDefinitionsGetAgentSettingsAsync(null);
        }
        
        /// <remarks/>
        public void ContactPropertyDefinitionsGetAgentSettingsAsync(object userState) {
            // Creates the completion delegate on first use and keeps it for later calls.
            if ((this.ContactPropertyDefinitionsGetAgentSettingsOperationCompleted == null)) {
                this.ContactPropertyDefinitionsGetAgentSettingsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnContactPropertyDefinitionsGetAgentSettingsOperationCompleted);
            }
            // Starts the parameterless request; completion goes to
            // OnContactPropertyDefinitionsGetAgentSettingsOperationCompleted.
            this.InvokeAsync("ContactPropertyDefinitionsGetAgentSettings", new object[0], this.ContactPropertyDefinitionsGetAgentSettingsOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion handler for ContactPropertyDefinitionsGetAgentSettings.
        /// </summary>
        private void OnContactPropertyDefinitionsGetAgentSettingsOperationCompleted(object arg) {
            // Skips raising the event when no handler is attached.
            if ((this.ContactPropertyDefinitionsGetAgentSettingsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The typed event args wrap Results, whose index 0 is the
                // ContactPropertyDefinitionsList array.
                this.ContactPropertyDefinitionsGetAgentSettingsCompleted(this, new ContactPropertyDefinitionsGetAgentSettingsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/InteractionPropertyDefinitionsGetAll", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("property", IsNullable=false)]
        public InteractionPropertyDefinitionsList[] InteractionPropertyDefinitionsGetAll(string segmentID) {
            // The segment ID is the sole argument and selects which interaction property
            // definitions the server returns.
            object[] results = this.Invoke("InteractionPropertyDefinitionsGetAll", new object[] {
                        segmentID});
            // Items arrive as "property" elements, the same item name used by
            // ContactPropertyDefinitionsGetAgentSettings, but here each one deserializes into
            // InteractionPropertyDefinitionsList.
            return ((InteractionPropertyDefinitionsList[])(results[0]));
        }
        
        /// <remarks/>
        public void InteractionPropertyDefinitionsGetAllAsync(string segmentID) {
            // Forwards with a null userState.
            this.InteractionPropertyDefinitionsGetAllAsync(segmentID, null);
        }
        
        /// <remarks/>
        public void InteractionPropertyDefinitionsGetAllAsync(string segmentID, object userState) {
            // The interaction GetAll delegate is created once and reused by every later call.
            if ((this.InteractionPropertyDefinitionsGetAllOperationCompleted == null)) {
                this.InteractionPropertyDefinitionsGetAllOperationCompleted = new System.Threading.SendOrPostCallback(this.OnInteractionPropertyDefinitionsGetAllOperationCompleted);
            }
            // Segment ID is sent as the single wrapped parameter; the reply is routed through the
            // cached callback.
            this.InvokeAsync("InteractionPropertyDefinitionsGetAll", new object[] {
                        segmentID}, this.InteractionPropertyDefinitionsGetAllOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion handler for InteractionPropertyDefinitionsGetAll.
        /// </summary>
        private void OnInteractionPropertyDefinitionsGetAllOperationCompleted(object arg) {
            // Drops the result when no subscriber is attached.
            if ((this.InteractionPropertyDefinitionsGetAllCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Forwards all four completion values in
                // InteractionPropertyDefinitionsGetAllCompletedEventArgs.
                this.InteractionPropertyDefinitionsGetAllCompleted(this, new InteractionPropertyDefinitionsGetAllCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/InteractionPropertyDefinitionsGetByID", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public InteractionPropertyDefinitionsGetByIDResult InteractionPropertyDefinitionsGetByID(string detailID) {
            // The parameter is named detailID rather than propertyID, yet the value returned here
            // is the type that InteractionPropertyDefinitionsModify accepts alongside a
            // propertyID.
            object[] results = this.Invoke("InteractionPropertyDefinitionsGetByID", new object[] {
                        detailID});
            // Casts index 0 to InteractionPropertyDefinitionsGetByIDResult.
            return ((InteractionPropertyDefinitionsGetByIDResult)(results[0]));
        }
        
        /// <remarks/>
        public void InteractionPropertyDefinitionsGetByIDAsync(string detailID) {
            // Forwards with a null userState.
            this.InteractionPropertyDefinitionsGetByIDAsync(detailID, null);
        }
        
        /// <remarks/>
        public void InteractionPropertyDefinitionsGetByIDAsync(string detailID, object userState) {
            // Lazily creates the completion delegate for this operation.
            if ((this.InteractionPropertyDefinitionsGetByIDOperationCompleted == null)) {
                this.InteractionPropertyDefinitionsGetByIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnInteractionPropertyDefinitionsGetByIDOperationCompleted);
            }
            // Sends detailID asynchronously; userState returns unchanged in the completed event.
            this.InvokeAsync("InteractionPropertyDefinitionsGetByID", new object[] {
                        detailID}, this.InteractionPropertyDefinitionsGetByIDOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion handler for InteractionPropertyDefinitionsGetByID.
        /// </summary>
        private void OnInteractionPropertyDefinitionsGetByIDOperationCompleted(object arg) {
            // Without subscribers the fetched definition is discarded.
            if ((this.InteractionPropertyDefinitionsGetByIDCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Typed event args give subscribers the
                // InteractionPropertyDefinitionsGetByIDResult without a manual cast.
                this.InteractionPropertyDefinitionsGetByIDCompleted(this, new InteractionPropertyDefinitionsGetByIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/InteractionPropertyDefinitionsModify", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public BoolWithErrorsResult InteractionPropertyDefinitionsModify(string propertyID, InteractionPropertyDefinitionsGetByIDResult details) {
            // Sends the property ID and the details object as two wrapped parameters. The details
            // type matches what InteractionPropertyDefinitionsGetByID returns, so a fetched object
            // can be edited and passed back.
            object[] results = this.Invoke("InteractionPropertyDefinitionsModify", new object[] {
                        propertyID,
                        details});
            // Returns the shared BoolWithErrorsResult type.
            return ((BoolWithErrorsResult)(results[0]));
        }
        
        /// <remarks/>
        public void InteractionPropertyDefinitionsModifyAsync(string propertyID, InteractionPropertyDefinitionsGetByIDResult details) {
            // Forwards with a null userState.
            this.InteractionPropertyDefinitionsModifyAsync(propertyID, details, null);
        }
        
        /// <remarks/>
        public void InteractionPropertyDefinitionsModifyAsync(string propertyID, InteractionPropertyDefinitionsGetByIDResult details, object userState) {
            // Creates and caches the Modify completion delegate on first use.
            if ((this.InteractionPropertyDefinitionsModifyOperationCompleted == null)) {
                this.InteractionPropertyDefinitionsModifyOperationCompleted = new System.Threading.SendOrPostCallback(this.OnInteractionPropertyDefinitionsModifyOperationCompleted);
            }
            // The argument order must match the blocking InteractionPropertyDefinitionsModify
            // signature, since binding is by position.
            this.InvokeAsync("InteractionPropertyDefinitionsModify", new object[] {
                        propertyID,
                        details}, this.InteractionPropertyDefinitionsModifyOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion handler for InteractionPropertyDefinitionsModify.
        /// </summary>
        private void OnInteractionPropertyDefinitionsModifyOperationCompleted(object arg) {
            // Returns without action when nobody is listening.
            if ((this.InteractionPropertyDefinitionsModifyCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps the completion data in
                // InteractionPropertyDefinitionsModifyCompletedEventArgs.
                this.InteractionPropertyDefinitionsModifyCompleted(this, new InteractionPropertyDefinitionsModifyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/InteractionPropertyDefinitionsAdd", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public BoolWithErrorsResult InteractionPropertyDefinitionsAdd(string propertyName, string segmentID) {
            // Like the contact Add, only a name and a segment ID are sent to create an interaction
            // property definition.
            object[] results = this.Invoke("InteractionPropertyDefinitionsAdd", new object[] {
                        propertyName,
                        segmentID});
            // The BoolWithErrorsResult at index 0 is returned.
            return ((BoolWithErrorsResult)(results[0]));
        }
        
        /// <remarks/>
        public void InteractionPropertyDefinitionsAddAsync(string propertyName, string segmentID) {
            // Forwards with a null userState.
            this.InteractionPropertyDefinitionsAddAsync(propertyName, segmentID, null);
        }
        
        /// <remarks/>
        public void InteractionPropertyDefinitionsAddAsync(string propertyName, string segmentID, object userState) {
            // The delegate is created once per proxy and reused for every later call.
            if ((this.InteractionPropertyDefinitionsAddOperationCompleted == null)) {
                this.InteractionPropertyDefinitionsAddOperationCompleted = new System.Threading.SendOrPostCallback(this.OnInteractionPropertyDefinitionsAddOperationCompleted);
            }
            // Name and segment ID are sent in signature order; completion comes through the cached
            // callback.
            this.InvokeAsync("InteractionPropertyDefinitionsAdd", new object[] {
                        propertyName,
                        segmentID}, this.InteractionPropertyDefinitionsAddOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion handler for InteractionPropertyDefinitionsAdd.
        /// </summary>
        private void OnInteractionPropertyDefinitionsAddOperationCompleted(object arg) {
            // A missing subscriber means the Add outcome goes unreported.
            if ((this.InteractionPropertyDefinitionsAddCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Forwards Results, Error, Cancelled and UserState unchanged.
                this.InteractionPropertyDefinitionsAddCompleted(this, new InteractionPropertyDefinitionsAddCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/InteractionPropertyDefinitionsDeleteEffect", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public InteractionPropertyDefinitionsDeleteEffectResult InteractionPropertyDefinitionsDeleteEffect(string propertyID) {
            // Requests an InteractionPropertyDefinitionsDeleteEffectResult for one property ID,
            // separate from the confirm call that follows it in this class.
            object[] results = this.Invoke("InteractionPropertyDefinitionsDeleteEffect", new object[] {
                        propertyID});
            // Casts the reply to InteractionPropertyDefinitionsDeleteEffectResult.
            return ((InteractionPropertyDefinitionsDeleteEffectResult)(results[0]));
        }
        
        /// <remarks/>
        public void InteractionPropertyDefinitionsDeleteEffectAsync(string propertyID) {
            // Forwards with a null userState.
            this.InteractionPropertyDefinitionsDeleteEffectAsync(propertyID, null);
        }
        
        /// <remarks/>
        public void InteractionPropertyDefinitionsDeleteEffectAsync(string propertyID, object userState) {
            // Lazily builds the DeleteEffect completion delegate.
            if ((this.InteractionPropertyDefinitionsDeleteEffectOperationCompleted == null)) {
                this.InteractionPropertyDefinitionsDeleteEffectOperationCompleted = new System.Threading.SendOrPostCallback(this.OnInteractionPropertyDefinitionsDeleteEffectOperationCompleted);
            }
            // Sends the property ID asynchronously through the cached callback.
            this.InvokeAsync("InteractionPropertyDefinitionsDeleteEffect", new object[] {
                        propertyID}, this.InteractionPropertyDefinitionsDeleteEffectOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion handler for InteractionPropertyDefinitionsDeleteEffect.
        /// </summary>
        private void OnInteractionPropertyDefinitionsDeleteEffectOperationCompleted(object arg) {
            // Skips the event when no handler is attached.
            if ((this.InteractionPropertyDefinitionsDeleteEffectCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Typed event args carry the DeleteEffect result plus the error and cancellation
                // state.
                this.InteractionPropertyDefinitionsDeleteEffectCompleted(this, new InteractionPropertyDefinitionsDeleteEffectCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/InteractionPropertyDefinitionsDeleteConfirm", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public BoolWithErrorsResult InteractionPropertyDefinitionsDeleteConfirm(string propertyID) {
            // Like the contact version, this takes only the property ID, and the client does not
            // check that DeleteEffect ran first.
            object[] results = this.Invoke("InteractionPropertyDefinitionsDeleteConfirm", new object[] {
                        propertyID});
            // Returns the shared BoolWithErrorsResult type.
            return ((BoolWithErrorsResult)(results[0]));
        }
        
        /// <remarks/>
        public void InteractionPropertyDefinitionsDeleteConfirmAsync(string propertyID) {
            // Forwards with a null userState.
            this.InteractionPropertyDefinitionsDeleteConfirmAsync(propertyID, null);
        }
        
        /// <remarks/>
        public void InteractionPropertyDefinitionsDeleteConfirmAsync(string propertyID, object userState) {
            // Creates the completion delegate on first use.
            if ((this.InteractionPropertyDefinitionsDeleteConfirmOperationCompleted == null)) {
                this.InteractionPropertyDefinitionsDeleteConfirmOperationCompleted = new System.Threading.SendOrPostCallback(this.OnInteractionPropertyDefinitionsDeleteConfirmOperationCompleted);
            }
            // Issues the confirm request without blocking; the result arrives in the completed
            // event.
            this.InvokeAsync("InteractionPropertyDefinitionsDeleteConfirm", new object[] {
                        propertyID}, this.InteractionPropertyDefinitionsDeleteConfirmOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion handler for InteractionPropertyDefinitionsDeleteConfirm.
        /// </summary>
        private void OnInteractionPropertyDefinitionsDeleteConfirmOperationCompleted(object arg) {
            // Drops the result when no subscriber exists.
            if ((this.InteractionPropertyDefinitionsDeleteConfirmCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Packages the completion data as
                // InteractionPropertyDefinitionsDeleteConfirmCompletedEventArgs.
                this.InteractionPropertyDefinitionsDeleteConfirmCompleted(this, new InteractionPropertyDefinitionsDeleteConfirmCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedHostAddressValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionIDValue")]
        [System.Web.Services.Protocols.SoapHeaderAttribute("UserSpecifiedDomainURLValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://zendatra.com/iService/AutoResponsesGetAll", RequestNamespace="http://zendatra.com/iService", ResponseNamespace="http://zendatra.com/iService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("response", IsNullable=false)]
        public AutoResponsesList[] AutoResponsesGetAll(string segmentID) {
            // Lists auto responses for one segment ID, which is sent as the only wrapped
            // parameter.
            object[] results = this.Invoke("AutoResponsesGetAll", new object[] {
                        segmentID});
            // Items are read from "response" elements, as the XmlArrayItem attribute on the return
            // declares, and cast to an AutoResponsesList array.
            return ((AutoResponsesList[])(results[0]));
        }
        
        /// <remarks/>
        public void AutoResponsesGetAllAsync(string segmentID) {
            // Forwards with a null userState.
            this.AutoResponsesGetAllAsync(segmentID, null);
        }
        
        /// <remarks/>
        public void AutoResponsesGetAllAsync(string segmentID, object userState) {
            // Creates and caches the completion delegate, bound to
            // OnAutoResponsesGetAllOperationCompleted, on first use.
            if ((this.AutoResponsesGetAllOperationCompleted == null)) {
                this.AutoResponsesGetAllOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAutoResponsesGetAllOperationCompleted);
            }
            // Starts the request asynchronously; the segment ID and userState are passed through
            // and the reply is routed to the cached callback.
            this.InvokeAsync("AutoResponsesGetAll", new object[] {
                        segmentID}, this.AutoResponsesGetAllOperationCompleted, userState);
        }
    }
}
