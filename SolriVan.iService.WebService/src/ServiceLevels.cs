using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Database;
using SolriVan.Shared.iService.Objects;
using static SolriVan.Shared.iService.Objects.ContactPropertyDefinitions;

using Sample;
using Procedures = SolriVan.Shared.iService.Database.Procedures;

namespace SolriVan.iService.WebService.Services
{
	namespace ServiceLevels
	{
		/// <summary>
		/// Web services for dealing with Service Levels.
		/// </summary>
		public class ServiceLevels : IServiceLevels
		{
			/// <summary>
			/// The service levels class stores the caller's session and connection details, and
			/// each public method hands them to a WebServiceHelper together with the matching
			/// nested Work method.
			/// </summary>
			string domainURL;
			ISessionOwner sessionID;
			string ipAddress;
			string logFileName;

			/// <summary>
			/// These static names start out null and are passed by ref to Context, so Context can
			/// fill them in once and share them across every call to the same method.
			/// </summary>
			static string nameServiceLevelsGetAll = null;
			static string nameServiceLevelsGetByID = null;
			static string nameServiceLevelsModify = null;
			static string nameServiceLevelsAdd = null;
			static string nameServiceLevelsDeleteEffect = null;
			static string nameServiceLevelsDeleteConfirm = null;
			static string nameServiceLevelsGetContactProperties = null;

			/// <summary>
			/// The constructor only stores its arguments and checks nothing; validation happens
			/// later, inside the Work methods, once the session has been verified.
			/// </summary>
			public ServiceLevels(string domainURL, ISessionOwner sessionID, string ipAddress, string logFileName)
			{
				this.domainURL = domainURL;
				this.sessionID = sessionID;
				this.ipAddress = ipAddress;
				this.logFileName = logFileName;
			}

			/// <summary>
			/// Get a list with all of our defined service levels.
			/// </summary>
			/// <returns>True if successful.</returns>
			public SolriVan.iService.WebService.Services.ServiceLevels.ServiceLevelsGetAllResult ServiceLevelsGetAll()
			{
				// Begin our log file entry.

				Context context = new Context(null, ref nameServiceLevelsGetAll);

				// Invoke our service.

				WebServiceHelper<ServiceLevels.ServiceLevelsGetAllResult, SolriVan.iService.WebService.Services.ServiceLevels.ServiceLevels> helper = new WebServiceHelper<ServiceLevels.ServiceLevelsGetAllResult, ServiceLevels>(this, sessionID, domainURL, ipAddress);
				// Besides the work callback, SessionManager.VerifySession is passed to the helper,
				// which ties each operation to a session check; the value returned to the client
				// is whatever the Work method put into helper.result.result.
				helper.WebServiceFunction(helper.result.ServiceLevelsGetAllWork, SessionManager.VerifySession, logFileName, context);

				// Our data is in the result.

				return helper.result.result;
			}

			/// <summary>
			/// Get a with all of the properties for one of our defined service levels.
			/// </summary>
			/// <returns>True if successful.</returns>
			public SolriVan.Shared.iService.Objects.ServiceLevels.ServiceLevelsGetByIDResult ServiceLevelsGetByID(string serviceLevelID)
			{
				// Begin our log file entry.

				Context context = new Context(null, ref nameServiceLevelsGetByID);

				// Invoke our service.

				WebServiceHelper<ServiceLevels.ServiceLevelsGetByIDResult, SolriVan.iService.WebService.Services.ServiceLevels.ServiceLevels, string> helper = new WebServiceHelper<ServiceLevels.ServiceLevelsGetByIDResult, ServiceLevels, string>(this, sessionID, domainURL, ipAddress);
				// The service level ID is passed through unchanged, because trimming and the null
				// check happen inside ServiceLevelsGetByIDWork.
				helper.WebServiceFunction(helper.result.ServiceLevelsGetByIDWork, SessionManager.VerifySession, logFileName, context, serviceLevelID);

				// Our data is in the result.

				return helper.result.result;
			}


