using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Xml.Serialization;
using SolriVan;
using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Database;
using Sample;
using Procedures = SolriVan.Shared.iService.Database.Procedures;
using Array = System.Array;

namespace SolriVan.Shared.iService.Objects
{
	/// <summary>
	/// A InteractionProperty represents a specific type of information related to interactions.
	/// </summary>
	public class InteractionPropertyDefinition : CachedData, IComparable<InteractionPropertyDefinition>
	{
		// Owner.
		public InteractionPropertyDefinitions interactionPropertyDefinitions;

		/// <summary>
		/// The unique ID for the property.
		/// </summary>
		public string propertyID;

		/// <summary>
		/// The user visible name of the property.
		/// </summary>
		public string name;

		/// <summary>
		/// The purpose of the property (eg. "thread", "question", etc.).
		/// </summary>
		public string purpose;

		/// <summary>
		/// The ID of the detail type used to enter new values for this property.
		/// This can be null.
		/// </summary>
		public string detailTypeID;

		/// <summary>
		/// The ContactPropertyDefinition from which values for this property
		/// are derived. This can be null.
		/// </summary>
		public ContactPropertyDefinition valuePropertyDefinition;

		/// <summary>
		/// A String which contains a keyword for a special type. Client will use this to represent the value in
		/// a special way. (eg. "date", "datetime", "int", "number").
		/// This can be null.
		/// </summary>
		public string valueSpecialType;

		/// <summary>
		/// True if the value is allowed to contain multiple lines.
		/// </summary>
		public bool isMultiLine;

		/// <summary>
		/// True if the value is shared amongst division members or false if the value is private to a specific agent.
		/// </summary>
		public bool isShared;

		/// <summary>
		/// True if the value is required to be set before closing a thread.
		/// </summary>
		public bool isRequired;

		/// <summary>
		/// True if multiple values are allowed for instances of this property.
		/// </summary>
		public bool allowMultiple;

		/// <summary>
		/// True if individual values can have associated descriptions.
		/// </summary>
		public bool hasDescriptions;

		/// <summary>
		/// This ID of the detail type used to enter new descriptions for this property.
		/// This can be null.
		/// </summary>
		public string descriptionDetailTypeID;

		/// <summary>
		/// True if this property is viewable by the case owner.
		/// </summary>
		public bool isOwnerViewable;

		/// <summary>
		/// True if this property is editable by the case owner.
		/// </summary>
		public bool isOwnerEditable;

		/// <summary>
		/// This is the ID of the InteractionSegment to which this property belongs.
		/// </summary>
		public string segmentID;

        #region Sort

        /// <summary>
        /// Orders definitions by name only, despite the name. If either name is null the pair
        /// counts as equal, so definitions still being loaded keep no fixed place in a sort.
        /// </summary>
        public static int CompareSegmentOrder(InteractionPropertyDefinition left, InteractionPropertyDefinition right)
		{
			if (left.name == null || right.name == null)
				return 0;

			return left.name.CompareTo(right.name);
		}

		public class List : ByIDList<InteractionPropertyDefinition>
		{
			public override string GetID(InteractionPropertyDefinition obj)
							{ return(obj.propertyID); }

			public override string GetName(InteractionPropertyDefinition obj)
							{ return(obj.name); }

			/// <summary>
			/// Returns a fresh array on every read, so callers may sort or change it without
			/// touching the list itself.
			/// </summary>
			public InteractionPropertyDefinition[] SegmentOrderSorted
			{ get		{	
							InteractionPropertyDefinition[] sorted = new InteractionPropertyDefinition[Count];

							this.Values.CopyTo(sorted, 0);

							// Array.Sort is not stable, so definitions that compare equal,
							// including any with a null name, may come back in any order.
							Array.Sort(sorted, new Comparison<InteractionPropertyDefinition>(InteractionPropertyDefinition.CompareSegmentOrder));

							return(sorted);
                        } }
		}


		public InteractionPropertyDefinition(InteractionPropertyDefinitions owner)
		{
			this.interactionPropertyDefinitions = owner;
		}

