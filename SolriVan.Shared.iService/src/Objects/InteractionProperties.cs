/*
 * Caches the property values of one interaction, keyed by property ID, and writes changes to them
 * through add, remove and audit stored procedures. Refresh reloads the cache from the database
 * against the tenant's property definitions. The static SetProperty works on any
 * InteractionPropertyContainer: it normalizes the new values, removes every old row, audits what
 * was dropped, adds the new rows, audits what is new, and updates the container's cache. The
 * instance SetProperty wraps it and then updates service levels. SetMessageProperties applies
 * message-supplied properties through that wrapper, and CheckMessageProperties validates such
 * properties, including topic-required ones, before they are set.
 */
using System;
using System.Collections.Generic;
using SolriVan;
using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Database;
using static SolriVan.Shared.iService.Database.Procedures;
using Sample;

namespace SolriVan.Shared.iService.Objects
{
	/// <summary>
	/// The list of inteaction properties associated with an interaction.
	/// </summary>
	public class InteractionProperties : CachedData, InteractionPropertyContainer
	{	/// <summary>
		/// Containing interaction.
		/// </summary>
		public Interaction interaction;


		public InteractionProperties (Interaction owner) { interaction = owner; }



		/// <summary>
		/// Values for each property index by propertyID.
		/// </summary>
		public Sample.StringTable <PropertyValues> valuesByID = new Sample.StringTable <PropertyValues> ();


		#region Refresh
		private static string nameRefresh;
		/// <summary>
		/// All inteaction properties associated with a given interaction.
		/// </summary>
		public override bool Refresh (Connection connection, IError ierror, Context caller)
		{	Context context = new Context (caller, ref nameRefresh, "Properties " + Sample.Pointer.KeepNotNull (interaction.interactionID));
			// Definitions must be current, because each row's property ID is resolved against them
			// below.
			try
			{	if (!connection.CheckRefresh (ierror, context,
					context.tenant.interactions.tenant.interactionPropertyDefinitions))
					return false;
				InteractionPropertyDefinition definition = null;
				using (SolriVan.Shared.Database.Invocation invocation = iServiceInteractionsPropertiesGetForInteraction.Invoke
				(	connection, CompareID.StringID (interaction),
					ierror, context
				))
				{	if (invocation == null) return false;
					// The cache is cleared only after the procedure returned an invocation, so a
					// failed call leaves the previous values in place.
					valuesByID.Clear ();
					// One record per stored value; several records with one property ID become one
					// PropertyValues entry holding them in the order read.
					while (invocation.Read ())
					{	string propertyID = invocation.GetString (0);
						string detailTypeID = invocation.GetNullableString (1);
						DateTime? dateTime = invocation.GetNullableValue <DateTime> (2);
						DateTime? insertTime = invocation.GetNullableValue <DateTime> (3);
						int? integerValue = invocation.GetNullableValue <int> (4);
						decimal? number = invocation.GetNullableValue <decimal> (5);
						string value = invocation.GetNullableString (6);
						definition = context.tenant.interactions.tenant.interactionPropertyDefinitions.definitionsByID.Get (propertyID);
						// An unknown property ID ends the refresh with an internal error, leaving
						// valuesByID with only the records read before it.
						if (definition == null)
							return ierror.InternalError (context, "Property ID read from database which has no object representation.");
						// Takes the entry gathered so far for this ID, appends the value and
						// stores it back, so repeated IDs accumulate.
						PropertyValues values = Sample.Pointer.KeepNotNull <PropertyValues> (valuesByID[definition.propertyID]);
						values.propertyID = definition.propertyID;
						values.values.Add (new Properties.PropertyValue (value, detailTypeID, dateTime, insertTime, integerValue, number));
						valuesByID[definition.propertyID] = values;
					}
				}
				return true;
			}
			catch (Exception caught) { return ierror.ExceptionError (context, caught); }
		}
		#endregion