			/// <summary>
			/// Modify the properties of an existing service level.
			/// </summary>
			/// <param name="serviceLevelID">The service level being modified.</param>
			/// <param name="details">The new properties for the service level.</param>
			/// <returns>True if successful. Any modifications to the data model must not take effect until all validations have taken place and the check for user errors returns false.</returns>
			public BoolWithErrorsResult ServiceLevelsModify(string serviceLevelID, SolriVan.Shared.iService.Objects.ServiceLevels.ServiceLevelsGetByIDResult details)
			{
				// Begin our log file entry.

				Context context = new Context(null, ref nameServiceLevelsModify);

				// Invoke our service.

				WebServiceHelper<ServiceLevels.ServiceLevelsModifyResult, SolriVan.iService.WebService.Services.ServiceLevels.ServiceLevels, string, SolriVan.Shared.iService.Objects.ServiceLevels.ServiceLevelsGetByIDResult> helper = new WebServiceHelper<ServiceLevels.ServiceLevelsModifyResult, ServiceLevels, string, SolriVan.Shared.iService.Objects.ServiceLevels.ServiceLevelsGetByIDResult>(this, sessionID, domainURL, ipAddress);
				// Normalization of details is done inside the Work method, so a null details
				// object still arrives there and is replaced with an empty one.
				helper.WebServiceFunction(helper.result.ServiceLevelsModifyWork, SessionManager.VerifySession, logFileName, context, serviceLevelID, details);

				// Our data is in the result.

				return helper.result.result;
			}

			/// <summary>
			/// Add a new service level.
			/// </summary>
			/// <param name="serviceLevelName">Our new service level name.</param>
			/// <returns>New service level ID if successful.</returns>
			public BoolWithErrorsResult ServiceLevelsAdd(string serviceLevelName)
			{
				// Begin our log file entry.

				Context context = new Context(null, ref nameServiceLevelsAdd);

				// Invoke our service.

				WebServiceHelper<ServiceLevels.ServiceLevelsAddResult, SolriVan.iService.WebService.Services.ServiceLevels.ServiceLevels, string> helper = new WebServiceHelper<ServiceLevels.ServiceLevelsAddResult, ServiceLevels, string>(this, sessionID, domainURL, ipAddress);
				// On success the new service level ID comes back in the result field of the
				// BoolWithErrorsResult, not as the return type itself.
				helper.WebServiceFunction(helper.result.ServiceLevelsAddWork, SessionManager.VerifySession, logFileName, context, serviceLevelName);

				// Our data is in the result.

				return helper.result.result;
			}

			/// <summary>
			/// Show the effect of deleting of a service level. Return a list of segments and threads that reference this service level.
			/// </summary>
			/// <param name="serviceLevelID">The service level being deleted.</param>
			/// <returns>True if successful. Any modifications to the data model must not take effect until all validations have taken place and the check for user errors returns false.</returns>
			public SolriVan.Shared.iService.Objects.ServiceLevels.ServiceLevelsDeleteEffectResult ServiceLevelsDeleteEffect(string serviceLevelID)
			{
				// Begin our log file entry.

				Context context = new Context(null, ref nameServiceLevelsDeleteEffect);

				// Invoke our service.

				WebServiceHelper<ServiceLevels.ServiceLevelsDeleteEffectResult, SolriVan.iService.WebService.Services.ServiceLevels.ServiceLevels, string> helper = new WebServiceHelper<ServiceLevels.ServiceLevelsDeleteEffectResult, ServiceLevels, string>(this, sessionID, domainURL, ipAddress);
				// This call only reports references and never deletes anything, so a client can
				// show the impact before calling ServiceLevelsDeleteConfirm.
				helper.WebServiceFunction(helper.result.ServiceLevelsDeleteEffectWork, SessionManager.VerifySession, logFileName, context, serviceLevelID);

				// Our data is in the result.

				return helper.result.result;
			}

