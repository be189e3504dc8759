/*
 * Runs a contact search by building temporary SQL Server tables on the context's connection,
 * filling them through stored procedures, and then either handing the match count to a campaign
 * callback, copying the matches to a mass mailing, or reading them into display rows. A
 * SearchParam holds AND groups of OR'd Parts, and each Part chooses a procedure from its
 * propertyID. ComputeResult creates the tables first, then restricts access, then runs every Part
 * group by group, and clears the results table last. ReadSearchResults depends on the results
 * procedure returning its result sets in one fixed order, and it turns them into names, logins,
 * phones, companies and addresses per contact.
 */
using System;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Database;
using SolriVan;
using Sample;
using Procedures = SolriVan.Shared.iService.Database.Procedures;
namespace SolriVan.Shared.iService.Objects
{
	/// <summary>
	/// Given the parameters to a contact search, find the list of contacts matching those parameters.
	/// </summary>
	public class ContactSearch
	{
		public Contacts contacts;
		public Searcher searcher;
		private static string nameSearch;

		public ContactSearch(Contacts owner)
		{
			contacts = owner;
			searcher = new Searcher();
		}

		/// <summary>
		/// Delegates to searcher.FindResult and returns its success flag; an exception is routed to
		/// ierror.ExceptionError, whose return value becomes the result.
		/// </summary>
		public bool Search(SearchParam param, ref SearchResults results, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameSearch);
			try
			{
				if (!searcher.FindResult(param, ref results, ierror, context))
					return false;
				return true;
			}
			catch (Exception x)
			{
				return ierror.ExceptionError(context, x);
			}
		}

		/// <summary>
		/// Criteria in conjunctive form: every OrGroup in andGroups must match, and within a group
		/// any Part may match.
		/// </summary>
		public class SearchParam
		{
			public delegate bool CampaignResults(int numContacts, IError ierror, Context caller);

			public class Part
			{
				/// <summary>
				/// optional
				/// </summary>
				public string propertyID;
				public bool doInverseSearch;
				public string likeClause;
				private static string namePerformSearchSinglePart;

				/// <summary>
				/// Picks the procedures to run by comparing propertyID with keywords. "all" also
				/// sets isLogin, so it runs both the all-properties search and the login search. A
				/// numeric ID such as "42" runs the single-property search. A value that matches no
				/// keyword and does not parse as Int32 runs nothing and still returns true.
				/// combineResults is passed through to every procedure unchanged.
				/// </summary>
				public virtual bool PerformSearch(SearchParam _param, bool combineResults,
				                                  IError ierror, Context caller)
				{
					Context context = new Context(caller, ref namePerformSearchSinglePart);
					try
					{ 
						bool allProperties = Compare.Comp(propertyID, "all");
						bool isLogin = allProperties ||
						               Compare.Comp(propertyID, "login");
						bool isLoginBounced = Compare.Comp(propertyID, "loginbounced");
						bool isID = Compare.Comp(propertyID, "ID");
						bool isSegment = Compare.Comp(propertyID, "segment");
						int propertyIDAsInt;
						bool isOtherProperty = !allProperties && !isLogin && !isLoginBounced
							 && !isID && !isSegment
							 && Int32.TryParse(propertyID, out propertyIDAsInt);
						if (allProperties)
						{
							if (!Procedures.iServiceContactsPropertiesSearchAll.NoResult(context.connection, likeClause, combineResults, ierror, context))
								return false;
						}
						if (isLogin)
						{
							if (!Procedures.iServiceContactsLoginsSearch.NoResult(context.connection, likeClause, combineResults, ierror, context))
								return false;
						}
						if (isLoginBounced)
						{
							if (!Procedures.iServiceContactsLoginsBouncedSearch.NoResult(context.connection, likeClause, combineResults, ierror, context))
								return false;
						}
						if (isOtherProperty)
						{
							// doInverseSearch only affects this numeric-property branch; the
							// keyword branches ignore it.
							if (!doInverseSearch)
							{
								// inject string as string constant to prevent sql injection
								if (!Procedures.iServiceContactsPropertiesSearch.NoResult(context.connection, CompareID.StringID(propertyID), likeClause, combineResults, ierror, context))
									return false;
							}
							else
							{
								if (!Procedures.iServiceContactsPropertiesNotSearch.NoResult(context.connection, CompareID.StringID(propertyID), likeClause, combineResults, ierror, context))
									return false;
							}
						}
						if (isID)
						{
							// The all-ID procedure is used only when there is a searcher contact
							// and the tenant's hidden segment is among the accessible segment IDs;
							// in every other case the ordinary ID search runs.
							string hiddenSegmentID = null;
							if (!context.tenant.segments.GetHiddenSegmentID(
									ref hiddenSegmentID, ierror, context))
								return false;
							if (_param.searcher != null &&
								_param.accessibleSegmentIDs.Has(hiddenSegmentID))
							{
								if (!Procedures.iServiceContactsSearchIDAll.NoResult(context.connection, likeClause, combineResults, ierror, context))
									return false;
							}
							else
							{
								if (!Procedures.iServiceContactsSearchID.NoResult(context.connection, likeClause, combineResults, ierror, context))
									return false;
							}
						}
						if (isSegment)
						{
							if (!Procedures.iServiceContactsSegmentsSearch.NoResult(context.connection, likeClause, combineResults, ierror, context))
								return false;
						}

						return true;
					}
					catch (Exception x)
					{
						return ierror.ExceptionError(context, x);
					}
				}

			}
			public class PartCampaign : Part
			{
				public MassMailingCampaign campaign;
				public int dayOffset;
				private static string namePerformSearch;

