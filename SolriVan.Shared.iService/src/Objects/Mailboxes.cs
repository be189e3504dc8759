/*
 * Caches one tenant's mailbox data and builds list and detail rows for the service layer. Refresh
 * loads every mailbox's ID, login@server name, list name and segment ID from a stored procedure
 * into lookup tables once per instance, and the getters and sorters call it first so they read
 * filled tables. LookForMailbox fetches full details per ID on demand and keeps them in
 * _mailboxes. Static helpers reach the tenant's instance through the context to validate IDs and
 * name uniqueness. CreateMailbox inserts a row and then patches the tables so they match without a
 * reload.
 */
using System.Collections.Generic;
using SolriVan.Shared;


namespace SolriVan.Shared.iService.Objects
{
	public class Mailboxes
	{
	/// <summary>
	/// One row of a mailbox listing; MailboxList fills the topic, filter, default and enabled
	/// fields, while MailboxListSimple fills only ID, name and segment.
	/// </summary>
	public class MailboxesList
		{
		public string	mailboxID;
		public string	name;
		public string	segmentID;
		public string	segmentName;
		public string	topicName;
		public string	filterName;
		public bool		isDefault;
		public bool		enabled;
		public int		userErrorCount;

		/// <summary>
		/// Each method passes its static name string to a new Context built from the caller's
		/// context.
		/// </summary>
		private static string nameMailboxListIDs = "Mailboxes.MailboxesList.MailboxList";
		/// <summary>
		/// Loads the full mailbox, its segment, topic name and filter name for each ID in turn, and
		/// stops at the first failing lookup. With empty input it only sorts what result already
		/// holds and returns true.
		/// </summary>
		public static bool MailboxList(IEnumerable<string> mailboxIDs, List<MailboxesList> result, IError ierror, Context caller)
		{
		Context	context = new Context(caller, ref nameMailboxListIDs);

			try
			{
				foreach (var	mailboxID in mailboxIDs)
				{
				Mailbox	m = null;

					if (!context.tenant.mailboxes.LoadMailbox(mailboxID, ref m, ierror, context)) return false;

				Segment	s = null;

					if (!context.tenant.segments.LoadSegment(m.segmentID, ref s, ierror, context)) return false;

				MailboxesList	item = new MailboxesList();

					// The row is added before its fields are set, so an early return leaves a
					// partly filled row in result.
					result.Add(item);
					item.mailboxID = mailboxID;
					item.name = m.DisplayName();
					item.enabled = m.enabled;
					if (!context.tenant.topics.GetTopicName(m.topicID, ref item.topicName, ierror, context)) return false;
					item.segmentID = m.segmentID;
					item.segmentName = s.name;
					// The mailbox is the segment's default when the segment's own mailboxID
					// matches this ID under CompareID.SameID.
					item.isDefault = CompareID.SameID(s.mailboxID, mailboxID);
					if (!context.tenant.filters.GetFilterName(m.filterID, ref item.filterName, ierror, context)) return false;
				}
				// The sort is case-insensitive and covers every row in result, including rows
				// present before the call; for example "alpha" sorts before "Beta".
				result.Sort((l, r) => string.Compare(l.name, r.name, true));
				return true;
			}
			catch (System.Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}

		private static string nameMailboxListSimple = "Mailboxes.MailboxesList.MailboxListSimple";
		/// <summary>
		/// Builds rows only from the tables Refresh fills, with no per-mailbox detail query and no
		/// sorting.
		/// </summary>
		public static bool MailboxListSimple(IEnumerable<string> mailboxIDs, List<MailboxesList> result, IError ierror, Context caller)
		{
		Context	context = new Context(caller, ref nameMailboxListSimple);

			try
			{
				// The getters below also call Refresh, but once it has run they return at once
				// without a database call.
				if (!context.tenant.mailboxes.Refresh(ierror, context)) return false;

				foreach (var	mailboxID in mailboxIDs)
				{
				MailboxesList	item = new MailboxesList();

					result.Add(item);
					item.mailboxID = mailboxID;
					if (!context.tenant.mailboxes.GetMailboxListName(mailboxID, ref item.name, ierror, context)) return false;
					if (!context.tenant.mailboxes.GetMailboxSegmentID(mailboxID, ref item.segmentID, ierror, context)) return false;
					if (!context.tenant.segments.GetSegmentName(item.segmentID, ref item.segmentName, ierror, context)) return false;
				}
				return true;
			}
			catch (System.Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}
		};

	/// <summary>
	/// XmlElement on the list makes XmlSerializer write each row directly as a "mailbox" element,
	/// with no wrapping element around the list.
	/// </summary>
	public class MailboxesGetAllResult
		{
		[System.Xml.Serialization.XmlElement(IsNullable = false, ElementName = "mailbox")]
		public	List<MailboxesList>	mailboxes = new List<MailboxesList>();
		};

	public class MailboxesUserErrorList
		{
		public System.DateTime timeStamp;
		public string timeUTC;
		public string message;
		};

	/// <summary>
	/// Carries the same fields LookForMailbox reads, plus the default-mailbox flag and the user
	/// error entries.
	/// </summary>
	public class MailboxesGetByIDResult
		{
		public string	ownerSegmentID;
		public string	displayName;
		public string	replyTo;
		public string	topicID;
		public string	filterID;
		public bool		enabled;
		public bool		defaultSegmentMailbox;
		public string	inProtocol;
		public string	inServer;
		public int		inPort;
		public bool		inEncrypt;
		public string	inUsername;
		public string	inPassword;
		public string	outProtocol;
		public string	outServer;
		public int		outPort;
		public bool		outEncrypt;
		public string	outUsername;
		public string	outPassword;
		public string	ewsAppID;
		public string	ewsSecret;
		public string	ewsTenantID;

		/// <summary>
		/// As in MailboxesGetAllResult, each entry is written as a flat "userError" element.
		/// </summary>
		[System.Xml.Serialization.XmlElement(IsNullable = false, ElementName = "userError")]
		public List<MailboxesUserErrorList>	userErrors = new List<MailboxesUserErrorList>();
		};

		/// <summary>
		/// Keyed by the login@server string from MailboxUniqueName. If two rows share a key, the
		/// one read later wins.
		/// </summary>
		public Sample.StringTable<string> _mailboxIDForName = new Sample.StringTable<string>();
		/// <summary>
		/// Holds, per mailbox ID, the name built by MailboxListName. CompareMailboxName sorts by
		/// it.
		/// </summary>
		public Sample.StringTable<string> _mailboxListNameForID = new Sample.StringTable<string>();
		/// <summary>
		/// Maps mailbox ID to segment ID. MailboxesIDSorted searches it by value to find a
		/// segment's mailboxes.
		/// </summary>
		public Sample.StringTable<string> _mailboxSegmentIDForID = new Sample.StringTable<string>();
		/// <summary>
		/// Stays null until Refresh finishes reading, so a non-null set also marks the tables as
		/// loaded.
		/// </summary>
		public Sample.StringSet	_mailboxIDs;

		/// <summary>
		/// Holds full Mailbox objects, added only by LookForMailbox after both of its result sets
		/// are read.
		/// </summary>
		public Mailbox.List	_mailboxes = new Mailbox.List();

		public Mailboxes()
		{
		}

		private static string nameRefresh = "Mailboxes.Refresh";
		/// <summary>
		/// Runs the list procedure at most once per instance. Columns are read by position: ID,
		/// login, server, display name, reply-to, segment ID.
		/// </summary>
		public bool Refresh(IError ierror, Context caller)
		{
		Context	context = new Context(caller, ref nameRefresh);

			try
			{
				if (_mailboxIDs != null) return true;

				// The set is filled locally and stored only after every row has been read, so no
				// caller sees a partial load.
				Sample.StringSet	loadedIDs = new Sample.StringSet();
				using (SolriVan.Shared.Database.Invocation invocation = Database.Procedures.iServiceMailboxesList.Invoke(context.connection, ierror, context))
				{
					// Returning here leaves _mailboxIDs null, so the next call tries the load
					// again.
					if (invocation == null) return false;

					while (invocation.Read())
					{
					string	mailboxID = invocation.GetString(0);
					string	loginName = invocation.GetString(1);
					string	server = invocation.GetString(2);
					string	displayName = invocation.GetNullableString(3);
					string	replyTo = invocation.GetNullableString(4);
					string	segmentID = invocation.GetString(5);

						loadedIDs.Add(mailboxID);
						// For example server "h" and login "u" give the key "u@h".
						_mailboxIDForName[MailboxUniqueName(server, loginName)] = mailboxID;
						// Uses the quoted display-name form only when both display name and
						// reply-to are non-empty.
						_mailboxListNameForID[mailboxID] = MailboxListName(displayName, replyTo, server, loginName);
						_mailboxSegmentIDForID[mailboxID] = segmentID;
					}
				}
				_mailboxIDs = loadedIDs;

				return true;
			}
			catch (System.Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}

		private static string nameLoadMailbox = "Mailboxes.LoadMailbox";
		/// <summary>
		/// Turns the "not found" outcome of LookForMailbox, a true result with a null mailbox, into
		/// an internal error.
		/// </summary>
		public bool LoadMailbox(string mailboxID, ref Mailbox mailbox, IError ierror, Context caller)
		{
		Context	context = new Context(caller, ref nameLoadMailbox);

			try
			{
				if (!LookForMailbox(mailboxID, ref mailbox, ierror, context)) return false;
				if (mailbox == null) return ierror.InternalError(context, "Invalid mailbox ID: {0}", mailboxID);

				return true;
			}
			catch (System.Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}

		private static string nameLookForMailbox = "Mailboxes.LookForMailbox";
		/// <summary>
		/// Checks the cache first. It returns true with a null mailbox for an empty ID or for an ID
		/// that Refresh did not load, and queries the database only for a known ID that is not
		/// cached.
		/// </summary>
		public bool LookForMailbox(string mailboxID, ref Mailbox mailbox, IError ierror, Context caller)
		{
		Context	context = new Context(caller, ref nameLookForMailbox);

			try
			{
				mailbox = _mailboxes.Get(mailboxID);

				if (mailbox != null) return true;
				// An empty ID never reaches Refresh or the database.
				if (CompareID.EmptyID(mailboxID)) return true;

				if (!Refresh(ierror, context)) return false;
				// An ID missing from the loaded set is reported as absent rather than as an error.
				// Callers decide whether that is a fault.
				if (!_mailboxIDs.Has(mailboxID)) return true;

				mailbox = new Mailbox();
				mailbox.mailboxID = mailboxID;
				
				using (SolriVan.Shared.Database.Invocation invocation = Database.Procedures.iServiceMailboxesGetByID.Invoke(context.connection, CompareID.StringID(mailboxID), ierror, context))
				{
					if (invocation == null) return false;

					// The first result set must return one row with the detail columns in this
					// fixed order.
					if (!invocation.Read()) return ierror.InternalError(context, "No details returned for mailbox.");

					mailbox.segmentID = invocation.GetString(0);
					mailbox.enabled = (bool)invocation.GetValue(1);
					mailbox.displayName = invocation.GetNullableString(2);
					mailbox.replyTo = invocation.GetNullableString(3);
					mailbox.topicID = invocation.GetNullableString(4);
					mailbox.filterID = invocation.GetNullableString(5);
					mailbox.inProtocol = invocation.GetString(6);
					mailbox.inServer = invocation.GetString(7);
					mailbox.inPort = (int)invocation.GetValue(8);
					mailbox.inEncrypt = (bool)invocation.GetValue(9);
					mailbox.inUsername = invocation.GetString(10);
					mailbox.inPassword = invocation.GetString(11);
					mailbox.outProtocol = invocation.GetString(12);
					mailbox.outServer = invocation.GetString(13);
					// A null outgoing port becomes 0. The other integer and boolean columns are
					// cast directly.
					mailbox.outPort = invocation.GetNullableValue<int>(14) ?? 0;
					mailbox.outEncrypt = (bool)invocation.GetValue(15);
					mailbox.outUsername = invocation.GetString(16);
					mailbox.outPassword = invocation.GetString(17);
					mailbox.ewsAppID = invocation.GetString(18);
					mailbox.ewsSecret = invocation.GetString(19);
					mailbox.ewsTenantID = invocation.GetString(20);

					// The user error count comes from a second result set of the same call, so the
					// reader has to move past the details first.
					if (!invocation.NextResult()) return ierror.InternalError(context, "No error count result set found.");
					if (!invocation.Read()) return ierror.InternalError(context, "No error count row returned.");

					mailbox.userErrorCount = (int)invocation.GetValue(0);
				}

				// Caching only here means a failed read leaves nothing cached, and the next lookup
				// queries again.
				_mailboxes.Add(mailbox);
				return true;
			}
			catch (System.Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}

		private static string nameGetMailboxListName = "Mailboxes.GetMailboxListName";
		/// <summary>
		/// Reads the list name from the table that Refresh or CreateMailbox filled.
		/// </summary>
		public bool GetMailboxListName(string mailboxID, ref string name, IError ierror, Context caller)
		{
		Context	context = new Context(caller, ref nameGetMailboxListName);

			try
			{
				if (!Refresh(ierror, context)) return false;

				name = _mailboxListNameForID[mailboxID];
				return true;
			}
			catch (System.Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}

		private static string nameGetMailboxIDForUnique = "Mailboxes.GetMailboxIDForUnique";
		/// <summary>
		/// The unique name is expected in login@server form, as built by MailboxUniqueName.
		/// </summary>
		public bool GetMailboxIDForUnique(string uniqueName, ref string mailboxID, IError ierror, Context caller)
		{
		Context	context = new Context(caller, ref nameGetMailboxIDForUnique);

			try
			{
				if (!Refresh(ierror, context)) return false;

				mailboxID = _mailboxIDForName[uniqueName];
				return true;
			}
			catch (System.Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}

		private static string nameGetMailboxSegmentID = "Mailboxes.GetMailboxSegmentID";
		public bool GetMailboxSegmentID(string mailboxID, ref string segmentID, IError ierror, Context caller)
		{
		Context	context = new Context(caller, ref nameGetMailboxSegmentID);

			try
			{
				if (!Refresh(ierror, context)) return false;

				segmentID = _mailboxSegmentIDForID[mailboxID];
				return true;
			}
			catch (System.Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}

		/// <summary>
		/// Compares two IDs by their cached list names, ignoring case. It depends on Refresh having
		/// filled the table first.
		/// </summary>
		private int CompareMailboxName(string leftID, string rightID)
		{
		string	leftName = _mailboxListNameForID[leftID];
		string	rightName = _mailboxListNameForID[rightID];
		int		result = string.Compare(leftName, rightName, true);

			return result;
		}

		private static string nameMailboxListIDs = "Mailboxes.MailboxListIDs";
		/// <summary>
		/// Copies the given IDs, sorts them by list name and appends them with AddRange to the list
		/// that NotNull returns. Entries already in that list stay ahead of the sorted ones.
		/// </summary>
		public bool MailboxesIDSorted(IEnumerable<string> unsortedIDs, ref List<string> mailboxIDs, IError ierror, Context caller)
		{
		Context			context = new Context(caller, ref nameMailboxListIDs);

			try
			{
			List<string>	sortedIDs = new List<string>();

				if (!Refresh(ierror, context)) return false;

				sortedIDs.AddRange(unsortedIDs);
				sortedIDs.Sort(CompareMailboxName);

				mailboxIDs = mailboxIDs.NotNull();
				mailboxIDs.AddRange(sortedIDs);

				return true;
			}
			catch (System.Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}

		private static string nameMailboxesIDSorted = "Mailboxes.MailboxesIDSorted";
		/// <summary>
		/// KeysOfItem collects the IDs whose mapped segment equals segmentID. They are then sorted
		/// by list name and appended in the same way as in the other overload.
		/// </summary>
		public bool MailboxesIDSorted(string segmentID, ref List<string> mailboxIDs, IError ierror, Context caller)
		{
		Context	context = new Context(caller, ref nameMailboxesIDSorted);

			try
			{
				if (!Refresh(ierror, context)) return false;

			string[]	ids = _mailboxSegmentIDForID.KeysOfItem(segmentID);
			
				System.Array.Sort(ids, CompareMailboxName);

				mailboxIDs = mailboxIDs.NotNull();
				mailboxIDs.AddRange(ids);

				return true;
			}
			catch (System.Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}

		/// <summary>
		/// The argument order is server then login, but the result is login first: ("h", "u") gives
		/// "u@h".
		/// </summary>
		public static string MailboxUniqueName(string server, string loginName)
		{
			return string.Format("{0}@{1}", loginName, server);
		}

		/// <summary>
		/// For example display "Help" and reply-to "r" give "Help" in quotes followed by &lt;r&gt;.
		/// If either is empty, it falls back to the login@server form.
		/// </summary>
		public static string MailboxListName(string displayName, string replyTo, string server, string loginName)
		{
			if (displayName.NotEmpty() && replyTo.NotEmpty())
				return "\"" + displayName + "\" <" + replyTo + ">";
			else
				return MailboxUniqueName(server, loginName);
		}

		private static string nameValidateUniqueness = "Mailboxes.ValidateUniqueness";
		/// <summary>
		/// Looks up which mailbox already holds login@server. It reports a user error naming the
		/// holder's segment only when a holder exists and its ID differs from
		/// mailboxIDAllowedToHaveIt, so a mailbox being updated can keep its own name.
		/// </summary>
		public static bool ValidateUniqueness(string server, string login, string mailboxIDAllowedToHaveIt, IError ierror, Context caller)
		{
		Context	context = new Context(caller, ref nameValidateUniqueness);

			try
			{
			string	mailboxID = null;
			string	unique = MailboxUniqueName(server, login);

				if (!context.tenant.mailboxes.GetMailboxIDForUnique(unique, ref mailboxID, ierror, context)) return false;
				if (mailboxID.NotEmpty() && mailboxID.DiffID(mailboxIDAllowedToHaveIt))
				{
				Mailbox		mailbox = null;
				string		segmentName = null;

					if (!context.tenant.mailboxes.LoadMailbox(mailboxID, ref mailbox, ierror, context)) return false;
					if (!context.tenant.segments.GetSegmentName(mailbox.segmentID, ref segmentName, ierror, context)) return false;

					return ierror.UserError(context, "Mailbox '{0}' is already configured in segment '{1}', mailbox ID {2}.", unique, segmentName, mailboxID);
				}

				return true;
			}
			catch (System.Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}

		private static string nameValidateMailboxID = "Mailboxes.ValidateMailboxID";
		/// <summary>
		/// An empty ID passes without loading anything when allowEmpty is set. Otherwise the ID
		/// must be in the set Refresh loaded.
		/// </summary>
		public static bool ValidateMailboxID(string mailboxID, bool allowEmpty, IError ierror, Context caller)
		{
		Context	context = new Context(caller, ref nameValidateMailboxID);

			try
			{
				if (CompareID.EmptyID(mailboxID) && allowEmpty) return true;

				if (!context.tenant.mailboxes.Refresh(ierror, context)) return false;
				if (!context.tenant.mailboxes._mailboxIDs.Has(mailboxID)) return ierror.UserError(context, "Invalid mailbox ID: {0}", mailboxID);

				return true;
			}
			catch (System.Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}

		private static string nameValidateMailboxIDGet = "Mailboxes.ValidateMailboxIDGet";
		/// <summary>
		/// Validates the ID the same way, then loads the full mailbox. If any user error is
		/// recorded, it returns true without loading and leaves mailbox as passed in.
		/// </summary>
		public static bool ValidateMailboxID(string mailboxID, bool allowEmpty, ref Mailbox mailbox, IError ierror, Context caller)
		{
		Context	context = new Context(caller, ref nameValidateMailboxIDGet);

			try
			{
				if (CompareID.EmptyID(mailboxID) && allowEmpty) return true;
				if (!ValidateMailboxID(mailboxID, allowEmpty, ierror, context)) return false;
				if (ierror.HaveUserError()) return true;
				if (!context.tenant.mailboxes.LoadMailbox(mailboxID, ref mailbox, ierror, context)) return false;

				return true;
			}
			catch (System.Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}

		private static string nameCreateMailbox = "Mailboxes.CreateMailbox";
		/// <summary>
		/// Inserts the mailbox with fixed port values and receives the new ID in mailbox.mailboxID.
		/// It then updates the lookup tables the way Refresh would, with display name and reply-to
		/// null, so the list name is the login@server form.
		/// </summary>
		public bool CreateMailbox(string segmentID, string inServer, string inUsername, string inPassword, string outServer, ref Mailbox mailbox, IError ierror, Context caller)
		{
		Context	context = new Context(caller, ref nameCreateMailbox);

			try
			{
				// Refresh must run first so that _mailboxIDs is non-null before the Add below.
				if (!Refresh(ierror, context)) return false;

				mailbox = new Mailbox();
				mailbox.segmentID = segmentID;
				mailbox.inServer = inServer;
				mailbox.inUsername = inUsername;
				mailbox.inPassword = inPassword;
				mailbox.outServer = outServer;

			const int	inPort = 110;
			const int	outPort = 25;

				if (!Database.Procedures.iServiceMailboxesAdd.SingleResultString(context.connection, CompareID.StringID(segmentID), inServer, inPort, inUsername, inPassword, outServer, outPort, ref mailbox.mailboxID, ierror, context)) return false;

				// The new mailbox is not put into _mailboxes, so its first LookForMailbox call
				// queries the database.
				_mailboxIDs.Add(mailbox.mailboxID);
				_mailboxIDForName[MailboxUniqueName(inServer, inUsername)] = mailbox.mailboxID;
				_mailboxListNameForID[mailbox.mailboxID] = MailboxListName(null, null, inServer, inUsername);
				_mailboxSegmentIDForID[mailbox.mailboxID] = segmentID;

			Segment	segment = context.tenant.segments._segments.Get(segmentID);

				// Only a segment already held in the segment cache gets the new ID. An uncached
				// segment is left as it is.
				if (segment != null) segment._mailboxIDs.Add(mailbox.mailboxID);

				return true;
			}
			catch (System.Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}
	}
}
