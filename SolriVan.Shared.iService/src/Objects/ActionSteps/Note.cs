/*
 * Runs the "create note" action step and stores its settings. The nested ActionsActionNote is the
 * editor-side form: Wrap copies a stored Note into it, and Validate checks it and builds a new
 * Note. Encode and Decode persist the step as named parameters between $step(note)$ and $endstep$
 * markers. At run time, Execute merges JSON details with the single fields into an
 * AgentEmailCreateDetails. It then resolves the contact, topic, parent interaction and property
 * group and hands everything to CreateNote. CreateNote creates the composition, finalizes it and
 * marks it resolved; Execute then updates segment membership for public notes and saves the new
 * interaction ID as a result.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;
using System.Web;
using System.Web.Caching;
using System.Net.Mail;
using SolriVan.Shared;
using SolriVan.Shared.iService.Database;
using Sample;

namespace SolriVan.Shared.iService.Objects.ActionSteps
{
  /// <summary>
  /// One create-note step as stored in an action; the editor class below fills a new instance in
  /// Validate, and Encode and Decode move the same fields to and from text.
  /// </summary>
  public class Note : Base, Action.IActionStep
  {
    #region Static
    const string nameSpace = "SolriVan.Shared.iService.Objects.ActionSteps";
    public static string memberName = "note";
    /// <summary>
    /// Written into the step header by Encode as $step(note)$, so a change here changes the stored
    /// text format.
    /// </summary>
    public static string stepParam = "note";
    /// <summary>
    /// AngularJS template for the step editor; each ng-model path such as step.contactID or
    /// step.isPublic must match a field name of ActionsActionNote, because those fields are what
    /// Wrap fills and Validate reads back.
    /// </summary>
    public static string ngActionStepPartial =
    @"
  <script type=""text/ng-template"" id=""note.html"">
    <div class=""row formstep box-bg-white action-step-note"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Create Note</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Public Note (Unchecked for Private)'""><input iservice-id=""Public"" type=""checkbox"" class=""form-control flat-red"" ng-model=""step.isPublic""></step-input-6>
        <step-input-6 label=""'To Contact ID'""><input iservice-id=""Contact"" type=""text"" value="""" class=""form-control"" ng-model=""step.contactID""></step-input-6>
        <step-input-6 label=""'Parent Interaction ID'""><input iservice-id=""Parent"" type=""text"" value="""" class=""form-control"" ng-model=""step.parentID""></step-input-6>
        <step-input-6 label=""'Subject'""><input iservice-id=""Subject"" type=""text"" value="""" class=""form-control"" ng-model=""step.subject""></step-input-6>
        <step-input-6 label=""'Topic ID'""><input iservice-id=""Topic"" type=""text"" value="""" class=""form-control"" ng-model=""step.topicID""></step-input-6>
        <step-input-12 label=""'Body'""><div class=""contains-editor""><textarea class=""form-control htmleditor"" ckeditor iservice-id=""Body"" ng-model=""step.bodyHtml""></textarea></div></step-input-12>
        <step-input-6 label=""'Note'""><textarea iservice-id=""Note"" type=""text"" rows=""5"" class=""form-control"" ng-model=""step.note""></textarea></step-input-6>
        <step-input-6 label=""'Property Group'""><input iservice-id=""Group"" type=""text"" value="""" class=""form-control"" ng-model=""step.groupName""> *Specified with &#36;input ... -group'xxx'&#36;</step-input-6>
        <step-input-6 label=""'Full Creation Parameters (JSON)'""><input iservice-id=""FullDetails"" type=""text"" value="""" class=""form-control"" ng-model=""step.fullDetails""></step-input-6>
        <step-input-6 label=""'Result Name'""><input iservice-id=""Result"" type=""text"" value="""" class=""form-control"" ng-model=""step.resultName"">  *Can be referenced in other steps as &#36;result -id'name'&#36;</step-input-6>
      </div></div>
    </div>
  </script>";
    #endregion

    #region ActionsActionNote
    /// <summary>
    /// Editor-side copy of the step whose field names follow the template bindings; unlike Note,
    /// none of its fields carry an underscore prefix.
    /// </summary>
    public class ActionsActionNote
    {
      public string fullDetails;
      public string groupName;
      public string parentID;
      public bool isPublic;
      public string contactID;
      public string topicID;
      public string subject;
      public string bodyHtml;
      public string note;
      public string resultName;

      #region Wrap
      /// <summary>
      /// Copies every stored field across unchanged, with no loading or checking, so it returns
      /// true in every case.
      /// </summary>
      public bool Wrap(Note step, IError ierror, Context context)
      {
        fullDetails = step.fullDetails;
        isPublic = step.isPublic;
        bodyHtml = step._bodyHtml;
        contactID = step._contactID;
        note = step._note;
        resultName = step.resultName;
        subject = step._subject;
        topicID = step._topicID;
        groupName = step.groupName;
        parentID = step._parentID;

        return true;
      }
      #endregion

      #region Validate
      static string nameValidate = nameSpace + ".ActionsActionNote.Validate";
      public bool Validate(Action.ModifyHelper helper, ref Action.IActionStep createdStep, IError ierror, Context caller)
      {
        Context context = new Context(caller, ref nameValidate);//Benchmark
        try
        {
          // Only the ID fields and the group name are trimmed; subject, body and note keep their
          // text as entered, apart from null becoming empty.
          contactID = String.NotNull(contactID).Trim();
          bodyHtml = String.NotNull(bodyHtml);
          note = String.NotNull(note);
          resultName = String.TrimOrNull(resultName);
          subject = String.NotNull(subject);
          topicID = String.NotNull(topicID).Trim();
          // The group name is lowercased here and again at run time so lookups do not depend on
          // case.
          groupName = String.NotNull(groupName).Trim().ToLower();
          parentID = String.NotNull(parentID).Trim();

          fullDetails = String.TrimOrNull(fullDetails);
          // Contact and topic are only required when no JSON details are given, since the JSON may
          // supply them at run time.
          if(Compare.Empty(fullDetails) && contactID.Length < 1)
            return ierror.UserError(context, "Must set value for contact ID.");
          if(Compare.Empty(fullDetails) && topicID.Length < 1)
            return ierror.UserError(context, "Must set value for topic ID.");

          // Reached only when the checks above pass; on a user error createdStep is left as it was
          // and no Note is made.
          Note step = new Note();
          step.fullDetails = fullDetails;
          step.isPublic = isPublic;
          step._contactID = contactID;
          step._topicID = topicID;
          step._subject = subject;
          step._bodyHtml = bodyHtml;
          step._note = note;
          step.resultName = resultName;
          step.groupName = groupName;
          step._parentID = parentID;

          createdStep = step;

          return true;
        }
        catch(Exception exception) { return ierror.ExceptionError(context, exception); }
      }
      #endregion
    }
    #endregion

    #region Encode
    static string nameEncode = nameSpace + ".Note.Encode";
    /// <summary>
    /// Writes one named parameter per line between the step markers; Decode matches entries by
    /// name, so their order here does not matter to it.
    /// </summary>
    public bool Encode(StringBuilder encoded, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameEncode);//Benchmark
      try
      {
        encoded.AppendLine("$step(" + stepParam + ")$");
        
        EncodeParameter(encoded, "fullDetails", fullDetails);
        EncodeParameter(encoded, "contactID", _contactID);
        EncodeParameter(encoded, "topicID", _topicID);
        EncodeParameter(encoded, "subject", _subject);
        EncodeParameter(encoded, "bodyHtml", _bodyHtml);
        EncodeParameter(encoded, "note", _note);
        EncodeParameter(encoded, "resultName", resultName);
        EncodeParameter(encoded, "groupName", groupName);
        EncodeParameter(encoded, "parentID", _parentID);
        // isPublic is written as a plain line rather than through EncodeParameter; Decode reads it
        // back with IsChecked.
        encoded.AppendFormat("isPublic:{0}\r\n", isPublic);

        encoded.AppendLine("$endstep$");
        
        return true;
      }
      catch(Exception exception) { return ierror.ExceptionError(context, exception); }
    }
    #endregion

    #region Decode
    static string nameDecode = nameSpace + ".Note.Decode";
    public bool Decode(string encoded, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameDecode);//Benchmark
      try
      {
        List<string> parameterNames = new List<string>();
        List<string> parameterValues = new List<string>();
        Decode(encoded, parameterNames, parameterValues);
        // Names not listed below are ignored. A "body" entry is also accepted and turned into HTML
        // into _bodyHtml; if both body and bodyHtml appear, the one later in the text wins, since
        // each simply overwrites the field.
        for(int index = 0, count = parameterNames.Count; index < count; index++)
        {
          string parameterName = parameterNames[index];
          string parameterValue = parameterValues[index];
          if(Compare.Comp(parameterName, "fullDetails"))
            fullDetails = parameterValue;
          else if(Compare.Comp(parameterName, "contactID"))
            _contactID = parameterValue;
          else if(Compare.Comp(parameterName, "topicID"))
            _topicID = parameterValue;
          else if(Compare.Comp(parameterName, "subject"))
            _subject = parameterValue;
          else if(Compare.Comp(parameterName, "bodyHtml"))
            _bodyHtml = parameterValue;
          else if(Compare.Comp(parameterName, "note"))
            _note = parameterValue;
          else if(Compare.Comp(parameterName, "resultName"))
            resultName = parameterValue;
          else if(Compare.Comp(parameterName, "groupName"))
            groupName = parameterValue;
          else if(Compare.Comp(parameterName, "parentID"))
            _parentID = parameterValue;
          else if(Compare.Comp(parameterName, "isPublic"))
            isPublic = FormSubmitter.IsChecked(parameterValue);
          else if(Compare.Comp(parameterName, "body"))
            _bodyHtml = Message.CreateHtmlBody(parameterValue);
        }

        return true;
      }
      catch(Exception exception) { return ierror.ExceptionError(context, exception); }
    }
    #endregion

    #region Execute
    static string nameExecute = nameSpace + ".Note.Execute";
    public bool Execute(FormMaker.Block arguments, string descriptionCode, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameExecute, "Create Note");//::
      try
      {
        // Arguments
        Contact callingAgent = arguments.GetLocal<Contact>("callingAgent");
        // Each argument is read from the block before any work is done; everything after depends
        // on these values, including results, which later steps read through SaveResult.
        AccessRights.Right.List accessRights = arguments.MakeValue<AccessRights.Right.List>("accessRights");
        StringTable<string> results = arguments.MakeValue<StringTable<string>>("results");
        string websiteID = arguments.GetLocal<string>("websiteID");
        StringTable<string> inputs = arguments.MakeValue<StringTable<string>>("inputs");

        List<AttachmentUpload> uploads = arguments.MakeValue<List<AttachmentUpload>>("uploads");
        
        // A user error raised while reading arguments ends the step with true; throughout this
        // method callers learn of such failures from ierror, not from the return value.
        if(ierror.HaveUserError())
          return true;


        Objects.AgentEmail.AgentEmailCreateDetails createDetails = new Objects.AgentEmail.AgentEmailCreateDetails();
        // The JSON details are applied first, and each single field below overwrites only what it
        // sets, so a filled-in form field takes precedence over the JSON.
        if(CompareID.NotEmpty(fullDetails) && !Forms.FormInputFinalizeObj(fullDetails, inputs, results, ref createDetails, ierror, context))
          return false;

        // Uploads by form input.
        createDetails.uploads = uploads;

        // _contactID
        if(CompareID.NotEmpty(_contactID) && !Forms.FormInputFinalize(_contactID, inputs, results, ref createDetails.contactID, ierror, context))
          return false;
        // _subject
        if(CompareID.NotEmpty(_subject) && !Forms.FormInputFinalize(_subject, inputs, results, ref createDetails.subject, ierror, context))
          return false;

        // _note
        if(CompareID.NotEmpty(_note) && !Forms.FormInputFinalize(_note, inputs, results, ref createDetails.note, ierror, context))
          return false;

        // Parent and topic are copied as given, without input substitution; topic is resolved
        // later by FormInputTopic.
        if(CompareID.NotEmpty(_parentID))
          createDetails.inResponseToID = _parentID;
        if(CompareID.NotEmpty(_topicID))
          createDetails.topicID = _topicID;

        // Bad data cleanup
        createDetails.contactID = String.NotNull(createDetails.contactID).Trim();
        // Cleanup runs after all overrides, so a null left by an unset JSON field or single field
        // becomes an empty string before the blank-subject check below.
        createDetails.subject = String.NotNull(createDetails.subject).Trim();
        createDetails.note = String.NotNull(createDetails.note);
        // A local lowercased copy; the stored groupName field itself is not changed here.
        string groupName = String.NotNull(this.groupName).Trim().ToLower();
        // The same flag built from autoGenerateHtmlIfMising is passed again to CreateNote as
        // onlyPlain, so body creation and finalization follow one setting.
        if(!createDetails.MakeBodyFromAction(arguments, _bodyHtml, BoolQ.IsFalse(createDetails.autoGenerateHtmlIfMising), ierror, context))
          return false;

        if(ierror.HaveUserError())
          return true;

        // Checked after MakeBodyFromAction and the cleanup above, so a subject that is only
        // whitespace is also rejected.
        if(createDetails.subject.Length < 1)
          return ierror.UserError(context, "Subject can not be blank.");
        // Checked after the subject, so a note with a blank subject reports that error first even
        // when no agent is logged in.
        if(callingAgent == null)
          return ierror.UserError(context, "Must be logged in.");
        
        
        // The agent's segment access is gathered once and passed to CreateNote, where it is used
        // when checking message and case properties.
        StringSet accessibleSegmentIDs = new StringSet();
        if(!callingAgent.GetAllSegmentAccess(accessibleSegmentIDs, ierror, context))
          return false;
        
        Contact contact = null;
        // The contact is loaded here mainly for the membership update at the end; its lookup comes
        // before topic and parent, so a bad contact is the first of those three errors reported.
        if(!EvaluateContact(createDetails.contactID, createDetails.contactID, "Contact", ref contact, ierror, context))
          return false;
        if(ierror.HaveUserError())
          return true;
        
        Topic topic = null;
        // The topic is resolved from the raw ID or form input; its segmentID and topicID go to
        // CreateNote and its segmentID to the membership check.
        if(!Forms.FormInputTopic(createDetails.topicID, inputs, results, ref topic, ierror, context))
          return false;
        if(ierror.HaveUserError())
          return true;
        
        Interaction inResponseTo = null;
        // The resolved parent, if any, decides in CreateNote which thread the note may join.
        if(!Forms.FormInputInteraction(createDetails.inResponseToID, true, inputs, results, ref inResponseTo, ierror, context))
          return false;
        if(ierror.HaveUserError())
          return true;
        
        Interaction composition = null;

        // The same group is read twice: once with false for the message properties and once with
        // true for the case properties. When no group matches, both lists stay empty and the
        // property lists already in createDetails are kept as they are.
        FormMaker.FormMaker.PropertyGroup propertyGroup = FormMaker.FormMaker.GetPropertyGroup(groupName, arguments);
        List<Properties.SetProperty> properties = new List<Properties.SetProperty>();
        if(propertyGroup != null && !propertyGroup.InteractionProperties(properties, false, ierror, context))
          return false;
        createDetails.properties.AddRange(properties);

        List<Properties.SetProperty> caseProperties = new List<Properties.SetProperty>();
        if(propertyGroup != null && !propertyGroup.InteractionProperties(caseProperties, true, ierror, context))
          return false;
        createDetails.caseProperties.AddRange(caseProperties);

        // An action named in the JSON details overrides the checkbox; this also changes the stored
        // step field for this instance.
        if(createDetails.action == Objects.AgentEmail.AgentEmailAction.NOTE_PUBLIC)
          isPublic = true;
        if(createDetails.action == Objects.AgentEmail.AgentEmailAction.NOTE_PRIVATE)
          isPublic = false;

        // A description code passed in by the caller is kept; only a missing one is chosen from
        // public or private note.
        if(descriptionCode == null)
        {
          if(!context.connection.CheckRefresh(ierror, context, context.tenant.descriptionCodes))
            return false;
          // For example, with isPublic true and no code passed in, the note is saved with
          // codeSavePublicNote's code ID; the descriptionCodes refresh just above ensures both
          // codes are loaded.
          descriptionCode = isPublic ? context.tenant.descriptionCodes.codeSavePublicNote.codeID : context.tenant.descriptionCodes.codeSavePrivateNote.codeID;
        }


        // On success composition holds the new note interaction, whose interactionID is saved
        // below; a user error inside CreateNote returns true here too, so the following
        // HaveUserError check is what stops the step.
        if(!CreateNote(arguments, websiteID, createDetails.contactID, inResponseTo, isPublic, topic.segmentID, topic.topicID, createDetails.tags, createDetails.subject, createDetails.body, createDetails.bodyHtml, BoolQ.IsFalse(createDetails.autoGenerateHtmlIfMising), createDetails.note, createDetails.properties, createDetails.caseProperties, createDetails.uploads, descriptionCode, 0, callingAgent, accessibleSegmentIDs, accessRights, ref composition, ierror, context))
          return false;
        if(ierror.HaveUserError())
          return true;


        // A public note makes the contact a member of the topic's segment if not already; private
        // notes never change membership.
        if(!contact.LoadMembership(ierror, context))
          return false;
        // The membership list is loaded before the Has test, and a contact already in the segment
        // is left alone, so repeated public notes do not add duplicates.
        if(isPublic && !contact.segmentIDs.Has(topic.segmentID) && !contact.AddSegmentMembership(topic.segmentID, ierror, context))
          return false;


        // The new note's interaction ID is saved under resultName for later steps to reference.
        if(!SaveResult(resultName, composition.interactionID, results, ierror, context))
          return false;

        return true;
      }
      catch(Exception exception) { return ierror.ExceptionError(context, exception); }
    }
    #endregion

    #region CreateNote
    /// <summary>
    /// The label passed to the context reads "Create Public Note" or "Create Private Note"
    /// depending on isPublic.
    /// </summary>
    static string nameCreateNote = nameSpace + ".Note.CreateNote";
    /// <summary>
    /// Creates the composition, sets its message and case properties, finalizes it, and marks it
    /// resolved with a note status. A user error at any point returns true with the work so far
    /// left in place.
    /// </summary>
    public static bool CreateNote(FormMaker.Block arguments, string websiteID, string customerID, Interaction inResponseTo, bool isPublic, string segmentID, string topicID, string[] tags, string subject, string body, string bodyHtml, bool onlyPlain, string note, List<Properties.SetProperty> properties, List<Properties.SetProperty> caseProperties, List<AttachmentUpload> uploads, string descriptionCode, int magic, Contact callingAgent, StringSet accessibleSegmentIDs, AccessRights.Right.List accessRights, ref Interaction composition, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameCreateNote, string.Format("Create {0} Note", isPublic ? "Public" : "Private"));//::
      try
      {
        // Message properties are checked before anything is written, so a user error here leaves
        // no composition behind; later user errors do leave partial work.
        if(!InteractionProperties.CheckMessageProperties(null, topicID, customerID, callingAgent, Interaction.Kind.Answer, true, properties, accessibleSegmentIDs, ierror, context))
          return false;
        if(ierror.HaveUserError())
          return true;

        // With no parent the thread ID is null, the open-case test below is skipped, and
        // createThread stays true.
        string threadID = inResponseTo != null ? inResponseTo.threadID : null;
        bool createThread = true;
        InteractionTypes.Type type;
        // A reply goes into an existing thread only if that case is still open by the stored
        // procedure's count; a closed or absent case means a new thread is created.
        if(CompareID.NotEmpty(threadID))
        {
          // The stored procedure's count decides the case; for example, a result of 1 keeps the
          // note in the parent's thread, while 0 leaves createThread true.
          int open = 0;
          if(!context.connection.CheckRefresh(ierror, context, context.tenant.statuses, context.tenant.descriptionCodes))
            return false;
          if(!Procedures.iServiceInteractionsCasesIsOpen.SingleResult(context.connection, threadID, CompareID.StringID(context.tenant.statuses.statusUnassigned), CompareID.StringID(context.tenant.statuses.statusQueued), null, ref open, ierror, context))
            return false;
          if(open > 0)
            createThread = false;
        }

        // Case properties are checked against whether a new thread will be made, so this must
        // follow the open-case test.
        if(!InteractionCase.CheckThreadProperties(threadID, topicID, customerID, callingAgent, createThread, caseProperties, accessibleSegmentIDs, ierror, context))
          return false;
        if(ierror.HaveUserError())
          return true;


        // The type is chosen after the thread checks and reused below for SetStatusResolved, so
        // the created composition and its resolved status share one type.
        if(!context.connection.CheckRefresh(ierror, context, context.tenant.interactionTypes))
          return false;
        type = !isPublic ? context.tenant.interactionTypes.typePrivateNote : context.tenant.interactionTypes.typeNote;


        if(!context.connection.CheckRefresh(ierror, context, context.tenant.statuses))
          return false;
        // The composition starts with the tenant's unsent status; the statuses refresh just above
        // makes sure statusUnsent is loaded before it is read.
        if(!InteractionComposition.CreateComposition(subject, body, bodyHtml, note, uploads, false, customerID, inResponseTo, topicID, context.tenant.statuses.statusUnsent, type, tags, null, descriptionCode, magic, callingAgent, accessRights, ref composition, ierror, context))
          return false;

        // Composition properties are set before FinalizeComposition, and case properties only
        // after it, because the thread ID used to load the case comes from the finalized
        // composition.
        using(new SubContext(context, string.Format("Note {0}", composition.interactionID)))
        {
          // Setting properties comes first inside this sub-context; a user error from it returns
          // true before FinalizeComposition runs, so the composition stays unfinalized.
          if(!InteractionProperties.SetMessageProperties(composition, properties, true, callingAgent, ierror, context))
            return false;
          if(ierror.HaveUserError())
            return true;

          // An empty string is passed for one of the finalize arguments; customerID and websiteID
          // come straight from Execute.
          if(!composition.FinalizeComposition(arguments, callingAgent, websiteID, customerID, "", accessibleSegmentIDs, onlyPlain, ierror, context))
            return false;
          if(ierror.HaveUserError())
            return true;


          using(new SubContext(context, "Update Case " + composition.threadID))
          {
            InteractionCase iCase = null;
            if(!context.tenant.cases.LoadCase(composition.threadID, ref iCase, ierror, context))
              return false;

            // Case properties are written only once finalization has given the composition its
            // threadID, as the case to change is loaded from that ID.
            if(!iCase.SetThreadProperties(caseProperties, callingAgent, ierror, context))
              return false;
            if(ierror.HaveUserError())
              return true;
          }


          // The resolved status differs for public and private notes, matching the interaction
          // type chosen above.
          Statuses.Status status = !isPublic ? context.tenant.statuses.statusPrivateNote : context.tenant.statuses.statusPublicNote;
          // Resolving is the last step; any user error before it leaves the composition in an
          // earlier status.
          if(!composition.SetStatusResolved(topicID, null, status, type, CompareID.GetID(callingAgent), descriptionCode, composition, ierror, context))
            return false;
          if(ierror.HaveUserError())
            return true;
        }
        
        return true;
      }
      catch(Exception exception) { return ierror.ExceptionError(context, exception); }
    }
    #endregion

    public static Note.ActionsActionNote wrapperType;
    public string fullDetails;
    public string groupName;
    /// <summary>
    /// Of the underscore fields, _parentID and _topicID are copied into createDetails as given,
    /// while _contactID, _subject and _note are each run through Forms.FormInputFinalize; _bodyHtml
    /// goes to MakeBodyFromAction.
    /// </summary>
    public string _parentID;
    /// <summary>
    /// Execute may overwrite this field when the JSON details name a public or private note action,
    /// so the value can change on the step instance across runs.
    /// </summary>
    public bool isPublic;
    public string _contactID;
    public string _topicID;
    public string _subject;
    public string _bodyHtml;
    public string _note;
    public string resultName;
  }
}
