using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using SampleProxy.iService;

namespace Sample {

	///<summary>
	///
	///<para>Manage the contact properties and fields as read from the header of a csv file (or assume one was supplied).</para>
	///
	///</summary>
	public class InputFields {
		/// <summary>
		/// Holds one entry per interaction column in header order, indexed by interaction ordinal,
		/// not by column number.
		/// </summary>
		private List<Property> interactionProperties = new List<Property>();

		private List<ColumnType> columns = new List<ColumnType>();
		/// <summary>
		/// Indexed the same way by contact-property ordinal; ContactProperty(i) therefore takes
		/// that ordinal, not a column index.
		/// </summary>
		private List<Property>   contactProperties = new List<Property>();

		///<summary>
		///
		///<para>Index the columns array by column number (zero based) with a value which indicates the type of data contained in that column.</para>
		///
		///</summary>
		public enum ColumnType {
			ContactProperty,
			InteractionProperty,
			AgentEmailSegmentID, AgentEmailTopicID, AgentEmailMailboxID, AgentEmailToAddress, AgentEmailSubject, AgentEmailBody, AgentEmailNote, AgentEmailAddRef,
			FormField,
			ImportEmpty, ImportContactID, ImportAgentID, ImportAgentName, ImportIServiceID, ImportInteractionID, ImportOriginalMailboxID, ImportEmailID, ImportInteractionType,
			ImportMailboxName, ImportSubject, ImportTimeStamp, ImportBodyPlain, ImportBodyReply
		}
		private static StringTable<ColumnType> columnNames = new StringTable<ColumnType>();
		///<summary>
		///
		///<para>Types of contact properties and interaction properties read from the header.</para>
		///
		///</summary>
		public class Property {
			public string name;
			public string propertyID;
			public string description;
		}
		///<summary>
		///
		///<para>How many fields were there altogether? Happens to be the same as the number of columns.</para>
		///
		///</summary>
		public int Count { get { return columns.Count; } }
		///<summary>
		///
		///<para>Get the column type for the ith column.</para>
		///
		///</summary>
		public ColumnType Type(int i) { return columns[i]; }
		///<summary>
		///
		///<para>Get the ith column's contact property.</para>
		///
		///</summary>
		public Property ContactProperty(int i) { return contactProperties[i]; }
		///<summary>
		///
		///<para>Get the ith column's interaction property.</para>
		///
		///</summary>
		public Property InteractionProperty(int i) { return interactionProperties[i]; }
		static InputFields() {
			// pre-load the lookup table with all the header names which apply to system fields
			columnNames.Add("addref", ColumnType.AgentEmailAddRef);
			columnNames.Add("emailbody", ColumnType.AgentEmailBody);
			// Mixed-case keys are lowercased by StringTable, so header matching ignores case.
			columnNames.Add("emailmailboxID", ColumnType.AgentEmailMailboxID);
			columnNames.Add("emailnote", ColumnType.AgentEmailNote);
			columnNames.Add("emailsegmentID", ColumnType.AgentEmailSegmentID);
			columnNames.Add("emailsubject", ColumnType.AgentEmailSubject);
			columnNames.Add("emailaddress", ColumnType.AgentEmailToAddress);
			columnNames.Add("emailtopicID", ColumnType.AgentEmailTopicID);
			// Lets a blank header cell be accepted instead of reported as an unknown field.
			columnNames.Add("", ColumnType.ImportEmpty);
			columnNames.Add("CONTACTID", ColumnType.ImportContactID);
			columnNames.Add("AGENTID", ColumnType.ImportAgentID);
			columnNames.Add("AGENTNAME", ColumnType.ImportAgentName);
			columnNames.Add("iServiceID", ColumnType.ImportIServiceID);
			columnNames.Add("INTERACTIONID", ColumnType.ImportInteractionID);
			columnNames.Add("ORIGMAILBOXID", ColumnType.ImportOriginalMailboxID);
			columnNames.Add("CUSTEMAILID", ColumnType.ImportEmailID);
			columnNames.Add("TYPEOFINTERACTION", ColumnType.ImportInteractionType);
			columnNames.Add("MAILBOXNAME", ColumnType.ImportMailboxName);
			columnNames.Add("SUBJECT", ColumnType.ImportSubject);
			columnNames.Add("TIME_STAMP", ColumnType.ImportTimeStamp);
			columnNames.Add("BODYPLAIN", ColumnType.ImportBodyPlain);
			columnNames.Add("REPLYBODY", ColumnType.ImportBodyReply);
		}
		///<summary>
		///
		///<para>Various fields names that indicate contact properties have this prefix.</para>
		///
		///</summary>
		private static System.Text.RegularExpressions.Regex contactHeaderRegex     = new System.Text.RegularExpressions.Regex(@"contact-(\((?<desc>.+)\))?(?<name>.+)",        RegexOptions.IgnoreCase);
		///<summary>
		///
		///<para>Various fields names that indicate form fields have this prefix.</para>
		///
		///</summary>
		private static System.Text.RegularExpressions.Regex formFieldHeaderRegex    = new System.Text.RegularExpressions.Regex(@"form-(?<fieldid>.+)",                          RegexOptions.IgnoreCase);
		///<summary>
		///
		///<para>Various fields names that indicate interaction properties have this prefix.</para>
		///
		///</summary>
		private static System.Text.RegularExpressions.Regex interactionHeaderRegex = new System.Text.RegularExpressions.Regex(@"interaction-(\((?<desc>.+)\))?(?<id>\d+)", RegexOptions.IgnoreCase);
		///<summary>
		///
		///<para>Store the column index (for fields[]) for a form field by its field id.</para>
		///
		///</summary>
		public Hashtable<string, int> formFieldLocation = new Hashtable<string, int>();
		///<summary>
		///
		///<para>The first column with a contactProperty column type has the earliest header. It is the index for the first one, indexOf(contactProperties[0]).</para>
		///
		///</summary>
		private int firstContactPropertyFieldIndex;
		///<summary>
		///
		///<para>Get index for the first contact property field found in the fields array; valid after ReadHeader is called.</para>
		///
		///</summary>
		public int FirstContactPropertyFieldIndex { get { return firstContactPropertyFieldIndex; } }
		///<summary>
		///
		///<para>User calls this to set up all the stuff about contact properties.</para>
		///
		///<para>This is only useful (and can only be used) before calling ReadRecord()
		///on any records. You must call this even if you're not using the contact
		///propertyies so that the fields indexes can be obtained.</para>
		///
		///</summary>
		public bool ReadHeader(SampleProxy.iService.iService proxy, string[] fields, bool contactPropertyRequired, ref string userError) {
			// State accumulates across calls; calling this twice appends a second set of columns.
			if (fields.Length < 1) {
				userError = "No fields defined.";
				return false;
			}
			foreach (string field in fields) {
				// Order matters: contact, then interaction, then form, then system names. A header
				// such as "contact-form-x" is therefore a contact property named "form-x".
				Match match = contactHeaderRegex.Match(field);
				if (match.Success) { // itinerary: second step: Customer Information Properties: parse customer information (contact property) headers; validate names will be done in GetContactPropertyIDs()
					// Records the column index only for the first contact column; later ones keep
					// the earlier value. The value stays 0 if no contact column appears.
					firstContactPropertyFieldIndex = contactProperties.Count == 0 ? columns.Count : firstContactPropertyFieldIndex;
					Property cp = new Property();
					cp.name = match.Groups["name"].Value;
					cp.description = match.Groups["desc"].Success ? match.Groups["desc"].Value : null;
					contactProperties.Add(cp);
					columns.Add(ColumnType.ContactProperty);
				} else { // itinerary: fourth step: Interaction Properties: parse interaction information (interaction property) headers
					match = interactionHeaderRegex.Match(field);
					if (match.Success) {
						Property p = new Property();
						p.propertyID = match.Groups["id"].Value;
						p.description = match.Groups["desc"].Success ? match.Groups["desc"].Value : null;
						interactionProperties.Add(p);
						columns.Add(ColumnType.InteractionProperty);
					} else { // itinerary: third step: Form Fields: parse form fields (form field) headers
						match = formFieldHeaderRegex.Match(field);
						if (match.Success) {
							// A repeated form field id keeps only the last column, yet both
							// columns are typed FormField.
							formFieldLocation[match.Groups["fieldid"].Value.Trim().ToLower()] = columns.Count; // key is field id name string; value indicates the index where that data is supposed to be
							columns.Add(ColumnType.FormField);
						} else if (columnNames.ContainsKey(field.Trim())) {
							// The header is trimmed here but not for the regexes, so " contact-x"
							// still matches through the unanchored pattern, with leading text
							// ignored.
							columns.Add(columnNames[field.Trim()]);
						} else {
							userError = string.Format("unknown field specified: {0}", field);
							return false;
						}
					}
				}
			}
			if (contactPropertyRequired && contactProperties.Count < 1) {
				userError = string.Format("Must have at least one contact property specified.");
				return false;
			}
			// itinerary: second step: Customer Information Properties: get ids for customer information (contact) properties
			// (changes Property pairs found in contactProperties)
			if (!GetContactPropertyIDs(proxy, ref userError)) {
				userError = string.Format("Bad contact property header: {0}", userError);
				return false;
			}
			return true;
		}

