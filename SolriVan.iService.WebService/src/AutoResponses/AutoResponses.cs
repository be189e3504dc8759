/*
 * Exposes web service operations that list, filter, read, create, modify and delete auto responses
 * within segments. Each public method creates a root profiling Context and a WebServiceHelper tied
 * to one nested result class. It hands that helper the class's work method,
 * SessionManager.VerifySession, the log file name and its arguments, then returns the result
 * object the work method filled in. Every work method except the filtered search follows the same
 * order: check tab access rights, normalize inputs, validate IDs, check admin rights on the owning
 * segment, then read or change tenant data, with problems reported through the IError passed in.
 * Deletion takes two calls: DeleteEffect reports what references a response, and DeleteConfirm
 * clears those references and deletes it.
 */
using FormMaker = SolriVan.Shared.iService.Objects.FormMaker.FormMaker;
using System;
using System.Collections.Generic;
using System.Linq;
using SolriVan.Shared;
using SolriVan.iService.WebService.Services.Alerts;
using AccessControl = SolriVan.iService.WebService;

namespace SolriVan.iService.WebService.Services.AutoResponses
{
	/// <summary>
	/// The outer instance only carries the caller's connection details; all real work happens in
	/// the nested result classes, which each pair one work method with the result it fills.
	/// </summary>
	public class AutoResponses : IAutoResponses
	{
		
		#region Construction
		/// <summary>
		/// The four values are stored unchanged and handed to every WebServiceHelper built by the
		/// public methods, so one instance serves all operations for the same caller.
		/// </summary>
		public AutoResponses(string domainURL, ISessionOwner sessionID, string ipAddress, string logFileName)
		{
			this.domainURL = domainURL;			this.sessionID = sessionID;			this.ipAddress = ipAddress;			this.logFileName = logFileName;		}		
		#endregion
		
		#region Public
		/// <summary>
		/// Returns every auto response of one segment; the work runs in
		/// AutoResponsesGetAllResult.AutoResponsesGetAllWork and its result object is returned as
		/// is.
		/// </summary>
		public iService.WebService.Services.AutoResponses.AutoResponsesGetAllResult AutoResponsesGetAll(string segmentID)
		{
			// A null parent makes this the root profiling context for the call; the work method
			// later nests its own context under it.
			Context context = new Context(null, ref nameAutoResponsesGetAll);
			WebServiceHelper<AutoResponsesGetAllResult, AutoResponses, string> helper = new WebServiceHelper<AutoResponsesGetAllResult, AutoResponses, string>(this, sessionID, domainURL, ipAddress);
			// The work delegate is bound to helper.result, so the object the work method fills is
			// the same one read back on the next line.
			helper.WebServiceFunction(helper.result.AutoResponsesGetAllWork, SessionManager.VerifySession, logFileName, context, segmentID);
			return helper.result.result;
		}
		
		/// <summary>
		/// The declared return type is the namespace-level GetAll result, which matches the payload
		/// type of AutoResponsesFilteredResult, so filtered and unfiltered listings share one
		/// shape.
		/// </summary>
		public iService.WebService.Services.AutoResponses.AutoResponsesGetAllResult AutoResponsesFiltered(SolriVan.iService.WebService.Services.AutoResponses.AutoResponsesFilter filter)
		{
			Context context = new Context(null, ref nameAutoResponsesFiltered);
			WebServiceHelper<AutoResponsesFilteredResult, AutoResponses, SolriVan.iService.WebService.Services.AutoResponses.AutoResponsesFilter> helper = new WebServiceHelper<AutoResponsesFilteredResult, AutoResponses, SolriVan.iService.WebService.Services.AutoResponses.AutoResponsesFilter>(this, sessionID, domainURL, ipAddress);
			helper.WebServiceFunction(helper.result.AutoResponsesFilteredWork, SessionManager.VerifySession, logFileName, context, filter);
			return helper.result.result;
		}
		
		public Shared.iService.Objects.AutoResponses.AutoResponsesGetByIDResult AutoResponsesGetByID(string responseID)
		{
			Context context = new Context(null, ref nameAutoResponsesGetByID);
			WebServiceHelper<AutoResponsesGetByIDResult, AutoResponses, string> helper = new WebServiceHelper<AutoResponsesGetByIDResult, AutoResponses, string>(this, sessionID, domainURL, ipAddress);
			helper.WebServiceFunction(helper.result.AutoResponsesGetByIDWork, SessionManager.VerifySession, logFileName, context, responseID);
			return helper.result.result;
		}
		
