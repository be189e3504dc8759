/*
 * Serves administrator web-service operations on an outbound SMTP queue: listing pending messages
 * one page at a time, delaying a message's send time, and removing a message from the queue. Each
 * public method creates a WebServiceHelper around one of the nested result classes. It passes that
 * class's Work method, SessionManager.VerifySession and the log file name to WebServiceFunction,
 * then returns helper.result.result. Every Work method first calls CheckAdminSmtp and checks
 * ierror.HaveUserError before any database call, returning true without touching data when a user
 * error is already recorded. The Delay and Remove work runs on callerFunc.connection, and so does
 * the pending list.
 */
using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Database;
using static SolriVan.Shared.iService.Database.Master;
using static SolriVan.Shared.iService.Objects.FormMaker.AdminSmtpOut;
using static SolriVan.Shared.iService.Objects.AccessRights;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Services;
using System.Web.Script.Serialization;
using System.Xml.Serialization;
using Procedures = SolriVan.Shared.iService.Database.Procedures;
using Time = Sample.Time;

namespace SolriVan.iService.WebService.Services.SmtpOut
{
	/// <summary>
	/// Holds the per-request values from the constructor so each public method can pass them to its
	/// WebServiceHelper.
	/// </summary>
	public class SmtpOut : ISmtpOut
	{
		private string domainURL;
		private ISessionOwner sessionID;
		private string ipAddress;
		private string logFileName;

		public SmtpOut(string domainURL, ISessionOwner sessionID, string ipAddress, string logFileName)
		{
			this.domainURL = domainURL;
			this.sessionID = sessionID;
			this.ipAddress = ipAddress;
			this.logFileName = logFileName;
		}

		/// <summary>
		/// Passed by ref into the Context built in CheckAdminSmtp.
		/// </summary>
		static string nameCheckAdminSmtp;

		/// <summary>
		/// Both rights go into one AccessRights test, which is wrapped as the only group in the
		/// Test array, so the caller must hold the top admin-tools right and the SMTP-out admin
		/// right together. Any exception is reported through ierror.ExceptionError, and that call's
		/// return value is returned.
		/// </summary>
		private static bool CheckAdminSmtp(ServiceResult resultImpl, IError ierror, Context caller)
		{
			Context callerFunc = new Context(caller, ref nameCheckAdminSmtp);
			try
			{
				AccessControlHelper.AccessRights rights =
					new AccessControlHelper.AccessRights(new SystemRight[] {
						resultImpl.tenant.accessRights.rightTabTopAdminTools,
						resultImpl.tenant.accessRights.rightTabAdminSmtpOut});

				if (!AccessControlHelper.CheckAccess(resultImpl,
					new AccessControlHelper.Test[][] {
						new AccessControlHelper.Test[] {
							rights}},
					ierror, callerFunc))
				{
					return false;
				}

				return true;
			}
			catch (Exception exception)
			{
				return ierror.ExceptionError(callerFunc, exception);
			}
		}

		#region Pending
		public class SmtpOutPendingResult : ServiceResultImpl<SolriVan.Shared.iService.Objects.FormMaker.AdminSmtpOut.SmtpOutPendingResult>
		{
			static string nameSmtpOutPendingWork;