		public int CompareTo(InteractionPropertyDefinition other)
		{
			return(CompareSegmentOrder(this, other));
		}

		/// <summary>
		/// These strings are the stored purpose values. Refresh maps the older database words
		/// "Thread" and "FindAnswer" onto the last and first of them.
		/// </summary>
		public static readonly string typePropertyTypeFindAnswer = "Knowledge Base";
		public static readonly string typePropertyTypeQuestion = "Question";
		public static readonly string typePropertyTypeAnswer = "Answer";
		public static readonly string typePropertyTypeThread = "Case";

		#endregion
		#region Type Checking

		/// <summary>
		/// Only the three message kinds can match. Any other kind returns false, even when the
		/// purpose is the case purpose.
		/// </summary>
		public bool IsMessage(Interaction.Kind kind)
		{
            if (kind == Interaction.Kind.Answer && CompareID.SameID(this.purpose, typePropertyTypeAnswer))
                return(true);
            if (kind == Interaction.Kind.Question && CompareID.SameID(this.purpose,typePropertyTypeQuestion))
				return(true);
            if (kind == Interaction.Kind.FindAnswer && CompareID.SameID(this.purpose,typePropertyTypeFindAnswer))
				return(true);

			return(false);
		}
        public bool IsCase()
        {
            if (CompareID.SameID(this.purpose, typePropertyTypeThread))
                return (true);

            return (false);
        }
        public static bool IsCase(InteractionPropertyDefinition property)
        {
            return (property.IsCase());
        }
		public static bool IsQuestion(InteractionPropertyDefinition property)
		{
			return(property.IsMessage(Interaction.Kind.Question));
		}
		public static bool IsAnswer(InteractionPropertyDefinition property)
		{
			return(property.IsMessage(Interaction.Kind.Answer));
		}
		public static bool IsFindAnswer(InteractionPropertyDefinition property)
		{
			return(property.IsMessage(Interaction.Kind.FindAnswer));
		}

		public delegate bool PropertyDefinitionMatch(InteractionPropertyDefinition property);
		/// <summary>
		/// Returns null for any kind other than Answer, Question or FindAnswer, so callers must
		/// check before invoking the result.
		/// </summary>
		public static PropertyDefinitionMatch MatchFunc(Interaction.Kind kind)
		{
			if (kind == Interaction.Kind.Answer)
				return(new PropertyDefinitionMatch(IsAnswer));
            if (kind == Interaction.Kind.Question)
				return(new PropertyDefinitionMatch(IsQuestion));
            if (kind == Interaction.Kind.FindAnswer)
				return(new PropertyDefinitionMatch(IsFindAnswer));

			return(null);
		}

		#endregion
		#region Value Type

		/// <summary>
		/// These tests compare against the special-type keywords. A null valueSpecialType makes all
		/// four return false only if CompareID.SameID treats null as matching nothing.
		/// </summary>
		public bool IsDate()
							{ return(CompareID.SameID(this.valueSpecialType, "date")); }
		public bool IsDatetime()
							{ return(CompareID.SameID(this.valueSpecialType, "datetime")); }
		public bool IsInteger() 
							{ return(CompareID.SameID(this.valueSpecialType, "int")); }
		public bool IsNumber()
							{ return(CompareID.SameID(this.valueSpecialType, "number")); }

		#endregion
		#region Refresh

		private static string nameRefresh = "RefreshDefinition";

