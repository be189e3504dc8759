/*
 * Emails an auto response from a chosen mailbox to the recipients collected in the current action
 * block. The nested wrapper copies the stored IDs out for the editor and adds the mailbox's
 * segment so the editor can filter its lists. Its Validate checks the edited IDs and builds a new
 * step, but only when both records exist and share a segment. Encode and Decode write and read the
 * stored IDs as a keyword block, so their keyword names must match. Execute looks both records up
 * again and builds one recipient string. It then sends either one alert for a whole search result
 * list or one notification for a single interaction.
 */
using SolriVan.Shared.Database;
using static SolriVan.Shared.iService.Database.Procedures;
using SolriVan.Shared.iService.Objects.FormMaker;
using Sample;
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;

namespace SolriVan.Shared.iService.Objects.ActionSteps
{
  public partial class SendAutoResponse : Base, Shared.iService.Objects.Action.IActionStep
  {
    /// <summary>
    /// Template id is "sendAutoResponse.html"; stepParam is the tag Encode writes.
    /// </summary>
    public static string memberName = "sendAutoResponse";
    /// <summary>
    /// Encode writes this tag as a literal string, so a change here must be made there too.
    /// </summary>
    public static string stepParam = "sendautoresponse";

    public static ActionsActionSendAutoResponse wrapperType;
 
    //////////////////////////////////////////////////////////////////////////

    public string       autoResponseID;
    /// <summary>
    /// Together with autoResponseID, this is all the step stores; no segment is kept.
    /// </summary>
    public string       mailboxID;

    //////////////////////////////////////////////////////////////////////////
    public static string ngActionStepPartial = @"
  <script type=""text/ng-template"" id=""sendAutoResponse.html"">
    <div class=""row formstep box-bg-white action-step-sendautoresponse"" ng-controller=""ControllerStepSendAutoResponse"">
      <div class=""col-md-12"">
        <h4>Send Auto Response</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Segment'""><select iservice-id=""Segment"" class=""form-control"" ng-model=""step.segmentID"" ng-options=""segment.id as segment.option for segment in segments.list() | filter:{ standard: true }""></select></step-input-6>
        <step-input-6 label=""'Auto Response'""><select iservice-id=""AutoResponse"" class=""form-control"" ng-model=""step.autoResponseID"" ng-options=""response.id as response.name for response in autoResponses.segment(step.segmentID)""></select></step-input-6>
        <step-input-6 label=""'Mailbox'""><select iservice-id=""Mailbox"" class=""form-control"" ng-model=""step.mailboxID"" ng-options=""mailbox.id as mailbox.name for mailbox in mailboxes.segment(step.segmentID)""></select></step-input-6>
      </div></div>
    </div>
  </script>";
 
    /// <summary>
    /// Editor-facing copy. segmentID exists only to drive the editor's filtering and is not stored
    /// in the step.
    /// </summary>
    public class ActionsActionSendAutoResponse
    {
      public string       segmentID;
      public string       autoResponseID;
      public string       mailboxID;

      //////////////////////////////////////////////////////////////////////

      public bool Wrap(SendAutoResponse step, Shared.IError ierror, Context context)
      {
        // Only the stored IDs are copied here; segmentID is filled from the mailbox found below.
        this.autoResponseID    = step.autoResponseID;
        this.mailboxID			   = step.mailboxID;

        Mailbox   mailbox = null;
        if (!context.tenant.mailboxes.LookForMailbox(mailboxID, ref mailbox, ierror, context))
          return false;

        // When no mailbox is found, segmentID keeps its current value and wrapping still succeeds.
        if (mailbox == null)
          return true;

        this.segmentID = mailbox.segmentID;

        return true;
      }

      //////////////////////////////////////////////////////////////////////

      static string nameValidate = "SendAutoResponse.Actions.Validate";
      /// <summary>
      /// After both lookups, a user error returns true with no step. The mailbox and auto response
      /// must share a segment, compared by ID.
      /// </summary>
      public bool Validate(Action.ModifyHelper helper, ref Action.IActionStep createdStep, Shared.IError ierror, Context caller)
      {
        Context	context = new Context(caller, ref nameValidate, descriptionCode: "Send Auto Response");
        try
        {
          // Null IDs become empty strings and surrounding spaces are dropped, so the lookups and
          // the stored step use the same trimmed values.
          autoResponseID = Pointer.KeepNotNull(autoResponseID).Trim();
          mailboxID = Pointer.KeepNotNull(mailboxID).Trim();
          segmentID = Pointer.KeepNotNull(segmentID).Trim();

          SendAutoResponse   response = new SendAutoResponse();

          AutoResponse autoResponse = null;
          // A false return from either lookup means an unexpected failure and stops at once; user
          // errors are only collected, so both IDs are checked in one pass.
          if (!GetAutoResponse(autoResponseID, ref autoResponse, ierror, context))
            return false;

          Mailbox mailbox = null;
          if (!_GetMailbox(mailboxID, ref mailbox, ierror, context))
            return false;

          if (ierror.HaveUserError())
            return true;

          // Example: a mailbox in segment A and an auto response in segment B fail here, no step
          // is created, and the method returns whatever UserError returns.
          if (CompareID.DiffID(mailbox.segmentID, autoResponse.segmentID))
            return ierror.UserError(context, "Mailbox and Auto Response must be in the same segment.");

          response.autoResponseID = autoResponseID;
          response.mailboxID = mailboxID;

          // createdStep is assigned only on this path; every earlier return leaves it as it was.
          createdStep = response;

          return true;
        }
        catch (Exception Ex)
        {
          return ierror.ExceptionError(context, Ex);
        }
      }

    }

