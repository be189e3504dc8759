/*
 * Manages interaction cases, which are threads keyed by a numeric thread ID, and the property
 * values stored against them. InteractionsCases loads a case once from the database and keeps it
 * in casesByID, grouping the returned rows into one PropertyValues list per property.
 * InteractionCase implements InteractionPropertyContainer, so the generic property code can read
 * its values, write them back and reach its stored procedures. CheckThreadProperties validates a
 * set of incoming property values against the topic and segment rules without saving anything, and
 * SetThreadProperties applies them and refreshes service levels. Every method reports failure
 * through IError and returns false.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Database;
using Sample;

namespace SolriVan.Shared.iService.Objects
{
	/// <summary>
	/// Cache of loaded cases for the tenant, shared by every caller that reaches it through
	/// context.tenant.cases.
	/// </summary>
	public class InteractionsCases
	{
		private static string nameLookForCase;
		private static string nameLoadCase;
		private static string nameGetCaseTopic;

		public StringTable<InteractionCase> casesByID = new StringTable<InteractionCase>();

		/// <summary>
		/// Returns true with thread set to a cached or freshly loaded case, or returns true with
		/// thread left null when the ID is not numeric or no such interaction exists. Returns false
		/// only when a database call fails, with the error recorded in ierror.
		/// </summary>
		public bool LookForCase(string threadID, ref InteractionCase thread, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameLookForCase);
			try
			{
				thread = this.casesByID[threadID];
				if (thread != null)
					return true;
				int num = 0;
				if (!int.TryParse(threadID, out num))
					return true;
				bool exists = false;
				if (!Interactions.InteractionExists(threadID, ref exists, ierror, context))
					return false;
				if (!exists)
					return true;
				// The new case goes into the cache before its rows are read, so any later lookup
				// of the same ID returns this object.
				thread = new InteractionCase { threadID = threadID };
				this.casesByID[threadID] = thread;
				Invocation invocation = SolriVan.Shared.iService.Database.Procedures.iServiceInteractionsCasesGet.Invoke(context.connection, CompareID.StringID(threadID), ierror, context);
				if (invocation == null)
					return false;
				using (invocation)
				{
					PropertyValues values = null;
					// Rows are grouped by consecutive property ID. For rows A, A, B, property A
					// gets two values and B gets one. If an ID appears again after a different
					// one, a new list replaces the earlier entry for that ID.
					while (invocation.Read())
					{
						string propValID = invocation.GetString(0);
						if (values == null || CompareID.DiffID(propValID, values.propertyID))
						{
							values = new PropertyValues { propertyID = propValID };
							thread.propertiesByID[propValID] = values;
						}
						Properties.PropertyValue item = new Properties.PropertyValue();
						values.values.Add(item);
						item.value = invocation.GetNullableString(1);
						// Column 2 is formatted as read, while column 3 is first converted with
						// ToUniversalTime before it is formatted.
						DateTime? valueDT = invocation.GetNullableValue<DateTime>(2);
						item.valueDateUtc = CompareID.ToUtcString(valueDT);
						valueDT = invocation.GetNullableValue<DateTime>(3);
						if (valueDT.HasValue)
							valueDT = valueDT.Value.ToUniversalTime();
						item.valueDatetimeUtc = CompareID.ToUtcString(valueDT);
						item.valueInt = invocation.GetNullableValue<Int32>(4);
						item.valueNumber = invocation.GetNullableValue<Decimal>(5);
						item.description = invocation.GetNullableString(6);
					}
					return true;
				}
			}
			catch (Exception exc)
			{
				return ierror.ExceptionError(context, exc);
			}
		}

		/// <summary>
		/// Same lookup as LookForCase, but a missing or non-numeric case becomes an internal error,
		/// so a true result always comes with a non-null thread.
		/// </summary>
		public bool LoadCase(string threadID, ref InteractionCase thread, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameLoadCase);
			try
			{
				if (!this.LookForCase(threadID, ref thread, ierror, context))
					return false;
				if (thread == null)
					return ierror.InternalError(context, "Invalid case thread ID: {0}", threadID);
				return true;
			}
			catch (Exception exc)
			{
				return ierror.ExceptionError(context, exc);
			}
		}

		/// <summary>
		/// Returns the topic of the interaction itself when it has no thread. Otherwise it loads
		/// the interaction named by threadID and returns that one's topic. The reassignment only
		/// changes the local parameter, not the caller's object.
		/// </summary>
		public static bool GetCaseTopic(Interaction interaction, ref Topic topic, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameGetCaseTopic);
			try
			{
				if (interaction.threadID == null)
				{
					topic = interaction.topic;
					return true;
				}
				if (!context.tenant.interactions.LoadInteraction(interaction.threadID, ref interaction, ierror, context))
					return false;
				topic = interaction.topic;
				return true;
			}
			catch (Exception exc)
			{
				return ierror.ExceptionError(context, exc);
			}
		}
	}

	/// <summary>
	/// All values of one property on one case, kept in the order they were loaded or saved.
	/// </summary>
	public class PropertyValues
	{
		public string propertyID;
		public List<Properties.PropertyValue> values = new List<Properties.PropertyValue>();
	}

	public class InteractionCase : InteractionPropertyContainer
	{
		public string caseID;
		public string threadID;
		public StringTable<PropertyValues> propertiesByID = new StringTable<PropertyValues>();

		private static string nameCheckThreadProperties;
		private static string nameSetThreadProperties;

		#region InteractionPropertyContainer required

		/// <summary>
		/// Only definitions that report IsCase may be stored on a case.
		/// </summary>
		public bool CanSetProperty(InteractionPropertyDefinition definition)
		{
			return definition.IsCase();
		}

		public IntStringID ContainerID()
		{
			return CompareID.StringID(this.threadID);
		}

		/// <summary>
		/// Returns a new array, so callers cannot change the stored list through it. A property
		/// with no entry gives an empty array, never null.
		/// </summary>
		public Properties.PropertyValue[] GetValueItems(InteractionPropertyDefinition definition)
		{
			PropertyValues values = this.propertiesByID[definition.propertyID];
			if (values == null)
				return new Properties.PropertyValue[] {
				};
			return values.values.ToArray();
		}

		public string[] GetValueStrings(InteractionPropertyDefinition definition)
		{
			PropertyValues values = this.propertiesByID[definition.propertyID];
			if (values == null)
				return new string[0];
			string[] value = new string[values.values.Count];
			for (int index = 0; index < values.values.Count; index++)
				value[index] = values.values[index].value;
			return value;
		}

		/// <summary>
		/// Passing null stores a null entry, which the getters above then treat as having no
		/// values.
		/// </summary>
		public void SaveValueArray(Properties.PropertyValue[] values, InteractionPropertyDefinition definition)
		{
			if (values == null)
			{
				this.propertiesByID[definition.propertyID] = null;
				return;
			}
			this.propertiesByID[definition.propertyID] = new PropertyValues { propertyID = definition.propertyID, values = new List<Properties.PropertyValue>(values) };
		}

		/// <summary>
		/// These properties give the generic property-saving code the case-specific procedures for
		/// removing, adding and auditing property rows.
		/// </summary>
		public SolriVan.Shared.Database.Procedures.Procedure<IntStringID, IntStringID> PropertiesRemoveProc
		{
			get { return SolriVan.Shared.iService.Database.Procedures.iServiceInteractionsCasesPropertiesRemove; }
		}

		public SolriVan.Shared.Database.Procedures.Procedure<IntStringID, IntStringID, string, DateTime?, DateTime?, int?, decimal?, string, int> PropertiesAddProc
		{
			get { return SolriVan.Shared.iService.Database.Procedures.iServiceInteractionsCasesPropertiesAdd; }
		}

		public SolriVan.Shared.Database.Procedures.Procedure<DateTime, IntStringID, IntStringID, IntStringID, string, DateTime?, DateTime?, int?, decimal?, string, bool, string> PropertiesAuditAddProc
		{
			get { return SolriVan.Shared.iService.Database.Procedures.iServiceInteractionsCasesPropertiesAuditAdd; }
		}

		#endregion InteractionPropertyContainer Required

		/// <summary>
		/// Checks incoming property values for a thread without saving them. It returns true when
		/// they are acceptable, and reports a user error and stops at the first problem otherwise.
		/// </summary>
		public static bool CheckThreadProperties(string threadID, string topicID, string customerID,
			Contact callingAgent, bool enforceRequired, List<Properties.SetProperty> messageProperties,
			StringSet accessibleSegmentIDs, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameCheckThreadProperties);
			try
			{
				// IMPORTANT: needs refresh for every thing it uses because 
				// it is called from managed saving and threading

				Topic topic = null;
				if (!context.tenant.topics.LoadTopic(topicID, ref topic, ierror, context))
					return false;
				if (!context.connection.CheckRefresh(ierror, context,
					 context.tenant.interactionPropertyDefinitions))
					return false;
				// A null or empty threadID means no case exists yet, so interactionCase stays null
				// and only new values are checked.
				InteractionCase interactionCase = null;
				if (CompareID.NotEmpty(threadID)
					&& !context.tenant.cases.LoadCase(threadID, ref interactionCase,
						ierror, context))
					return false;
				// Holds the validated values from the message, keyed by property ID, for the
				// required-property pass below.
				StringTable<List<Properties.PropertyValue>> items = new StringTable<List<Properties.PropertyValue>>();
				foreach (Properties.SetProperty messageProperty in String.NotNull(messageProperties))
				{
					InteractionPropertyDefinition definition = context.tenant.interactionPropertyDefinitions.definitionsByID.Get(messageProperty.propertyID);
					if (definition == null)
						return ierror.UserError(context, "Invalid message property ID specified: {0}", messageProperty.propertyID);
					if (!context.connection.CheckRefresh(ierror, context,
						 definition))
						return false;
					// A property in a segment the caller cannot access is rejected unless its
					// definition is shared.
					if (!accessibleSegmentIDs.Has(definition.segmentID) && !definition.isShared)
					{
						string segmentName = null;
						if (!context.tenant.segments.GetSegmentName(definition.segmentID, ref segmentName, ierror, context))
							return false;
						return ierror.UserError(context, "Segment Inaccessible. Not allowed to set property '{0}' in segment '{1}.",
							definition.name, segmentName);
					}
					// Properties whose purpose is not the thread type may only be given values
					// when the case already holds values for them.
					if (CompareID.DiffID(definition.purpose,
						InteractionPropertyDefinition.typePropertyTypeThread))
					{
						Properties.PropertyValue[] cvalues = interactionCase == null ? null : interactionCase.GetValueItems(definition);
						if ((interactionCase == null || cvalues.Length < 1)
							&& messageProperty.values.Count > 0)
							return ierror.UserError(context, "Can not set {0} property ({1}) into interaction Case.", definition.purpose, definition.name);
					}
					// IMPORTANT: clearing multiple values through properties
					// can result in saving one ""
					if (messageProperty.values.Count > 1
						&& !definition.allowMultiple)
						return ierror.UserError(context, "Property ID {0} can not have more than one value.", definition.propertyID);
					bool nonEmpty = false;
					if (!Properties.ValidateValues(customerID,
						definition.propertyID, definition.name,
						definition.hasDescriptions, definition.descriptionDetailTypeID, definition.detailTypeID,
						CompareID.GetID(definition.valuePropertyDefinition),
						definition.valueSpecialType,
						messageProperty.values,
						ref nonEmpty, ierror, context))
						return false;
					if (!nonEmpty)
						return true;
					items[definition.propertyID] = messageProperty.values;
				}
				// For each required property of the topic, the check passes if the message
				// supplies values or if the case already has some. An explicit empty list in the
				// message always fails, even when the case holds values. For example, required
				// property P with message values [] and case values ["x"] produces the error.
				if (enforceRequired)
				{
					// only need to check which property IDs are not set
					// or nothing
					bool forCallingAgent = callingAgent != null &&
						CompareID.SameID(customerID, callingAgent.contactID);
					if (!topic.LoadProperties(ierror, context))
						return false;
					foreach (string compPropertyID in topic.propertyIDs.Values)
					{
						if (!context.connection.CheckRefresh(ierror, context,
							 context.tenant.interactionPropertyDefinitions))
							return false;
						InteractionPropertyDefinition compDefinition = context.tenant.interactionPropertyDefinitions.definitionsByID.Get(compPropertyID);
						if (!context.connection.CheckRefresh(ierror, context,
							 compDefinition))
							return false;
						if (!compDefinition.isRequired)
							continue;
						if (forCallingAgent && !compDefinition.isOwnerEditable)
							continue;
						if (forCallingAgent && !compDefinition.isOwnerViewable)
							continue;
						if (!accessibleSegmentIDs.Has(compDefinition.segmentID)
							&& !compDefinition.isShared)
							continue;
						// Only properties whose purpose is the thread type are enforced here.
						if (!CompareID.DiffID(compDefinition.purpose, InteractionPropertyDefinition.typePropertyTypeThread))
						{
							List<Properties.PropertyValue> values = items[compDefinition.propertyID];
							bool emptySet = values != null && values.Count < 1;
							if (values != null && values.Count > 0)
								continue;
							Properties.PropertyValue[] cvalues = interactionCase == null ? null : interactionCase.GetValueItems(compDefinition);
							if ((cvalues == null || cvalues.Length < 1)
								|| emptySet)
								return ierror.UserError(context, "Must supply value(s) for required interaction case property \"{0}\" "
								+ "in topic \"{1}\".", compDefinition.name, topic.name);
						}

					}
				}
				return true;
			}
			catch (Exception exc)
			{
				return ierror.ExceptionError(context, exc);
			}
		}

		/// <summary>
		/// Applies each property through InteractionProperties.SetProperty with this case as the
		/// container. After each property is set, it updates the case's service levels for the
		/// queued and unassigned statuses.
		/// </summary>
		public bool SetThreadProperties(List<Properties.SetProperty> properties, Contact callingAgent, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameSetThreadProperties);
			try
			{
				// A null or empty list changes nothing and counts as success.
				if (properties == null || properties.Count < 1)
					return true;
				foreach (Properties.SetProperty messageProperty in properties)
				{
					InteractionPropertyDefinition definition = null;
					if (!context.tenant.interactionPropertyDefinitions.GetDefinition(messageProperty.propertyID, ref definition, ierror, context))
						return false;
					// SetProperty can record a user error and still return true. That case is
					// caught just below, and the method stops with true, leaving the error in
					// ierror for the caller.
					if (!InteractionProperties.SetProperty(callingAgent, definition, this, messageProperty.values.ToArray(), ierror, context))
						return false;
					// invalid
					if (ierror.HaveUserError())
						return true;

					// More updating so that Wait list accurate after case property sets
					if (!context.connection.CheckRefresh(ierror, context,
						 context.tenant.statuses))
						return false;
					// Statuses are refreshed first so that the queued and unassigned status IDs
					// passed to these two updates are current.
					if (!SolriVan.Shared.iService.Database.Procedures.iServiceServiceLevelsUpdateCase.NoResult(context.connection, ContainerID(),
						CompareID.StringID(context.tenant.statuses.statusQueued), ierror, context))
						return false;
					if (!SolriVan.Shared.iService.Database.Procedures.iServiceServiceLevelsUpdateCase.NoResult(context.connection, ContainerID(),
						CompareID.StringID(context.tenant.statuses.statusUnassigned), ierror, context))
						return false;
				}
				return true;
			}
			catch (Exception exc)
			{
				return ierror.ExceptionError(context, exc);
			}
		}
	}
}