			/// <summary>
			/// Confirm deletion of a service level. The service level will only be deleted if it is no longer referenced.
			/// </summary>
			/// <param name="serviceLevelID">The service level being deleted.</param>
			/// <returns>True if successful. Any modifications to the data model must not take effect until all validations have taken place and the check for user errors returns false.</returns>
			public BoolWithErrorsResult ServiceLevelsDeleteConfirm(string serviceLevelID)
			{
				// Begin our log file entry.

				Context context = new Context(null, ref nameServiceLevelsDeleteConfirm);

				// Invoke our service.

				WebServiceHelper<ServiceLevels.ServiceLevelsDeleteConfirmResult, SolriVan.iService.WebService.Services.ServiceLevels.ServiceLevels, string> helper = new WebServiceHelper<ServiceLevels.ServiceLevelsDeleteConfirmResult, ServiceLevels, string>(this, sessionID, domainURL, ipAddress);
				// The reference check runs again inside the Work method, so this call refuses to
				// delete even if references appeared after ServiceLevelsDeleteEffect was called.
				helper.WebServiceFunction(helper.result.ServiceLevelsDeleteConfirmWork, SessionManager.VerifySession, logFileName, context, serviceLevelID);

				// Our data is in the result.

				return helper.result.result;
			}

			/// <summary>
			///Get a list of contact properties that the session has access to.
			/// </summary>
			/// <returns>True if successful.</returns>
			public SolriVan.Shared.iService.Objects.ContactPropertyDefinitions.ContactPropertyDefinitionsGetAllResult ServiceLevelsGetContactProperties()
			{
				// Begin our log file entry.

				Context context = new Context(null, ref nameServiceLevelsGetContactProperties);

				// Invoke our service.

				WebServiceHelper<ServiceLevels.ServiceLevelsGetContactPropertiesResult, SolriVan.iService.WebService.Services.ServiceLevels.ServiceLevels> helper = new WebServiceHelper<ServiceLevels.ServiceLevelsGetContactPropertiesResult, ServiceLevels>(this, sessionID, domainURL, ipAddress);
				// Unlike the other endpoints, this one also filters by the calling agent's segment
				// access, inside the Work method.
				helper.WebServiceFunction(helper.result.ServiceLevelsGetContactPropertiesWork, SessionManager.VerifySession, logFileName, context);

				// Our data is in the result.

				return helper.result.result;
			}

			/// <summary>
			/// A service result class that represents the ServiceLevelsGetAll method.
			/// </summary>
			public class ServiceLevelsGetAllResult : ServiceResultImpl<SolriVan.iService.WebService.Services.ServiceLevels.ServiceLevelsGetAllResult>
			{
				static string nameServiceLevelsGetAllWork = null;

				/// <summary>
				/// The listing requires the admin tools right plus the segments and topics right,
				/// not the service levels right that the other endpoints use.
				/// </summary>
				public bool ServiceLevelsGetAllWork(HelperBase<ServiceLevels.ServiceLevelsGetAllResult, SolriVan.iService.WebService.Services.ServiceLevels.ServiceLevels> webService, IError ierror, Context caller)
				{
					Context context = new Context(caller, ref nameServiceLevelsGetAllWork);

					// Any exception is turned into an error through ierror.ExceptionError rather
					// than being thrown to the web service layer.
					try
					{
						// Verify that our user has the necessary access rights.

						if (!SolriVan.Shared.iService.Objects.AccessRights.VerifyAllAccessRights(accessRights, ierror, context, tenant.accessRights.rightTabTopAdminTools, tenant.accessRights.rightTabSegmentsTopics)) return false;

						// If we have an error, stop now.

						if (ierror.HaveUserError()) return true;

						// Refresh all caching that we need for this operation.

						if (!context.connection.CheckRefresh(ierror, context, tenant.serviceLevels)) return false;

						// Loop through our service levels.

						foreach (ServiceLevel realServiceLevel in tenant.serviceLevels.serviceLevelsByID.Values)
						{
							// Only the ID and name are copied for each service level; the full
							// properties are available from ServiceLevelsGetByID. Entries come out
							// in whatever order serviceLevelsByID.Values enumerates them.
							SolriVan.Shared.iService.Objects.ServiceLevels.ServiceLevelsList serviceLevel = new SolriVan.Shared.iService.Objects.ServiceLevels.ServiceLevelsList();

							serviceLevel.serviceLevelID = realServiceLevel.serviceLevelID;
							serviceLevel.name = realServiceLevel.name;

							result.serviceLevels.Add(serviceLevel);
						}

						// And we're done.

						return true;
					}
					catch (Exception e)
					{
						return ierror.ExceptionError(context, e);
					}
				}
			}