			/// <summary>
			/// Fills result.lastProcessing, result.resultCount and result.messages; the caller
			/// chooses the page through numResultsPerPage and pageNumber.
			/// </summary>
			public bool SmtpOutPendingWork(
				int numResultsPerPage,
				int pageNumber,
				Helper<SmtpOutPendingResult, SmtpOut> webService,
				IError ierror, Context caller)
			{
				Context callerFunc = new Context(caller, ref nameSmtpOutPendingWork);
				try
				{
					if (!CheckAdminSmtp(this, ierror, callerFunc))
					{
						return false;
					}
					if (ierror.HaveUserError())
					{
						return true;
					}

					// Page numbers start at zero, because the paging loop starts at
					// numResultsPerPage * pageNumber.
					if (pageNumber < 0)
					{
						return ierror.UserError(callerFunc,
							"Invalid page number specified.");
					}
					if (numResultsPerPage < 1)
					{
						return ierror.UserError(callerFunc,
							"Invalid result count per page specified.");
					}

					Connection connection = null;
					// This connection comes from the tenant master database and is disposed when
					// the last-time lookup ends; the pending list that follows runs on
					// callerFunc.connection instead.
					if (!tenant.master.GetConnection(ref connection, ierror, callerFunc))
					{
						return false;
					}
					using (connection)
					{
						using (Invocation invocationGetTime = 
							Master.Procedures.iServiceTenantsSmtpGetTime.Invoke(connection, 
							CompareID.StringID(tenant), 
							ierror, callerFunc))
						{
							if(invocationGetTime == null)
							{
								return false;
							}
							// A missing row is treated as an internal fault rather than a user
							// error, since a tenant is expected to have a row here.
							if (!invocationGetTime.Read())
							{
								return ierror.InternalError(callerFunc,
									"Smtp last time not found.");
							}
							// A null or DBNull last-processing value from the tenant lookup is passed
							// through as null, so a queue that was never processed shows no time.
							object lastProcessing = invocationGetTime.GetValue(0);
							if (lastProcessing == null || lastProcessing is DBNull)
							{
								result.lastProcessing = null;
							}
							else
							{
								result.lastProcessing = (DateTime)lastProcessing;
							}
						}
					}

					// Fetch the pending emails
					List<SmtpOutList> messages = new List<SmtpOutList>();
					using (Invocation invocationPending = 
						Procedures.iServiceSmtpOutPending.Invoke(callerFunc.connection,
						ierror, callerFunc))
					{
						if (invocationPending == null)
						{
							return false;
						}
						while (invocationPending.Read())
						{
							SmtpOutList message = new SmtpOutList();
							message.messageID = invocationPending.GetString(0);
							message.when = invocationPending.GetNullableValue<DateTime>(1);
							// A scheduled time that has already passed is cleared to null, so only
							// future send times are shown.
							if (message.when != null && message.when < Time.CurrentTime())
							{
								message.when = null;
							}
							message.to = invocationPending.GetString(2);
							message.subject = invocationPending.GetString(3);
							message.interactionID = invocationPending.GetString(4);
							message.contactID = invocationPending.GetString(5);
							message.numberErrors = (int)invocationPending.GetValue(6);
							message.intended = invocationPending.GetNullableValue<DateTime>(7);
							messages.Add(message);
						}
						// resultCount is the total number of pending messages across all pages,
						// not the size of the returned page.
						result.resultCount = messages.Count;
					}

					// Return just one page of results
					for (int index = numResultsPerPage * pageNumber;
						index < messages.Count && numResultsPerPage > 0;
						index++, numResultsPerPage--)
					{
						result.messages.Add(messages[index]);
					}

					return true;
				}
				catch (Exception exception)
				{
					return ierror.ExceptionError(callerFunc, exception);
				}
			}
		}

		/// <summary>
		/// Public entry point for the pending list; the two ints are passed through to
		/// SmtpOutPendingWork in the same order.
		/// </summary>
		public SolriVan.Shared.iService.Objects.FormMaker.AdminSmtpOut.SmtpOutPendingResult SmtpOutPending(int numResultsPerPage, int pageNumber)
		{
			Context callerFunc = new Context(caller: null, name: ref nameSmtpOutPending);
			WebServiceHelper<SmtpOutPendingResult, SmtpOut, int, int> helper =
				new WebServiceHelper<SmtpOutPendingResult, SmtpOut, int, int>(
					this, sessionID, domainURL, ipAddress);
			helper.WebServiceFunction(helper.result.SmtpOutPendingWork, SessionManager.VerifySession,
				logFileName, callerFunc, numResultsPerPage, pageNumber
				);
			return helper.result.result;
		}
		#endregion

		#region Delay
		/// <summary>
		/// Wraps the SmtpOutDelayResult class declared at the end of the namespace, not this nested
		/// class.
		/// </summary>
		public class SmtpOutDelayResult : ServiceResultImpl<SolriVan.iService.WebService.Services.SmtpOut.SmtpOutDelayResult>
		{
			static string nameSmtpOutDelayWork;

