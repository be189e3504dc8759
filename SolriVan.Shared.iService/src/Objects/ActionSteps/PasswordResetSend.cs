/*
 * Defines a form action step that starts a password reset for the contact whose login email is
 * given and sends that contact an auto-response email with the reset URL and a newly created reset
 * GUID. Encode and Decode carry the two fields in a marker-delimited text block, and Execute
 * resolves them against the form's inputs and results. PasswordReset does the contact lookup, the
 * site configuration checks, the reset start and the send. It reads websiteID, ipAddress and
 * callingAgent from the arguments block, and it stores resetUrl, resetGuid, customer and
 * accessibleSegmentIDs back into that block before passing it to the email send. The nested
 * wrapper class copies fields out of a step and builds a trimmed fresh step from them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SolriVan.Shared;
using Sample;

namespace SolriVan.Shared.iService.Objects.ActionSteps
{
  ///  <summary>
  ///  Action step that starts a password reset and emails the reset link to the contact
  ///  </summary>
  public class PasswordResetSend : Base, Action.IActionStep
  {
    public static string memberName = "passwordResetSend";
    public static string stepParam = "PasswordResetSend";

    public string emailAddress;
    public string resetUrl;

    public static ActionsActionPasswordResetSend wrapperType;

    ///  <summary>
    ///  Encoding function for PasswordResetSend
    ///  </summary>
    public bool Encode (StringBuilder encoded, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameEncode);
      try
      {
        // The start marker names the step, followed by emailAddress and resetUrl in that order and
        // then the end marker. Decode matches the same two names.
        encoded.AppendLine("$step(PasswordResetSend)$");

        EncodeParameter(encoded, "emailAddress", emailAddress);

        EncodeParameter(encoded, "resetUrl", resetUrl);

        encoded.AppendLine("$endstep$");
      }
      catch (System.Exception ee) { return ierror.ExceptionError(context, ee); }

      return true;
    }
    static string nameEncode = "Encode";

    ///  <summary>
    ///  Decoding function for PasswordResetSend
    ///  </summary>
    public bool Decode (string encoded, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameDecode);
      try
      {
        List<string> names = new List<string>();
        List<string> values = new List<string>();

        Decode(encoded, names, values);

        for (int index = 0, total = names.Count; index < total; index++)
        {
          string name = names [index];
          string value = values [index];

          // Unknown names are ignored, and a repeated name keeps its last value.
          if (Compare.Comp(name, "emailAddress"))
          {
            emailAddress = value;
            continue;
          }

          if (Compare.Comp(name, "resetUrl"))
          {
            resetUrl = value;
            continue;
          }
        }
      }
      catch (System.Exception ee) { return ierror.ExceptionError(context, ee); }

      return true;
    }
    static string nameDecode = "Decode";

    ///  <summary>
    ///  Execute function for PasswordResetSend
    ///  </summary>
    public bool Execute (FormMaker.Block arguments, string descriptionCode, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameExecute, "Password Reset Send");
      try
      {
        StringTable<string> results = arguments.MakeValue<StringTable<string>>("results");
        StringTable<string> inputs = arguments.MakeValue<StringTable<string>>("inputs");

        string emailAddress_Final = null;

        // Each field must resolve before the next is tried. A failure on either one returns false
        // without calling PasswordReset.
        if (!Forms.FormInputFinalize(this.emailAddress, inputs, results, ref emailAddress_Final, ierror, context))
        {
          return false;
        }

        string resetUrl_Final = null;

        if (!Forms.FormInputFinalize(this.resetUrl, inputs, results, ref resetUrl_Final, ierror, context))
        {
          return false;
        }

        return PasswordReset(arguments, emailAddress_Final, resetUrl_Final, ierror, context);
      }
      catch (System.Exception ee) { return ierror.ExceptionError(context, ee); }
    }
    static string nameExecute = "Execute";

    public static bool PasswordReset (FormMaker.Block arguments, string emailAddress, string resetUrl, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref namePasswordReset);
      try
      {
        // These are locals read from the arguments block. websiteID picks the site whose mailbox
        // and notification settings are used, ipAddress is passed to PasswordResetStart, and
        // callingAgent is passed to the email send.
        string websiteID = arguments.GetLocal<string>("websiteID");

        string ipAddress = arguments.GetLocal<string>("ipAddress");

        Contact callingAgent = arguments.GetLocal<Contact>("callingAgent");

        // This is checked before any lookup, so a blank URL fails without touching the contact; an
        // empty string (length 0) is rejected.
        if (resetUrl.Length < 1) return ierror.UserError(context, "Reset confirmation URL parameter can not be blank.");

        Contact contact = null;

        if (!context.tenant.contacts.GetFromLoginEmail(emailAddress, ref contact, ierror, context)) return false;

        // A false return above is a lookup failure that is already reported. A null contact with a
        // true return means no account uses that address.
        if (contact == null) return ierror.UserError(context, "No account exists with the email address: {0}", emailAddress);

        // The description codes are refreshed before codeResetPassword is read from them, and the
        // contact is refreshed before its methods are called.
        if (!context.connection.CheckRefresh(ierror, context, context.tenant.descriptionCodes)) return false;

        string interactionDescriptionCodeID = context.tenant.descriptionCodes.codeResetPassword.codeID;

        if (!context.connection.CheckRefresh(ierror, context, contact)) return false;

        // Nested SubContexts label the work below, first with the contact ID and then with the
        // auto-response ID. They are disposed when their blocks end, including on early returns.
        using (SubContext subContext = new SubContext(context, "Contact " + contact.contactID))
        {
          Website site = null;

          if (!context.tenant.websites.LoadWebsite(websiteID, ref site, ierror, context)) return false;

          Mailbox mailbox = null;

          AutoResponse response = null;

          // Both the reset mailbox and the notification response come from the site's settings. If
          // either lookup finds nothing, the step stops with a user error saying that reset is
          // disabled.
          if (!context.tenant.mailboxes.LookForMailbox(site.resetMailboxID, ref mailbox, ierror, context)) return false;

          if (!context.tenant.autoResponses.LookForAutoResponse(site.resetNotificationID, ref response, ierror, context)) return false;

          if ((mailbox == null) || (response == null)) return ierror.UserError(context, "Password reset is currently disabled.");

          using (SubContext responseContext = new SubContext(context, "Auto Response " + response.responseID))
          {
            // Interaction types are refreshed before typePasswordReset is read for the send.
            if (!context.connection.CheckRefresh(ierror, context, context.tenant.interactionTypes)) return false;

            // Every configuration check, including this Reply-To check, comes before
            // PasswordResetStart. A misconfigured site therefore fails without a reset being
            // started on the contact.
            if ((mailbox.replyTo == null) || (mailbox.replyTo.Length < 1)) return ierror.UserError(context, "Mailbox Reply-To: setting is not configured. ID: {0}", mailbox.mailboxID);

            bool allowed = false;

            // The contact decides whether a new reset may start now; a refusal is reported as a
            // user error asking to try later.
            if (!contact.PasswordResetAllowed(ref allowed, ierror, context)) return false;

            if (!allowed) return ierror.UserError(context, "Password reset on this account is not allowed at this time, please try again later.");

            string passwordResetGuid = null;

            // Starting the reset produces the GUID that goes to the email through the resetGuid
            // local. The contact and its properties are then refreshed before its membership list
            // is read.
            if (!contact.PasswordResetStart(ipAddress, ref passwordResetGuid, ierror, context)) return false;

            if (!context.connection.CheckRefresh(ierror, context, contact, contact.properties)) return false;

            var membershipSegmentIDs = new StringSet();

            // The IDs of the segments the contact belongs to are collected and stored as
            // accessibleSegmentIDs.
            if (!contact.GetMembershipList(membershipSegmentIDs, ierror, context)) return false;

            // These locals are set on arguments just before the block is passed to SmtpSend.
            arguments.SetLocal("resetUrl", resetUrl);
            arguments.SetLocal("resetGuid", passwordResetGuid);

            arguments.SetLocal("customer", contact);

            arguments.SetLocal("accessibleSegmentIDs", membershipSegmentIDs);

            string interactionID = null;

            Interaction interaction = null;

            // Sends to the requested address with the response's subject and the mailbox topic.
            // The reply-to is built from the mailbox and the response's noReply setting, and the
            // send is tagged with the password-reset interaction type and the reset-password
            // description code.
            if (!response.SmtpSend(arguments, contact, mailbox.topicID, null, context.tenant.interactionTypes.typePasswordReset, mailbox, response.subject, emailAddress, mailbox.PrettyReplyTo(response.noReply), null, true, callingAgent, interactionDescriptionCodeID, ref interactionID, ref interaction, ierror, context)) return false;
          }
        }
      }
      catch (System.Exception ee) { return ierror.ExceptionError(context, ee); }

      return true;
    }
    static string namePasswordReset = "PasswordReset";

    /// <summary>
    /// AngularJS template registered as passwordResetSend.html. It binds its two inputs through
    /// ng-model to step.emailAddress and step.resetUrl.
    /// </summary>
    public static string ngActionStepPartial = @"
  <script type=""text/ng-template"" id=""passwordResetSend.html"">
    <div class=""row formstep box-bg-white action-step-passwordresetsend"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Password Reset Send</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Email Address'""><input iservice-id=""Address"" type=""text"" value="""" class=""form-control"" ng-model=""step.emailAddress""></step-input-6>
        <step-input-6 label=""'Password Reset URL'""><input iservice-id=""ResetURL"" type=""text"" value="""" class=""form-control reset-url"" ng-model=""step.resetUrl""></step-input-6>
      </div></div>
    </div>
  </script>";

    public class ActionsActionPasswordResetSend
    {
      public string emailAddress;
      public string resetUrl;

      /// <summary>
      /// Copies the fields untouched; trimming happens only in Validate.
      /// </summary>
      public bool Wrap (PasswordResetSend step, IError ierror, Context context)
      {
        this.emailAddress = step.emailAddress;
        this.resetUrl = step.resetUrl;

        return true;
      }

      public bool Validate(Action.ModifyHelper helper, ref Action.IActionStep createdStep, IError ierror, Context caller)
      {
        Context context = new Context(caller, ref nameValidate);
        try
        {
          // Builds a new step from copies passed through String.TrimOrNull and returns it through
          // createdStep. The address and URL contents are not checked here.
          PasswordResetSend step = new PasswordResetSend();

          step.emailAddress = String.TrimOrNull(this.emailAddress);

          step.resetUrl = String.TrimOrNull(this.resetUrl);

          createdStep = step;

          return true;
        }
        catch (System.Exception ee) { return ierror.ExceptionError(context, ee); }
      }
      static string nameValidate = "Validate";
    }
  }
}
