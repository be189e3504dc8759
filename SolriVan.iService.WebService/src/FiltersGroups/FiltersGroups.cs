/*
 * Exposes filter-group administration as five service operations. Each public method builds a root
 * Context, wraps a nested result class in a WebServiceHelper, and hands its work method and
 * SessionManager.VerifySession to WebServiceFunction. It then returns the helper's result.result
 * payload. Every work method runs in the same order: check the three admin access rights, trim the
 * inputs, validate the segment or filter ID, confirm the caller can administer that segment, then
 * read or change the tenant's filter store. A false return from any check is passed straight up,
 * and a user error recorded in ierror ends the work early with true.
 */
using SolriVan.Shared;
using SolriVan.Shared.iService.Objects;

namespace SolriVan.iService.WebService.Services.FiltersGroups
{
	using System.Web.Services;
	using System.Web.Services.Protocols;
	using System.Xml.Serialization;
	using System.Collections.Generic;


	/// <summary>
	/// XML Web service for filter group administration functions.
	/// </summary>
	public class FiltersGroups : IFiltersGroups
	{
		/// <summary>
		/// Per-request values set once by the constructor and handed to every WebServiceHelper that
		/// this instance creates.
		/// </summary>
		private string domainURL;

		private ISessionOwner sessionID;

		private string ipAddress;

		private string logFileName;

		/// <summary>
		/// These static names are passed by ref to each root Context, so all instances share them.
		/// </summary>
		private static string nameFiltersGroupsGetAll;

		private static string nameFiltersGroupsGetAllChildren;

		private static string nameFiltersGroupsGetByID;

		private static string nameFiltersGroupsModify;

		private static string nameFiltersGroupsAdd;

		public FiltersGroups(string domainURL, ISessionOwner sessionID, string ipAddress, string logFileName)
		{
			this.domainURL = domainURL;
			this.sessionID = sessionID;
			this.ipAddress = ipAddress;
			this.logFileName = logFileName;
		}

		/// <summary>
		/// Returns a list of the IDs and names of all filter groups (top-level only) available to this agent.
		/// </summary>
		public SolriVan.iService.WebService.Services.FiltersGroups.FiltersGroupsGetAllResult FiltersGroupsGetAll(string segmentID)
		{
			// A null parent makes this the root of the call chain. The work method builds a child
			// Context under it.
			Context caller_ = new Context(null, ref nameFiltersGroupsGetAll);
			WebServiceHelper<FiltersGroupsGetAllResult, SolriVan.iService.WebService.Services.FiltersGroups.FiltersGroups, string> webService = new WebServiceHelper<FiltersGroupsGetAllResult, SolriVan.iService.WebService.Services.FiltersGroups.FiltersGroups, string>(this, sessionID, domainURL, ipAddress);
			// The trailing segmentID lines up with the first parameter of FiltersGroupsGetAllWork.
			webService.WebServiceFunction(webService.result.FiltersGroupsGetAllWork, SessionManager.VerifySession, logFileName, caller_, segmentID);
			// Returns only the payload inside the nested result object, not the result wrapper
			// itself.
			return webService.result.result;
		}

		/// <summary>
		/// Returns a list of the IDs and names of all filter groups available to this agent.
		/// </summary>
		public SolriVan.iService.WebService.Services.FiltersGroups.FiltersGroupsGetAllResult FiltersGroupsGetAllChildren(string segmentID)
		{
			// Unlike the top-level list, this passes no top-level flag to the sorted lookup.
			Context caller_ = new Context(null, ref nameFiltersGroupsGetAllChildren);
			// The helper is typed with FiltersGroupsGetAllChildrenResult, but that class also
			// derives from ServiceResultImpl of FiltersGroupsGetAllResult, so the returned payload
			// has the same shape as the top-level list.
			WebServiceHelper<FiltersGroupsGetAllChildrenResult, SolriVan.iService.WebService.Services.FiltersGroups.FiltersGroups, string> webService = new WebServiceHelper<FiltersGroupsGetAllChildrenResult, SolriVan.iService.WebService.Services.FiltersGroups.FiltersGroups, string>(this, sessionID, domainURL, ipAddress);
			webService.WebServiceFunction(webService.result.FiltersGroupsGetAllChildrenWork, SessionManager.VerifySession, logFileName, caller_, segmentID);
			return webService.result.result;
		}

