/*
 * Keeps one tenant's cached catalogue of interaction types, each an ID and a name, and exposes 23
 * well-known types through fields whose lookup keys are the static name strings. Refresh reads
 * every row from the interaction types list procedure, rebuilds the ID list and the name table,
 * then binds each well-known field by name. With strict checking, any unbound field is an error.
 * Create adds one type through the add procedure and registers it in both collections, and
 * SetupDefault calls Create once per well-known name to seed a tenant. A Type object survives a
 * Refresh when its ID still exists, so references already held keep pointing at live entries.
 */
using System;
using System.Text;

using SolriVan.Shared;
using SolriVan.Shared.Database;

using Sample;

namespace SolriVan.Shared.iService.Objects {
	public class InteractionTypes: CachedData {
		public Tenant tenant;

		/// <summary>
		/// Each static name below is the exact key looked up in typesByName; Refresh binds the
		/// paired field from that key and SetupDefault fills it through Create.
		/// </summary>
		public static readonly string nameCustomerEmail = "Customer Email";
		public Type typeCustomerEmail;
		
		public static readonly string namePrivateEmail = "Private Email";
		public Type typePrivateEmail;
		
		public static readonly string nameAgentResponse = "Agent Response";
		public Type typeAgentResponse;
		
		public static readonly string nameAgentEmail = "Agent Email";
		public Type typeAgentEmail;

		public static readonly string nameAlert = "Alert";
		public Type typeAlert;
		
		public static readonly string nameAgentNotification = "Agent Notification";
		public Type typeAgentNotification;

		public static readonly string nameExternalAgentNotification = "External Agent Notification";
		public Type typeExternalAgentNotification;

		public static readonly string namePasswordReset = "Password Reset";
		public Type typePasswordReset;

		public static readonly string nameAutoResponse = "Auto Response";
		public Type typeAutoResponse;
		
		public static readonly string nameNotification = "Notification";
		public Type typeNotification;

		public static readonly string nameAskAQuestion = "Ask A Question";
		public Type typeAskAQuestion;

		public static readonly string nameTicket = "Ticket";
		public Type typeTicket;

		public static readonly string nameUnsentResponse = "Unsent Response";
		public Type typeUnsentResponse;

		public static readonly string nameSecureEmail = "Secure Email";
		public Type typeSecureEmail;

		public static readonly string nameSecureResponse = "Secure Response";
		public Type typeSecureResponse;

		public static readonly string namePrivateNote = "Private Note";
		public Type typePrivateNote;

		public static readonly string nameNote = "Note";
		public Type typeNote;
		
		public static readonly string nameFindAnswer = "Find Answer";
		public Type typeFindAnswer;
		
		public static readonly string nameContactCreation = "Contact Creation";
		public Type typeContactCreation;

		public static readonly string nameResolveNote = "Resolve Note";
		public Type typeResolveNote;

		/// <summary>
		/// The stored name is "Mass Mailing Article Update", not the field name; Refresh and
		/// SetupDefault use only the string value.
		/// </summary>
		public static readonly string nameMassMailFindAnswer = "Mass Mailing Article Update";
		public Type typeMassMailFindAnswer;

		public static readonly string nameMassMailMailing = "Mass Mailing";
		public Type typeMassMailMailing;

		public static readonly string nameChat = "Chat";
		public Type typeChat;
		
		/// <summary>
		/// Both collections hold the same Type objects; typesByID is replaced on every Refresh
		/// while typesByName is cleared and refilled in place.
		/// </summary>
		public Type.List typesByID = new Type.List();
		public StringTable<Type> typesByName = new StringTable<Type>();

		public InteractionTypes(Tenant owner) {
			tenant = owner;
		}