		/// <summary>
		/// Reload from the database.
		/// </summary>
		/// <param name="connection">The table and database to be updated.</param>
		/// <param name="ierror">Method for reporting errors.</param>
		/// <param name="caller">The calling context.</param>
		/// <returns>True if successful.</returns>
		public override bool Refresh(SolriVan.Shared.Database.Connection connection,
							IError ierror,
							Context caller)
		{
			// The label keeps a null propertyID out of the context text, so a definition not yet
			// saved can still be reported.
			Context	context = new Context(caller, ref nameRefresh,
										"Interaction Property Definition " + Pointer.KeepNotNull(this.propertyID));
			try
			{
				using (Invocation inv = Procedures.iServiceInteractionsPropertyDefinitionsGetByID.Invoke
												(connection, CompareID.StringID(this), ierror, context))
				{
					if (inv == null)
					{	return(false);	}

					// The loop runs for every row returned. If no row comes back, the fields keep
					// their old values and the method still returns true.
					while (inv.Read())
					{
						this.detailTypeID = inv.GetNullableString(0);
						// Only the ID is read here. It is resolved against the tenant's contact
						// property definitions after all columns are read.
						string valuePropertyDefinitionID = inv.GetNullableString(1);
						this.valueSpecialType = inv.GetNullableString(2);
						this.segmentID = inv.GetString(3);
						this.isMultiLine = (bool)inv.GetValue(4);
						this.isShared = (bool)inv.GetValue(5);
						this.allowMultiple = (bool)inv.GetValue(6);
						this.descriptionDetailTypeID = inv.GetNullableString(7);
						this.isOwnerViewable = (bool)inv.GetValue(8);
						this.isOwnerEditable = (bool)inv.GetValue(9);
						this.purpose = inv.GetString(10);
						// Older stored purposes are rewritten to the current names, so that IsCase
						// and IsMessage match them.
						if (CompareID.SameID(this.purpose, "Thread"))
							this.purpose = InteractionPropertyDefinition.typePropertyTypeThread;
						if (CompareID.SameID(this.purpose, "FindAnswer"))
							this.purpose = InteractionPropertyDefinition.typePropertyTypeFindAnswer;
						this.hasDescriptions = (bool)inv.GetValue(11);
						this.isRequired = (bool)inv.GetValue(12);

						if (valuePropertyDefinitionID == null)
							this.valuePropertyDefinition = null;
						else
							this.valuePropertyDefinition =
									interactionPropertyDefinitions.tenant.contactPropertyDefinitions.definitionsByID.Get
																							(valuePropertyDefinitionID);
					}
				}

				return(true);
			}
			catch (Exception exception)
			{	return(ierror.ExceptionError(context, exception));	}
		}

		#endregion
		#region Rename

		private static string nameRename = "Rename";

		public bool Rename(string newName, IError ierror, Context caller)
		{
			Context		context = new Context(caller, ref nameRename);

			// The database is changed first. The name index is updated only when that succeeds, so
			// a failed rename leaves the cache as it was.
			if (!Procedures.iServiceInteractionsPropertyDefinitionsRename.NoResult(context.connection,
												CompareID.StringID(this), newName, ierror, context))
			{	return(false);	}

			// The old key is set to null rather than removed, so lookups by the old name find
			// nothing afterwards.
			this.interactionPropertyDefinitions.definitionsByName[this.name] = null;
			this.name = newName;
			this.interactionPropertyDefinitions.definitionsByName[this.name] = this;

			return(true);
		}

		#endregion
		#region Modify

		private static string nameModify = "Modify";