		///<summary>
		///
		///<para>Convert contactProperties[].name into known propertyID's so we can use them when fetching and saving.</para>
		///
		///</summary>
		private bool GetContactPropertyIDs(SampleProxy.iService.iService proxy, ref string error) {
			// itinerary: second step: Customer Information Properties: validate pair names are in the iService object model
			if (contactProperties.Count < 1)
				return true;
			// A case-insensitive map from display name or name to property ID, seeded so that both
			// "Login (Email)" and "login" resolve to "login".
			StringTable<string> ids = new StringTable<string>();
			ids.Add("Login (Email)", "login");
			ids.Add("login"        , "login");
			string contactID = null;
			if (!GetAnyContactID(proxy, ref contactID, ref error)) {
				error = string.Format("Could not get all contact property definitions: {0}", error);
				return false;
			}
			// Property definitions come from one existing contact's details, so the server must
			// hold at least one contact before a header with contact columns can validate.
			var cidr = proxy.CustomerInfoGetDetails(contactID);
			foreach (SampleProxy.iService.PropertyGroup group in cidr.group) {
				foreach (SampleProxy.iService.Property prop in group.property) // hey, I had to view this sucker as a table to know what its entries were
					ids.Add(prop.name, prop.propertyID);
			}
			foreach (Property cp in contactProperties) { // itinerary: second step: Customer Information Properties: match iService object model ID's to human names
				if (!ids.ContainsKey(cp.name)) {
					error = string.Format("Don't know contact property name '{0}'.", cp.name);
					return false;
				}
				cp.propertyID = ids[cp.name];
			}
			return true;
		}
		///<summary>
		///
		///<para>Get a contact id from the server for this server.</para>
		///
		///<para>This is used for validating the header.</para>
		///
		///</summary>
		private bool GetAnyContactID(SampleProxy.iService.iService proxy, ref string contactID, ref string error)  {
			SearchAdvancedParameter searchParams = new SearchAdvancedParameter();
			searchParams.group = new SearchGroup[1];
			searchParams.group[0] = new SearchGroup();
			searchParams.group[0].field = new SearchParameterField[1];
			searchParams.group[0].field[0] = new SearchParameterField();
			searchParams.group[0].field[0].fieldID = "login"; // hey, I had to view this sucker as a table to know what its entries were
			// An empty search string with "anywhere" is meant to match any contact with a login;
			// the page asks for one result, sorted by name.
			searchParams.group[0].field[0].searchString = "";
			searchParams.group[0].field[0].where = "anywhere";
			SampleProxy.iService.CustomerInfoSearchResult result = Pointer.KeepNotNull(proxy.CustomerInfoSearchAdvanced(searchParams, 1, 0, new ContactSortColumn[] { ContactSortColumn.NAME }, true));
			// Replaces a null result array so the Length check below cannot throw.
			result.result = Pointer.KeepNotNull(result.result);
			if (result.errors != null && result.errors.Length != 0) {
				error = string.Format("Error while searching for sample iService contact ID: {0}", Program.Errors(result.errors));
				return false;
			}
			if (result.result.Length < 1) {
				error = "No existing iService contact found.";
				return false;
			}
			contactID = result.result[0].contactID;
			return true;
		}
	}
}
