/*
 * Serves web-service calls that list, read, change, create and delete the interaction property
 * definitions of a tenant. Each public method builds a top-level Context and a WebServiceHelper.
 * The helper runs the matching nested result class's work method with
 * SessionManager.VerifySession, and the public method returns whatever that work method stored in
 * its result. The work methods check admin rights, either directly or through CheckAccessProperty,
 * which leaves the resolved definition on this instance for them to read. They then refresh cached
 * collections from the connection and read or change definitions. Deletion is split in two:
 * DeleteEffect reports what refers to a definition, and DeleteConfirm refuses while alerts,
 * filters or service levels still do, clears skill and topic links, then deletes the row.
 */
using System;
using System.Collections.Generic;

using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Database;
using SolriVan.Shared.iService.Objects;

using Sample;

namespace SolriVan.iService.WebService.Services.InteractionPropertyDefinitions
{
    using AccessRights = SolriVan.Shared.iService.Objects.AccessRights;
    using Alerts = SolriVan.Shared.iService.Objects.Alerts;
    using Segments = SolriVan.Shared.iService.Objects.Segments;
    using Skills = SolriVan.Shared.iService.Objects.Skills;
    using Topics = SolriVan.Shared.iService.Objects.Topics;
    /// <summary>
    /// Besides the service interface, the class implements two AccessControlHelper interfaces, so
    /// that CheckAccessProperty can hand this same object to the access test. That test can then
    /// store the resolved definition and the accessible segment set on it. The work methods depend
    /// on that stored state, so the interface list and CheckAccessProperty must be changed
    /// together.
    /// </summary>
    public class InteractionPropertyDefinitions : IInteractionPropertyDefinitions, AccessControlHelper.IInteractionPropertyDefinition, AccessControlHelper.IAccessibleSegmentIDs
    {
        /// <summary>
        /// Each nested result class pairs one work method with the shared result object it fills.
        /// GetAll adds entries to result.properties; the public GetAll method returns that object
        /// through helper.result.result.
        /// </summary>
        public class InteractionPropertyDefinitionsGetAllResult : ServiceResultImpl<SolriVan.Shared.iService.Objects.InteractionPropertyDefinitions.InteractionPropertyDefinitionsGetAllResult>
        {
            /// <summary>
            /// The static name field is passed by reference to the Context constructor, so the
            /// constructor can read or assign it once and later calls of this work method see the
            /// same value.
            /// </summary>
            private static string nameInteractionPropertyDefinitionsGetAllWork;

            /// <summary>
            /// Lists the definitions of one segment in sorted order. The steps run in this order:
            /// rights, segment resolution and validation, segment admin check, collection refresh,
            /// then filtering, sorting and conversion. A refusal at any step leaves
            /// result.properties empty.
            /// </summary>
            public bool
            InteractionPropertyDefinitionsGetAllWork
                (string                                segmentID,
                Helper<
                    InteractionPropertyDefinitions.
                        InteractionPropertyDefinitionsGetAllResult,
                    InteractionPropertyDefinitions>
                    webService,
                IError                              ierror,
                Context                             caller
                )
            {
                // The new Context is chained to the caller's Context. It is the one passed to
                // every call below, so errors raised deeper are tied to this work method.
                Context _ = new Context(caller, ref nameInteractionPropertyDefinitionsGetAllWork);

                // Any exception inside the body is turned into an error by ExceptionError in the
                // catch block. The method therefore reports failure through its return value
                // rather than by throwing to the helper.
                try
                {
                    // Both rights, the top admin tools tab and the interaction properties admin
                    // tab, are required together. A false return is an internal failure and ends
                    // the call at once.
                    if (!AccessRights.VerifyAllAccessRights
                        (accessRights,
                        ierror,
                        _,
                        tenant.accessRights.rightTabTopAdminTools,
                        tenant.accessRights.rightTabAdminInteractionProperties
                        ))
                        return false;

                    // Each check returns false for an internal failure and true with a user error
                    // recorded for a refusal. The HaveUserError test after each step stops the
                    // work but still reports success to the helper.
                    if (ierror.HaveUserError())
                        return true;

                    //...............................................................

                    segmentID = String.NotNull(segmentID).Trim();

                    // An empty segment ID is replaced by the tenant's hidden segment before
                    // validation, so an empty value lists that segment's definitions.
                    if (CompareID.EmptyID(segmentID))
                        if (!_.tenant.segments.GetHiddenSegmentID
                            (ref segmentID,
                            ierror,
                            _
                            ))
                            return false;

                    // The segment is validated only after an empty value has been swapped for the
                    // hidden segment ID. The hidden segment therefore goes through the same
                    // validation as a segment the caller named.
                    if (!Segments.ValidateSegmentID(segmentID, false, ierror, _))
                        return false;

                    // This stops on an invalid segment ID before any admin check runs against it.
                    if (ierror.HaveUserError())
                        return true;

                    // Holding the rights is not enough. The calling agent must also be able to
                    // administer this particular segment, or a user error is recorded and the test
                    // that follows ends the call.
                    if (!AccessControlHelper.CanAdminSegment
                        (callingAgent,
                        segmentID,
                        ierror,
                        _
                        ))
                        return false;

                    // A refusal from CanAdminSegment ends the call here with an empty list and a
                    // success return.
                    if (ierror.HaveUserError())
                        return true;

                    // The whole collection is refreshed before its definitionsByID values are
                    // enumerated. This way definitions added or removed elsewhere are reflected in
                    // what the loop sees.
                    if (!_.connection.CheckRefresh
                        (
                        ierror,
                        _,
                        tenant.interactionPropertyDefinitions
                        ))
                        return false;

                    // The matching definitions are first gathered as domain objects. Sorting needs
                    // the definitions' own ordering, which the converted list entries may not
                    // have.
                    List<SolriVan.Shared.iService.Objects.InteractionPropertyDefinition>
                        list =
                            new List
                                <SolriVan.Shared.iService.Objects.InteractionPropertyDefinition>();

                    // The filter keeps only definitions whose segmentID matches. For example, with
                    // three cached definitions in segments A, B and A and a request for A, two
                    // definitions reach the list. If no definition is in the segment, the list
                    // stays empty and the call still succeeds with no entries.
                    foreach (SolriVan.Shared.iService.Objects.InteractionPropertyDefinition d in tenant.interactionPropertyDefinitions.definitionsByID.Values)
                    {
                        // Each definition is refreshed before its segment is compared, so a
                        // segment change made elsewhere is seen.
                        if (!_.connection.CheckRefresh
                            (
                            ierror,
                            _,
                            d
                            ))
                            return false;

                        // CompareID.SameID is used for the comparison, so IDs are matched by that
                        // helper's rules rather than by plain string equality.
                        if (CompareID.SameID(d.segmentID, segmentID))
                            list.Add(d);
                    }

                    // Sorting uses the definitions' own comparison before conversion, so the
                    // returned list follows that order.
                    list.Sort();

                    // The conversion runs in sorted order, and result.properties is appended in
                    // the same sequence, so the caller receives the entries already sorted.
                    foreach (SolriVan.Shared.iService.Objects.InteractionPropertyDefinition t in list)
                    {
                        // The list entry starts as null and is filled by ForProperty through its
                        // ref parameter.
                        SolriVan.Shared.iService.Objects.InteractionPropertyDefinitions.
                            InteractionPropertyDefinitionsList
                            il = null;

                        // Each definition is turned into a list entry by ForProperty. A failure
                        // for any one definition fails the whole call.
                        if (!SolriVan.Shared.iService.Objects.InteractionPropertyDefinitions.
                                    InteractionPropertyDefinitionsList.ForProperty
                            (t,
                            ref il,
                            ierror,
                            _
                            ))
                            return false;

                        // Entries are added only after a successful conversion. A failure partway
                        // through returns false, and the entries already added stay in
                        // result.properties.
                        result.properties.Add(il);
                    }

                    // Reaching here means every matching definition was converted and added.
                    return true;
                }
                catch (Exception e)
                {
                    // ExceptionError records the exception against this Context, and its return
                    // value becomes the work method's result.
                    return ierror.ExceptionError(_, e);
                }
            }
        }