				/// <summary>
				/// Searches by campaign rather than by property, passing a cutoff time of dayOffset
				/// days before now together with the offset itself; e.g. dayOffset 7 gives the
				/// current time minus seven days. propertyID, likeClause and doInverseSearch are
				/// not used.
				/// </summary>
				public override bool PerformSearch(SearchParam _param, bool combineResults,
				                                   IError ierror, Context caller)
				{
					Context context = new Context(caller, ref namePerformSearch);
					try
					{ 
						if (!Procedures.iServiceContactsSearchCampaign.NoResult(context.connection, 
						                                                        CompareID.StringID(campaign),
						                                                        Time.CurrentTime().AddDays(-dayOffset), dayOffset,
						                                                        combineResults, ierror, context))
							return false;
						return true;
					}
					catch (Exception x)
					{
						return ierror.ExceptionError(context, x);
					}
				}
			}

			public class OrGroup
			{
				public System.Collections.Generic.List<Part> parts =
					new System.Collections.Generic.List<Part>();
			}

			public System.Collections.Generic.List<OrGroup> andGroups = 
				new System.Collections.Generic.List<OrGroup>();

			/// <summary>
			/// Seeds andGroups with a single group holding only this part.
			/// </summary>
			public SearchParam(Part part, Contact searcher, Sample.StringSet accessibleSegmentIDs)
			{
				OrGroup firstGroup = new OrGroup();
				firstGroup.parts.Add(part);
				andGroups.Add(firstGroup);
				this.searcher = searcher;
				this.accessibleSegmentIDs = accessibleSegmentIDs;
			}
			/// <summary>
			/// Search all.
			/// </summary>
			public SearchParam(Contact searcher, Sample.StringSet accessibleSegmentIDs)
			{
				this.searcher = searcher;
				this.accessibleSegmentIDs = accessibleSegmentIDs;
			}
			/// <summary>
			/// optional
			/// </summary>
			public Contact searcher;
			public Sample.StringSet accessibleSegmentIDs;
			/// <summary>
			/// When set and campaignResultsFunc is null, matches are written to this mailing
			/// instead of being read into rows.
			/// </summary>
			public MassMailingSent massMailing;
			/// <summary>
			/// When set, takes precedence over massMailing and over row reading, and receives only
			/// the match count.
			/// </summary>
			public CampaignResults campaignResultsFunc;
		}

