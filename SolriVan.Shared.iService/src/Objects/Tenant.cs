/*
 * Represents one tenant: its SQL connection details and a set of per-tenant manager objects, plus
 * the operations that build, fill and delete its database. The constructor calls ClearObjects and
 * then builds the connection string that GetConnection opens. CreateDatabase creates the database,
 * installs the version, full-text catalog and schema, then runs CreateDefaultValues; NewTenantData
 * is run afterwards on that database to add the company segment, website and first super user.
 * Delete removes the tenant through the master database and drops it from the Master's lookup
 * tables. Each operation wraps the caller's Context under a fixed static name, returns false at
 * the first failed step, and turns exceptions into the result of ierror.ExceptionError.
 */
using System;
using Sample;
using Sample.GUI;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.MessageParse;
using SolriVan.Shared.iService.Objects.FormMaker;

namespace SolriVan.Shared.iService.Objects {
	/// <summary>
	/// Loads objects for a single tenant.
	/// </summary>
	public class Tenant {
		#region Classes

		/// <summary>
		/// Lookup list of tenants keyed by tenantID, with name as the display name.
		/// </summary>
		public class List: ByIDList<Tenant> {
			public override string GetID(Tenant obj) {
				return obj.tenantID;
			}

			public override string GetName(Tenant obj) {
				return obj.name;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Erases all objects so that you can safely do a reload.
		/// </summary>
		public void ClearObjects() {
			// Replaces every manager with a new, empty instance, so anything cached by the old
			// ones is dropped. The constructor calls this before it assigns master, name or the
			// connection fields, so managers that take this receive a tenant whose fields are
			// still unset. master, the connection fields and smtpSenderFactory are not touched
			// here.
			chats = new Chats();
			files = new Files(this);
			forms = new Forms();
			cache = new LoadCache();
			cases = new InteractionsCases();
			lists = new Lists();
			skills = new Skills();
			agents = new Agents();
			alerts = new Alerts(this);
			openID = new OpenID();
			topics = new Topics();
			actions = new Actions();
			filters = new Filters();
			statuses = new Statuses(this);
			websites = new Websites();
			segments = new Segments();
			contacts = new Contacts(this);
			mailboxes = new Mailboxes();
			rawMessages = new RawMessages(this);
			departments = new Departments();
			massMailing = new MassMailing(this);
			smtpMessages = new SmtpMessages(this);
			accessRights = new AccessRights(this);
			contactTypes = new ContactTypes(this);
			interactions = new Interactions(this);
			autoResponses = new AutoResponses();
			serviceLevels = new ServiceLevels(this);
			stockResponses = new StockResponses();
			interactionTypes = new InteractionTypes(this);
			descriptionCodes = new AuditDescriptionCodes(this);
			contactPropertyDefinitions = new ContactPropertyDefinitions(this);
			interactionPropertyDefinitions = new InteractionPropertyDefinitions(this);
		}

		#endregion

		#region Variables

		/// <summary>
		/// Owning Master; Delete uses its connection and its tenantsByID, tenantsByName and
		/// tenantsByDomain tables.
		/// </summary>
		public Master master;
		public string tenantID;
		public string name;
		public string webServiceUrl;
		/// <summary>
		/// Built once in the constructor from serverName, databaseName and the credentials;
		/// changing the public serverName or databaseName later does not rebuild it.
		/// </summary>
		private string connectString;
		public string serverName;
		/// <summary>
		/// Set in the constructor as "&lt;masterName&gt;.&lt;tenantName&gt;".
		/// </summary>
		public string databaseName;
		/// <summary>
		/// These credentials are passed to the Build.Database existence check and create calls in
		/// CreateDatabase.
		/// </summary>
		private string databaseUserName;
		private string databasePassword;

		/// <summary>
		/// Manages the Websites handled by iService.
		/// </summary>
		public Websites websites;

		/// <summary>
		/// Manages the ContactTypes handled by iService.
		/// </summary>
		public ContactTypes contactTypes;

		/// <summary>
		/// Manages the segments in the system.
		/// </summary>
		public Segments segments;

		/// <summary>
		/// Manages the filters for auto response.
		/// </summary>
		public Filters filters;

		/// <summary>
		/// Manages the mailboxes.
		/// </summary>
		public Mailboxes mailboxes;

		/// <summary>
		/// Manages the autoResponses.
		/// </summary>
		public AutoResponses autoResponses;

		/// <summary>Topics index values back to names.</summary>
		public Topics topics;

		/// <summary>All the contact property definitions.</summary>
		public ContactPropertyDefinitions contactPropertyDefinitions;

		/// <summary>All the interaction property definitions.</summary>
		public InteractionPropertyDefinitions interactionPropertyDefinitions;

		/// <summary>All the access rights.</summary>
		public AccessRights accessRights;

		/// <summary>All the contact property value lists.</summary>
		public Lists lists;

		/// <summary>Indexes all the contacts by their ID.</summary>
		public Contacts contacts;

		/// <summary>All the skills.</summary>
		public Skills skills;

		/// <summary>All raw messages.</summary>
		public RawMessages rawMessages;

		/// <summary>All interactions.</summary>
		public Interactions interactions;

		public InteractionsCases cases;

		public Departments departments;

		public Statuses statuses;

		public Agents agents;

		public Files files;

		public StockResponses stockResponses;

		public Alerts alerts;

		public Actions actions;

		public Objects.InteractionTypes interactionTypes;

		public SmtpMessages smtpMessages;

		public MassMailing massMailing;

		public Forms forms;

		public ServiceLevels serviceLevels;

		public AuditDescriptionCodes descriptionCodes;

		public LoadCache cache;

		public Chats chats;

		public OpenID openID;

		public bool processAgentInactivity;
		public bool processInteractionPurge;

		/// <summary>
		/// Created once per Tenant instance; ClearObjects does not replace it.
		/// </summary>
		public MessageParse.SmtpSenderFactory smtpSenderFactory = new MessageParse.SmtpSenderFactory();
		#endregion

		#region Continue Initialize

		/// <summary>
		/// Static names that each method passes by ref to the Context constructor to label its
		/// operation.
		/// </summary>
		static string nameGetConnection = "Tenant.GetConnection";
		static string nameCreateDatabase = "Tenant.CreateDatabase";
		static string nameCreateDefaultValues = "Tenant.CreateDefaultValues";
		static string nameNewTenantData = "Tenant.NewTenantData";
		static string nameUpdateProcedures = "Tenant.UpdateProcedures";
		static string nameDelete = "Tenant.Delete";
		static string nameGetMessage = "Tenant.GetMessage";
		static string nameSetMessage = "Tenant.SetMessage";
		
		/// <summary>
		/// Calls ClearObjects first so every manager field is non-null before any other method
		/// runs.
		/// </summary>
		public Tenant(Master owner, string tenantName, string serverName, string masterName, string userName, string password) {
			ClearObjects();
			master = owner;
			name = tenantName;
			this.serverName = serverName;
			// For example, masterName "Main" and tenantName "Acme" give database "Main.Acme" and
			// the connect string "server=S;database=Main.Acme;user id=U;password=P" for server S,
			// user U and password P.
			databaseName = string.Format("{0}.{1}", masterName, tenantName);
			databaseUserName = userName;
			databasePassword = password;
			connectString = string.Format("server={0};database={1};user id={2};password={3}", serverName, databaseName, userName, password);
		}

		#endregion

		#region Method Members

		/// <summary>
		/// Get a connection to the SQL database.
		/// </summary>
		/// <param name="connection">The connect is returned here.</param>
		/// <param name="error">Where to send error reports.</param>
		/// <param name="caller">Who called me.</param>
		public bool GetConnection(ref Connection connection, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameGetConnection);
			try {
				// The caller owns the new connection and must dispose it; each caller in this
				// class wraps it in a using block.
				connection = new Connection(connectString);
				return true;
			} catch (Exception e) {
				// On an exception the connection is left as it was and the result is whatever
				// ExceptionError returns.
				return ierror.ExceptionError(context, e);
			}
		}