        //-----------------------------------------------------------------------

        public class
        InteractionPropertyDefinitionsGetByIDResult :
            ServiceResultImpl
            <SolriVan.Shared.iService.Objects.InteractionPropertyDefinitions.
            InteractionPropertyDefinitionsGetByIDResult>
        {
            /// <summary>
            /// This holds the name for this work method's Context in the same way as the GetAll
            /// name field.
            /// </summary>
            private static string nameInteractionPropertyDefinitionsGetByIDWork;

            /// <summary>
            /// Reports one definition's settings, in a shape that Modify accepts back unchanged.
            /// The definition comes from CheckAccessProperty rather than from a separate lookup
            /// here.
            /// </summary>
            public bool
            InteractionPropertyDefinitionsGetByIDWork
                (string                                       propertyID,
                Helper<
                    InteractionPropertyDefinitions.
                        InteractionPropertyDefinitionsGetByIDResult,
                    InteractionPropertyDefinitions>
                    webService,
                IError                                     ierror,
                Context                                    caller
                )
            {
                // The Context is chained to the caller so errors below are attributed to GetByID.
                Context _ =
                    new Context
                        (caller,
                         ref nameInteractionPropertyDefinitionsGetByIDWork);

                // Exceptions from the mapping below, such as a null definition field being read,
                // end up in ExceptionError rather than escaping.
                try
                {
                    // On success, CheckAccessProperty leaves the matching definition on
                    // serviceImpl, and the code below reads it from there. That makes this call a
                    // precondition, not just a gate.
                    if (!webService.serviceImpl.CheckAccessProperty
                        (this,
                        propertyID,
                        ierror,
                        _
                        ))
                        return false;

                    // A refused access check stops here. No definition is read, and the result
                    // fields stay unset.
                    if (ierror.HaveUserError())
                        return true;

                    //...............................................................................

                    SolriVan.Shared.iService.Objects.
                        InteractionPropertyDefinition
                        definition = webService.serviceImpl.interactionPropertyDefinition;

                    // The name is copied as stored. Modify trims the name it receives, so a stored
                    // name with surrounding spaces would be compared against a trimmed one on the
                    // way back.
                    result.name = definition.name;

                    // The type string is built with the same prefixes that Modify parses, so a
                    // GetByID result can be sent back to Modify unchanged. A detail type wins over
                    // a contact property, and the special type is used only when neither is set.
                    if (CompareID.NotEmpty(definition.detailTypeID))
                        result.type = "detail" + definition.detailTypeID;
                    else if (definition.valuePropertyDefinition != null)
                        result.type =
                            "property" +
                            definition.valuePropertyDefinition.propertyID;
                    else
                        result.type = definition.valueSpecialType;

                    // "Text" is reported whenever no description detail is set, even if
                    // hasDescriptions is false.
                    if (CompareID.NotEmpty(definition.descriptionDetailTypeID))
                        result.typeDescription =
                            "detail" + definition.descriptionDetailTypeID;
                    else
                        result.typeDescription = "Text";

                    // The eight flags and the purpose are copied field for field, under the same
                    // names that Modify reads from its details argument.
                    result.allowMultiple = definition.allowMultiple;
                    result.isRequired = definition.isRequired;
                    result.isMultiLine = definition.isMultiLine;
                    result.isShared = definition.isShared;
                    result.isOwnerViewable = definition.isOwnerViewable;
                    result.isOwnerEditable = definition.isOwnerEditable;
                    result.purpose = definition.purpose;
                    result.hasDescriptions = definition.hasDescriptions;

                    // A successful return means every result field has been set from the
                    // definition.
                    return true;
                }
                catch (Exception e)
                {
                    // Any exception during the mapping is reported through ExceptionError like the
                    // other work methods.
                    return ierror.ExceptionError(_, e);
                }
            }
        }

        //-----------------------------------------------------------------------

