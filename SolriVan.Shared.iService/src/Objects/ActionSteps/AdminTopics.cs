/*
 * Defines a workflow action step that adds or modifies topics, or checks a topic ID for the
 * "delete" mode, using settings resolved when the step runs. Encode and Decode turn the step's
 * four settings into name/value parameters inside a step marker and back again. The nested wrapper
 * copies settings out of a step, trims them and builds a new step from them. Execute reads the
 * mode, topic ID and details from the block's inputs and results, then sends the work to
 * TopicsAdd, TopicsModify or TopicsDelete. These methods return false for system failures and
 * return true after a user error has been recorded, so the caller can see the pending error.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SolriVan;
using Sample;
using SolriVan.Shared.iService.Objects.FormMaker;
using SolriVan.Shared.Database;

namespace SolriVan.Shared.iService.Objects.ActionSteps
{
  /// <summary>
  /// Each setting is step text that Execute passes through Forms.FormInputFinalize against the
  /// block's inputs and results to get the actual mode, topic ID and details.
  /// </summary>
  public class AdminTopics : Base, Action.IActionStep
  {
    public static AdminTopics.ActionsActionAdminTopics wrapperType;
    public string mode;
    public string topicIDField;
    public string detailsField;
    public string resultName;
    /// <summary>
    /// memberName matches the template id "adminTopics.html", and stepParam matches the
    /// "$step(AdminTopics)$" marker that Encode writes.
    /// </summary>
    public static string memberName = "adminTopics";
    public static string stepParam = "AdminTopics";
    /// <summary>
    /// AngularJS template for the step editor; its ng-model bindings (step.mode, step.topicIDField,
    /// step.detailsField, step.resultName) must keep matching the field names, or the editor stops
    /// filling them.
    /// </summary>
    public static string ngActionStepPartial = @"
  <script type=""text/ng-template"" id=""adminTopics.html"">
    <div class=""row formstep box-bg-white action-step-admin-topics"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Admin Topic</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Mode'""><input iservice-id=""Mode"" type=""text"" value="""" class=""form-control"" ng-model=""step.mode""></step-input-6>
        <step-input-6 label=""'Topic ID'""><input iservice-id=""topicID"" type=""text"" value="""" class=""form-control"" ng-model=""step.topicIDField""></step-input-6>
        <step-input-6 label=""'Details'""><input iservice-id=""Details"" type=""text"" value="""" class=""form-control"" ng-model=""step.detailsField""></step-input-6>
        <step-input-6 label=""'Result Name'""><input iservice-id=""Result"" type=""text"" value="""" class=""form-control"" ng-model=""step.resultName"">  *Can be referenced in other steps as &#36;result -id'name'&#36;</step-input-6>
      </div></div>
    </div>
  </script>";
    /// <summary>
    /// TopicsModify compares these case-insensitively against details.visibility to set the deleted
    /// and public flags it passes to topic.Modify.
    /// </summary>
    private static readonly string visibilityDeleted = "Deleted";
    private static readonly string visibilityPublic = "Public";
    private static readonly string visibilityPrivate = "Private";
    /// <summary>
    /// Each method has a static name string that is passed by ref into its Context, which tags
    /// errors raised inside that method.
    /// </summary>
    private static string nameEncode = "AdminTopics.Encode";
    public bool Encode(
    StringBuilder encoded,
    IError ierror,
    Context caller)
    {
      Context callc = new Context(caller,ref nameEncode);
      try
      {
        // Writes the start marker, then one parameter per setting, then the end marker; Decode
        // reads back the same four parameter names.
        encoded.AppendLine("$step(AdminTopics)$");
        EncodeParameter(encoded,"mode",mode);
        EncodeParameter(encoded,"topicIDField",topicIDField);
        EncodeParameter(encoded,"detailsField",detailsField);
        EncodeParameter(encoded,"resultName",resultName);
        encoded.AppendLine("$endstep$");
        return true;
      }
      catch (Exception ecp)
      {
        // Any exception is handed to ierror, and Encode returns whatever ExceptionError returns.
        return ierror.ExceptionError(callc,ecp);
      }
    }

    private static string nameDecode = "AdminTopics.Decode";
    public bool Decode(
    string encoded,
    IError ierror,
    Context caller)
    {
      Context callc = new Context(caller,ref nameDecode);
      try
      {
        List<string> parameterNames = new List<string>();
        List<string> parameterValues = new List<string>();
        // Base.Decode fills two parallel lists, so the name at index i goes with the value at
        // index i.
        Base.Decode(encoded,parameterNames,parameterValues);
        int icount = parameterNames.Count;
        for (int i = 0; i < icount; i++)
        {
          string name = parameterNames[i];
          string value = parameterValues[i];
          // Unknown names are ignored, a repeated name overwrites the earlier value, and a setting
          // that is not present keeps its current value.
          if (Compare.Comp(name,"mode"))
          { this.mode = value; }
          else if (Compare.Comp(name,"topicIDField"))
          { this.topicIDField = value; }
          else if (Compare.Comp(name,"detailsField"))
          { this.detailsField = value; }
          else if (Compare.Comp(name,"resultName"))
          { this.resultName = value; }
        }
        return true;
      }
      catch (Exception ecp)
      {
        return ierror.ExceptionError(callc,ecp);
      }
    }

    /// <summary>
    /// Editable form of the step: Wrap copies a step's settings into it, and Validate builds a
    /// fresh AdminTopics step from it.
    /// </summary>
    public class ActionsActionAdminTopics
    {
      public string mode;
      public string topicIDField;
      public string detailsField;
      public string resultName;
      private static string nameValidate = "AdminTopics.Validate";
      /// <summary>
      /// Copies the settings as they are, with no trimming; trimming happens only in Validate.
      /// </summary>
      public bool Wrap(
      AdminTopics step,
      IError ierror,
      Context context)
      {
        this.mode = step.mode;
        this.topicIDField = step.topicIDField;
        this.detailsField = step.detailsField;
        this.resultName = step.resultName;
        return true;
      }

      /// <summary>
      /// Nulls pass through String.NotNull before Trim, so no value is left null, and the new step
      /// is returned through createdStep.
      /// </summary>
      public bool Validate(
      Action.ModifyHelper helper,
      ref Action.IActionStep createdStep,
      IError ierror,
      Context caller)
      {
        Context callc = new Context(caller,ref nameValidate);
        try
        {
          this.mode = String.NotNull(this.mode).Trim();
          this.topicIDField = String.NotNull(this.topicIDField).Trim();
          this.detailsField = String.NotNull(this.detailsField).Trim();
          this.resultName = String.NotNull(this.resultName).Trim();
          AdminTopics at = new AdminTopics();
          at.mode = this.mode;
          at.topicIDField = this.topicIDField;
          at.detailsField = this.detailsField;
          at.resultName = this.resultName;
          createdStep = at;
          return true;
        }
        catch (Exception ecp)
        {
          return ierror.ExceptionError(callc,ecp);
        }
      }
    }

    private static string nameTopicCanModify = "AdminTopics.TopicCanModify";
    /// <summary>
    /// Access needs a calling agent that has agentInfo and the tenant's Tab.Admin.Segments right;
    /// otherwise a user error is recorded, and the result of UserError is returned.
    /// </summary>
    public static bool TopicCanModify(
    Contact callingAgent,
    AccessRights.Right.List accessRights,
    IError ierror,
    Context caller)
    {
      Context callc = new Context(caller,ref nameTopicCanModify);
      try
      {
        if (callingAgent == null
        || callingAgent.agentInfo == null
        || !accessRights.Has(callc.tenant.accessRights.rightTabAdminSegments.right))
        {
          return ierror.UserError(callc,"Access denied (Tab.Admin.Segments).");
        }
        return true;
      }
      catch (Exception ecp)
      {
        return ierror.ExceptionError(callc,ecp);
      }
    }

    private static string nameExecute = "AdminTopics.Execute";
    public bool Execute(
    Block block,
    string descriptionCode,
    IError ierror,
    Context caller)
    {
      Context callc = new Context(caller,ref nameExecute,"Topic Admin");
      try
      {
        // If an earlier step already recorded a user error, nothing runs and true is returned so
        // that error stays the one reported.
        if (ierror.HaveUserError())
        { return true; }
        StringTable<string> results = block.MakeValue<StringTable<string>>("results");
        StringTable<string> inputs = block.MakeValue<StringTable<string>>("inputs");
        string topicID = null;
        // The topic ID is resolved for every mode, even "new", which does not use it.
        if (!Forms.FormInputFinalize(this.topicIDField,inputs,results,ref topicID,ierror,callc))
        { return false; }
        Topics.TopicsGetByIDResult details = null;
        if (!Forms.FormInputFinalizeObj<Topics.TopicsGetByIDResult>(this.detailsField,inputs,results,ref details,ierror,callc))
        { return false; }
        details = Pointer.KeepNotNull<Topics.TopicsGetByIDResult>(details);
        // Name, segment ID, parent ID and visibility are trimmed, while the filter and service
        // level IDs are only kept from being null; skills and properties also pass through
        // String.NotNull.
        details.name = String.NotNull(details.name).Trim();
        details.segmentID = String.NotNull(details.segmentID).Trim();
        details.parentID = String.NotNull(details.parentID).Trim();
        details.askAQuestionFilterID = String.NotNull(details.askAQuestionFilterID);
        details.serviceLevelID = String.NotNull(details.serviceLevelID);
        details.visibility = String.NotNull(details.visibility).Trim();
        details.skills = String.NotNull<string>(details.skills);
        details.properties = String.NotNull<string>(details.properties);
        string smode = null;
        if (!Forms.FormInputFinalize(this.mode,inputs,results,ref smode,ierror,callc))
        { return false; }
        // Only "new", "modify" and "delete" are accepted; any other resolved mode, including an
        // empty one, gives the "Invalid mode" user error.
        if (Compare.Comp(smode,"new"))
        {
          return this.TopicsAdd(block,details,ierror,callc);
        }
        else if (Compare.Comp(smode,"modify"))
        {
          return this.TopicsModify(block,topicID,details,ierror,callc);
        }
        else if (Compare.Comp(smode,"delete"))
        {
          return this.TopicsDelete(block,topicID,ierror,callc);
        }
        return ierror.UserError(callc,"Invalid mode for topics admin.");
      }
      catch (Exception ecp)
      {
        return ierror.ExceptionError(callc,ecp);
      }
    }

    private static string nameTopicsAdd = "AdminTopics.TopicsAdd";
    /// <summary>
    /// Runs its checks in order: name present, segment found, segment rights, root rule and parent
    /// ID valid. It then creates the topic, saves its ID under resultName and calls TopicsModify to
    /// apply the remaining details.
    /// </summary>
    public bool TopicsAdd(
    Block block,
    Topics.TopicsGetByIDResult details,
    IError ierror,
    Context caller)
    {
      Context callc = new Context(caller,ref nameTopicsAdd,"New");
      try
      {
        StringTable<string> results = block.MakeValue<StringTable<string>>("results");
        Contact callingAgent = block.GetLocal<Contact>("callingAgent");
        AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
        StringSet accessibleSegmentIDs = block.MakeValue<StringSet>("accessibleSegmentIDs");
        // The name was trimmed in Execute, so a name made only of spaces is rejected here as
        // blank.
        if (CompareID.EmptyID(details.name))
        {
          return ierror.UserError(callc,"Topic name can not be blank.");
        }
        Segment segment = null;
        if (!callc.tenant.segments.LookForSegment(details.segmentID,ref segment,ierror,callc))
        { return false; }
        // A user error recorded by LookForSegment stops the add here with true, before segment
        // rights are checked.
        if (ierror.HaveUserError())
        { return true; }
        if (!AdminSegments.SegmentCanModify(callingAgent,accessRights,details.segmentID,accessibleSegmentIDs,ierror,callc))
        { return false; }
        if (ierror.HaveUserError())
        { return true; }
        // A segment has at most one root topic; for example, a blank parentID in a segment whose
        // rootTopicID is already set is refused.
        if (CompareID.EmptyID(details.parentID) && CompareID.NotEmpty(segment.rootTopicID))
        {
          return ierror.UserError(callc,"Can not create topic with no parent, a root topic already exists.");
        }
        if (!Topics.ValidateTopicID(details.parentID,false,ierror,callc)) { return false; }
        if (ierror.HaveUserError())
        { return true; }
        Topic topic = null;
        if (!callc.tenant.topics.CreateTopic(details.segmentID,details.name,details.parentID,ref topic,ierror,callc))
        { return false; }
        // The new topic ID is saved to results before TopicsModify runs, so it stays in results
        // even if a later modify check fails.
        if (!Base.SaveResult(this.resultName,topic.topicID,results,ierror,callc))
        { return false; }
        // The settings the create call did not cover, such as visibility, skills and properties,
        // are set by running the full modify path on the new topic.
        return this.TopicsModify(block,topic.topicID,details,ierror,callc);
      }
      catch (Exception ecp)
      {
        return ierror.ExceptionError(callc,ecp);
      }
    }

    private static string nameTopicsModify = "AdminTopics.TopicsModify";
    /// <summary>
    /// All checks run before any write. The writes come at the end in this order: topic.Modify,
    /// then ModifyParent, then the skill and property commits. If a later write fails, the earlier
    /// writes are not undone by this method.
    /// </summary>
    public bool TopicsModify(
    Block block,
    string topicID,
    Topics.TopicsGetByIDResult details,
    IError ierror,
    Context caller)
    {
      Context callc = new Context(caller,ref nameTopicsModify,"Modify");
      try
      {
        Contact callingAgent = block.GetLocal<Contact>("callingAgent");
        AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
        StringSet accessibleSegmentIDs = block.MakeValue<StringSet>("accessibleSegmentIDs");
        if (!AdminTopics.TopicCanModify(callingAgent,accessRights,ierror,callc)) { return false; }
        if (ierror.HaveUserError())
        { return true; }
        Topic topic = null;
        if (!callc.tenant.topics.LookForTopic(topicID,ref topic,ierror,callc))
        { return false; }
        if (topic == null)
        { return ierror.UserError(callc,"Invalid topic ID '{0}' specified.",topicID); }
        // Only a name that is exactly empty is refused; Execute has already trimmed it.
        if (details.name == "")
        {
          return ierror.UserError(callc,"Topic name can not be blank.");
        }
        // Skills are refreshed here because the skill lookups in isValidIDForSkills read
        // callc.tenant.skills later on.
        if (!callc.connection.CheckRefresh(ierror,callc,
         new CachedData[] { callc.tenant.skills }))
        {
          return false;
        }
        Segment segment = null;
        // The segment comes from the topic's current segmentID; details.segmentID is not read
        // anywhere on the modify path.
        if (!callc.tenant.segments.LoadSegment(topic.segmentID,ref segment,ierror,callc))
        { return false; }
        if (!AdminSegments.SegmentCanModify(callingAgent,accessRights,topic.segmentID,accessibleSegmentIDs,ierror,callc))
        { return false; }
        if (ierror.HaveUserError())
        { return true; }
        // Property definitions are refreshed before isValidIDForProperties reads them.
        if (!callc.connection.CheckRefresh(ierror,callc,
         new CachedData[] { callc.tenant.interactionPropertyDefinitions }))
        {
          return false;
        }
        if (!topic.LoadSkills(ierror,callc)) { return false; }
        if (!topic.LoadProperties(ierror,callc)) { return false; }
        bool isDeleted;
        bool isPublic;
        // For example, "public" gives isDeleted false and isPublic true, "DELETED" gives isDeleted
        // true and isPublic false, and "" or any other text is an invalid visibility.
        if (string.Compare(details.visibility,visibilityDeleted,true) == 0)
        { isDeleted = true; isPublic = false; }
        else if (string.Compare(details.visibility,visibilityPublic,true) == 0)
        { isDeleted = false; isPublic = true; }
        else if (string.Compare(details.visibility,visibilityPrivate,true) == 0)
        { isDeleted = false; isPublic = false; }
        else
        {
          return ierror.UserError(callc,"Invalid visibility setting specified.");
        }
        if (!AutoResponses.ValidateAutoResponseID(details.autoResponseID,true,ierror,callc))
        { return false; }
        if (ierror.HaveUserError())
        { return true; }
        if (!AutoResponses.ValidateAutoResponseID(details.agentNotifyID,true,ierror,callc))
        { return false; }
        if (ierror.HaveUserError())
        { return true; }
        // The service level is checked only when one is given; an empty ID is passed to
        // topic.Modify unchecked.
        if (!Compare.Empty(details.serviceLevelID))
        {
          if (!callc.connection.CheckRefresh(ierror,callc,
           new CachedData[] { callc.tenant.serviceLevels }))
          {
            return false;
          }
          if (callc.tenant.serviceLevels.serviceLevelsByID.Get(details.serviceLevelID) == null)
          {
            return ierror.UserError(callc,"Invalid service level ID specified: {0}",details.serviceLevelID);
          }
        }
        if (!Filters.ValidateFilterID(details.askAQuestionFilterID,true,ierror,callc))
        { return false; }
        if (ierror.HaveUserError())
        { return true; }
        // A blank parent is allowed only if the topic has no parent now, so a child topic cannot
        // be turned into a root topic.
        if (Compare.Empty(details.parentID))
        {
          if (CompareID.NotEmpty(topic.parentID))
          {
            return ierror.UserError(callc,"This topic must have a parent topic.");
          }
        }
        else
        {
          if (!Topics.ValidateTopicID(details.parentID,false,ierror,callc)) { return false; }
          if (ierror.HaveUserError())
          { return true; }
          // This walks up from the proposed parent to the root. For example, if topic T gets
          // parent P and P's chain is P→Q→T, the walk meets T and the change is refused. The loop
          // ends when GetTopicParentID gives back an empty ID.
          string topicParentID = details.parentID;
          while (CompareID.NotEmpty(topicParentID))
          {
            if (CompareID.SameID(topicParentID,topicID))
            {
              return ierror.UserError(callc,"Topic can not be a child of one of its child topics.");
            }
            if (!callc.tenant.topics.GetTopicParentID(topicParentID,ref topicParentID,ierror,callc))
            { return false; }
          }
        }
        // These three delegates let ModifyIDList.Helper check skill IDs against the tenant's
        // skills and add or remove them on the topic.
        ModifyIDList.IsValidID isValidIDForSkills = (string ID,ref bool valid) =>
        {
          Skill skill = null;
          if (!callc.tenant.skills.GetSkill(ID,ref skill,ierror,callc))
          { return false; }
          valid = skill != null;
          return true;
        };
        ModifyIDList.AddItem addItemForSkills = (string ID) =>
        {
          return topic.AddSkill(ID,ierror,callc);
        };
        ModifyIDList.RemoveItem removeItemForSkills = (string ID) =>
        {
          return topic.RemoveSkill(ID,ierror,callc);
        };
        ModifyIDList.Helper skillsModify = new ModifyIDList.Helper("skill ID"
        ,topic.skillIDs
        ,isValidIDForSkills
        ,addItemForSkills
        ,removeItemForSkills);
        // Validate runs against details.skills and the topic's current skillIDs; the changes are
        // applied only later, by Commit, after topic.Modify and any parent change.
        if (!skillsModify.Validate(details.skills,ierror,callc)) { return false; }
        if (ierror.HaveUserError())
        { return true; }
        // This is the same helper setup as for skills, but it uses interaction property
        // definitions and the topic's propertyIDs.
        ModifyIDList.IsValidID isValidIDForProperties = (string ID,ref bool valid) =>
        {
          InteractionPropertyDefinition iproperty = null;
          if (!callc.tenant.interactionPropertyDefinitions.GetDefinition(ID,ref iproperty,ierror,callc))
          { return false; }
          valid = iproperty != null;
          return true;
        };
        ModifyIDList.AddItem addItemForProperties = (string ID) =>
        {
          return topic.AddProperty(ID,ierror,callc);
        };
        ModifyIDList.RemoveItem removeItemForProperties = (string ID) =>
        {
          return topic.RemoveProperty(ID,ierror,callc);
        };
        ModifyIDList.Helper propertiesModify = new ModifyIDList.Helper("property definition ID"
        ,topic.propertyIDs
        ,isValidIDForProperties
        ,addItemForProperties
        ,removeItemForProperties);
        if (!propertiesModify.Validate(details.properties,ierror,callc)) { return false; }
        if (ierror.HaveUserError())
        { return true; }
        if (!topic.Modify(details.name
          ,details.autoResponseID,details.neverAutoResponse
          ,details.agentNotifyID,details.neverAgentNotify
          ,details.askAQuestionFilterID
          ,isDeleted,isPublic,details.serviceLevelID,ierror,callc))
        {
          return false;
        }
        // The parent is written only when it differs from the current one, which avoids an extra
        // write when the parent is unchanged.
        if (CompareID.DiffID(topic.parentID,details.parentID))
        {
          if (!topic.ModifyParent(details.parentID,ierror,callc))
          { return false; }
        }
        // Skills are committed before properties; if the properties commit fails, the skill
        // changes stay in place.
        if (!skillsModify.Commit(ierror,callc))
        { return false; }
        if (!propertiesModify.Commit(ierror,callc))
        { return false; }
      }
      catch (Exception ecp)
      {
        return ierror.ExceptionError(callc,ecp);
      }
      // This is reached only when every step in the try block succeeded.
      return true;
    }

    private static string nameTopicsDelete = "AdminTopics.TopicsDelete";
    /// <summary>
    /// Checks the caller's topic rights and that topicID names an existing topic, recording a user
    /// error if either fails; otherwise it returns true without changing the topic.
    /// </summary>
    public bool TopicsDelete(
    Block block,
    string topicID,
    IError ierror,
    Context caller)
    {
      Context callc = new Context(caller,ref nameTopicsDelete,"Delete");
      try
      {
        AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
        // Unlike TopicsModify, there is no segment-level SegmentCanModify check here; only the
        // Tab.Admin.Segments right is required.
        if (!TopicCanModify(block.GetLocal<Contact>("callingAgent"),accessRights,ierror,callc))
        { return false; }
        if (ierror.HaveUserError())
        { return true; }
        Topic topic = null;
        if (!callc.tenant.topics.LookForTopic(topicID,ref topic,ierror,callc))
        { return false; }
        if (topic == null)
        { return ierror.UserError(callc,"Invalid topic ID '{0}' specified.",topicID); }
        return true;
      }
      catch (Exception ecp)
      {
        return ierror.ExceptionError(callc,ecp);
      }
    }
  }
}
