/*
 * Renders admin template content for five kinds of tenant data: contact types, lists, segments,
 * service levels and mass-mailing lists. Each class pairs a Repeat handler with a Value handler.
 * Repeat fetches the item IDs in sorted order and, for each one, builds a child FormMaker carrying
 * the item's index and the total count. It stores the current item in a block local, evaluates the
 * body and appends the output. Value resolves a source from the regex match, branches on a
 * parameter name, loads the item only when that branch needs it, and writes the field through one
 * of the parent's Encode methods. Every method reports failure by returning false and routes
 * caught exceptions through ierror.ExceptionError.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;

using SolriVan;
using SolriVan.Shared.iService;
using SolriVan.Shared.iService.Objects.FormMaker;

namespace SolriVan.Shared.iService.Objects.FormMaker
{
  /// <summary>
  /// Handles contact types. Repeat yields one body copy per type, and Value reads the id, name,
  /// count or rightIDs of a type.
  /// </summary>
  public class AdminUserType : IRepeat, IValue
  {
    /// <summary>
    /// Static, so one value is shared by every instance and call of this handler; it is passed by
    /// reference to each Context created in Repeat.
    /// </summary>
    private static string nameRepeat;
    private static string nameValue;

    /// <summary>
    /// Claims a repeat only when the "usertypesparam" group compares equal to "admin" under
    /// Compare.Comp; other repeat forms fall to other handlers.
    /// </summary>
    public bool IsRepeatMatch(Match match) {
      return Compare.Comp(match.Groups["usertypesparam"].Value, "admin");
    }
    /// <summary>
    /// Lacking rights is not a failure: the method returns true and leaves repeatedBody untouched,
    /// so the block renders as nothing.
    /// </summary>
    public bool Repeat(FormMaker parent, Block block, string body, ref string repeatedBody, IError ierror, Context caller) {
      Context context = new Context(caller, ref AdminUserType.nameRepeat);
      try
      {
        // The lowercased "repeatprefix" group goes to String.TrimOrDefault, with "usertype" as the
        // default; the result is the prefix each child FormMaker is built with.
        string prefix = String.TrimOrDefault(block.match.Groups["repeatprefix"].Value.ToLower(), "usertype");
        AccessRights.Right.List rights = block.MakeValue<AccessRights.Right.List>("accessRights");
        // Holding any one of the three rights is enough to list contact types; only a caller with
        // none of them gets empty output.
        if (!rights.Has(context.tenant.accessRights.rightTabAdminUserTypes.right) && !rights.Has(context.tenant.accessRights.rightTabAdminAgents.right) && !rights.Has(context.tenant.accessRights.rightTabCustomerInfoCreate.right))
        {
          return true;
        }
        List<string> typeIDs = new List<string>();
        // A false from the sorted-ID lookup ends the repeat with false before any body is
        // produced.
        if (!context.tenant.contactTypes.ContactTypeIDsSorted(ref typeIDs, ierror, context))
        {
          return false;
        }
        int i = 0;
        int count = typeIDs.Count;
        // If a later item fails, the output already appended for earlier items stays in
        // repeatedBody even though the method returns false.
        while (i < count)
        {
          // The child FormMaker gets the item's position and the total count; with three types it
          // is built with indexes 0, 1 and 2 and a count of 3 each time.
          FormMaker formMaker = new FormMaker(parent, block, prefix, i, count);
          ContactType contactType = null;
          // The full type is loaded so the local below holds the ID read from the loaded object; a
          // failed load stops the loop at this item.
          if (!context.tenant.contactTypes.LoadContactType(typeIDs[i], ref contactType, ierror, context))
          {
            return false;
          }

          // The same block local is overwritten on each pass, so the body sees only the current
          // type's ID; after the loop it still holds the last one.
          block.SetLocal("repeatUsertypeID", contactType.typeID);

          string value = "";
          // Output from a failed evaluation is not appended.
          if (!formMaker.Evaluate(body, ref value, ierror, context))
          {
            return false;
          }
          repeatedBody += value;
          i++;
        }
        return true;
      }
      catch (Exception ex)
      {
        return ierror.ExceptionError(context, ex);
      }
    }
    /// <summary>
    /// Any non-empty "usertypeparam" group routes the value to this handler, including parameter
    /// names none of the branches below handle.
    /// </summary>
    public bool IsValueMatch(Match match) {
      return match.Groups["usertypeparam"].Value.Length > 0;
    }
    /// <summary>
    /// value is cleared first, so an unrecognised parameter returns true with an empty string.
    /// </summary>
    public bool Value(FormMaker parent, Block block, Match match, ref string value, IError ierror, Context caller) {
      Context context = new Context(caller, ref AdminUserType.nameValue);
      try
      {
        value = "";
        // The source is filled by block.GetUsertype from the match; the type itself is only read
        // later, through LoadUsertype.
        Block.UsertypeSource source = new Block.UsertypeSource("value-usertype");
        if (!block.GetUsertype(match, source, ierror, context))
        {
          return false;
        }
        string param = match.Groups["usertypeparam"].Value;
        if (Compare.Comp(param, "id"))
        {
          if (!source.LoadUsertype(block, ierror, context))
          {
            return false;
          }
          // A type that cannot be found is not an error: the method returns true and value stays
          // empty.
          if (source.usertype == null)
          {
            return true;
          }
          value = parent.EncodePlain(source.usertype.typeID);
        }
        else if (Compare.Comp(param, "name"))
        {
          if (!source.LoadUsertype(block, ierror, context))
          {
            return false;
          }
          if (source.usertype == null)
          {
            return true;
          }
          value = parent.EncodePlain(source.usertype.name);
        }
        else if (Compare.Comp(param, "count"))
        {
          // The default is set before loading, so a missing type renders "0" rather than an empty
          // string.
          value = "0";
          if (!source.LoadUsertype(block, ierror, context))
          {
            return false;
          }
          if (source.usertype == null)
          {
            return true;
          }
          int typeCount = 0;
          // The count is looked up by typeID through the tenant's contact types; a lookup failure
          // returns false and leaves "0" in value.
          if (!context.tenant.contactTypes.TypeCount(source.usertype.typeID, ref typeCount, ierror, context))
          {
            return false;
          }
          value = parent.Encode(typeCount);
        }
        else if (Compare.Comp(param, "rightIDs"))
        {
          value = "[]";
          if (!source.LoadUsertype(block, ierror, context))
          {
            return false;
          }
          if (source.usertype == null)
          {
            return true;
          }
          // The right IDs are serialised into a JSON array and passed through EncodeJson; a
          // missing type leaves the literal "[]".
          value = parent.EncodeJson(new JavaScriptSerializer().Serialize(source.usertype.rightIDs.Items));
        }
        return true;
      }
      catch (Exception ex)
      {
        return ierror.ExceptionError(context, ex);
      }
    }
  }

  /// <summary>
  /// Handles lists. Repeat yields one body copy per list ID, and Value reads the id, name,
  /// description, values or delete effects of a list.
  /// </summary>
  public class AdminList : IRepeat, IValue
  {
    private static string nameRepeat;
    private static string nameValue;

    /// <summary>
    /// Claims the repeat only when "listsparam" compares equal to "admin".
    /// </summary>
    public bool IsRepeatMatch(Match match) {
      return Compare.Comp(match.Groups["listsparam"].Value, "admin");
    }
    public bool Repeat(FormMaker parent, Block block, string body, ref string repeatedBody, IError ierror, Context caller) {
      Context context = new Context(caller, ref AdminList.nameRepeat);
      try
      {
        // "list" is the default prefix handed to String.TrimOrDefault here.
        string prefix = String.TrimOrDefault(block.match.Groups["repeatprefix"].Value.ToLower(), "list");
        AccessRights.Right.List rights = block.MakeValue<AccessRights.Right.List>("accessRights");
        // Any one of the lists, contact-property or interaction-property admin rights allows the
        // listing; without all three the output is empty and the result is true.
        if (!rights.Has(context.tenant.accessRights.rightTabAdminLists.right) && !rights.Has(context.tenant.accessRights.rightTabAdminContactProperties.right) && !rights.Has(context.tenant.accessRights.rightTabAdminInteractionProperties.right))
        {
          return true;
        }
        List<string> listIDs = new List<string>();
        // Unlike the contact-type repeat, no list is loaded per item; only its ID reaches the
        // body.
        if (!context.tenant.lists.DetailIDsSorted(ref listIDs, ierror, context))
        {
          return false;
        }
        int i = 0;
        int count = listIDs.Count;
        while (i < count)
        {
          FormMaker formMaker = new FormMaker(parent, block, prefix, i, count);

          // The shared local is overwritten on each pass and holds the last list ID after the
          // loop.
          block.SetLocal("repeatListID", listIDs[i]);
          
          string value = "";
          // If evaluation fails partway through, the bodies of earlier lists remain appended.
          if (!formMaker.Evaluate(body, ref value, ierror, context))
          {
            return false;
          }
          repeatedBody += value;
          i++;
        }
        return true;
      }
      catch (Exception ex)
      {
        return ierror.ExceptionError(context, ex);
      }
    }
    public bool IsValueMatch(Match match) {
      return match.Groups["listparam"].Value.Length > 0;
    }
    public bool Value(FormMaker parent, Block block, Match match, ref string value, IError ierror, Context caller) {
      Context context = new Context(caller, ref AdminList.nameValue);
      try
      {
        value = "";
        // The source is filled by block.GetList; LoadList runs only in branches that read list
        // fields.
        Block.ListSource source = new Block.ListSource("value-list");
        if (!block.GetList(match, source, ierror, context))
        {
          return false;
        }
        string param = match.Groups["listparam"].Value;
        if (Compare.Comp(param, "id"))
        {
          if (!source.LoadList(block, ierror, context))
          {
            return false;
          }
          // A missing list yields true with an empty value, which matches how the other branches
          // handle it.
          if (source.list == null)
          {
            return true;
          }
          value = parent.EncodePlain(source.list.listID);
        }
        else if (Compare.Comp(param, "name"))
        {
          if (!source.LoadList(block, ierror, context))
          {
            return false;
          }
          if (source.list == null)
          {
            return true;
          }
          value = parent.EncodePlain(source.list.name);
        }
        else if (Compare.Comp(param, "description"))
        {
          if (!source.LoadList(block, ierror, context))
          {
            return false;
          }
          if (source.list == null)
          {
            return true;
          }
          value = parent.EncodePlain("");
        }
        else if (Compare.Comp(param, "values"))
        {
          // A missing list renders the literal "[]"; otherwise values.Items is serialised to JSON.
          value = "[]";
          if (!source.LoadList(block, ierror, context))
          {
            return false;
          }
          if (source.list == null)
          {
            return true;
          }
          value = parent.EncodeJson(new JavaScriptSerializer().Serialize(source.list.values.Items));
        }
        else if (Compare.Comp(param, "deleteeffects"))
        {
          // "{}" is what a missing list renders; a failure in AdditionalDetail.DeleteEffects
          // returns false with value still "{}".
          value = "{}";
          if (!source.LoadList(block, ierror, context))
          {
            return false;
          }
          if (source.list == null)
          {
            return true;
          }
          // The result object is filled by AdditionalDetail.DeleteEffects and then serialised
          // whole to JSON.
          Lists.ListsDeleteEffectResult listsDeleteEffectResult = new Lists.ListsDeleteEffectResult();
          if (!AdditionalDetail.DeleteEffects(block, source.list, listsDeleteEffectResult, ierror, context))
          {
            return false;
          }
          value = parent.EncodeJson(new JavaScriptSerializer().Serialize(listsDeleteEffectResult));
        }
        return true;
      }
      catch (Exception ex)
      {
        return ierror.ExceptionError(context, ex);
      }
    }
  }

  /// <summary>
  /// Handles segments. Repeat walks the segment tree, keeping only the segments the caller may see,
  /// and Value reads segment fields. Several fields are served from the segment ID alone, without
  /// loading the segment.
  /// </summary>
  public class AdminSegment : IRepeat, IValue
  {
    private static string nameRepeat;
    private static string nameValue;

    /// <summary>
    /// Claims the repeat only when "segmentsparam" compares equal to "admin".
    /// </summary>
    public bool IsRepeatMatch(Match match) {
      return Compare.Comp(match.Groups["segmentsparam"].Value, "admin");
    }
    public bool Repeat(FormMaker parent, Block block, string body, ref string repeatedBody, IError ierror, Context caller) {
      Context context = new Context(caller, ref AdminSegment.nameRepeat);
      try
      {
        string prefix = String.TrimOrDefault(block.match.Groups["repeatprefix"].Value.ToLower(), "segment");
        // The tenant, the calling agent and the set of accessible segment IDs come from block
        // locals rather than from the context.
        Tenant tenant = block.GetLocal<Tenant>("tenant");
        string websiteID = block.GetLocal<string>("websiteID");
        Contact callingAgent = block.GetLocal<Contact>("callingAgent");
        AccessRights.Right.List rights = block.MakeValue<AccessRights.Right.List>("accessRights");
        SolriVan.Shared.Database.Connection connection = block.GetLocal<SolriVan.Shared.Database.Connection>("connection");
        // MakeValue supplies the set of segment IDs the caller may access; it is consulted only
        // for callers who are not agents.
        Sample.StringSet accessibleSegmentIDs = block.MakeValue<Sample.StringSet>("accessibleSegmentIDs");
        List<string> segmentIDs = new List<string>();
        // IDs are read in tree order from the tenant taken from the block local; a failure returns
        // false before anything is rendered.
        if (!tenant.segments.SegmentIDsSortedTree(ref segmentIDs, ierror, context))
        {
          return false;
        }
        bool isAgent = false;
        // Agent status decides whether filtering applies at all; a failed check aborts the repeat.
        if (!Contact.IsAgent(callingAgent, ref isAgent, ierror, context))
        {
          return false;
        }
        // The loop runs over an array snapshot because items are removed from segmentIDs itself,
        // which would shift positions in a loop over the list.
        string[] allSegmentIDs = segmentIDs.ToArray();
        for (int i = 0; i < allSegmentIDs.Length; i++)
        {
          string item = allSegmentIDs[i];
          // Non-agents keep only accessible IDs, and agents keep everything. For example, tree IDs
          // [A, B, C] with accessible {A, C} and a non-agent caller leave [A, C].
          if (!isAgent && !accessibleSegmentIDs.Has(item))
          {
            // List.Remove deletes the first matching entry, so tree order is kept for the
            // survivors.
            segmentIDs.Remove(item);
          }
        }
        int j = 0;
        // The count is taken after filtering, so indexes and totals given to each FormMaker
        // describe only the visible segments.
        int count = segmentIDs.Count;
        while (j < count)
        {
          FormMaker formMaker = new FormMaker(parent, block, prefix, j, count);

          // The current segment ID is exposed to the body through this block local, which is
          // overwritten on each pass.
          block.SetLocal("repeatSegmentID", segmentIDs[j]);
          
          string value = "";
          if (!formMaker.Evaluate(body, ref value, ierror, context))
          {
            return false;
          }
          repeatedBody += value;
          j++;
        }
        return true;
      }
      catch (Exception ex)
      {
        return ierror.ExceptionError(context, ex);
      }
    }
    public bool IsValueMatch(Match match) {
      return match.Groups["segmentparam"].Value.Length > 0;
    }
    public bool Value(FormMaker parent, Block block, Match match, ref string value, IError ierror, Context caller) {
      Context context = new Context(caller, ref AdminSegment.nameValue);
      try
      {
        value = "";
        // The source is filled by block.GetSegment; GetSegmentID may already hold an ID without
        // the segment being loaded.
        Block.SegmentSource source = new Block.SegmentSource("value-segment");
        if (!block.GetSegment(match, source, ierror, context))
        {
          return false;
        }
        string param = match.Groups["segmentparam"].Value;
        if (Compare.Comp(param, "id"))
        {
          // When the source already knows an ID, it is emitted directly; otherwise the segment is
          // loaded and its own ID is used.
          string segmentID = source.GetSegmentID();
          if (CompareID.NotEmpty(segmentID))
          {
            value = parent.EncodePlain(segmentID);
          }
          else
          {
            if (!source.LoadSegment(block, ierror, context))
            {
              return false;
            }
            if (source.segment == null)
            {
              return true;
            }
            value = parent.EncodePlain(source.segment.segmentID);
          }
        }
        else if (Compare.Comp(param, "name"))
        {
          string segmentID2 = source.GetSegmentID();
          if (CompareID.NotEmpty(segmentID2))
          {
            // The tenant's hidden segment is rendered under the fixed name "Global" instead of its
            // stored name.
            string hiddenSegmentID = null;
            if (!context.tenant.segments.GetHiddenSegmentID(ref hiddenSegmentID, ierror, context))
            {
              return false;
            }
            if (CompareID.SameID(hiddenSegmentID, segmentID2))
            {
              value = parent.EncodePlain("Global");
            }
            else
            {
              // GetSegmentName writes the raw name into value, which is then replaced by its
              // encoded form.
              if (!context.tenant.segments.GetSegmentName(segmentID2, ref value, ierror, context))
              {
                return false;
              }
              value = parent.EncodePlain(value);
            }
          }
          else
          {
            if (!source.LoadSegment(block, ierror, context))
            {
              return false;
            }
            if (source.segment == null)
            {
              return true;
            }
            value = parent.EncodePlain(source.segment.name);
          }
        }
        else if (Compare.Comp(param, "description"))
        {
          if (!source.LoadSegment(block, ierror, context))
          {
            return false;
          }
          if (source.segment == null)
          {
            return true;
          }
          value = parent.EncodePlain(source.segment.description);
        }
        else if (Compare.Comp(param, "parentID"))
        {
          string segmentID3 = source.GetSegmentID();
          if (CompareID.NotEmpty(segmentID3))
          {
            // The parent ID is looked up by segment ID without loading the segment; value is
            // reused as the output buffer and then encoded.
            if (!context.tenant.segments.GetSegmentParentID(segmentID3, ref value, ierror, context))
            {
              return false;
            }
            value = parent.EncodePlain(value);
          }
          else
          {
            if (!source.LoadSegment(block, ierror, context))
            {
              return false;
            }
            if (source.segment == null)
            {
              return true;
            }
            value = parent.EncodePlain(source.segment.parentID);
          }
        }
        else if (Compare.Comp(param, "isstandard"))
        {
          // A missing segment renders "false"; otherwise the isStandard flag is encoded.
          value = "false";
          if (!source.LoadSegment(block, ierror, context))
          {
            return false;
          }
          if (source.segment == null)
          {
            return true;
          }
          value = parent.Encode(source.segment.isStandard);
        }
        else if (Compare.Comp(param, "ishidden"))
        {
          // The result is "false" unless a known segment ID equals the tenant's hidden segment ID;
          // no segment is loaded in this branch.
          value = "false";
          string segmentID4 = source.GetSegmentID();
          if (CompareID.NotEmpty(segmentID4))
          {
            string hiddenSegmentID = null;
            if (!context.tenant.segments.GetHiddenSegmentID(ref hiddenSegmentID, ierror, context))
            {
              return false;
            }
            if (CompareID.SameID(hiddenSegmentID, segmentID4))
            {
              value = parent.Encode(true);
            }
          }
        }
        else if (Compare.Comp(param, "selectoptionprefix"))
        {
          // Builds an indent prefix for option text by walking up the parent chain; without a
          // known segment ID, value stays unencoded and empty.
          string segmentID5 = source.GetSegmentID();
          if (CompareID.NotEmpty(segmentID5))
          {
            value = "";
            string parentID = null;
            if (!context.tenant.segments.GetSegmentParentID(segmentID5, ref parentID, ierror, context))
            {
              return false;
            }
            // One ". . " is added for each ancestor that itself has a parent. For segment S under
            // P under root R, the walk sees that P's parent R is set, appends once, then stops at
            // R's empty parent, giving ". . ". A segment directly under a root gets an empty
            // prefix.
            while (CompareID.NotEmpty(parentID))
            {
              string grandParentID = null;
              if (!context.tenant.segments.GetSegmentParentID(parentID, ref grandParentID, ierror, context))
              {
                return false;
              }
              // The walk stops before a root ancestor, so root-level segments add no indent to
              // their children.
              if (CompareID.EmptyID(grandParentID))
              {
                break;
              }
              value += ". . ";
              parentID = grandParentID;
            }
            value = parent.EncodePlain(value);
          }
        }
        else if (Compare.Comp(param, "getall"))
        {
          // A missing segment renders "false"; otherwise the queueAllSameContact flag is encoded.
          value = "false";
          if (!source.LoadSegment(block, ierror, context))
          {
            return false;
          }
          if (source.segment == null)
          {
            return true;
          }
          value = parent.Encode(source.segment.queueAllSameContact);
        }
        else if (Compare.Comp(param, "responseIDAck"))
        {
          // The following response, mailbox and service-level branches each load the segment and
          // emit one stored field; a missing segment leaves an empty value.
          if (!source.LoadSegment(block, ierror, context))
          {
            return false;
          }
          if (source.segment == null)
          {
            return true;
          }
          value = parent.EncodePlain(source.segment.defaultResponseIDAcknowledgment);
        }
        else if (Compare.Comp(param, "responseIDCreate"))
        {
          if (!source.LoadSegment(block, ierror, context))
          {
            return false;
          }
          if (source.segment == null)
          {
            return true;
          }
          value = parent.EncodePlain(source.segment.defaultResponseIDContactCreation);
        }
        else if (Compare.Comp(param, "responseIDNotify"))
        {
          if (!source.LoadSegment(block, ierror, context))
          {
            return false;
          }
          if (source.segment == null)
          {
            return true;
          }
          value = parent.EncodePlain(source.segment.defaultResponseIDAgentNotify);
        }
        else if (Compare.Comp(param, "responseIDArticle"))
        {
          if (!source.LoadSegment(block, ierror, context))
          {
            return false;
          }
          if (source.segment == null)
          {
            return true;
          }
          value = parent.EncodePlain(source.segment.defaultResponseIDArticleNotify);
        }
        else if (Compare.Comp(param, "mailboxID"))
        {
          if (!source.LoadSegment(block, ierror, context))
          {
            return false;
          }
          if (source.segment == null)
          {
            return true;
          }
          value = parent.EncodePlain(source.segment.mailboxID);
        }
        else if (Compare.Comp(param, "servicelevelID"))
        {
          if (!source.LoadSegment(block, ierror, context))
          {
            return false;
          }
          if (source.segment == null)
          {
            return true;
          }
          value = parent.EncodePlain(source.segment.servicelevelID);
        }
        return true;
      }
      catch (Exception ex)
      {
        return ierror.ExceptionError(context, ex);
      }
    }
  }
  
  /// <summary>
  /// Handles service levels. Repeat yields one body copy per service level, and Value reads
  /// service-level fields or builds a JSON summary of the topics and segments tied to a level.
  /// </summary>
  public class AdminServicelevel : IRepeat, IValue
  {
    private static string nameRepeat;
    private static string nameValue;

    /// <summary>
    /// Claims the repeat only when "servicelevelsparam" compares equal to "admin".
    /// </summary>
    public bool IsRepeatMatch(Match match) {
      return Compare.Comp(match.Groups["servicelevelsparam"].Value, "admin");
    }
    public bool Repeat(FormMaker parent, Block block, string body, ref string repeatedBody, IError ierror, Context caller) {
      Context context = new Context(caller, ref AdminServicelevel.nameRepeat);
      try
      {
        string prefix = String.TrimOrDefault(block.match.Groups["repeatprefix"].Value.ToLower(), "segment");
        Tenant tenant = block.GetLocal<Tenant>("tenant");
        string websiteID = block.GetLocal<string>("websiteID");
        Contact callingAgent = block.GetLocal<Contact>("callingAgent");
        AccessRights.Right.List rights = block.MakeValue<AccessRights.Right.List>("accessRights");
        SolriVan.Shared.Database.Connection connection = block.GetLocal<SolriVan.Shared.Database.Connection>("connection");
        Sample.StringSet accessibleSegmentIDs = block.MakeValue<Sample.StringSet>("accessibleSegmentIDs");
        List<ServiceLevel> serviceLevels = new List<ServiceLevel>();
        // The sorted lookup returns ServiceLevel objects rather than IDs, and no access right is
        // checked before listing them.
        if (!tenant.serviceLevels.ServicelevelsSorted(ref serviceLevels, ierror, context))
        {
          return false;
        }
        int i = 0;
        int count = serviceLevels.Count;
        while (i < count)
        {
          FormMaker formMaker = new FormMaker(parent, block, prefix, i, count);

          // Unlike the other repeats, the whole ServiceLevel object is stored in the block local
          // rather than an ID.
          block.SetLocal("repeatServicelevel", serviceLevels[i]);

          string value = "";
          // If an evaluation fails, the output already appended for earlier service levels
          // remains.
          if (!formMaker.Evaluate(body, ref value, ierror, context))
          {
            return false;
          }
          repeatedBody += value;
          i++;
        }
        return true;
      }
      catch (Exception ex)
      {
        return ierror.ExceptionError(context, ex);
      }
    }

    public bool IsValueMatch(Match match) {
      return match.Groups["servicelevelparam"].Value.Length > 0;
    }
    public bool Value(FormMaker parent, Block block, Match match, ref string value, IError ierror, Context caller) {
      Context context = new Context(caller, ref AdminServicelevel.nameValue);
      try
      {
        value = "";
        // The source is filled by block.GetServicelevel; LoadServicelevel is called in every
        // branch below.
        Block.ServicelevelSource source = new Block.ServicelevelSource("value-servicelevel");
        if (!block.GetServicelevel(match, source, ierror, context))
        {
          return false;
        }
        string param = match.Groups["servicelevelparam"].Value;
        if (Compare.Comp(param, "id"))
        {
          if (!source.LoadServicelevel(block, ierror, context))
          {
            return false;
          }
          if (source.servicelevel == null)
          {
            return true;
          }
          value = parent.EncodePlain(source.servicelevel.serviceLevelID);
        }
        else if (Compare.Comp(param, "name"))
        {
          if (!source.LoadServicelevel(block, ierror, context))
          {
            return false;
          }
          if (source.servicelevel == null)
          {
            return true;
          }
          value = parent.EncodePlain(source.servicelevel.name);
        }
        else if (Compare.Comp(param, "minutes"))
        {
          // A missing service level renders "0"; otherwise the minutes value is encoded.
          value = "0";
          if (!source.LoadServicelevel(block, ierror, context))
          {
            return false;
          }
          if (source.servicelevel == null)
          {
            return true;
          }
          value = parent.Encode(source.servicelevel.minutes);
        }
        else if (Compare.Comp(param, "intPropertyID"))
        {
          if (!source.LoadServicelevel(block, ierror, context))
          {
            return false;
          }
          if (source.servicelevel == null)
          {
            return true;
          }
          // The null-conditional operator passes null to EncodePlain when the level has no
          // interaction property, instead of throwing.
          value = parent.EncodePlain(source.servicelevel.interactionProperty?.propertyID);
        }
        else if (Compare.Comp(param, "intPropertyValue"))
        {
          if (!source.LoadServicelevel(block, ierror, context))
          {
            return false;
          }
          if (source.servicelevel == null)
          {
            return true;
          }
          value = parent.EncodePlain(source.servicelevel.interactionPropertyValue);
        }
        else if (Compare.Comp(param, "contactPropertyID"))
        {
          if (!source.LoadServicelevel(block, ierror, context))
          {
            return false;
          }
          if (source.servicelevel == null)
          {
            return true;
          }
          // Same null-conditional handling for a level with no contact property.
          value = parent.EncodePlain(source.servicelevel.contactProperty?.propertyID);
        }
        else if (Compare.Comp(param, "contactPropertyValue"))
        {
          if (!source.LoadServicelevel(block, ierror, context))
          {
            return false;
          }
          if (source.servicelevel == null)
          {
            return true;
          }
          value = parent.EncodePlain(source.servicelevel.contactPropertyValue);
        }
        else if (Compare.Comp(param, "deleteeffects"))
        {
          // A missing service level renders "{}". Otherwise a stored procedure called with the
          // level's string ID returns two result sets: topic IDs first, then segment IDs.
          value = "{}";
          if (!source.LoadServicelevel(block, ierror, context))
          {
            return false;
          }
          if (source.servicelevel == null)
          {
            return true;
          }
          Sample.StringSet topicIDs = new Sample.StringSet();
          Sample.StringSet segmentIDs = new Sample.StringSet();
          using (SolriVan.Shared.Database.Invocation invocation =
            SolriVan.Shared.iService.Database.Procedures.iServiceServiceLevelsDeleteEffects.Invoke(context.connection,
              CompareID.StringID(source.servicelevel), ierror, context))
          {
            // A null invocation means the procedure call failed, and the method returns false.
            if (invocation == null)
            {
              return false;
            }
            // Only the first column of each row is read, and the IDs are gathered into sets.
            while (invocation.Read())
            {
              string item = invocation.GetString(0);
              topicIDs.Add(item);
            }
            // A missing second result set is reported as an internal error and not treated as
            // empty.
            if (!invocation.NextResult())
            {
              return ierror.InternalError(context, "No segment ID result set found.", new object[0]);
            }
            while (invocation.Read())
            {
              string item = invocation.GetString(0);
              segmentIDs.Add(item);
            }
          }
          ServiceLevels.ServiceLevelsDeleteEffectResult serviceLevelsDeleteEffectResult =
            new ServiceLevels.ServiceLevelsDeleteEffectResult();
          // The invocation is disposed before this point. The collected IDs are then expanded into
          // topic and segment entries inside the result object, which is serialised whole.
          if (!Topics.TopicsList.TopicList(topicIDs.Values, serviceLevelsDeleteEffectResult.topics, ierror, context))
          {
            return false;
          }
          if (!Segments.SegmentsList.SegmentList(segmentIDs.Values, serviceLevelsDeleteEffectResult.segments, ierror, context))
          {
            return false;
          }
          value = parent.EncodeJson(new JavaScriptSerializer().Serialize(serviceLevelsDeleteEffectResult));
        }
        return true;
      }
      catch (Exception ex)
      {
        return ierror.ExceptionError(context, ex);
      }
    }
  }
    
  /// <summary>
  /// Handles mass-mailing lists. Repeat yields one body copy per cached list ID, and Value reads
  /// list fields, counts and delete effects.
  /// </summary>
  public class AdminMasslist : IRepeat, IValue
  {
    private static string nameRepeat;
    private static string nameValue;

    /// <summary>
    /// Claims the repeat only when "masslistsparam" compares equal to "admin".
    /// </summary>
    public bool IsRepeatMatch(Match match) {
      return Compare.Comp(match.Groups["masslistsparam"].Value, "admin");
    }
    public bool Repeat(FormMaker parent, Block block, string body, ref string repeatedBody, IError ierror, Context caller) {
      Context context = new Context(caller, ref AdminMasslist.nameRepeat);
      try
      {
        string prefix = String.TrimOrDefault(block.match.Groups["repeatprefix"].Value.ToLower(), "masslist");
        AccessRights.Right.List rights = block.MakeValue<AccessRights.Right.List>("accessRights");
        // Only the mailings admin right is checked; without it the result is true and the output
        // is empty.
        if (!rights.Has(context.tenant.accessRights.rightTabAdminMailings.right))
        {
          return true;
        }
        // The mass-mailing cache is refreshed through the connection before its IDs are read; a
        // false result aborts the repeat.
        if (!context.connection.CheckRefresh(ierror, context, new SolriVan.Shared.Database.CachedData[]
        {
          context.tenant.massMailing
        }))
        {
          return false;
        }
        // IDs are used in the order listsByID holds them, with no sorting done here.
        string[] iDs = context.tenant.massMailing.listsByID.IDs;
        int i = 0;
        int count = iDs.Length;
        while (i < count)
        {
          FormMaker formMaker = new FormMaker(parent, block, prefix, i, count);

          // The shared local holds the current mass-list ID and is overwritten on each pass.
          block.SetLocal("repeatMasslistID", iDs[i]);

          string value = "";
          if (!formMaker.Evaluate(body, ref value, ierror, context))
          {
            return false;
          }
          repeatedBody += value;
          i++;
        }
        return true;
      }
      catch (Exception ex)
      {
        return ierror.ExceptionError(context, ex);
      }
    }

    public bool IsValueMatch(Match match) {
      return match.Groups["masslistparam"].Value.Length > 0;
    }
    public bool Value(FormMaker parent, Block block, Match match, ref string value, IError ierror, Context caller) {
      Context context = new Context(caller, ref AdminMasslist.nameValue);
      try
      {
        value = "";
        // The source is filled by block.GetMasslist; GetID is available without loading the list.
        Block.MasslistSource source = new Block.MasslistSource("value-masslist");
        if (!block.GetMasslist(match, source, ierror, context))
        {
          return false;
        }
        string param = match.Groups["masslistparam"].Value;
        if (Compare.Comp(param, "id"))
        {
          // The ID comes straight from the source without loading, so it is emitted even when no
          // list with that ID exists.
          value = parent.EncodePlain(source.GetID());
        }
        else if (Compare.Comp(param, "name"))
        {
          if (!source.LoadMasslist(block, ierror, context))
          {
            return false;
          }
          if (source.masslist == null)
          {
            return true;
          }
          value = parent.EncodePlain(source.masslist.name);
        }
        else if (Compare.Comp(param, "description"))
        {
          if (!source.LoadMasslist(block, ierror, context))
          {
            return false;
          }
          if (source.masslist == null)
          {
            return true;
          }
          value = parent.EncodePlain(source.masslist.description);
        }
        else if (Compare.Comp(param, "segmentnames"))
        {
          if (!source.LoadMasslist(block, ierror, context))
          {
            return false;
          }
          if (source.masslist == null)
          {
            return true;
          }
          // Segment names are joined with ", " into value, in sorted order, and then encoded.
          if (!context.tenant.segments.NamesSortedJoined(source.masslist.segmentIDs, ", ", ref value, ierror, context))
          {
            return false;
          }
          value = parent.EncodePlain(value);
        }
        else if (Compare.Comp(param, "segmentIDs"))
        {
          value = "[]";
          if (!source.LoadMasslist(block, ierror, context))
          {
            return false;
          }
          if (source.masslist == null)
          {
            return true;
          }
          // A missing list renders "[]"; otherwise the segment ID array is serialised to JSON.
          value = parent.EncodeJson(new JavaScriptSerializer().Serialize(source.masslist.segmentIDs.GetArray()));
        }
        else if (Compare.Comp(param, "shown"))
        {
          value = "false";
          if (!source.LoadMasslist(block, ierror, context))
          {
            return false;
          }
          if (source.masslist == null)
          {
            return true;
          }
          value = parent.Encode(source.masslist.isShownMyAccount);
        }
        else if (Compare.Comp(param, "subcount"))
        {
          // Both count branches render "0" for a missing list.
          value = "0";
          if (!source.LoadMasslist(block, ierror, context))
          {
            return false;
          }
          if (source.masslist == null)
          {
            return true;
          }
          value = parent.Encode(source.masslist.subCount);
        }
        else if (Compare.Comp(param, "unsubcount"))
        {
          value = "0";
          if (!source.LoadMasslist(block, ierror, context))
          {
            return false;
          }
          if (source.masslist == null)
          {
            return true;
          }
          value = parent.Encode(source.masslist.unsubCount);
        }
        else if (Compare.Comp(param, "lastmail"))
        {
          if (!source.LoadMasslist(block, ierror, context))
          {
            return false;
          }
          if (source.masslist == null)
          {
            return true;
          }
          // lastMailing is nullable; a list never mailed renders an empty value rather than an
          // encoded date.
          if (source.masslist.lastMailing != null)
          {
            value = parent.Encode(source.masslist.lastMailing.Value);
          }
          else
          {
            value = "";
          }
        }
        else if (Compare.Comp(param, "deleteeffects"))
        {
          // A missing list renders "{}"; otherwise the result object fills itself through For and
          // is serialised whole to JSON.
          value = "{}";
          if (!source.LoadMasslist(block, ierror, context))
          {
            return false;
          }
          if (source.masslist == null)
          {
            return true;
          }
          MassMailingList.MassMailingListDeleteEffectResult massMailingListDeleteEffectResult =
            new MassMailingList.MassMailingListDeleteEffectResult();
          if (!massMailingListDeleteEffectResult.For(source.masslist, ierror, context))
          {
            return false;
          }
          value =
            parent.EncodeJson(new JavaScriptSerializer().Serialize(massMailingListDeleteEffectResult));
        }
        return true;
      }
      catch (Exception ex)
      {
        return ierror.ExceptionError(context, ex);
      }
    }
  }
}