        public class
        InteractionPropertyDefinitionsModifyResult :
            ServiceResultImpl<BoolWithErrorsResult>
        {
            /// <summary>
            /// This holds the name for the Modify work method's Context.
            /// </summary>
            private static string nameInteractionPropertyDefinitionsModifyWork;

            /// <summary>
            /// Changes one definition from a GetByID-shaped details object. The steps run in order:
            /// input cleanup, access check, name and type validation, an optional rename, then a
            /// single Modify call with all settings. Validation failures return before anything is
            /// changed.
            /// </summary>
            public bool
            InteractionPropertyDefinitionsModifyWork
                (string                                    propertyID,
                SolriVan.Shared.iService.Objects.
                InteractionPropertyDefinitions.
                InteractionPropertyDefinitionsGetByIDResult details,
                Helper<
                    InteractionPropertyDefinitions.
                        InteractionPropertyDefinitionsModifyResult,
                    InteractionPropertyDefinitions>
                    webService,
                IError                                  ierror,
                Context                                 caller
                )
            {
                // The Context is chained to the caller so that validation and save errors are
                // attributed to Modify.
                Context _ =
                    new Context
                        (caller,
                         ref nameInteractionPropertyDefinitionsModifyWork);

                // The try covers the whole sequence, including the rename. An exception after
                // Rename has succeeded still reports through ExceptionError with the rename kept.
                try
                {
                    // Null details become a default object, so the trims below never dereference
                    // null. Trimming happens before the access check and the blank-name test, so a
                    // name of only spaces counts as blank.
                    details = Pointer.KeepNotNull(details);

                    // Trimming the name here means the later comparison with the stored name uses
                    // the trimmed form, so " Foo " and "Foo" count as the same name.
                    details.name = String.NotNull(details.name).Trim();

                    // Trimming the type first lets values such as " detail42 " still match the
                    // "detail" prefix test.
                    details.type =
                        String.NotNull(details.type).Trim();

                    // The description type is trimmed even when hasDescriptions is false, although
                    // it is then not used.
                    details.typeDescription =
                        String.NotNull(details.typeDescription).Trim();

                    // This call must succeed before definition can be read from serviceImpl below,
                    // just as in GetByID.
                    if (!webService.serviceImpl.CheckAccessProperty
                        (this,
                        propertyID,
                        ierror,
                        _
                        ))
                        return false;

                    // A refused access check ends here, before the blank-name test, so an
                    // unauthorised caller gets the access error rather than a validation error.
                    if (ierror.HaveUserError())
                        return true;

                    //.................................................................

                    SolriVan.Shared.iService.Objects.
                        InteractionPropertyDefinition
                        definition =
                            webService.serviceImpl.interactionPropertyDefinition;

                    // This check runs after trimming. A name of only spaces arrives here as "" and
                    // is refused with a user error.
                    if (details.name == "")
                        return ierror.UserError
                            (_,
                             "Property definition name can not be blank."
                            );

                    // The three value variables hold the outcome of the type parsing. Exactly one
                    // is set on each path that reaches Modify, and the other two are passed as
                    // null.
                    AdditionalDetail valuesDetail = null;
                    ContactPropertyDefinition valuesProperty = null;
                    string valuesSpecial = null;

                    // The type string carries a prefix. "detail" plus an ID selects a detail list,
                    // "property" plus an ID selects a contact property, and any other value must
                    // be a key in Properties.sqlTypes. For example, "detail42" validates detail ID
                    // "42".
                    if (details.type.StartsWith("detail"))
                    {
                        // Substring(6) drops the six characters of "detail". Substring(8) below
                        // drops the eight characters of "property".
                        if (!Lists.ValidateDetailID
                            (details.type.Substring(6),
                            false,
                            ref valuesDetail,
                            ierror,
                            _
                            ))
                            return false;

                        // A detail ID that does not validate records a user error, and the call
                        // stops here.
                        if (ierror.HaveUserError())
                            return true;
                    }
                    else if (details.type.StartsWith("property"))
                    {
                        // Only one of valuesDetail, valuesProperty and valuesSpecial is set. The
                        // other two stay null when passed to Modify.
                        string valuesPropertyID =
                            details.type.Substring(8);

                        // The contact property collection is refreshed before the lookup, so a
                        // contact property created elsewhere can be found by its ID.
                        if (!_.connection.CheckRefresh
                            (
                            ierror,
                            _,
                            tenant.contactPropertyDefinitions
                            ))
                            return false;

                        // For example, "property17" looks up ID "17" in the refreshed
                        // definitionsByID collection.
                        valuesProperty =
                            tenant.contactPropertyDefinitions.
                                   definitionsByID.Get(valuesPropertyID);

                        // The null test handles an ID that the lookup did not find, and the caller
                        // gets the full type string back in the message.
                        if (valuesProperty == null)
                            return ierror.UserError
                                (_,
                                 "Invalid type specified: {0}",
                                 details.type
                                );
                    }
                    else if
                        (Properties.sqlTypes[details.type] == null)
                    {
                        // A type that has no known prefix and is not found in sqlTypes is refused
                        // here. This also covers an empty type string, which matches neither
                        // prefix.
                        return ierror.UserError
                            (_,
                             "Invalid type specified: {0}",
                             details.type
                            );
                    }
                    else
                    {
                        // The whole trimmed type string is stored as the special type. This
                        // matches GetByID, which reports valueSpecialType back as the type
                        // unchanged.
                        valuesSpecial = details.type;
                    }

                    // The description detail stays null when descriptions are off or when the
                    // description type is text. In both cases a null detail is what Modify
                    // receives.
                    AdditionalDetail descriptionsDetail = null;

                    // The description type is validated only when descriptions are enabled.
                    // Otherwise descriptionsDetail stays null and any typeDescription value is
                    // ignored.
                    if (details.hasDescriptions)
                    {
                        // The same "detail" prefix and Substring(6) rule as the value type
                        // applies, so "detail9" validates detail ID "9".
                        if (details.typeDescription.StartsWith("detail"))
                        {
                            if (!Lists.ValidateDetailID
                                (details.typeDescription.Substring(6),
                                false,
                                ref descriptionsDetail,
                                ierror,
                                _
                                ))
                                return false;

                            // An invalid description detail ID stops the call before any rename or
                            // save.
                            if (ierror.HaveUserError())
                                return true;
                        }
                        else if (!Compare.Comp(details.typeDescription, "text"))
                        {
                            // Anything that is neither a detail reference nor a match for "text"
                            // under Compare.Comp is refused. The message shows the trimmed value.
                            return ierror.UserError
                                (_,
                                 "Invalid description type specified: {0}",
                                details.typeDescription
                                );
                        }
                    }

                    // The rename step runs only when the name actually changes. Keeping the
                    // current name never triggers the uniqueness check.
                    if (definition.name.CompareTo(details.name) != 0)
                    {
                        // The lookup is by the new, trimmed name across the tenant's whole
                        // collection, not only this definition's segment.
                        SolriVan.Shared.iService.Objects.
                            InteractionPropertyDefinition
                            existingDefinition =
                                tenant.interactionPropertyDefinitions.definitionsByName[details.name];

                        // A lookup that returns the definition itself is not a conflict. This
                        // allows a rename that resolves to the same entry.
                        if (existingDefinition != definition && existingDefinition != null)
                            return ierror.UserError
                                (_,
                                     "Name {0} is already in use, possibly in another segment.",
                                details.name
                                );

                        // The rename happens before Modify. If Modify then fails, the new name is
                        // kept.
                        if (!definition.Rename(details.name, ierror, _))
                            return false;
                    }

                    // All settings are passed positionally. Several adjacent arguments are bools,
                    // so reordering them would still compile but would store flags in the wrong
                    // fields. The order here must match the Modify signature exactly.
                    if (!definition.Modify
                        (CompareID.GetID(valuesDetail),
                        valuesProperty,
                        valuesSpecial,
                        details.isMultiLine,
                        details.isShared,
                        details.allowMultiple,
                        details.hasDescriptions,
                        CompareID.GetID(descriptionsDetail),
                        details.isOwnerViewable,
                        details.isOwnerEditable,
                        details.purpose,
                        details.isRequired,
                        ierror,
                        _
                        ))
                        return false;

                    // success is set only on this path. Refusals that return true with a user
                    // error leave it unset, so callers must look at the recorded errors as well as
                    // success.
                    result.success = true;
                    return true;
                }
                catch (Exception e)
                {
                    // An exception from Rename or Modify is reported here with the method's usual
                    // false or error return.
                    return ierror.ExceptionError(_, e);
                }
            }
        }

