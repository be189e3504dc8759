/*
 * Serves the additional-detail lists over the web service: it lists every detail, reads one
 * detail's name and values, and adds or modifies a detail. Each public method makes a root
 * profiler Context and builds a WebServiceHelper from this object's stored session, domain and
 * address. It passes a nested result class's work method and SessionManager.VerifySession to
 * WebServiceFunction, then returns the result object that the work method filled. Every work
 * method checks both admin rights first and turns exceptions into errors through ExceptionError.
 * Add and modify share a single work method, and a null detail ID selects the add path.
 */
using System.Collections.Generic;
using SolriVan.Shared;
using SolriVan.Shared.iService.Objects;
using SolriVan.Shared.iService.Objects.ActionSteps;
using Sample;
using static SolriVan.Shared.iService.Objects.Lists;

namespace SolriVan.iService.WebService.Services.AdditionalDetails
{
	using AccessRights = SolriVan.Shared.iService.Objects.AccessRights;
	/// <summary>
	/// Service object for the additional details lists. It follows the same helper and session
	/// pattern as the skill service; changes go through the list admin action step.
	/// </summary>
	public class AdditionalDetails : IAdditionalDetails
	{
		/// <summary>
		/// These four constructor values are handed unchanged to each WebServiceHelper, so every
		/// call runs against the same session, domain, address and log file.
		/// </summary>
		private string domainURL;
		private ISessionOwner sessionID;
		private string ipAddress;
		private string logFileName;

		public AdditionalDetails(string domainURL, ISessionOwner sessionID, string ipAddress, string logFileName)
		{
			this.domainURL = domainURL;
			this.sessionID = sessionID;
			this.ipAddress = ipAddress;
			this.logFileName = logFileName;
		}

		/// <summary>
		/// The profiler ID is computed once per class from a fixed name. Each work method later
		/// chains its own Context under the caller's context.
		/// </summary>
		private static string nameAdditionalDetailsGetAll = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.AdditionalDetails.AdditionalDetails:AdditionalDetailsGetAll");

		public class AdditionalDetailsGetAllWorkResult : ServiceResultImpl<AdditionalDetailsGetAllResult>
		{
			private static string nameAdditionalDetailsGetAllWork = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.AdditionalDetails.AdditionalDetails.AdditionalDetailsGetAllWorkResult:AdditionalDetailsGetAllWork");
			public bool AdditionalDetailsGetAllWork(HelperBase<AdditionalDetailsGetAllWorkResult, AdditionalDetails> webService, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameAdditionalDetailsGetAllWork);
				try
				{
					// Both the top admin tools right and the admin lists right are required before
					// any list data is read.
					if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, context, tenant.accessRights.rightTabTopAdminTools, tenant.accessRights.rightTabAdminLists))
						return false;
					// A user error at this point ends the work with true, so the error travels
					// back in the result instead of the call failing. A check that itself fails
					// returns false.
					if (ierror.HaveUserError())
						return true;