		/// <summary>
		/// Exactly one of detailTypeID, valuePropertyDefinition and valueSpecialType must be
		/// non-null. With none or two or more, the call fails before the database is touched.
		/// </summary>
		public bool Modify(string detailTypeID, ContactPropertyDefinition valuePropertyDefinition,
						   string valueSpecialType, Boolean isMultiLine, bool isShared, Boolean allowMultiple,
						   bool hasDescriptions, string descriptionDetailTypeID, bool isOwnerViewable,
						   bool isOwnerEditable, string purpose, bool isRequired,
						   IError ierror, Context caller)
		{
			Context		context = new Context(caller, ref nameModify);
		
			// Validate passed parameters

			// There is only one of these types passed in.
			if (Pointer.NonNullCount(detailTypeID, valuePropertyDefinition, valueSpecialType) != 1)
				return ierror.InternalError(context, "Invalid combination of value types specified.");

			if (!Procedures.iServiceInteractionsPropertyDefinitionsModify.NoResult(context.connection,
																	CompareID.StringID(this.propertyID),
																	CompareID.StringID(detailTypeID),
																	CompareID.StringID(valuePropertyDefinition),
																	valueSpecialType, isMultiLine, isShared,
																	allowMultiple, CompareID.StringID(descriptionDetailTypeID),
																	isOwnerViewable, isOwnerEditable, purpose,
																	hasDescriptions, isRequired,
																	ierror, context))
			{	return(false);	}

			// The cached fields are copied only after the stored procedure succeeds, so memory and
			// database stay in step.
			this.detailTypeID = detailTypeID;
			this.valuePropertyDefinition = valuePropertyDefinition;
			this.valueSpecialType = valueSpecialType;
			this.descriptionDetailTypeID = descriptionDetailTypeID;
			this.isMultiLine = isMultiLine;
			this.isShared = isShared;
			this.allowMultiple = allowMultiple;
			this.hasDescriptions = hasDescriptions;
			this.isOwnerViewable = isOwnerViewable;
			this.isOwnerEditable = isOwnerEditable;
			this.purpose = purpose;
			this.isRequired = isRequired;

			return(true);
		}


		#endregion
		#region AccessibleToAgent

		private static string nameAccessibleToAgent = "AccessibleToAgent";

		public bool AccessibleToAgent(StringSet accessibleSegmentIDs, ref bool canAccess,
									  IError ierror, Context caller)
		{
			Context		context = new Context(caller, ref nameAccessibleToAgent);
			
			try
			{
				// A shared definition is visible to every agent. Otherwise the agent must have
				// access to the definition's segment.
				canAccess = this.isShared || accessibleSegmentIDs.Has(this.segmentID);

				return(true);
			}
			catch (Exception exception)
			{	return(ierror.ExceptionError(context, exception));	}
		}

		#endregion
	}

	/// <summary>
	/// Maintains a list of defined iService InteractionPropertyTypes.
	/// </summary>
	public class InteractionPropertyDefinitions : CachedData
	{
		// Parent
		public Tenant tenant;

		/// <summary>
		/// Refresh fills this from the definition named "Use Code". IsSpecialUse uses it to hide
		/// that definition from agent listings.
		/// </summary>
		public InteractionPropertyDefinition propertyUseCode;
		public static readonly string namePropertyUseCode = "Use Code";

		#region Setup

		public InteractionPropertyDefinition.List definitionsByID = new InteractionPropertyDefinition.List();
		public StringTable<InteractionPropertyDefinition> definitionsByName =
															new StringTable<InteractionPropertyDefinition>();

		public InteractionPropertyDefinitions(Tenant owner)
		{
			this.tenant = owner;
		}

		/// <summary>
		/// Compares by reference, so only the very object loaded by the last Refresh counts as
		/// special.
		/// </summary>
		public bool IsSpecialUse(InteractionPropertyDefinition property)
		{
            return (object.ReferenceEquals(property, propertyUseCode));
		}
		#endregion
        #region Refresh

		private static string nameRefresh = "RefreshPropertyTypes";

		/// <summary>
		/// Reload from the server with strict checking.
		/// </summary>
		/// <param name="connection">The connection it will use for database communication.</param>
		/// <param name="ierror">Method for reporting errors.</param>
		/// <param name="caller">The calling context.</param>
		/// <returns>True if successful.</returns>
		public override bool Refresh	(SolriVan.Shared.Database.Connection connection,
										 IError ierror,
										 Context caller)
		{
			// The plain Refresh always checks strictly, so a missing "Use Code" definition is
			// reported as an error.
			return(this.Refresh(connection, true, ierror, caller));
		}