        //-----------------------------------------------------------------------

        private class InteractionPropertyDefinitionsAddResult :
            ServiceResultImpl<BoolWithErrorsResult>
        {
            /// <summary>
            /// This holds the name for the Add work method's Context.
            /// </summary>
            private static string nameInteractionPropertyDefinitionsAddWork;

            /// <summary>
            /// Creates a definition with only a name and a segment, after checking rights, the
            /// name, the segment and segment admin rights. The new definition's ID is returned so
            /// the caller can follow up with Modify.
            /// </summary>
            public bool
            InteractionPropertyDefinitionsAddWork
                (string                                propertyName,
                string                                segmentID,
                Helper<
                    InteractionPropertyDefinitions.
                        InteractionPropertyDefinitionsAddResult,
                    InteractionPropertyDefinitions>
                    webService,
                IError                              ierror,
                Context                             caller
                )
            {
                // The Context is chained to the caller so creation errors are attributed to Add.
                Context _ =
                    new Context
                        (caller,
                         ref nameInteractionPropertyDefinitionsAddWork);

                // Exceptions, including any raised while creating the definition, are converted by
                // ExceptionError in the catch block.
                try
                {
                    // These are the same two rights that GetAll requires and that
                    // CheckAccessProperty tests, so listing and creating definitions are gated
                    // alike.
                    if (!AccessRights.VerifyAllAccessRights
                        (accessRights,
                        ierror,
                        _,
                        tenant.accessRights.rightTabTopAdminTools,
                        tenant.accessRights.rightTabAdminInteractionProperties
                        ))
                        return false;

                    // A missing right stops the call before either argument is examined.
                    if (ierror.HaveUserError())
                        return true;

                    //.................................................................

                    propertyName = String.NotNull(propertyName).Trim();
                    // The name check and the segment check both happen before creation. A
                    // duplicate name is refused whatever segment it belongs to.
                    segmentID = String.NotNull(segmentID).Trim();

                    // The name is tested after trimming, so a name of only spaces is refused here
                    // before any refresh or database work.
                    if (propertyName == "")
                        return ierror.UserError
                            (_,
                             "Property definition name can not be blank."
                            );

                    // The refresh runs before the name lookup below. Without it, a name created in
                    // another session could pass the uniqueness test.
                    if (!_.connection.CheckRefresh
                        (
                        ierror,
                        _,
                        tenant.interactionPropertyDefinitions
                        ))
                        return false;

                    // The collection is refreshed first so that a name added by another session is
                    // seen by this check.
                    if (tenant.interactionPropertyDefinitions.definitionsByName[propertyName] != null)
                        return ierror.UserError
                            (_,
                             "Property definition name '{0}' is already in use.",
                             propertyName
                            );

                    // Unlike GetAll, Add does not replace an empty segment ID with the hidden
                    // segment. An empty value goes straight to ValidateSegmentID, which decides
                    // whether to accept it.
                    if (!Segments.ValidateSegmentID(segmentID, false, ierror, _))
                        return false;

                    // An invalid segment stops the call before the segment admin test.
                    if (ierror.HaveUserError())
                        return true;

                    // The agent must be able to administer the target segment. Global rights alone
                    // do not let a definition be created in any segment.
                    if (!AccessControlHelper.CanAdminSegment
                        (callingAgent,
                        segmentID,
                        ierror,
                        _
                        ))
                        return false;

                    // A refusal here means nothing has been created yet.
                    if (ierror.HaveUserError())
                        return true;

                    // The definition starts as null and is filled by CreateProperty through its
                    // ref parameter. It is read below only after a successful return.
                    SolriVan.Shared.iService.Objects.InteractionPropertyDefinition
                        definition = null;

                    // The new definition is created with only a name and a segment. Its type and
                    // flags are set later through Modify.
                    if (!tenant.interactionPropertyDefinitions.CreateProperty
                        (propertyName,
                        segmentID,
                        false,
                        false,
                        false,
                        false,
                        ref definition,
                        ierror,
                        _
                        ))
                        return false;

                    // success and the new ID are set only after CreateProperty has succeeded.
                    result.success = true;
                    // On success, the new property's ID is returned in result so the caller can
                    // fetch or modify it next.
                    result.result  = definition.propertyID;
                    // The call finishes with both fields set for the caller.
                    return true;
                }
                catch (Exception e)
                {
                    // An exception during creation is reported here like in the other work
                    // methods.
                    return ierror.ExceptionError(_, e);
                }
            }
        }

        //-----------------------------------------------------------------------

