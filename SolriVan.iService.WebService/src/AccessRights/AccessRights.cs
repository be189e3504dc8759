/*
 * Lists every access right of the tenant, as ID and name pairs, for a caller who holds the top
 * admin tools right. AccessRightsGetAll builds a WebServiceHelper from the instance's session,
 * domain and IP. It hands that helper the nested result class's work method together with
 * SessionManager.VerifySession, then returns the DTO the work method filled. The work method
 * returns false for a hard failure; for a user error it records the error in ierror and still
 * returns true.
 */
using System;
using System.Collections.Generic;
using System.Web.Services;
using System.Xml.Serialization;
using FM.WebSync;
using SolriVan.Shared;
using SolriVan.Shared.Database;
using static SolriVan.Shared.iService.Objects.AccessRights;
using Sample;

namespace SolriVan.iService.WebService.Services.AccessRights
{
	public class AccessRightsList
	{
		public string rightID;
		public string name;
	}

	public class AccessRightsGetAllResult
	{
		/// <summary>
		/// With XmlElement on a list, XmlSerializer writes each entry as a repeated accessRight
		/// element with no wrapping list element.
		/// </summary>
		[System.Xml.Serialization.XmlElement(IsNullable = false, ElementName = "accessRight")]
		public List<AccessRightsList> accessRights = new List<AccessRightsList>();
	}

	public class AccessRights : IAccessRights
	{
		private string domainURL;
		private ISessionOwner sessionID;
		private string ipAddress;
		private string logFileName;

		public AccessRights(string domainURL, ISessionOwner sessionID, string ipAddress, string logFileName)
		{
			this.domainURL = domainURL;
			this.sessionID = sessionID;
			this.ipAddress = ipAddress;
			this.logFileName = logFileName;
		}

		static string nameAccessRightsGetAll = "Access Rights Get All";
		public SolriVan.iService.WebService.Services.AccessRights.AccessRightsGetAllResult AccessRightsGetAll()
		{
			Context context = new Context(null, ref nameAccessRightsGetAll);
			// Inside this class the simple name AccessRightsGetAllResult means the nested
			// ServiceResultImpl subclass, not the namespace-level DTO, which is why the return
			// type is written out in full.
			WebServiceHelper<AccessRightsGetAllResult, AccessRights> webService = new WebServiceHelper<AccessRightsGetAllResult, AccessRights>(this, sessionID, domainURL, ipAddress);
			webService.WebServiceFunction(webService.result.AccessRightsGetAllWork, SessionManager.VerifySession, logFileName, context);
			return webService.result.result;
		}

		public class AccessRightsGetAllResult: ServiceResultImpl<SolriVan.iService.WebService.Services.AccessRights.AccessRightsGetAllResult>
		{
			static string nameAccessRightsGetAllWork = "Work";
			public bool AccessRightsGetAllWork(HelperBase<SolriVan.iService.WebService.Services.AccessRights.AccessRights.AccessRightsGetAllResult, SolriVan.iService.WebService.Services.AccessRights.AccessRights> webService, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameAccessRightsGetAllWork);
				try
				{
					// A user error from the rights check returns true with no rights listed, so
					// the caller gets the error instead of a failure.
					if (!SolriVan.Shared.iService.Objects.AccessRights.VerifyAllAccessRights(accessRights, ierror, context, tenant.accessRights.rightTabTopAdminTools))
					{ return false; }
					if (ierror.HaveUserError()) { return true; }

					// CheckRefresh on tenant.accessRights runs before rightsByID is read, so the
					// list comes from the checked cache.
					if (!context.connection.CheckRefresh(ierror, context, tenant.accessRights))
					{ return false; }

					// Return all the rights
					foreach (Right right in tenant.accessRights.rightsByID.Values)
					{
						AccessRightsList item = new AccessRightsList();
						item.rightID = right.rightID;
						item.name = right.name;
						result.accessRights.Add(item);
					}

					return true;
				}
				catch (Exception e) { return ierror.ExceptionError(context, e); }
			}
		}
	}
}