		/// <summary>
		/// Create a new database on the current SQL server and populate it.
		/// </summary>
		/// <param name="progress">Progress reports are sent here.</param>
		/// <param name="error">Where to send error reports.</param>
		/// <param name="caller">Who called me.</param>
		public bool CreateDatabase(IStatusLabel progress, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameCreateDatabase);
			// This local hides the databaseName field and is rebuilt from
			// master.masterDatabaseName at call time; the connection opened below still uses
			// connectString from the constructor.
			string databaseName = string.Format("{0}.{1}", master.masterDatabaseName, name);
			try {
				bool exists;

				// A false return means the check itself failed; whether the database exists comes
				// back separately in exists.
				if(!SolriVan.Shared.Database.Build.Database.Exists(serverName, databaseName, databaseUserName, databasePassword, out exists, ierror, context))
					return false;

				// An existing database is reported as an internal error instead of being reused or
				// overwritten.
				if(exists)
					return ierror.InternalError(context, "Can't create a new database because one already exists.");

				// progress is optional; every report below is skipped when it is null.
				if(progress != null)
					progress.Progress(string.Format("Creating SQL database: {0}", databaseName));

				if(!SolriVan.Shared.Database.Build.Database.Create(serverName, databaseName, databaseUserName, databasePassword,
												   ierror, context))
					return false;
				Connection connection = null;
				if(!GetConnection(ref connection, ierror, context))
					return false;
				// The using block disposes the connection on every exit, including the early
				// returns after a failed step.
				using(connection) {
					// The Database helpers and manager calls below take the connection and tenant
					// from the context, so both must be set before the first of them.
					context.connection = connection;
					context.tenant = this;
					if(progress != null)
						progress.Progress("Setting initial version...");
					// The steps run in this order and stop at the first failure; nothing in this
					// method removes a database that was only partly built.
					if(!Database.Version.CreateVersion(Database.Version.currentVersion, ierror, context))
						return false;
					if(progress != null)
						progress.Progress("Creating full text search catalog...");
			
					if (!FullTextSearch.CatalogCreate ("InteractionSearch", ierror, context))
					    return false;
					
					if(progress != null)
						progress.Progress("Creating tables and stored procedures...");

					if(!Database.Tenant.CreateObjects(ierror, context))
						return false;
					if(progress != null)
						progress.Progress("Creating default table data...");

					// Runs inside the same using block because CreateDefaultValues needs
					// context.connection and context.tenant.
					if(!CreateDefaultValues(ierror, context))
						return false;
				}
				return true;
			} catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}