        public class InteractionPropertyDefinitionsDeleteEffectResult :
            ServiceResultImpl
            <SolriVan.Shared.iService.Objects.InteractionPropertyDefinitions.
            InteractionPropertyDefinitionsDeleteEffectResult>
        {
            /// <summary>
            /// This holds the name for the DeleteEffect work method's Context.
            /// </summary>
            private static string
            nameInteractionPropertyDefinitionsDeleteEffectWork;

            /// <summary>
            /// Builds a preview of what deleting one definition would touch. The preview covers a
            /// stored value count, skills, alerts, topics, filters and service levels. It changes
            /// nothing. DeleteConfirm repeats the same queries and refuses on some of these
            /// categories.
            /// </summary>
            public bool
            InteractionPropertyDefinitionsDeleteEffectWork
                (string                                  propertyID,
                Helper<
                    InteractionPropertyDefinitions.
                        InteractionPropertyDefinitionsDeleteEffectResult,
                    InteractionPropertyDefinitions>
                    webService,
                IError                               ierror,
                Context                              caller
                )
            {
                // The Context is chained to the caller so the preview's errors are attributed to
                // DeleteEffect.
                Context _ =
                    new Context
                        (caller,
                         ref nameInteractionPropertyDefinitionsDeleteEffectWork);

                // Exceptions, including a failed cast of the value count, are converted by
                // ExceptionError in the catch block.
                try
                {
                    // The access check resolves the definition that the rest of the method reads
                    // from serviceImpl.
                    if (!webService.serviceImpl.CheckAccessProperty
                        (this,
                        propertyID,
                        ierror,
                        _
                        ))
                        return false;

                    // A refused access check leaves every list in the result empty.
                    if (ierror.HaveUserError())
                        return true;

                    //...............................................................................

                    SolriVan.Shared.iService.Objects.
                        InteractionPropertyDefinition
                        definition = webService.serviceImpl.interactionPropertyDefinition;

                    // These sets collect the raw IDs from the procedure's second and third result
                    // sets, filled by ReadResults.
                    StringSet skillIDs = new StringSet();
                    // The topic IDs are turned into list entries later by TopicsList.TopicList.
                    StringSet topicIDs = new StringSet();

                    // The procedure is called with the definition's string ID. The using block
                    // disposes the invocation when the block ends, before the connection is used
                    // again for the refreshes below.
                    using (Invocation i = SolriVan.Shared.iService.Database.Procedures.iServiceInteractionsPropertyDefinitionsDeleteEffects.Invoke(_.connection, CompareID.StringID(definition), ierror, _))
                    {
                        // A null invocation ends the call with false, and no error is added here.
                        if (i == null)
                            return false;

                        // The first result set must hold one row whose column 0 is an int. A
                        // missing row is an internal error, not a user error.
                        if (!i.Read())
                            return ierror.InternalError(_, "No proeprty value count result returned.");

                        // The value is cast straight to int. A null or non-int value in column 0
                        // throws, and the catch below reports it.
                        result.numValuesExisting = (int) i.GetValue(0);

                        // Result sets are consumed strictly in order: the value count first, then
                        // skill IDs, then topic IDs. Swapping these two calls would put skill IDs
                        // into the topic set and the reverse.
                        if (!ReadResults(this, i, skillIDs, "No skill list result set found.", ierror, _)                           ||
                             !ReadResults(this, i, topicIDs, "No topic list result set found.", ierror, _)                               )
                            return false;
                    }

                    //.................................................................

                    if (!_.connection.CheckRefresh(ierror, _, tenant.skills))
                        return false;

                    // The skills collection is refreshed once before the loop, so every lookup
                    // runs against the same snapshot.
                    foreach (string skillID in skillIDs.Values)
                    {
                        // Lookups go against the skills collection refreshed just before the loop.
                        SolriVan.Shared.iService.Objects.Skill skill = tenant.skills.skillsByID.Get(skillID);

                        // A skill ID that the database returned but the cache does not hold is an
                        // internal error, so the effect list never contains unnamed entries.
                        if (skill == null)
                            return ierror.InternalError(_, "Invalid skill ID read from database: {0}", skillID);

                        // A skill entry carries only the skill's ID and name, which is all the
                        // preview needs.
                        Skills.SkillsList sl = new Skills.SkillsList();

                        sl.skillID = skill.skillID;
                        sl.name = skill.name;

                        // Skills are added in the order that skillIDs.Values yields them, with no
                        // sorting step.
                        result.skills.Add(sl);
                    }

                    //.................................................................

                    SolriVan.Shared.iService.Objects.Alert.List alerts = new SolriVan.Shared.iService.Objects.Alert.List();

                    // Alerts are matched by the definition's ID, while filters and service levels
                    // below are matched by the definition object itself.
                    if (!tenant.alerts.ThatReferenceIntProperty(CompareID.GetID(definition), alerts, ierror, _))
                        return false;

                    // Alerts are added sorted by name. Topics, filters and service levels are
                    // passed on in the order their helpers produce.
                    foreach (SolriVan.Shared.iService.Objects.Alert alert in (alerts.ItemsSortedByName()))
                    {
                        // An alert entry carries only the alert's ID and name.
                        Alerts.AlertsList il = new Alerts.AlertsList();

                        il.alertID = alert.alertID;
                        il.name    = alert.name;

                        // Because the loop runs over ItemsSortedByName, result.alerts ends up
                        // ordered by alert name.
                        result.alerts.Add(il);
                    }
                    
                    //.................................................................

                    if (!Topics.TopicsList.TopicList(topicIDs.Values, result.topics, ierror, _))
                        return false;

                    //.................................................................

                    StringSet ids = new StringSet();

                    // ThatReference fills ids with the IDs of filters that refer to this
                    // definition. The filter list step below turns those IDs into result entries.
                    if (!_.tenant.filters.ThatReference(definition, ids, ierror, _))
                        return false;

                    // FilterList turns the collected filter IDs into result entries. An empty set
                    // adds nothing.
                    if (!SolriVan.Shared.iService.Objects.Filters.FiltersList.FilterList(ids.Values, result.filters, ierror, _))
                        return false;

                    //.................................................................

                    StringSet ids2 = new StringSet();

                    // A separate set is used so that service level IDs do not mix with the filter
                    // IDs above.
                    if (!_.tenant.serviceLevels.ThatReference(definition, ids2, ierror, _))
                        return false;

                    // The service level IDs are turned into result entries in the same way as the
                    // filters.
                    if (!SolriVan.Shared.iService.Objects.ServiceLevels.ServiceLevelsList.ServiceLevelList(ids2.Values, result.serviceLevels, ierror, _))
                        return false;

                    // All six parts of the preview have been filled when this point is reached.
                    return true;
                }
                catch (Exception e)
                {
                    // An exception anywhere in the preview is reported here through
                    // ExceptionError.
                    return ierror.ExceptionError(_, e);
                }
            }
        }

        //-----------------------------------------------------------------------

