/*
 * Reads and normalizes the details of an answer article from a form field for use by other steps.
 * It is not an action step itself, only a static helper with its data class.
 */
using System;
using System.Collections.Generic;
using SolriVan;
using Sample;
using static SolriVan.Shared.iService.Objects.AccessRights;
using SolriVan.Shared.iService.Objects.AgentEmail;
using SolriVan.Shared.iService.Objects.FormMaker;

// FIND ANSWERS

namespace SolriVan.Shared.iService.Objects.ActionSteps
{
  public class FindAnswers
  {
    /// <summary>
    /// The constructor starts each list empty, so a newly built Details never holds null lists.
    /// </summary>
    public class Details
    {
      public string topicID;
      public string subject;
      public string questionHtml;
      public string answerHtml;
      public bool isPublic;
      public List<string> attachments;
      public List<AttachmentUpload> uploads;
      public List<Properties.SetProperty> properties;
      public Details ()
      {
        attachments = new List<string>();
        uploads = new List<AttachmentUpload>();
        properties = new List<Properties.SetProperty>();
      }
    }
    /// <summary>
    /// Resolves answerField from the block's inputs into a Details and replaces null text and lists
    /// with defaults. It then moves inline images out of the question HTML first and the answer
    /// HTML second.
    /// </summary>
    public static bool GetDetails(Block arguments, string answerField, ref Details details, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameGetDetails);
      try
      {
        StringTable<string> results = arguments.MakeValue<StringTable<string>> ("results");
        StringTable<string> inputs = arguments.MakeValue<StringTable<string>> ("inputs");
        List<AttachmentUpload> uploads = arguments.MakeValue<List<AttachmentUpload>> ("uploads");

        if (!Forms.FormInputFinalizeObj<Details> (answerField, inputs, results, ref details, ierror, context)) return false;
        details = SolriVan.String.NotNull (details);
        details.topicID = SolriVan.String.NotNull (details.topicID).Trim ();
        details.subject = SolriVan.String.NotNull (details.subject);
        // The two replaces turn every line break into CRLF: "a\r\nb\nc" becomes "a\nb\nc" and then
        // "a\r\nb\r\nc". Replacing LF alone would turn an existing CRLF into CR CR LF.
        details.questionHtml = SolriVan.String.NotNull (details.questionHtml).Replace ("\r\n", "\n").Replace ("\n", "\r\n");
        details.answerHtml = SolriVan.String.NotNull (details.answerHtml).Replace ("\r\n", "\n").Replace ("\n", "\r\n");
        details.attachments = SolriVan.String.NotNull (details.attachments);
        // Any uploads in the resolved JSON are replaced by the block's own uploads list. Both
        // extraction calls below receive that same list, so anything they add is also visible
        // through the block.
        details.uploads = uploads;
        details.properties = SolriVan.String.NotNull<Properties.SetProperty> (details.properties);

        // Process Question Html

        if (!AgentEmailCreateDetails.ExtractInlineImages(ref details.questionHtml, details.uploads, ierror, context)) return false;

        // Process Answer Html

        if (!AgentEmailCreateDetails.ExtractInlineImages(ref details.answerHtml, details.uploads, ierror, context)) return false;

        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }
    private static string nameGetDetails;
  }
}