		public class Searcher :
			CachedResult.Cache<SearchResults, SearchParam, Searcher>
		{
		}
		public class SearchResults :
			CachedResult.Result<SearchResults, SearchParam, Searcher>
		{
			/// <summary>
			/// One display line per matched contact, keyed and printed by contactID.
			/// </summary>
			public class Row
			{
				public string contactID;
				public string name;
				public string login;
				public string type;
				public string phone;
				public string address;
				public string company;

				public override string ToString()
				{
					return contactID;
				}

				public class List :
					ByIDList<Row>
				{
					public override string GetID(Row obj)
					{
						return obj.contactID;
					}
				}
			}
			public Row.List contacts =
				new Row.List();
			/// <summary>
			/// Count returned by the AND step of the last group processed; it is not reset at the
			/// start of ComputeResult.
			/// </summary>
			public int maxResults;

			private SearchParam _param;
			private static string nameComputeResult;

			public override bool ComputeResult(Searcher cache, SearchParam param, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameComputeResult);
				try
				{
					// Replaces any rows from an earlier computation before anything can fail.
					contacts = new Row.List();
					_param = param;
					// create temp tables
					if (!context.connection.NonQueryCommand(
							   "CREATE TABLE #access ( [segmentID] [int] )\r\n" +
							   "CREATE TABLE #AllIDs ( [contactID] [int] )\r\n" +
							   "CREATE TABLE #PartIDs ( [contactID] [int] )", false, ierror, context))
						return false;
					// limit access to accessible segments
					if (param.searcher != null)
					{
						if (!SolriVan.Shared.iService.Database.Procedures.iService_SubComputeAccess.NoResult(
									context.connection, CompareID.StringID(param.searcher), ierror, context))
							return false;
					}
					else if (param.accessibleSegmentIDs != null)
					{
						string queryStr = "";
						foreach (System.String id in param.accessibleSegmentIDs.Values)
						{
							int segmentID;
							// Only values that parse as Int32 are written into the SQL text; "12"
							// yields "INSERT INTO #access(segmentID) VALUES(12)", and "abc" is
							// skipped. If nothing parses, the empty string is still sent as a
							// command.
							if (!Int32.TryParse(id, out segmentID))
								continue;
							queryStr += $"INSERT INTO #access(segmentID) VALUES({segmentID})\r\n";
						}

						if (!context.connection.NonQueryCommand(queryStr, false, ierror, context))
							return false;
					}
					// select accessible contacts with case-insensitive wild-card search
					for (int n = 0; n < param.andGroups.Count; n++)
					{
						var group = param.andGroups[n];
						foreach (SearchParam.Part part in
								 group.parts)
						{
							// n > 0 is passed as combineResults, so it is false for every part of
							// the first group and true for every part of later groups.
							if (!part.PerformSearch(_param, n > 0, ierror, context))
								return false;
						}
						if (!Procedures.iService_SubContactSearchAnd.SingleResultInteger(
								 context.connection, ref maxResults, ierror, context))
							return false;
						// Once the returned count falls below 1, the remaining groups are skipped.
						if (maxResults < 1)
							break;
					}
					// store search results
					if (param.campaignResultsFunc != null)
					{
						// The callback is skipped entirely when the count is zero or below, and in
						// that case this branch still returns true.
						if (maxResults > 0)
						{
							if (!param.campaignResultsFunc(maxResults, ierror, context))
								return false;
						}
					}
					else if (param.massMailing != null)
					{
						if (!SolriVan.Shared.iService.Database.Procedures.iService_SubContactSearchResultsToMailing.NoResult(
									context.connection, CompareID.StringID(param.massMailing), ierror, context))
							return false;
					}
					else
					{
						using (Invocation invocation =
							   Procedures.iService_SubContactSearchResults.Invoke(context.connection, ierror, context))
						{
							// A null invocation means the call already failed and reported through
							// ierror.
							if (invocation == null)
								return false;
							// read results
							if (!ReadSearchResults(invocation, contacts, ierror, context))
								return false;
						}
					}
					// clear search results table
					if (!SolriVan.Shared.iService.Database.Procedures.iService_SubContactSearchResultsClear.NoResult(
								context.connection, ierror, context))
						return false;
					// success!
					return true;
				}
				catch (Exception x)
				{
					return ierror.ExceptionError(context, x);
				}
			}