					// Sorted by name, ignoring case.
					List<string> listIDs = null;
					if (!tenant.lists.DetailIDsSorted(ref listIDs, ierror, context))
						return false;
					// DetailList turns the sorted IDs into entries in result.details, and its
					// return value becomes the outcome of the work.
					return AdditionalDetailsList.DetailList(listIDs, result.details, ierror, context);
				}
				catch (System.Exception exception)
				{
					return ierror.ExceptionError(context, exception);
				}
			}
		}

		/// <summary>
		/// Lists all additional details.
		/// </summary>
		public AdditionalDetailsGetAllResult AdditionalDetailsGetAll()
		{
			// A null parent makes this Context the root of the profiling chain for this request.
			Context context = new Context(null, ref nameAdditionalDetailsGetAll);
			var helper = new WebServiceHelper<AdditionalDetailsGetAllWorkResult, AdditionalDetails>(this, sessionID, domainURL, ipAddress);
			// The helper owns the result object, so the method returns helper.result.result after
			// the work has written into it.
			helper.WebServiceFunction(helper.result.AdditionalDetailsGetAllWork, SessionManager.VerifySession, logFileName, context);
			return helper.result.result;
		}

		private static string nameAdditionalDetailsGetByID = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.AdditionalDetails.AdditionalDetails:AdditionalDetailsGetByID");

		public class AdditionalDetailsGetByIDWorkResult : ServiceResultImpl<AdditionalDetailsGetByIDResult>
		{
			private static string nameAdditionalDetailsGetByIDWork = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.AdditionalDetails.AdditionalDetails.AdditionalDetailsGetByIDWorkResult:AdditionalDetailsGetByIDWork");
			public bool AdditionalDetailsGetByIDWork(string detailID, Helper<AdditionalDetailsGetByIDWorkResult, AdditionalDetails> webService, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameAdditionalDetailsGetByIDWork);
				try
				{
					if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, context, tenant.accessRights.rightTabTopAdminTools, tenant.accessRights.rightTabAdminLists))
						return false;
					if (ierror.HaveUserError())
						return true;

					AdditionalDetail detail = null;
					// KeepNotNull keeps Trim from throwing on a null ID, so a missing ID goes
					// through validation like any other input.
					if (!ValidateDetailID(Pointer.KeepNotNull(detailID).Trim(), false, ref detail, ierror, context))
						return false;
					// Validation can record a user error, for example for an unknown ID, while
					// still returning true. The detail must not be read in that case.
					if (ierror.HaveUserError())
						return true;

					result.name = detail.name;
					// The values are appended in sorted order to whatever list the result was
					// built with.
					result.values.AddRange(detail.values.ItemsSorted());
					return true;
				}
				catch (System.Exception exception)
				{
					return ierror.ExceptionError(context, exception);
				}
			}
		}

		/// <summary>
		/// Gets the name and the sorted values of one additional detail.
		/// </summary>
		public AdditionalDetailsGetByIDResult AdditionalDetailsGetByID(string detailID)
		{
			Context context = new Context(null, ref nameAdditionalDetailsGetByID);
			var helper = new WebServiceHelper<AdditionalDetailsGetByIDWorkResult, AdditionalDetails, string>(this, sessionID, domainURL, ipAddress);
			helper.WebServiceFunction(helper.result.AdditionalDetailsGetByIDWork, SessionManager.VerifySession, logFileName, context, detailID);
			return helper.result.result;
		}

		private static string nameAdditionalDetailsAdd = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.AdditionalDetails.AdditionalDetails:AdditionalDetailsAdd");
		private static string nameAdditionalDetailsModify = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.AdditionalDetails.AdditionalDetails:AdditionalDetailsModify");

		public class AdditionalDetailsChangeResult : ServiceResultImpl<BoolWithErrorsResult>
		{
			private static string nameAdditionalDetailsChangeWork = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.AdditionalDetails.AdditionalDetails.AdditionalDetailsChangeResult:AdditionalDetailsChangeWork");
			/// <summary>
			/// A null detailID adds a new detail; otherwise the detail is modified. The list admin
			/// step checks the rights, the name and the values.
			/// </summary>
			public bool AdditionalDetailsChangeWork(string detailID, AdditionalDetailsGetByIDResult details, Helper<AdditionalDetailsChangeResult, AdditionalDetails> webService, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameAdditionalDetailsChangeWork);
				try
				{
					// These lines normalise the input so that a null body, name or value list
					// cannot throw further down. The name is also trimmed before the step sees it.
					details = Pointer.KeepNotNull(details);
					details.name = Pointer.KeepNotNull(details.name).Trim();
					details.values = Pointer.KeepNotNull(details.values);

					AdminLists step = new AdminLists();
					step.resultName = "detailID";
					// A null ID calls ListsAdd. Any other ID is trimmed and passed to ListsModify
					// with the same details.
					if (detailID == null ? !step.ListsAdd(scope, details, ierror, context) : !step.ListsModify(scope, detailID.Trim(), details, ierror, context))
						return false;
					if (ierror.HaveUserError())
						return true;

					result.success = true;
					// For an add, the result is the ID that the step created. For a modify, it is
					// the caller's ID trimmed, so " 17 " comes back as "17".
					result.result = detailID == null ? scope.MakeValue<StringTable<string>>("results")["detailID"] : detailID.Trim();
					return true;
				}
				catch (System.Exception exception)
				{
					return ierror.ExceptionError(context, exception);
				}
			}
		}

		/// <summary>
		/// Adds a new, empty additional detail; the new ID is returned in result.
		/// </summary>
		public BoolWithErrorsResult AdditionalDetailsAdd(string detailName)
		{
			Context context = new Context(null, ref nameAdditionalDetailsAdd);
			// Only the name is set here, so the work method replaces any null value list with a
			// non-null one.
			AdditionalDetailsGetByIDResult details = new AdditionalDetailsGetByIDResult();
			details.name = detailName;
			var helper = new WebServiceHelper<AdditionalDetailsChangeResult, AdditionalDetails, string, AdditionalDetailsGetByIDResult>(this, sessionID, domainURL, ipAddress);
			// The explicit null detail ID is what sends this call down the add branch.
			helper.WebServiceFunction(helper.result.AdditionalDetailsChangeWork, SessionManager.VerifySession, logFileName, context, null, details);
			return helper.result.result;
		}

		/// <summary>
		/// Renames an additional detail and sets its values.
		/// </summary>
		public BoolWithErrorsResult AdditionalDetailsModify(string detailID, AdditionalDetailsGetByIDResult details)
		{
			Context context = new Context(null, ref nameAdditionalDetailsModify);
			var helper = new WebServiceHelper<AdditionalDetailsChangeResult, AdditionalDetails, string, AdditionalDetailsGetByIDResult>(this, sessionID, domainURL, ipAddress);
			// KeepNotNull stops a null ID from turning this modify call into an add, because the
			// shared work method treats null as add.
			helper.WebServiceFunction(helper.result.AdditionalDetailsChangeWork, SessionManager.VerifySession, logFileName, context, Pointer.KeepNotNull(detailID), details);
			return helper.result.result;
		}
	}
}