		/// <summary>
		/// Returns information about the specified filter group.
		/// </summary>
		public SolriVan.iService.WebService.Services.FiltersGroups.FiltersGroupsGetByIDResult FiltersGroupsGetByID(string filterID)
		{
			Context caller_ = new Context(null, ref nameFiltersGroupsGetByID);
			WebServiceHelper<FiltersGroupsGetByIDResult, SolriVan.iService.WebService.Services.FiltersGroups.FiltersGroups, string> webService = new WebServiceHelper<FiltersGroupsGetByIDResult, SolriVan.iService.WebService.Services.FiltersGroups.FiltersGroups, string>(this, sessionID, domainURL, ipAddress);
			webService.WebServiceFunction(webService.result.FiltersGroupsGetByIDWork, SessionManager.VerifySession, logFileName, caller_, filterID);
			return webService.result.result;
		}

		/// <summary>
		/// Modifies the specified filter group.
		/// </summary>
		public BoolWithErrorsResult FiltersGroupsModify(string filterID, SolriVan.iService.WebService.Services.FiltersGroups.FiltersGroupsGetByIDResult details)
		{
			Context caller_ = new Context(null, ref nameFiltersGroupsModify);
			// This helper takes two argument types because the work method receives both the
			// filter ID and the details object.
			WebServiceHelper<FiltersGroupsModifyResult, SolriVan.iService.WebService.Services.FiltersGroups.FiltersGroups, string, SolriVan.iService.WebService.Services.FiltersGroups.FiltersGroupsGetByIDResult> webService = new WebServiceHelper<FiltersGroupsModifyResult, SolriVan.iService.WebService.Services.FiltersGroups.FiltersGroups, string, SolriVan.iService.WebService.Services.FiltersGroups.FiltersGroupsGetByIDResult>(this, sessionID, domainURL, ipAddress);
			webService.WebServiceFunction(webService.result.FiltersGroupsModifyWork, SessionManager.VerifySession, logFileName, caller_, filterID, details);
			return webService.result.result;
		}

		/// <summary>
		/// Adds a new filter group.
		/// </summary>
		public BoolWithErrorsResult FiltersGroupsAdd(string groupName, string segmentID)
		{
			Context caller_ = new Context(null, ref nameFiltersGroupsAdd);
			// On success, the returned BoolWithErrorsResult carries the new group's filter ID in
			// its result field.
			WebServiceHelper<FiltersGroupsAddResult, SolriVan.iService.WebService.Services.FiltersGroups.FiltersGroups, string, string> webService = new WebServiceHelper<FiltersGroupsAddResult, SolriVan.iService.WebService.Services.FiltersGroups.FiltersGroups, string, string>(this, sessionID, domainURL, ipAddress);
			webService.WebServiceFunction(webService.result.FiltersGroupsAddWork, SessionManager.VerifySession, logFileName, caller_, groupName, segmentID);
			return webService.result.result;
		}


		/// <summary>
		/// accessRights, tenant, callingAgent and result, which the work method uses, are inherited
		/// members rather than fields declared here.
		/// </summary>
		public class FiltersGroupsGetAllResult : ServiceResultImpl<SolriVan.iService.WebService.Services.FiltersGroups.FiltersGroupsGetAllResult>
		{
			private static string nameFiltersGroupsGetAllWork;

			public bool FiltersGroupsGetAllWork(string segmentID, Helper<SolriVan.iService.WebService.Services.FiltersGroups.FiltersGroups.FiltersGroupsGetAllResult, SolriVan.iService.WebService.Services.FiltersGroups.FiltersGroups> webService, IError ierror, Context caller)
			{
				Context caller_ = new Context(caller, ref nameFiltersGroupsGetAllWork);
				try
				{
					// The caller must hold the top admin tools, admin segments and segment filters
					// rights before anything is read.
					if (!(SolriVan.Shared.iService.Objects.AccessRights.VerifyAllAccessRights(accessRights, ierror, caller_, tenant.accessRights.rightTabTopAdminTools, tenant.accessRights.rightTabAdminSegments, tenant.accessRights.rightTabSegmentsFilters)))
					{
						return false;
					}
					if (ierror.HaveUserError())
					{
						return true;
					}
					// Trimming lets padded input such as " 7 " validate as "7".
					segmentID = String.NotNull(segmentID).Trim();
					if (!(SolriVan.Shared.iService.Objects.Segments.ValidateSegmentID(segmentID, false, ierror, caller_)))
					{
						return false;
					}
					if (ierror.HaveUserError())
					{
						return true;
					}
					// Rights alone are not enough: the calling agent must also be allowed to
					// administer this particular segment.
					if (!(AccessControlHelper.CanAdminSegment(callingAgent, segmentID, ierror, caller_)))
					{
						return false;
					}
					if (ierror.HaveUserError())
					{
						return true;
					}
					List<string> filters = new List<string>();
					// The true argument is the only difference from the children variant's call.
					if (!(caller_.tenant.filters.FiltersIDSorted(segmentID, true, ref filters, ierror, caller_)))
					{
						return false;
					}
					// Converts the sorted IDs into entries and appends them to result.groups,
					// keeping the sorted order.
					if (!(SolriVan.Shared.iService.Objects.Filters.FiltersGroupsList.FilterList(filters, result.groups, ierror, caller_)))
					{
						return false;
					}
					return true;
				}
				catch (System.Exception e)
				{
					// Any exception is turned into an error entry, and ExceptionError's value
					// becomes the work method's return.
					return ierror.ExceptionError(caller_, e);
				}
			}
		}