			private static string nameReadSearchResults;
			public static bool ReadSearchResults(Invocation invocation, Row.List rows, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameReadSearchResults);
				try
				{
					// read the contact ids
					while (invocation.Read())
					{
						string contactID = invocation.GetString(0);
						Row row = rows.Get(contactID);
						if (row == null)
						{
							row = new Row();
							row.contactID = contactID;
							rows.Add(row);
						}
					}
					// read the logins
					if (!(invocation.NextResult()))
						return ierror.InternalError(context, "Error moving to login data set.");
					while (invocation.Read())
					{
						string contactID = invocation.GetString(0);
						Row row = rows.Get(contactID);
						string login = invocation.GetString(1);
						string type = invocation.GetString(2);
						// Keeps the login whose type has the lower LoginRank; the first login is
						// taken when the row has none yet, and a later login replaces it only with
						// a strictly lower rank.
						if (CompareID.EmptyID(row.login) || BestEmails.LoginRank(type) < BestEmails.LoginRank(row.type))
						{
							row.login = login;
							row.type = type;
						}
					}
					// read the first names
					Hashtable<Row, string> firstNames = new Hashtable<Row, string>();
					if (!(invocation.NextResult()))
						return ierror.InternalError(context, "Error moving to first name data set.");
					while (invocation.Read())
					{
						string contactID = invocation.GetString(0);
						Row row = rows.Get(contactID);
						firstNames.Add(row, invocation.GetString(1));
					}
					// read the middle names
					Hashtable<Row, string> middleNames = new Hashtable<Row, string>();
					if (!(invocation.NextResult()))
						return ierror.InternalError(context, "Error moving to middle name data set.");
					while (invocation.Read())
					{
						string contactID = invocation.GetString(0);
						Row row = rows.Get(contactID);
						middleNames.Add(row, invocation.GetString(1));
					}
					// read the last names
					Hashtable<Row, string> lastNames = new Hashtable<Row, string>();
					if (!(invocation.NextResult()))
						return ierror.InternalError(context, "Error moving to last name data set.");
					while (invocation.Read())
					{
						string contactID = invocation.GetString(0);
						Row row = rows.Get(contactID);
						lastNames.Add(row, invocation.GetString(1));
					}
					// generate names
					foreach (Row resultRow in rows.Values)
					{
						// Rows that already carry a name keep it. The format is "Last, First
						// Middle."; e.g. last "Smith", first "Ann", middle "B" gives "Smith, Ann
						// B.", and an empty last name gives "[Unknown], Ann B.".
						if (resultRow.name == null)
						{
							string first = Sample.Pointer.KeepNotNull(firstNames[resultRow]);
							string middle = Sample.Pointer.KeepNotNull(middleNames[resultRow]);
							string last = Sample.Pointer.KeepNotNull(lastNames[resultRow]);
							resultRow.name = (last.Length < 1 ? "[Unknown]" : last) +
								", " + (first.Length < 1 ? "[Unknown]" : first) +
								(middle.Length < 1 ? "" : " " + middle + ".");
						}
					}
					// read the phone numbers
					if (!(invocation.NextResult()))
						return ierror.InternalError(context, "Error moving to phone number data set.");
					// Tracks rows whose phone has been touched in this read, so the first number
					// replaces any earlier value and later numbers are appended on new lines, e.g.
					// "(111) 2222\r\n(333) 4444".
					Set<Row> havePhone = new Set<Row>();
					while (invocation.Read())
					{
						string contactID = invocation.GetString(0);
						Row row = rows.Get(contactID);
						string areaCode = Sample.Pointer.KeepNotNull(invocation.GetNullableString(1));
						string number = invocation.GetString(2);
						if (!havePhone.Has(row))
						{
							row.phone = null;
							havePhone.Add(row);
						}
						if (row.phone != null)
							row.phone += "\r\n(" + areaCode + ") " + number;
						else
							row.phone = "(" + areaCode + ") " + number;
					}
					// read the companies
					if (!(invocation.NextResult()))
						return ierror.InternalError(context, "Error moving to company data set.");
					while (invocation.Read())
					{
						string contactID = invocation.GetString(0);
						Row row = rows.Get(contactID);
						row.company = Sample.Pointer.KeepNotNull(row.company, invocation.GetString(1));
					}
					// read address line 1
					Hashtable<Row, string> address1 = new Hashtable<Row, string>();
					if (!ReadSearchResultOptionalField(invocation, "address1", rows, address1, ierror, context))
						return false;
					// read address line 2
					Hashtable<Row, string> address2 = new Hashtable<Row, string>();
					if (!ReadSearchResultOptionalField(invocation, "address2", rows, address2, ierror, context))
						return false;
					// read city
					Hashtable<Row, string> city = new Hashtable<Row, string>();
					if (!ReadSearchResultOptionalField(invocation, "city", rows, city, ierror, context))
						return false;
					// read state
					Hashtable<Row, string> state = new Hashtable<Row, string>();
					if (!ReadSearchResultOptionalField(invocation, "state", rows, state, ierror, context))
						return false;
					// read postal code
					Hashtable<Row, string> postalCode = new Hashtable<Row, string>();
					if (!ReadSearchResultOptionalField(invocation, "postal code", rows, postalCode, ierror, context))
						return false;
					// read country
					Hashtable<Row, string> country = new Hashtable<Row, string>();
					if (!ReadSearchResultOptionalField(invocation, "country", rows, country, ierror, context))
						return false;
					// generate addresses
					foreach (Row resultRow in rows.Values)
					{
						// Parts are joined only when present, so missing fields leave no stray
						// separators; e.g. "1 Main St", null, "Town", "ST", "12345", null gives "1
						// Main St, Town, ST 12345".
						if (resultRow.address == null)
						{
							string line1 = address1[resultRow];
							string line2 = address2[resultRow];
							string cityStr = city[resultRow];
							string stateStr = state[resultRow];
							string postal = postalCode[resultRow];
							string country1 = country[resultRow];
							string stateAndPostal = Combine(stateStr, postal, " ");
							string cityStateAndPostal = Combine(cityStr, stateAndPostal, ", ");
							string line1and2 = Combine(Combine(line1, line2, ", "), cityStateAndPostal, ", ");
							resultRow.address = Combine(line1and2, country1, ", ");
						}
					}
					// success!
					return true;
				}
				catch (Exception x)
				{
					return ierror.ExceptionError(context, x);
				}
			}

			/// <summary>
			/// Null means absent, while an empty string counts as present and still gets a
			/// separator; returns null only when both inputs are null.
			/// </summary>
			static string Combine(string first, string second, string separator)
			{
				if (first != null && second != null)
					return first + separator + second;
				if (first != null)
					return first;
				if (second != null)
					return second;
				return null;
			}

			private static string nameReadSearchResultOptionalField;
			/// <summary>
			/// Advances to the next result set and maps each contactID's row to column 1; fieldDesc
			/// is used only in the error message.
			/// </summary>
			static bool ReadSearchResultOptionalField(Invocation invocation, string fieldDesc, Row.List rows, Hashtable<Row, string> store, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameReadSearchResultOptionalField);
				try
				{
					if (!(invocation.NextResult()))
						return ierror.InternalError(context, "Error moving to " + fieldDesc + " data set.");
					while (invocation.Read())
					{
						string contactID = invocation.GetString(0);
						Row row = rows.Get(contactID);
						store.Add(row, invocation.GetString(1));
					}
					return true;
				}
				catch (Exception x)
				{
					return ierror.ExceptionError(context, x);
				}
			}
		}
	}
}