		#region Set Property
		private static string nameSetProperty;
		/// <summary>
		/// Replaces all values of one property on a container in three steps: normalize the new
		/// values, delete every old row while auditing the removed ones, then insert the new rows
		/// while auditing the added ones. It returns true after a user error only if no user error
		/// was raised, since a blank value returns through ierror.UserError.
		/// </summary>
		public static bool SetProperty (Contact callingAgent, InteractionPropertyDefinition definition,
			InteractionPropertyContainer properties, Properties.PropertyValue[] setValues,
			IError ierror, Context caller)
		{	Context context = new Context (caller, ref nameSetProperty);
			try
			{	DateTime now = Time.CurrentTime ();

				// Clean dates to remove possible time component.
				HashSet <Properties.PropertyValue> hashSet = new HashSet <Properties.PropertyValue> ();
				foreach (Properties.PropertyValue propertyValue in setValues)
				{
					// A value is blank when the field matching the definition's type is empty. For
					// example, an integer property needs valueInt, and a text property needs
					// value.
					if
					(	(definition.IsDate () && CompareID.EmptyID (propertyValue.valueDateUtc)) ||
						(definition.IsDatetime () && CompareID.EmptyID (propertyValue.valueDatetimeUtc)) ||
						(definition.IsInteger () && propertyValue.valueInt == null) ||
						(definition.IsNumber () && propertyValue.valueNumber == null) ||
						(!definition.IsDate () && !definition.IsDatetime () && !definition.IsInteger () &&
							!definition.IsNumber () && CompareID.EmptyID (propertyValue.value))
					) return ierror.UserError (context, "Blank interaction property value not allowed for property: {0}", definition.name);
					// Typed fields that do not match the definition's type are cleared, so only
					// one typed field reaches the database.
					if (!definition.IsDate ()) propertyValue.valueDateUtc = null;
					if (!definition.IsDatetime ()) propertyValue.valueDatetimeUtc = null;
					if (!definition.IsInteger ()) propertyValue.valueInt = null;
					if (!definition.IsNumber ()) propertyValue.valueNumber = null;
					// A description is kept only when the definition allows multiple values and
					// has descriptions.
					if (!definition.allowMultiple || !definition.hasDescriptions) propertyValue.description = null;
					// Dates drop any time part: valueDateUtc is rewritten to midnight in the
					// yyyy-MM-ddT00:00:00.000 layout, and value to yyyy-MM-dd.
					if (CompareID.NotEmpty (propertyValue.valueDateUtc))
					{	DateTime convertedDate = CompareID.ToUtcDate (propertyValue.valueDateUtc).Value.Date;
						propertyValue.valueDateUtc = convertedDate.ToString ("yyyy-MM-ddT00:00:00.000");
						propertyValue.value = convertedDate.ToString ("yyyy-MM-dd");
					}
					if (CompareID.NotEmpty (propertyValue.valueDatetimeUtc))
					{	propertyValue.value = propertyValue.valueDatetimeUtc;
					}
					// Numeric types also fill the text value, so an int of 42 is stored with value
					// "42"; a decimal uses its current-culture ToString.
					if (propertyValue.valueInt != null) propertyValue.value = propertyValue.valueInt.Value.ToString ();
					if (propertyValue.valueNumber != null) propertyValue.value = propertyValue.valueNumber.Value.ToString ();
					// Whether a value counts as already present in hashSet depends on
					// PropertyValue's own equality.
					hashSet.Add (propertyValue);
				}

				// Look for properties to remove.
				List <Properties.PropertyValue> unusedPropertyValues = new List <Properties.PropertyValue> ();
				Properties.PropertyValue[] oldValues = properties.GetValueItems (definition);
				// One remove call deletes all stored rows of this property, including those that
				// are passed in again; unchanged values are inserted again below.
				if (oldValues != null && oldValues.Length > 0)
				{	if (!properties.PropertiesRemoveProc.NoResult (context.connection,
						properties.ContainerID (), CompareID.StringID (definition), ierror, context
					)) return false;
					// The cache entry is cleared at once, so with an empty setValues the property
					// ends up with no cached entry.
					properties.SaveValueArray (null, definition);
					foreach (Properties.PropertyValue propertyValue in oldValues)
					{	unusedPropertyValues.Add (propertyValue);
						// Only old values absent from the new set are audited as removed (flag
						// false). Every old value still goes into unusedPropertyValues for the
						// check when adding.
						if (hashSet.Contains (propertyValue)) continue;
						if (!properties.PropertiesAuditAddProc.NoResult (context.connection,
							now, 
							CompareID.StringID (callingAgent), 
							properties.ContainerID (), CompareID.StringID (definition),
							propertyValue.value, CompareID.ToUtcDate (propertyValue.valueDateUtc),
							CompareID.ToLocalDate (propertyValue.valueDatetimeUtc), propertyValue.valueInt,
							propertyValue.valueNumber, propertyValue.description, false, context.UserDescription (),
							ierror, context
						)) return false;
					}
				}

				// Add in any new or existing properties passed as parameters.
				if (setValues.Length > 0)
				{
					// The loop index is passed as the value's position, so the new values are
					// stored in the given order.
					for (int index = 0; index < setValues.Length; index++)
					{	Properties.PropertyValue value = setValues[index];
						if (!properties.PropertiesAddProc.NoResult (context.connection,
							properties.ContainerID (), CompareID.StringID (definition),
							value.value, CompareID.ToUtcDate (value.valueDateUtc), 
							CompareID.ToLocalDate (value.valueDatetimeUtc), value.valueInt, value.valueNumber,
							value.description, index, ierror, context
						)) return false;
						// An addition is audited (flag true) only when no old value compares equal
						// by CompareTo. For example, old {A, B} and new {B, C} give audit rows: A
						// removed, C added.
						if
						(	unusedPropertyValues.Find
							(	delegate (Properties.PropertyValue val)
								{	return val.CompareTo (value) == 0;
								}
							) == null 
						)
						if (!properties.PropertiesAuditAddProc.NoResult
						(	context.connection,
							now,
							CompareID.StringID (callingAgent),
							properties.ContainerID (),
							CompareID.StringID (definition),
							value.value,
							CompareID.ToUtcDate (value.valueDateUtc),
							CompareID.ToLocalDate (value.valueDatetimeUtc),
							value.valueInt,
							value.valueNumber,
							value.description,
							true,
							context.UserDescription (),
							ierror,
							context
						)) return false;
						
					}
					// The cache gets a copy of the new array, replacing the entry cleared above.
					properties.SaveValueArray (setValues, definition);
				}
				return true;
			}
			catch (Exception caught) { return ierror.ExceptionError (context, caught); }
		}
		#endregion