		/// <summary>
		/// Reload from the server.
		/// </summary>
		/// <param name="connection">The connection it will use for database communication.</param>
		/// <param name="strictChecking">True if bad results should generate errors.</param>
		/// <param name="ierror">Method for reporting errors.</param>
		/// <param name="caller">The calling context.</param>
		/// <returns>True if successful.</returns>
		public override bool Refresh(SolriVan.Shared.Database.Connection connection, bool strictChecking,
                                      IError ierror, Context caller)
		{
			Context	context = new Context(caller, ref nameRefresh);

			try
			{
				using (Invocation inv = Procedures.iServiceInteractionsPropertyDefinitionsList.Invoke
																							(connection, ierror, context))
				{
					if (inv == null)
						return(false);

					// Existing objects are reused by ID, so references held elsewhere stay valid
					// across reloads. IDs no longer returned drop out of both indexes.
					InteractionPropertyDefinition.List defs = this.definitionsByID;
					this.definitionsByID = new InteractionPropertyDefinition.List();
					this.definitionsByName.Clear();

					while (inv.Read())
					{
						string			id = inv.GetString(0);
						string			name = inv.GetString(1);

						InteractionPropertyDefinition	def = defs.Get(id);

						if (def == null)
						{
							def = new InteractionPropertyDefinition(this);
							def.propertyID = id;
						}

						def.name = name;
						this.definitionsByID.Add(def);
						// If two rows share a name, the later row wins the name index, while both
						// stay in the ID index.
						this.definitionsByName[def.name] = def;
					}
				}

				// This runs after the reader is disposed. When no "Use Code" exists, the value is
				// null, which non-strict callers accept.
				this.propertyUseCode = this.definitionsByName[namePropertyUseCode];

				if (strictChecking && this.propertyUseCode == null)
					return ierror.InternalError(context,
					                            "Failed to find one of the standard interaction property definitions.");

				return(true);
			}
			catch (Exception exception)
			{	return(ierror.ExceptionError(context, exception));	}
		}

		#endregion
		#region Specific Lookup	

		private static string nameGetDefinition = "GetDefinition";

		/// <summary>
		/// Fill in an Interaction Property item for a specific value ID.
		/// </summary>
		/// <param name="propertyID">The ID of the interaction value type to look up.</param>
		/// <param name="property">The interaction value type.</param>
		/// <param name="ierror">Method for reporting errors.</param>
		/// <param name="caller">The calling context.</param>
		/// <returns>True if successful.</returns>
		public bool GetDefinition(string propertyID, ref InteractionPropertyDefinition property,
								  IError ierror, Context caller)
		{
			Context	context = new Context(caller, ref nameGetDefinition);
			
			try
			{
				// The whole catalogue is refreshed first, then the single definition. An unknown
				// ID still succeeds, with property set to null.
				if (!context.connection.CheckRefresh(ierror, context, this))
					return(false);

				property = this.definitionsByID.Get(propertyID);
				if (property == null)
					return(true);

				if (!context.connection.CheckRefresh(ierror, context, property))
					return(false);

				return(true);
			}
			catch (Exception exception)
			{	return ierror.ExceptionError(context, exception);	}
		}

		#endregion
		#region NamesSortedJoined

		private static string nameNamesSortedJoined = "NamesSortedJoined";
		/// <summary>
		/// Gets the names of the supplied property IDs sorted within segment order, joined by the specified separator.
		/// This is return by reference.
		/// </summary>
		/// <param name="propertyIDs">The property IDs to use to get the names.</param>
		/// <param name="separator">The separator placed between the names.</param>
		/// <param name="names">The names of the property IDs joined by the specified separator.</param>
		/// <param name="ierror">Method for reporting errors.</param>
		/// <param name="caller">The calling context.</param>
		/// <returns></returns>
		public bool NamesSortedJoined	(StringSet propertyIDs, string separator, ref string names,
											IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameNamesSortedJoined);
			try
			{
				if (!context.connection.CheckRefresh(ierror, context, this))
					return (false);

				// Names are collected into a set, so duplicate names appear once. IDs not found
				// are skipped without error.
				StringSet setNames = new StringSet();
				foreach (string propertyID in propertyIDs.Values)
				{
					InteractionPropertyDefinition	defX = this.definitionsByID.Get(propertyID);
                    if (defX != null)
						setNames.Add(defX.name);
				}

				// The result is sorted by name through the set, not by segment order.
				names = setNames.ItemsSortedJoined(separator);

				return (true);
			}
			catch (Exception exception)
			{
				return ierror.ExceptionError(context, exception);
			}
		}