			/// <summary>
			/// A service result class that represents the ServiceLevelsGetByID method.
			/// </summary>
			public class ServiceLevelsGetByIDResult : ServiceResultImpl<SolriVan.Shared.iService.Objects.ServiceLevels.ServiceLevelsGetByIDResult>
			{
				static string nameServiceLevelsGetByIDWork = null;

				public bool ServiceLevelsGetByIDWork(
						string serviceLevelID,
						Helper<ServiceLevels.ServiceLevelsGetByIDResult, SolriVan.iService.WebService.Services.ServiceLevels.ServiceLevels> webService,
						IError ierror, Context caller)
				{
					// The access check comes before the parameters are touched, so a caller
					// without rights learns nothing about whether an ID exists.
					Context context = new Context(caller, ref nameServiceLevelsGetByIDWork);

					try
					{
						// Verify that our user has the necessary access rights.

						if (!SolriVan.Shared.iService.Objects.AccessRights.VerifyAllAccessRights(accessRights, ierror, context, tenant.accessRights.rightTabTopAdminTools, tenant.accessRights.rightTabAdminServiceLevels)) return false;

						// If we have an error, stop now.

						if (ierror.HaveUserError()) return true;

						// Normalize our parameters.

						serviceLevelID = (serviceLevelID ?? "").Trim();

						// Refresh all caching that we need for this operation.

						if (!context.connection.CheckRefresh(ierror, context, tenant.serviceLevels)) return false;

						// Find our service level.

						ServiceLevel serviceLevel = tenant.serviceLevels.serviceLevelsByID.Get(serviceLevelID);

						// A blank or whitespace ID has already been trimmed to an empty string and
						// ends up here as an invalid ID.
						if (serviceLevel == null) return ierror.UserError(context, "Invalid service level ID specified.");

						// Refresh this item as well.

						if (!context.connection.CheckRefresh(ierror, context, serviceLevel)) return false;

						// Copy its settings to our result.

						result.name = serviceLevel.name;
						// When no property is linked, the ID comes back as null, but the value
						// field is copied exactly as stored.
						result.contactPropertyID = serviceLevel.contactProperty == null ? null : serviceLevel.contactProperty.propertyID;
						result.contactPropertyValue = serviceLevel.contactPropertyValue;
						result.intPropertyID = serviceLevel.interactionProperty == null ? null : serviceLevel.interactionProperty.propertyID;
						result.intPropertyValue = serviceLevel.interactionPropertyValue;
						result.minutes = serviceLevel.minutes;

						// And we're done.

						return true;
					}
					catch (Exception e)
					{
						return ierror.ExceptionError(context, e);
					}
				}
			}

			/// <summary>
			/// A service result class that represents the ServiceLevelsModify method.
			/// </summary>
			public class ServiceLevelsModifyResult : ServiceResultImpl<BoolWithErrorsResult>
			{
				static string nameServiceLevelsModifyWork = null;