		/// <summary>
		/// Sets the specified inteaction property from the definition
		/// provided and the values. If the property already exists the
		/// entry is updated.
		/// </summary>
		public bool SetProperty (Contact callingAgent, InteractionPropertyDefinition definition,
			List <Properties.PropertyValue> setValues, IError ierror, Context caller)
		{	Context context = new Context (caller, ref nameSetProperty);
			try
			{	if (!SetProperty (callingAgent, definition, this, setValues.ToArray (), ierror, context))
					return false;
				// A user error counts as handled: the method returns true without the service
				// level updates, so callers must check HaveUserError themselves.
				if (ierror.HaveUserError ())
					return true;
				// Always refresh statuses, in case they get changed.
				if (!context.connection.CheckRefresh (ierror, context, context.tenant.statuses))
					return false;

				// If we succeed, then update the service level interaction as well.
				if (!iServiceServiceLevelsUpdateInteraction.NoResult (context.connection,
					CompareID.StringID (interaction), CompareID.StringID (context.tenant.statuses.statusQueued),
					ierror, context
				)) return false;
				// Service levels are updated twice, first with the queued status ID and then with
				// the unassigned one.
				if (!iServiceServiceLevelsUpdateInteraction.NoResult (context.connection,
					CompareID.StringID (interaction), CompareID.StringID (context.tenant.statuses.statusUnassigned),
					ierror, context
				)) return false;
				return true;
			}
			catch (Exception caught) { return ierror.ExceptionError (context, caught); }
		}


