/*
 * Provides web-service operations that list, read, add, modify and delete a tenant's contact
 * property definitions, and that list the value types and the agent-setting properties. Each
 * public method builds a Context from a static name and a WebServiceHelper from the stored session
 * details. It hands WebServiceFunction the Work method of a nested result class together with
 * SessionManager.VerifySession, then returns that helper's result.result. Every Work method checks
 * access rights, normalises its inputs, refreshes the cached definitions before reading them,
 * checks segment admin rights and only then fills its result. A value type travels as "detail"+ID,
 * "property"+ID or a Properties.sqlTypes key, in the same form in GetByID, Modify and ValueTypes.
 */
using System;
using System.Collections.Generic;
using System.Web.Services;
using System.Web.Services.Description;
using System.Xml.Serialization;
using FM;
using Sample;
using SolriVan.Shared;
using SolriVan.Shared.Database;
using static SolriVan.Shared.iService.Database.Procedures;
using SolriVan.Shared.iService.Objects;
using ObjectDefinitions = SolriVan.Shared.iService.Objects.ContactPropertyDefinitions;

namespace SolriVan.iService.WebService.Services.ContactPropertyDefinitions
    {
    using AccessRights = SolriVan.Shared.iService.Objects.AccessRights;
    using InteractionPropertyDefinitions = SolriVan.Shared.iService.Objects.InteractionPropertyDefinitions;
    using Segments = SolriVan.Shared.iService.Objects.Segments;
    using ServiceLevels = SolriVan.Shared.iService.Objects.ServiceLevels;
    /// <summary>
    /// Each public operation pairs this instance with one nested result class whose Work method
    /// does the checks and lookups; members such as tenant, callingAgent, accessRights and result,
    /// used unqualified there, are not declared in this class.
    /// </summary>
    public class ContactPropertyDefinitions : IContactPropertyDefinitions
        {
        /// <summary>
        /// The domain URL, session owner and IP address are kept unchanged and passed to every
        /// WebServiceHelper, alongside SessionManager.VerifySession, before any Work method runs.
        /// </summary>
        private string          domainURL;       
        private ISessionOwner   sessionID;
        private string          ipAddress;
        /// <summary>
        /// Passed to every WebServiceFunction call along with the Context and the Work method.
        /// </summary>
        private string          logFileName;

        /// <summary>
        /// One static name per public operation, passed by reference when that operation's
        /// top-level Context is built.
        /// </summary>
        private static string   nameContactPropertyDefinitionsGetAll;
        private static string   nameContactPropertyDefinitionsGetByID;
        private static string   nameContactPropertyDefinitionsModify;
        private static string   nameContactPropertyDefinitionsAdd;
        private static string   nameContactPropertyDefinitionsValueTypes;
        private static string   nameContactPropertyDefinitionsDeleteEffect;
        private static string   nameContactPropertyDefinitionsDeleteConfirm;
        private static string   nameContactPropertyDefinitionsGetAgentSettings;

        /// <summary>
        /// Only stores its arguments; no value is checked here, so null values reach the helpers as
        /// given.
        /// </summary>
        public
        ContactPropertyDefinitions(string domainURL, ISessionOwner sessionID, string ipAddress, string logFileName)
            {
            this.domainURL  = domainURL;            
            this.sessionID  = sessionID;
            this.ipAddress  = ipAddress;
            this.logFileName = logFileName;
            }

        /// <summary>
        /// Work result for the listing operation; its Work method appends one entry per matching
        /// definition to result.properties.
        /// </summary>
        public class ContactPropertyDefinitionsGetAllResult : ServiceResultImpl<ObjectDefinitions.ContactPropertyDefinitionsGetAllResult>
            {
            /// <summary>
            /// Name for the Work method's own Context, which is chained under the caller's Context.
            /// </summary>
            private static string nameContactPropertyDefinitionsGetAllWork;

            public
            bool
            ContactPropertyDefinitionsGetAllWork(string segmentID, Helper<ContactPropertyDefinitions.ContactPropertyDefinitionsGetAllResult,ContactPropertyDefinitions> webService, IError ierror, Context caller)
                {
                Context enter = new Context(caller, ref nameContactPropertyDefinitionsGetAllWork);
                try
                    {
                    // The caller must hold all three rights (top admin tools, admin segments,
                    // admin contact properties); a false return ends the work as a failure.
                    if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, enter, new AccessRights.SystemRight[] { tenant.accessRights.rightTabTopAdminTools, tenant.accessRights.rightTabAdminSegments, tenant.accessRights.rightTabAdminContactProperties }))
                        return false;
                    // A user error recorded by a check ends the work with true and leaves the
                    // message in ierror; every later validation in this file follows the same
                    // pattern.
                    if (ierror.HaveUserError())
                        return true;

                    // Normalises a null or padded segment ID before the empty check below.
                    segmentID = segmentID.KeepNotNull().Trim();

                    // An empty segment ID is replaced by the hidden segment's ID, so a caller
                    // passing null or blank lists the definitions owned by that segment.
                    if (segmentID.EmptyID())
                        {
                        if (!enter.tenant.segments.GetHiddenSegmentID(ref segmentID, ierror, enter))
                            return false;
                        }

                    // This call passes true as its second argument, where the Add operation passes
                    // false.
                    if (!Segments.ValidateSegmentID(segmentID, true, ierror, enter))
                        return false;
                    if (ierror.HaveUserError())
                        return true;

                    // The calling agent must be able to administer the chosen segment, otherwise
                    // nothing is listed.
                    if (!AccessControlHelper.CanAdminSegment(callingAgent, segmentID, ierror, enter))
                        return false;
                    if (ierror.HaveUserError())
                        return true;

                    // The tenant-wide cache is refreshed before definitionsByID is enumerated;
                    // each definition is refreshed again inside the loop.
                    if (!enter.connection.CheckRefresh(ierror, enter, tenant.contactPropertyDefinitions))
                        return false;

                    List<ContactPropertyDefinition>  definitions = new List<ContactPropertyDefinition>();
                    // Skips special-use definitions and keeps only those whose owner segment
                    // matches segmentID by SameID, so definitions owned by other segments are left
                    // out even when shared.
                    foreach (ContactPropertyDefinition definition in tenant.contactPropertyDefinitions.definitionsByID.Values)
                        {
                        if (tenant.contactPropertyDefinitions.IsSpecialUse(definition))
                            continue;
                        // A refresh failure returns false before result.properties receives any
                        // entry, because the result is filled only after this loop.
                        if (!enter.connection.CheckRefresh(ierror, enter, definition))
                            return false;

                        if (definition.ownerSegmentID.SameID(segmentID))
                            definitions.Add(definition);
                        }
                    // Uses ContactPropertyDefinition's own ordering, so the output order is
                    // whatever that comparison defines.
                    definitions.Sort();

                    // Copies only the name, the property ID and the owning segment of each kept
                    // definition into the response list.
                    foreach (ContactPropertyDefinition definition in definitions)
                        {
                        ObjectDefinitions.ContactPropertyDefinitionsList    one = new ObjectDefinitions.ContactPropertyDefinitionsList();
                        one.name        = definition.name;
                        one.propertyID  = definition.propertyID;
                        one.segmentID   = definition.ownerSegmentID; 

                        result.properties.Add(one);
                        }

                    return true;
                    }
                catch (Exception ex)        { return  ierror.ExceptionError(enter, ex); }
                }
            }


        /// <summary>
        /// Public entry point for listing; segmentID is forwarded untouched, and blank or null is
        /// resolved inside the Work method.
        /// </summary>
        public ObjectDefinitions.ContactPropertyDefinitionsGetAllResult ContactPropertyDefinitionsGetAll(string segmentID)
            {
            Context        enter = new Context(null, ref nameContactPropertyDefinitionsGetAll);
            WebServiceHelper<ContactPropertyDefinitions.ContactPropertyDefinitionsGetAllResult,ContactPropertyDefinitions,string>   
                            webHelper  = new WebServiceHelper<ContactPropertyDefinitions.ContactPropertyDefinitionsGetAllResult,ContactPropertyDefinitions,string>(this, sessionID, domainURL, ipAddress);
            // WebServiceFunction receives the Work delegate, the session check, the log file, the
            // Context and the argument; the returned object is the one the Work method filled.
            webHelper.WebServiceFunction(webHelper.result.ContactPropertyDefinitionsGetAllWork, SessionManager.VerifySession, logFileName, enter, segmentID);
            return  webHelper.result.result;
            }




        /// <summary>
        /// Work result for reading one definition; it flattens the stored value and description
        /// types into the string forms that Modify parses.
        /// </summary>
        public class ContactPropertyDefinitionsGetByIDResult : ServiceResultImpl<ObjectDefinitions.ContactPropertyDefinitionsGetByIDResult>
            {
            private static string nameContactPropertyDefinitionsGetByIDWork;

            public
            bool
            ContactPropertyDefinitionsGetByIDWork(string propertyID, Helper<ContactPropertyDefinitions.ContactPropertyDefinitionsGetByIDResult,ContactPropertyDefinitions> webService, IError ierror, Context caller)
                {
                Context enter = new Context(caller, ref nameContactPropertyDefinitionsGetByIDWork);
                try
                    {
                    if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, enter, new AccessRights.SystemRight[] { tenant.accessRights.rightTabTopAdminTools, tenant.accessRights.rightTabAdminSegments, tenant.accessRights.rightTabAdminContactProperties }))
                        return false;
                    if (ierror.HaveUserError())
                        return true;

                    // Normalises the ID so that a null or padded value becomes a plain lookup key.
                    propertyID = propertyID.KeepNotNull().Trim();

                    if (!enter.connection.CheckRefresh(ierror, enter, tenant.contactPropertyDefinitions))
                        return false;

                    // An unknown ID gives a null from Get and ends with a user error before any
                    // rights on a segment are checked.
                    ContactPropertyDefinition definition = tenant.contactPropertyDefinitions.definitionsByID.Get(propertyID);
                    if (definition == null)
                        return  ierror.UserError(enter ,"Invalid property ID specified.");

                    // Refreshed after the lookup so the fields copied below are current.
                    if (!enter.connection.CheckRefresh(ierror, enter, definition))
                        return false;                    

                    // Admin rights are checked against the definition's owning segment, not
                    // against a segment supplied by the caller.
                    if (!AccessControlHelper.CanAdminSegment(callingAgent, definition.ownerSegmentID, ierror, enter))
                        return false;
                    if (ierror.HaveUserError())
                        return true;

                    // Precedence for the type string: a detail type wins, then a property type,
                    // else the special type as stored. For example, valueDetailTypeID "7" gives
                    // "detail7", and Modify's Substring(6) turns that back into "7".
                    result.name     = definition.name;
                    if (definition.valueDetailTypeID.NotEmpty())
                        result.type = "detail" + definition.valueDetailTypeID;
                    else
                        if (definition.valuePropertyID.NotEmpty())
                        result.type = "property" + definition.valuePropertyID;
                    else
                        result.type = definition.valueSpecialType;
                    // The description type is "detail"+ID when a description detail type is set
                    // and "Text" otherwise; Modify accepts the second form through Compare.Comp
                    // against "text".
                    if (definition.descriptionDetailTypeID.NotEmpty())
                        result.typeDescription = "detail" + definition.descriptionDetailTypeID;
                    else
                        result.typeDescription = "Text";
                    // The remaining flags and the tenant default value are copied unchanged.
                    result.allowMultiple        = definition.allowMultiple;
                    result.hasDescriptions      = definition.hasDescriptions;
                    result.isMultiLine          = definition.isMultiLine;
                    result.isShared             = definition.isShared;
                    result.isOwnerViewable      = definition.isOwnerViewable;
                    result.isOwnerEditable      = definition.isOwnerEditable;
                    result.isAgentSetting       = definition.isAgentSetting;
                    result.tenantDefaultValue   = definition.tenantDefaultValue;

                    return true;
                    }
                catch (Exception ex)        { return  ierror.ExceptionError(enter, ex); }
                }
            }

        /// <summary>
        /// Public entry point for reading one definition by ID; the response carries the same
        /// fields that Modify accepts as details.
        /// </summary>
        public ObjectDefinitions.ContactPropertyDefinitionsGetByIDResult ContactPropertyDefinitionsGetByID(string propertyID)
            {
            Context        enter = new Context(null, ref nameContactPropertyDefinitionsGetByID);
            WebServiceHelper<ContactPropertyDefinitions.ContactPropertyDefinitionsGetByIDResult,ContactPropertyDefinitions,string>   
                            webHelper  = new WebServiceHelper<ContactPropertyDefinitions.ContactPropertyDefinitionsGetByIDResult,ContactPropertyDefinitions,string>(this, sessionID, domainURL, ipAddress);
            webHelper.WebServiceFunction(webHelper.result.ContactPropertyDefinitionsGetByIDWork, SessionManager.VerifySession, logFileName, enter, propertyID);
            return  webHelper.result.result;
            }





        /// <summary>
        /// Work result for modifying a definition; result.success is set only after both the rename
        /// and Modify have succeeded.
        /// </summary>
        public class ContactPropertyDefinitionsModifyResult : ServiceResultImpl<BoolWithErrorsResult>
            {
            private static string nameContactPropertyDefinitionsModifyWork;

            public
            bool
            ContactPropertyDefinitionsModifyWork(string propertyID, ObjectDefinitions.ContactPropertyDefinitionsGetByIDResult details
                                                     , Helper<ContactPropertyDefinitions.ContactPropertyDefinitionsModifyResult,ContactPropertyDefinitions> webService, IError ierror, Context caller)
                {
                Context enter = new Context(caller, ref nameContactPropertyDefinitionsModifyWork);
                try
                    {
                    // Same three rights as the read operations; modification needs no extra right
                    // beyond them.
                    if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, enter, new AccessRights.SystemRight[] { tenant.accessRights.rightTabTopAdminTools, tenant.accessRights.rightTabAdminSegments, tenant.accessRights.rightTabAdminContactProperties }))
                        return false;
                    if (ierror.HaveUserError())
                        return true;

                    // The details object is normalised too, then its name, type and
                    // typeDescription, before any of them are read.
                    propertyID      = propertyID.KeepNotNull().Trim();
                    details         = details.KeepNotNull();
                    details.name    = details.name.KeepNotNull().Trim();
                    details.type    = details.type.KeepNotNull().Trim();
                    details.typeDescription = details.typeDescription.KeepNotNull().Trim();

                    // A blank name, checked after trimming, ends the work before any cache is
                    // touched.
                    if (details.name == "")
                        return  ierror.UserError(enter ,"Property definition name can not be blank.");
                    
                    // The cache is refreshed before the lookup, and the found definition is
                    // refreshed again before its fields are compared.
                    if (!enter.connection.CheckRefresh(ierror, enter, tenant.contactPropertyDefinitions))
                        return false;
                    
                    // The error message echoes the normalised ID that failed to match.
                    ContactPropertyDefinition    definition = tenant.contactPropertyDefinitions.definitionsByID.Get(propertyID);
                    if (definition == null)
                        return  ierror.UserError(enter ,"Invalid property definition ID '{0}' specified.",  propertyID);
                    if (!enter.connection.CheckRefresh(ierror, enter, definition))
                        return false;                    
                    
                    // Rights are checked against the segment that currently owns the definition.
                    if (!AccessControlHelper.CanAdminSegment(callingAgent, definition.ownerSegmentID, ierror, enter))
                        return false;
                    if (ierror.HaveUserError())
                        return true;

                    // For a standard property the name, multi-line, agent-setting, descriptions
                    // and shared flags must equal the stored values; the type, allowMultiple,
                    // owner flags, description type and default value may still change.
                    if (IsStandardProperty(definition))
                        if (!Compare.Comp(details.name, definition.name)
                            || definition.isMultiLine           != details.isMultiLine
                            || definition.isAgentSetting        != details.isAgentSetting
                            || definition.hasDescriptions       != details.hasDescriptions
                            || definition.isShared              != details.isShared)
                            {
                            return  ierror.UserError(enter ,"Can not modify a standard contact property definition.");
                            }

                    // Only one of these three gets a value, chosen by the prefix of details.type;
                    // the other two stay null when passed to Modify.
                    string          typeDetailID = null;
                    ContactPropertyDefinition       typeProperty = null;
                    string          typeSpecial = null;
                    //		                     123456
                    if (details.type.StartsWith("detail"))
                        {
                        typeDetailID = details.type.Substring(6);
                        if (!Lists.ValidateDetailID(typeDetailID, false ,ierror, enter))
                            return false;
                        if (ierror.HaveUserError())
                            return true;
                        }
                    //		                      12345678
                    else if (details.type.StartsWith("property"))
                        {
                        string                  typePropertyID = details.type.Substring(8);
                        if (!enter.connection.CheckRefresh(ierror, enter, tenant.contactPropertyDefinitions))
                            return false;
                        typeProperty = tenant.contactPropertyDefinitions.definitionsByID.Get(typePropertyID);
                        if (typeProperty == null)
                            return  ierror.UserError(enter ,"Invalid type specified: {0}", details.type);
                        }
                    else
                        {
                        // Any other type string must be a key of Properties.sqlTypes; a null
                        // lookup means the type is rejected.
                        if (Properties.sqlTypes[details.type] == null)
                            return  ierror.UserError(enter ,"Invalid type specified: {0}", details.type);
                        typeSpecial = details.type;
                        }

                    // The description detail ID is worked out only when hasDescriptions is true;
                    // otherwise it stays null and is passed to Modify as null.
                    string      description = null;
                    if (details.hasDescriptions)
                        {                    
                        //		                                  123456
                        if (details.typeDescription.StartsWith("detail"))
                            {
                            description = details.typeDescription.Substring(6);
                            if (!Lists.ValidateDetailID(description, false ,ierror, enter))
                                return false;
                            if (ierror.HaveUserError())
                                return true;
                            }
                        else if (!Compare.Comp(details.typeDescription, "text"))
                            {
                            return  ierror.UserError(enter ,"Invalid description type specified: {0}", details.typeDescription);
                            }
                        }

                    //  basic info

                    if (definition.name.CompareTo(details.name) != 0)
                        {
                        // definitionsByName spans the whole tenant, so a name held in any segment
                        // blocks the rename, and the error names that segment.
                        ContactPropertyDefinition   other = tenant.contactPropertyDefinitions.definitionsByName[details.name];
                        if (other != definition  &&  other != null)
                            {
                            string          segmentName = null;
                            if (!enter.tenant.segments.GetSegmentName(other.ownerSegmentID, ref segmentName, ierror, enter))
                                return false;

                            return  ierror.UserError(enter ,"Name {0} is already in use, in segment {1}.", details.name, segmentName);
                            }

                        // Rename is applied first and separately from the Modify call below.
                        if (!definition.Rename(details.name, ierror, enter))
                            return false;
                        }

                    // Passes every setting in one call; typeProperty.GetID() supplies the
                    // referenced property's ID for the "property" type case.
                    if (!definition.Modify(  typeDetailID
                                           , typeProperty.GetID()
                                           , typeSpecial
                                           , details.isMultiLine
                                           , details.isShared
                                           , details.allowMultiple
                                           , details.hasDescriptions
                                           , description
                                           , details.isOwnerViewable
                                           , details.isOwnerEditable
                                           , details.isAgentSetting
                                           , details.tenantDefaultValue
                                           , ierror, enter))
                        {
                        return false;
                        }

                    result.success = true;
                    return true;
                    }
                catch (Exception ex)        { return  ierror.ExceptionError(enter, ex); }
                }
            }

        /// <summary>
        /// Treats a definition as standard when its name matches, through Comp, any static string
        /// member of the ObjectDefinitions type, gathered by reflection. Modify uses it to limit
        /// changes, and DeleteConfirm uses it to refuse deletion.
        /// </summary>
        public static
        bool
        IsStandardProperty(ContactPropertyDefinition  property)
            {
            // Returns true on the first matching name; if no static string matches, including when
            // there are none, the result is false.
            foreach (string    name in SolriVan.Shared.Reflection.GetStaticObjects<string>(typeof(ObjectDefinitions)))
                if (property.name.Comp(name))
                    return true;
            return false;
            }




        /// <summary>
        /// Public entry point for modification; propertyID selects the definition, and details
        /// carries the new settings in the GetByID shape.
        /// </summary>
        public BoolWithErrorsResult ContactPropertyDefinitionsModify(string propertyID, ObjectDefinitions.ContactPropertyDefinitionsGetByIDResult details)
            {
            Context        enter = new Context(null, ref nameContactPropertyDefinitionsModify);
            WebServiceHelper<ContactPropertyDefinitions.ContactPropertyDefinitionsModifyResult,ContactPropertyDefinitions,string,ObjectDefinitions.ContactPropertyDefinitionsGetByIDResult>   
                            webHelper  = new WebServiceHelper<ContactPropertyDefinitions.ContactPropertyDefinitionsModifyResult,ContactPropertyDefinitions,string,ObjectDefinitions.ContactPropertyDefinitionsGetByIDResult>(this, sessionID, domainURL, ipAddress);
            webHelper.WebServiceFunction(webHelper.result.ContactPropertyDefinitionsModifyWork, SessionManager.VerifySession, logFileName, enter, propertyID, details);
            return  webHelper.result.result;
            }




        /// <summary>
        /// Work result for adding a definition; on success result.result holds the new property ID.
        /// </summary>
        private
        class ContactPropertyDefinitionsAddResult : ServiceResultImpl<BoolWithErrorsResult>
            {
            private static string nameContactPropertyDefinitionsAddWork;

            public
            bool
            ContactPropertyDefinitionsAddWork(string propertyName, string segmentID, Helper<ContactPropertyDefinitions.ContactPropertyDefinitionsAddResult, ContactPropertyDefinitions> webService, IError ierror, Context caller)
                {
                Context enter = new Context(caller, ref nameContactPropertyDefinitionsAddWork);
                try
                    {
                    if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, enter, new AccessRights.SystemRight[] { tenant.accessRights.rightTabTopAdminTools, tenant.accessRights.rightTabAdminSegments, tenant.accessRights.rightTabAdminContactProperties }))
                        return false;
                    if (ierror.HaveUserError())
                        return true;

                    // Both inputs are normalised before the blank-name check and the lookups.
                    propertyName    = propertyName.KeepNotNull().Trim();
                    segmentID       = segmentID.KeepNotNull().Trim();

                    // A blank name, judged after trimming, is refused before any cache access.
                    if (propertyName == "")
                        return  ierror.UserError(enter ,"Property definition name can not be blank.");
                    
                    // The cache is refreshed before the name check so that recently added names
                    // are seen.
                    if (!enter.connection.CheckRefresh(ierror, enter, tenant.contactPropertyDefinitions))
                        return false;
                    
                    // Name uniqueness is tenant-wide and is checked before the segment is even
                    // validated.
                    if (tenant.contactPropertyDefinitions.definitionsByName[propertyName] != null)
                        return  ierror.UserError(enter ,"Property definition name '{0}' is already in use.",  propertyName);
                    
                    // This call passes false where GetAll passes true; an empty segment ID is not
                    // replaced here.
                    if (!Segments.ValidateSegmentID(segmentID, false, ierror, enter))
                        return false;
                    if (ierror.HaveUserError())
                        return true;
                    
                    // The agent must be able to administer the segment that will own the new
                    // definition.
                    if (!AccessControlHelper.CanAdminSegment(callingAgent, segmentID, ierror, enter))
                        return false;
                    if (ierror.HaveUserError())
                        return true;

                    ContactPropertyDefinition    definition = null;

                    // Creates the definition in the given segment with four false flags and
                    // returns it through ref; its propertyID becomes the response value.
                    if (!tenant.contactPropertyDefinitions.CreateProperty(propertyName, segmentID, false, false, false, false, ref definition, ierror, enter))
                        return false;

                    result.success  = true;
                    result.result   = definition.propertyID;
                    return true;
                    }
                catch (Exception ex)        { return  ierror.ExceptionError(enter, ex); }
                }

            }
        /// <summary>
        /// Public entry point for adding a definition by name and owning segment.
        /// </summary>
        public BoolWithErrorsResult ContactPropertyDefinitionsAdd(string propertyName, string segmentID)
            {
            Context        enter = new Context(null, ref nameContactPropertyDefinitionsAdd);
            WebServiceHelper<ContactPropertyDefinitions.ContactPropertyDefinitionsAddResult,ContactPropertyDefinitions,string,string>   
                            webHelper  = new WebServiceHelper<ContactPropertyDefinitions.ContactPropertyDefinitionsAddResult,ContactPropertyDefinitions,string,string>(this, sessionID, domainURL, ipAddress);
            webHelper.WebServiceFunction(webHelper.result.ContactPropertyDefinitionsAddWork, SessionManager.VerifySession, logFileName, enter, propertyName, segmentID);
            return  webHelper.result.result;
            }



        /// <summary>
        /// Work result for the list of value types that a definition may be given.
        /// </summary>
        public class ContactPropertyDefinitionsValueTypesResult : ServiceResultImpl<SolriVan.iService.WebService.Services.ContactPropertyDefinitions.ContactPropertyDefinitionsValueTypesResult>
            {
            private static string nameContactPropertyDefinitionsValueTypesWork;

            public
            bool
            ContactPropertyDefinitionsValueTypesWork( HelperBase<ContactPropertyDefinitions.ContactPropertyDefinitionsValueTypesResult, ContactPropertyDefinitions> webService, IError ierror, Context caller)
                {
                Context enter = new Context(caller, ref nameContactPropertyDefinitionsValueTypesWork);
                try
                    {
                    // Listing value types needs the same three admin rights as editing does.
                    if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, enter, new AccessRights.SystemRight[] { tenant.accessRights.rightTabTopAdminTools, tenant.accessRights.rightTabAdminSegments, tenant.accessRights.rightTabAdminContactProperties }))
                        return false;
                    if (ierror.HaveUserError())
                        return true;


                    // Entries are appended in a fixed order: Properties.sqlTypes by sorted key,
                    // then list details, then multi-value properties, and "login" last.
                    foreach (string    typeID in Properties.sqlTypes.KeysSorted())
                        {
                        string      name = Properties.sqlTypes[typeID];
                        result.types.Add(new ObjectDefinitions.ContactPropertyDefinitionsTypesList() { name = name, typeID = typeID});
                        }

                    List<string>       detailIDs = new List<string>();
                    // Detail IDs come back sorted and each becomes a "detail"+ID entry.
                    if (!enter.tenant.lists.DetailIDsSorted(ref detailIDs, ierror, enter))
                        return false;

                    // Each entry is added to the result first, and its name is filled in place by
                    // ref through GetDetailName.
                    foreach (string id in detailIDs)
                        {
                        ObjectDefinitions.ContactPropertyDefinitionsTypesList     one = new ObjectDefinitions.ContactPropertyDefinitionsTypesList();
                        result.types.Add(one);
                        one.typeID = "detail" + id;
                        if (!enter.tenant.lists.GetDetailName(id, ref one.name, ierror, enter))
                            return false;
                        }
    
                    // Only multi-value properties gathered by CollectMultiValueProperties are
                    // offered as types, sorted by name and marked " (Property)"; for example
                    // "Region" with ID 5 gives "Region (Property)" with typeID "property5".
                    ContactPropertyDefinition.List  properties = new ContactPropertyDefinition.List();
                    if (!Implementation.ContactProperty.CollectMultiValueProperties(this, properties, ierror, enter))
                        return false;
                    foreach (ContactPropertyDefinition definition in properties.ItemsSortedByName())
                        {
                        ObjectDefinitions.ContactPropertyDefinitionsTypesList     one = new ObjectDefinitions.ContactPropertyDefinitionsTypesList();
                        one.name = definition.name + " (Property)";
                        one.typeID = "property" + definition.propertyID;
                        result.types.Add(one);
                        }

                    // The login type is appended after all the others with a fixed display name.
                    result.types.Add(new ObjectDefinitions.ContactPropertyDefinitionsTypesList() { name = "Login (Email)", typeID = "login"});

                    return true;
                    }
                catch (Exception ex)        { return  ierror.ExceptionError(enter, ex); }
                }
            }

        /// <summary>
        /// Public entry point for the value-type list; it takes no argument beyond the session.
        /// </summary>
        public SolriVan.iService.WebService.Services.ContactPropertyDefinitions.ContactPropertyDefinitionsValueTypesResult ContactPropertyDefinitionsValueTypes()
            {
            Context     enter = new Context(null, ref nameContactPropertyDefinitionsValueTypes);
            WebServiceHelper<ContactPropertyDefinitions.ContactPropertyDefinitionsValueTypesResult, ContactPropertyDefinitions>   
                        webHelper  = new WebServiceHelper<ContactPropertyDefinitions.ContactPropertyDefinitionsValueTypesResult, ContactPropertyDefinitions>(this, sessionID, domainURL, ipAddress);
            webHelper.WebServiceFunction(webHelper.result.ContactPropertyDefinitionsValueTypesWork, SessionManager.VerifySession, logFileName, enter);
            return  webHelper.result.result;
            }




        /// <summary>
        /// Work result that reports what deleting a definition would touch, without changing
        /// anything.
        /// </summary>
        public class ContactPropertyDefinitionsDeleteEffectResult : ServiceResultImpl<ObjectDefinitions.ContactPropertyDefinitionsDeleteEffectResult>
            {
            private static string nameContactPropertyDefinitionsDeleteEffectWork;

            public
            bool
            ContactPropertyDefinitionsDeleteEffectWork(string propertyID, Helper<ContactPropertyDefinitions.ContactPropertyDefinitionsDeleteEffectResult, ContactPropertyDefinitions> webService, IError ierror, Context caller)
                {
                Context enter = new Context(caller, ref nameContactPropertyDefinitionsDeleteEffectWork);
                try
                    {
                    if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, enter, new AccessRights.SystemRight[] { tenant.accessRights.rightTabTopAdminTools, tenant.accessRights.rightTabAdminSegments, tenant.accessRights.rightTabAdminContactProperties }))
                        return false;
                    if (ierror.HaveUserError())
                        return true;

                    propertyID = propertyID.KeepNotNull().Trim();

                    if (!enter.connection.CheckRefresh(ierror, enter, tenant.contactPropertyDefinitions))
                        return false;

                    ContactPropertyDefinition    definition = tenant.contactPropertyDefinitions.definitionsByID.Get(propertyID);
                    if (definition == null)
                        return  ierror.UserError(enter ,"Invalid property ID specified.");
                    if (!enter.connection.CheckRefresh(ierror, enter, definition))
                        return false;

                    if (!AccessControlHelper.CanAdminSegment(callingAgent, definition.ownerSegmentID, ierror, enter))
                        return false;
                    if (ierror.HaveUserError())
                        return true;

                    //  Number of values in use
                    if (!iServiceContactPropertyDefinitionsDeleteEffectValueCount.SingleResultInteger(enter.connection, definition.StringID(), ref result.numValuesExisting, ierror, enter))
                        return false;

                    //  References
                    ContactPropertyDefinition.List     referencesByContacts = new ContactPropertyDefinition.List();
                    // Contact definitions whose type refers to this one are each refreshed and
                    // shown as segment name, " -- ", then definition name; for example "Sales --
                    // Region".
                    if (!tenant.contactPropertyDefinitions.ReferencedBy(definition, ref referencesByContacts, ierror, enter))
                        return false;
                    foreach (ContactPropertyDefinition  rdefinition in referencesByContacts.Values)
                        {
                        if (!enter.connection.CheckRefresh(ierror, enter, rdefinition))
                            return false;

                        ObjectDefinitions.ContactPropertyDefinitionsList    one = new ObjectDefinitions.ContactPropertyDefinitionsList();
                        if (!enter.tenant.segments.GetSegmentName(rdefinition.ownerSegmentID, ref one.name, ierror, enter))
                            return false;
                                    
                        one.name         = one.name + " -- " + rdefinition.name;
                        one.propertyID   = rdefinition.propertyID;
                        one.segmentID    = rdefinition.ownerSegmentID;

                        result.valuesForContactProperties.Add(one);
                        }


                    // Interaction definitions referring to this one are built through ForProperty,
                    // then their name is overwritten with the same "segment -- name" form.
                    InteractionPropertyDefinition.List     referencesByInteracitons = new InteractionPropertyDefinition.List();
                    if (!tenant.interactionPropertyDefinitions.ReferencedBy(definition, ref referencesByInteracitons, ierror, enter))
                        return false;
                    foreach (InteractionPropertyDefinition  rdefinition in referencesByInteracitons.Values)
                        {
                        if (!enter.connection.CheckRefresh(ierror, enter, rdefinition))
                            return false;

                        InteractionPropertyDefinitions.InteractionPropertyDefinitionsList   one = null;
                        if (!InteractionPropertyDefinitions.InteractionPropertyDefinitionsList.ForProperty(rdefinition, ref one, ierror, enter))
                            return false;

                        if (!enter.tenant.segments.GetSegmentName(rdefinition.segmentID, ref one.name, ierror, enter))
                            return false;
                                    
                        one.name         = one.name + " -- " + rdefinition.name;

                        result.valuesForInteractionProperties.Add(one);
                        }
                                     

                    
                    // Service levels that reference the definition are collected by ID and
                    // converted into the response's list.
                    StringSet      referencedBy = new StringSet();
                    if (!enter.tenant.serviceLevels.ThatReference(definition, referencedBy, ierror, enter))
                        return false;

                    if (!ServiceLevels.ServiceLevelsList.ServiceLevelList(referencedBy.Values, result.serviceLevels, ierror, enter))
                        return false;

                    return true;
                    }
                catch (Exception ex)        { return  ierror.ExceptionError(enter, ex); }
                }
            }

        /// <summary>
        /// Public entry point for the deletion preview; its answer lists the same references that
        /// DeleteConfirm retypes or refuses on.
        /// </summary>
        public ObjectDefinitions.ContactPropertyDefinitionsDeleteEffectResult ContactPropertyDefinitionsDeleteEffect(string propertyID)
            {
            Context        enter = new Context(null, ref nameContactPropertyDefinitionsDeleteEffect);
            WebServiceHelper<ContactPropertyDefinitions.ContactPropertyDefinitionsDeleteEffectResult, ContactPropertyDefinitions, string>   
                            webHelper  = new WebServiceHelper<ContactPropertyDefinitions.ContactPropertyDefinitionsDeleteEffectResult, ContactPropertyDefinitions, string>(this, sessionID, domainURL, ipAddress);
            webHelper.WebServiceFunction(webHelper.result.ContactPropertyDefinitionsDeleteEffectWork, SessionManager.VerifySession, logFileName, enter, propertyID);
            return  webHelper.result.result;
            }




        /// <summary>
        /// Work result that performs the deletion once the preview has been seen.
        /// </summary>
        private
        class ContactPropertyDefinitionsDeleteConfirmResult : ServiceResultImpl<BoolWithErrorsResult>
            {
            private static string nameContactPropertyDefinitionsDeleteConfirmWork;

            public
            bool
            ContactPropertyDefinitionsDeleteConfirmWork(string propertyID, Helper<ContactPropertyDefinitions.ContactPropertyDefinitionsDeleteConfirmResult, ContactPropertyDefinitions> webService, IError ierror, Context caller)
                {
                Context enter = new Context(caller, ref nameContactPropertyDefinitionsDeleteConfirmWork);
                try
                    {
                    if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, enter, new AccessRights.SystemRight[] { tenant.accessRights.rightTabTopAdminTools, tenant.accessRights.rightTabAdminSegments, tenant.accessRights.rightTabAdminContactProperties }))
                        return false;
                    if (ierror.HaveUserError())
                        return true;

                    // Normalises the ID; unlike the other lookups, the error message below echoes
                    // it.
                    propertyID = propertyID.KeepNotNull().Trim();

                    if (!enter.connection.CheckRefresh(ierror, enter, tenant.contactPropertyDefinitions))
                        return false;

                    ContactPropertyDefinition    definition = tenant.contactPropertyDefinitions.definitionsByID.Get(propertyID);
                    if (definition == null)
                        return  ierror.UserError(enter ,"Invalid property ID specified: {0}", propertyID);
                    if (!enter.connection.CheckRefresh(ierror, enter, definition))
                        return false;

                    // Rights are checked against the owning segment before anything is changed.
                    if (!AccessControlHelper.CanAdminSegment(callingAgent, definition.ownerSegmentID, ierror, enter))
                        return false;
                    if (ierror.HaveUserError())
                        return true;

                    // Standard definitions, as judged by IsStandardProperty, can never be deleted.
                    if (IsStandardProperty(definition))
                        return  ierror.UserError(enter ,"Can not delete a standard contact property definition.");

                    //  service levels
                    StringSet      referencedBy = new StringSet();
                    if (!enter.tenant.serviceLevels.ThatReference(definition, referencedBy, ierror, enter))
                        return false;
                    if (referencedBy.Count > 0)
                        return  ierror.UserError(enter ,"Can not delete Contact Property because it is used in a Service Level.");

                    //   Change references to this type
                    ContactPropertyDefinition.List     contactReferences = new ContactPropertyDefinition.List();
                    if (!tenant.contactPropertyDefinitions.ReferencedBy(definition, ref contactReferences, ierror, enter))
                        return false;
                    foreach (ContactPropertyDefinition  rdefinition in contactReferences.Values)
                        {
                        if (!enter.connection.CheckRefresh(ierror, enter, rdefinition))
                            return false;
                        
                        if (!rdefinition.Modify(null, null, "text", rdefinition.isMultiLine, rdefinition.isShared, rdefinition.allowMultiple, rdefinition.hasDescriptions, rdefinition.descriptionDetailTypeID, rdefinition.isOwnerViewable, rdefinition.isOwnerEditable, rdefinition.isAgentSetting, rdefinition.tenantDefaultValue, ierror, enter))
                            return false;
                        }

                    // Interaction definitions get the same retyping, keeping their purpose and
                    // isRequired values.
                    InteractionPropertyDefinition.List     interactionReferences = new InteractionPropertyDefinition.List();
                    if (!tenant.interactionPropertyDefinitions.ReferencedBy(definition, ref interactionReferences, ierror, enter))
                        return false;
                    foreach (InteractionPropertyDefinition  rdefinition in interactionReferences.Values)
                        {
                        if (!enter.connection.CheckRefresh(ierror, enter, rdefinition))
                            return false;

                        if (!rdefinition.Modify(null, null, "text", rdefinition.isMultiLine, rdefinition.isShared, rdefinition.allowMultiple, rdefinition.hasDescriptions, rdefinition.descriptionDetailTypeID, rdefinition.isOwnerViewable, rdefinition.isOwnerEditable, rdefinition.purpose, rdefinition.isRequired, ierror, enter))
                            return false;
                        }

                    // Stored values are removed before the definition itself; the order is retype
                    // references, delete values, delete definition.
                    if (!definition.DeleteAllValues(ierror, enter))
                        return false;



                    // Only after this succeeds is result.success set.
                    if (!tenant.contactPropertyDefinitions.Delete(definition, ierror, enter))
                        return false;

                    result.success = true;
                    return true;
                    }
                catch (Exception ex)        { return  ierror.ExceptionError(enter, ex); }
                }
            }


        /// <summary>
        /// Public entry point that carries out the deletion by property ID.
        /// </summary>
        public BoolWithErrorsResult ContactPropertyDefinitionsDeleteConfirm(string propertyID)
            {
            Context        enter = new Context(null, ref nameContactPropertyDefinitionsDeleteConfirm);
            WebServiceHelper<ContactPropertyDefinitions.ContactPropertyDefinitionsDeleteConfirmResult, ContactPropertyDefinitions, string>   
                            webHelper  = new WebServiceHelper<ContactPropertyDefinitions.ContactPropertyDefinitionsDeleteConfirmResult, ContactPropertyDefinitions, string>(this, sessionID, domainURL, ipAddress);
            webHelper.WebServiceFunction(webHelper.result.ContactPropertyDefinitionsDeleteConfirmWork, SessionManager.VerifySession, logFileName, enter, propertyID);
            return  webHelper.result.result;
            }




        /// <summary>
        /// Work result listing the definitions that an agent can set for themselves; it reuses the
        /// GetAll response type.
        /// </summary>
        public class ContactPropertyDefinitionsGetAgentSettingsResult : ServiceResultImpl<ObjectDefinitions.ContactPropertyDefinitionsGetAllResult>
            {
            private static string nameContactPropertyDefinitionsGetAgentSettingsWork;

            public
            bool
            ContactPropertyDefinitionsGetAgentSettingsWork(Helper<ContactPropertyDefinitions.ContactPropertyDefinitionsGetAgentSettingsResult, ContactPropertyDefinitions> webService, IError ierror, Context caller)
                {
                Context enter = new Context(caller, ref nameContactPropertyDefinitionsGetAgentSettingsWork);
                try
                    {
                    // Only the top admin tools right is required here, fewer than for the other
                    // operations.
                    if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, enter, new AccessRights.SystemRight[] { tenant.accessRights.rightTabTopAdminTools }))
                        return false;
                    if (ierror.HaveUserError())
                        return true;

                    // Collects every segment the calling agent can access, to filter the
                    // definitions below.
                    StringSet       accessSegments = new StringSet();
                    if (!callingAgent.GetAllSegmentAccess(accessSegments, ierror, enter))
                        return false;

                    if (!enter.connection.CheckRefresh(ierror, enter, tenant.contactPropertyDefinitions))
                        return false;

                    // Walks every definition by name, refreshing each; one is listed when its
                    // owner segment is accessible or it is shared, and it is both an agent setting
                    // and owner-editable.
                    foreach (ContactPropertyDefinition definition in tenant.contactPropertyDefinitions.definitionsByID.ItemsSortedByName())
                        {
                        if (!enter.connection.CheckRefresh(ierror, enter, definition))
                            return false;

                        // An entry is built for every definition but added to the result only when
                        // both conditions hold.
                        ObjectDefinitions.ContactPropertyDefinitionsList    one = new ObjectDefinitions.ContactPropertyDefinitionsList();

                        if (accessSegments.Has(definition.ownerSegmentID) || definition.isShared)
                            if (definition.isAgentSetting && definition.isOwnerEditable)
                                {
                                one.propertyID  = definition.propertyID;
                                one.name        = definition.name;

                                string      segmentName;
                                string      personalSegmentID = null;
                                // The hidden segment ID is fetched for each included definition so
                                // that the label below can tell global definitions apart.
                                if (!enter.tenant.segments.GetHiddenSegmentID(ref personalSegmentID, ierror, enter))
                                    return false;

                                segmentName = null;
                                if (!tenant.segments.GetSegmentName(definition.ownerSegmentID, ref segmentName, ierror, enter))
                                    return false;

                                // Owner equal to the hidden segment gives " (Global)"; otherwise
                                // two spaces and the segment name in brackets are added, so
                                // "Region" owned by "Sales" becomes "Region  (Sales)".
                                one.name        += definition.ownerSegmentID.SameID(personalSegmentID) ? " (Global)" : "  (" + segmentName + ")";
                                one.segmentID   = definition.ownerSegmentID; 

                                result.properties.Add(one);
                                }
                        }

                    return true;
                    }
                catch (Exception ex)        { return  ierror.ExceptionError(enter, ex); }
                }
            }

        /// <summary>
        /// Public entry point for the agent-settings list; it takes no argument, and the segment
        /// filter comes from the calling agent.
        /// </summary>
        public ObjectDefinitions.ContactPropertyDefinitionsGetAllResult ContactPropertyDefinitionsGetAgentSettings()
            {
            Context     enter = new Context(null, ref nameContactPropertyDefinitionsGetAgentSettings);
            WebServiceHelper<ContactPropertyDefinitions.ContactPropertyDefinitionsGetAgentSettingsResult,ContactPropertyDefinitions> 
                            webHelper  = new WebServiceHelper<ContactPropertyDefinitions.ContactPropertyDefinitionsGetAgentSettingsResult,ContactPropertyDefinitions>(this, sessionID, domainURL, ipAddress);
            webHelper.WebServiceFunction(webHelper.result.ContactPropertyDefinitionsGetAgentSettingsWork, SessionManager.VerifySession, logFileName, enter);
            return  webHelper.result.result;
            }

        }
    }