        private class InteractionPropertyDefinitionsDeleteConfirmResult :
            ServiceResultImpl<BoolWithErrorsResult>
        {
            /// <summary>
            /// This holds the name for the DeleteConfirm work method's Context.
            /// </summary>
            private static string
            nameInteractionPropertyDefinitionsDeleteConfirmWork;

            /// <summary>
            /// Deletes one definition. It first recomputes what refers to it, then refuses while
            /// alerts, filters or service levels remain, then clears the definition from skills and
            /// topics, and finally deletes the row. The checks do not rely on an earlier
            /// DeleteEffect call; they run again here.
            /// </summary>
            public bool
            InteractionPropertyDefinitionsDeleteConfirmWork
                (string                                   propertyID,
                Helper<
                    InteractionPropertyDefinitions.
                        InteractionPropertyDefinitionsDeleteConfirmResult,
                    InteractionPropertyDefinitions>
                    webService,
                IError                                 ierror,
                Context                                caller
                )
            {
                // The Context is chained to the caller so each step's errors are attributed to
                // DeleteConfirm.
                Context _ =
                    new Context
                        (caller,
                         ref nameInteractionPropertyDefinitionsDeleteConfirmWork);

                // An exception in any step, including one thrown after some links have been
                // cleared, is reported through the catch block.
                try
                {
                    // The same rights and property access test as the other per-definition calls
                    // must pass before anything is read.
                    if (!webService.serviceImpl.CheckAccessProperty
                        (this,
                        propertyID,
                        ierror,
                        _
                        ))
                        return false;

                    // A refusal here happens before the procedure runs, so nothing is queried or
                    // changed.
                    if (ierror.HaveUserError())
                        return true;

                    //...............................................................................

                    SolriVan.Shared.iService.Objects.
                        InteractionPropertyDefinition
                        definition = webService.serviceImpl.interactionPropertyDefinition;

                    // These sets are filled from the same result sets as in DeleteEffect and drive
                    // the unlinking loops below.
                    StringSet skillIDs = new StringSet();
                    StringSet topicIDs = new StringSet();

                    // This is the same effects procedure that DeleteEffect uses, so the skills and
                    // topics cleared here match what the preview would report at the time of the
                    // call.
                    using (Invocation i = SolriVan.Shared.iService.Database.Procedures.iServiceInteractionsPropertyDefinitionsDeleteEffects.Invoke(_.connection, CompareID.StringID(definition), ierror, _))
                    {
                        // A null invocation ends the call with false before any checks or changes.
                        if (i == null)
                            return false;

                        // The first result set must hold a row, just as in DeleteEffect. The topic
                        // and skill sets come after it.
                        if (!i.Read())
                            return ierror.InternalError(_, "No proeprty value count result returned.");

                        // The count in the first set is read as in DeleteEffect. Only the skill
                        // and topic sets drive the changes below.
                        int numAlerts = (int) i.GetValue(0);

                        // The two calls must run in this order because the procedure returns the
                        // skill result set before the topic result set. The || stops at the first
                        // missing set, so topics are never read if the skill set is absent.
                        if (!ReadResults(this, i, skillIDs, "No skill list result set found.", ierror, _)                           ||
                             !ReadResults(this, i, topicIDs, "No topic list result set found.", ierror, _)                               )
                            return false;
                    }

                    //.................................................................

                    SolriVan.Shared.iService.Objects.Alert.List alerts = new SolriVan.Shared.iService.Objects.Alert.List();

                    // Alerts are found by the definition's ID, as in DeleteEffect.
                    if (!tenant.alerts.ThatReferenceIntProperty(CompareID.GetID(definition), alerts, ierror, _))
                        return false;

                    // Deletion is refused outright while any alert still uses the property. This
                    // check comes before anything is changed, so a refusal leaves skills and
                    // topics untouched.
                    if (alerts.Count > 0)
                        return ierror.UserError(_, "Alerts with actions that reference this property must be modified before the property can be deleted.");

                    //.................................................................

                    StringSet filterIDs = new StringSet();

                    // The filter IDs are collected only so they can be counted. Their entries are
                    // never built here.
                    if (!_.tenant.filters.ThatReference(definition, filterIDs, ierror, _))
                        return false;

                    // Filters and service levels are checked the same way as alerts. All three
                    // checks must pass before the first skill or topic is modified.
                    if (filterIDs.Count > 0)
                        return ierror.UserError(_, "Filters with actions that reference this property must be modified before the property can be deleted.");

                    //.................................................................

                    StringSet serviceLevelIDs = new StringSet();

                    // Service levels are gathered by the definition object in the same way as the
                    // filters.
                    if (!_.tenant.serviceLevels.ThatReference(definition, serviceLevelIDs, ierror, _))
                        return false;

                    // This is the last refusal point. Past it, the method starts changing skills
                    // and topics.
                    if (serviceLevelIDs.Count > 0)
                        return ierror.UserError(_, "Service Levels that reference this property must be modified before the property can be deleted.");

                    //.................................................................

                    if (!_.connection.CheckRefresh(ierror, _, tenant.skills))
                        return false;

                    // Every skill returned by the procedure is unlinked in turn. A failure on one
                    // skill stops the loop, and the skills already changed stay changed.
                    foreach (string skillID in skillIDs.Values)
                    {
                        // A skill ID that the refreshed cache does not hold stops the deletion
                        // before that skill is touched.
                        SolriVan.Shared.iService.Objects.Skill skill = tenant.skills.skillsByID.Get(skillID);

                        if (skill == null)
                            return ierror.InternalError(_, "Invalid skill ID read from database: {0}", skillID);

                        // Each skill is refreshed before it is modified so the change is applied
                        // to its current state rather than a stale cached copy.
                        if (!_.connection.CheckRefresh(ierror, _, skill))
                            return false;

                        // Keeps the skill's name and passes null for the other two values, which
                        // clears whatever linked the skill to this property.
                        if (!skill.Modify(skill.name, null, null, ierror, _))
                            return false;
                    }

                    // Topics are loaded one at a time by ID rather than looked up in a cache.
                    foreach (string topicID in topicIDs.Values)
                    {
                        // The topic starts as null and is filled by LoadTopic through its ref
                        // parameter. It is used only after a successful load.
                        SolriVan.Shared.iService.Objects.Topic topic = null;

                        // A topic that fails to load stops the deletion, and topics earlier in the
                        // loop keep their property removed.
                        if (!_.tenant.topics.LoadTopic(topicID, ref topic, ierror, _))
                            return false;

                        // Properties are loaded before one is removed, so RemoveProperty works on
                        // the topic's current property list.
                        if (!topic.LoadProperties(ierror, _))
                            return false;

                        // The property is removed from the topic by the definition's propertyID.
                        if (!topic.RemoveProperty(definition.propertyID, ierror, _))
                            return false;
                    }

                    // The definition row is deleted only after every skill and topic link has been
                    // cleared, so nothing is left pointing at an ID that no longer exists. If any
                    // earlier step fails, the method returns before this call, but skills or
                    // topics already cleared stay cleared.
                    if (!SolriVan.Shared.iService.Database.Procedures.iServiceInteractionsPropertyDefinitionsDelete.NoResult
                        (
                        _.connection,
                        CompareID.StringID(definition),
                        ierror,
                        _
                        ))
                        return false;

                    // success is set only after the row delete has returned true.
                    result.success = true;

                    // Reaching here means the definition row and all its skill and topic links
                    // have been cleared.
                    return true;
                }
                catch (Exception e)
                {
                    // An exception at any step is reported here. Changes made before it stay in
                    // place.
                    return ierror.ExceptionError(_, e);
                }
            }
        }

        //-----------------------------------------------------------------------

        #region instance