		/// <summary>
		/// Takes the full details object the client read from AutoResponsesGetByID and writes the
		/// edited version back to the response named by responseID.
		/// </summary>
		public BoolWithErrorsResult AutoResponsesModify(string responseID, Shared.iService.Objects.AutoResponses.AutoResponsesGetByIDResult details)
		{
			Context context = new Context(null, ref nameAutoResponsesModify);
			WebServiceHelper<AutoResponsesModifyResult, AutoResponses, string, Shared.iService.Objects.AutoResponses.AutoResponsesGetByIDResult> helper = new WebServiceHelper<AutoResponsesModifyResult, AutoResponses, string, Shared.iService.Objects.AutoResponses.AutoResponsesGetByIDResult>(this, sessionID, domainURL, ipAddress);
			helper.WebServiceFunction(helper.result.AutoResponsesModifyWork, SessionManager.VerifySession, logFileName, context, responseID, details);
			return helper.result.result;
		}
		
		/// <summary>
		/// On success the new response's ID comes back in the result object alongside the success
		/// flag.
		/// </summary>
		public BoolWithErrorsResult AutoResponsesAdd(string responseName, string segmentID)
		{
			Context context = new Context(null, ref nameAutoResponsesAdd);
			WebServiceHelper<AutoResponsesAddResult, AutoResponses, string, string> helper = new WebServiceHelper<AutoResponsesAddResult, AutoResponses, string, string>(this, sessionID, domainURL, ipAddress);
			helper.WebServiceFunction(helper.result.AutoResponsesAddWork, SessionManager.VerifySession, logFileName, context, responseName, segmentID);
			return helper.result.result;
		}
		
		/// <summary>
		/// DeleteEffect only reads and reports references; it is meant to be called before
		/// AutoResponsesDeleteConfirm, which acts on the same references.
		/// </summary>
		public Shared.iService.Objects.AutoResponses.AutoResponsesDeleteEffectResult AutoResponsesDeleteEffect(string responseID)
		{
			Context context = new Context(null, ref nameAutoResponsesDeleteEffect);
			WebServiceHelper<AutoResponsesDeleteEffectResult, AutoResponses, string> helper = new WebServiceHelper<AutoResponsesDeleteEffectResult, AutoResponses, string>(this, sessionID, domainURL, ipAddress);
			helper.WebServiceFunction(helper.result.AutoResponsesDeleteEffectWork, SessionManager.VerifySession, logFileName, context, responseID);
			return helper.result.result;
		}
		
		public BoolWithErrorsResult AutoResponsesDeleteConfirm(string responseID)
		{
			Context context = new Context(null, ref nameAutoResponsesDeleteConfirm);
			WebServiceHelper<AutoResponsesDeleteConfirmResult, AutoResponses, string> helper = new WebServiceHelper<AutoResponsesDeleteConfirmResult, AutoResponses, string>(this, sessionID, domainURL, ipAddress);
			helper.WebServiceFunction(helper.result.AutoResponsesDeleteConfirmWork, SessionManager.VerifySession, logFileName, context, responseID);
			return helper.result.result;
		}
		#endregion
		#region Private
		/// <summary>
		/// These are read only by the public methods when they build each helper; sessionID holds
		/// an ISessionOwner and is passed on as given.
		/// </summary>
		private string domainURL, logFileName, ipAddress;
		private ISessionOwner sessionID;
		#endregion
		#region Static
		#region Profiling data
		/// <summary>
		/// Each profiling ID is computed once, when the class is first used, from a
		/// "Namespace.Class:Method" string, and is passed by ref into the root Context of the
		/// matching public method.
		/// </summary>
		private static string nameAutoResponsesGetAll = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.AutoResponses.AutoResponses:AutoResponsesGetAll");
		private static string nameAutoResponsesFiltered = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.AutoResponses.AutoResponses:AutoResponsesFiltered");
		private static string nameAutoResponsesGetByID = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.AutoResponses.AutoResponses:AutoResponsesGetByID");
		private static string nameAutoResponsesModify = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.AutoResponses.AutoResponses:AutoResponsesModify");
		private static string nameAutoResponsesAdd = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.AutoResponses.AutoResponses:AutoResponsesAdd");
		private static string nameAutoResponsesDeleteEffect = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.AutoResponses.AutoResponses:AutoResponsesDeleteEffect");
		private static string nameAutoResponsesDeleteConfirm = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.AutoResponses.AutoResponses:AutoResponsesDeleteConfirm");
		#endregion
		#endregion
		/// <summary>
		/// The work method checks tab rights, then segment admin rights, before it lists anything,
		/// and it writes into result.responses.
		/// </summary>
		public class AutoResponsesGetAllResult : ServiceResultImpl<iService.WebService.Services.AutoResponses.AutoResponsesGetAllResult>
		{
			private static string nameAutoResponsesGetAllWork = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.AutoResponses.AutoResponses.AutoResponsesGetAllResult:AutoResponsesGetAllWork");