		public class FiltersGroupsGetAllChildrenResult : ServiceResultImpl<SolriVan.iService.WebService.Services.FiltersGroups.FiltersGroupsGetAllResult>
		{
			private static string nameFiltersGroupsGetAllChildrenWork;

			public bool FiltersGroupsGetAllChildrenWork(string segmentID, Helper<SolriVan.iService.WebService.Services.FiltersGroups.FiltersGroups.FiltersGroupsGetAllChildrenResult, SolriVan.iService.WebService.Services.FiltersGroups.FiltersGroups> webService, IError ierror, Context caller)
			{
				Context caller_ = new Context(caller, ref nameFiltersGroupsGetAllChildrenWork);
				try
				{
					if (!(SolriVan.Shared.iService.Objects.AccessRights.VerifyAllAccessRights(accessRights, ierror, caller_, tenant.accessRights.rightTabTopAdminTools, tenant.accessRights.rightTabAdminSegments, tenant.accessRights.rightTabSegmentsFilters)))
					{
						return false;
					}
					if (ierror.HaveUserError())
					{
						return true;
					}
					// Same checks as the top-level list.
					segmentID = String.NotNull(segmentID).Trim();
					if (!(SolriVan.Shared.iService.Objects.Segments.ValidateSegmentID(segmentID, false, ierror, caller_)))
					{
						return false;
					}
					if (ierror.HaveUserError())
					{
						return true;
					}
					if (!(AccessControlHelper.CanAdminSegment(callingAgent, segmentID, ierror, caller_)))
					{
						return false;
					}
					if (ierror.HaveUserError())
					{
						return true;
					}
					List<string> filters = new List<string>();
					// Uses the overload without the extra flag. The IDs then go through the same
					// conversion into result.groups.
					if (!(caller_.tenant.filters.FiltersIDSorted(segmentID, ref filters, ierror, caller_)))
					{
						return false;
					}
					if (!(SolriVan.Shared.iService.Objects.Filters.FiltersGroupsList.FilterList(filters, result.groups, ierror, caller_)))
					{
						return false;
					}
					return true;
				}
				catch (System.Exception e)
				{
					// Exceptions are reported the same way as in the top-level list.
					return ierror.ExceptionError(caller_, e);
				}
			}
		}



		public class FiltersGroupsGetByIDResult : ServiceResultImpl<SolriVan.iService.WebService.Services.FiltersGroups.FiltersGroupsGetByIDResult>
		{
			private static string nameFiltersGroupsGetByIDWork;