				public bool ServiceLevelsModifyWork(
						string serviceLevelID,
						SolriVan.Shared.iService.Objects.ServiceLevels.ServiceLevelsGetByIDResult details,
						Helper<ServiceLevels.ServiceLevelsModifyResult, SolriVan.iService.WebService.Services.ServiceLevels.ServiceLevels> webService,
						IError ierror, Context caller)
				{
					// Every check below returns before serviceLevel.Modify is called, so a failed
					// validation leaves the stored service level unchanged.
					Context context = new Context(caller, ref nameServiceLevelsModifyWork);

					try
					{
						// Verify that our user has the necessary access rights.

						if (!SolriVan.Shared.iService.Objects.AccessRights.VerifyAllAccessRights(accessRights, ierror, context, tenant.accessRights.rightTabTopAdminTools, tenant.accessRights.rightTabAdminServiceLevels)) return false;

						// If we have an error, stop now.

						if (ierror.HaveUserError()) return true;

						// Normalize our parameters.

						serviceLevelID = (serviceLevelID ?? "").Trim();

						// Add some extra checks for these two services.

						details = details ?? new SolriVan.Shared.iService.Objects.ServiceLevels.ServiceLevelsGetByIDResult();
						// Property IDs become null when blank, through TrimOrNull, and null means
						// "not used". The values are only defaulted to empty strings and are not
						// trimmed. For example, an intPropertyID of "  " becomes null, so no
						// interaction property lookup is done.
						details.name = (details.name ?? "").Trim();
						details.contactPropertyID = Pointer.TrimOrNull(details.contactPropertyID);
						details.contactPropertyValue = (details.contactPropertyValue ?? "");
						details.intPropertyID = Pointer.TrimOrNull(details.intPropertyID);
						details.intPropertyValue = (details.intPropertyValue ?? "");

						// The blank-name check runs before any cache refresh, so an invalid
						// request never touches the data.
						if (details.name == "") return ierror.UserError(context, "Service level name can not be blank.");

						// Refresh all caching that we need for this operation.

						if (!context.connection.CheckRefresh(ierror, context, tenant.serviceLevels)) return false;

						// Find our service level.

						ServiceLevel serviceLevel = tenant.serviceLevels.serviceLevelsByID.Get(serviceLevelID);

						if (serviceLevel == null) return ierror.UserError(context, "Invalid service level ID '{0}' specified.", serviceLevelID);

						// Check our passed data.

						InteractionPropertyDefinition intPropertyDefinition = null;

						// Each property definition cache is refreshed only when that kind of
						// property was actually supplied.
						if (details.intPropertyID != null)
						{
							if (!context.connection.CheckRefresh(ierror, context, tenant.interactionPropertyDefinitions)) return false;

							intPropertyDefinition = tenant.interactionPropertyDefinitions.definitionsByID.Get(details.intPropertyID);

							if (intPropertyDefinition == null) return ierror.UserError(context, "Invalid interaction property ID specified: {0}", details.intPropertyID);
						}

						ContactPropertyDefinition contactPropertyDefinition = null;

						if (details.contactPropertyID != null)
						{
							if (!context.connection.CheckRefresh(ierror, context, tenant.contactPropertyDefinitions)) return false;

							contactPropertyDefinition = tenant.contactPropertyDefinitions.definitionsByID.Get(details.contactPropertyID);

							if (contactPropertyDefinition == null) return ierror.UserError(context, "Invalid contact property ID specified: {0}", details.contactPropertyID);
						}

						// At most one of the two property kinds may be set; both may also be
						// absent.
						if (intPropertyDefinition != null && contactPropertyDefinition != null) return ierror.UserError(context, "Interaction property and contact property can not both be used.");

						// If the new name is different from the old name then it has to be unique.

						if (serviceLevel.name.CompareTo(details.name) != 0)
						{
							// The uniqueness lookup is skipped when the name is unchanged. The
							// comparison is ordinal through CompareTo, so a change in case alone
							// still goes through the lookup, and the check against serviceLevel
							// lets a level keep a name that maps to itself.
							ServiceLevel testLevel = tenant.serviceLevels.serviceLevelsByName[details.name];

							if (testLevel != serviceLevel && testLevel != null) return ierror.UserError(context, "Specified name '{0}' is already being used for another service level.", details.name);
						}

						// Try modifying our service level.

						if (!serviceLevel.Modify(details.name, intPropertyDefinition, details.intPropertyValue, contactPropertyDefinition, details.contactPropertyValue, details.minutes, ierror, context)) return false;

						// We did good.

						result.success = true;

						// And we're done.

						return true;
					}
					catch (Exception e)
					{
						return ierror.ExceptionError(context, e);
					}
				}
			}

