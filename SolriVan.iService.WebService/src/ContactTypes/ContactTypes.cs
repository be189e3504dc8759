  /*
   * Exposes web service operations to list contact types, read one, create one, and change one's
   * name and granted access rights. Each public method builds a WebServiceHelper bound to this
   * instance's domain URL, session owner and IP address. It hands the helper the Work method of a
   * matching nested result class, together with SessionManager.VerifySession, the log file name
   * and a root Context, then returns the payload that Work filled in. Each Work method checks the
   * caller's access rights first, then validates input and tenant state, and only then changes
   * data. Helper failures are passed up as false, exceptions go through ierror.ExceptionError, and
   * several checks return true as soon as ierror holds a user error, so those checks end before
   * any data is touched.
   */
  using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Objects;
using Sample;
using Objects = SolriVan.Shared.iService.Objects;



namespace SolriVan.iService.WebService.Services.ContactTypes
{
	using AccessRights = SolriVan.Shared.iService.Objects.AccessRights;
	/// <summary>
	/// One contact type as listed by ContactTypesGetAll: its ID and its display name.
	/// </summary>
	public class ContactTypesList
	{
	  public string typeID;
	  public string name;
	}

	/// <summary>
	/// Result of ContactTypesGetAll; XmlSerializer writes each list entry as a repeated contactType
	/// element with no wrapping element.
	/// </summary>
	public class ContactTypesGetAllResult
  {
    [XmlElement(IsNullable=false, ElementName="contactType")]
	  public List<ContactTypesList> contactTypes = new List<ContactTypesList>();
  }

	public class ContactTypes : IContactTypes
	{
		/// <summary>
		/// Request details captured at construction and handed to every WebServiceHelper this
		/// instance creates.
		/// </summary>
		private string domainURL;
		private ISessionOwner sessionID;
		private string ipAddress;
		private string logFileName;

		public ContactTypes(string domainURL, ISessionOwner sessionID, string ipAddress, string logFileName)
		{
			this.domainURL = domainURL;
			this.sessionID = sessionID;
			this.ipAddress = ipAddress;
			this.logFileName = logFileName;
		}

    /// <summary>
    /// Static name slot shared by all calls, passed by ref to the root Context of each request.
    /// </summary>
    private static string nameContactTypesGetAll;

    /// <summary>
    /// The return type is spelled out in full because the nested ContactTypesGetAllResult below,
    /// which wraps the payload for the helper, hides this namespace-level class inside
    /// ContactTypes.
    /// </summary>
    public SolriVan.iService.WebService.Services.ContactTypes.ContactTypesGetAllResult ContactTypesGetAll()
		{
      var caller = new Context(null, ref nameContactTypesGetAll);
			var webServiceProcess = new WebServiceHelper<ContactTypesGetAllResult, ContactTypes>(this, sessionID, domainURL, ipAddress);
			// Whatever the Work method put into result.result is what the caller gets back.
			webServiceProcess.WebServiceFunction(webServiceProcess.result.ContactTypesGetAllWork, SessionManager.VerifySession, logFileName, caller);
			return webServiceProcess.result.result;
		}

    public class ContactTypesGetAllResult : ServiceResultImpl<SolriVan.iService.WebService.Services.ContactTypes.ContactTypesGetAllResult>
    {
      private static string nameContactTypesGetAllWork;

      /// <summary>
      /// Fills this.result.contactTypes with the tenant's contact types, in the order
      /// ContactTypeIDsSorted gives.
      /// </summary>
      public bool ContactTypesGetAllWork(HelperBase<ContactTypes.ContactTypesGetAllResult, ContactTypes> webService, IError ierror, Context caller)
      {
        var context = new Context(caller, ref nameContactTypesGetAllWork);
        try
        {
          bool accessRight = false;
          // The three checks share accessRight by ref and cover the admin user types, admin agents
          // and customer info create rights; a false return from any of them counts as a failure
          // and ends the work at once.
          if (!AccessRights.HaveAllAccessRights(ref accessRight, accessRights, ierror, context, tenant.accessRights.rightTabTopAdminTools, tenant.accessRights.rightTabAdminUserTypes)
            || !AccessRights.HaveAllAccessRights(ref accessRight, accessRights, ierror, context, tenant.accessRights.rightTabTopAdminTools, tenant.accessRights.rightTabAdminAgents)
            || !AccessRights.HaveAllAccessRights(ref accessRight, accessRights, ierror, context, tenant.accessRights.rightTabTopCustomerInfo, tenant.accessRights.rightTabCustomerInfoCreate))
            return false;
          // Access is decided from the value the three calls left in accessRight, not from their
          // return values.
          if (!accessRight)
            return ierror.UserError(context, "Access denied.");

          var typeIDs = new List<string>();
          if (!context.tenant.contactTypes.ContactTypeIDsSorted(ref typeIDs, ierror, context))
            return false;
          // A failed name lookup stops the loop with false, and entries already added stay in
          // this.result.
          foreach(var typeID in typeIDs)
          {
            var result = new ContactTypesList();
            result.typeID = typeID;
            if (!context.tenant.contactTypes.GetContactTypeName(typeID, ref result.name, ierror, context))
              return false;
            this.result.contactTypes.Add(result);
          }
          return true;
        }
        catch (Exception caught)
        {
			    return ierror.ExceptionError(context, caught);
        }
      }
    }