			public bool AutoResponsesGetAllWork(string segmentID,
				Helper<AutoResponsesGetAllResult, AutoResponses> webService, Shared.IError ierror, Context caller)
			{
				// Nesting under the caller's context ties this work's profiling to the public call
				// that started it; the ID string uses the "Outer.Nested:Method" form.
				Context context = new Context(caller, ref nameAutoResponsesGetAllWork);
				try
				{
					// ACCESS RIGHTS: Must have the tabs
					if (!Shared.iService.Objects.AccessRights.VerifyAllAccessRights(accessRights, ierror, context,
						tenant.accessRights.rightTabTopAdminTools,
						tenant.accessRights.rightTabAdminSegments,
						tenant.accessRights.rightTabSegmentsAutoResponses))
						return false;
					// Throughout these work methods, false means a call failed; a recorded user
					// error instead stops the work with true, so the message stays in ierror while
					// the call itself counts as completed.
					if (ierror.HaveUserError())
						return true;
					
					// Get inputs
					segmentID = String.NotNull(segmentID).Trim();
					
					// Validate input
					if (!Shared.iService.Objects.Segments.ValidateSegmentID(segmentID, false, ierror, context))
						return false;
					if (ierror.HaveUserError())
						return true;
					
					// ACCESS RIGHTS: Must have admin rights to the segment
					if (!AccessControl.AccessControlHelper.CanAdminSegment(callingAgent, segmentID, ierror, context))
						return false;
					if (ierror.HaveUserError())
						return true;

					// Get the autoresponse IDs
					List<string> responseIDs = new List<string>();
					// The IDs arrive already sorted, and AutoResponseList below is given them in
					// that order, so the output keeps the order from AutoResponsesIDSorted.
					if (!context.tenant.autoResponses.AutoResponsesIDSorted(segmentID, ref responseIDs, ierror, context))
						return false;
					
					// Construct the result
					if (!Shared.iService.Objects.AutoResponses.AutoResponsesList.AutoResponseList(responseIDs, result.responses, ierror, context))
						return false;
					
					// Return success
					return true;
				}
				catch (Exception e)
				{
					// Any exception becomes an error entry in ierror, and the value ExceptionError
					// returns becomes this method's return value.
					return ierror.ExceptionError(context, e);
				}
			}
		}
		
		/// <summary>
		/// Searches auto responses across one or more segments by optional list names and by
		/// whether the body contains an external forward; unlike the other work methods it passes
		/// no tab rights and makes no CanAdminSegment call.
		/// </summary>
		public class AutoResponsesFilteredResult : ServiceResultImpl<iService.WebService.Services.AutoResponses.AutoResponsesGetAllResult>
		{
			private static string nameAutoResponsesFilteredWork = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.AutoResponses.AutoResponses.AutoResponsesFilteredResult:AutoResponsesFilteredWork");

