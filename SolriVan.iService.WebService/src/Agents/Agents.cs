/*
 * Exposes agent-administration operations as a web service object. Each public operation builds a
 * root Context and wraps its nested result class's work method in a WebServiceHelper, together
 * with the stored session owner, domain URL, IP address and log file name. It then returns the
 * result object that the work method filled. Work methods return false when they fail, with the
 * error recorded through IError. Most of them first require both the admin-tools and admin-agents
 * rights. The class also acts as the IPropertyFilter for settings lookups, exposing only
 * agent-setting properties and refusing password, login and OpenID changes.
 */
using System;
using System.Collections.Generic;
using System.Web.Services;
using System.Xml.Serialization;
using System.Web.Services.Protocols;
using Sample;

using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Objects;

using SolriVan.iService.WebService.Services.CustomerInfo;
using SolriVan.iService.WebService.Services.Segments;
using SolriVan.iService.WebService.Services.ContactTypes;
using static SolriVan.Shared.iService.Objects.Segments;
using static SolriVan.Shared.iService.Objects.AccessRights;
using Contact = SolriVan.Shared.iService.Objects.Contact;

namespace SolriVan.iService.WebService.Services.Agents
{
	public class Agents : IAgents
			, SolriVan.Shared.iService.Objects.Properties.IPropertyFilter
	{
		/// <summary>
		/// Connection details captured once at construction and handed to every WebServiceHelper
		/// this object creates, so all operations share the same session, domain, IP address and
		/// log file.
		/// </summary>
		private string domainURL;
		private ISessionOwner sessionID;
		private string ipAddress;
		private string logFileName;
		public Agents(string domainURL,
				ISessionOwner sessionID,
				string ipAddress,
				string logFileName
			)
		{
			this.domainURL = domainURL;
			this.sessionID = sessionID;
			this.ipAddress = ipAddress;
			this.logFileName = logFileName;
		}

		//==============================================================
		//============== AgentsGetByID =================================
		//==============================================================
		public class AgentsGetByIDResult : ServiceResultImpl<Shared.iService.Objects.Agents.AgentsGetByIDResult>		{
			/// <summary>
			/// Static, so every call shares it; it starts null and is passed by reference to each
			/// Context built for this work method. The other name fields below follow the same
			/// pattern.
			/// </summary>
			private static string nameAgentsGetByIDWork = null;
			public bool AgentsGetByIDWork(string agentID,
					Helper<AgentsGetByIDResult, Agents> webService,
					IError ierror,
					Context caller)
			{
				Context context = new Context(caller, ref nameAgentsGetByIDWork);
				try
				{
					// Both the top admin-tools right and the agents-admin right are required. A
					// false return means the check itself failed.
					if( !SolriVan.Shared.iService.Objects.AccessRights.VerifyAllAccessRights(accessRights,
							ierror, context,
							tenant.accessRights.rightTabTopAdminTools,
							tenant.accessRights.rightTabAdminAgents) )
					{
						return false;
					}

					// A denied right can leave a user error behind while the check returns true.
					// The work stops here with true, leaving that user error as the outcome.
					if( ierror.HaveUserError() )
						return true;

					// A null ID becomes an empty string before trimming, so validation never sees
					// null and an empty ID is rejected as invalid.
					agentID = Pointer.KeepNotNull(agentID).Trim();
					if( !IntStringID.Validate(agentID) )
					{
						return ierror.UserError(context,
									"Invalid agent ID specified."
								);
					}
					Contact agent = null;
					if( !tenant.contacts.LookForContact(agentID, ref agent, ierror, context) )
					{
						return false;
					}
					// The lookup can succeed without finding anything. An unknown ID gets the same
					// message as a malformed one.
					if( agent == null )
					{
						return ierror.UserError(context,
									"Invalid agent ID specified."
								);
					}
					// The agent is refreshed before its agent info, skills, segments and
					// departments are read.
					if( !context.connection.CheckRefresh(ierror, context,
								agent
							) )
					{
						return false;
					}
					// A contact with no agent info is not treated as an agent. It is rejected with
					// the same message as an unknown ID, so callers cannot tell the three
					// rejection cases apart.
					if( agent.agentInfo == null )
					{
						return ierror.UserError(context,
									"Invalid agent ID specified."
								);
					}

					// Only the values of each ID collection are copied, in that collection's
					// enumeration order.
					foreach(string skillID in agent.agentInfo.skillIDs.Values)
					{
						result.skillIDs.Add(skillID);
					}
					foreach(string segmentID in agent.agentInfo.segmentIDs.Values)
					{
						result.segmentIDs.Add(segmentID);
					}
					foreach(string departmentID in agent.agentInfo.departmentIDs.Values)
					{
						result.departmentIDs.Add(departmentID);
					}
					result.windowsLoginName = agent.agentInfo.windowsLoginName;

					// Session data must be loaded before the active flag and last-activity time
					// below are read.
					if( !agent.LoadSessionInfo(ierror, context) )
					{
						return false;
					}
					result.isActive = agent.agentInfo.session.isActive;
					// Equality with the shared no-activity marker time is reported as the text
					// "Never". Any other time is returned as its ToString text.
					if( agent.agentInfo.session.lastActivity.CompareTo(Shared.iService.Objects.Agents.noActivityTime) == 0 )
					{
						result.lastActivity = "Never";
					}
					else
					{
						result.lastActivity = agent.agentInfo.session.lastActivity.ToString();
					}

					result.userTypeID = agent.typeID;

					return true;
				}
				catch(Exception err)
				{
					return ierror.ExceptionError(context, err);
				}
			}
		}
		public Shared.iService.Objects.Agents.AgentsGetByIDResult AgentsGetByID(
				string agentID
			)
		{
			Context context = new Context(null, ref Agents.nameAgentsGetByID);

			WebServiceHelper<AgentsGetByIDResult,Agents,string> webService = new WebServiceHelper<AgentsGetByIDResult, Agents, string>(this, sessionID, domainURL, ipAddress);
			// The helper receives the work method and SessionManager.VerifySession. The trailing
			// agentID matches the work method's first parameter.
			webService.WebServiceFunction(webService.result.AgentsGetByIDWork, SessionManager.VerifySession, logFileName, context,
					agentID
				);
			return webService.result.result;
		}
		private static string nameAgentsGetByID = null;
		//==============================================================
		//============== AgentsGetAll ==================================
		//==============================================================
		public class AgentsGetAllResult : ServiceResultImpl<Shared.iService.Objects.Agents.AgentsGetAllResult>		{
			private static string nameAgentsGetAllWork = null;
			public bool AgentsGetAllWork(
					HelperBase<AgentsGetAllResult, Agents> webService,
					IError ierror,
					Context caller)
			{
				Context context = new Context(caller, ref nameAgentsGetAllWork);
				try
				{
					// All filtering and result building is delegated to the shared AgentsGetAll,
					// which fills result by reference. This path makes no rights check of its own.
					return Shared.iService.Objects.Agents.AgentsGetAll(
							websiteID, callingAgent, accessRights,
							null,
							ref result,
							ierror, context);
				}
				catch(Exception err)
				{
					return ierror.ExceptionError(context, err);
				}
			}
		}
		public Shared.iService.Objects.Agents.AgentsGetAllResult AgentsGetAll()
		{
			Context context = new Context(null, ref Agents.nameAgentsGetAll);

			WebServiceHelper<AgentsGetAllResult,Agents> webService = new WebServiceHelper<AgentsGetAllResult, Agents>(this, sessionID, domainURL, ipAddress);
			webService.WebServiceFunction(webService.result.AgentsGetAllWork, SessionManager.VerifySession, logFileName, context
				);
			return webService.result.result;
		}
		private static string nameAgentsGetAll = null;
		//==============================================================
		//============== AgentsGetAgentTypes ===========================
		//==============================================================
		public class AgentsGetAgentTypesResult : ServiceResultImpl<ContactTypesGetAllResult>		{
			private static string nameAgentsGetAgentTypesWork = null;
			public bool AgentsGetAgentTypesWork(bool isCreateNotModify,
					Helper<AgentsGetAgentTypesResult, Agents> webService,
					IError ierror,
					Context caller)
			{
				Context context = new Context(caller, ref nameAgentsGetAgentTypesWork);
				try
				{
					if( !SolriVan.Shared.iService.Objects.AccessRights.VerifyAllAccessRights(accessRights,
							ierror, context,
							tenant.accessRights.rightTabTopAdminTools,
							tenant.accessRights.rightTabAdminAgents) )
					{
						return false;
					}

					if( ierror.HaveUserError() )
						return true;

					// The calling agent's own type is the yardstick for which types may be listed
					// below.
					ContactType callingAgentType = null;
					if( !tenant.contactTypes.LoadContactType(
								callingAgent.typeID,
								ref callingAgentType,
								ierror, context) )
						return false;
					if( !context.connection.CheckRefresh(ierror, context,
								tenant.accessRights
							) )
					{
						return false;
					}

					List<string> contactTypeIDs = new List<string>();
					// Types are visited in sorted-ID order, so the result list keeps that order.
					if( !context.tenant.contactTypes.ContactTypeIDsSorted(
								ref contactTypeIDs,
								ierror, context) )
					{
						return false;
					}
					foreach(string typeID in contactTypeIDs)
					{
						ContactType contactType = null;
						if( !tenant.contactTypes.LoadContactType(
									typeID,
									ref contactType,
									ierror, context) )
							return false;
						{
							bool include = false;
							// A type is listed only when the caller's type reports itself greater
							// than it. For example, a caller can be offered only types ranked
							// below its own.
							if( !callingAgentType.IsGreaterThan(
										contactType,
										ref include,
										ierror, context) )
							{
								return false;
							}
							if( include )
							{
								// For a create request the list is narrowed further to agent
								// types. For a modify request every lower-ranked type is kept.
								if( isCreateNotModify )
								{
									bool IsAgentType = false;
									if( !contactType.IsAgentType(
												ref IsAgentType,
												ierror, context) )
									{
										return false;
									}
									if( !IsAgentType )
										continue;
								}
								ContactTypesList list = new ContactTypesList();
								list.typeID = contactType.typeID;
								list.name = contactType.name;
								result.contactTypes.Add(list);
							}
						}
					}

					return true;
				}
				catch(Exception err)
				{
					return ierror.ExceptionError(context, err);
				}
			}
		}
		public ContactTypesGetAllResult AgentsGetAgentTypes(
					bool isCreateNotModify
				)
		{
			Context context = new Context(null, ref Agents.nameAgentsGetAgentTypes);

			WebServiceHelper<AgentsGetAgentTypesResult,Agents,bool> webService = new WebServiceHelper<AgentsGetAgentTypesResult, Agents, bool>(this, sessionID, domainURL, ipAddress);
			webService.WebServiceFunction(webService.result.AgentsGetAgentTypesWork, SessionManager.VerifySession, logFileName, context,
					isCreateNotModify
				);
			return webService.result.result;
		}
		private static string nameAgentsGetAgentTypes = null;
		//==============================================================
		//============== AgentsGetSettings =============================
		//==============================================================
		public class AgentsGetSettingsResult : ServiceResultImpl<CustomerInfoGetDetailsResult>		{
			private static string nameAgentsGetSettingsWork = null;
			public bool AgentsGetSettingsWork(string contactID,
						Agents serviceImpl,
						Helper<AgentsGetSettingsResult, Agents> webService,
						IError ierror,
						Context caller)
			{
				Context context = new Context(caller, ref nameAgentsGetSettingsWork);
				try
				{
					if( !SolriVan.Shared.iService.Objects.AccessRights.VerifyAllAccessRights(accessRights,
							ierror, context,
							tenant.accessRights.rightTabTopAdminTools,
							tenant.accessRights.rightTabAdminAgents) )
					{
						return false;
					}

					if( ierror.HaveUserError() )
						return true;

					// As in AgentsGetByID, a null contact ID is turned into an empty string before
					// trimming.
					contactID = Pointer.KeepNotNull(contactID).Trim();

					Contact contact = null;
					StringSet accessibleSegmentIDs = null;
					// Resolves the contact and collects the segment IDs the caller may access.
					// Rejection arrives either as false or as a user error with true.
					if( !AccessControlHelper.CanAccessContactID(
								this, contactID,
								ref contact,
								ref accessibleSegmentIDs,
								ierror, context
							) )
					{
						return false;
					}
					if( ierror.HaveUserError() )
						return true;

					// The service object itself is passed in, and it implements IPropertyFilter.
					// Only the accessible segments and the resolved contact feed the property
					// groups written into result.groups.
					if( !Properties.CollectProperties(
								serviceImpl,
								accessibleSegmentIDs,
								contact,
								result.groups,
								callingAgent,
								ierror, context) )
					{
						return false;
					}

					return true;
				}
				catch(Exception err)
				{
					return ierror.ExceptionError(context, err);
				}
			}
		}
		public CustomerInfoGetDetailsResult AgentsGetSettings(string contactID)
		{
			Context context = new Context(null, ref Agents.nameAgentsGetSettings);

			WebServiceHelper<AgentsGetSettingsResult,Agents,string,Agents> webService = new WebServiceHelper<AgentsGetSettingsResult, Agents, string, Agents>(this, sessionID, domainURL, ipAddress);
			webService.WebServiceFunction(webService.result.AgentsGetSettingsWork, SessionManager.VerifySession, logFileName, context,
					contactID, this
				);
			return webService.result.result;
		}
		private static string nameAgentsGetSettings = null;
		//==============================================================
		//============== AgentsLogout ==================================
		//==============================================================
		public class AgentsLogoutResult : ServiceResultImpl<BoolWithErrorsResult>		{
			private static string nameAgentsLogoutWork = null;
			public bool AgentsLogoutWork(string contactID,
					Helper<AgentsLogoutResult, Agents> webService,
					IError ierror,
					Context caller)
			{
				// Unlike the other operations, this Context also carries a readable action label.
				Context context = new Context(caller, ref nameAgentsLogoutWork,
						"Agents Logout");
				try
				{
					if( !SolriVan.Shared.iService.Objects.AccessRights.VerifyAllAccessRights(accessRights,
							ierror, context,
							tenant.accessRights.rightTabTopAdminTools,
							tenant.accessRights.rightTabAdminAgents) )
					{
						return false;
					}

					if( ierror.HaveUserError() )
						return true;

					contactID = Pointer.KeepNotNull(contactID).Trim();
					// The rejected ID is echoed back in the message.
					if( !IntStringID.Validate(contactID) )
					{
						return ierror.UserError(context,
								"Invalid agent ID specified: {0}",
								contactID);
					}
					Contact agent = null;
					if( !tenant.contacts.LookForContact(contactID, ref agent, ierror, context) )
					{
						return false;
					}
					if( agent == null )
					{
						return ierror.UserError(context,
								"Invalid agent ID specified: {0}",
								contactID);
					}
					if( !context.connection.CheckRefresh(ierror, context,
								agent
							) )
					{
						return false;
					}

					// Description codes are refreshed so the logout reason code read next is
					// current.
					if( !context.connection.CheckRefresh(ierror, context,
								tenant.descriptionCodes
							) )
					{
						return false;
					}

					string reasonCode = tenant.descriptionCodes.codeLogoutAgent.codeID;

					// The logout is attributed to the calling agent and uses the tenant's
					// configured logout-agent reason code.
					if( !agent.Logout(
								callingAgent,
								reasonCode, false,
								ierror, context) )
					{
						return false;
					}
					// The change is published only after the logout has succeeded.
					if( !Shared.iService.Objects.Agents.PublishUpdate(agent, ierror, context) )
					{
						return false;
					}

					// Set only after both the logout and the publish succeed. Every earlier exit
					// leaves success unset.
					result.success = true;

					return true;
				}
				catch(Exception err)
				{
					return ierror.ExceptionError(context, err);
				}
			}
		}
		public bool AgentsLogout(string contactID)
		{
			Context context = new Context(null, ref Agents.nameAgentsLogout);

			WebServiceHelper<AgentsLogoutResult,Agents,string> webService = new WebServiceHelper<AgentsLogoutResult, Agents, string>(this, sessionID, domainURL, ipAddress);
			webService.WebServiceFunction(webService.result.AgentsLogoutWork, SessionManager.VerifySession, logFileName, context,
					contactID
				);
			// Callers receive just the success flag, not the error details.
			return webService.result.result.success;
		}
		private static string nameAgentsLogout = null;

		//==============================================================
		//============== AgentsGetSegments =============================
		//==============================================================
		public class AgentsGetSegmentsResult : ServiceResultImpl<SegmentsGetAllResult>		{
			private static string nameAgentsGetSegmentsWork = null;
			public bool AgentsGetSegmentsWork(
					HelperBase<AgentsGetSegmentsResult, Agents> webService,
					IError ierror,
					Context caller)
			{
				Context context = new Context(caller, ref nameAgentsGetSegmentsWork);
				try
				{
					// No admin rights are checked here. The caller only has to be an agent, and a
					// non-agent gets "Access denied." as a user error.
					bool IsAgent = false;
					if( !Contact.IsAgent(callingAgent, ref IsAgent,ierror, context) )
						return false;
					if( !IsAgent )
					{
						return ierror.UserError(context,
								"Access denied.");
					}

					// Gathers every segment the caller can reach, and the filter below keeps only
					// those.
					StringSet accessibleSegmentIDs = new StringSet();
					if( !callingAgent.GetAllSegmentAccess(accessibleSegmentIDs,
								ierror, context) )
					{
						return false;
					}
					string hiddenSegmentID = null;
					if( !context.tenant.segments.GetHiddenSegmentID(
								ref hiddenSegmentID,
								ierror, context) )
					{
						return false;
					}
					if( !SolriVan.Shared.iService.Objects.Segments.SegmentsList.AllSegmentsSortedTree(
								new Sample.Array.Filter<string>(
										delegate(string ID,
													ref bool include)
											{
												// A segment is kept only if DiffID against the
												// hidden segment holds and it is in the caller's
												// accessible set. For example, with accessible {A,
												// H, B} and H hidden, the tree holds A and B. The
												// filter always returns true, so it never fails the
												// traversal.
												include = (
														CompareID.DiffID(ID, hiddenSegmentID) &&
														accessibleSegmentIDs.Has(ID)
													);
												return true;
											}
									),
								result.segments,
								ierror, context) )
					{
						return false;
					}

					return true;
				}
				catch(Exception err)
				{
					return ierror.ExceptionError(context, err);
				}
			}
		}
		public SegmentsGetAllResult AgentsGetSegments()
		{
			Context context = new Context(null, ref Agents.nameAgentsGetSegments);

			WebServiceHelper<AgentsGetSegmentsResult,Agents> webService = new WebServiceHelper<AgentsGetSegmentsResult, Agents>(this, sessionID, domainURL, ipAddress);
			webService.WebServiceFunction(webService.result.AgentsGetSegmentsWork, SessionManager.VerifySession, logFileName, context
				);
			return webService.result.result;
		}
		private static string nameAgentsGetSegments = null;

		/// <summary>
		/// IPropertyFilter member: only properties flagged as agent settings are included.
		/// </summary>
		public bool IncludeProperty(ContactPropertyDefinition property)
		{
			if( !property.isAgentSetting )
				return false;
			return true;
		}
		/// <summary>
		/// The current values are not consulted, so this overload never excludes a property.
		/// </summary>
		public bool IncludeProperty(ContactPropertyDefinition property, Shared.iService.Objects.ContactProperties values)
		{
			return true;
		}
		/// <summary>
		/// Every property that passes inclusion may be set.
		/// </summary>
		public bool AllowSet(ContactPropertyDefinition property)
		{
			return true;
		}
		/// <summary>
		/// Passwords, logins and OpenID are neither settable nor listed through this filter.
		/// </summary>
		public bool CanSetPassword()
		{
			return false;
		}
		public bool CanModifyLogins()
		{
			return false;
		}
		public bool IncludeLogins()
		{
			return false;
		}
		public bool CanSetOpenID()
		{
			return false;
		}
	}
}