		private static string nameRefresh;
		/// <summary>
		/// Shorthand for a strict Refresh, which fails when any well-known type is missing.
		/// </summary>
		override public bool Refresh(Connection connection, IError ierror, Context caller) {
			return Refresh(connection, true, ierror, caller);
		}
		override public bool Refresh(Connection connection, bool strictChecking, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameRefresh);
			try {
				using (Invocation invocation = Database.Procedures.iServiceInteractionTypesList.Invoke(
				connection,
				ierror, context
				)) {
					// Returning here leaves both collections and all bound fields as they were,
					// since nothing has been swapped yet.
					if (invocation == null) {
						return false;
					}
					
					// The old list is kept only to reuse Type objects by ID: a type renamed in the
					// database keeps its object and takes the new name, so fields and callers
					// holding it see the change.
					Type.List oldList = typesByID;
					typesByID = new Type.List();
					typesByName.Clear();
					while (invocation.Read()) {
						string typeID = invocation.GetString(0);
						string name = invocation.GetString(1);
						Type type = oldList.Get(typeID);
						if (type == null) {
							type = new Type();
							type.typeID = typeID;
						}
						type.name = name;
						typesByID.Add(type);
						// If two rows share a name, the later row wins in typesByName while both
						// stay in typesByID.
						typesByName[name] = type;
					}
				}
				// Binding happens after every row is read, so each field points at the same object
				// stored in both collections.
				typeCustomerEmail = typesByName[nameCustomerEmail];
				typePrivateEmail = typesByName[namePrivateEmail];
				typeAgentResponse = typesByName[nameAgentResponse];
				typeAgentEmail = typesByName[nameAgentEmail];
				typeAgentNotification = typesByName[nameAgentNotification];
				typeAlert = typesByName[nameAlert];
				typeExternalAgentNotification = typesByName[nameExternalAgentNotification];
				typePasswordReset = typesByName[namePasswordReset];
				typeAutoResponse = typesByName[nameAutoResponse];
				typeNotification = typesByName[nameNotification];
				typeAskAQuestion = typesByName[nameAskAQuestion];
				typeTicket = typesByName[nameTicket];
				typeUnsentResponse = typesByName[nameUnsentResponse];
				typeSecureEmail = typesByName[nameSecureEmail];
				typeSecureResponse = typesByName[nameSecureResponse];
				typePrivateNote = typesByName[namePrivateNote];
				typeNote = typesByName[nameNote];
				typeFindAnswer = typesByName[nameFindAnswer];
				typeContactCreation = typesByName[nameContactCreation];
				typeResolveNote = typesByName[nameResolveNote];
				typeMassMailFindAnswer = typesByName[nameMassMailFindAnswer];
				typeMassMailMailing = typesByName[nameMassMailMailing];
				typeChat = typesByName[nameChat];

				// Non-strict callers accept missing well-known types; strict mode requires all 23
				// fields to be non-null and otherwise fails with an internal error.
				if (strictChecking) {
					if (typeCustomerEmail == null || typePrivateEmail == null || typeAgentResponse == null ||
					    typeAgentEmail == null || typeAgentNotification == null || typePasswordReset == null ||
						typeAutoResponse == null || typeNotification == null || typeAskAQuestion == null ||
						typeTicket == null || typeUnsentResponse == null || typeSecureEmail == null ||
						typeSecureResponse == null || typePrivateNote == null || typeNote == null || typeFindAnswer == null ||
						typeContactCreation == null || typeExternalAgentNotification == null || typeAlert == null ||
						typeResolveNote == null || typeMassMailFindAnswer == null || typeMassMailMailing == null ||
						typeChat == null) {
						return ierror.InternalError(context, "Failed to get hard-coded interaction type references.");
					}
				}
				return true;
			} catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}