		/// <summary>
		/// Verify that this property definition is meant for Message interaction.
		/// </summary>
		public bool CanSetProperty (InteractionPropertyDefinition definition)
		{	return definition.IsMessage (interaction.InteractionKind ());
		}


		/// <summary>
		/// Return the ID for this interaction property container.
		/// </summary>
		public IntStringID ContainerID ()
		{	return CompareID.StringID (interaction);
		}


		/// <summary>
		/// Retrieve the items in the interaction_property table.
		/// </summary>
		public Properties.PropertyValue[] GetValueItems (InteractionPropertyDefinition definition)
		{	PropertyValues propertyEntry = valuesByID [definition.propertyID];
			// A missing entry yields an empty array; otherwise ToArray returns a new array, so the
			// caller can't change the cached list through it.
			if (propertyEntry == null) return new Properties.PropertyValue[0];
			return propertyEntry.values.ToArray ();
		}


		/// <summary>
		/// Save allocated array of values for this property definition.
		/// </summary>
		public void SaveValueArray (Properties.PropertyValue[] values, InteractionPropertyDefinition definition)
		{	if (values == null) { valuesByID [definition.propertyID] = null; return; }
			// The list is built from a copy of the array, so later changes to the caller's array
			// do not reach the cache.
			valuesByID[definition.propertyID] = new PropertyValues ()
			{	propertyID = definition.propertyID,
				values = new List <Properties.PropertyValue> (values)
			};
		}

		#region Container Stored Procedures.
		/// <summary>
		/// Publicly accessible container remove procedure.
		/// </summary>
		public SolriVan.Shared.Database.Procedures.Procedure <IntStringID, IntStringID> PropertiesRemoveProc
		{	get { return iServiceInteractionsPropertiesRemove; }
		}

		/// <summary>
		/// Publicly accessible container add procedure.
		/// </summary>
		public SolriVan.Shared.Database.Procedures.Procedure <IntStringID, IntStringID, string,
			DateTime?, DateTime?, int?, decimal?, string, int> PropertiesAddProc
		{	get { return iServiceInteractionsPropertiesAdd; }
		}

		/// <summary>
		/// Publicly accessible container add procedure for audit log.
		/// </summary>
		public SolriVan.Shared.Database.Procedures.Procedure <DateTime, IntStringID, IntStringID, IntStringID, string, 
			DateTime?, DateTime?, int?, decimal?, string, bool, string> PropertiesAuditAddProc
		{	get { return iServiceInteractionsPropertiesAuditAdd; }
		}
		#endregion

		/// <summary>
		/// Retrieve the items in the interaction_property table as strings.
		/// </summary>
		public string[] GetValueStrings (InteractionPropertyDefinition definition)
		{	PropertyValues propertyEntry = valuesByID [definition.propertyID];
			// Returns the text value of each stored value in stored order, or an empty array when
			// the property has no entry.
			if (propertyEntry == null) return new string[0];
			string[] strings = new string[propertyEntry.values.Count];
			for (int index = 0; index < propertyEntry.values.Count; index++)
			{	strings[index] = propertyEntry.values[index].value;
			}
			return strings;
		}


		/// <summary>
		/// Return first value stored value for this property.
		/// </summary>
		public string FirstValue (InteractionPropertyDefinition definition)
		{	PropertyValues propertyEntry = valuesByID [definition.propertyID];
			// Null means the property has no cache entry.
			if (propertyEntry == null) return null;
			return propertyEntry.values[0].value;
		}


		#region SetMessageProperties