			public bool AutoResponsesFilteredWork(SolriVan.iService.WebService.Services.AutoResponses.AutoResponsesFilter filter,
				Helper<AutoResponsesFilteredResult, AutoResponses> webService, Shared.IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameAutoResponsesFilteredWork);
				try
				{
					// ACCESS RIGHTS: none for looking at the names
					if (!Shared.iService.Objects.AccessRights.VerifyAllAccessRights(accessRights, ierror, context))
						return false;
					if (ierror.HaveUserError())
						return true;
					
					// Get inputs
					filter = Sample.Pointer.KeepNotNull(filter);
					// The three ID filters are trimmed here so the NotEmpty tests below act on
					// cleaned values.
					filter.segmentID = String.TrimOrNull(filter.segmentID);
					filter.topicID = String.TrimOrNull(filter.topicID);
					filter.interactionID = String.TrimOrNull(filter.interactionID);
					
					// Determine segments to look in
					List<string> segmentIDs = new List<string>();
					// Only the first non-empty ID decides the scope, in the order segment, topic,
					// interaction, else all segments; for example a filter with both topicID and
					// interactionID set searches only the topic's segment.
					if (CompareID.NotEmpty(filter.segmentID))
					{
						// Validate segment ID
						if (!Shared.iService.Objects.Segments.ValidateSegmentID(filter.segmentID, false, ierror, context))
							return false;
						if (ierror.HaveUserError())
							return true;

						segmentIDs.Add(filter.segmentID);
					}
					else if (CompareID.NotEmpty(filter.topicID))
					{
						// Validate topic ID
						if (!Shared.iService.Objects.Topics.ValidateTopicID(filter.topicID, false, ierror, context))
							return false;
						if (ierror.HaveUserError())
							return true;
						
						// Determine the segment ID from the topic
						string topicSegmentID = null;
						// A topic maps to exactly one segment here, so the search covers only the
						// segment that owns the topic.
						if (!context.tenant.topics.GetTopicSegmentID(filter.topicID, ref topicSegmentID, ierror, context))
							return false;
						segmentIDs.Add(topicSegmentID);
					}
					else if (CompareID.NotEmpty(filter.interactionID))
					{
						// Get the interaction so we can get the segment
						Shared.iService.Objects.Interaction interaction = null;
						bool exists = false;
						// Existence is checked first so a bad interaction ID produces a user error
						// instead of a failed lookup; the interaction is then loaded only for its
						// segmentID.
						if (!Shared.iService.Objects.Interactions.InteractionExists(filter.interactionID, ref exists, ierror, context))
							return false;
						if (!exists)
							return ierror.UserError(context, "Invalid interaction ID specified.");
						if (!tenant.interactions.LookForInteraction(filter.interactionID, ref interaction, ierror, context))
							return false;
						segmentIDs.Add(interaction.segmentID);
					}
					else
					{
						// Look at all segments
						if (!context.tenant.segments.SegmentIDsSorted(ref segmentIDs, ierror, context))
							return false;
					}
					
					// Get each of the segment's response IDs and filter it
					List<string> responseIDs = new List<string>();
					// Matches are appended segment by segment, so the final list is grouped by
					// segment in the order of segmentIDs, and sorted within each segment.
					foreach (string currentSegmentID in segmentIDs)
					{
						// Get the IDs
						List<string> currentResponseIDs = new List<string>();
						if (!context.tenant.autoResponses.AutoResponsesIDSorted(currentSegmentID, ref currentResponseIDs, ierror, context))
							return false;
						foreach (string currentResponseID in currentResponseIDs)
						{
							// Get the details that we need for the filter
							Shared.iService.Objects.AutoResponse response = null;
							// Every candidate response is loaded in full, even when no list or
							// forward filter is set, because the filters below need its list names
							// and body.
							if (!context.tenant.autoResponses.LoadAutoResponse(currentResponseID, ref response, ierror, context))
								return false;
							
							// Filter by list name
							if (filter.listNames.Count > 0 && !IsInOneList(response, filter.listNames))
								continue;

							// Filter by external forward
							if (filter.onlyForwardExternal)
							{
								// Evaluate the message to see if it has external forward
								FormMaker.FoundVariables found = new FormMaker.FoundVariables();
								// The FoundVariables object is placed in the scope before
								// evaluation, and after evaluation only its foundForwardExternal
								// flag is read; the rendered text in dummyResult is discarded.
								scope.SetLocal(null, found);
								string dummyResult = "";
								// A failed evaluation of any one body ends the whole search with
								// false instead of skipping that response.
								if (!FormMaker.Evaluate(response.bodyHtml, ref dummyResult, scope, ierror, context))
									return false;
								
								// If we didn't find it, skip this one
								if (!found.foundForwardExternal)
									continue;
							}
							
							// Add it to our list of found IDs
							responseIDs.Add(currentResponseID);
						}
					}
					
					// Construct the result
					if (!Shared.iService.Objects.AutoResponses.AutoResponsesList.AutoResponseList(responseIDs, result.responses, ierror, context))
						return false;
					
					// Return success
					return true;
				}
				catch (Exception e)
				{
					return ierror.ExceptionError(context, e);
				}
			}
			
			/// <summary>
			/// Matches if the response belongs to at least one of the requested lists; for example
			/// a filter of ["A", "B"] keeps a response whose lists are ["B"]. An empty filter list
			/// is skipped by the caller before this is reached.
			/// </summary>
			private bool IsInOneList(Shared.iService.Objects.AutoResponse response, List<string> listNames)
			{
				// Go through the specified lists
				foreach (string listName in listNames)
					if (response.listNames.Has(listName))
						return true;
				return false;
			}

			/// <summary>
			/// Requires every variable to appear in the body wrapped in dollar signs, so ["name"]
			/// looks for "$name$"; an empty body fails as soon as one variable is asked for, and an
			/// empty variable list returns true.
			/// </summary>
			private bool HasAllVariables(Shared.iService.Objects.AutoResponse response, List<string> variables)
			{
				// Go through the specified variables
				foreach (string variable in variables)
					if (Compare.Empty(response.bodyHtml) || (response.bodyHtml.IndexOf("$" + variable + "$") == -1))
						return false;
				return true;
			}
		}
		
		/// <summary>
		/// Returns the editable fields of one auto response, the same shape AutoResponsesModify
		/// accepts back.
		/// </summary>
		public class AutoResponsesGetByIDResult : ServiceResultImpl<Shared.iService.Objects.AutoResponses.AutoResponsesGetByIDResult>
		{
			private static string nameAutoResponsesGetByIDWork = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.AutoResponses.AutoResponses.AutoResponsesGetByIDResult:AutoResponsesGetByIDWork");

