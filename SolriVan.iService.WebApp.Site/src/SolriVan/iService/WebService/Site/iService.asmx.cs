/*
 * Exposes an ASMX SOAP endpoint whose web methods each build a fresh service object from the
 * SolriVan.iService.WebService.Services namespaces and return that object's result unchanged.
 * Every call passes the same four things to the service constructor: the host from Host(), this
 * instance as the session owner, the client address from Address(), and a log path made by
 * appending a dot, a name and ".log" to the physical path of iService.asmx. Before a method body
 * runs, ASP.NET binds the SOAP headers into the public fields: sessionID carries the caller's
 * session, and the two userSpecified headers, when sent with a value, replace the host and address
 * the request itself would give. ASP.NET creates a new instance of this class for each request, so
 * these fields hold only the current call's state, and nothing is kept between calls here. No web
 * method validates or transforms its arguments; IDs, paging numbers, flags and detail objects
 * reach the services exactly as deserialized.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using SolriVan.iService.WebService.Services;
using SolriVan.iService.WebService.Services.Login;
using static SolriVan.Shared.iService.Objects.Contacts;
using Sample;
using SolriVan.Shared.iService.Objects;
using static SolriVan.Shared.iService.Objects.Contact;
using static SolriVan.Shared.iService.Objects.ContactPropertyDefinitions;
using static SolriVan.Shared.iService.Objects.AutoResponses;
using static SolriVan.Shared.iService.Objects.ContactTypes;
using static SolriVan.Shared.iService.Objects.ActionSteps.MessageQueue;
using static SolriVan.Shared.iService.Objects.MassMailingList;
using static SolriVan.Shared.iService.Objects.MassMailingCampaign;
using static SolriVan.Shared.iService.Objects.MassMailingMailing;
using static SolriVan.Shared.iService.Objects.Filters;
using static SolriVan.Shared.iService.Objects.Segments;
using static SolriVan.Shared.iService.Objects.Skills;
using static SolriVan.Shared.iService.Objects.FormMaker.AdminSmtpOut;
using static SolriVan.Shared.iService.Objects.FormMaker.MessageQueueSearch;
using static SolriVan.Shared.iService.Objects.Forms;
using static SolriVan.Shared.iService.Objects.MessageSearch;
using static SolriVan.Shared.iService.Objects.Lists;
using static SolriVan.Shared.iService.Objects.Agents;
using static SolriVan.Shared.iService.Objects.Topics;
using static SolriVan.Shared.iService.Objects.ServiceLevels;
using static SolriVan.Shared.iService.Objects.Departments;
using static SolriVan.Shared.iService.Objects.InteractionPropertyDefinitions;
using SolriVan.Shared.iService.Objects.MyAccount;
using static SolriVan.Shared.iService.Objects.Mailboxes;
using static SolriVan.Shared.iService.Objects.FindAnswers;
using SolriVan.Shared.iService.Objects.AgentEmail;
using static SolriVan.Shared.iService.Objects.Alerts;
using static SolriVan.Shared.iService.Objects.Search;
using static SolriVan.Shared.iService.Objects.MyQueue;
using static SolriVan.Shared.iService.Objects.Properties;
using SolriVan.iService.WebService.Services.CustomerInfo;
using SolriVan.iService.WebService.Services.ForwardExternal;
using SolriVan.iService.WebService.Services.FindAnswers;
using SolriVan.iService.WebService.Services.InteractionHistory;
using SolriVan.iService.WebService.Services.MailProcessor;
using SolriVan.iService.WebService.Services.MassMailing;
using SolriVan.iService.WebService.Services.SmtpOut;
using SolriVan.iService.WebService.Services.MessageQueue;
using SolriVan.iService.WebService.Services.MessageSearch;
using SolriVan.iService.WebService.Services.MessageQueueSupervise;
using SolriVan.iService.WebService.Services.MyAccount;
using static SolriVan.Shared.iService.Objects.StockResponses;

namespace SolriVan.iService.WebService.Site
{
    /// <summary>
    /// Declaring WS-I Basic Profile 1.1 conformance makes ASP.NET check the generated WSDL, and
    /// that check does not allow two operations with the same name, so each web method here carries
    /// a distinct name even where two of them reach one overloaded service method
    /// (CustomerInfoSearch, MessageSearchSearch). ToolboxItem(false) keeps the class out of the
    /// designer toolbox. The class implements ISessionOwner through the Session property, and that
    /// is how each service object handed "this" reads and writes the session.
    /// </summary>
    [WebService(Namespace = "http://zendatra.com/iService")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [ToolboxItem(false)]
    public class iService: System.Web.Services.WebService , ISessionOwner
    {
        /// <summary>
        /// Filled from the incoming sessionID header on methods that declare it In (the default) or
        /// InOut, and serialized into the response on the Out and InOut methods (LoginContact,
        /// LoginRegister, FormsSubmit). When a request omits the header on an In method, the field
        /// stays null. It must stay public, because SoapHeaderAttribute binds to a public member by
        /// the name given in its constructor.
        /// </summary>
        public SessionID sessionID;
        /// <summary>
        /// this is a hidden argument that allows the caller to override the host name that we would ordinarily use
        /// </summary>
        public UserSpecifiedDomainURL userSpecifiedDomainURL;
        /// <summary>
        /// Input-only header that, when present with a non-null address, replaces the request's own
        /// client address in Address(). Like the domain header it is declared In on every method,
        /// so it is never echoed back to the caller.
        /// </summary>
        public UserSpecifiedHostAddress userSpecifiedHostAddress;
        
        #region ISessionOwner Members

        /// <summary>
        /// Satisfies ISessionOwner by reading and writing the same sessionID field the SOAP header
        /// binds to, so a service object constructed with this instance sees the session the client
        /// sent and can replace it for the rest of the request.
        /// </summary>
        public SessionID Session
        {
            // Returns the field directly; on Out-only methods that is null until a service assigns
            // it, because the incoming header is not read there.
            get { return sessionID; }
            // A value assigned here reaches the client only on methods whose sessionID header
            // direction includes Out; on the many In-only methods the new value is used for the
            // rest of the request but is not serialized into the response.
            set
            {
                // No check is made on the assigned value, so whatever the service stores replaces
                // the header-bound value outright.
                sessionID = value;
            }
        }

        /// <summary>
        /// Resolves the host name handed to every service constructor. The caller-supplied URL wins
        /// only when both the header object and its url are non-null: a header carrying a url
        /// returns that string verbatim, while a header sent with no url, or no header at all,
        /// falls through to the proxy helper.
        /// </summary>
        private string Host()
        {
            // Both null checks are needed: the header object itself is null when the client did
            // not send it, and its url can be null when it did.
            if (userSpecifiedDomainURL != null && userSpecifiedDomainURL.url != null)
                return userSpecifiedDomainURL.url;
            // The request URL and the full header collection both go to Sample.Proxy.RequestHost;
            // which of them it uses to pick the host is decided there.
            return Sample.Proxy.RequestHost(Context.Request.Url, Context.Request.Headers);
        }

        /// <summary>
        /// Same override pattern as Host(): a non-null address from the header is returned as is,
        /// otherwise the address of the connected client.
        /// </summary>
        private string Address()
        {
            // As with the domain header, the header object and its address field are checked
            // separately so a header sent without an address falls back to the request.
            if (userSpecifiedHostAddress != null && userSpecifiedHostAddress.address != null)
                return userSpecifiedHostAddress.address;
            // UserHostAddress is the address of the peer that opened the connection, so behind a
            // reverse proxy it is the proxy's address unless the header override is sent.
            return Context.Request.UserHostAddress;
        }


        #endregion
        
        /// <summary>
        /// sessionID is Out only here, so any session header the client sends is ignored and the
        /// field starts null; whatever the Login service stores through Session during the call is
        /// serialized back with the LoginContactResult.
        /// </summary>
        [WebMethod, SoapHeader("sessionID", Direction = SoapHeaderDirection.Out), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public LoginContactResult LoginContact(string contactEmail, string givenPassword)
        {
            // Log path example: if iService.asmx maps to physical path P, entries for this call go
            // to P followed by ".LoginContact.log", so each entry point normally writes its own
            // file beside the .asmx file.
            return new Services.Login.Login(Host(), this, Address(), Server.MapPath("iService.asmx") + ".LoginContact.log").LoginContact(contactEmail, givenPassword);
        }

        /// <summary>
        /// The header is In only: the session checked comes from the client, and any change the
        /// Login service makes through Session is not returned in the response.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public LoginLoggedInResult LoginLoggedIn()
        {
            // Takes no arguments, so the outcome rests on the sessionID header together with the
            // host and address resolved for this request.
            return new Services.Login.Login(Host(), this, Address(), Server.MapPath("iService.asmx") + ".LoginLoggedIn.log").LoginLoggedIn();
        }

        /// <summary>
        /// Returns a plain bool rather than BoolWithErrorsResult, and with sessionID In only the
        /// response never carries a replacement session header; the client keeps whatever value it
        /// sent.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public bool LoginLogout()
        {
            // A new Login service is built for this call just as for LoginContact, so no state
            // carries over from an earlier login on the same connection.
            return new Services.Login.Login(Host(), this, Address(), Server.MapPath("iService.asmx") + ".LoginLogout.log").LoginLogout();
        }

        /// <summary>
        /// Out-only sessionID, as in LoginContact, so a registration that sets Session through the
        /// Login service hands the resulting session back together with the BoolWithErrorsResult.
        /// </summary>
        [WebMethod, SoapHeader("sessionID", Direction = SoapHeaderDirection.Out), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public BoolWithErrorsResult LoginRegister(StringTable<string>.KeyValue[] inputs)
        {
            // The flat KeyValue array, a shape SOAP can carry, is wrapped in a StringTable before
            // the Login service sees it; the array reference is passed to the StringTable
            // constructor exactly as received.
            return new Services.Login.Login(Host(), this, Address(), Server.MapPath("iService.asmx") + ".LoginRegister.log").LoginRegister(new StringTable<string>(inputs));
        }

        /// <summary>
        /// Reads sessionID In only; loginEmailAddress and linkUrl are forwarded untouched, and
        /// linkUrl is a separate caller string, not combined here with the value from Host().
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public BoolWithErrorsResult PasswordRe_setSubmit(string loginEmailAddress, string linkUrl)
        {
            // The Login service also receives the resolved host and address, so an override header
            // changes what it sees for this request too.
            return new Services.Login.Login(Host(), this, Address(), Server.MapPath("iService.asmx") + ".PasswordRe_setSubmit.log").PasswordRe_setSubmit(loginEmailAddress, linkUrl);
        }

        /// <summary>
        /// confirmGuid arrives as a string and is not parsed or checked here, so a malformed value
        /// reaches the Login service unchanged and any error comes back in the
        /// BoolWithErrorsResult.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public BoolWithErrorsResult PasswordRe_setConfirm(string confirmGuid, string newPassword)
        {
            // newPassword is passed in clear form to the service method; nothing in this class
            // inspects or logs it.
            return new Services.Login.Login(Host(), this, Address(), Server.MapPath("iService.asmx") + ".PasswordRe_setConfirm.log").PasswordRe_setConfirm(confirmGuid, newPassword);
        }

        /// <summary>
        /// The result type is written with its full namespace because the AccessRights service
        /// namespace is not among the using directives; the call takes nothing beyond the session
        /// and request context.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public SolriVan.iService.WebService.Services.AccessRights.AccessRightsGetAllResult AccessRightsGetAll()
        {
            // Log entries go to the file ending ".AccessRightsGetAll.log" next to iService.asmx.
            return new SolriVan.iService.WebService.Services.AccessRights.AccessRights(Host(), this, Address(), Server.MapPath("iService.asmx") + ".AccessRightsGetAll.log").AccessRightsGetAll();
        }

        /// <summary>
        /// ContactTypesGetAllResult is also the type AgentsGetAgentTypes returns, so both lists
        /// reach clients in one shape even though they come from different service classes.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public SolriVan.iService.WebService.Services.ContactTypes.ContactTypesGetAllResult ContactTypesGetAll()
        {
            return new SolriVan.iService.WebService.Services.ContactTypes.ContactTypes(Host(), this, Address(), Server.MapPath("iService.asmx") + ".ContactTypesGetAll.log").ContactTypesGetAll();
        }

        /// <summary>
        /// The ContactTypesGetByIDResult returned here is the same type ContactTypesModify takes as
        /// details, so a client can edit the fetched object and send it back with its
        /// contactTypeID.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public ContactTypesGetByIDResult ContactTypesGetByID(string contactTypeID)
        {
            return new SolriVan.iService.WebService.Services.ContactTypes.ContactTypes(Host(), this, Address(), Server.MapPath("iService.asmx") + ".ContactTypesGetByID.log").ContactTypesGetByID(contactTypeID);
        }

        /// <summary>
        /// Only typeName is accepted, so every other field of a new contact type can be set only
        /// through ContactTypesModify, which needs the type's ID.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public BoolWithErrorsResult ContactTypesAdd(string typeName)
        {
            return new SolriVan.iService.WebService.Services.ContactTypes.ContactTypes(Host(), this, Address(), Server.MapPath("iService.asmx") + ".ContactTypesAdd.log").ContactTypesAdd(typeName);
        }

        /// <summary>
        /// The ID travels separately from details, so which record changes is decided by
        /// contactTypeID as passed; this layer does not compare it with anything inside details.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public BoolWithErrorsResult ContactTypesModify(string contactTypeID, ContactTypesGetByIDResult details)
        {
            return new SolriVan.iService.WebService.Services.ContactTypes.ContactTypes(Host(), this, Address(), Server.MapPath("iService.asmx") + ".ContactTypesModify.log").ContactTypesModify(contactTypeID, details);
        }

        /// <summary>
        /// Segment IDs from this list are what many other calls take as a parameter named
        /// segmentID: contact and interaction property definitions, auto responses, topics,
        /// filters, filter groups and mailboxes, plus the segmentIDs list of ContactsMembership.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public SolriVan.iService.WebService.Services.Segments.SegmentsGetAllResult SegmentsGetAll()
        {
            return new SolriVan.iService.WebService.Services.Segments.Segments(Host(), this, Address(), Server.MapPath("iService.asmx") + ".SegmentsGetAll.log").SegmentsGetAll();
        }

        /// <summary>
        /// segmentID is forwarded unchanged to the Segments service; an empty or unknown ID is
        /// handled there, not in this class.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public SegmentsGetByIDResult SegmentsGetByID(string segmentID)
        {
            return new SolriVan.iService.WebService.Services.Segments.Segments(Host(), this, Address(), Server.MapPath("iService.asmx") + ".SegmentsGetByID.log").SegmentsGetByID(segmentID);
        }

        /// <summary>
        /// Goes through the Websites service yet returns TopicsGetAllResult, the type TopicsGetAll
        /// returns, so clients can read both lists with one model; unlike TopicsGetAll it takes no
        /// segmentID or includeDeleted argument.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public TopicsGetAllResult WebsitesGetAllTopics()
        {
            return new SolriVan.iService.WebService.Services.Websites.Websites(Host(), this, Address(), Server.MapPath("iService.asmx") + ".WebsitesGetAllTopics.log").WebsitesGetAllTopics();
        }

        /// <summary>
        /// SkillsGetAllResult is shared with TopicsGetSkills, which reaches the same shape through
        /// the Topics service instead.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public SolriVan.iService.WebService.Services.Skills.SkillsGetAllResult SkillsGetAll()
        {
            return new SolriVan.iService.WebService.Services.Skills.Skills(Host(), this, Address(), Server.MapPath("iService.asmx") + ".SkillsGetAll.log").SkillsGetAll();
        }

        /// <summary>
        /// Only skillName is accepted; other settings of a new skill need SkillsModify with the
        /// skill's ID.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public BoolWithErrorsResult SkillsAdd(string skillName)
        {
            return new SolriVan.iService.WebService.Services.Skills.Skills(Host(), this, Address(), Server.MapPath("iService.asmx") + ".SkillsAdd.log").SkillsAdd(skillName);
        }

        /// <summary>
        /// Returns the same SkillsGetByIDResult type SkillsModify accepts as details.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public SkillsGetByIDResult SkillsGetByID(string skillID)
        {
            return new SolriVan.iService.WebService.Services.Skills.Skills(Host(), this, Address(), Server.MapPath("iService.asmx") + ".SkillsGetByID.log").SkillsGetByID(skillID);
        }

        /// <summary>
        /// Returns interaction property definitions through the Skills service, with addDescription
        /// passed straight through; InteractionPropertyDefinitionsGetAll and
        /// TopicsGetPropertyDefinitionList return the same
        /// InteractionPropertyDefinitionsGetAllResult type.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public InteractionPropertyDefinitionsGetAllResult SkillsGetProperties(bool addDescription)
        {
            return new SolriVan.iService.WebService.Services.Skills.Skills(Host(), this, Address(), Server.MapPath("iService.asmx") + ".SkillsGetProperties.log").SkillsGetProperties(addDescription);
        }

        /// <summary>
        /// skillID selects the record and details is forwarded as the serializer built it, so any
        /// field the client left out of the XML arrives holding whatever the type's constructor
        /// set.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public BoolWithErrorsResult SkillsModify(string skillID, SkillsGetByIDResult details)
        {
            return new SolriVan.iService.WebService.Services.Skills.Skills(Host(), this, Address(), Server.MapPath("iService.asmx") + ".SkillsModify.log").SkillsModify(skillID, details);
        }

        /// <summary>
        /// Returns a dedicated SkillsDeleteEffectResult rather than a bool and takes the same
        /// skillID as SkillsDeleteConfirm; this class forwards each call on its own and does not
        /// make one depend on the other.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public SkillsDeleteEffectResult SkillsDeleteEffect(string skillID)
        {
            return new SolriVan.iService.WebService.Services.Skills.Skills(Host(), this, Address(), Server.MapPath("iService.asmx") + ".SkillsDeleteEffect.log").SkillsDeleteEffect(skillID);
        }

        /// <summary>
        /// Reports through BoolWithErrorsResult like the other write calls, keyed by the same
        /// skillID that SkillsDeleteEffect accepts.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public BoolWithErrorsResult SkillsDeleteConfirm(string skillID)
        {
            return new SolriVan.iService.WebService.Services.Skills.Skills(Host(), this, Address(), Server.MapPath("iService.asmx") + ".SkillsDeleteConfirm.log").SkillsDeleteConfirm(skillID);
        }

        /// <summary>
        /// Takes no segment or filter argument; only the session header and request context reach
        /// the AdditionalDetails service.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public AdditionalDetailsGetAllResult AdditionalDetailsGetAll()
        {
            return new SolriVan.iService.WebService.Services.AdditionalDetails.AdditionalDetails(Host(), this, Address(), Server.MapPath("iService.asmx") + ".AdditionalDetailsGetAll.log").AdditionalDetailsGetAll();
        }

        /// <summary>
        /// AdditionalDetailsGetByIDResult is also the details type AdditionalDetailsModify takes,
        /// so a fetch, edit and send-back round trip needs no conversion.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public AdditionalDetailsGetByIDResult AdditionalDetailsGetByID(string detailID)
        {
            return new SolriVan.iService.WebService.Services.AdditionalDetails.AdditionalDetails(Host(), this, Address(), Server.MapPath("iService.asmx") + ".AdditionalDetailsGetByID.log").AdditionalDetailsGetByID(detailID);
        }

        /// <summary>
        /// detailID and details reach the service in the same order the web method receives them.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public BoolWithErrorsResult AdditionalDetailsModify(string detailID, AdditionalDetailsGetByIDResult details)
        {
            return new SolriVan.iService.WebService.Services.AdditionalDetails.AdditionalDetails(Host(), this, Address(), Server.MapPath("iService.asmx") + ".AdditionalDetailsModify.log").AdditionalDetailsModify(detailID, details);
        }

        /// <summary>
        /// A new additional detail is created from detailName alone; unlike the property definition
        /// Add calls, no segmentID is involved.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public BoolWithErrorsResult AdditionalDetailsAdd(string detailName)
        {
            return new SolriVan.iService.WebService.Services.AdditionalDetails.AdditionalDetails(Host(), this, Address(), Server.MapPath("iService.asmx") + ".AdditionalDetailsAdd.log").AdditionalDetailsAdd(detailName);
        }

        /// <summary>
        /// Scoped by segmentID; ContactPropertyDefinitionsGetAgentSettings and
        /// ServiceLevelsGetContactProperties return the same result type without taking one.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public ContactPropertyDefinitionsGetAllResult ContactPropertyDefinitionsGetAll(string segmentID)
        {
            return new SolriVan.iService.WebService.Services.ContactPropertyDefinitions.ContactPropertyDefinitions(Host(), this, Address(), Server.MapPath("iService.asmx") + ".ContactPropertyDefinitionsGetAll.log").ContactPropertyDefinitionsGetAll(segmentID);
        }

        /// <summary>
        /// The result type here is also the details type ContactPropertyDefinitionsModify accepts.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public ContactPropertyDefinitionsGetByIDResult ContactPropertyDefinitionsGetByID(string propertyID)
        {
            return new SolriVan.iService.WebService.Services.ContactPropertyDefinitions.ContactPropertyDefinitions(Host(), this, Address(), Server.MapPath("iService.asmx") + ".ContactPropertyDefinitionsGetByID.log").ContactPropertyDefinitionsGetByID(propertyID);
        }

        /// <summary>
        /// propertyID selects which definition changes; details carries the GetByID shape back to
        /// the service.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public BoolWithErrorsResult ContactPropertyDefinitionsModify(string propertyID, ContactPropertyDefinitionsGetByIDResult details)
        {
            return new SolriVan.iService.WebService.Services.ContactPropertyDefinitions.ContactPropertyDefinitions(Host(), this, Address(), Server.MapPath("iService.asmx") + ".PropertyDefinitionsModify.log").ContactPropertyDefinitionsModify(propertyID, details);
        }

        /// <summary>
        /// Unlike AdditionalDetailsAdd, a new contact property definition is created with a
        /// segmentID as well as a name.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public BoolWithErrorsResult ContactPropertyDefinitionsAdd(string propertyName, string segmentID)
        {
            return new SolriVan.iService.WebService.Services.ContactPropertyDefinitions.ContactPropertyDefinitions(Host(), this, Address(), Server.MapPath("iService.asmx") + ".ContactPropertyDefinitionsAdd.log").ContactPropertyDefinitionsAdd(propertyName, segmentID);
        }

        /// <summary>
        /// Parameterless call whose result type is qualified by the ContactPropertyDefinitions
        /// service namespace, since that namespace is not imported.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public SolriVan.iService.WebService.Services.ContactPropertyDefinitions.ContactPropertyDefinitionsValueTypesResult ContactPropertyDefinitionsValueTypes()
        {
            return new SolriVan.iService.WebService.Services.ContactPropertyDefinitions.ContactPropertyDefinitions(Host(), this, Address(), Server.MapPath("iService.asmx") + ".ContactPropertyDefinitionsValueTypes.log").ContactPropertyDefinitionsValueTypes();
        }

        /// <summary>
        /// Returns a dedicated delete-effect result for propertyID; the matching
        /// ContactPropertyDefinitionsDeleteConfirm takes the same key.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public ContactPropertyDefinitionsDeleteEffectResult ContactPropertyDefinitionsDeleteEffect(string propertyID)
        {
            return new SolriVan.iService.WebService.Services.ContactPropertyDefinitions.ContactPropertyDefinitions(Host(), this, Address(), Server.MapPath("iService.asmx") + ".ContactPropertyDefinitionsDeleteEffect.log").ContactPropertyDefinitionsDeleteEffect(propertyID);
        }

        /// <summary>
        /// Forwarded independently of ContactPropertyDefinitionsDeleteEffect; nothing here requires
        /// the effect call first.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public BoolWithErrorsResult ContactPropertyDefinitionsDeleteConfirm(string propertyID)
        {
            return new SolriVan.iService.WebService.Services.ContactPropertyDefinitions.ContactPropertyDefinitions(Host(), this, Address(), Server.MapPath("iService.asmx") + ".ContactPropertyDefinitionsDeleteConfirm.log").ContactPropertyDefinitionsDeleteConfirm(propertyID);
        }

        /// <summary>
        /// Returns the same type as ContactPropertyDefinitionsGetAll but takes no segmentID, so
        /// which definitions it includes is chosen entirely inside the service.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public ContactPropertyDefinitionsGetAllResult ContactPropertyDefinitionsGetAgentSettings()
        {
            return new SolriVan.iService.WebService.Services.ContactPropertyDefinitions.ContactPropertyDefinitions(Host(), this, Address(), Server.MapPath("iService.asmx") + ".ContactPropertyDefinitionsGetAll.log").ContactPropertyDefinitionsGetAgentSettings();
        }

        /// <summary>
        /// Mirrors ContactPropertyDefinitionsGetAll for interaction properties: a segmentID in, the
        /// shared InteractionPropertyDefinitionsGetAllResult out.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public InteractionPropertyDefinitionsGetAllResult InteractionPropertyDefinitionsGetAll(string segmentID)
        {
            return new SolriVan.iService.WebService.Services.InteractionPropertyDefinitions.InteractionPropertyDefinitions(Host(), this, Address(), Server.MapPath("iService.asmx") + ".InteractionPropertyDefinitionsGetAll.log").InteractionPropertyDefinitionsGetAll(segmentID);
        }

        /// <summary>
        /// Its parameter is named detailID, while Modify, DeleteEffect and DeleteConfirm name the
        /// same kind of key propertyID; the value is forwarded unchanged either way.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public InteractionPropertyDefinitionsGetByIDResult InteractionPropertyDefinitionsGetByID(string detailID)
        {
            return new SolriVan.iService.WebService.Services.InteractionPropertyDefinitions.InteractionPropertyDefinitions(Host(), this, Address(), Server.MapPath("iService.asmx") + ".InteractionPropertyDefinitionsGetByID.log").InteractionPropertyDefinitionsGetByID(detailID);
        }

        /// <summary>
        /// The details object has the type InteractionPropertyDefinitionsGetByID returns, keyed
        /// separately by propertyID.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public BoolWithErrorsResult InteractionPropertyDefinitionsModify(string propertyID, InteractionPropertyDefinitionsGetByIDResult details)
        {
            return new SolriVan.iService.WebService.Services.InteractionPropertyDefinitions.InteractionPropertyDefinitions(Host(), this, Address(), Server.MapPath("iService.asmx") + ".PropertyDefinitionsModify.log").InteractionPropertyDefinitionsModify(propertyID, details);
        }

        /// <summary>
        /// Like the contact variant, a new interaction property definition needs both a name and a
        /// segmentID.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public BoolWithErrorsResult InteractionPropertyDefinitionsAdd(string propertyName, string segmentID)
        {
            return new SolriVan.iService.WebService.Services.InteractionPropertyDefinitions.InteractionPropertyDefinitions(Host(), this, Address(), Server.MapPath("iService.asmx") + ".InteractionPropertyDefinitionsAdd.log").InteractionPropertyDefinitionsAdd(propertyName, segmentID);
        }

        /// <summary>
        /// Delete-effect result for one interaction property definition, keyed by propertyID.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public InteractionPropertyDefinitionsDeleteEffectResult InteractionPropertyDefinitionsDeleteEffect(string propertyID)
        {
            return new SolriVan.iService.WebService.Services.InteractionPropertyDefinitions.InteractionPropertyDefinitions(Host(), this, Address(), Server.MapPath("iService.asmx") + ".InteractionPropertyDefinitionsDeleteEffect.log").InteractionPropertyDefinitionsDeleteEffect(propertyID);
        }

        /// <summary>
        /// Confirms deletion for the same propertyID; the result is the common
        /// BoolWithErrorsResult.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public BoolWithErrorsResult InteractionPropertyDefinitionsDeleteConfirm(string propertyID)
        {
            return new SolriVan.iService.WebService.Services.InteractionPropertyDefinitions.InteractionPropertyDefinitions(Host(), this, Address(), Server.MapPath("iService.asmx") + ".InteractionPropertyDefinitionsDeleteConfirm.log").InteractionPropertyDefinitionsDeleteConfirm(propertyID);
        }

        /// <summary>
        /// Lists auto responses for segmentID; AutoResponsesFiltered, TopicsGetAutoResponsesList
        /// and TopicsGetAgentNotificationsList all return this same result type.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public SolriVan.iService.WebService.Services.AutoResponses.AutoResponsesGetAllResult AutoResponsesGetAll(string segmentID)
        {
            return new SolriVan.iService.WebService.Services.AutoResponses.AutoResponses(Host(), this, Address(), Server.MapPath("iService.asmx") + ".AutoResponsesGetAll.log").AutoResponsesGetAll(segmentID);
        }

        /// <summary>
        /// Takes an AutoResponsesFilter object from the AutoResponses service namespace instead of
        /// a bare segmentID and forwards it as deserialized.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public SolriVan.iService.WebService.Services.AutoResponses.AutoResponsesGetAllResult AutoResponsesFiltered(SolriVan.iService.WebService.Services.AutoResponses.AutoResponsesFilter filter)
        {
            return new SolriVan.iService.WebService.Services.AutoResponses.AutoResponses(Host(), this, Address(), Server.MapPath("iService.asmx") + ".AutoResponsesFiltered.log").AutoResponsesFiltered(filter);
        }

        /// <summary>
        /// AutoResponsesGetByIDResult doubles as the details argument of AutoResponsesModify.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public AutoResponsesGetByIDResult AutoResponsesGetByID(string responseID)
        {
            return new SolriVan.iService.WebService.Services.AutoResponses.AutoResponses(Host(), this, Address(), Server.MapPath("iService.asmx") + ".AutoResponsesGetByID.log").AutoResponsesGetByID(responseID);
        }

        /// <summary>
        /// responseID selects the auto response and details carries the new values, in that order.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public BoolWithErrorsResult AutoResponsesModify(string responseID,AutoResponsesGetByIDResult details)
        {
            return new SolriVan.iService.WebService.Services.AutoResponses.AutoResponses(Host(), this, Address(), Server.MapPath("iService.asmx") + ".AutoResponsesModify.log").AutoResponsesModify(responseID,details);
        }

        /// <summary>
        /// A new auto response is created from a name and a segmentID.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public BoolWithErrorsResult AutoResponsesAdd(string responseName,string segmentID)
        {
            return new SolriVan.iService.WebService.Services.AutoResponses.AutoResponses(Host(), this, Address(), Server.MapPath("iService.asmx") + ".AutoResponsesAdd.log").AutoResponsesAdd(responseName,segmentID);
        }

        /// <summary>
        /// Returns the effect of deleting responseID as AutoResponsesDeleteEffectResult.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public AutoResponsesDeleteEffectResult AutoResponsesDeleteEffect(string responseID)
        {
            return new SolriVan.iService.WebService.Services.AutoResponses.AutoResponses(Host(), this, Address(), Server.MapPath("iService.asmx") + ".AutoResponsesDeleteEffect.log").AutoResponsesDeleteEffect(responseID);
        }

        /// <summary>
        /// Deletes through the same service with the same responseID and reports through
        /// BoolWithErrorsResult.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public BoolWithErrorsResult AutoResponsesDeleteConfirm(string responseID)
        {
            return new SolriVan.iService.WebService.Services.AutoResponses.AutoResponses(Host(), this, Address(), Server.MapPath("iService.asmx") + ".AutoResponsesDeleteConfirm.log").AutoResponsesDeleteConfirm(responseID);
        }

        /// <summary>
        /// Both segmentID and includeDeleted pass through unchanged; WebsitesGetAllTopics returns
        /// the same result type without either argument.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public TopicsGetAllResult TopicsGetAll(string segmentID, bool includeDeleted)
        {
            return new SolriVan.iService.WebService.Services.Topics.Topics(Host(), this, Address(), Server.MapPath("iService.asmx") + ".TopicsGetAll.log").TopicsGetAll(segmentID, includeDeleted);
        }

        /// <summary>
        /// TopicsGetByIDResult is the details type TopicsModify accepts.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public TopicsGetByIDResult TopicsGetByID(string topicID)
        {
            return new SolriVan.iService.WebService.Services.Topics.Topics(Host(), this, Address(), Server.MapPath("iService.asmx") + ".TopicsGetByID.log").TopicsGetByID(topicID);
        }

        /// <summary>
        /// topicID selects the topic; details is forwarded as deserialized.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public BoolWithErrorsResult TopicsModify(string topicID, TopicsGetByIDResult details)
        {
            return new SolriVan.iService.WebService.Services.Topics.Topics(Host(), this, Address(), Server.MapPath("iService.asmx") + ".TopicsModify.log").TopicsModify(topicID, details);
        }

        /// <summary>
        /// The only Add here that takes a parentID, so a new topic is created under a parent given
        /// by the caller; what an empty or null parentID means is decided in the Topics service.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public BoolWithErrorsResult TopicsAdd(string topicName, string segmentID, string parentID)
        {
            return new SolriVan.iService.WebService.Services.Topics.Topics(Host(), this, Address(), Server.MapPath("iService.asmx") + ".TopicsAdd.log").TopicsAdd(topicName, segmentID, parentID);
        }

        /// <summary>
        /// Keyed by topicID rather than a segment, and returns the same interaction property
        /// definition list type as InteractionPropertyDefinitionsGetAll.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public InteractionPropertyDefinitionsGetAllResult TopicsGetPropertyDefinitionList(string topicID)
        {
            return new SolriVan.iService.WebService.Services.Topics.Topics(Host(), this, Address(), Server.MapPath("iService.asmx") + ".TopicsGetPropertyDefinitionList.log").TopicsGetPropertyDefinitionList(topicID);
        }

        /// <summary>
        /// Reaches auto responses through the Topics service, returning the AutoResponses result
        /// type for segmentID.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public SolriVan.iService.WebService.Services.AutoResponses.AutoResponsesGetAllResult TopicsGetAutoResponsesList(string segmentID)
        {
            return new SolriVan.iService.WebService.Services.Topics.Topics(Host(), this, Address(), Server.MapPath("iService.asmx") + ".TopicsGetAutoResponsesList.log").TopicsGetAutoResponsesList(segmentID);
        }

        /// <summary>
        /// Same signature and result type as TopicsGetAutoResponsesList but calls a different
        /// Topics service method, so agent notifications arrive in the AutoResponsesGetAllResult
        /// shape.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public SolriVan.iService.WebService.Services.AutoResponses.AutoResponsesGetAllResult TopicsGetAgentNotificationsList(string segmentID)
        {
            return new SolriVan.iService.WebService.Services.Topics.Topics(Host(), this, Address(), Server.MapPath("iService.asmx") + ".TopicsGetAgentNotificationsList.log").TopicsGetAgentNotificationsList(segmentID);
        }

        /// <summary>
        /// Gives the SkillsGetAll result type through the Topics service, with no arguments.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public SolriVan.iService.WebService.Services.Skills.SkillsGetAllResult TopicsGetSkills()
        {
            return new SolriVan.iService.WebService.Services.Topics.Topics(Host(), this, Address(), Server.MapPath("iService.asmx") + ".TopicsGetSkills.log").TopicsGetSkills();
        }

        /// <summary>
        /// Returns the ServiceLevelsGetAll result type through the Topics service, with no
        /// arguments.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public SolriVan.iService.WebService.Services.ServiceLevels.ServiceLevelsGetAllResult TopicsGetServiceLevels()
        {
            return new SolriVan.iService.WebService.Services.Topics.Topics(Host(), this, Address(), Server.MapPath("iService.asmx") + ".TopicsGetServiceLevels.log").TopicsGetServiceLevels();
        }

        /// <summary>
        /// Result type qualified by the Filters service namespace; segmentID is forwarded as
        /// received.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public SolriVan.iService.WebService.Services.Filters.FiltersGetAllResult FiltersGetAll(string segmentID)
        {
            return new SolriVan.iService.WebService.Services.Filters.Filters(Host(), this, Address(), Server.MapPath("iService.asmx") + ".FiltersGetAll.log").FiltersGetAll(segmentID);
        }

        /// <summary>
        /// FiltersGetByIDResult is what FiltersModify takes back as details.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public FiltersGetByIDResult FiltersGetByID(string filterID)
        {
            return new SolriVan.iService.WebService.Services.Filters.Filters(Host(), this, Address(), Server.MapPath("iService.asmx") + ".FiltersGetByID.log").FiltersGetByID(filterID);
        }

        /// <summary>
        /// filterID chooses the filter; details is the GetByID shape.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public BoolWithErrorsResult FiltersModify(string filterID, FiltersGetByIDResult details)
        {
            return new SolriVan.iService.WebService.Services.Filters.Filters(Host(), this, Address(), Server.MapPath("iService.asmx") + ".FiltersModify.log").FiltersModify(filterID, details);
        }

        /// <summary>
        /// A new filter needs a name and a segmentID; its ID is not an argument here.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"),SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public BoolWithErrorsResult FiltersAdd(string filterName, string segmentID)
        {
            return new SolriVan.iService.WebService.Services.Filters.Filters(Host(), this, Address(), Server.MapPath("iService.asmx") + ".FiltersAdd.log").FiltersAdd(filterName, segmentID);
        }

        /// <summary>
        /// Returns the Filters service's own delete-effect type for filterID.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public SolriVan.iService.WebService.Services.Filters.FiltersDeleteEffectResult FiltersDeleteEffect(string filterID)
        {
            return new SolriVan.iService.WebService.Services.Filters.Filters(Host(), this, Address(), Server.MapPath("iService.asmx") + ".FiltersDeleteEffect.log").FiltersDeleteEffect(filterID);
        }

        /// <summary>
        /// Takes the same filterID as FiltersDeleteEffect and answers with BoolWithErrorsResult.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public BoolWithErrorsResult FiltersDeleteConfirm(string filterID)
        {
            return new SolriVan.iService.WebService.Services.Filters.Filters(Host(), this, Address(), Server.MapPath("iService.asmx") + ".FiltersDeleteConfirm.log").FiltersDeleteConfirm(filterID);
        }

        /// <summary>
        /// Lists filter groups for segmentID; FiltersGroupsGetAllChildren shares the argument and
        /// result type.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public SolriVan.iService.WebService.Services.FiltersGroups.FiltersGroupsGetAllResult FiltersGroupsGetAll(string segmentID)
        {
            return new SolriVan.iService.WebService.Services.FiltersGroups.FiltersGroups(Host(), this, Address(), Server.MapPath("iService.asmx") + ".FiltersGroupsGetAll.log").FiltersGroupsGetAll(segmentID);
        }

        /// <summary>
        /// Same argument and result type as FiltersGroupsGetAll but a different FiltersGroups
        /// service method, so the two calls can return different sets for one segmentID.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public SolriVan.iService.WebService.Services.FiltersGroups.FiltersGroupsGetAllResult FiltersGroupsGetAllChildren(string segmentID)
        {
            return new SolriVan.iService.WebService.Services.FiltersGroups.FiltersGroups(Host(), this, Address(), Server.MapPath("iService.asmx") + ".FiltersGroupsGetAllChildren.log").FiltersGroupsGetAllChildren(segmentID);
        }

        /// <summary>
        /// The group key is named filterID here as well; the returned type is the one
        /// FiltersGroupsModify accepts.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public SolriVan.iService.WebService.Services.FiltersGroups.FiltersGroupsGetByIDResult FiltersGroupsGetByID(string filterID)
        {
            return new SolriVan.iService.WebService.Services.FiltersGroups.FiltersGroups(Host(), this, Address(), Server.MapPath("iService.asmx") + ".FiltersGroupsGetByID.log").FiltersGroupsGetByID(filterID);
        }

        /// <summary>
        /// filterID names the group to change; details is the FiltersGroups service's GetByID type.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public BoolWithErrorsResult FiltersGroupsModify(string filterID, SolriVan.iService.WebService.Services.FiltersGroups.FiltersGroupsGetByIDResult details)
        {
            return new SolriVan.iService.WebService.Services.FiltersGroups.FiltersGroups(Host(), this, Address(), Server.MapPath("iService.asmx") + ".FiltersGroupsModify.log").FiltersGroupsModify(filterID, details);
        }

        /// <summary>
        /// Takes groupName and segmentID, mirroring FiltersAdd.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public BoolWithErrorsResult FiltersGroupsAdd(string groupName, string segmentID)
        {
            return new SolriVan.iService.WebService.Services.FiltersGroups.FiltersGroups(Host(), this, Address(), Server.MapPath("iService.asmx") + ".FiltersGroupsAdd.log").FiltersGroupsAdd(groupName, segmentID);
        }

        /// <summary>
        /// Mailboxes are listed per segmentID.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public MailboxesGetAllResult MailboxesGetAll(string segmentID)
        {
            return new SolriVan.iService.WebService.Services.Mailboxes.Mailboxes(Host(), this, Address(), Server.MapPath("iService.asmx") + ".MailboxesGetAll.log").MailboxesGetAll(segmentID);
        }

        /// <summary>
        /// mailboxID is forwarded unchanged to the Mailboxes service.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public MailboxesGetByIDResult MailboxesGetByID(string mailboxID)
        {
            return new SolriVan.iService.WebService.Services.Mailboxes.Mailboxes(Host(), this, Address(), Server.MapPath("iService.asmx") + ".MailboxesGetByID.log").MailboxesGetByID(mailboxID);
        }

        /// <summary>
        /// Parameterless list whose result type is qualified by the Departments service namespace.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public SolriVan.iService.WebService.Services.Departments.DepartmentsGetAllResult DepartmentsGetAll()
        {
            return new SolriVan.iService.WebService.Services.Departments.Departments(Host(), this, Address(), Server.MapPath("iService.asmx") + ".DepartmentsGetAll.log").DepartmentsGetAll();
        }

        /// <summary>
        /// departmentID goes straight to the Departments service.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public DepartmentsGetByIDResult DepartmentsGetByID(string departmentID)
        {
            return new SolriVan.iService.WebService.Services.Departments.Departments(Host(), this, Address(), Server.MapPath("iService.asmx") + ".DepartmentsGetByID.log").DepartmentsGetByID(departmentID);
        }

        /// <summary>
        /// AgentsGetAllResult is also returned by MessageQueueGetAgents and
        /// MessageQueueSuperviseGetAgents, which scope the list by an interaction or a topic.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public AgentsGetAllResult AgentsGetAll()
        {
            return new SolriVan.iService.WebService.Services.Agents.Agents(Host(), this, Address(), Server.MapPath("iService.asmx") + ".AgentsGetAll.log").AgentsGetAll();
        }

        /// <summary>
        /// Agents are looked up by a parameter named contactID.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public AgentsGetByIDResult AgentsGetByID(string contactID)
        {
            return new SolriVan.iService.WebService.Services.Agents.Agents(Host(), this, Address(), Server.MapPath("iService.asmx") + ".AgentsGetByID.log").AgentsGetByID(contactID);
        }

        /// <summary>
        /// Returns the ContactTypes list type through the Agents service; isCreateNotModify passes
        /// straight through and selects nothing here.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public SolriVan.iService.WebService.Services.ContactTypes.ContactTypesGetAllResult AgentsGetAgentTypes(bool isCreateNotModify)
        {
            return new SolriVan.iService.WebService.Services.Agents.Agents(Host(), this, Address(), Server.MapPath("iService.asmx") + ".AgentsGetAgentTypes.log").AgentsGetAgentTypes(isCreateNotModify);
        }

        /// <summary>
        /// Returns CustomerInfoGetDetailsResult, the type CustomerInfoGetDetails and
        /// MyAccountGetDetails also return, for the agent named by contactID.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public CustomerInfoGetDetailsResult AgentsGetSettings(string contactID)
        {
            return new SolriVan.iService.WebService.Services.Agents.Agents(Host(), this, Address(), Server.MapPath("iService.asmx") + ".AgentsGetSettings.log").AgentsGetSettings(contactID);
        }

        /// <summary>
        /// Acts on the contact named by agentContactID rather than on the caller's own session,
        /// and, like LoginLogout, answers with a plain bool.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public bool AgentsLogout(string agentContactID)
        {
            return new SolriVan.iService.WebService.Services.Agents.Agents(Host(), this, Address(), Server.MapPath("iService.asmx") + ".AgentsLogout.log").AgentsLogout(agentContactID);
        }

        /// <summary>
        /// Returns the SegmentsGetAll result type through the Agents service.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public SolriVan.iService.WebService.Services.Segments.SegmentsGetAllResult AgentsGetSegments()
        {
            return new SolriVan.iService.WebService.Services.Agents.Agents(Host(), this, Address(), Server.MapPath("iService.asmx") + ".AgentsGetSegments.log").AgentsGetSegments();
        }

        /// <summary>
        /// Parameterless; the Agents or session context needed reaches the MessageQueue service
        /// only through the header and the request.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public MessageQueueNumberAvailableResult MessageQueueNumberAvailable()
        {
            return new SolriVan.iService.WebService.Services.MessageQueue.MessageQueue(Host(), this, Address(), Server.MapPath("iService.asmx") + ".MessageQueueNumberAvailable.log").MessageQueueNumberAvailable();
        }

        /// <summary>
        /// Takes no arguments and returns BoolWithErrorsResult; only the session header and request
        /// context reach MessageQueue.MessageQueueGetNext.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public BoolWithErrorsResult MessageQueueGetNext()
        {
            return new SolriVan.iService.WebService.Services.MessageQueue.MessageQueue(Host(), this, Address(), Server.MapPath("iService.asmx") + ".MessageQueueGetNext.log").MessageQueueGetNext();
        }

        /// <summary>
        /// Same shape as MessageQueueGetNext but calls MessageQueueGetApprove on a new MessageQueue
        /// service.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public BoolWithErrorsResult MessageQueueGetApprove()
        {
            return new SolriVan.iService.WebService.Services.MessageQueue.MessageQueue(Host(), this, Address(), Server.MapPath("iService.asmx") + ".MessageQueueGetApprove.log").MessageQueueGetApprove();
        }

        /// <summary>
        /// The ThreadSortColumn array is forwarded as received, in the client's order;
        /// MessageQueueListWaitingReply and MessageQueueListApproveBox take the same array and
        /// return the same result type.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public MessageQueueListInboxResult MessageQueueListInbox(ThreadSortColumn[] sort)
        {
            return new SolriVan.iService.WebService.Services.MessageQueue.MessageQueue(Host(), this, Address(), Server.MapPath("iService.asmx") + ".MessageQueueListInbox.log").MessageQueueListInbox(sort);
        }

        /// <summary>
        /// Same argument and result type as MessageQueueListInbox, calling the waiting-reply
        /// service method instead.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public MessageQueueListInboxResult MessageQueueListWaitingReply(ThreadSortColumn[] sort)
        {
            return new SolriVan.iService.WebService.Services.MessageQueue.MessageQueue(Host(), this, Address(), Server.MapPath("iService.asmx") + ".MessageQueueListWaitingReply.log").MessageQueueListWaitingReply(sort);
        }

        /// <summary>
        /// Same argument and result type as MessageQueueListInbox, calling the approve-box service
        /// method instead.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public MessageQueueListInboxResult MessageQueueListApproveBox(ThreadSortColumn[] sort)
        {
            return new SolriVan.iService.WebService.Services.MessageQueue.MessageQueue(Host(), this, Address(), Server.MapPath("iService.asmx") + ".MessageQueueListApproveBox.log").MessageQueueListApproveBox(sort);
        }

        /// <summary>
        /// MessageQueueGetDetailsResult is also what ForwardExternalGetDetails returns, keyed there
        /// by a message GUID instead of interactionID.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public MessageQueueGetDetailsResult MessageQueueGetDetails(string interactionID)
        {
            return new SolriVan.iService.WebService.Services.MessageQueue.MessageQueue(Host(), this, Address(), Server.MapPath("iService.asmx") + ".MessageQueueGetDetails.log").MessageQueueGetDetails(interactionID);
        }

        /// <summary>
        /// Returns the agent list type for one interactionID.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public AgentsGetAllResult MessageQueueGetAgents(string interactionID)
        {
            return new SolriVan.iService.WebService.Services.MessageQueue.MessageQueue(Host(), this, Address(), Server.MapPath("iService.asmx") + ".MessageQueueGetAgents.log").MessageQueueGetAgents(interactionID);
        }

        /// <summary>
        /// The web method named MessageQueueAnswer takes an array of interaction IDs and calls the
        /// service's MessageQueueAnswerMassUpdate, passing the whole array and the single answer
        /// object in one call.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public BoolWithErrorsResult MessageQueueAnswer(string[] interactionIDs, MessageQueueAnswer answer)
        {
            // The log file still ends ".MessageQueueAnswer.log", the web method's name, not the
            // service method's.
            return new SolriVan.iService.WebService.Services.MessageQueue.MessageQueue(Host(), this, Address(), Server.MapPath("iService.asmx") + ".MessageQueueAnswer.log").MessageQueueAnswerMassUpdate(interactionIDs, answer);
        }

        /// <summary>
        /// The single-ID variant: it calls the service method named MessageQueueAnswer, so the
        /// service names are crossed relative to the web method names.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public BoolWithErrorsResult MessageQueueAnswerMyQueue(string interactionID, MessageQueueAnswer answer)
        {
            // interactionID and answer are passed in the order received, with no check that the ID
            // is non-empty.
            return new SolriVan.iService.WebService.Services.MessageQueue.MessageQueue(Host(), this, Address(), Server.MapPath("iService.asmx") + ".MessageQueueAnswerMyQueue.log").MessageQueueAnswer(interactionID, answer);
        }

        /// <summary>
        /// recursiveCount is forwarded unchanged to the MessageQueueSupervise service.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public MessageQueueSuperviseGetTopicsResult MessageQueueSuperviseGetTopics(bool recursiveCount)
        {
            return new SolriVan.iService.WebService.Services.MessageQueueSupervise.MessageQueueSupervise(Host(), this, Address(), Server.MapPath("iService.asmx") + ".MessageQueueSuperviseGetTopics.log").MessageQueueSuperviseGetTopics(recursiveCount);
        }

        /// <summary>
        /// Forwards six arguments in order; numResultsPerPage and pageNumber are not range-checked
        /// here, so zero or negative values reach the service as sent.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public MessageQueueSuperviseListResult MessageQueueSuperviseList(string topicID, bool recursive, int numResultsPerPage, int pageNumber,ThreadSortColumn[] sort,bool useCached)
        {
            return new SolriVan.iService.WebService.Services.MessageQueueSupervise.MessageQueueSupervise(Host(), this, Address(), Server.MapPath("iService.asmx") + ".MessageQueueSuperviseList.log").MessageQueueSuperviseList(topicID, recursive, numResultsPerPage, pageNumber, sort, useCached);
        }

        /// <summary>
        /// Returns the shared agent list type scoped by topicID.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public AgentsGetAllResult MessageQueueSuperviseGetAgents(string topicID)
        {
            return new SolriVan.iService.WebService.Services.MessageQueueSupervise.MessageQueueSupervise(Host(), this, Address(), Server.MapPath("iService.asmx") + ".MessageQueueSuperviseGetAgents.log").MessageQueueSuperviseGetAgents(topicID);
        }

        /// <summary>
        /// Stock responses are fetched for one interactionID through the MessageQueue service.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public StockResponsesGetAllResult MessageQueueGetStockResponses(string interactionID)
        {
            return new SolriVan.iService.WebService.Services.MessageQueue.MessageQueue(Host(), this, Address(), Server.MapPath("iService.asmx") + ".MessageQueueGetStockResponses.log").MessageQueueGetStockResponses(interactionID);
        }

        /// <summary>
        /// SearchGetFieldsResult is the same type MessageSearchGetSearchFields returns.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public SearchGetFieldsResult CustomerInfoGetSearchFields()
        {
            return new SolriVan.iService.WebService.Services.CustomerInfo.CustomerInfo(Host(), this, Address(), Server.MapPath("iService.asmx") + ".CustomerInfoGetSearchFields.log").CustomerInfoGetSearchFields();
        }

        /// <summary>
        /// login is forwarded as a single string to CustomerInfoSearchLogin.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public BoolWithErrorsResult CustomerInfoSearchLogin(string login)
        {
            return new SolriVan.iService.WebService.Services.CustomerInfo.CustomerInfo(Host(), this, Address(), Server.MapPath("iService.asmx") + ".CustomerInfoSearchLogin.log").CustomerInfoSearchLogin(login);
        }

        /// <summary>
        /// Calls the three-argument CustomerInfoSearch overload with a SearchParameter and the
        /// paging pair.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public CustomerInfoSearchResult CustomerInfoSearch(SolriVan.iService.WebService.Services.Search.SearchParameter parameters, int numResultsPerPage, int pageNumber)
        {
            return new SolriVan.iService.WebService.Services.CustomerInfo.CustomerInfo(Host(), this, Address(), Server.MapPath("iService.asmx") + ".CustomerInfoSearch.log").CustomerInfoSearch(parameters, numResultsPerPage, pageNumber);
        }
        
        /// <summary>
        /// Routes to a five-argument CustomerInfoSearch overload; the compiler picks it from the
        /// SearchAdvancedParameter argument and the added sort and useCached values.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public CustomerInfoSearchResult CustomerInfoSearchAdvanced(SearchAdvancedParameter parameter, int numResultsPerPage, int pageNumber, SolriVan.iService.WebService.Services.CustomerInfo.ContactSortColumn[] sort, bool useCached)
        {
            return new SolriVan.iService.WebService.Services.CustomerInfo.CustomerInfo(Host(), this, Address(), Server.MapPath("iService.asmx") + ".CustomerInfoSearchAdvanced.log").CustomerInfoSearch(parameter, numResultsPerPage, pageNumber, sort, useCached);
        }

        /// <summary>
        /// contactID goes to CustomerInfoGetDetails; the result type matches AgentsGetSettings and
        /// MyAccountGetDetails.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public CustomerInfoGetDetailsResult CustomerInfoGetDetails(string contactID)
        {
            return new SolriVan.iService.WebService.Services.CustomerInfo.CustomerInfo(Host(), this, Address(), Server.MapPath("iService.asmx") + ".CustomerInfoGetDetails.log").CustomerInfoGetDetails(contactID);
        }

        /// <summary>
        /// Takes a CustomerInfoSetDetailsParameter for contactID; MyAccountSetDetails takes the
        /// same type without an ID.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public CustomerInfoSetDetailsResult CustomerInfoSetDetails(string contactID, CustomerInfoSetDetailsParameter details)
        {
            return new SolriVan.iService.WebService.Services.CustomerInfo.CustomerInfo(Host(), this, Address(), Server.MapPath("iService.asmx") + ".CustomerInfoSetDetails.log").CustomerInfoSetDetails(contactID, details);
        }

        /// <summary>
        /// The advanced variant takes CustomerInfoSetDetailsAdvancedParameter and returns the same
        /// CustomerInfoSetDetailsResult as CustomerInfoSetDetails.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public CustomerInfoSetDetailsResult CustomerInfoSetDetailsAdvanced(string contactID, CustomerInfoSetDetailsAdvancedParameter details)
        {
            return new SolriVan.iService.WebService.Services.CustomerInfo.CustomerInfo(Host(), this, Address(), Server.MapPath("iService.asmx") + ".CustomerInfoSetDetailsAdvanced.log").CustomerInfoSetDetailsAdvanced(contactID, details);
        }

        /// <summary>
        /// Subscriptions of the contact named by contactID, returned as
        /// CustomerInfoGetSubscriptionsResult.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public CustomerInfoGetSubscriptionsResult CustomerInfoGetSubscriptions(string contactID)
        {
            return new SolriVan.iService.WebService.Services.CustomerInfo.CustomerInfo(Host(), this, Address(), Server.MapPath("iService.asmx") + ".CustomerInfoGetSubscriptions.log").CustomerInfoGetSubscriptions(contactID);
        }

        /// <summary>
        /// Writes subscriptions for contactID from a CustomerInfoSetSubscriptionsParameter.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public BoolWithErrorsResult CustomerInfoSetSubscriptions(string contactID, CustomerInfoSetSubscriptionsParameter details)
        {
            return new SolriVan.iService.WebService.Services.CustomerInfo.CustomerInfo(Host(), this, Address(), Server.MapPath("iService.asmx") + ".CustomerInfoSetSubscriptions.log").CustomerInfoSetSubscriptions(contactID, details);
        }

        /// <summary>
        /// Paged and sorted thread list for one contact; paging numbers, sort array and useCached
        /// are forwarded without checks.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public InteractionHistoryGetThreadsResult InteractionHistoryGetThreads(string contactID, int numResultsPerPage, int pageNumber, ThreadSortColumn[] sort, bool useCached)
        {
            return new SolriVan.iService.WebService.Services.InteractionHistory.InteractionHistory(Host(), this, Address(), Server.MapPath("iService.asmx") + ".InteractionHistoryGetThreads.log").InteractionHistoryGetThreads(contactID, numResultsPerPage, pageNumber, sort, useCached);
        }

        /// <summary>
        /// Returns the same thread result type as InteractionHistoryGetThreads but is keyed by
        /// interactionID and takes no paging or sort.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public InteractionHistoryGetThreadsResult InteractionHistoryGetThreadAll(string interactionID)
        {
            return new SolriVan.iService.WebService.Services.InteractionHistory.InteractionHistory(Host(), this, Address(), Server.MapPath("iService.asmx") + ".InteractionHistoryGetThreadAll.log").InteractionHistoryGetThreadAll(interactionID);
        }

        /// <summary>
        /// Details of one interaction through the InteractionHistory service.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public InteractionHistoryGetDetailsResult InteractionHistoryGetDetails(string interactionID)
        {
            return new SolriVan.iService.WebService.Services.InteractionHistory.InteractionHistory(Host(), this, Address(), Server.MapPath("iService.asmx") + ".InteractionHistoryGetDetails.log").InteractionHistoryGetDetails(interactionID);
        }

        /// <summary>
        /// Reads the properties of one interaction.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public InteractionHistoryGetPropertiesResult InteractionHistoryGetProperties(string interactionID)
        {
            return new SolriVan.iService.WebService.Services.InteractionHistory.InteractionHistory(Host(), this, Address(), Server.MapPath("iService.asmx") + ".InteractionHistoryGetProperties.log").InteractionHistoryGetProperties(interactionID);
        }

        /// <summary>
        /// The properties argument has a type named like this web method; it is forwarded with
        /// interactionID as received.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public BoolWithErrorsResult InteractionHistorySetProperties(string interactionID, InteractionHistorySetProperties properties)
        {
            return new SolriVan.iService.WebService.Services.InteractionHistory.InteractionHistory(Host(), this, Address(), Server.MapPath("iService.asmx") + ".InteractionHistorySetProperties.log").InteractionHistorySetProperties(interactionID, properties);
        }

        /// <summary>
        /// Status audit lookup for one interactionID, also through the InteractionHistory service.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public InteractionGetStatusAuditResult InteractionGetStatusAudit(string interactionID)
        {
            return new SolriVan.iService.WebService.Services.InteractionHistory.InteractionHistory(Host(), this, Address(), Server.MapPath("iService.asmx") + ".InteractionGetStatusAudit.log").InteractionGetStatusAudit(interactionID);
        }

        /// <summary>
        /// Import takes a single InteractionHistoryImportDetails object and reports through
        /// BoolWithErrorsResult.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public BoolWithErrorsResult InteractionHistoryImport(InteractionHistoryImportDetails details)
        {
            return new SolriVan.iService.WebService.Services.InteractionHistory.InteractionHistory(Host(), this, Address(), Server.MapPath("iService.asmx") + ".InteractionHistoryImport.log").InteractionHistoryImport(details);
        }

        /// <summary>
        /// Attachment fetch keyed by interactionID and fileID; ForwardExternalGetAttachment returns
        /// the same result type keyed by a message GUID.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public InteractionGetAttachmentResult InteractionGetAttachment(string interactionID, string fileID)
        {
            return new SolriVan.iService.WebService.Services.InteractionHistory.InteractionHistory(Host(), this, Address(), Server.MapPath("iService.asmx") + ".InteractionGetAttachment.log").InteractionGetAttachment(interactionID,fileID);
        }

        /// <summary>
        /// Takes no contactID; the MyAccount service has only the session and request context to
        /// work from.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public CustomerInfoGetDetailsResult MyAccountGetDetails()
        {
            return new SolriVan.iService.WebService.Services.MyAccount.MyAccount(Host(), this, Address(), Server.MapPath("iService.asmx") + ".MyAccountGetDetails.log").MyAccountGetDetails();
        }

        /// <summary>
        /// Same parameter type as CustomerInfoSetDetails, minus the contactID.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public CustomerInfoSetDetailsResult MyAccountSetDetails(CustomerInfoSetDetailsParameter details)
        {
            return new SolriVan.iService.WebService.Services.MyAccount.MyAccount(Host(), this, Address(), Server.MapPath("iService.asmx") + ".MyAccountSetDetails.log").MyAccountSetDetails(details);
        }

        /// <summary>
        /// Same parameter type as CustomerInfoSetDetailsAdvanced, minus the contactID.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public CustomerInfoSetDetailsResult MyAccountSetDetailsAdvanced(CustomerInfoSetDetailsAdvancedParameter details)
        {
            return new SolriVan.iService.WebService.Services.MyAccount.MyAccount(Host(), this, Address(), Server.MapPath("iService.asmx") + ".MyAccountSetDetailsAdvanced.log").MyAccountSetDetailsAdvanced(details);
        }

        /// <summary>
        /// Same paging, sort and cache arguments as InteractionHistoryGetThreads but without a
        /// contactID.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public InteractionHistoryGetThreadsResult MyAccountHistoryGetThreads(int numResultsPerPage, int pageNumber, ThreadSortColumn[] sort, bool useCached)
        {
            return new SolriVan.iService.WebService.Services.MyAccount.MyAccount(Host(), this, Address(), Server.MapPath("iService.asmx") + ".MyAccountHistoryGetThreads.log").MyAccountHistoryGetThreads(numResultsPerPage, pageNumber, sort, useCached);
        }

        /// <summary>
        /// Mirror of InteractionHistoryGetThreadAll through the MyAccount service.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public InteractionHistoryGetThreadsResult MyAccountHistoryGetThreadAll(string interactionID)
        {
            return new SolriVan.iService.WebService.Services.MyAccount.MyAccount(Host(), this, Address(), Server.MapPath("iService.asmx") + ".MyAccountHistoryGetThreadAll.log").MyAccountHistoryGetThreadAll(interactionID);
        }

        /// <summary>
        /// Mirror of InteractionHistoryGetDetails through the MyAccount service.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public InteractionHistoryGetDetailsResult MyAccountHistoryGetDetails(string interactionID)
        {
            return new SolriVan.iService.WebService.Services.MyAccount.MyAccount(Host(), this, Address(), Server.MapPath("iService.asmx") + ".MyAccountHistoryGetDetails.log").MyAccountHistoryGetDetails(interactionID);
        }

        /// <summary>
        /// Returns MyAccountGetSubscriptionsResult, a different type from
        /// CustomerInfoGetSubscriptionsResult.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public MyAccountGetSubscriptionsResult MyAccountGetSubscriptions()
        {
            return new SolriVan.iService.WebService.Services.MyAccount.MyAccount(Host(), this, Address(), Server.MapPath("iService.asmx") + ".MyAccountGetSubscriptions.log").MyAccountGetSubscriptions();
        }

        /// <summary>
        /// Writes subscriptions from a MyAccountSetSubscriptionsParameter, again without a
        /// contactID.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public BoolWithErrorsResult MyAccountSetSubscriptions(MyAccountSetSubscriptionsParameter details)
        {
            return new SolriVan.iService.WebService.Services.MyAccount.MyAccount(Host(), this, Address(), Server.MapPath("iService.asmx") + ".MyAccountSetSubscriptions.log").MyAccountSetSubscriptions(details);
        }

        /// <summary>
        /// A contact is added from its contactTypeID alone.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public BoolWithErrorsResult ContactsAdd(string contactTypeID)
        {
            return new SolriVan.iService.WebService.Services.Contacts.Contacts(Host(), this, Address(), Server.MapPath("iService.asmx") + ".ContactsAdd.log").ContactsAdd(contactTypeID);
        }

        /// <summary>
        /// The List&lt;string&gt; of segment IDs travels over SOAP as an array and is forwarded
        /// with contactID as received, duplicates included.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public BoolWithErrorsResult ContactsMembership(string contactID, List<string> segmentIDs)
        {
            return new SolriVan.iService.WebService.Services.Contacts.Contacts(Host(), this, Address(), Server.MapPath("iService.asmx") + ".ContactsMembership.log").ContactsMembership(contactID, segmentIDs);
        }

        /// <summary>
        /// topicID and the isQuestionNotAnswer flag pass through unchanged; the result type lives
        /// in the AgentEmail service namespace.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public SolriVan.iService.WebService.Services.AgentEmail.AgentEmailTopicProperties AgentEmailGetProperties(string topicID, bool isQuestionNotAnswer)
        {
            return new SolriVan.iService.WebService.Services.AgentEmail.AgentEmail(Host(), this, Address(), Server.MapPath("iService.asmx") + ".AgentEmailGetProperties.log").AgentEmailGetProperties(topicID, isQuestionNotAnswer);
        }

        /// <summary>
        /// AgentEmailCreateDetails is also the argument type of AskAQuestionSubmit.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public BoolWithErrorsResult AgentEmailCreate(AgentEmailCreateDetails details)
        {
            return new SolriVan.iService.WebService.Services.AgentEmail.AgentEmail(Host(), this, Address(), Server.MapPath("iService.asmx") + ".AgentEmailCreate.log").AgentEmailCreate(details);
        }

        /// <summary>
        /// Parameterless alert list with a result type qualified by the Alerts service namespace.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public SolriVan.iService.WebService.Services.Alerts.AlertsGetAllResult AlertsGetAll()
        {
            return new SolriVan.iService.WebService.Services.Alerts.Alerts(Host(), this, Address(), Server.MapPath("iService.asmx") + ".AlertsGetAll.log").AlertsGetAll();
        }

        /// <summary>
        /// AlertsGetByIDResult is the details type AlertsModify accepts.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public AlertsGetByIDResult AlertsGetByID(string alertID)
        {
            return new SolriVan.iService.WebService.Services.Alerts.Alerts(Host(), this, Address(), Server.MapPath("iService.asmx") + ".AlertsGetByID.log").AlertsGetByID(alertID);
        }

        /// <summary>
        /// alertID picks the alert; details is forwarded as deserialized.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public BoolWithErrorsResult AlertsModify(string alertID, AlertsGetByIDResult details)
        {
            return new SolriVan.iService.WebService.Services.Alerts.Alerts(Host(), this, Address(), Server.MapPath("iService.asmx") + ".AlertsModify.log").AlertsModify(alertID, details);
        }

        /// <summary>
        /// A new alert is created from name alone.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public BoolWithErrorsResult AlertsAdd(string name)
        {
            return new SolriVan.iService.WebService.Services.Alerts.Alerts(Host(), this, Address(), Server.MapPath("iService.asmx") + ".AlertsAdd.log").AlertsAdd(name);
        }

        /// <summary>
        /// Topics list returned through the Alerts service as AlertsGetTopicsResult.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public AlertsGetTopicsResult AlertsGetTopics()
        {
            return new SolriVan.iService.WebService.Services.Alerts.Alerts(Host(), this, Address(), Server.MapPath("iService.asmx") + ".AlertsGetTopics.log").AlertsGetTopics();
        }

        /// <summary>
        /// Same result type as CustomerInfoGetSearchFields, here for message search.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public SearchGetFieldsResult MessageSearchGetSearchFields()
        {
            return new SolriVan.iService.WebService.Services.MessageSearch.MessageSearch(Host(), this, Address(), Server.MapPath("iService.asmx") + ".MessageSearchGetSearchFields.log").MessageSearchGetSearchFields();
        }

        /// <summary>
        /// Parameterless list of message search statuses.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public MessageSearchGetStatusesResult MessageSearchGetStatuses()
        {
            return new SolriVan.iService.WebService.Services.MessageSearch.MessageSearch(Host(), this, Address(), Server.MapPath("iService.asmx") + ".MessageSearchGetStatuses.log").MessageSearchGetStatuses();
        }

        /// <summary>
        /// Calls MessageSearchSearch with a plain SearchParameter plus paging, sort and cache
        /// arguments.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public MessageSearchResult MessageSearchSearch(SolriVan.iService.WebService.Services.Search.SearchParameter parameter, int numResultsPerPage, int pageNumber, ThreadSortColumn[] sort, bool useCached)
        {
            // Log entries for this call go to the file ending ".MessageSearchSearch.log".
            return new SolriVan.iService.WebService.Services.MessageSearch.MessageSearch(Host(), this, Address(), Server.MapPath("iService.asmx") + ".MessageSearchSearch.log").MessageSearchSearch(parameter, numResultsPerPage, pageNumber, sort, useCached);
        }

        /// <summary>
        /// Calls the MessageSearchSearch overload that takes SearchAdvancedParameter; both entry
        /// points share the name on the service side and differ only by the first argument's type.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public MessageSearchResult MessageSearchSearchAdvanced(SearchAdvancedParameter parameter, int numResultsPerPage, int pageNumber, ThreadSortColumn[] sort, bool useCached)
        {
            // FindAnswersSearch takes the same five arguments plus articleIDToShow and returns the
            // same MessageSearchResult type.
            return new SolriVan.iService.WebService.Services.MessageSearch.MessageSearch(Host(), this, Address(), Server.MapPath("iService.asmx") + ".MessageSearchSearchAdvanced.log").MessageSearchSearch(parameter, numResultsPerPage, pageNumber, sort, useCached);
        }

        /// <summary>
        /// Reuses AgentEmailCreateDetails, the type AgentEmailCreate takes, but sends it to the
        /// AskAQuestion service.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public BoolWithErrorsResult AskAQuestionSubmit(AgentEmailCreateDetails details)
        {
            return new SolriVan.iService.WebService.Services.AskAQuestion.AskAQuestion(Host(), this, Address(), Server.MapPath("iService.asmx") + ".AskAQuestionSubmit.log").AskAQuestionSubmit(details);
        }

        /// <summary>
        /// Keyed by messageGuid instead of interactionID, and returns the
        /// MessageQueueGetDetailsResult type.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public MessageQueueGetDetailsResult ForwardExternalGetDetails(string messageGuid)
        {
            return new SolriVan.iService.WebService.Services.ForwardExternal.ForwardExternal(Host(), this, Address(), Server.MapPath("iService.asmx") + ".ForwardExternalGetDetails.log").ForwardExternalGetDetails(messageGuid);
        }

        /// <summary>
        /// messageGuid and fileID are forwarded in that order.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public InteractionGetAttachmentResult ForwardExternalGetAttachment(string messageGuid, string fileID)
        {
            return new SolriVan.iService.WebService.Services.ForwardExternal.ForwardExternal(Host(), this, Address(), Server.MapPath("iService.asmx") + ".ForwardExternalGetAttachment.log").ForwardExternalGetAttachment(messageGuid, fileID);
        }

        /// <summary>
        /// Uses the same MessageQueueAnswer type as the queue answer calls, plus a
        /// ForwardExternalAgentInfo describing the responding agent.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public BoolWithErrorsResult ForwardExternalAnswer(string messageGuid, ForwardExternalAgentInfo agent, MessageQueueAnswer answer)
        {
            return new SolriVan.iService.WebService.Services.ForwardExternal.ForwardExternal(Host(), this, Address(), Server.MapPath("iService.asmx") + ".ForwardExternalAnswer.log").ForwardExternalAnswer(messageGuid, agent, answer);
        }

        /// <summary>
        /// language and recursive pass straight through to FindAnswersGetTopics.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public FindAnswersGetTopicsResult FindAnswersGetTopics(string language, bool recursive)
        {
            return new SolriVan.iService.WebService.Services.FindAnswers.FindAnswers(Host(), this, Address(), Server.MapPath("iService.asmx") + ".FindAnswersGetTopics.log").FindAnswersGetTopics(language, recursive);
        }

        /// <summary>
        /// Six arguments forwarded in order; articleIDToShow is the only one not shared with
        /// MessageSearchSearchAdvanced.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public MessageSearchResult FindAnswersSearch(SearchAdvancedParameter parameter, int numResultsPerPage, int pageNumber, ThreadSortColumn[] sort, bool useCached, string articleIDToShow)
        {
            return new SolriVan.iService.WebService.Services.FindAnswers.FindAnswers(Host(), this, Address(), Server.MapPath("iService.asmx") + ".FindAnswersSearch.log").FindAnswersSearch(parameter, numResultsPerPage, pageNumber, sort, useCached, articleIDToShow);
        }

        /// <summary>
        /// Create and FindAnswersSetDetails both take a FindAnswersSetDetails object; only the
        /// latter takes an existing interactionID.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public BoolWithErrorsResult FindAnswersCreate(FindAnswersSetDetails details)
        {
            return new SolriVan.iService.WebService.Services.FindAnswers.FindAnswers(Host(), this, Address(), Server.MapPath("iService.asmx") + ".FindAnswersCreate.log").FindAnswersCreate(details);
        }

        /// <summary>
        /// Reads one answer by interactionID.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public FindAnswersGetDetailsResult FindAnswersGetDetails(string interactionID)
        {
            return new SolriVan.iService.WebService.Services.FindAnswers.FindAnswers(Host(), this, Address(), Server.MapPath("iService.asmx") + ".FindAnswersGetDetails.log").FindAnswersGetDetails(interactionID);
        }

        /// <summary>
        /// rating is an int forwarded without a range check, so any value, including zero or
        /// negative, reaches the service.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public BoolWithErrorsResult FindAnswersSubmitFeedback(string interactionID, int rating)
        {
            return new SolriVan.iService.WebService.Services.FindAnswers.FindAnswers(Host(), this, Address(), Server.MapPath("iService.asmx") + ".FindAnswersSubmitFeedback.log").FindAnswersSubmitFeedback(interactionID, rating);
        }

        /// <summary>
        /// Subscribes using only interactionID.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public BoolWithErrorsResult FindAnswersSubscribe(string interactionID)
        {
            return new SolriVan.iService.WebService.Services.FindAnswers.FindAnswers(Host(), this, Address(), Server.MapPath("iService.asmx") + ".FindAnswersSubscribe.log").FindAnswersSubscribe(interactionID);
        }

        /// <summary>
        /// Updates the answer named by interactionID from a FindAnswersSetDetails object.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public BoolWithErrorsResult FindAnswersSetDetails(string interactionID, FindAnswersSetDetails details)
        {
            return new SolriVan.iService.WebService.Services.FindAnswers.FindAnswers(Host(), this, Address(), Server.MapPath("iService.asmx") + ".FindAnswersSetDetails.log").FindAnswersSetDetails(interactionID, details);
        }

        /// <summary>
        /// The key is named answerID here rather than interactionID.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public BoolWithErrorsResult FindAnswersSendUpdateNotification(string answerID)
        {
            return new SolriVan.iService.WebService.Services.FindAnswers.FindAnswers(Host(), this, Address(), Server.MapPath("iService.asmx") + ".FindAnswersSendUpdateNotification.log").FindAnswersSendUpdateNotification(answerID);
        }

        #region mail processor

        /// <summary>
        /// Each mail processor call takes tenantID, guid and maxTimeMilliseconds; this is the only
        /// one with isDebugNoSend, and none of the values are checked here.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public MailProcessorSmtpSendResult MailProcessorSmtpSend(string tenantID, string guid, int maxTimeMilliseconds, bool isDebugNoSend)
        {
            return new SolriVan.iService.WebService.Services.MailProcessor.MailProcessor(Host(), this, Address(), Server.MapPath("iService.asmx") + ".MailProcessorSmtpSend.log").MailProcessorSmtpSend(tenantID, guid, maxTimeMilliseconds, isDebugNoSend);
        }

        /// <summary>
        /// Same three arguments as MailProcessorSmtpSend without the debug flag.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public MailProcessorMassMailingResult MailProcessorMassMailing(string tenantID, string guid, int maxTimeMilliseconds)
        {
            return new SolriVan.iService.WebService.Services.MailProcessor.MailProcessor(Host(), this, Address(), Server.MapPath("iService.asmx") + ".MailProcessorMassMailing.log").MailProcessorMassMailing(tenantID, guid, maxTimeMilliseconds);
        }

        /// <summary>
        /// Same argument pattern, calling MailProcessorCampaigns.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public MailProcessorCampaignsResult MailProcessorCampaigns(string tenantID, string guid, int maxTimeMilliseconds)
        {
            return new SolriVan.iService.WebService.Services.MailProcessor.MailProcessor(Host(), this, Address(), Server.MapPath("iService.asmx") + ".MailProcessorCampaigns.log").MailProcessorCampaigns(tenantID, guid, maxTimeMilliseconds);
        }

        /// <summary>
        /// Same argument pattern, calling MailProcessorAlerts.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public MailProcessorAlertsResult MailProcessorAlerts(string tenantID, string guid, int maxTimeMilliseconds)
        {
            return new SolriVan.iService.WebService.Services.MailProcessor.MailProcessor(Host(), this, Address(), Server.MapPath("iService.asmx") + ".MailProcessorAlerts.log").MailProcessorAlerts(tenantID, guid, maxTimeMilliseconds);
        }

        /// <summary>
        /// Same argument pattern, returning MailProcessorGetMailboxResult.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public MailProcessorGetMailboxResult MailProcessorGetMailboxAll(string tenantID, string guid, int maxTimeMilliseconds)
        {
            return new SolriVan.iService.WebService.Services.MailProcessor.MailProcessor(Host(), this, Address(), Server.MapPath("iService.asmx") + ".MailProcessorGetMailboxAll.log").MailProcessorGetMailboxAll(tenantID, guid, maxTimeMilliseconds);
        }

        /// <summary>
        /// Same argument pattern, calling MailProcessorProcessRawMail.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public MailProcessorProcessRawMailResult MailProcessorProcessRawMail(string tenantID, string guid, int maxTimeMilliseconds)
        {
            // maxTimeMilliseconds is passed as an int; zero or negative values reach the service
            // unchanged.
            return new SolriVan.iService.WebService.Services.MailProcessor.MailProcessor(Host(), this, Address(), Server.MapPath("iService.asmx") + ".MailProcessorProcessRawMail.log").MailProcessorProcessRawMail(tenantID, guid, maxTimeMilliseconds);
        }

        #endregion

        /// <summary>
        /// Parameterless list of mass mailing lists.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public MassMailingListGetAllResult MassMailingListGetAll()
        {
            return new SolriVan.iService.WebService.Services.MassMailing.MassMailing(Host(), this, Address(), Server.MapPath("iService.asmx") + ".MassMailingListGetAll.log").MassMailingListGetAll();
        }

        /// <summary>
        /// listID is forwarded to MassMailingListGetByID.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public MassMailingListGetByIDResult MassMailingListGetByID(string listID)
        {
            return new SolriVan.iService.WebService.Services.MassMailing.MassMailing(Host(), this, Address(), Server.MapPath("iService.asmx") + ".MassMailingListGetByID.log").MassMailingListGetByID(listID);
        }

        /// <summary>
        /// Parameterless list of mass mailing messages.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public MassMailingMessageGetAllResult MassMailingMessageGetAll()
        {
            return new SolriVan.iService.WebService.Services.MassMailing.MassMailing(Host(), this, Address(), Server.MapPath("iService.asmx") + ".MassMailingMessageGetAll.log").MassMailingMessageGetAll();
        }

        /// <summary>
        /// mailingID is forwarded to MassMailingMailingGetByID.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public MassMailingMailingGetByIDResult MassMailingMailingGetByID(string mailingID)
        {
            return new SolriVan.iService.WebService.Services.MassMailing.MassMailing(Host(), this, Address(), Server.MapPath("iService.asmx") + ".MassMailingMailingGetByID.log").MassMailingMailingGetByID(mailingID);
        }

        /// <summary>
        /// All four strings, including hash, are forwarded in order; this class does not compare
        /// the hash with the other values.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public MassMailingLinkClickResult MassMailingLinkClick(string linkID, string contactID, string value,string hash)
        {
            return new SolriVan.iService.WebService.Services.MassMailing.MassMailing(Host(), this, Address(), Server.MapPath("iService.asmx") + ".MassMailingLinkClick.log").MassMailingLinkClick(linkID, contactID, value,hash);
        }

        /// <summary>
        /// Parameterless campaign list through the MassMailing service.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public MassMailingCampaignGetAllResult MassMailingCampaignGetAll()
        {
            return new SolriVan.iService.WebService.Services.MassMailing.MassMailing(Host(), this, Address(), Server.MapPath("iService.asmx") + ".MassMailingCampaignGetAll.log").MassMailingCampaignGetAll();
        }

        /// <summary>
        /// campaignID is forwarded unchanged.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public MassMailingCampaignGetByIDResult MassMailingCampaignGetByID(string campaignID)
        {
            return new SolriVan.iService.WebService.Services.MassMailing.MassMailing(Host(), this, Address(), Server.MapPath("iService.asmx") + ".MassMailingCampaignGetByID.log").MassMailingCampaignGetByID(campaignID);
        }

        /// <summary>
        /// Like LoginRegister, the KeyValue array is wrapped in a StringTable before the Forms
        /// service sees it; sessionID is In only.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public FormsDisplayResult FormsDisplay(string formID, StringTable<string>.KeyValue[] inputs)
        {
            return new SolriVan.iService.WebService.Services.Forms.Forms(Host(), this, Address(), Server.MapPath("iService.asmx") + ".FormsDisplay.log").FormsDisplay(formID,new StringTable<string>(inputs));
        }

        /// <summary>
        /// The only method with sessionID InOut: the incoming session is read, and whatever the
        /// Forms service leaves in Session is sent back in the response.
        /// </summary>
        [WebMethod, SoapHeader("sessionID", Direction = SoapHeaderDirection.InOut), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public FormsSubmitResult FormsSubmit(string formID, StringTable<string>.KeyValue[] inputs, List<AttachmentUpload> uploads)
        {
            // inputs is wrapped in a StringTable while uploads, a List of AttachmentUpload, is
            // passed as received.
            return new SolriVan.iService.WebService.Services.Forms.Forms(Host(), this, Address(), Server.MapPath("iService.asmx") + ".FormsSubmit.log").FormsSubmit(formID, new StringTable<string>(inputs),uploads);
        }

        /// <summary>
        /// Parameterless list whose result type is also returned by TopicsGetServiceLevels.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public SolriVan.iService.WebService.Services.ServiceLevels.ServiceLevelsGetAllResult ServiceLevelsGetAll()
        {
            return new SolriVan.iService.WebService.Services.ServiceLevels.ServiceLevels(Host(), this, Address(), Server.MapPath("iService.asmx") + ".ServiceLevelsGetAll.log").ServiceLevelsGetAll();
        }

        /// <summary>
        /// ServiceLevelsGetByIDResult is the details type ServiceLevelsModify accepts.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public ServiceLevelsGetByIDResult ServiceLevelsGetByID(string serviceLevelID)
        {
            return new SolriVan.iService.WebService.Services.ServiceLevels.ServiceLevels(Host(), this, Address(), Server.MapPath("iService.asmx") + ".ServiceLevelsGetByID.log").ServiceLevelsGetByID(serviceLevelID);
        }

        /// <summary>
        /// serviceLevelID picks the record; details is forwarded as deserialized.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public BoolWithErrorsResult ServiceLevelsModify(string serviceLevelID,ServiceLevelsGetByIDResult details)
        {
            return new SolriVan.iService.WebService.Services.ServiceLevels.ServiceLevels(Host(), this, Address(), Server.MapPath("iService.asmx") + ".ServiceLevelsModify.log").ServiceLevelsModify(serviceLevelID,details);
        }

        /// <summary>
        /// A new service level is created from name alone.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public BoolWithErrorsResult ServiceLevelsAdd(string name)
        {
            return new SolriVan.iService.WebService.Services.ServiceLevels.ServiceLevels(Host(), this, Address(), Server.MapPath("iService.asmx") + ".ServiceLevelsAdd.log").ServiceLevelsAdd(name);
        }

        /// <summary>
        /// Delete-effect result for serviceLevelID, paired with ServiceLevelsDeleteConfirm.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public ServiceLevelsDeleteEffectResult ServiceLevelsDeleteEffect(string serviceLevelID)
        {
            return new SolriVan.iService.WebService.Services.ServiceLevels.ServiceLevels(Host(), this, Address(), Server.MapPath("iService.asmx") + ".ServiceLevelsDeleteEffect.log").ServiceLevelsDeleteEffect(serviceLevelID);
        }

        /// <summary>
        /// Takes the same serviceLevelID and returns BoolWithErrorsResult.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public BoolWithErrorsResult ServiceLevelsDeleteConfirm(string serviceLevelID)
        {
            return new SolriVan.iService.WebService.Services.ServiceLevels.ServiceLevels(Host(), this, Address(), Server.MapPath("iService.asmx") + ".ServiceLevelsDeleteConfirm.log").ServiceLevelsDeleteConfirm(serviceLevelID);
        }

        /// <summary>
        /// Returns the contact property definition list type through the ServiceLevels service,
        /// with no segmentID.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public ContactPropertyDefinitionsGetAllResult ServiceLevelsGetContactProperties()
        {
            return new SolriVan.iService.WebService.Services.ServiceLevels.ServiceLevels(Host(), this, Address(), Server.MapPath("iService.asmx") + ".ServiceLevelsGetContactProperties.log").ServiceLevelsGetContactProperties();
        }
        
        /// <summary>
        /// Paging values pass straight through to SmtpOutPending without checks.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public SmtpOutPendingResult SmtpOutPending(int numResultsPerPage, int pageNumber)
        {
            return new SolriVan.iService.WebService.Services.SmtpOut.SmtpOut(Host(), this, Address(), Server.MapPath("iService.asmx") + ".SmtpOutPending.log").SmtpOutPending(numResultsPerPage, pageNumber);
        }

        /// <summary>
        /// numMinutes is an int forwarded unchanged, so zero or negative values reach the SmtpOut
        /// service.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public SmtpOutDelayResult SmtpOutDelay(string messageID, int numMinutes)
        {
            return new SolriVan.iService.WebService.Services.SmtpOut.SmtpOut(Host(), this, Address(), Server.MapPath("iService.asmx") + ".SmtpOutDelay.log").SmtpOutDelay(messageID,numMinutes);
        }

        /// <summary>
        /// Removes by messageID and reports through BoolWithErrorsResult.
        /// </summary>
        [WebMethod, SoapHeader("sessionID"), SoapHeader("userSpecifiedDomainURL", Direction = SoapHeaderDirection.In), SoapHeader("userSpecifiedHostAddress", Direction = SoapHeaderDirection.In)]
        public BoolWithErrorsResult SmtpOutRemove(string messageID)
        {
            return new SolriVan.iService.WebService.Services.SmtpOut.SmtpOut(Host(), this, Address(), Server.MapPath("iService.asmx") + ".SmtpOutRemove.log").SmtpOutRemove(messageID);
        }
    }
}
