/*
 * Exposes two mailbox web service calls: listing a segment's mailboxes with their user error
 * counts, and reading one mailbox's full settings with its logged user errors. Each public entry
 * point builds a root Shared.Context and a WebServiceHelper from the stored session, domain and IP
 * data. It then passes the session verifier and the matching nested Work method to
 * WebServiceFunction and returns the helper's result payload. The Work methods return false for
 * hard failures and report user-level rejections through ierror.
 */
namespace SolriVan.iService.WebService.Services.Mailboxes {
  using System;

  using SolriVan.Shared.iService;
  using SolriVan.Shared.iService.Objects;
  using static SolriVan.Shared.iService.Objects.Mailboxes;
  using static SolriVan.Shared.iService.Database.Procedures;

  public class Mailboxes: IMailboxes {
    /// <summary>
    /// Keeps the caller's session, domain URL, IP address and log file name so each entry point can
    /// hand them to a fresh helper.
    /// </summary>
    public Mailboxes(string domainURL, ISessionOwner sessionID, string ipAddress, string logFileName) {
      this.domainURL  = domainURL;
      this.sessionID  = sessionID;
      this.ipAddress  = ipAddress;
      this.logFileName = logFileName;
    }

    private string domainURL;
    private ISessionOwner sessionID;
    private string ipAddress;
    private string logFileName;

    /// <summary>
    /// Passed by reference as the name slot of the root context each entry point creates.
    /// </summary>
    static private string nameMailboxesGetAll;
    static private string nameMailboxesGetByID;

    /// <summary>
    /// Holds the work step for MailboxesGetAll; result, tenant and accessRights used inside come
    /// from ServiceResultImpl.
    /// </summary>
    public class MailboxesGetAllResult:
      ServiceResultImpl<Shared.iService.Objects.Mailboxes.MailboxesGetAllResult>
    {
      static private string nameMailboxesGetAllWork;
      public bool MailboxesGetAllWork(string segmentID, Helper<MailboxesGetAllResult,Mailboxes> webService,
                                        Shared.IError ierror, Shared.Context caller) {
        Shared.Context cntx = new Shared.Context(caller, ref nameMailboxesGetAllWork);
        try {
          bool admin = false;
          // Both checks write into the same admin flag, and a false return from either aborts as a
          // hard failure.
          if (!AccessRights.HaveAllAccessRights(ref admin, accessRights, ierror, cntx,
                                        tenant.accessRights.rightTabTopAdminTools,
                                        tenant.accessRights.rightTabAdminSegments,
                                        tenant.accessRights.rightTabSegmentsMailboxes) ||
              !AccessRights.HaveAllAccessRights(ref admin, accessRights, ierror,
                                        cntx, tenant.accessRights.rightTabTopMessageQueue)) {
            return false;
          }
          // A caller who passes the rights checks is still refused unless the shared admin flag
          // ended up true.
          if (!admin) {
            return ierror.UserError(cntx, "Access denied.");
          }
          // Trims the requested ID before lookup, so " S1 " is searched as "S1".
          segmentID = SolriVan.String.NotNull(segmentID).Trim();
          Shared.iService.Objects.Segment segment = null;
          // Lookup failure and "not found" are kept apart: the call returns false on failure,
          // while a null segment becomes a user error below.
          if (!cntx.tenant.segments.LookForSegment(segmentID, ref segment, ierror, cntx)) {
            return false;
          }
          if (segment == null) {
            return ierror.UserError(cntx, "Invalid segment ID specified.");
          }
          if (!MailboxesList.MailboxList(segment._mailboxIDs.Values, result.mailboxes, ierror, cntx)) {
            return false;
          }
          // Every listed mailbox is loaded in full just to copy its userErrorCount; one failed
          // load stops the call with false and leaves the list partly filled.
          foreach (MailboxesList mailboxes in result.mailboxes) {
            Shared.iService.Objects.Mailbox mailbox = null;
            if (!tenant.mailboxes.LoadMailbox(mailboxes.mailboxID, ref mailbox, ierror, cntx)) {
              return false;
            }
            mailboxes.userErrorCount = mailbox.userErrorCount;
          }
          return true;
        } catch (Exception ex) {
          return ierror.ExceptionError(cntx, ex);
        }
      }
    }

    /// <summary>
    /// Entry point for listing the mailboxes of one segment, given by segmentID.
    /// </summary>
    public Shared.iService.Objects.Mailboxes.MailboxesGetAllResult MailboxesGetAll(string segmentID) {
      Shared.Context cntx = new Shared.Context(null, ref nameMailboxesGetAll);
      var webService = new WebServiceHelper<MailboxesGetAllResult,Mailboxes,string>(this, sessionID, domainURL, ipAddress);
      webService.WebServiceFunction(webService.result.MailboxesGetAllWork,
                                    SessionManager.VerifySession, logFileName, cntx, segmentID);
      return webService.result.result;
    }