		private static string nameSetMessageProperties;
		/// <summary>
		/// Associate properties supplied in a message with interaction.
		/// </summary>
		public static bool SetMessageProperties (Interaction interaction, List <Properties.SetProperty> properties,
			bool setInAllTopics, Contact callingAgent, IError ierror, Context caller)
		{	Context context = new Context (caller, ref nameSetMessageProperties);
			try
			{	if (properties == null || properties.Count < 1) return true;


				// The interaction's properties are refreshed before the first SetProperty, which
				// reads old values from this cache.
				if (!context.connection.CheckRefresh (ierror, context, interaction.properties))
					return false;
				Topic topic = null;
				// The topic's property IDs decide which supplied properties apply to this
				// interaction.
				if (!context.tenant.topics.LoadTopic (interaction.topicID, ref topic, ierror, context))
					return false;
				if (!topic.LoadProperties (ierror, context)) return false;
				foreach (Properties.SetProperty setProperty in properties)
				{	InteractionPropertyDefinition definition = null;
					if (!context.tenant.interactionPropertyDefinitions.GetDefinition
						(setProperty.propertyID, ref definition, ierror, context))
						return false;
					// A property outside the topic is skipped silently unless setInAllTopics is
					// set.
					if (topic.propertyIDs.Has (definition.propertyID) || setInAllTopics)
					{	if (!interaction.properties.SetProperty
							(callingAgent, definition, setProperty.values, ierror, context))
							return false;
						// The first user error stops processing; the caller must detect it through
						// ierror.
						if (ierror.HaveUserError ()) return true;
					}
				}
				return true;
			}
			catch (Exception caught) { return ierror.ExceptionError (context, caught); }
		}

		#endregion
		#region CheckMessageProperties