			/// <summary>
			/// A service result class that represents the ServiceLevelsAdd method.
			/// </summary>
			class ServiceLevelsAddResult : ServiceResultImpl<BoolWithErrorsResult>
			{
				static string nameServiceLevelsAddWork = null;

				public bool ServiceLevelsAddWork(string serviceLevelName, Helper<ServiceLevels.ServiceLevelsAddResult, SolriVan.iService.WebService.Services.ServiceLevels.ServiceLevels> webService, IError ierror, Context caller)
				{
					// The name is checked for blanks and uniqueness before CreateServiceLevel is
					// called; the new ID is read only after creation has reported success.
					Context context = new Context(caller, ref nameServiceLevelsAddWork);

					try
					{
						// Verify that our user has the necessary access rights.

						if (!SolriVan.Shared.iService.Objects.AccessRights.VerifyAllAccessRights(accessRights, ierror, context, tenant.accessRights.rightTabTopAdminTools, tenant.accessRights.rightTabAdminServiceLevels)) return false;

						// If we have an error, stop now.

						if (ierror.HaveUserError()) return true;

						// Normalize our parameters.

						serviceLevelName = (serviceLevelName ?? "").Trim();

						if (serviceLevelName == "") return ierror.UserError(context, "Service level name can not be blank.");

						// Make sure the name is unique.

						if (!context.connection.CheckRefresh(ierror, context, tenant.serviceLevels)) return false;

						// The name lookup comes after a refresh, so it is checked against current
						// cached data.
						if (tenant.serviceLevels.serviceLevelsByName[serviceLevelName] != null) return ierror.UserError(context, "Service level name '{0}' is already in use.", serviceLevelName);

						// Try creating the service level.

						ServiceLevel newServiceLevel = null;

						if (!tenant.serviceLevels.CreateServiceLevel(serviceLevelName, ref newServiceLevel, ierror, context)) return false;

						// Our service level is created.

						result.success = true;
						// The ID is returned as the result string so the client can then call
						// ServiceLevelsModify to set the other properties.
						result.result = newServiceLevel.serviceLevelID;

						// And we're done.

						return true;
					}
					catch (Exception e)
					{
						return ierror.ExceptionError(context, e);
					}
				}
			}

			/// <summary>
			/// A service result class that represents the ServiceLevelsDeleteEffect method.
			/// </summary>
			public class ServiceLevelsDeleteEffectResult : ServiceResultImpl<SolriVan.Shared.iService.Objects.ServiceLevels.ServiceLevelsDeleteEffectResult>
			{
				static string nameServiceLevelsDeleteEffectWork = null;

				public bool ServiceLevelsDeleteEffectWork(
						string serviceLevelID,
						Helper<ServiceLevels.ServiceLevelsDeleteEffectResult, SolriVan.iService.WebService.Services.ServiceLevels.ServiceLevels> webService,
						IError ierror, Context caller)
				{
					// The stored procedure must return two result sets in order: container IDs
					// first, then segment IDs. A missing second set is reported as an internal
					// error.
					Context context = new Context(caller, ref nameServiceLevelsDeleteEffectWork);

					try
					{
						// Verify that our user has the necessary access rights.

						if (!SolriVan.Shared.iService.Objects.AccessRights.VerifyAllAccessRights(accessRights, ierror, context, tenant.accessRights.rightTabTopAdminTools, tenant.accessRights.rightTabAdminServiceLevels)) return false;

						// If we have an error, stop now.

						if (ierror.HaveUserError()) return true;

						// Normalize our parameters.

						serviceLevelID = (serviceLevelID ?? "").Trim();

						// Refresh all caching that we need for this operation.

						if (!context.connection.CheckRefresh(ierror, context, tenant.serviceLevels)) return false;

						// Find our service level.

						ServiceLevel serviceLevel = tenant.serviceLevels.serviceLevelsByID.Get(serviceLevelID);

						if (serviceLevel == null) return ierror.UserError(context, "Invalid service level ID specified.");

						// StringSet collapses duplicate IDs returned by the procedure before they
						// are turned into topic and segment records.
						StringSet containerIDs = new StringSet();
						StringSet segmentIDs = new StringSet();

						// Get our list of topic and segments container IDs that reference this service level.

						using (Invocation invocation = Procedures.iServiceServiceLevelsDeleteEffects.Invoke(context.connection, CompareID.StringID(serviceLevel), ierror, context))
						{
							// A null invocation means the failure has already been recorded in
							// ierror, so this method just returns false.
							if (invocation == null) return false;

							while (invocation.Read())
							{
								string containerID = invocation.GetString(0);

								containerIDs.Add(containerID);
							}

							if (!invocation.NextResult()) return ierror.InternalError(context, "No segment ID result set found.");

							while (invocation.Read())
							{
								string segmentID = invocation.GetString(0);

								segmentIDs.Add(segmentID);
							}
						}

						// Convert our container IDs into topic and segment records.

						if (!SolriVan.Shared.iService.Objects.Topics.TopicsList.TopicList(containerIDs.Values, result.topics, ierror, context)) return false;
						// Both lists are filled into result; either conversion failing stops the
						// whole call.
						if (!SolriVan.Shared.iService.Objects.Segments.SegmentsList.SegmentList(segmentIDs.Values, result.segments, ierror, context)) return false;

						// And we're done.

						return true;
					}
					catch (Exception e)
					{
						return ierror.ExceptionError(context, e);
					}
				}
			}