    private static string nameContactTypesGetByID;

    /// <summary>
    /// Returns the shared library's ContactTypesGetByIDResult; the nested class of the same name
    /// below only wraps it for the helper.
    /// </summary>
    public SolriVan.Shared.iService.Objects.ContactTypes.ContactTypesGetByIDResult ContactTypesGetByID(string contactTypeID)
    {
      var caller = new Context(null, ref nameContactTypesGetByID);
			var webServiceProcess = new WebServiceHelper<ContactTypesGetByIDResult, ContactTypes, string>(this, sessionID, domainURL, ipAddress);
			webServiceProcess.WebServiceFunction(webServiceProcess.result.ContactTypesGetByIDWork, SessionManager.VerifySession, logFileName, caller, contactTypeID);
			return webServiceProcess.result.result;
	  }

    public class ContactTypesGetByIDResult : ServiceResultImpl<SolriVan.Shared.iService.Objects.ContactTypes.ContactTypesGetByIDResult>
    {
      private static string nameContactTypesGetByIDWork;

      /// <summary>
      /// Fills in the name and granted right IDs of one contact type and requires the admin tools
      /// and admin user types rights.
      /// </summary>
      public bool ContactTypesGetByIDWork(string contactTypeID, Helper<ContactTypesGetByIDResult, ContactTypes> webService, IError ierror, Context caller)
      {
        var context = new Context(caller, ref nameContactTypesGetByIDWork);
        try
        {
          // A false return is a failure, while a denial recorded in ierror ends the work with true
          // before anything is put in the result.
          if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, context, tenant.accessRights.rightTabTopAdminTools, tenant.accessRights.rightTabAdminUserTypes))
            return false;
          if (ierror.HaveUserError())
            return true;

          // The ID is trimmed so that surrounding whitespace in the request does not affect
          // validation.
          contactTypeID = Pointer.KeepNotNull(contactTypeID).Trim();
          ContactType contactType = null;
          // ValidateContactTypeID loads the type into contactType, and its user errors are checked
          // on the next line before contactType is read.
          if (!Objects.ContactTypes.ValidateContactTypeID(contactTypeID, false, ref contactType, ierror, context))
            return false;
          if (ierror.HaveUserError())
            return true;
          
          result.name = contactType.name;

          foreach (var rightID in contactType.rightIDs.Values)
            result.rightIDs.Add(rightID);