		private static string nameCheckMessageProperties;
		/// <summary>
		/// Check that a user has supplied the required message properties.
		/// </summary>
		public static bool CheckMessageProperties (Interaction interaction, string topicID, string customerID, 
			Contact callingAgent, Interaction.Kind interactionKind, bool enforceRequired, 
			List <Properties.SetProperty> messageProperties, Sample.StringSet accessibleSegmentIDs, 
			IError ierror, Context caller)
		{	Context context = new Context (caller, ref nameCheckMessageProperties);
			try
			{	// Check required topics.
				Topic messageTopic = null;
				// Validates supplied properties one by one, then, if enforceRequired, checks that
				// each required topic property has a value either supplied or already on the
				// interaction. The first failure ends the check.
				if
				(	!context.tenant.topics.LoadTopic
					(	topicID, ref messageTopic,
						ierror, context
				)) return false;	
				if (!context.connection.CheckRefresh
				(	ierror, context,
					context.tenant.interactionPropertyDefinitions
				)) return false;

				// The interaction is optional; when it is null, no existing values can satisfy a
				// required property.
				if (interaction != null && !context.connection.CheckRefresh
				(	ierror, context,
					interaction.properties,
					interaction.Customer
				)) return false;

				// Holds the values supplied for each property that passed validation; the required
				// check below reads only this table and the interaction's cache.
				Sample.StringTable <List <Properties.PropertyValue>> finalPropertyValues =
					new Sample.StringTable <List <Properties.PropertyValue>> ();
				foreach (Properties.SetProperty messageProperty in String.NotNull (messageProperties))
				{	InteractionPropertyDefinition definition = 
						context.tenant.interactionPropertyDefinitions.definitionsByID.Get (messageProperty.propertyID);
					if (definition == null) return ierror.UserError (context,
						"Invalid message property ID specified: {0}",
						messageProperty.propertyID);
					if (!context.connection.CheckRefresh (ierror, context, definition)) return false;
					// Properties outside the caller's accessible segments may be set only when the
					// definition is shared.
					if (!accessibleSegmentIDs.Has (definition.segmentID) && !definition.isShared)
					{	string segmentName = null;
						if (!context.tenant.segments.GetSegmentName (definition.segmentID, ref segmentName, ierror, context))
							return false;
						return ierror.UserError (context, "Segment Inaccessible. Not allowed to set non-shared property '{0}' in segment '{1}.",
							definition.name, segmentName);
					}

					// A property for another interaction kind is rejected only when the
					// interaction exists, holds no value for it yet, and values are supplied.
					if (!definition.IsMessage (interactionKind) && interaction != null && interaction.properties.GetValueItems (definition).Length < 1 && messageProperty.values.Count > 0)
						return ierror.UserError (context, "Can not set {0} property ({1}) into {2} interaction.",
							definition.purpose, definition.name, interactionKind.ToString ());
					// Multiple values are refused unless the definition allows multiple.
					if (messageProperty.values.Count > 1 && !definition.allowMultiple)
						return ierror.UserError (context,
							"Property ID {0} can not have more than one value.",
							definition.propertyID);
					bool valid = false;
					if (!Properties.ValidateValues (customerID, definition.propertyID, definition.name, definition.hasDescriptions,
						definition.descriptionDetailTypeID, definition.detailTypeID, CompareID.GetID (definition.valuePropertyDefinition),
						definition.valueSpecialType, messageProperty.values, ref valid, ierror, context))
						return false;
					// When validation reports invalid values, the check returns true right away
					// and skips the remaining properties and the required check.
					if (!valid) return true;
					finalPropertyValues[definition.propertyID] = messageProperty.values;
				}
		
				// Skip check all required properties filled out.
				if (enforceRequired)
				{
					// When the customer is viewing the history, they do not have to fulfill
					// requirements that they CANNOT themselves accomplish.
					// In other words, an agent can overwhelm these message property restrictions.
					bool customerViewing = callingAgent != null && CompareID.SameID (customerID, callingAgent.contactID);
					// The caller counts as the customer when their contact ID matches customerID;
					// the required properties that customer can't view or edit are then skipped.
					if (!messageTopic.LoadProperties (ierror, context))
						return false;
					foreach (string propertyID in messageTopic.propertyIDs.Values)
					{	if (!context.connection.CheckRefresh (ierror, context, context.tenant.interactionPropertyDefinitions))
							return false;
						InteractionPropertyDefinition definition = context.tenant.interactionPropertyDefinitions.definitionsByID.Get (propertyID);
						if (!context.connection.CheckRefresh (ierror, context, definition))
							return false;
						// Required properties are skipped when inaccessible and not shared, or
						// when they are not meant for this interaction kind.
						if (definition.isRequired)
						{	if (customerViewing && !definition.isOwnerEditable) continue;
							if (customerViewing && !definition.isOwnerViewable) continue;
							if (!accessibleSegmentIDs.Has (definition.segmentID) && !definition.isShared) continue;
							if (!definition.IsMessage (interactionKind)) continue;

							List <Properties.PropertyValue> values =
								finalPropertyValues [definition.propertyID];
							// Skip existing values of overridding non-existance of values.
							bool overlayedNonempty = values != null && values.Count < 1;
							// An explicitly empty list marks the property as cleared by the
							// message: existing values then no longer satisfy the requirement.
							// With values of [] an error follows even when the interaction already
							// holds values, while a property that was not supplied falls back to
							// those values.
							if (values == null || values.Count < 1)
							{	if (interaction != null && !context.connection.CheckRefresh
								(	ierror, context,
									interaction.properties
								)) return false;
								PropertyValues existingValues = 
									interaction == null ? null :
										interaction.properties.valuesByID[definition.propertyID];
								// The error comes when there are no existing values, when the
								// existing list is empty, or when the message cleared the
								// property.
								if (existingValues == null || existingValues.values.Count < 1 || overlayedNonempty)
									return ierror.UserError (context,
										"Must supply value(s) for required interaction {2} property \"{0}\" in topic \"{1}\".",
										definition.name, messageTopic.name, interactionKind.ToString ().ToLower ());
							}
						}
					}
				}
				return true;
			}
			catch (Exception caught) { return ierror.ExceptionError (context, caught); }
		}
		#endregion
	}
}