        private string domainURL;
        /// <summary>
        /// Holds the session owner passed to every helper for session verification.
        /// </summary>
        private ISessionOwner sessionID;

        /// <summary>
        /// The client address is passed to every WebServiceHelper this instance creates.
        /// </summary>
        private string ipAddress;
        /// <summary>
        /// The log file name is passed to each WebServiceFunction call.
        /// </summary>
        private string logFileName;

        /// <summary>
        /// Stores the session and request details that every public service method passes on to its
        /// WebServiceHelper. No work or validation happens at construction.
        /// </summary>
        public           InteractionPropertyDefinitions
            (string domainURL, ISessionOwner sessionID, string ipAddress, string logFileName)
        {
            // The domain URL is forwarded with the other request details into each helper.
            this.domainURL  = domainURL;
            // The session owner is the value each helper receives for session verification.
            this.sessionID  = sessionID;

            // This is kept for the helpers in the same way as the other request details.
            this.ipAddress  = ipAddress;
            // The log file name is stored as given, with no check.
            this.logFileName = logFileName;
        }

        /// <summary>
        /// This is filled through the IAccessibleSegmentIDs interface by the access test that
        /// CheckAccessProperty sets up, not by code in this class.
        /// </summary>
        StringSet accessibleSegmentIDs;
        /// <summary>
        /// The property exists to satisfy AccessControlHelper.IAccessibleSegmentIDs. The getter and
        /// setter pass straight through to the field.
        /// </summary>
        public StringSet AccessibleSegmentIDs
        {
            // The getter returns whatever the access test last stored, or null before any check
            // has run.
            get { return accessibleSegmentIDs; }
            // The setter replaces the set wholesale, with no copy or merge.
            set { accessibleSegmentIDs = value; }
        }

        /// <summary>
        /// The access test stores the resolved definition here. The work methods read it after
        /// CheckAccessProperty returns through webService.serviceImpl.
        /// </summary>
        SolriVan.Shared.iService.Objects.InteractionPropertyDefinition interactionPropertyDefinition;
        /// <summary>
        /// This property is the route by which the AccessControlHelper interface stores the
        /// definition on this object.
        /// </summary>
        public SolriVan.Shared.iService.Objects.InteractionPropertyDefinition InteractionPropertyDefinition
        {
            // The getter returns null until a successful access check has stored a definition.
            get { return interactionPropertyDefinition; }
            // The setter is called by the access test. This class never assigns the field itself.
            set { interactionPropertyDefinition = value; }
        }

        /// <summary>
        /// This holds the name for CheckAccessProperty's Context, passed by reference like the work
        /// method name fields.
        /// </summary>
        private static string nameCheckAccessProperty;
        /// <summary>
        /// Combines the two admin rights with a per-property access test, and returns the
        /// CheckAccess outcome using the usual protocol. On success this instance holds the
        /// definition that the calling work method reads next.
        /// </summary>
        public bool CheckAccessProperty
            (ServiceResult resultImpl, string propertyID, IError ierror, Context caller)
        {
            // The Context is chained to the work method's Context so access errors are attributed
            // to the calling service.
            Context _ = new Context(caller, ref nameCheckAccessProperty);

            try
            {
                // The definition check uses this instance for both interfaces, which lets it store
                // the resolved definition and segment set on this object.
                AccessControlHelper.AgentInteractionPropertyDefinitionAccess iprop =
                    new AccessControlHelper.AgentInteractionPropertyDefinitionAccess
                        (propertyID, this, this);

                // The rights are read from the result's tenant, so the check uses the rights of
                // the tenant that the call belongs to.
                AccessControlHelper.AccessRights arights =
                    new AccessControlHelper.AccessRights
                        (
                        resultImpl.tenant.accessRights.rightTabTopAdminTools,
                        resultImpl.tenant.accessRights.rightTabAdminInteractionProperties
                        );

                // The tests sit in a single inner array, so both the admin rights and the property
                // access test are required together.
                return AccessControlHelper.CheckAccess
                    (
                    resultImpl,
                    new AccessControlHelper.Test[][]
                        { new AccessControlHelper.Test[] { arights, iprop } },
                    ierror,
                    _
                    );
            }
            catch (Exception e)
            {
                // An exception while building or running the tests is reported like the work
                // methods' exceptions.
                return ierror.ExceptionError(_, e);
            }
        }
        #endregion instance

        //-----------------------------------------------------------------------

        #region Service Names

        private static string nameInteractionPropertyDefinitionsGetAll,
                             nameInteractionPropertyDefinitionsGetByID,
                             nameInteractionPropertyDefinitionsModify,
                             nameInteractionPropertyDefinitionsAdd,
                             nameInteractionPropertyDefinitionsDeleteEffect,
                             nameInteractionPropertyDefinitionsDeleteConfirm;

        #endregion Service Names

        //-----------------------------------------------------------------------

        #region Services

        public SolriVan.Shared.iService.Objects.
        InteractionPropertyDefinitions.
        InteractionPropertyDefinitionsGetAllResult

        InteractionPropertyDefinitionsGetAll
            (string segmentID)
        {
            // A null parent makes this Context the root of the chain for one GetAll call. The work
            // method's Context is later chained beneath it.
            Context context = new Context(null, ref nameInteractionPropertyDefinitionsGetAll);

            // The type arguments are the result class, this service class and, last, the types of
            // the arguments forwarded to the work method, here the single segmentID string.
            WebServiceHelper
                <
                InteractionPropertyDefinitionsGetAllResult,
                InteractionPropertyDefinitions,
                string
                >
                helper = new
                    WebServiceHelper
                        <
                        InteractionPropertyDefinitionsGetAllResult,
                        InteractionPropertyDefinitions,
                        string
                        >(this, sessionID, domainURL, ipAddress);

            // The work method runs only after SessionManager.VerifySession accepts the session.
            // The value returned is whatever the work method left in result.
            helper.
            WebServiceFunction
                (
                helper.result.InteractionPropertyDefinitionsGetAllWork,
                SessionManager.VerifySession,
                logFileName,
                context,
                segmentID
                );

            // helper.result is the nested GetAllResult object. Its result member is the shared
            // list object the work method filled.
            return helper.result.result;
        }

        //-----------------------------------------------------------------------

        public SolriVan.Shared.iService.Objects.
        InteractionPropertyDefinitions.
        InteractionPropertyDefinitionsGetByIDResult