          return true;
        }
        catch (Exception caught)
        {
			    return ierror.ExceptionError(context, caught);
        }
      }
    }

    private static string nameContactTypesModify;

    public BoolWithErrorsResult ContactTypesModify(string contactTypeID, SolriVan.Shared.iService.Objects.ContactTypes.ContactTypesGetByIDResult details)
    {
      var caller = new Context(null, ref nameContactTypesModify);
			var webServiceProcess = new WebServiceHelper<ContactTypesModifyResult, ContactTypes, string, SolriVan.Shared.iService.Objects.ContactTypes.ContactTypesGetByIDResult>(this, sessionID, domainURL, ipAddress);
			webServiceProcess.WebServiceFunction(webServiceProcess.result.ContactTypesModifyWork, SessionManager.VerifySession, logFileName, caller, contactTypeID, details);
			return webServiceProcess.result.result;
	  }

    public class ContactTypesModifyResult : ServiceResultImpl<BoolWithErrorsResult>
    { 
      private static string nameContactTypesModifyWork;

      /// <summary>
      /// Brings a contact type's name and granted rights in line with details, running every rule
      /// check before Commit applies the right changes.
      /// </summary>
      public bool ContactTypesModifyWork(string contactTypeID, SolriVan.Shared.iService.Objects.ContactTypes.ContactTypesGetByIDResult details, Helper<ContactTypesModifyResult, ContactTypes> webService, IError ierror, Context caller)
      {
        var context = new Context(caller, ref nameContactTypesModifyWork);
        try
        {
          if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, context, tenant.accessRights.rightTabTopAdminTools, tenant.accessRights.rightTabAdminUserTypes))
            return false;
          if (ierror.HaveUserError())
            return true;

          contactTypeID = Pointer.KeepNotNull(contactTypeID).Trim();

          details = Pointer.KeepNotNull(details);
          // The name is trimmed so that a name made only of spaces is caught by the blank check
          // below.
          details.name = Pointer.KeepNotNull(details.name).Trim();
          details.rightIDs = Pointer.KeepNotNull(details.rightIDs);

          if (details.name == "")
            return ierror.UserError(context, "Contact type name can not be blank.");

          if (!context.connection.CheckRefresh(ierror, context, tenant.accessRights, tenant.agents))
            return false;

          ContactType contactType = null;
          if (!Objects.ContactTypes.ValidateContactTypeID(contactTypeID, false, ref contactType, ierror, context))
            return false;
          if (ierror.HaveUserError())
            return true;

          // The Customer type can keep its name but cannot get a new one. Renaming it to Client is
          // refused, while sending the name Customer unchanged still lets its rights be modified.
          if (!Compare.Comp(contactType.name, details.name) && Compare.Comp(contactType.name, Objects.ContactType.contactTypeCustomer))
            return ierror.UserError(context, "Can not change name of Customer contact type.");

          // The Super User type is refused for any change, rights included, not only for renames.
          if (Compare.Comp(contactType.name, Objects.ContactType.contactTypeSuperUser))
            return ierror.UserError(context, "Can not change Super User contact type.");

          // Tells the list helper whether a requested ID names an existing right of the tenant; a
          // false return means the lookup itself failed.
          var isValidID = new SolriVan.Shared.ModifyIDList.IsValidID
            (
              delegate (string ID, ref bool valid)
                {
                  AccessRights.Right right = null;
                  if (!tenant.accessRights.GetRight(ID, ref right, ierror, context))
                    return false;
                  valid = right != null;
                  return true;
                }
            );

          // The grant and remove actions the helper calls for the IDs it adds and removes.
          var addItem = new SolriVan.Shared.ModifyIDList.AddItem(delegate (string ID) { return contactType.GrantRight(ID, ierror, context); });
          var removeItem = new SolriVan.Shared.ModifyIDList.RemoveItem(delegate (string ID) { return contactType.RemoveRight(ID, ierror, context); });
          var rightsHelper = new SolriVan.Shared.ModifyIDList.Helper("access right ID", contactType.rightIDs, isValidID, addItem, removeItem);
          // The checks below read the addItemIDs and removeItemIDs that Validate leaves behind,
          // and they all run before Commit.
          if (!rightsHelper.Validate(details.rightIDs, ierror, context))
            return false;
          if (ierror.HaveUserError())
            return true;

          // Uniqueness is checked only when the name really changes, so keeping the current name
          // never clashes with itself.
          if (!Compare.Comp(contactType.name, details.name))
          {
            if (!SolriVan.Shared.iService.Objects.ContactTypes.ValidateUniqueName(details.name, null, ierror, context))
              return false;
            if (ierror.HaveUserError())
              return true;
            if (!contactType.Rename(details.name, ierror, context))
              return false;
          }

          ContactType callingAgent = null;
          if (!tenant.contactTypes.LoadContactType(this.callingAgent.typeID, ref callingAgent, ierror, context))
            return false;
          // The calling agent can grant only rights that its own contact type holds. If rights A
          // and B are being added and the caller's type holds only A, the request is refused and
          // the message names B. Removals are not checked here.
          foreach (var grantedRightID in rightsHelper.addItemIDs.Values)
          {
            if (!callingAgent.rightIDs.Has(grantedRightID))
            {
              AccessRights.Right grantedRight = null;
              if (!tenant.accessRights.LoadRight(grantedRightID, ref grantedRight, ierror, context))
                return false;
              return ierror.UserError(context, string.Format("Must have access right '{0}' in order to grant that right to any contact type.", grantedRight.name));
            }
          }

          var isAgentType = false;
          if (!contactType.IsAgentType(ref isAgentType, ierror, context))
            return false;
          // A non-agent type cannot gain an agent-defining right while TypeCount reports one or
          // more contacts of this type.
          if (!isAgentType)
          {
            var removedAgentRight = String.Find(tenant.accessRights.agentRights, delegate (AccessRights.SystemRight right) { return rightsHelper.addItemIDs.Has(right.right.rightID); });
            if (removedAgentRight != null)
            {
              var typeCount = 0;
              if (!tenant.contactTypes.TypeCount(contactType.typeID, ref typeCount, ierror, context))
                return false;
              if (typeCount > 0)
                return ierror.UserError(context, string.Format("Cannot add agent-defining access right '{0}' because there are contacts already using this contact type.", removedAgentRight.name));
            }
          }
          else
          {
            // For an agent type, the change is refused when no agent-defining right would remain
            // after the removals and contacts still use the type; the message names the right of
            // the first removed ID.
            if (!String.Has(tenant.accessRights.agentRights, delegate (AccessRights.SystemRight right) { return contactType.rightIDs.Has(right.right.rightID) && !rightsHelper.removeItemIDs.Has(right.right.rightID); }))
            {
              var typeCount = 0;
              if (!tenant.contactTypes.TypeCount(contactType.typeID, ref typeCount, ierror, context))
                return false;
              if (typeCount > 0)
                return ierror.UserError(context, string.Format("Cannot remove all agent-defining access rights '{0}' because there are contacts using this contact type.", tenant.accessRights.rightsByID.Get(rightsHelper.removeItemIDs.Items[0]).name));
            }
            var isChatAgentType = false;
            if (!contactType.IsChatAgentType(ref isChatAgentType, ierror, context))
              return false;
            var addedAgentChatRight = String.Find(tenant.accessRights.agentRightsChat, delegate (AccessRights.SystemRight right) { return rightsHelper.addItemIDs.Has(right.right.rightID); });
            // Only an agent type that is not yet a chat agent type and is gaining a chat right is
            // counted against the limit. With maximumChatAgentCount 10, 8 chat agents now and 3
            // contacts of this type, 8 + 3 = 11 exceeds 10 and the change is refused. A limit of 0
            // or less skips the check.
            if (!isChatAgentType && addedAgentChatRight != null)
            {
              var chatAgentCount = 0;
              if (!Objects.Agents.CountAgents(tenant.accessRights.agentRightsChat, ref chatAgentCount, ierror, context))
                return false;
              var typeCount = 0;
              if (!tenant.contactTypes.TypeCount(contactType.typeID, ref typeCount, ierror, context))
                return false;
              if (typeCount > 0)
              {
                if (tenant.agents.maximumChatAgentCount > 0 && chatAgentCount + typeCount > tenant.agents.maximumChatAgentCount)
                  return ierror.UserError(context, string.Format("Cannot add chat right '{0}' because it would add {1} chat agents, exceeding license limit.", addedAgentChatRight.name, typeCount));
              }
            }
          }
          // Commit applies the collected additions and removals through addItem and removeItem,
          // and success is set only after it returns true.
          if (!rightsHelper.Commit(ierror, context))
            return false;
          result.success = true;

          return true;
        }
        catch (Exception caught)
        {
			    return ierror.ExceptionError(context, caught);
        }
      }
    }

    private static string nameContactTypesAdd;

    public BoolWithErrorsResult ContactTypesAdd(string typeName)
    {
      var caller = new Context(null, ref nameContactTypesAdd);
			var webServiceProcess = new WebServiceHelper<ContactTypesAddResult, ContactTypes, string>(this, sessionID, domainURL, ipAddress);
			webServiceProcess.WebServiceFunction(webServiceProcess.result.ContactTypesAddWork, SessionManager.VerifySession, logFileName, caller, typeName);
			return webServiceProcess.result.result;
	  }

    private class ContactTypesAddResult : ServiceResultImpl<BoolWithErrorsResult>
    {
      private static string nameContactTypesAddWork;

      /// <summary>
      /// Creates a contact type from a trimmed, non-blank, unique name and returns the new type ID
      /// in result.result.
      /// </summary>
      public bool ContactTypesAddWork(string typeName, Helper<ContactTypesAddResult, ContactTypes> webService, IError ierror, Context caller)
      {
        var context = new Context(caller, ref nameContactTypesAddWork);
        try
        {
          if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, context, tenant.accessRights.rightTabTopAdminTools, tenant.accessRights.rightTabAdminUserTypes))
            return false;
          if (ierror.HaveUserError())
            return true;

          typeName = Pointer.KeepNotNull(typeName).Trim();

          if (typeName == "")
            return ierror.UserError(context, "Contact type name can not be blank.");

          // Any user error from the uniqueness check ends the work before anything is created.
          if (!Objects.ContactTypes.ValidateUniqueName(typeName, null, ierror, context))
            return false;
          if (ierror.HaveUserError())
            return true;

          ContactType contactType = null;
          if (!tenant.contactTypes.CreateContactType(typeName, ref contactType, ierror, context))
            return false;

          result.success = true;
          result.result = contactType.typeID;

          return true;
        }
        catch (Exception caught)
        {
			    return ierror.ExceptionError(context, caught);
        }
      }
    }
	}
}
