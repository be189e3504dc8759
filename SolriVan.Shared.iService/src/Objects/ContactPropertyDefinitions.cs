/*
 * Keeps a per-tenant cache of contact property definitions and loads the per-property details that
 * callers list, create and delete. Refresh reads every ID and name from the database into two
 * lookup tables, one by ID and one by name. It then resolves a fixed set of well-known names into
 * fields and, in strict mode, fails if any of them is missing. Load adds a second, lazily filled
 * cache of full Definition rows, plus a set of IDs that returned no row. The static
 * ContactPropertyDefinitionsGetAll refreshes the cache first, then Loads each ID and filters by
 * segment access and caller type. CreateProperty, Delete and the nested result classes keep both
 * lookup tables in step with database changes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using SolriVan.Shared.Database;
using static SolriVan.Shared.iService.Database.Procedures;
using SolriVan.Shared.iService.Objects.FormMaker;
using Sample;

namespace SolriVan.Shared.iService.Objects
{
    public class ContactPropertyDefinitions : CachedData
    {
        /// <summary>
        /// The owning tenant, set once in the constructor; Load uses its segments to fill in
        /// ownerSegmentName.
        /// </summary>
        public Tenant tenant;

        /// <summary>
        /// Keyed by propertyID. Refresh swaps in a new table, while CreateProperty and Delete
        /// change it in place, so a held reference can go stale after a Refresh.
        /// </summary>
        public ContactPropertyDefinition.List definitionsByID = new ContactPropertyDefinition.List();
        /// <summary>
        /// Keyed by name and rebuilt from empty on each Refresh. If two rows share a name, the
        /// later row wins.
        /// </summary>
        public StringTable<ContactPropertyDefinition> definitionsByName = new StringTable<ContactPropertyDefinition>();

        /// <summary>
        /// Lookup keys into definitionsByName. Of these, only the names with a matching property
        /// field are resolved in Refresh; Address1 through Country are kept as names only.
        /// </summary>
        public static readonly string namePropertyFirstName = "First Name";
        public static readonly string namePropertyMiddleInitial = "Middle Initial";
        public static readonly string namePropertyLastName = "Last Name";
        public static readonly string namePropertyPhone = "Phone";
        public static readonly string namePropertyAddress = "Address";
        public static readonly string namePropertyCustomerType = "Customer Type";
        public static readonly string namePropertyCompany = "Company";
        public static readonly string namePropertyJobTitle = "Job Title";
        public static readonly string namePropertyAddress1 = "Address1";
        public static readonly string namePropertyAddress2 = "Address2";
        public static readonly string namePropertyCity = "City";
        public static readonly string namePropertyState = "State";
        public static readonly string namePropertyPostalCode = "Postal Code";
        public static readonly string namePropertyCountry = "Country";
        public static readonly string namePropertySubscriptions = "Subscriptions";
        public static readonly string namePropertySubscriptionsOptOut = "SubscriptionsOptOut";

        /// <summary>
        /// Agent-setting names, resolved during Refresh exactly like the contact property names
        /// above.
        /// </summary>
        public static readonly string nameAgentSettingReceiveNotifications = "Receive Notifications";
        public static readonly string nameAgentSettingNotificationAddress = "Notification Address";
        public static readonly string nameAgentSettingEmptyInboxWhenLoggedOut = "Empty Inbox When Logged Out";
        public static readonly string nameAgentSettingInactivityTimeoutMinutes = "Inactivity Timeout Minutes";

        /// <summary>
        /// Defaults for three of the four agent settings. Notification Address has no default here.
        /// </summary>
        public static readonly bool defaultAgentSettingEmptyInboxWhenLoggedOut = false;
        public static readonly int defaultAgentSettingInactivityTimeoutMinutes = 90;
        public static readonly bool defaultAgentSettingReceiveNotifications = false;

        /// <summary>
        /// Resolved by name on each Refresh. When strictChecking is on, each must be non-null for
        /// Refresh to succeed.
        /// </summary>
        public ContactPropertyDefinition propertyFirstName;
        public ContactPropertyDefinition propertyMiddleInitial;
        public ContactPropertyDefinition propertyLastName;
        public ContactPropertyDefinition propertyPhone;
        public ContactPropertyDefinition propertyAddress;
        public ContactPropertyDefinition propertyCustomerType;
        public ContactPropertyDefinition propertyCompany;
        public ContactPropertyDefinition propertyJobTitle;
        public ContactPropertyDefinition propertySubscriptions;
        public ContactPropertyDefinition propertySubscriptionsOptOut;

        public ContactPropertyDefinition agentSettingReceiveNotifications;
        public ContactPropertyDefinition agentSettingNotificationAddress;
        public ContactPropertyDefinition agentSettingEmptyInboxWhenLoggedOut;
        public ContactPropertyDefinition agentSettingInactivityTimeoutMinutes;

        /// <summary>
        /// Lazy cache of full detail rows filled by Load, keyed by the trimmed propertyID. Refresh,
        /// CreateProperty and Delete do not touch it.
        /// </summary>
        private StringTable<Definition> definitions = new StringTable<Definition>();
        /// <summary>
        /// IDs for which the detail query returned no row. Load answers success with null data for
        /// these and does not query again.
        /// </summary>
        private StringSet badIDs = new StringSet();

        public ContactPropertyDefinitions(Tenant owner)
        {
            tenant = owner;
        }

        /// <summary>
        /// Defaults to strict checking, so a missing standard property makes the refresh fail.
        /// </summary>
        public override bool Refresh(Connection connection, IError ierror, Context caller)
        {
            return Refresh(connection, true, ierror, caller);
        }

        public override bool Refresh(Connection connection, bool strictChecking, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameRefresh);

            try
            {
                // A null invocation means the query failed and the error has already been
                // reported. The method returns before the swap below, so the existing tables stay
                // intact.
                using (Invocation invocation = iServiceContactPropertyDefinitionsList.Invoke(connection, ierror, context))
                {
                    if (invocation == null)
                    {
                        return false;
                    }

                    // The previous table is kept only so objects can be reused. A definition whose
                    // ID survives keeps the same instance and only its name is updated, so
                    // references held elsewhere still point at live objects.
                    ContactPropertyDefinition.List oldDefinitionsByID = definitionsByID;
                    definitionsByID = new ContactPropertyDefinition.List();
                    definitionsByName.Clear();

                    while (invocation.Read())
                    {
                        // Column 0 is the property ID and column 1 the name. IDs missing from the
                        // new result set are dropped because they are never copied over.
                        string propertyID = invocation.GetString(0);
                        string name = invocation.GetString(1);

                        ContactPropertyDefinition definition = oldDefinitionsByID.Get(propertyID);
                        if (definition == null)
                        {
                            definition = new ContactPropertyDefinition(this);
                            definition.propertyID = propertyID;
                        }
                        definition.name = name;

                        definitionsByID.Add(definition);
                        definitionsByName[definition.name] = definition;
                    }
                }

                // Each field is re-resolved from the rebuilt name table. A name absent from the
                // database leaves its field null, which the strict check below treats as missing.
                propertyFirstName = definitionsByName[namePropertyFirstName];
                propertyLastName = definitionsByName[namePropertyLastName];
                propertyMiddleInitial = definitionsByName[namePropertyMiddleInitial];
                propertyPhone = definitionsByName[namePropertyPhone];
                propertyAddress = definitionsByName[namePropertyAddress];
                propertyCustomerType = definitionsByName[namePropertyCustomerType];
                propertyCompany = definitionsByName[namePropertyCompany];
                propertyJobTitle = definitionsByName[namePropertyJobTitle];
                propertySubscriptions = definitionsByName[namePropertySubscriptions];
                propertySubscriptionsOptOut = definitionsByName[namePropertySubscriptionsOptOut];

                agentSettingReceiveNotifications = definitionsByName[nameAgentSettingReceiveNotifications];
                agentSettingNotificationAddress = definitionsByName[nameAgentSettingNotificationAddress];
                agentSettingEmptyInboxWhenLoggedOut = definitionsByName[nameAgentSettingEmptyInboxWhenLoggedOut];
                agentSettingInactivityTimeoutMinutes = definitionsByName[nameAgentSettingInactivityTimeoutMinutes];

                // With strictChecking off, null standard fields are accepted and true is returned.
                // Callers must then null-check these fields themselves.
                if (strictChecking)
                {
                    if (propertyFirstName == null || propertyLastName == null || propertyMiddleInitial == null ||
                        propertyPhone == null || propertyAddress == null || propertyCustomerType == null ||
                        propertyCompany == null || propertyJobTitle == null || propertySubscriptions == null ||
                        propertySubscriptionsOptOut == null || agentSettingReceiveNotifications == null ||
                        agentSettingNotificationAddress == null || agentSettingInactivityTimeoutMinutes == null ||
                        agentSettingEmptyInboxWhenLoggedOut == null)
                    {
                        return ierror.InternalError(context, "Failed to find one of the standard property definitions.");
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        /// <summary>
        /// One row of detail for a property, as filled by Load from columns 0–13 of the get-by-ID
        /// query. ownerSegmentName is filled afterwards from the tenant's segments.
        /// </summary>
        public class Definition
        {
            public string propertyID; // cache key
            public string name;
            public string valueDetailTypeID;
            public string valuePropertyID;
            public string valueSpecialType;
            public string ownerSegmentID;
            public string ownerSegmentName;
            public bool isMultiLine;
            public bool isShared;
            public bool allowMultiple;
            public bool hasDescriptions;
            public string descriptionDetailTypeID;
            public bool isOwnerViewable;
            public bool isOwnerEditable;
            public bool isAgentSetting;
            public string tenantDefaultValue;

            /// <summary>
            /// A property is numeric when its valueSpecialType matches "number" under
            /// CompareID.SameID. A null special type is compared as is.
            /// </summary>
            public bool IsNumber()
            {
                return CompareID.SameID(valueSpecialType, "number");
            }
        }

        /// <summary>
        /// Summary row (ID, name, segment) used in the list and delete-effect results.
        /// </summary>
        public class ContactPropertyDefinitionsList
        {
            public string propertyID;
            public string name;
            public string segmentID;
            public string segmentName;

            /// <summary>
            /// Builds a fresh item from the live definition and looks up the owning segment's name.
            /// The hidden global segment's name is then replaced with "Global", matching how
            /// ContactPropertyDefinitionsGetAll labels it.
            /// </summary>
            public static bool ForProperty(ContactPropertyDefinition property, ref ContactPropertyDefinitionsList item, IError ierror, Context caller)
            {
                Context context = new Context(caller, ref nameForProperty);

                try
                {
                    item = new ContactPropertyDefinitionsList();
                    item.name = property.name;
                    item.propertyID = property.propertyID;
                    item.segmentID = property.ownerSegmentID;

                    // If the segment lookup fails, false is returned, but item has already been
                    // replaced with the partly filled object.
                    if (!context.tenant.segments.GetSegmentName(property.ownerSegmentID, ref item.segmentName, ierror, context))
                    {
                        return false;
                    }

                    if (CompareID.SameID(item.segmentID, context.tenant.segments._hiddenGlobalSegmentID))
                    {
                        item.segmentName = "Global";
                    }
                    return true;
                }
                catch (Exception e)
                {
                    return ierror.ExceptionError(context, e);
                }
            }
        }

        /// <summary>
        /// Serialized with each entry as a "property" element. IsNullable = false means null
        /// entries are not written with an xsi:nil marker.
        /// </summary>
        public class ContactPropertyDefinitionsGetAllResult
        {
            [System.Xml.Serialization.XmlElement("property", IsNullable = false)]
            public List<ContactPropertyDefinitionsList> properties = new List<ContactPropertyDefinitionsList>();
        }

        public class ContactPropertyDefinitionsTypesList
        {
            public string name;
            public string typeID;
        }

        /// <summary>
        /// Flat result shape for a single property. No code here fills it.
        /// </summary>
        public class ContactPropertyDefinitionsGetByIDResult
        {
            public string segmentID;
            public string name;
            public string type;
            public bool isMultiLine;
            public bool allowMultiple;
            public bool hasDescriptions;
            public string typeDescription;
            public bool isShared;
            public bool isOwnerViewable;
            public bool isOwnerEditable;
            public string purpose;
            public bool isAgentSetting;
            public string tenantDefaultValue;
        }

        /// <summary>
        /// Describes what deleting a property would affect: how many values exist, which contact
        /// and interaction property definitions reference it, and which service levels use it.
        /// </summary>
        public class ContactPropertyDefinitionsDeleteEffectResult
        {
            [System.Xml.Serialization.XmlElement("contactProperties", IsNullable = false)]
            public List<ContactPropertyDefinitionsList> valuesForContactProperties = new List<ContactPropertyDefinitionsList>();
            [System.Xml.Serialization.XmlElement("interactionProperties", IsNullable = false)]
            public List<InteractionPropertyDefinitions.InteractionPropertyDefinitionsList> valuesForInteractionProperties = new List<InteractionPropertyDefinitions.InteractionPropertyDefinitionsList>();
            [System.Xml.Serialization.XmlElement("servicelevel", IsNullable = false)]
            public List<ServiceLevels.ServiceLevelsList> serviceLevels = new List<ServiceLevels.ServiceLevelsList>();
            public int numValuesExisting;

            /// <summary>
            /// Fills all four parts in order and stops at the first failure. Lists already filled
            /// stay as they are, so a failed call can leave a partial result.
            /// </summary>
            public bool For(ContactPropertyDefinition property, IError ierror, Context caller)
            {
                Context context = new Context(caller, ref nameFor);

                try
                {
                    // Stores the count of existing values for the property straight into
                    // numValuesExisting.
                    if (!iServiceContactPropertyDefinitionsDeleteEffectValueCount.SingleResultInteger(context.connection, CompareID.StringID(property), ref numValuesExisting, ierror, context))
                    {
                        return false;
                    }

                    // ReferencedBy appends to this list, so it starts out empty to hold only this
                    // property's referrers.
                    ContactPropertyDefinition.List referencedBy = new ContactPropertyDefinition.List();

                    if (!context.tenant.contactPropertyDefinitions.ReferencedBy(property, ref referencedBy, ierror, context))
                    {
                        return false;
                    }

                    foreach (ContactPropertyDefinition contactPropertyDefinition in referencedBy.Values)
                    {
                        // Each referencing definition is refreshed before its ownerSegmentID and
                        // name are read, so the label reflects current data.
                        if (!context.connection.CheckRefresh(ierror, context, contactPropertyDefinition))
                        {
                            return false;
                        }

                        ContactPropertyDefinitionsList item = new ContactPropertyDefinitionsList();
                        // The segment name is written into item.name and then the property name is
                        // appended. For example, segment "Sales" and property "Region" give "Sales
                        // -- Region".
                        if (!context.tenant.segments.GetSegmentName(contactPropertyDefinition.ownerSegmentID, ref item.name, ierror, context))
                        {
                            return false;
                        }
                        item.name = item.name + " -- " + contactPropertyDefinition.name;
                        item.propertyID = contactPropertyDefinition.propertyID;
                        item.segmentID = contactPropertyDefinition.ownerSegmentID;
                        valuesForContactProperties.Add(item);
                    }

                    // format InteractionPropertyDefinitions effect info
                    InteractionPropertyDefinition.List referencedBy1 = new InteractionPropertyDefinition.List();
                    if (!context.tenant.interactionPropertyDefinitions.ReferencedBy(property, ref referencedBy1, ierror, context))
                    {
                        return false;
                    }

                    foreach (InteractionPropertyDefinition interactionPropertyDefinition in referencedBy1.Values)
                    {
                        if (!context.connection.CheckRefresh(ierror, context, interactionPropertyDefinition))
                        {
                            return false;
                        }

                        InteractionPropertyDefinitions.InteractionPropertyDefinitionsList item = null;
                        // ForProperty builds the item, but item.name is then overwritten by the
                        // segment lookup. The label therefore takes the same "segment -- name"
                        // form as the contact entries.
                        if (!InteractionPropertyDefinitions.InteractionPropertyDefinitionsList.ForProperty(interactionPropertyDefinition, ref item, ierror, context))
                        {
                            return false;
                        }

                        if (!context.tenant.segments.GetSegmentName(interactionPropertyDefinition.segmentID, ref item.name, ierror, context))
                        {
                            return false;
                        }
                        item.name = item.name + " -- " + interactionPropertyDefinition.name;
                        valuesForInteractionProperties.Add(item);
                    }

                    // format ServiceLevel effect info
                    StringSet result = new StringSet();
                    // Collects the IDs of service levels that reference the property into a set,
                    // so each service level appears once. They are then expanded into summary
                    // rows.
                    if (!context.tenant.serviceLevels.ThatReference(property, result, ierror, context))
                    {
                        return false;
                    }

                    if (!ServiceLevels.ServiceLevelsList.ServiceLevelList(result.Values, serviceLevels, ierror, context))
                    {
                        return false;
                    }
                    return true;
                }
                catch (Exception e)
                {
                    return ierror.ExceptionError(context, e);
                }
            }
        }

        #region isSpecial functions
        /// <summary>
        /// Compares by object identity with the two resolved subscription fields. It only matches
        /// after a Refresh has set them, and only for the same instances.
        /// </summary>
        public bool IsSpecialUse(ContactPropertyDefinition property)
        {
            return (property == propertySubscriptions || property == propertySubscriptionsOptOut);
        }

        /// <summary>
        /// Name-based form of the check, usable on a Definition that has no
        /// ContactPropertyDefinition instance. ContactPropertyDefinitionsGetAll uses it to hide the
        /// subscription properties.
        /// </summary>
        public static bool IsSpecialUse(string name)
        {
            return Compare.Comp( name, ContactPropertyDefinitions.namePropertySubscriptions) ||
                   Compare.Comp( name, ContactPropertyDefinitions.namePropertySubscriptionsOptOut);
        }
        #endregion

        #region static function(s)
        /// <summary>
        /// Each method passes its own static field by ref when building its Context.
        /// </summary>
        static string nameRefresh;
        static string nameCreateProperty;
        static string nameReferencedBy;
        static string nameDelete;
        static string nameLoad;
        static string nameContactPropertyDefinitionsGetAll;
        static string nameForProperty;
        static string nameFor;

        /// <summary>
        /// Inserts the property in the database, which returns the new ID into
        /// definition.propertyID. The object is then added to both lookup tables. The flag
        /// arguments go only to the database and are not stored on the returned object.
        /// </summary>
        public bool CreateProperty(string name, string ownerSegmentID, bool isMultiLine, bool isShared, bool allowMultiple, bool hasDescriptions,
            ref ContactPropertyDefinition definition, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameCreateProperty);

            try
            {
                // The ref parameter is assigned before the insert, so on failure the caller holds
                // an object with no propertyID that was never added to the tables.
                definition = new ContactPropertyDefinition(this);
                definition.name = name;
                definition.ownerSegmentID = ownerSegmentID;

                if (!iServiceContactPropertyDefinitionsAdd.SingleResultString(context.connection, CompareID.StringID(ownerSegmentID), name,
                    isMultiLine, isShared, allowMultiple, hasDescriptions, ref definition.propertyID, ierror, context))
                {
                    return false;
                }

                definitionsByID.Add(definition);
                definitionsByName[definition.name] = definition;
                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        /// <summary>
        /// Gets the IDs of contact property definitions that reference the given property and maps
        /// them to cached objects. Results are appended to the caller's list, which is not cleared
        /// first.
        /// </summary>
        public bool ReferencedBy(ContactPropertyDefinition property, ref ContactPropertyDefinition.List referencedBy, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameReferencedBy);

            try
            {
                List<string> list = new List<string>();
                if (!iServiceContactPropertyDefinitionsDeleteEffectContactProperties.ArrayOfStrings(context.connection, CompareID.StringID(property), ref list, ierror, context))
                {
                    return false;
                }

                // The cache is refreshed only after the ID list is read, so IDs created since the
                // last Refresh can be found in definitionsByID.
                if (!context.connection.CheckRefresh(ierror, context, this))
                {
                    return false;
                }

                foreach (string propertyID in list)
                {
                    ContactPropertyDefinition definition = definitionsByID.Get(propertyID);
                    if (definition == null)
                    {
                        // An ID the refreshed cache does not know is treated as an internal error,
                        // and the method stops partway with some items possibly already appended.
                        return ierror.InternalError(context, "Read invalid property ID from database: {0}", propertyID);
                    }
                    referencedBy.Add(definition);
                }
                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        /// <summary>
        /// Deletes in the database first and touches the tables only on success. A failed delete
        /// leaves the cache unchanged.
        /// </summary>
        public bool Delete(ContactPropertyDefinition property, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameDelete);

            try
            {
                if (!iServiceContactPropertyDefinitionsDelete.NoResult(context.connection, CompareID.StringID(property), ierror, context))
                {
                    return false;
                }

                // The entry is removed by its current name. Entries cached earlier by Load for
                // this ID are not removed here.
                definitionsByID.Remove(property);
                definitionsByName.Remove(property.name);
                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        public bool Load(string propertyID, ref Definition data, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameLoad);

            try
            {
                // A null ID becomes the empty string, and surrounding spaces are trimmed so that "
                // 12 " and "12" share one cache entry.
                propertyID = Pointer.KeepNotNull(propertyID).Trim();
                data = this.definitions[propertyID];
                if (data != null)
                {
                    return true;
                }

                // A known-bad ID returns true with data still null. Callers must check data, as
                // ContactPropertyDefinitionsGetAll does.
                if (badIDs.Has(propertyID))
                {
                    return true;
                }

                using (Invocation invocation = iServiceContactPropertyDefinitionsGetByID.Invoke(context.connection, CompareID.StringID(propertyID), ierror, context))
                {
                    if (invocation == null)
                    {
                        return false;
                    }

                    // No row means the ID does not exist. It is remembered in badIDs and reported
                    // as success with null data.
                    if (!invocation.Read())
                    {
                        badIDs.Add(propertyID);
                        return true;
                    }

                    data = new Definition();
                    data.propertyID = propertyID;
                    // Columns 0–2, 8 and 12 may be null. The bool columns are cast straight from
                    // the raw value, so a DBNull there would throw and be reported through
                    // ExceptionError.
                    data.valueDetailTypeID = invocation.GetNullableString(0);
                    data.valuePropertyID = invocation.GetNullableString(1);
                    data.valueSpecialType = invocation.GetNullableString(2);
                    data.ownerSegmentID = invocation.GetString(3);
                    data.isMultiLine = (bool)invocation.GetValue(4);
                    data.isShared = (bool)invocation.GetValue(5);
                    data.allowMultiple = (bool)invocation.GetValue(6);
                    data.hasDescriptions = (bool)invocation.GetValue(7);
                    data.descriptionDetailTypeID = invocation.GetNullableString(8);
                    data.isOwnerViewable = (bool)invocation.GetValue(9);
                    data.isOwnerEditable = (bool)invocation.GetValue(10);
                    data.isAgentSetting = (bool)invocation.GetValue(11);
                    data.tenantDefaultValue = invocation.GetNullableString(12);
                    data.name = invocation.GetString(13);

                    // A second row for one ID is an error. In that case the new row is not cached,
                    // but data has already been handed to the caller.
                    if (invocation.Read())
                    {
                        return ierror.InternalError(context, "More than one record in database for ID: {0}", propertyID);
                    }

                    this.definitions.Add(propertyID, data);
                }

                // The segment name is looked up only when a row is first loaded. A cache hit
                // returns earlier with whatever ownerSegmentName was stored, including the
                // "Global" label that ContactPropertyDefinitionsGetAll writes onto the cached
                // object.
                if (!tenant.segments.GetSegmentName(data.ownerSegmentID, ref data.ownerSegmentName, ierror, context))
                {
                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        /// <summary>
        /// Lists the details of every cached property the caller may see, appended to result and
        /// then sorted. The scope supplies the tenant, connection, calling agent and accessible
        /// segments. accessRights is read but not used below.
        /// </summary>
        public static bool ContactPropertyDefinitionsGetAll(Block scope, List<ContactPropertyDefinitions.Definition> result, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameContactPropertyDefinitionsGetAll);

            try
            {
                #region get constants
                Tenant tenant = scope.GetLocal<Tenant>("tenant");
                AccessRights.Right.List accessRights = scope.MakeValue<AccessRights.Right.List>("accessRights");
                Contact callingAgent = scope.GetLocal<Contact>("callingAgent");
                Connection connection = scope.GetLocal<Connection>("connection");
                StringSet accessibleSegmentIDs = scope.MakeValue<StringSet>("accessibleSegmentIDs");
                #endregion

                // The hidden segment's ID is used twice below: to relabel its properties as
                // "Global" and to place them first when sorting.
                string hiddenSegmentID = null;
                if (!context.tenant.segments.GetHiddenSegmentID(ref hiddenSegmentID, ierror, context))
                {
                    return false;
                }

                // The ID table is refreshed before iterating, so the loop sees the database's
                // current set of IDs.
                if (!connection.CheckRefresh(ierror, context, tenant.contactPropertyDefinitions))
                {
                    return false;
                }

                foreach (string propertyID in tenant.contactPropertyDefinitions.definitionsByID.IDs)
                {
                    ContactPropertyDefinitions.Definition definition = null;
                    // Load may succeed with definition still null for an ID that has no detail
                    // row. Such IDs are skipped.
                    if (!tenant.contactPropertyDefinitions.Load(propertyID, ref definition, ierror, context))
                    {
                        return false;
                    }

                    if (definition == null)
                    {
                        continue;
                    }

                    // The subscription and opt-out properties are always left out of this list.
                    if (ContactPropertyDefinitions.IsSpecialUse(definition.name))
                    {
                        continue;
                    }

                    // A property from a segment the caller cannot access is still listed if it is
                    // shared.
                    if (!accessibleSegmentIDs.Has(definition.ownerSegmentID) && !definition.isShared)
                    {
                        continue;
                    }

                    // A caller with no agent, or an agent with no agentInfo, sees only properties
                    // marked isOwnerViewable. An agent with agentInfo sees all properties that
                    // pass the checks above.
                    if (((callingAgent == null || callingAgent.agentInfo == null) && !definition.isOwnerViewable))
                    {
                        continue;
                    }

                    if (CompareID.SameID(definition.ownerSegmentID, hiddenSegmentID))
                    {
                        // This changes the cached Definition, so the "Global" label stays on it
                        // for later Load calls.
                        definition.ownerSegmentName = "Global";
                    }

                    result.Add(definition);
                }

                // Sorts case-insensitively by segment name, then by property name. When segment
                // names differ, a hidden-segment property sorts first. For example, "Global"
                // against "Accounts" gives -1, so Global comes first even though "accounts" would
                // sort earlier.
                result.Sort(delegate(Definition l, Definition r)
                {
                    int ret = String.NotNull(l.ownerSegmentName).ToLower().CompareTo(String.NotNull(r.ownerSegmentName).ToLower());
                    if (ret == 0)
                    {
                        // Ties on segment name, including all hidden-segment properties labelled
                        // "Global", are ordered by property name, so "age" comes before "Zip".
                        return String.NotNull(l.name).ToLower().CompareTo(String.NotNull(r.name).ToLower());
                    }
                    if (CompareID.SameID(l.ownerSegmentID, hiddenSegmentID))
                    {
                        return -1;
                    }
                    if (CompareID.SameID(r.ownerSegmentID, hiddenSegmentID))
                    {
                        return 1;
                    }
                    return ret;
                });
                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }
        #endregion static function(s)
    }
}