			public bool SmtpOutDelayWork(
				string messageID,
				int numMinutes,
				Helper<SmtpOutDelayResult, SmtpOut> webService,
				IError ierror, Context caller)
			{
				Context callerFunc = new Context(caller, ref nameSmtpOutDelayWork);
				try
				{
					if (!CheckAdminSmtp(this, ierror, callerFunc))
					{
						return false;
					}

					// The message ID is validated before the minutes, so an invalid ID returns
					// before the delay amount is checked.
					if (!AccessControlHelper.ValidateSmtpMessageID(this,
						messageID, ierror, callerFunc))
					{
						return false;
					}

					// A delay must be at least one minute; zero or a negative value is reported as
					// a user error.
					if (numMinutes < 1)
					{
						return ierror.UserError(callerFunc,
							"Invalid delay amount specified.");
					}

					if (ierror.HaveUserError())
					{
						return true;
					}

					// The current time is sent along with the ID and minutes, and the first column
					// of the first returned row is read as the new send time.
					using (Invocation invocationDelayed =
						Procedures.iServiceSmtpOutDelay.Invoke(
						callerFunc.connection,
						CompareID.StringID(messageID), numMinutes, Time.CurrentTime(), 
						ierror, callerFunc))
					{
						if (invocationDelayed == null)
						{
							return false;
						}
						if (!invocationDelayed.Read())
						{
							return ierror.InternalError(callerFunc,
								"No date result returned from database.");
						}
						// A DBNull in this column would make the cast throw, which the catch
						// reports through ExceptionError.
						result.sendTime = (DateTime)invocationDelayed.GetValue(0);
						result.success = true;
					}
					return true;
				}
				catch (Exception exception)
				{
					return ierror.ExceptionError(callerFunc, exception);
				}
			}
		}

		public SolriVan.iService.WebService.Services.SmtpOut.SmtpOutDelayResult SmtpOutDelay(
			string messageID,
			int numMinutes)
		{
			Context callerFunc = new Context(caller: null, name: ref nameSmtpOutDelay);
			WebServiceHelper<SmtpOutDelayResult, SmtpOut, string, int> helper =
				new WebServiceHelper<SmtpOutDelayResult, SmtpOut, string, int>(
					this, sessionID, domainURL, ipAddress);
			helper.WebServiceFunction(helper.result.SmtpOutDelayWork, SessionManager.VerifySession,
				logFileName, callerFunc,
				messageID, numMinutes);
			return helper.result.result;
		}
		#endregion

		#region Remove
		public class SmtpOutRemoveResult : ServiceResultImpl<BoolWithErrorsResult>
		{
			static string nameSmtpOutRemoveWork;

			public bool SmtpOutRemoveWork(
				string messageID,
				Helper<SmtpOutRemoveResult, SmtpOut> webService,
				IError ierror, Context caller)
			{
				Context callerFunc = new Context(caller, ref nameSmtpOutRemoveWork);
				try
				{
					if (!CheckAdminSmtp(this, ierror, callerFunc))
					{
						return false;
					}

					if (!AccessControlHelper.ValidateSmtpMessageID(this,
						messageID, ierror, callerFunc))
					{
						return false;
					}
					if (ierror.HaveUserError())
					{
						return true;
					}

					// Removal calls the iServiceSmtpOutSent procedure with the message ID and the
					// current time; NoResult yields only a success flag, with no rows.
					if (!Procedures.iServiceSmtpOutSent.NoResult(callerFunc.connection,
						CompareID.StringID(messageID), Time.CurrentTime(), ierror, callerFunc))
					{
						return false;
					}

					// success is set only after the procedure call reports success, so a failed
					// call leaves it at its default.
					result.success = true;
					return true;
				}
				catch (Exception exception)
				{
					return ierror.ExceptionError(callerFunc, exception);
				}
			}
		}

		/// <summary>
		/// Public entry point for removal; it returns the shared BoolWithErrorsResult type rather
		/// than a type of its own.
		/// </summary>
		public BoolWithErrorsResult SmtpOutRemove(string messageID)
		{
			Context callerFunc = new Context(caller: null, name: ref nameSmtpOutRemove);
			WebServiceHelper<SmtpOutRemoveResult, SmtpOut, string> helper =
				new WebServiceHelper<SmtpOutRemoveResult, SmtpOut, string>(
					this, sessionID, domainURL, ipAddress);
			helper.WebServiceFunction(helper.result.SmtpOutRemoveWork, SessionManager.VerifySession,
				logFileName, callerFunc,
				messageID);
			return helper.result.result;
		}
		#endregion

		#region Names
		// These names are cached at the class level to avoid repeated construction.
		static string nameSmtpOutPending;
		static string nameSmtpOutDelay;
		static string nameSmtpOutRemove;
		#endregion
	}

	/// <summary>
	/// Returned by SmtpOutDelay. success stays false and sendTime keeps its default unless
	/// SmtpOutDelayWork reads a row, and errors starts empty.
	/// </summary>
	public class SmtpOutDelayResult
	{
		public bool success = false;
		public DateTime sendTime;
		public List<string> errors = new List<string>();
	}
}