		/// <summary>
		/// Create default values for a new tenant.
		/// </summary>
		/// <param name="error">Where to send error reports.</param>
		/// <param name="caller">Who called me.</param>
		bool CreateDefaultValues(IError ierror, Context caller) {
			// Needs a context that already carries this tenant's open connection, as set by
			// CreateDatabase.
			Context context = new Context(caller, ref nameCreateDefaultValues);
			try {
				Segment hiddenSegment = null;
				// The hidden segment is created first and has no parent; its ID is passed to every
				// property definition created below.
				if(!segments.CreateSegment(Segments.hiddenGlobalParentSegmentName, null, "Hidden global segment", false, ref hiddenSegment, ierror, context))
					return false;
			
				// Each standard list is created and filled with its values before the list IDs are
				// read by name below.
				foreach (Lists.Standard standardList in Lists.standardValues) {
					AdditionalDetail list = null;
					if (!lists.CreateAdditionalDetail (standardList.name, ref list, ierror, context))
						return false;
				
					foreach (Lists.Standard.Value value in standardList.values) 
						if (!list.AddValue (value.value, ierror, context))
							return false;
				}
			
				// These are needed after we have created the standard list values.
				string listIDBoolean = lists._listIDForName[Lists.standardValueBoolean.name];
				// Each ID is looked up by the standard list's name, so these lookups depend on the
				// loop above having created those lists.
				string listIDCustomerType = lists._listIDForName[Lists.standardValueCustomerType.name];
				string listIDPhoneType = lists._listIDForName[Lists.standardValuePhoneNumberType.name];
				string listIDAddressType = lists._listIDForName[Lists.standardValueAddressType.name];
				string listIDUseCode = lists._listIDForName[Lists.standardValueArticleUseCode.name];

				// Sixteen contact property definitions are first created and then configured by
				// Modify in a second pass.
				ContactPropertyDefinition propertyFirstName = null,
					propertyMiddleInitial = null,
					propertyLastName = null,
					propertyPhone = null,
					propertyAddress = null,
					propertySubType = null,
					propertyCompanyName = null,
					propertyJobTitle = null,
					propertySubscriptions = null,
					propertySubscriptionsOptOut = null,
					propertyAddress1 = null,
					propertyAddress2 = null,
					propertyCity = null,
					propertyState = null,
					propertyPostalCode = null,
					propertyCountry = null;

				// Every definition is created under the hidden segment; the four booleans differ
				// per property, such as Phone with false, true, true, true.
				if(!contactPropertyDefinitions.CreateProperty(ContactPropertyDefinitions.namePropertyFirstName, CompareID.GetID(hiddenSegment), false, true, false, false, ref propertyFirstName, ierror, context))
					return false;
				if(!contactPropertyDefinitions.CreateProperty(ContactPropertyDefinitions.namePropertyMiddleInitial, CompareID.GetID(hiddenSegment), false, true, false, false, ref propertyMiddleInitial, ierror, context))
					return false;
				if(!contactPropertyDefinitions.CreateProperty(ContactPropertyDefinitions.namePropertyLastName, CompareID.GetID(hiddenSegment), false, true, false, false, ref propertyLastName, ierror, context))
					return false;
				if(!contactPropertyDefinitions.CreateProperty(ContactPropertyDefinitions.namePropertyPhone, CompareID.GetID(hiddenSegment), false, true, true, true, ref propertyPhone, ierror, context))
					return false;
				if(!contactPropertyDefinitions.CreateProperty(ContactPropertyDefinitions.namePropertyAddress, CompareID.GetID(hiddenSegment), true, false, true, true, ref propertyAddress, ierror, context))
					return false;
				if(!contactPropertyDefinitions.CreateProperty(ContactPropertyDefinitions.namePropertyCustomerType, CompareID.GetID(hiddenSegment), false, true, true, false, ref propertySubType, ierror, context))
					return false;
				if(!contactPropertyDefinitions.CreateProperty(ContactPropertyDefinitions.namePropertyCompany, CompareID.GetID(hiddenSegment), false, true, false, false, ref propertyCompanyName, ierror, context))
					return false;
				if(!contactPropertyDefinitions.CreateProperty(ContactPropertyDefinitions.namePropertyJobTitle, CompareID.GetID(hiddenSegment), false, true, false, false, ref propertyJobTitle, ierror, context))
					return false;
				if(!contactPropertyDefinitions.CreateProperty(ContactPropertyDefinitions.namePropertySubscriptions, CompareID.GetID(hiddenSegment), false, false, true, false, ref propertySubscriptions, ierror, context))
					return false;
				if(!contactPropertyDefinitions.CreateProperty(ContactPropertyDefinitions.namePropertySubscriptionsOptOut, CompareID.GetID(hiddenSegment), false, false, true, false, ref propertySubscriptionsOptOut, ierror, context))
					return false;
				if(!contactPropertyDefinitions.CreateProperty(ContactPropertyDefinitions.namePropertyAddress1, CompareID.GetID(hiddenSegment), false, true, false, false, ref propertyAddress1, ierror, context))
					return false;
				if(!contactPropertyDefinitions.CreateProperty(ContactPropertyDefinitions.namePropertyAddress2, CompareID.GetID(hiddenSegment), false, true, false, false, ref propertyAddress2, ierror, context))
					return false;
				if(!contactPropertyDefinitions.CreateProperty(ContactPropertyDefinitions.namePropertyCity, CompareID.GetID(hiddenSegment), false, true, false, false, ref propertyCity, ierror, context))
					return false;
				if(!contactPropertyDefinitions.CreateProperty(ContactPropertyDefinitions.namePropertyState, CompareID.GetID(hiddenSegment), false, true, false, false, ref propertyState, ierror, context))
					return false;
				if(!contactPropertyDefinitions.CreateProperty(ContactPropertyDefinitions.namePropertyPostalCode, CompareID.GetID(hiddenSegment), false, true, false, false, ref propertyPostalCode, ierror, context))
					return false;
				if(!contactPropertyDefinitions.CreateProperty(ContactPropertyDefinitions.namePropertyCountry, CompareID.GetID(hiddenSegment), false, true, false, false, ref propertyCountry, ierror, context))
					return false;

				// In every Modify call the four booleans after the type argument repeat those
				// given to CreateProperty for the same property, so change both together. Text
				// properties pass a null list ID and the type "text"; Phone and Address also pass
				// the phone-type or address-type list ID further along.
				if (!propertyFirstName.Modify (null, null, "text", false, true, false, false, null, true, true, false, null, ierror, context))
					return false;
				if (!propertyMiddleInitial.Modify (null, null, "text", false, true, false, false, null, true, true, false, null, ierror, context))
					return false;
				if (!propertyLastName.Modify (null, null, "text", false, true, false, false, null, true, true, false, null, ierror, context))
					return false;
				if (!propertyPhone.Modify (null, null, "text", false, true, true, true, listIDPhoneType, true, true, false, null, ierror, context))
					return false;
				if (!propertyAddress.Modify (null, null, "text", true, false, true, true, listIDAddressType, false, false, false, null, ierror, context))
					return false;
				// Customer type is the only property in this group that takes a list ID as its
				// first argument with a null type instead of "text".
				if (!propertySubType.Modify (listIDCustomerType, null, null, false, true, true, false, null, true, false, false, null, ierror, context))
					return false;
				if (!propertyCompanyName.Modify (null, null, "text", false, true, false, false, null, true, true, false, null, ierror, context))
					return false;
				if (!propertyJobTitle.Modify (null, null, "text", false, true, false, false, null, true, true, false, null, ierror, context))
					return false;
				if (!propertySubscriptions.Modify (null, null, "text", false, false, true, false, null, false, false, false, null, ierror, context))
					return false;
				if (!propertySubscriptionsOptOut.Modify (null, null, "text", false, false, true, false, null, false, false, false, null, ierror, context))
					return false;
				if (!propertyAddress1.Modify (null, null, "text", false, true, false, false, null, true, true, false, null, ierror, context))
					return false;
				if (!propertyAddress2.Modify (null, null, "text", false, true, false, false, null, true, true, false, null, ierror, context))
					return false;
				if (!propertyCity.Modify (null, null, "text", false, true, false, false, null, true, true, false, null, ierror, context))
					return false;
				if (!propertyState.Modify (null, null, "text", false, true, false, false, null, true, true, false, null, ierror, context))
					return false;
				if (!propertyPostalCode.Modify (null, null, "text", false, true, false, false, null, true, true, false, null, ierror, context))
					return false;
				if (!propertyCountry.Modify (null, null, "text", false, true, false, false, null, true, true, false, null, ierror, context))
					return false;
				// Agent settings are each created and then configured at once, with the flag
				// before the default set to true.
				ContactPropertyDefinition propertyReceiveNotifications = null, propertyNotificationAddress = null, propertyEmptyInboxWhenLoggedOut = null, propertyInactivityTimeoutMinutes = null;
				
				// Agent settings.
				if(!contactPropertyDefinitions.CreateProperty(ContactPropertyDefinitions.nameAgentSettingReceiveNotifications, CompareID.GetID(hiddenSegment), false, true, false, false, ref propertyReceiveNotifications, ierror, context))
					return false;
				// The two boolean settings use the Boolean standard list and store their default
				// value as the string form of the constant.
				if(!propertyReceiveNotifications.Modify(listIDBoolean, null, null, false, true, false, false, null, false, false, true, ContactPropertyDefinitions.defaultAgentSettingReceiveNotifications.ToString(), ierror, context))
					return false;
				if(!contactPropertyDefinitions.CreateProperty(ContactPropertyDefinitions.nameAgentSettingNotificationAddress, CompareID.GetID(hiddenSegment), false, true, false, false, ref propertyNotificationAddress, ierror, context))
					return false;
				// The notification address uses the type "login" and has no default value.
				if (!propertyNotificationAddress.Modify (null, null, "login", false, true, false, false, null, true, true, true, null, ierror, context))
					return false;
				if(!contactPropertyDefinitions.CreateProperty(ContactPropertyDefinitions.nameAgentSettingEmptyInboxWhenLoggedOut, CompareID.GetID(hiddenSegment), false, true, false, false, ref propertyEmptyInboxWhenLoggedOut, ierror, context))
					return false;
				if(!propertyEmptyInboxWhenLoggedOut.Modify(listIDBoolean, null, null, false, true, false, false, null, false, false, true, ContactPropertyDefinitions.defaultAgentSettingEmptyInboxWhenLoggedOut.ToString(), ierror, context))
					return false;
				if(!contactPropertyDefinitions.CreateProperty(ContactPropertyDefinitions.nameAgentSettingInactivityTimeoutMinutes, CompareID.GetID(hiddenSegment), false, true, false, false, ref propertyInactivityTimeoutMinutes, ierror, context))
					return false;
				// The timeout setting is a text property whose default is the string form of
				// defaultAgentSettingInactivityTimeoutMinutes.
				if(!propertyInactivityTimeoutMinutes.Modify(null, null, "text", false, true, false, false, null, false, false, true, ContactPropertyDefinitions.defaultAgentSettingInactivityTimeoutMinutes.ToString(), ierror, context))
					return false;
				
				// Interactions properties.
				InteractionPropertyDefinition propertyUseCode = null;
				// One interaction property, tied to the article use-code list and given the
				// FindAnswer property type.
				if(!interactionPropertyDefinitions.CreateProperty(InteractionPropertyDefinitions.namePropertyUseCode, CompareID.GetID(hiddenSegment), false, true, true, false, ref propertyUseCode, ierror, context))
					return false;
				if(!propertyUseCode.Modify (listIDUseCode, null, null, false, true, true, false, null, false, false, InteractionPropertyDefinition.typePropertyTypeFindAnswer, false, ierror, context))
					return false;

				// Create all access rights.
				foreach (AccessRights.SystemRight systemRight in accessRights.systemRights) {
					// Create stores the new right back into systemRight.right, which the grant
					// loop below reads as right.rightID, so this loop must run first.
					if (!accessRights.Create (systemRight.name, ref systemRight.right, ierror, context))
						return false;
				}

				// Create default users & grant rights to users.
				ContactType anonymous = null, customer = null, agent = null, csrManager = null, superUser = null, admin = null, queueCSR = null, queueManager = null;
				// Eight contact types are created; the grant loop looks types up by name instead
				// of using these locals.
				if(!contactTypes.CreateContactType(ContactType.contactTypeAnonymous, ref anonymous, ierror, context))
					return false;
				if(!contactTypes.CreateContactType(ContactType.contactTypeCustomer, ref customer, ierror, context))
					return false;
				if(!contactTypes.CreateContactType(ContactType.contactTypeCSR, ref agent, ierror, context))
					return false;
				if(!contactTypes.CreateContactType(ContactType.contactTypeCSRManager, ref csrManager, ierror, context))
					return false;
				if(!contactTypes.CreateContactType(ContactType.contactTypeAdmin, ref admin, ierror, context))
					return false;
				if(!contactTypes.CreateContactType(ContactType.contactTypeSuperUser, ref superUser, ierror, context))
					return false;
				if(!contactTypes.CreateContactType(ContactType.contactTypeQACSR, ref queueCSR, ierror, context))
					return false;
				if(!contactTypes.CreateContactType(ContactType.contactTypeQAManager, ref queueManager, ierror, context))
					return false;

				// For each system right, every type named in its userTypeNames is loaded and
				// granted that right; a name that was not created above makes the load fail and
				// stops the setup.
				foreach (AccessRights.SystemRight systemRight in accessRights.systemRights) {
					foreach (var typeName in systemRight.userTypeNames) {
						ContactType contactType = null;
						if (!contactTypes.LoadContactTypeName (typeName, ref contactType, ierror, context))
							return false;
					
						if (!contactType.GrantRight (systemRight.right.rightID, ierror, context))
							return false;
					}
				}

				// Create default statuses.
				Statuses.Status statusNew = null,
					statusQueued = null,
					statusIgnored = null,
					statusResolved = null,
					statusSent = null,
					statusPrivateNote = null,
					statusSentWaitingReply = null,
					statusPublicNote = null,
					statusUnsent = null,
					statusPending = null,
					chatWaiting = null,
					chatWorking = null;
				// Twelve statuses are created in this order, starting with Unassigned into
				// statusNew.
				if(!statuses.CreateStatus(Statuses.nameUnassigned, ref statusNew, ierror, context))
					return false;
				if(!statuses.CreateStatus(Statuses.nameQueued, ref statusQueued, ierror, context))
					return false;
				if(!statuses.CreateStatus(Statuses.nameIgnored, ref statusIgnored, ierror, context))
					return false;
				if(!statuses.CreateStatus(Statuses.nameResolved, ref statusResolved, ierror, context))
					return false;
				if(!statuses.CreateStatus(Statuses.nameUnsent, ref statusUnsent, ierror, context))
					return false;
				if(!statuses.CreateStatus(Statuses.namePrivateNote, ref statusPrivateNote, ierror, context))
					return false;
				if(!statuses.CreateStatus(Statuses.nameSentWaitingReply, ref statusSentWaitingReply, ierror, context))
					return false;
				if(!statuses.CreateStatus(Statuses.nameSent, ref statusSent, ierror, context))
					return false;
				if(!statuses.CreateStatus(Statuses.namePublicNote, ref statusPublicNote, ierror, context))
					return false;
				if(!statuses.CreateStatus(Statuses.namePending, ref statusPending, ierror, context))
					return false;
				if(!statuses.CreateStatus(Statuses.nameChatWaiting, ref chatWaiting, ierror, context))
					return false;
				if(!statuses.CreateStatus(Statuses.nameChatInProgres, ref chatWorking, ierror, context))
					return false;

				// Interaction types and audit description codes fill in their own default rows.
				if (!interactionTypes.SetupDefault (ierror, context))
					return false;
				
				if (!descriptionCodes.SetupDefault (ierror, context))
					return false;
			
				// Inserts the default OperatingHours report option directly with SQL: 09:00 to
				// 17:00 with weekends excluded.
				if (!context.connection.NonQueryCommand (@"INSERT INTO [dbo].[ReportOptions] ([name], [values]) VALUES ('OperatingHours','<DefaultParameters><StartTime>09:00:00</StartTime><EndTime>17:00:00</EndTime><ExcludeWeekends>1</ExcludeWeekends></DefaultParameters>')", true, ierror, context))
					return false;

				return true;
			} catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}