			public bool AutoResponsesGetByIDWork(string responseID,
				Helper<AutoResponsesGetByIDResult, AutoResponses> webService, Shared.IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameAutoResponsesGetByIDWork);
				try
				{
					// ACCESS RIGHTS: Must have the tabs
					if (!Shared.iService.Objects.AccessRights.VerifyAllAccessRights(accessRights, ierror, context,
						tenant.accessRights.rightTabTopAdminTools,
						tenant.accessRights.rightTabAdminSegments,
						tenant.accessRights.rightTabSegmentsAutoResponses))
						return false;
					if (ierror.HaveUserError())
						return true;
					
					// Get inputs
					responseID = String.NotNull(responseID).Trim();

					// Validate input
					Shared.iService.Objects.AutoResponse response = null;
					// This overload also hands back the loaded response, so its segmentID can be
					// checked for admin rights without a second lookup.
					if (!Shared.iService.Objects.AutoResponses.ValidateAutoResponseID(responseID, false, ref response, ierror, context))
						return false;
					if (ierror.HaveUserError())
						return true;
					
					// ACCESS RIGHTS: Must have admin rights to the segment
					if (!AccessControl.AccessControlHelper.CanAdminSegment(callingAgent, response.segmentID, ierror, context))
						return false;
					if (ierror.HaveUserError())
						return true;

					// Set results
					result.name = response.name;
					result.description = response.description;
					result.subject = response.subject;
					result.bodyHtml = response.bodyHtml;
					result.noReply = response.noReply;
					// List names are copied one by one from the response's collection into the
					// result's own list, so the result does not hold the response's collection
					// itself.
					foreach (string currentListName in response.listNames.Values)
						result.listNames.Add(currentListName);
					
					// Return success
					return true;
				}
				catch (Exception e)
				{
					return ierror.ExceptionError(context, e);
				}
			}
		}

		/// <summary>
		/// Applies a rename, list name changes and content changes to an existing response, in that
		/// order, after all checks have passed.
		/// </summary>
		public class AutoResponsesModifyResult : ServiceResultImpl<BoolWithErrorsResult>
		{
			private static string nameAutoResponsesModifyWork = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.AutoResponses.AutoResponses.AutoResponsesModifyResult:AutoResponsesModifyWork");

			public bool AutoResponsesModifyWork(string responseID, Shared.iService.Objects.AutoResponses.AutoResponsesGetByIDResult details,
				Helper<AutoResponsesModifyResult, AutoResponses> webService, Shared.IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameAutoResponsesModifyWork);
				try
				{
					// ACCESS RIGHTS: Must have the tabs
					if (!Shared.iService.Objects.AccessRights.VerifyAllAccessRights(accessRights, ierror, context,
						tenant.accessRights.rightTabTopAdminTools,
						tenant.accessRights.rightTabAdminSegments,
						tenant.accessRights.rightTabSegmentsAutoResponses))
						return false;
					if (ierror.HaveUserError())
						return true;
					
					// Get inputs
					responseID = String.NotNull(responseID).Trim();
					// Description, subject and body are made non-null but not trimmed; only the
					// name is trimmed, so "  Thanks  " is stored as "Thanks".
					details = Sample.Pointer.KeepNotNull(details);
					details.name = String.NotNull(details.name).Trim();
					details.description = String.NotNull(details.description);
					details.subject = String.NotNull(details.subject);
					details.bodyHtml = String.NotNull(details.bodyHtml);
					// Normalizing to "\n" first keeps existing CRLF pairs from doubling:
					// "a\r\nb\nc" becomes "a\nb\nc" and then "a\r\nb\r\nc", whereas replacing "\n"
					// directly would turn "\r\n" into "\r\r\n".
					details.bodyHtml = details.bodyHtml.Replace("\r\n", "\n").Replace("\n", "\r\n");

					// Validate input
					Shared.iService.Objects.AutoResponse response = null;
					if (!Shared.iService.Objects.AutoResponses.ValidateAutoResponseID(responseID, false, ref response, ierror, context))
						return false;
					if (ierror.HaveUserError())
						return true;
					// Because the name was trimmed, a name of only spaces is rejected here as
					// blank.
					if (details.name == "")
						return ierror.UserError(context, "Auto response name can not be blank.");

					// ACCESS RIGHTS: Must have admin rights to the segment
					if (!AccessControl.AccessControlHelper.CanAdminSegment(callingAgent, response.segmentID, ierror, context))
						return false;
					if (ierror.HaveUserError())
						return true;

					#region List name modification setup
					// Setup the modification helpers
					ModifyIDList.AddItem addListName = delegate(string value)
					{
						return response.AddListName(value, ierror, context);
					};
					ModifyIDList.RemoveItem removeListName = delegate(string value)
					{
						return response.RemoveListName(value, ierror, context);
					};
					// The add and remove delegates capture response, ierror and context, so the
					// helper applies list changes straight to the loaded response when Commit
					// runs.
					ModifyIDList.Helper listNamesHelper = new ModifyIDList.Helper("response list name", response.listNames, null, addListName, removeListName);
					
					// Validate input
					if (!listNamesHelper.Validate(details.listNames, ierror, context))
						return false;
					if (ierror.HaveUserError())
						return true;
					#endregion
					
					// Verify uniqueness of the name
					if (response.name.CompareTo(details.name) != 0)
					{
						if (!Shared.iService.Objects.AutoResponses.ValidateUniqueName(response.segmentID, details.name, response.responseID, ierror, context))
							return false;
						if (ierror.HaveUserError())
							return true;
						// Every check, the list name validation included, has passed before this
						// rename, which is the first change made; the list commit and content
						// change follow it.
						if (!response.Rename(details.name, ierror, context))
							return false;
					}
					
					// List modification
					if (!listNamesHelper.Commit(ierror, context))
						return false;

					// Make the change
					if (!response.Modify(details.description, details.subject, details.bodyHtml, details.noReply, ierror, context))
						return false;
					
					// Return success
					result.success = true;
					return true;
				}
				catch (Exception e)
				{
					return ierror.ExceptionError(context, e);
				}
			}
		}
		
		/// <summary>
		/// Creates a new, otherwise empty auto response with the given name in a segment, after the
		/// same rights and input checks as the other write paths.
		/// </summary>
		private class AutoResponsesAddResult : ServiceResultImpl<BoolWithErrorsResult>
		{
			private static string nameAutoResponsesAddWork = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.AutoResponses.AutoResponses.AutoResponsesAddResult:AutoResponsesAddWork");

			public bool AutoResponsesAddWork(string responseName, string segmentID,
				Helper<AutoResponsesAddResult, AutoResponses> webService, Shared.IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameAutoResponsesAddWork);
				try
				{
					// ACCESS RIGHTS: Must have the tabs
					if (!Shared.iService.Objects.AccessRights.VerifyAllAccessRights(accessRights, ierror, context,
						tenant.accessRights.rightTabTopAdminTools,
						tenant.accessRights.rightTabAdminSegments,
						tenant.accessRights.rightTabSegmentsAutoResponses))
						return false;
					if (ierror.HaveUserError())
						return true;
					
					// Get inputs
					responseName = String.NotNull(responseName).Trim();
					// The name check comes before segment validation, so a blank name is reported
					// even when the segment ID is also bad.
					segmentID = String.NotNull(segmentID).Trim();
					
					// Validate input
					if (responseName == "")
						return ierror.UserError(context, "Auto response name can not be blank.");

					// Validate inputs
					if (!Shared.iService.Objects.Segments.ValidateSegmentID(segmentID, false, ierror, context))
						return false;
					if (ierror.HaveUserError())
						return true;

					// ACCESS RIGHTS: Must have admin rights to the segment
					if (!AccessControl.AccessControlHelper.CanAdminSegment(callingAgent, segmentID, ierror, context))
						return false;
					if (ierror.HaveUserError())
						return true;

					// Verify uniqueness of the name
					if (!Shared.iService.Objects.AutoResponses.ValidateUniqueName(segmentID, responseName, null, ierror, context))
						return false;
					// Uniqueness is checked only within the target segment, and no existing ID is
					// passed since the response does not exist yet.
					if (ierror.HaveUserError())
						return true;

					// Create the response
					Shared.iService.Objects.AutoResponse response = null;
					// CreateAutoResponse fills response through the ref parameter, and its
					// responseID is what the caller gets back.
					if (!context.tenant.autoResponses.CreateAutoResponse(segmentID, responseName, ref response, ierror, context))
						return false;

					// Return success
					result.success = true;
					// The result object carries both the success flag and the new response's ID.
					result.result = response.responseID;
					return true;
				}
				catch (Exception e)
				{
					return ierror.ExceptionError(context, e);
				}
			}
		}
		
		/// <summary>
		/// Gathers everything that refers to an auto response, namely alerts, topics, segments and
		/// websites, so a client can show the impact before confirming a delete.
		/// </summary>
		public class AutoResponsesDeleteEffectResult : ServiceResultImpl<Shared.iService.Objects.AutoResponses.AutoResponsesDeleteEffectResult>
		{
			private static string nameAutoResponsesDeleteEffectWork = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.AutoResponses.AutoResponses.AutoResponsesDeleteEffectResult:AutoResponsesDeleteEffectWork");

			public bool AutoResponsesDeleteEffectWork(string responseID,
				Helper<AutoResponsesDeleteEffectResult, AutoResponses> webService, Shared.IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameAutoResponsesDeleteEffectWork);
				try
				{
					// ACCESS RIGHTS: Must have the tabs
					if (!Shared.iService.Objects.AccessRights.VerifyAllAccessRights(accessRights, ierror, context,
						tenant.accessRights.rightTabTopAdminTools,
						tenant.accessRights.rightTabAdminSegments,
						tenant.accessRights.rightTabSegmentsAutoResponses))
						return false;
					if (ierror.HaveUserError())
						return true;
					
					// Get inputs
					responseID = String.NotNull(responseID).Trim();
					
					// Validate input
					if (!Shared.iService.Objects.AutoResponses.ValidateAutoResponseID(responseID, false, ierror, context))
						return false;
					if (ierror.HaveUserError())
						return true;
					
					// ACCESS RIGHTS: Must have admin rights to the segment
					string autoResponseSegmentID = null;
					// The ID validation overload used here returns no response object, so the
					// owning segment is fetched separately for the admin check.
					if (!context.tenant.autoResponses.GetAutoResponseSegmentID(responseID, ref autoResponseSegmentID, ierror, context))
						return false;
					if (!AccessControl.AccessControlHelper.CanAdminSegment(callingAgent, autoResponseSegmentID, ierror, context))
						return false;
					if (ierror.HaveUserError())
						return true;

					// Get the effects
					Shared.iService.Objects.Alert.List alerts = new Shared.iService.Objects.Alert.List();
					// Alerts are listed in detail because the confirm step refuses to delete while
					// any alert still references the response.
					if (!tenant.alerts.ThatReferenceAutoResponse(responseID, alerts, ierror, context))
						return false;
					// Each alert is refreshed through the connection before being copied into the
					// result, so the entries reflect current data.
					foreach (Shared.iService.Objects.Alert alert in alerts.Values)
					{
						// Make sure the object is up-to-date
						if (!context.connection.CheckRefresh(ierror, context, alert))
							return false;
						
						// Add it
						Alerts.Alerts.AddAlertEntry(alert, result.alerts);
					}
					
					// Get the effected objects
					Sample.StringSet topicIDs = new Sample.StringSet();
					// For topics, segments and websites only the IDs are collected in a string
					// set, then expanded into summary lists for the result.
					if (!tenant.topics.ThatReferenceAutoResponse(responseID, topicIDs, ierror, context))
						return false;
					if (!Shared.iService.Objects.Topics.TopicsList.TopicList(topicIDs.Values, result.topics, ierror, context))
						return false;
					
					Sample.StringSet segmentIDs = new Sample.StringSet();
					if (!tenant.segments.ThatReferenceAutoResponse(responseID, segmentIDs, ierror, context))
						return false;
					if (!Shared.iService.Objects.Segments.SegmentsList.SegmentList(segmentIDs.Values, result.segments, ierror, context))
						return false;
					
					Sample.StringSet websiteIDs = new Sample.StringSet();
					if (!tenant.websites.ThatReferenceAutoResponse(responseID, websiteIDs, ierror, context))
						return false;
					if (!Shared.iService.Objects.Websites.WebsitesList.WebsiteList(websiteIDs.Values, result.websites, ierror, context))
						return false;
					
					// Return success
					return true;
				}
				catch (Exception e)
				{
					return ierror.ExceptionError(context, e);
				}
			}
		}
		
		/// <summary>
		/// Deletes an auto response after clearing every topic, segment and website reference to
		/// it; any alert reference blocks the delete.
		/// </summary>
		private class AutoResponsesDeleteConfirmResult : ServiceResultImpl<BoolWithErrorsResult>
		{
			private static string nameAutoResponsesDeleteConfirmWork = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.AutoResponses.AutoResponses.AutoResponsesDeleteConfirmResult:AutoResponsesDeleteConfirmWork");

			public bool AutoResponsesDeleteConfirmWork(string responseID,
				Helper<AutoResponsesDeleteConfirmResult, AutoResponses> webService, Shared.IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameAutoResponsesDeleteConfirmWork);
				try
				{
					// ACCESS RIGHTS: Must have the tabs
					if (!Shared.iService.Objects.AccessRights.VerifyAllAccessRights(accessRights, ierror, context,
						tenant.accessRights.rightTabTopAdminTools,
						tenant.accessRights.rightTabAdminSegments,
						tenant.accessRights.rightTabSegmentsAutoResponses))
						return false;
					if (ierror.HaveUserError())
						return true;
					
					// Get inputs
					responseID = String.NotNull(responseID).Trim();
					
					// Validate input
					if (!Shared.iService.Objects.AutoResponses.ValidateAutoResponseID(responseID, false, ierror, context))
						return false;
					if (ierror.HaveUserError())
						return true;

					// ACCESS RIGHTS: Must have admin rights to the segment
					string autoResponseSegmentID = null;
					if (!context.tenant.autoResponses.GetAutoResponseSegmentID(responseID, ref autoResponseSegmentID, ierror, context))
						return false;
					if (!AccessControl.AccessControlHelper.CanAdminSegment(callingAgent, autoResponseSegmentID, ierror, context))
						return false;
					if (ierror.HaveUserError())
						return true;

					#region Check for effects
					// Check for effects
					Shared.iService.Objects.Alert.List alerts = new Shared.iService.Objects.Alert.List();
					if (!tenant.alerts.ThatReferenceAutoResponse(responseID, alerts, ierror, context))
						return false;
					// Alerts are not changed automatically, so even one referencing alert stops
					// the delete with a user error before anything is modified.
					if (alerts.Count > 0)
						return ierror.UserError(context, "All alerts using the auto response must be manually changed.");
					#endregion

					#region Perform effects
					// Cut around in the topics
					Sample.StringSet topicIDs = new Sample.StringSet();
					if (!tenant.topics.ThatReferenceAutoResponse(responseID, topicIDs, ierror, context))
						return false;
					// A topic can reference the response as its auto response, its agent notify
					// response, or both; each matching slot is cleared with a separate Modify call
					// that sets the ID to null and the matching never flag to false, and passes
					// every other field back as loaded.
					foreach (string topicID in topicIDs.Values)
					{
						// Load the topic
						Shared.iService.Objects.Topic topic = null;
						if (!context.tenant.topics.LoadTopic(topicID, ref topic, ierror, context))
							return false;

						// Make changes
						if (CompareID.SameID(topic.autoResponseID, responseID))
							if (!topic.Modify(topic.name, null, false, topic.agentNotifyID, topic.neverAgentNotify, topic.aaqFilterID, topic.isDeleted, topic.isPublic, topic.serviceLevelID, ierror, context))
								return false;
						if (CompareID.SameID(topic.agentNotifyID, responseID))
							if (!topic.Modify(topic.name, topic.autoResponseID, topic.neverAutoResponse, null, false, topic.aaqFilterID, topic.isDeleted, topic.isPublic, topic.serviceLevelID, ierror, context))
								return false;
					}

					// Cut around in the segments
					Sample.StringSet segmentIDs = new Sample.StringSet();
					if (!tenant.segments.ThatReferenceAutoResponse(responseID, segmentIDs, ierror, context))
						return false;
					// Each of the four default response slots is compared and cleared on its own,
					// so a segment that uses the response in two slots gets two separate setter
					// calls.
					foreach (string segmentID in segmentIDs.Values)
					{
						// Load the segment
						Shared.iService.Objects.Segment segment = null;
						if (!context.tenant.segments.LoadSegment(segmentID, ref segment, ierror, context))
							return false;
						
						// Make changes
						if (CompareID.SameID(segment.defaultResponseIDAcknowledgment, responseID))
							if (!segment.SetDefaultAcknowledge(null, ierror, context))
								return false;
						if (CompareID.SameID(segment.defaultResponseIDAgentNotify, responseID))
							if (!segment.SetDefaultAgentNotify(null, ierror, context))
								return false;
						if (CompareID.SameID(segment.defaultResponseIDArticleNotify, responseID))
							if (!segment.SetDefaultArticleNotify(null, ierror, context))
								return false;
						if (CompareID.SameID(segment.defaultResponseIDContactCreation, responseID))
							if (!segment.SetDefaultContactCreation(null, ierror, context))
								return false;
					}

					// Cut around in the websites
					Sample.StringSet websiteIDs = new Sample.StringSet();
					if (!tenant.websites.ThatReferenceAutoResponse(responseID, websiteIDs, ierror, context))
						return false;
					// Every website returned by the reference lookup is rewritten with the
					// argument after resetMailboxID set to null and all other settings passed back
					// unchanged; the response itself is deleted only after all topic, segment and
					// website updates have succeeded.
					foreach (string websiteID in websiteIDs.Values)
					{
						// Load the website
						Shared.iService.Objects.Website website = null;
						if (!context.tenant.websites.LoadWebsite(websiteID, ref website, ierror, context))
							return false;
						
						// Make changes
						if (!website.ModifyWebsite(website.name, website.style, website.alsoUseDefaultCSS, website.resetMailboxID,
							null, website.rootUrl, website.spamPolicyUrl, website.placeholders, ierror, context))
							return false;
					}

					// Cut around with the delete
					if (!context.tenant.autoResponses.Delete(responseID, ierror, context))
						return false;
					#endregion
					
					// Return success
					result.success = true;
					return true;
				}
				catch (Exception e)
				{
					return ierror.ExceptionError(context, e);
				}
			}
		}		
	}
}