    //////////////////////////////////////////////////////////////////////////

    static string nameEncode = "SendAutoResponse.Encode";
    /// <summary>
    /// Stores the response under the keyword "responseID", not "autoResponseID"; Decode must use
    /// the same name.
    /// </summary>
    public bool Encode(StringBuilder encoded, Shared.IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameEncode);
      try
      {
        encoded.AppendLine("$step(sendautoresponse)$");

        // Example: a step with auto response R1 and mailbox M1 is written between the tag and
        // "$endstep$" as two parameters, responseID first and mailboxID second.
        EncodeParameter(encoded, "responseID",  autoResponseID);
        EncodeParameter(encoded, "mailboxID",  mailboxID);

        encoded.AppendLine("$endstep$");

        return true;
      }
      catch (Exception Ex)
      {
        return ierror.ExceptionError(context, Ex);
      }
    }
 
    //////////////////////////////////////////////////////////////////////////

    static string nameDecode = "SendAutoResponse.Decode";
    public bool Decode(string encoded, Shared.IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameDecode);
      try
      {
        List<string> keywords = new List<string>();
        List<string> values  = new List<string>();
        // The three-argument Decode splits the block into parallel keyword and value lists, which
        // the loop reads in pairs.
        Decode(encoded, keywords, values);

        for (int i = 0, count = keywords.Count; i < count; ++i)
        {
          string    kw = keywords[i];
          string    v  = values[i];

          // A keyword matching neither name is skipped, a repeated keyword leaves its last value,
          // and a field with no keyword keeps its current value.
          if (Compare.Comp(kw, "responseID"))
            autoResponseID = v;
          else if (Compare.Comp(kw, "mailboxID"))
						mailboxID = v;
				}

        return true;
      }
      catch (Exception Ex)
      {
        return ierror.ExceptionError(context, Ex);
      }
    }

    //////////////////////////////////////////////////////////////////////////

    static string nameExecute = "SendAutoResponse.Execute";

    /// <summary>
    /// Sends to the recipients gathered by earlier steps in this block. Nothing is sent when the
    /// list is empty or yields no addresses.
    /// </summary>
    public bool Execute(Block block, string descriptionCode, Shared.IError ierror, Context caller)
    {
      Context	context = new Context(caller, ref nameExecute, descriptionCode: "Send Auto Response");
      try
      {
        // The recipient list is taken from the block before any lookup and is the target for both
        // send paths below.
        Contact.List    recipients    = block.MakeValue<Contact.List>();

        InteractionSearch.Row.List interactions = block.GetLocal<InteractionSearch.Row.List>();
        Interaction interaction = block.GetLocal<Interaction>();
        Alert       alert       = block.GetLocal<Alert>();

        Contact     callingAgent      = block.GetLocal<Contact>("callingAgent");

        AutoResponse  autoResponse = null;
        // Both IDs are resolved again at run time, since the stored records may have been removed;
        // a user error from either lookup ends the step with success instead of failing the
        // action.
        if (!GetAutoResponse(autoResponseID, ref autoResponse, ierror, context))
          return false;

        Mailbox     mailbox       = null;
        if (!_GetMailbox(mailboxID, ref mailbox, ierror, context))
          return false;

        if (ierror.HaveUserError())
          return true;

        // The recipient check comes after the lookups, so a missing mailbox or auto response is
        // still reported even when there is no one to send to.
        if (recipients.Count < 1)
          return true;

        string recipientList = null;
        if (!context.tenant.contacts.CreateRecipientList(recipients, false, ref recipientList, ierror, context))
          return false;
        if (recipientList == null || recipientList.Length < 1)
          return true;

        // The reply-to address depends on the auto response's no-reply setting.
        string replyTo = mailbox.PrettyReplyTo(autoResponse.noReply);

        // When a search result list is present only it is used and a single interaction is
        // ignored; the ids are collected so one send covers them all.
        if (interactions != null)
        {
          List<string> interactionIDs = new List<string>();
          foreach (InteractionSearch.Row row in interactions.Values)
            interactionIDs.Add(row.interactionID);

          Interaction.List returnIinteractions = new Interaction.List();
          // One send covers every ID. For example, three search rows give a list of three IDs and
          // a single SmtpSendAlert call using the auto response's subject.
          if (!autoResponse.SmtpSendAlert(block, interactionIDs, mailbox, autoResponse.subject, recipientList, replyTo, descriptionCode, returnIinteractions, ierror, context))
            return false;

          return true;
        }

        if (interaction != null)
        {
          // For a single interaction, the notification goes through the chosen mailbox to the same
          // recipient string, and the calling agent taken from the block is passed along.
          if (!autoResponse.SmtpSendAgentNotification(block, interaction, mailbox, recipientList, callingAgent, descriptionCode, ierror, context))
            return false;

          return true;
        }

        // With neither a search list nor an interaction in the block, the step succeeds without
        // sending, even though recipients were found.
        return true;
      }
      catch (Exception Ex)
      {
        return ierror.ExceptionError(context, Ex);
      }
    }

  }
}