			/// <summary>
			/// A service result class that represents the ServiceLevelsDeleteConfirm method.
			/// </summary>
			class ServiceLevelsDeleteConfirmResult : ServiceResultImpl<BoolWithErrorsResult>
			{
				static string nameServiceLevelsDeleteConfirmWork = null;

				public bool ServiceLevelsDeleteConfirmWork(string serviceLevelID, Helper<ServiceLevels.ServiceLevelsDeleteConfirmResult, SolriVan.iService.WebService.Services.ServiceLevels.ServiceLevels> webService, IError ierror, Context caller)
				{
					// The reference query repeats the one in ServiceLevelsDeleteEffectWork; if
					// either is changed, they must stay in step or the preview and the actual
					// deletion will disagree.
					Context context = new Context(caller, ref nameServiceLevelsDeleteConfirmWork);

					try
					{
						// Verify that our user has the necessary access rights.

						if (!SolriVan.Shared.iService.Objects.AccessRights.VerifyAllAccessRights(accessRights, ierror, context, tenant.accessRights.rightTabTopAdminTools, tenant.accessRights.rightTabAdminServiceLevels)) return false;

						// If we have an error, stop now.

						if (ierror.HaveUserError()) return true;

						// Normalize our parameters.

						serviceLevelID = (serviceLevelID ?? "").Trim();

						// Refresh all caching that we need for this operation.

						if (!context.connection.CheckRefresh(ierror, context, tenant.serviceLevels)) return false;

						// Find our service level.

						ServiceLevel serviceLevel = tenant.serviceLevels.serviceLevelsByID.Get(serviceLevelID);

						if (serviceLevel == null) return ierror.UserError(context, "Invalid service level ID specified: {0}", serviceLevelID);

						StringSet containerIDs = new StringSet();
						StringSet segmentIDs = new StringSet();

						// Get our list of topic and segments container IDs that reference this service level.

						using (Invocation invocation = Procedures.iServiceServiceLevelsDeleteEffects.Invoke(context.connection, CompareID.StringID(serviceLevel), ierror, context))
						{
							// As in the effect query, the second result set holds segment IDs and
							// must follow the container IDs.
							if (invocation == null) return false;

							while (invocation.Read())
							{
								string containerID = invocation.GetString(0);

								containerIDs.Add(containerID);
							}

							if (!invocation.NextResult()) return ierror.InternalError(context, "No segment ID result set found.");

							while (invocation.Read())
							{
								string segmentID = invocation.GetString(0);

								segmentIDs.Add(segmentID);
							}
						}

						// Make sure we have no references.

						if ((containerIDs.Count > 0) || (segmentIDs.Count > 0)) return ierror.UserError(context, "Can't delete service level because it is still referenced.");

						// Delete it.

						if (!serviceLevel.Delete(ierror, context)) return false;

						// We did great.

						result.success = true;

						// And we're done.

						return true;
					}
					catch (Exception e)
					{
						return ierror.ExceptionError(context, e);
					}
				}
			}