        InteractionPropertyDefinitionsGetByID
            (string propertyID)
        {
            // This is the root Context for one GetByID call.
            Context context = new Context(null, ref nameInteractionPropertyDefinitionsGetByID);

            // One string type argument matches the single propertyID passed to the work method.
            WebServiceHelper
                <
                InteractionPropertyDefinitionsGetByIDResult,
                InteractionPropertyDefinitions,
                string
                >
                helper = new WebServiceHelper
                    <
                    InteractionPropertyDefinitionsGetByIDResult,
                    InteractionPropertyDefinitions,
                    string
                    >(this, sessionID, domainURL, ipAddress);

            // The GetByID work method runs under the same session verification as the other
            // services, with propertyID forwarded to it.
            helper.
            WebServiceFunction
                (
                helper.result.InteractionPropertyDefinitionsGetByIDWork,
                SessionManager.VerifySession,
                logFileName,
                context,
                propertyID
                );

            // The returned object holds whatever fields the work method set. They are all set on
            // success and left unset on a refusal.
            return helper.result.result;
        }

        //-----------------------------------------------------------------------

        public BoolWithErrorsResult
        InteractionPropertyDefinitionsModify
            (string propertyID,
            SolriVan.Shared.iService.Objects.InteractionPropertyDefinitions.
                        InteractionPropertyDefinitionsGetByIDResult
                        details)
        {
            // This is the root Context for one Modify call.
            Context context = new Context(null, ref nameInteractionPropertyDefinitionsModify);

            // A second argument type, the GetByID result shape, is added here because the Modify
            // work method takes both propertyID and details.
            WebServiceHelper
                <
                InteractionPropertyDefinitionsModifyResult,
                InteractionPropertyDefinitions,
                string,
                SolriVan.Shared.iService.Objects.InteractionPropertyDefinitions.
                        InteractionPropertyDefinitionsGetByIDResult
                >
                helper = new
                    WebServiceHelper
                        <
                        InteractionPropertyDefinitionsModifyResult,
                        InteractionPropertyDefinitions,
                        string,
                        SolriVan.Shared.iService.Objects.InteractionPropertyDefinitions.
                        InteractionPropertyDefinitionsGetByIDResult
                        >(this, sessionID, domainURL, ipAddress);

            // propertyID and details are forwarded in the order the work method's parameters
            // expect.
            helper.
            WebServiceFunction
                (
                helper.result.InteractionPropertyDefinitionsModifyWork,
                SessionManager.VerifySession,
                logFileName,
                context,
                propertyID,
                details
                );

            // The BoolWithErrorsResult is returned as filled. success is set only when both the
            // optional rename and Modify succeeded.
            return helper.result.result;
        }

        //-----------------------------------------------------------------------

        public BoolWithErrorsResult
        InteractionPropertyDefinitionsAdd(string propertyName, string segmentID)
        {
            // This is the root Context for one Add call.
            Context context =
                new Context(null, ref nameInteractionPropertyDefinitionsAdd);

            // Two string type arguments match the name and segment ID forwarded to the work
            // method.
            WebServiceHelper
                <
                InteractionPropertyDefinitionsAddResult,
                InteractionPropertyDefinitions,
                string,
                string
                >
                helper = new WebServiceHelper
                    <
                    InteractionPropertyDefinitionsAddResult,
                    InteractionPropertyDefinitions,
                    string,
                    string
                    >(this, sessionID, domainURL, ipAddress);

            // The name comes before the segment ID, matching the work method's parameter order.
            // Swapping the two arguments would still compile.
            helper.
            WebServiceFunction
                (
                helper.result.InteractionPropertyDefinitionsAddWork,
                SessionManager.VerifySession,
                logFileName,
                context,
                propertyName,
                segmentID
                );

            // On success the returned object carries the new definition's ID in its result field.
            return helper.result.result;
        }

        //-----------------------------------------------------------------------

        public SolriVan.Shared.iService.Objects.
        InteractionPropertyDefinitions.
        InteractionPropertyDefinitionsDeleteEffectResult

        InteractionPropertyDefinitionsDeleteEffect
            (string propertyID)
        {
            // This is the root Context for one DeleteEffect call.
            Context context = new Context(null, ref nameInteractionPropertyDefinitionsDeleteEffect);

            // The preview uses the same single-string shape as GetByID.
            WebServiceHelper
                <
                InteractionPropertyDefinitionsDeleteEffectResult,
                InteractionPropertyDefinitions,
                string
                >
                helper = new
                    WebServiceHelper
                        <
                        InteractionPropertyDefinitionsDeleteEffectResult,
                        InteractionPropertyDefinitions,
                        string
                        >(this, sessionID, domainURL, ipAddress);

            // The DeleteEffect work method is run with the propertyID under session verification.
            helper.
            WebServiceFunction
                (
                helper.result.InteractionPropertyDefinitionsDeleteEffectWork,
                SessionManager.VerifySession,
                logFileName,
                context,
                propertyID
                );

            // The returned preview lists are empty for a refused call, and filled on success.
            return helper.result.result;
        }

        //-----------------------------------------------------------------------

        static bool
        ReadResults
            (
            ServiceResult           resultImpl,
            Invocation              invocation,
            StringSet               list,
            string                  errorMsg,
            IError                  ierror,
            Context                 context
            )
        {
            // NextResult moves past the set already read before reading this one. A missing set is
            // an internal error, but a set with no rows is fine and simply leaves the list
            // unchanged.
            if (!invocation.NextResult())
                return ierror.InternalError(context, errorMsg);

            //...........................................................

            while (invocation.Read())
                list.Add(invocation.GetString(0));

            // This returns true once the set has been read to its end. Any number of rows,
            // including none, counts as success.
            return true;
        }

        //-----------------------------------------------------------------------

        public BoolWithErrorsResult
        InteractionPropertyDefinitionsDeleteConfirm
            (string propertyID)
        {
            // This is the root Context for one DeleteConfirm call.
            Context context = new Context(null, ref nameInteractionPropertyDefinitionsDeleteConfirm);

            // The confirm call uses the same single-string helper shape as DeleteEffect.
            WebServiceHelper
                <
                InteractionPropertyDefinitionsDeleteConfirmResult,
                InteractionPropertyDefinitions,
                string
                >
                helper = new
                    WebServiceHelper
                        <
                        InteractionPropertyDefinitionsDeleteConfirmResult,
                        InteractionPropertyDefinitions,
                        string
                        >(this, sessionID, domainURL, ipAddress);

            // The DeleteConfirm work method runs under the same session verification as the
            // preview, so the two calls are gated alike.
            helper.
            WebServiceFunction
                (
                helper.result.InteractionPropertyDefinitionsDeleteConfirmWork,
                SessionManager.VerifySession,
                logFileName,
                context,
                propertyID
                );

            // The result's success is set only when the definition row has been deleted.
            return helper.result.result;
        }

        #endregion Services

        //-----------------------------------------------------------------------
    }
}