			public bool FiltersGroupsGetByIDWork(string filterID, Helper<SolriVan.iService.WebService.Services.FiltersGroups.FiltersGroups.FiltersGroupsGetByIDResult, SolriVan.iService.WebService.Services.FiltersGroups.FiltersGroups> webService, IError ierror, Context caller)
			{
				Context caller_ = new Context(caller, ref nameFiltersGroupsGetByIDWork);
				try
				{
					if (!(SolriVan.Shared.iService.Objects.AccessRights.VerifyAllAccessRights(accessRights, ierror, caller_, tenant.accessRights.rightTabTopAdminTools, tenant.accessRights.rightTabAdminSegments, tenant.accessRights.rightTabSegmentsFilters)))
					{
						return false;
					}
					if (ierror.HaveUserError())
					{
						return true;
					}
					filterID = String.NotNull(filterID).Trim();
					Filter filter = null;
					// On success, filter is filled by ref, and the code below relies on it being
					// set.
					if (!(SolriVan.Shared.iService.Objects.Filters.ValidateFilterID(filterID, false, ref filter, ierror, caller_)))
					{
						return false;
					}
					if (ierror.HaveUserError())
					{
						return true;
					}
					// Admin permission is checked against the segment the filter belongs to,
					// because this request carries no segment ID.
					if (!(AccessControlHelper.CanAdminSegment(callingAgent, filter.segmentID, ierror, caller_)))
					{
						return false;
					}
					if (ierror.HaveUserError())
					{
						return true;
					}
					// A filter that exists but is not a group gets the same message as an unknown
					// ID.
					if (!(filter.isGroup))
					{
						return ierror.UserError(caller_, "Invalid filter ID specified.");
					}
					result.name = filter.name;
					result.description = filter.description;
					result.runAllChildren = filter.runAllChildren;
					// Child IDs are copied one by one into the result's list, which starts empty,
					// so the output keeps the group's stored child order.
					foreach (string child in filter.childIDs)
					{
						result.filterIDs.Add(child);
					}
					return true;
				}
				catch (System.Exception e)
				{
					return ierror.ExceptionError(caller_, e);
				}
			}
		}



		public class FiltersGroupsModifyResult : ServiceResultImpl<BoolWithErrorsResult>
		{
			private static string nameFiltersGroupsModifyWork;

			public bool FiltersGroupsModifyWork(string filterID, SolriVan.iService.WebService.Services.FiltersGroups.FiltersGroupsGetByIDResult details, Helper<SolriVan.iService.WebService.Services.FiltersGroups.FiltersGroups.FiltersGroupsModifyResult, SolriVan.iService.WebService.Services.FiltersGroups.FiltersGroups> webService, IError ierror, Context caller)
			{
				Context caller_ = new Context(caller, ref nameFiltersGroupsModifyWork);
				try
				{
					if (!(SolriVan.Shared.iService.Objects.AccessRights.VerifyAllAccessRights(accessRights, ierror, caller_, tenant.accessRights.rightTabTopAdminTools, tenant.accessRights.rightTabAdminSegments, tenant.accessRights.rightTabSegmentsFilters)))
					{
						return false;
					}
					if (ierror.HaveUserError())
					{
						return true;
					}
					filterID = String.NotNull(filterID).Trim();
					// The details object is normalised before its fields are read below.
					details = Sample.Pointer.KeepNotNull(details);
					details.name = String.NotNull(details.name).Trim();
					details.description = String.NotNull(details.description);
					details.filterIDs = String.NotNull(details.filterIDs);
					// Line endings are turned into LF first and then every LF into CRLF. For
					// example, "a\r\nb\nc" becomes "a\r\nb\r\nc". Doing it in this order keeps an
					// existing CRLF from becoming "\r\r\n".
					details.description = details.description.Replace("\r\n", "\n").Replace("\n", "\r\n");
					// The name was trimmed above, so a name made only of spaces is also rejected
					// here.
					if (details.name == "")
					{
						return ierror.UserError(caller_, "Filter group name can not be blank.");
					}
					Filter filter = null;
					if (!(SolriVan.Shared.iService.Objects.Filters.ValidateFilterID(filterID, false, ref filter, ierror, caller_)))
					{
						return false;
					}
					if (ierror.HaveUserError())
					{
						return true;
					}
					if (!(AccessControlHelper.CanAdminSegment(callingAgent, filter.segmentID, ierror, caller_)))
					{
						return false;
					}
					if (ierror.HaveUserError())
					{
						return true;
					}
					if (!(filter.isGroup))
					{
						return ierror.UserError(caller_, "Filter ID {0} is not a group.", filterID);
					}
					// Collects the resolved IDs of validated children. The group is changed only
					// after every child has passed, so one bad child leaves the group untouched.
					List<string> filterIDs = new List<string>();
					foreach (string child in details.filterIDs)
					{
						Filter childFilter = null;
						if (!(caller_.tenant.filters.LookForFilter(child, ref childFilter, ierror, caller_)))
						{
							return false;
						}
						// The lookup can succeed yet find nothing. A null result means the ID
						// matches no filter.
						if (childFilter == null)
						{
							return ierror.UserError(caller_, "Specified child filter ID '{0}' is invalid.", child);
						}
						// Duplicates are detected on the resolved filterID, not the raw input
						// string, and the message reports the filter's name.
						if (filterIDs.Contains(childFilter.filterID))
						{
							return ierror.UserError(caller_, "Child filter '{0}' was specified more than once.", childFilter.name);
						}
						bool anywhereInTree = false;
						// anywhereInTree is set when the group being modified lies somewhere under
						// this child. For example, if B already contains group A, adding B to A is
						// rejected, which would otherwise form the cycle A to B to A.
						if (!(childFilter.Contains(filter, ref anywhereInTree, ierror, caller_)))
						{
							return false;
						}
						// The reference check covers a group listed as its own direct child.
						if (ReferenceEquals(childFilter, filter) || anywhereInTree)
						{
							return ierror.UserError(caller_, "Can not directly or indirectly add a filter as it's own child.");
						}
						filterIDs.Add(childFilter.filterID);
					}
					// Uniqueness is checked only when the name actually changes, so resubmitting
					// the current name does not collide with the group itself.
					if (!(Compare.Comp(filter.name, details.name)))
					{
						if (!(SolriVan.Shared.iService.Objects.Filters.ValidateUniqueName(filter.segmentID, details.name, null, ierror, caller_)))
						{
							return false;
						}
						if (ierror.HaveUserError())
						{
							return true;
						}
						if (!(filter.Rename(details.name, ierror, caller_)))
						{
							return false;
						}
					}
					// Only the description and runAllChildren come from the request here. The
					// other arguments are fixed values.
					if (!(filter.Modify(details.description, null, false, false, false, false, false, false, details.runAllChildren, ierror, caller_)))
					{
						return false;
					}
					// Hands over the validated children in request order, after any rename and the
					// modify have succeeded.
					if (!(filter.SetChildren(filterIDs, ierror, caller_)))
					{
						return false;
					}
					// success is set only after every step above has returned true.
					result.success = true;
					return true;
				}
				catch (System.Exception e)
				{
					return ierror.ExceptionError(caller_, e);
				}
			}
		}