		#endregion
		#region Create

		private static string nameCreateProperty = "CreateProperty";

		/// <summary>
		/// Create a new interaction value type.
		/// </summary>
		/// <param name="name">The visible description of this value type.</param>
		/// <param name="segmentID">The segment this definition belongs to.</param>
		/// <param name="isMultiLine">True if the value is allowed to contain multiple lines.</param>
		/// <param name="isShared">True if the value is shared amongst division members or false depending on isShared.</param>
		/// <param name="allowMultiple">True if multiple values will be allowed for instances of this type.</param>
		/// <param name="isRequired">True if the value is required to be set before closing a thread.</param>
		/// <param name="definition">The new interaction value type definition, returned by reference.</param>
		/// <param name="ierror">Method for reporting errors.</param>
		/// <param name="caller">The calling context.</param>
		/// <returns></returns>
		public bool CreateProperty	(string name, string segmentID, bool isMultiLine, bool isShared, bool allowMultiple,
									  bool isRequired,
							 		 ref InteractionPropertyDefinition definition, IError ierror, Context caller)
		{
			Context	context = new Context(caller, ref nameCreateProperty);
			try
			{
				// The object is built before the insert, but it is only added to the indexes when
				// the database returns the new ID.
				definition = new InteractionPropertyDefinition(this);
				definition.name = name;

				definition.segmentID = segmentID;
				definition.isMultiLine = isMultiLine;
				definition.isShared = isShared;
				definition.allowMultiple = allowMultiple;
				definition.isRequired = isRequired;
				
				if (!Procedures.iServiceInteractionsPropertyDefinitionsAdd.SingleResultString
										(context.connection, CompareID.StringID(segmentID), name,
										isMultiLine, isShared, allowMultiple, isRequired, ref definition.propertyID, ierror, context))
					return(false);

				this.definitionsByID.Add(definition);
				this.definitionsByName[definition.name] = definition;

				return(true);
			}
			catch (Exception exception)
			{	return(ierror.ExceptionError(context, exception));	}
		}

		#endregion

		#region ReferencedBy

		private static string nameReferencedBy = "ReferencedBy";
		public bool ReferencedBy(ContactPropertyDefinition property, ref InteractionPropertyDefinition.List referencedBy,
								  IError ierror, Context caller)
		{
			Context		context = new Context(caller, ref nameReferencedBy);

			try
			{
				List<string>	propertyIDs = new List<string>();

				// The IDs come from the database before the cache is refreshed, so an ID created
				// since the last load is still found.
				if (!Procedures.iServiceContactPropertyDefinitionsDeleteEffectInteractionProperties.ArrayOfStrings
												(context.connection, CompareID.StringID(property), ref propertyIDs, ierror,
												 context))
				{	return(false);	}

				if (!context.connection.CheckRefresh(ierror, context, this))
					return(false);

				foreach(string propertyID in propertyIDs)
				{
					InteractionPropertyDefinition p = this.definitionsByID.Get(propertyID);
					// Stops at the first unknown ID. Definitions already added stay in
					// referencedBy.
					if (p == null)
						return ierror.InternalError(context, "Read invalid property ID from database: {0}", propertyID);
						
					referencedBy.Add(p);
				}

				return(true);
			}
			catch (Exception exception)
			{	return(ierror.ExceptionError(context, exception));	}
		}

		#endregion

		#region InteractionPropertyDefinitionsGetAll
		public class InteractionPropertyDefinitionsGetAllResult
		{
			[XmlElement(IsNullable = false, ElementName = "property")]
			public List<InteractionPropertyDefinitionsList> properties = new List<InteractionPropertyDefinitionsList>();
		}

		public class InteractionPropertyDefinitionsList
		{
			public string propertyID;
			public string name;
			public bool shared;
			public bool isDate;

			public string purpose;

			public bool allowMultiple;
			public bool hasDescriptions;