			/// <summary>
			/// A service result class that represents the ServiceLevelsGetContactProperties method.
			/// </summary>
			public class ServiceLevelsGetContactPropertiesResult : ServiceResultImpl<SolriVan.Shared.iService.Objects.ContactPropertyDefinitions.ContactPropertyDefinitionsGetAllResult>
			{
				static string nameServiceLevelsGetContactPropertiesWork = null;

				public bool ServiceLevelsGetContactPropertiesWork(Helper<ServiceLevels.ServiceLevelsGetContactPropertiesResult, SolriVan.iService.WebService.Services.ServiceLevels.ServiceLevels> webService, IError ierror, Context caller)
				{
					// A property is listed only when its owner segment is one the agent can
					// access, or when it is shared.
					Context context = new Context(caller, ref nameServiceLevelsGetContactPropertiesWork);

					try
					{
						// Verify that our user has the necessary access rights.

						if (!SolriVan.Shared.iService.Objects.AccessRights.VerifyAllAccessRights(accessRights, ierror, context, tenant.accessRights.rightTabTopAdminTools, tenant.accessRights.rightTabAdminServiceLevels)) return false;

						// If we have an error, stop now.

						if (ierror.HaveUserError()) return true;

						// Get our segment access rights.

						StringSet accessSegmentIDs = new StringSet();

						// The agent's segment access is loaded once, before the loop, and reused
						// to filter every property.
						if (!callingAgent.GetAllSegmentAccess(accessSegmentIDs, ierror, context)) return false;

						// Refresh all caching that we need for this operation.

						if (!context.connection.CheckRefresh(ierror, context, tenant.contactPropertyDefinitions)) return false;

						// Properties come out sorted by name, and each one is refreshed before its
						// owner segment is read.
						foreach (ContactPropertyDefinition realProperty in tenant.contactPropertyDefinitions.definitionsByID.ItemsSortedByName())
						{
							if (!context.connection.CheckRefresh(ierror, context, realProperty)) return false;

							// Filter out any properties that we don't have access rights to.

							if (!(accessSegmentIDs.Has(realProperty.ownerSegmentID) || realProperty.isShared)) continue;

							// Copy the basic information about the property.

							ContactPropertyDefinitionsList property = new ContactPropertyDefinitionsList();

							property.propertyID = realProperty.propertyID;
							property.name = realProperty.name;

							// Get the name of the segment where our database record is stored.

							string ownerName = null;

							if (!context.tenant.segments.GetSegmentName(realProperty.ownerSegmentID, ref ownerName, ierror, context)) return false;

							string hiddenSegmentID = null;

							// The hidden segment ID is looked up on every pass of the loop. A
							// property owned by the hidden segment is labelled "(Global)"; any
							// other is labelled with its owner segment's name, for example
							// "Priority (Support)".
							if (!context.tenant.segments.GetHiddenSegmentID(ref hiddenSegmentID, ierror, context)) return false;

							property.name += CompareID.SameID(realProperty.ownerSegmentID, hiddenSegmentID) ? " (Global)" : " (" + ownerName + ")";

							// Add this data to our page.

							property.segmentID = realProperty.ownerSegmentID;

							result.properties.Add(property);
						}

						// And we're done.

						return true;
					}
					catch (Exception e)
					{
						return ierror.ExceptionError(context, e);
					}
				}
			}
		}

		/// <summary>
		/// A page of service levels info.
		/// </summary>
		public class ServiceLevelsGetAllResult
		{
			/// <summary>
			/// A set with each of our available service levels.
			/// </summary>
			[XmlElement(IsNullable = false, ElementName="serviceLevel")] public List<SolriVan.Shared.iService.Objects.ServiceLevels.ServiceLevelsList> serviceLevels = new List<SolriVan.Shared.iService.Objects.ServiceLevels.ServiceLevelsList>();
		}
	}
}