		private class FiltersGroupsAddResult : ServiceResultImpl<BoolWithErrorsResult>
		{
			private static string nameFiltersGroupsAddWork;

			public bool FiltersGroupsAddWork(string groupName, string segmentID, Helper<SolriVan.iService.WebService.Services.FiltersGroups.FiltersGroups.FiltersGroupsAddResult, SolriVan.iService.WebService.Services.FiltersGroups.FiltersGroups> webService, IError ierror, Context caller)
			{
				Context caller_ = new Context(caller, ref nameFiltersGroupsAddWork);
				try
				{
					if (!(SolriVan.Shared.iService.Objects.AccessRights.VerifyAllAccessRights(accessRights, ierror, caller_, tenant.accessRights.rightTabTopAdminTools, tenant.accessRights.rightTabAdminSegments, tenant.accessRights.rightTabSegmentsFilters)))
					{
						return false;
					}
					if (ierror.HaveUserError())
					{
						return true;
					}
					groupName = String.NotNull(groupName).Trim();
					segmentID = String.NotNull(segmentID).Trim();
					// The blank-name check runs before any segment lookup, so an empty name fails
					// fast.
					if (groupName == "")
					{
						return ierror.UserError(caller_, "Filter name can not be blank.");
					}
					if (!(SolriVan.Shared.iService.Objects.Segments.ValidateSegmentID(segmentID, false, ierror, caller_)))
					{
						return false;
					}
					if (ierror.HaveUserError())
					{
						return true;
					}
					if (!(AccessControlHelper.CanAdminSegment(callingAgent, segmentID, ierror, caller_)))
					{
						return false;
					}
					if (ierror.HaveUserError())
					{
						return true;
					}
					// The new name must be unique within the target segment, checked after segment
					// access is confirmed.
					if (!(SolriVan.Shared.iService.Objects.Filters.ValidateUniqueName(segmentID, groupName, null, ierror, caller_)))
					{
						return false;
					}
					if (ierror.HaveUserError())
					{
						return true;
					}
					Filter newFilter = null;
					// On success, newFilter is filled by ref. Its filterID is returned to the
					// caller below.
					if (!(caller_.tenant.filters.CreateFilter(groupName, true, segmentID, ref newFilter, ierror, caller_)))
					{
						return false;
					}
					result.success = true;
					// The new group's ID is what a caller can later pass to the get and modify
					// operations.
					result.result = newFilter.filterID;
					return true;
				}
				catch (System.Exception e)
				{
					return ierror.ExceptionError(caller_, e);
				}
			}
		}
	}


}