			public string segmentID;
			public string segmentName;

			private static string nameForProperty = "ForProperty";
			public static bool ForProperty(InteractionPropertyDefinition property, ref InteractionPropertyDefinitionsList item,
										   IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameForProperty);
				try
				{
					item = new InteractionPropertyDefinitionsList();
					item.name = property.name;
					item.propertyID = property.propertyID;
					item.purpose = property.purpose;
					item.shared = property.isShared;
					item.isDate = property.IsDate();
					item.allowMultiple = property.allowMultiple;
					item.hasDescriptions = property.hasDescriptions;
					
					item.segmentID = property.segmentID;
					if (!context.tenant.segments.GetSegmentName(property.segmentID, ref item.segmentName, ierror, context))
                        return (false);
                    // The hidden global segment is shown to agents as "Global", whatever name it
                    // is stored under.
                    if (CompareID.SameID(item.segmentID, context.tenant.segments._hiddenGlobalSegmentID))
                        item.segmentName = "Global";

					return(true);
				}
				catch (Exception exception)
				{	return(ierror.ExceptionError(context, exception));	}
		}
		}

		private static string nameInteractionPropertyDefinitionsGetAll = "InteractionPropertyDefinitionsGetAll";

		public static bool InteractionPropertyDefinitionsGetAll(FormMaker.Block scope, List<InteractionPropertyDefinition> properties, InteractionPropertyDefinitionsGetAllResult result, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameInteractionPropertyDefinitionsGetAll);
			try
			{
				// Setup section
				//---------------------------------------------------
				Tenant tenant = scope.GetLocal<Tenant>("tenant");

				AccessRights.Right.List accessRights = scope.MakeValue<AccessRights.Right.List>("accessRights");
				Contact callingAgent = scope.GetLocal<Contact>("callingAgent");

				Connection dataInConnection = null;
				dataInConnection = scope.GetLocal<Connection>("connection");

				Sample.StringSet accessibleSegmentIDs = scope.MakeValue<StringSet>("accessibleSegmentIDs");

				if (!dataInConnection.CheckRefresh(ierror, context, tenant.interactionPropertyDefinitions))
					return (false);

				foreach (InteractionPropertyDefinition property in tenant.interactionPropertyDefinitions.definitionsByID.Values)
				{
					if (!dataInConnection.CheckRefresh(ierror, context, property))
						return (false);

					// Skips definitions that the agent cannot reach. This is the same rule as
					// AccessibleToAgent.
					if (!(accessibleSegmentIDs.Has(property.segmentID) || property.isShared))
						continue;

					if (tenant.interactionPropertyDefinitions.IsSpecialUse(property))
						continue;

					// Avoid accessing Contact and AgentInfo each time for all properties
					if (((callingAgent != null && callingAgent.agentInfo != null) || property.isOwnerViewable))
					{
						InteractionPropertyDefinitionsList newProperty = null;
						if (!InteractionPropertyDefinitionsList.ForProperty(property, ref newProperty, ierror, context))
							return (false);

						result.properties.Add(newProperty);
					}
				}


				// Sorts without regard to case, by segment name and then by name. Null names sort
				// as empty strings.
				result.properties.Sort
				(
					(l, r) =>
					{
						int	result2 = String.NotNull(l.segmentName).ToLower().CompareTo(String.NotNull(r.segmentName).ToLower());

						if (result2 == 0)
							return(String.NotNull(l.name).ToLower().CompareTo(String.NotNull(r.name).ToLower()));

						return(result2);
					}

				);

				// Fills the caller's list in the same order as the result, looking each definition
				// up again by ID.
				if (properties != null)
					foreach (InteractionPropertyDefinitionsList p in result.properties)
						properties.Add(tenant.interactionPropertyDefinitions.definitionsByID.Get(p.propertyID));


				return (true);
			}
			catch(Exception exception)
			{
				return (ierror.ExceptionError(context, exception));
			}
		}
		#endregion

		#region InteractionPropertyDefinitionsGetByID

		public class InteractionPropertyDefinitionsGetByIDResult
		{
			public string segmentID;
			public string name;
			public string type;
			public bool isRequired;
			public bool isMultiLine;
			public bool allowMultiple;
			public bool hasDescriptions;
			public string typeDescription;

			public bool isShared;

			public bool isOwnerViewable;
			public bool isOwnerEditable;

			public string purpose;
		}

		#endregion

		#region InteractionPropertyDefinitionsDeleteEffect

		public class InteractionPropertyDefinitionsDeleteEffectResult
		{
            public int numValuesExisting;

			[XmlElement(IsNullable = false, ElementName = "skill")]
			public List<Skills.SkillsList> skills = new List<Skills.SkillsList>();

			[XmlElement(IsNullable = false, ElementName = "topic")]
			public List<Topics.TopicsList> topics = new List<Topics.TopicsList>();

			[XmlElement(IsNullable = false, ElementName = "filter")]
			public List<Filters.FiltersList> filters = new List<Filters.FiltersList>();

			[XmlElement(IsNullable = false, ElementName = "alert")]
			public List<Alerts.AlertsList> alerts = new List<Alerts.AlertsList>();

			[XmlElement(IsNullable = false, ElementName = "servicelevel")]
			public List<ServiceLevels.ServiceLevelsList> serviceLevels = new List<ServiceLevels.ServiceLevelsList>();

			private static string nameFor = "For";
			public bool For(InteractionPropertyDefinition property, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameFor);
				try
				{
					StringSet referencedSkills = new StringSet();
					StringSet referencedTopics = new StringSet();

					// Expects three result sets in order: the count of existing values, then skill
					// IDs, then topic IDs. A missing set is reported as an internal error.
					using (Invocation inv = Procedures.iServiceInteractionsPropertyDefinitionsDeleteEffects.Invoke(context.connection, CompareID.StringID(property), ierror, context))
					{
						if (inv == null)
							return (false);

						if (!inv.Read())
							return ierror.InternalError(context, "No proeprty value count result returned.");

						this.numValuesExisting = (int)inv.GetValue(0);

						if (!inv.NextResult())
							return ierror.InternalError(context, "No skill list result set found.");	
						
						while (inv.Read())
							referencedSkills.Add(inv.GetString(0));
						
						if (!inv.NextResult())
							return ierror.InternalError(context, "No topic list result set found.");	
						
						while (inv.Read())
							referencedTopics.Add(inv.GetString(0));
					}

					if (!Skills.SkillsList.SkillList(referencedSkills, skills, ierror, context))
						return (false);

					if (!Topics.TopicsList.TopicList(referencedTopics.Values, topics, ierror, context))
						return (false);

					Alert.List		alertsReferenced = new Alert.List();
					
					if (!context.tenant.alerts.ThatReferenceIntProperty(CompareID.GetID(property), alertsReferenced, ierror, context))
						return(false);

					// Alerts are added in name order. The other lists are in whatever order their
					// helper builds them.
					foreach (Alert alert in alertsReferenced.ItemsSortedByName())
					{
						Alerts.AlertsList clientItem = new Alerts.AlertsList();
						clientItem.alertID = alert.alertID;
						clientItem.name = alert.name;
						alerts.Add(clientItem);
					}

					StringSet filtersReferenced = new StringSet();;

					if (!context.tenant.filters.ThatReference(property, filtersReferenced, ierror, context))
						return(false);

					if (!Filters.FiltersList.FilterList(filtersReferenced.Values, filters, ierror, context))
						return(false);

					StringSet serviceLevelsReferenced = new StringSet();;

					if (!context.tenant.serviceLevels.ThatReference(property, serviceLevelsReferenced, ierror, context))
						return(false);

					if (!ServiceLevels.ServiceLevelsList.ServiceLevelList(serviceLevelsReferenced.Values, serviceLevels, ierror, context))
						return(false);


					return (true);
				}
				catch (Exception exception)
				{
					return ierror.ExceptionError(context, exception);
				}
		}
		}



		#endregion
			}

				}