		/// <summary>
		/// Create new tenant data on a database that already has been created.
		/// </summary>
		/// <param name="domainURL"></param>
		/// <param name="adminName"></param>
		/// <param name="adminPassword"></param>
		/// <param name="error">Where to send error reports.</param>
		/// <param name="caller">Who called me.</param>
		public bool NewTenantData(string domainURL, string adminName, string adminPassword, IError ierror, Context caller) {
			// Expects the database and default values from CreateDatabase to exist, since it looks
			// up the hidden segment and the super-user contact type created there.
			Context context = new Context(caller, ref nameNewTenantData, "Tenant Creation");
			try {
				Connection connection = null;
				if(!GetConnection(ref connection, ierror, context))
					return false;
				using(connection) {
					context.connection = connection;
					context.tenant = this;
				
					string hiddenSegmentID = null;
					// Fetches the ID of the hidden segment made by CreateDefaultValues; it becomes
					// the parent of the company-wide segment.
					if (!segments.GetHiddenSegmentID (ref hiddenSegmentID, ierror, context))
						return false;
					Segment globalSegment = null;
				
					// The company-wide segment is named after the tenant and described as the
					// entire company.
					if(!segments.CreateSegment(name, hiddenSegmentID, "The entire company.", true, ref globalSegment, ierror, context))
						return false;
				
					// Default forms
					string registration = null;
					// Creates the default registration form and returns its ID, which the website
					// maps under the key "registration".
					if(!forms.CreateDefaultRegistration(ref registration, ierror, context))
						return false;

					// Create default website.
					Website website = null;
					if(!websites.CreateWebsite("Website", ref website, ierror, context))
						return false;
					// The website answers for domainURL, which must therefore be a bare host name.
					if(!website.AddDomain(domainURL, ierror, context))
						return false;
					StringTable<string> formIDForFormName = new StringTable<string> (
						new StringTable<string>.KeyValue ("registration", registration));
					string homeURL = string.Format("http://{0}", domainURL);
					// Name, style and the default CSS flag are passed back unchanged, so only the
					// home URL, the antispam URL and the form map are set here.
					if(!website.ModifyWebsite (website.name, website.style, website.alsoUseDefaultCSS, null, null, 
					                           homeURL, "http://www.vendor.example/antispam.asp", formIDForFormName, 
					                           ierror, context))
						return false;

					// Populate the new website with initial data.
					ContactType superUserType = null;
					if(!contactTypes.LoadContactTypeName(ContactType.contactTypeSuperUser, ref superUserType, ierror, context))
						return false;
					Contact superUser = null;
					// Sub-steps are labelled "Landlord Creation" in the context until the using
					// block ends.
					using (new SubContext (context, "Landlord Creation")) {
						if (!contacts.CreateContact (superUserType, ref superUser, ierror, context))
							return false;
						// The admin name is stored as a login name of type "Email".
						if (!superUser.LoginNameAddOrUpdate (null, adminName, "Email", ierror, context))
							return false;
						if (!superUser.PasswordSet (adminPassword, ierror, context))
							return false;
						// The super user is given access to the hidden segment and membership in
						// both the hidden and the company-wide segments.
						if (!superUser.AddSegmentAccess (null, hiddenSegmentID, ierror, context))
							return false;
						if (!superUser.AddSegmentMembership (hiddenSegmentID, ierror, context))
							return false;
						if (!superUser.AddSegmentMembership (globalSegment.segmentID, ierror, context))
							return false;
					}
				}

				return true;
			} catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}

