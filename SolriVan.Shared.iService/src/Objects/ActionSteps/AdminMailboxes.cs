/*
 * Defines an action step that administers mail accounts. The nested wrapper validates its four
 * settings and copies them in, Encode and Decode turn them into and out of a
 * $step(AdminMailboxes)$ text block, and an Angular template edits them. At run time Execute
 * resolves the inputs from the block's "inputs" and "results" tables, normalizes the details
 * object, and dispatches on the resolved mode to one of four handlers. Each handler reads
 * callingAgent, accessRights and accessibleSegmentIDs from the same block and first calls
 * MailboxCanModify. Failure is reported through IError as a false return, while a recorded user
 * error is tested with HaveUserError and stops the remaining checks.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.IO;
using SolriVan;
using SolriVan.Shared.iService.Objects;
using SolriVan.Shared.iService.Objects.ActionSteps;
using static SolriVan.Shared.iService.Objects.Action;
using Sample;
using static SolriVan.Shared.iService.Database.Procedures;
using SolriVan.Shared.iService.Objects.FormMaker;
using static SolriVan.Shared.iService.Objects.AccessRights;
using System.Web.Security;

namespace SolriVan.Shared.iService.Objects.ActionSteps
{
	public class AdminMailboxes : Base, IActionStep
	{
		public static ActionsActionAdminMailboxes wrapperType;

		/// <summary>
		/// These settings hold the field references entered in the step editor, not final values.
		/// Execute resolves mode, mailboxIDField and detailsField through Forms.FormInputFinalize
		/// on every run, and resultName names the slot where a new mailbox's ID is saved.
		/// </summary>
		public string mode;
		public string mailboxIDField;
		public string detailsField;
		public string resultName;

		/// <summary>
		/// Settings holder for the step editor. Validate turns it into an AdminMailboxes step and
		/// Wrap fills it from one, so both classes must keep the same four fields.
		/// </summary>
		public class ActionsActionAdminMailboxes
		{
			public string mode = "";
			public string mailboxIDField = "";
			public string detailsField = "";
			public string resultName = "";

			static string nameValidate = "ActionsActionAdminMailboxes.Validate";
			public bool Validate (Action.ModifyHelper helper, ref IActionStep createdStep, IError ierror, Context caller)
			{
				Context context = new Context (caller, ref nameValidate);
				try
				{
					// Null becomes empty and surrounding whitespace is dropped, so a blank editor
					// field is stored as "" rather than null.
					mode = String.NotNull (mode).Trim ();
					mailboxIDField = String.NotNull (mailboxIDField).Trim ();
					detailsField = String.NotNull (detailsField).Trim ();
					resultName = String.NotNull (resultName).Trim ();

					AdminMailboxes createdAction = new AdminMailboxes ();
					createdAction.mode = mode;
					createdAction.mailboxIDField = mailboxIDField;
					createdAction.detailsField = detailsField;
					createdAction.resultName = resultName;

					// The new step is handed back through the ref parameter; the return value only
					// reports whether validation ran without an exception.
					createdStep = createdAction;

					return true;
				}
				catch (Exception e)
				{
					return ierror.ExceptionError (context, e);
				}
			}
			/// <summary>
			/// Inverse of Validate: copies the step's settings back without trimming them.
			/// </summary>
			public bool Wrap (AdminMailboxes step, IError ierror, Context context)
			{
				mode = step.mode;
				mailboxIDField = step.mailboxIDField;
				detailsField = step.detailsField;
				resultName = step.resultName;
				return true;
			}
		}

		public static string memberName = "adminMailboxes";
		public static string stepParam = "AdminMailboxes";

		/// <summary>
		/// Editor template whose ng-model bindings (step.mode, step.mailboxIDField,
		/// step.detailsField, step.resultName) carry the same names as this class's fields, so
		/// renaming a field means changing the matching binding here too.
		/// </summary>
		public static string ngActionStepPartial =
@"
  <script type=""text/ng-template"" id=""adminMailboxes.html"">
    <div class=""row formstep box-bg-white action-step-admin-mailboxes"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Admin Mailbox</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Mode'""><input iservice-id=""Mode"" type=""text"" value="""" class=""form-control"" ng-model=""step.mode""></step-input-6>
        <step-input-6 label=""'Mailbox ID'""><input iservice-id=""mailboxID"" type=""text"" value="""" class=""form-control"" ng-model=""step.mailboxIDField""></step-input-6>
        <step-input-6 label=""'Details'""><input iservice-id=""Details"" type=""text"" value="""" class=""form-control"" ng-model=""step.detailsField""></step-input-6>
        <step-input-6 label=""'Result Name'""><input iservice-id=""Result"" type=""text"" value="""" class=""form-control"" ng-model=""step.resultName"">  *Can be referenced in other steps as &#36;result -id'name'&#36;</step-input-6>
      </div></div>
    </div>
  </script>";

		static string nameEncode = "AdminMailboxes.Encode";
		public bool Encode (StringBuilder encoded, IError ierror, Context caller)
		{
			Context context = new Context (caller, ref nameEncode);
			try
			{
				// The tag matches stepParam. The parameter names written by the four
				// EncodeParameter calls must stay identical to the names Decode compares against,
				// or values will not round-trip.
				encoded.AppendLine ("$step(AdminMailboxes)$");

				EncodeParameter (encoded, "mode", mode );
				EncodeParameter (encoded, "mailboxIDField", mailboxIDField );
				EncodeParameter (encoded, "detailsField", detailsField );
				EncodeParameter (encoded, "resultName", resultName );

				encoded.AppendLine ("$endstep$");
				return true;
			}
			catch (Exception e)
			{
				return ierror.ExceptionError (context, e);
			}
		}

		static string nameDecode = "AdminMailboxes.Decode";
		public bool Decode (string encoded, IError ierror, Context caller)
		{
			Context context = new Context (caller, ref nameDecode);
			try
			{
				List<string> parametersUpper = new List<string> ();
				List<string> parametersOriginal = new List<string> ();

				// Base.Decode fills two parallel lists; entry i of parametersUpper is compared
				// with a field name, and the field takes entry i of parametersOriginal.
				Base.Decode (encoded, parametersUpper, parametersOriginal);

				int N = parametersUpper.Count;
				// Unrecognized names are skipped and a repeated name overwrites the earlier value,
				// so the last occurrence wins; a field absent from the text keeps the value it had
				// before Decode.
				for (int i = 0 ; i < N ; i++)
				{
					string nameUpper = parametersUpper[i];
					string nameOriginal = parametersOriginal[i];

					if ( Compare.Comp (nameUpper, "mode" ) )
					{
						mode = nameOriginal;
					}
					else if ( Compare.Comp (nameUpper, "mailboxIDField" ) )
					{
						mailboxIDField = nameOriginal;
					}
					else if ( Compare.Comp (nameUpper, "detailsField" ) )
					{
						detailsField = nameOriginal;
					}
					else if ( Compare.Comp (nameUpper, "resultName" ) )
					{
						resultName = nameOriginal;
					}
				}
				return true;
			}
			catch (Exception e)
			{
				return ierror.ExceptionError (context, e);
			}
		}

		static string nameMailboxCanModify = "AdminMailboxes.MailboxCanModify";
		public static bool MailboxCanModify (Contact callingAgent, AccessRights.Right.List accessRights, IError ierror, Context caller )
		{
			Context context = new Context (caller, ref nameMailboxCanModify);
			try
			{
				// Access needs all three: a calling agent, agent information on it, and the
				// tenant's Tab.Admin.Segments right in the caller's list. For example, a null
				// callingAgent short-circuits to the denial without touching accessRights.
				if ( callingAgent == null || callingAgent.agentInfo == null || ! accessRights.Has (context.tenant.accessRights.rightTabAdminSegments.right) )
				{
					return ierror.UserError (context, "Access denied (Tab.Admin.Segments).");
				}

				return true;
			}
			catch (Exception e)
			{
				return ierror.ExceptionError (context, e);
			}
		}

		static string nameExecute = "AdminMailboxes.Execute";
		public bool Execute (FormMaker.Block block, string descriptionCode, IError ierror, Context caller)
		{
			Context context = new Context (caller, ref nameExecute, "Mailbox Admin");
			try
			{
				// If an earlier step already recorded a user error, this step does nothing and
				// returns true rather than false.
				if ( ierror.HaveUserError () ) return true;

				StringTable<string> results = block.MakeValue<StringTable<string>>("results");
				StringTable<string> inputs = block.MakeValue<StringTable<string>>("inputs");

				string mailboxID = null;
				// Each FormInputFinalize call resolves a configured field against the inputs and
				// results tables; a false return means failure and ends the step at once.
				if ( ! Forms.FormInputFinalize (mailboxIDField, inputs, results, ref mailboxID, ierror, context) ) return false;

				Mailboxes.MailboxesGetByIDResult details = null;
				if ( ! Forms.FormInputFinalizeObj (detailsField, inputs, results, ref details, ierror, context) ) return false;
				// The string settings read later are made non-null before the handlers compare
				// them. Protocols, servers, user names and IDs are trimmed, but display name,
				// reply-to and both passwords keep any surrounding spaces.
				details = details.KeepNotNull ();
				details.displayName = String.NotNull (details.displayName);
				details.replyTo = String.NotNull (details.replyTo);
				details.topicID = String.NotNull (details.topicID).Trim ();
				details.filterID = String.NotNull (details.filterID).Trim ();
				details.inProtocol = String.NotNull (details.inProtocol).Trim ();
				details.inServer = String.NotNull (details.inServer).Trim ();
				details.inUsername = String.NotNull (details.inUsername).Trim ();
				details.inPassword = String.NotNull (details.inPassword);
				details.outProtocol = String.NotNull (details.outProtocol).Trim ();
				details.outServer = String.NotNull (details.outServer).Trim ();
				details.outUsername = String.NotNull (details.outUsername).Trim ();
				details.outPassword = String.NotNull (details.outPassword);

				// The local mode is the resolved value, while this.mode is the configured
				// reference it comes from. For example, a reference that resolves to "modify"
				// routes to MailboxesModify.
				string mode = null;
				if ( !Forms.FormInputFinalize (this.mode, inputs, results, ref mode, ierror, context) ) return false;

				// Only the add path works without a mailbox ID; the other three use the mailboxID
				// resolved above, and any other mode value is rejected as a user error.
				if ( Compare.Comp( mode, "new" ) ) return MailboxesAdd (block, details, ierror, context);
				else if ( Compare.Comp( mode, "modify" ) ) return MailboxesModify (block, mailboxID, details, ierror, context);
				else if ( Compare.Comp( mode, "delete" ) ) return MailboxesDelete (block, mailboxID, ierror, context);
				else if ( Compare.Comp( mode, "errors" ) ) return MailboxesClearErrors (block, mailboxID, ierror, context);
				else return ierror.UserError (context, "Invalid mode for mailboxes admin.");
			}
			catch (Exception e)
			{
				return ierror.ExceptionError (context, e);
			}
		}

		static string nameMailboxesAdd = "AdminMailboxes.MailboxesAdd";
		public bool MailboxesAdd (FormMaker.Block block, Mailboxes.MailboxesGetByIDResult details, IError ierror, Context caller)
		{
			Context context = new Context (caller, ref nameMailboxesAdd, "New");
			try
			{
				StringTable<string> results = block.MakeValue<StringTable<string>>("results");
				Contact callingAgent = block.GetLocal<Contact>("callingAgent");
				AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
				StringSet accessibleSegmentIDs = block.MakeValue<StringSet>("accessibleSegmentIDs");

				// Each check returns false on failure or may record a user error, so HaveUserError
				// is tested after each one. The order is access rights first, then required
				// fields, then uniqueness of the incoming server and login, then the owner
				// segment.
				if ( ! MailboxCanModify (callingAgent, accessRights, ierror, context) ) return false;
				if ( ierror.HaveUserError () ) return true;
				if ( ! CheckBlanks (details, ierror, context) ) return false;
				if ( ierror.HaveUserError () ) return true;
				// Null is passed as the mailbox to exclude because none exists yet;
				// MailboxesModify passes the mailbox's own ID instead, so the mailbox does not
				// clash with itself.
				if ( ! Mailboxes.ValidateUniqueness (details.inServer, details.inUsername, null, ierror, context ) ) return false;
				if ( ierror.HaveUserError () ) return true;
				if ( ! Segments.ValidateSegmentID (details.ownerSegmentID, false, ierror, context) ) return false;
				if ( ierror.HaveUserError () ) return true;
				// The owner segment must be one the caller can reach, and this is checked only
				// after ValidateSegmentID has accepted it.
				if ( ! accessibleSegmentIDs.Has (details.ownerSegmentID) ) return ierror.UserError (context, "Access denied to segment.");

				Mailbox mailbox = null;

				// Creation receives only the segment, incoming server, login and password, and
				// outgoing server. Every other setting is applied by the MailboxesModify call
				// below, which repeats the access and blank checks.
				if ( ! context.tenant.mailboxes.CreateMailbox (details.ownerSegmentID, details.inServer, details.inUsername, details.inPassword, details.outServer, ref mailbox, ierror, context) ) return false;

				// The new ID is saved under resultName before the modify step runs, so it is
				// stored in results even if a later check in MailboxesModify fails.
				if ( ! Base.SaveResult (this.resultName, mailbox.mailboxID, results, ierror, context) ) return false;

				return MailboxesModify (block, mailbox.mailboxID, details, ierror, context);
			}
			catch (Exception e)
			{
				return ierror.ExceptionError (context, e);
			}
		}

		static string nameMailboxesModify = "AdminMailboxes.MailboxesModify";
		public bool MailboxesModify (FormMaker.Block block, string mailboxID, Mailboxes.MailboxesGetByIDResult details, IError ierror, Context caller)
		{
			Context context = new Context (caller, ref nameMailboxesModify, "Modify");
			try
			{
				Contact callingAgent = block.GetLocal<Contact>("callingAgent");
				AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
				StringSet accessibleSegmentIDs = block.MakeValue<StringSet>("accessibleSegmentIDs");

				if ( ! MailboxCanModify (callingAgent, accessRights, ierror, context) ) return false;
				if ( ierror.HaveUserError () ) return true;
				if ( ! CheckBlanks (details, ierror, context) ) return false;
				if ( ierror.HaveUserError () ) return true;

				Mailbox mailbox = null;
				// LookForMailbox can succeed and still leave mailbox null, which is reported as a
				// user error naming the ID.
				if ( ! context.tenant.mailboxes.LookForMailbox (mailboxID, ref mailbox, ierror, context) ) return false;
				if ( mailbox == null ) return ierror.UserError (context, "Invalid mailbox ID '{0}' specified.", mailboxID);
				if ( ! accessibleSegmentIDs.Has (mailbox.segmentID) ) return ierror.UserError (context, "Access denied to segment.");

				// These checks follow the lookup because uniqueness must exclude this mailbox's
				// own ID, and the filter check below needs the mailbox's segment.
				if ( ! MessageParse.EmailAddresses.ValidateAddresses(details.replyTo) ) return ierror.UserError (context, "ReplyTo address is not valid.");
				if ( details.topicID == "" ) return ierror.UserError (context, "Must specify a topic ID.");
				if ( ! Mailboxes.ValidateUniqueness (details.inServer, details.inUsername, mailbox.mailboxID, ierror, context ) ) return false;
				if ( ierror.HaveUserError () ) return true;

				Topic topic = null;
				if ( ! Topics.ValidateTopicID (details.topicID, false, ref topic, ierror, context) ) return false;
				if ( ierror.HaveUserError () ) return true;

				// Passing true and the null check that follows show a filter may be absent. When
				// one is found it must share the mailbox's segment, otherwise the step stops with
				// a user error.
				Objects.Filter filter = null; if ( ! Filters.ValidateFilterID (details.filterID, true, ref filter, ierror, context) ) return false;
				if ( ierror.HaveUserError () ) return true;
				if ( filter != null && filter.segmentID.DiffID (mailbox.segmentID) ) return ierror.UserError (context, "Specified filter is in different segment than mailbox.");

				// All settings are written in one call, and the enabled flag is applied afterwards
				// as a separate step; if Modify fails, Enable is not reached.
				if ( ! mailbox.Modify (details.displayName, details.replyTo, details.filterID, details.topicID,
				details.inProtocol, details.inServer, details.inPort, details.inEncrypt, details.inUsername, details.inPassword,
				details.outProtocol, details.outServer, details.outPort, details.outEncrypt, details.outUsername, details.outPassword,
				details.ewsAppID, details.ewsSecret, details.ewsTenantID, ierror, context) ) return false;

				if ( ! mailbox.Enable (details.enabled, ierror, context) ) return false;

				return true;

			}
			catch (Exception e)
			{
				return ierror.ExceptionError (context, e);
			}
		}

		static string nameMailboxesDelete = "AdminMailboxes.MailboxesDelete";
		public bool MailboxesDelete (FormMaker.Block block, string mailboxID, IError ierror, Context caller)
		{
			Context context = new Context (caller, ref nameMailboxesDelete, "Delete");
			try
			{
				Contact callingAgent = block.GetLocal<Contact>("callingAgent");
				AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
				StringSet accessibleSegmentIDs = block.MakeValue<StringSet>("accessibleSegmentIDs");

				// Same guards as the modify path: the access right, then a mailbox that exists,
				// then its segment among those the caller can reach.
				if ( ! MailboxCanModify (callingAgent, accessRights, ierror, context) ) return false;
				if ( ierror.HaveUserError () ) return true;

				Mailbox mailbox = null;
				if ( ! context.tenant.mailboxes.LookForMailbox (mailboxID, ref mailbox, ierror, context) ) return false;
				if ( mailbox == null ) return ierror.UserError (context, "Invalid mailbox ID '{0}' specified.", mailboxID);
				if ( ! accessibleSegmentIDs.Has (mailbox.segmentID) ) return ierror.UserError (context, "Access denied to segment.");

				return true;

			}
			catch (Exception e)
			{
				return ierror.ExceptionError (context, e);
			}
		}

		static string nameMailboxesClearErrors = "AdminMailboxes.MailboxesClearErrors";
		public bool MailboxesClearErrors (FormMaker.Block block, string mailboxID, IError ierror, Context caller)
		{
			Context context = new Context (caller, ref nameMailboxesClearErrors, "Clear Errors");
			try
			{
				Contact callingAgent = block.GetLocal<Contact>("callingAgent");
				AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
				StringSet accessibleSegmentIDs = block.MakeValue<StringSet>("accessibleSegmentIDs");

				if ( ! MailboxCanModify (callingAgent, accessRights, ierror, context) ) return false;
				if ( ierror.HaveUserError () ) return true;

				Mailbox mailbox = null;
				if ( ! context.tenant.mailboxes.LookForMailbox (mailboxID, ref mailbox, ierror, context) ) return false;
				if ( mailbox == null ) return ierror.UserError (context, "Invalid mailbox ID '{0}' specified.", mailboxID);
				if ( ! accessibleSegmentIDs.Has (mailbox.segmentID) ) return ierror.UserError (context, "Access denied to segment.");

				// The mailbox's string ID selects which stored user errors are cleared, using the
				// connection held by the context.
				if ( ! iServiceMailboxesUserErrorsClear.NoResult (context.connection, CompareID.StringID (mailbox), ierror, context) ) return false;

				return true;

			}
			catch (Exception e)
			{
				return ierror.ExceptionError (context, e);
			}
		}

		static string nameCheckBlanks = "AdminMailboxes.CheckBlanks";
		public bool CheckBlanks (Mailboxes.MailboxesGetByIDResult details, IError ierror, Context caller)
		{
			Context context = new Context (caller, ref nameCheckBlanks);
			try
			{
				// A login name is required for every protocol. Each incoming and outgoing protocol
				// then adds its own rules, and any protocol value not listed is rejected.
				if ( details.inUsername.EmptyID () ) return ierror.UserError (context, "Login name can not be blank.");

				if ( details.inProtocol.SameID ("pop") )
				{
					// Ports must lie in 1 to 65535. For example, IMAP with inPort 0 fails with
					// "IMAP port number is invalid: 0", while 993 passes on to the server check.
					if ( details.inPort < 1 || details.inPort > 65535 ) return ierror.UserError (context, "POP port number is invalid: {0}", details.inPort);
					if ( details.inServer.EmptyID () ) return ierror.UserError (context, "POP server name can not be blank.");
				}
				else if ( details.inProtocol.SameID ("imap") )
				{
					if ( details.inPort < 1 || details.inPort > 65535 ) return ierror.UserError (context, "IMAP port number is invalid: {0}", details.inPort);
					if ( details.inServer.EmptyID () ) return ierror.UserError (context, "IMAP server name can not be blank.");
				}
				else if ( details.inProtocol.SameID ("ews") )
				{
					// Plain EWS needs only a server path, with no port check, while EWS OAuth
					// needs the application ID, client secret and tenant ID but is not checked for
					// a server.
					if ( details.inServer.EmptyID () ) return ierror.UserError (context, "Path to EWS server can not be blank.");
				}
				else if ( details.inProtocol.SameID ("ews-oauth") )
				{
					if ( details.ewsAppID.EmptyID () ) return ierror.UserError (context, "EWS Application ID can not be blank.");
					if ( details.ewsSecret.EmptyID () ) return ierror.UserError (context, "EWS Client Secret can not be blank.");
					if ( details.ewsTenantID.EmptyID () ) return ierror.UserError (context, "EWS Tenant ID can not be blank.");
				}
				else return ierror.UserError (context, "Invalid incoming protocol.");

				// The outgoing side follows the same pattern: plain SMTP needs only a server, SMTP
				// auth also needs a valid port, and the EWS variants repeat the incoming EWS
				// rules.
				if ( details.outProtocol.SameID ("smtp") )
				{
					if ( details.outServer.EmptyID () ) return ierror.UserError (context, "SMTP server name can not be blank.");
				}
				else if ( details.outProtocol.SameID ("smtpauth") )
				{
					if ( details.outServer.EmptyID () ) return ierror.UserError (context, "SMTP server name can not be blank.");
					if ( details.outPort < 1 || details.outPort > 65535 ) return ierror.UserError (context, "SMTP auth port number is invalid: {0}", details.outPort);
				}
				else if ( details.outProtocol.SameID ("ews") )
				{
					if ( details.outServer.EmptyID () ) return ierror.UserError (context, "Path to EWS server can not be blank.");
				}
				else if ( details.outProtocol.SameID ("ews-oauth") )
				{
					if ( details.ewsAppID.EmptyID () ) return ierror.UserError (context, "EWS Application ID can not be blank.");
					if ( details.ewsSecret.EmptyID () ) return ierror.UserError (context, "EWS Client Secret can not be blank.");
					if ( details.ewsTenantID.EmptyID () ) return ierror.UserError (context, "EWS Tenant ID can not be blank.");
				}
				else return ierror.UserError (context, "Invalid outgoing protocol.");

				return true;

			}
			catch (Exception e)
			{
				return ierror.ExceptionError (context, e);
			}
		}
	}
}