		private static string nameCreate;
		/// <summary>
		/// Adds a type named typeName and hands it back through type; the ref lets SetupDefault
		/// write straight into its well-known fields.
		/// </summary>
		public bool Create(string typeName, ref Type type, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameCreate);
			try {
				// The duplicate test below reads the cached name table, so the cache is checked
				// for refresh first.
				if (!context.connection.CheckRefresh(false, ierror, context, this)) {
					return false;
				}

				// Names must be unique in the cache, so a second Create with the same name fails
				// here before any database call.
				if (typesByName[typeName] != null) {
					return ierror.InternalError(context, "Can't create a type with the same name as an existing type.");
				}

				// type is replaced before the add runs, so if the procedure fails the caller's
				// variable holds a Type that is in neither collection.
				type = new Type();
				// The procedure's single string result becomes the new typeID.
				if (!Database.Procedures.iServiceInteractionTypesAdd.SingleResultString(context.connection,
					typeName,
					ref type.typeID,
					ierror, context
				)) {
					return false;
				}

				// The type is registered in both collections only after the database add succeeds.
				type.name = typeName;
				typesByID.Add(type);
				typesByName[typeName] = type;

				return true;
			} catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}

		/// <summary>
		/// One interaction type: a database ID and its name.
		/// </summary>
		public class Type {
			public string typeID;
			public string name;

			/// <summary>
			/// List keyed by typeID, reporting each entry's name as its name.
			/// </summary>
			public class List: ByIDList<Type> {
				public override string GetID(Type obj) {
					return obj.typeID;
				}
				public override string GetName(Type obj) {
					return obj.name;
				}
			}
		}
		
		private static string nameSetupDefault;
		/// <summary>
		/// Seeds a tenant with all 23 well-known types, writing each new Type into its field. It
		/// stops at the first failed Create and leaves the types added before it in place. Because
		/// Create rejects existing names, running this when any of these types already exists fails
		/// at the first one.
		/// </summary>
		public bool SetupDefault(IError ierror, Context caller) {
			Context context = new Context(caller, ref nameSetupDefault);
			try {
				if (!Create(nameAgentEmail, ref typeAgentEmail, ierror, context)) {
					return false;
				}
				if (!Create(nameAgentNotification, ref typeAgentNotification, ierror, context)) {
					return false;
				}
				if (!Create(nameAgentResponse, ref typeAgentResponse, ierror, context)) {
					return false;
				}
				if (!Create(nameAlert, ref typeAlert, ierror, context)) {
					return false;
				}
				if (!Create(nameAskAQuestion, ref typeAskAQuestion, ierror, context)) {
					return false;
				}
				if (!Create(nameAutoResponse, ref typeAutoResponse, ierror, context)) {
					return false;
				}
				if (!Create(nameContactCreation, ref typeContactCreation, ierror, context)) {
					return false;
				}
				if (!Create(nameCustomerEmail, ref typeCustomerEmail, ierror, context)) {
					return false;
				}
				if (!Create(nameExternalAgentNotification, ref typeExternalAgentNotification, ierror, context)) {
					return false;
				}
				if (!Create(nameFindAnswer, ref typeFindAnswer, ierror, context)) {
					return false;
				}
				if (!Create(nameNote, ref typeNote, ierror, context)) {
					return false;
				}
				if (!Create(nameNotification, ref typeNotification, ierror, context)) {
					return false;
				}
				if (!Create(namePasswordReset, ref typePasswordReset, ierror, context)) {
					return false;
				}
				if (!Create(namePrivateEmail, ref typePrivateEmail, ierror, context)) {
					return false;
				}
				if (!Create(namePrivateNote, ref typePrivateNote, ierror, context)) {
					return false;
				}
				if (!Create(nameSecureEmail, ref typeSecureEmail, ierror, context)) {
					return false;
				}
				if (!Create(nameSecureResponse, ref typeSecureResponse, ierror, context)) {
					return false;
				}
				if (!Create(nameTicket, ref typeTicket, ierror, context)) {
					return false;
				}
				if (!Create(nameUnsentResponse, ref typeUnsentResponse, ierror, context)) {
					return false;
				}
				// The last four follow the alphabetical run above; the order only decides which
				// types exist if a Create fails partway.
				if (!Create(nameResolveNote, ref typeResolveNote, ierror, context)) {
					return false;
				}
				if (!Create(nameMassMailFindAnswer, ref typeMassMailFindAnswer, ierror, context)) {
					return false;
				}
				if (!Create(nameMassMailMailing, ref typeMassMailMailing, ierror, context)) {
					return false;
				}
				if (!Create(nameChat, ref typeChat, ierror, context)) {
					return false;
				}
				return true;
			} catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}
	}
}