		/// <summary>
		/// Update stored procedures.
		/// </summary>
		/// <param name="error">Where to send error reports.</param>
		/// <param name="caller">Who called me.</param>
		public bool UpdateProcedures(IError ierror, Context caller) {
			// Opens no connection and catches nothing, so the caller's context must already carry
			// the tenant connection the procedure builder needs.
			Context context = new Context(caller, ref nameUpdateProcedures);
			return Database.Tenant.CreateProcedures(ierror, context);
		}

		/// <summary>
		/// Delete the tenant.
		/// </summary>
		/// <param name="error">Where to send error reports.</param>
		/// <param name="caller">Who called me.</param>
		public bool Delete(IError ierror, Context caller) {
			Context context = new Context(caller, ref nameDelete);
			try {
				// Domains are copied while the tenant connection is open, because after deletion
				// the tenant's websites can no longer be read.
				StringSet websiteDomains = new StringSet();
				Connection connection = null;
				if(!GetConnection(ref connection, ierror, context))
					return false;
				using(connection) {
					context.connection = connection;
					context.tenant = this;
					if(!websites.Refresh(ierror, context))
						return false;
					// Every domain that maps to a website is recorded so its Master entry can be
					// cleared below.
					websiteDomains.Add(websites._websiteIDForDomain.Keys);
				}
				// The same variable is reused for the master connection; the tenant connection has
				// already been disposed by the first using block.
				if(!master.GetConnection(ref connection, ierror, context))
					return false;
				using(connection) {
					context.connection = connection;
					// The tenant is cleared from the context because this step runs against the
					// master database.
					context.tenant = null;
					// Deletes the tenant's record through the master procedure, keyed by this
					// tenant's ID; this method does not drop the tenant's SQL database.
					if(!Database.Master.Procedures.iServiceTenantsDelete.NoResult(context.connection, CompareID.StringID(this), ierror, context))
						return false;
					// The tenantsByID entry is removed, while the name and domain entries are set
					// to null and not removed.
					master.tenantsByID.Remove(this);
					master.tenantsByName[name] = null;
					foreach(string domain in websiteDomains.Values)
						master.tenantsByDomain[domain] = null;
					return true;
				}
			} catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
			}