    /// <summary>
    /// Holds the work step for MailboxesGetByID, writing into the shared result payload.
    /// </summary>
    public class MailboxesGetByIDResult:
      ServiceResultImpl<Shared.iService.Objects.Mailboxes.MailboxesGetByIDResult>
    {
      static private string nameMailboxesGetByIDWork;
      public bool MailboxesGetByIDWork(string mailboxID, Helper<MailboxesGetByIDResult,Mailboxes> webService,
                                        Shared.IError ierror, Shared.Context caller) {
        Shared.Context cntx = new Shared.Context(caller, ref nameMailboxesGetByIDWork);
        try {
          if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, cntx,
                                                  tenant.accessRights.rightTabTopAdminTools,
                                                  tenant.accessRights.rightTabAdminSegments,
                                                  tenant.accessRights.rightTabSegmentsMailboxes)) {
            return false;
          }
          // A denial recorded as a user error ends the work with true, so it is carried to the
          // caller through ierror rather than as a failure.
          if (ierror.HaveUserError()) {
            return true;
          }
          mailboxID = SolriVan.String.NotNull(mailboxID).Trim();
          Shared.iService.Objects.Mailbox mailbox = null;
          if (!tenant.mailboxes.LookForMailbox(mailboxID, ref mailbox, ierror, cntx)) {
            return false;
          }
          if (mailbox == null) {
            return ierror.UserError(cntx, "Invalid mailbox ID specified.");
          }
          // Beyond the tab rights, the calling agent must be able to administer the segment that
          // owns this mailbox; a refusal again surfaces through the user error check that follows.
          if (!AccessControlHelper.CanAdminSegment(callingAgent, mailbox.segmentID, ierror, cntx)) {
            return false;
          }
          if (ierror.HaveUserError()) {
            return true;
          }
          result.inProtocol             = mailbox.inProtocol;
          result.inServer               = mailbox.inServer;
          result.inPort                 = mailbox.inPort;
          result.inEncrypt              = mailbox.inEncrypt;
          result.inUsername             = mailbox.inUsername;
          result.inPassword             = mailbox.inPassword;
          result.outProtocol            = mailbox.outProtocol;
          result.outServer              = mailbox.outServer;
          result.outPort                = mailbox.outPort;
          result.outEncrypt             = mailbox.outEncrypt;
          result.outUsername            = mailbox.outUsername;
          result.outPassword            = mailbox.outPassword;
          result.displayName            = mailbox.displayName;
          result.replyTo                = mailbox.replyTo;
          result.enabled                = mailbox.enabled;
          Shared.iService.Objects.Segment segment = null;
          // The owning segment is loaded only to learn which mailbox is its default.
          if (!tenant.segments.LoadSegment(mailbox.segmentID, ref segment, ierror, cntx)) {
            return false;
          }
          // True when this mailbox's trimmed ID matches the segment's mailboxID.
          result.defaultSegmentMailbox  = CompareID.SameID(mailboxID, segment.mailboxID);
          result.topicID                = mailbox.topicID;
          result.filterID               = mailbox.filterID;
          // The using block disposes the invocation even when a row read throws; a null invocation
          // means the procedure call failed.
          using (Shared.Database.Invocation invocation = iServiceMailboxesUserErrorsGet.Invoke(cntx.connection,
                                            CompareID.StringID(mailbox), ierror, cntx)) {
            if (invocation == null) {
              return false;
            }
            while (invocation.Read()) {
              MailboxesUserErrorList userErrors = new MailboxesUserErrorList();
              // Column 0 is cast straight to DateTime and column 1 read as a string; a value that
              // cannot be cast throws and is reported by the catch as an exception error.
              userErrors.timeStamp = (DateTime)invocation.GetValue(0);
              userErrors.message   = invocation.GetString(1);

              result.userErrors.Add(userErrors);
            }
          }
          return true;
        } catch (Exception ex) {
          return ierror.ExceptionError(cntx, ex);
        }
      }
    }

    /// <summary>
    /// Entry point for reading one mailbox's settings and user error history by mailboxID.
    /// </summary>
    public Shared.iService.Objects.Mailboxes.MailboxesGetByIDResult MailboxesGetByID(string mailboxID) {
      Shared.Context cntx = new Shared.Context(null, ref nameMailboxesGetByID);
      var webService = new WebServiceHelper<MailboxesGetByIDResult,Mailboxes,string>(this, sessionID, domainURL, ipAddress);
      webService.WebServiceFunction(webService.result.MailboxesGetByIDWork,
                                    SessionManager.VerifySession, logFileName, cntx, mailboxID);
      return webService.result.result;
    }
  }
}