		/// <summary>
		/// Get the emergency message.
		/// </summary>
		/// <param name="message">The message is returned here.</param>
		/// <param name="error">Where to send error reports.</param>
		/// <param name="caller">Who called me.</param>
		public bool GetMessage(ref string message, IError ierror, Context caller) {
			// Unlike the methods above it opens no connection; it reads through
			// context.connection, so the caller must supply a context that carries the tenant
			// connection.
			Context context = new Context(caller, ref nameGetMessage);
			try {
				// Reads the "Message" setting; the procedure accepts either one row or none.
				if (!Database.Procedures.iServiceSettingsGet.SingleOrNoResultString (context.connection, "Message",
				                                                           ref message,
				                                                           ierror, context))
					return false;
				return true;
			} catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}

		/// <summary>
		/// Set the emergency message.
		/// </summary>
		/// <param name="message">The new message.  This can be null or string.empty.</param>
		/// <param name="error">Where to send error reports.</param>
		/// <param name="caller">Who called me.</param>
		public bool SetMessage(string message, IError ierror, Context caller) {
			// Like GetMessage, this writes through the connection carried by the context and opens
			// none itself.
			Context context = new Context(caller, ref nameSetMessage);
			try {
				// Stores the message under the "Message" setting; the summary allows null or empty
				// to be passed.
				if (!Database.Procedures.iServiceSettingsSet.NoResult(context.connection, "Message", message,
				                                              ierror, context))
					return false;
				return true;
			} catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}
		#endregion
	}
}
