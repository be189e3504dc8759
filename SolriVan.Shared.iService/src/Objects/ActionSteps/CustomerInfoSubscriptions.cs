/*
 * Replaces one contact's mailing-list and campaign subscriptions and opt-outs, and prunes their
 * article subscriptions, as a saved workflow step. Execute returns early if a user error is
 * already recorded, requires either the customer-info modify right or the message-queue right,
 * resolves the subscriptions field and contact ID from the block's inputs and results, finds the
 * contact, and hands off to SetSubscriptions. SetSubscriptions validates every requested ID, edits
 * the two subscription property sets, saves them, and only then joins or leaves campaigns. Encode
 * and Decode persist the two field settings, and the nested wrapper copies them for the designer.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Objects;
using static SolriVan.Shared.iService.Objects.Action;
using Properties = SolriVan.Shared.iService.Objects.Properties;
using SolriVan.Shared.iService.Objects.FormMaker;
using Sample;

namespace SolriVan.Shared.iService.Objects.ActionSteps
{
  /// <summary>
  /// Workflow step that replaces a customer's mailing-list and campaign subscriptions and opt-outs,
  /// and trims their article subscriptions, within the caller's accessible segments.
  /// </summary>
  public class CustomerInfoSubscriptions : Base, IActionStep
  {
    // Action Handling -----------------------------------------

    public static ActionsActionCustomerInfoSubscriptions wrapperType;

    /// <summary>
    /// Designer-side mirror of the step's two field settings; Wrap copies from a step and Validate
    /// builds a new step from them.
    /// </summary>
    public class ActionsActionCustomerInfoSubscriptions
    {
      public string contactID;
      public string subscriptionsField;

      private static string nameValidate;

      public bool Wrap(CustomerInfoSubscriptions step, IError ierror, Context context)
      {
        this.contactID = step.contactID;
        this.subscriptionsField = step.subscriptionsField;

        return true;
      }

      /// <summary>
      /// Copies the settings without checking them, so a bad contact ID or subscriptions field only
      /// fails when the step runs.
      /// </summary>
      public bool Validate(ModifyHelper helper, ref IActionStep createdStep, IError ierror, Context caller)
      {
        Context context = new Context(caller, ref nameValidate);

        try
        {
          CustomerInfoSubscriptions step = new CustomerInfoSubscriptions();

          step.contactID = this.contactID;
          step.subscriptionsField = this.subscriptionsField;

          createdStep = step;
          return true;
        }
        catch (Exception e) { return ierror.ExceptionError(context, e); }
      }
    }



    // Step Handling -------------------------------------------

    public string contactID;
    public string subscriptionsField;

    // Encode/Decode -------------------------------------------

    public static string memberName = "customerInfoSubscriptions";
    /// <summary>
    /// Encode writes this value as the step marker, so saved forms decode into this step only while
    /// it stays unchanged.
    /// </summary>
    public static string stepParam = "CustomerInfoSubscriptions";

    /// <summary>
    /// The ng-model names step.contactID and step.subscriptionsField match the wrapper's fields.
    /// </summary>
    public static string ngActionStepPartial = @"
  <script type=""text/ng-template"" id=""customerInfoSubscriptions.html"">
    <div class=""row formstep box-bg-white action-step-custinfosubscriptions"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Customer Info Set Subscriptions</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Contact ID'""><input iservice-id=""ContactID"" type=""text"" value="""" class=""form-control"" ng-model=""step.contactID""></step-input-6>
        <step-input-6 label=""'Contact Membership'""><input iservice-id=""Subscriptions"" type=""text"" value="""" class=""form-control"" ng-model=""step.subscriptionsField""></step-input-6>
      </div></div>
    </div>
  </script>";

    private static string nameEncode = "CustomerInfoSubscriptions.Encode";
    public bool Encode(StringBuilder encoded, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameEncode);

      try
      {
        encoded.AppendLine("$step(" + stepParam + ")$");

        EncodeParameter(encoded, "contactID", this.contactID);
        EncodeParameter(encoded, "subscriptionsField", this.subscriptionsField);

        encoded.AppendLine("$endstep$");
        return true;
      }
      catch (Exception e) { return ierror.ExceptionError(context, e); }
    }

    /// <summary>
    /// Unknown parameter names are skipped, and a name absent from the encoded text leaves its
    /// field as it was.
    /// </summary>
    public bool Decode(string encoded, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameDecode);

      try
      {
        var names = new List<string>();
        var values = new List<string>();
        Decode(encoded, names, values);

        for (int i = 0, iCount = names.Count; i < iCount; i++)
        {
          var paramName = names[i];
          var paramValue = values[i];

          if (Compare.Comp(paramName, "contactID"))
            this.contactID = paramValue;
          else if (Compare.Comp(paramName, "subscriptionsField"))
            this.subscriptionsField = paramValue;
        }

        return true;
      }
      catch (Exception e) { return ierror.ExceptionError(context, e); }
    }
    private static string nameDecode = "CustomerInfoSubscriptions.Decode";


    public bool Execute(Block block, string descriptionCode, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameExecute, "Customer Info Set Subscriptions");
      try
      {
        // The step reports success without acting, so the earlier user error is the one shown.
        if (ierror.HaveUserError())
          return true;

        var results = block.MakeValue<StringTable<string>>("results");
        var inputs = block.MakeValue<StringTable<string>>("inputs");
        var accessibleSegmentIDs = block.MakeValue<StringSet>("accessibleSegmentIDs");
        // Each list, campaign and article ID in the field is checked against the segments here
        // before anything is saved.
        var callingAgent = block.GetLocal<Contact>("callingAgent");
        var accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
        var modifyRight = accessRights.Has(context.tenant.accessRights.rightTabCustomerInfoModify.right);
        var queueRight = accessRights.Has(context.tenant.accessRights.rightTabTopMessageQueue.right);
        if (!modifyRight && !queueRight)
          return ierror.UserError(context, "Access denied (Tab.CustomerInfo.Modify, Tab.Top.MessageQueue)");

        Contact.CustomerInfoSetSubscriptionsParameter subscriptions = null;
        // Unlike the details step, a null subscriptions object is not replaced, and
        // SetSubscriptions reads its lists directly.
        if (!Forms.FormInputFinalizeObj(this.subscriptionsField, inputs, results, ref subscriptions, ierror, context))
          return false;

        string realID = null;
        if (!Forms.FormInputFinalize(this.contactID, inputs, results, ref realID, ierror, context))
          return false;

        Contact subject = null;
        if (!context.tenant.contacts.LookForContact(realID, ref subject, ierror, context))
          return false;

        // Both messages are logged, showing the resolved ID and the raw field setting; the second
        // call's result is returned.
        if (subject == null)
        {
          ierror.UserError(context, "No contact found with ID: {0}", realID);
          return ierror.UserError(context, "Contact ID field value: {0}", this.contactID);
        }

        // All validation of the requested IDs happens inside SetSubscriptions, which can also be
        // called on its own with any contact and segment set.
        return SetSubscriptions(subject, subscriptions, callingAgent, accessibleSegmentIDs, ierror, context);
      }
      catch (Exception e) { return ierror.ExceptionError(context, e); }
    }
    private static string nameExecute = "CustomerInfoSubscriptions.Step";

    /// <summary>
    /// The requested IDs are the full desired state for every list and campaign the caller can see.
    /// For example, if the caller can see lists A and B and the contact has both, a request naming
    /// only A drops B. Lists in segments the caller cannot see are never touched.
    /// </summary>
    public static bool SetSubscriptions(Contact contact, Contact.CustomerInfoSetSubscriptionsParameter details, Contact callingAgent, StringSet accessibleSegmentIDs, IError ierror, Context caller)
    {
      // The context reuses the step's name and description, so errors raised here carry the step's
      // label even when SetSubscriptions is called directly.
      Context context = new Context(caller, ref nameExecute, "Customer Info Set Subscriptions");
      try
      {
        // Reload globals and attributes just in case
        if (!context.connection.CheckRefresh(ierror, context, context.tenant.massMailing, context.tenant.contactPropertyDefinitions))
          return false;

        if (!context.connection.CheckRefresh(ierror, context, contact.properties))
          return false;

        // These two sets are edited in place through the rest of the method and written back at
        // the end; they are the only properties this method writes.
        var subscribedLists = contact.properties.GetValueStringSet(context.tenant.contactPropertyDefinitions.propertySubscriptions);
        var optedoutLists = contact.properties.GetValueStringSet(context.tenant.contactPropertyDefinitions.propertySubscriptionsOptOut);

        // The join sets hold IDs exactly as requested, with any "campaign-" prefix kept, so the
        // clearing pass below can match them against "campaign-" plus the campaign's ID.
        var joinCampaignIDs = new StringSet();
        var joinListIDs = new StringSet();
        var joinCampaigns = new MassMailingCampaign.List();
        {
          // Any unknown or inaccessible ID returns a user error here, before SetProperty or any
          // campaign call is reached.
          foreach (var id in details.listIDs)
          {
            // Campaign entries carry a "campaign-" prefix of 9 characters, stripped for lookup.
            // For example, "campaign-42" looks up "42" but is stored with the prefix.
            if (id.StartsWith("campaign-"))
            {
              string shortID = id.Substring(9);
              var campaign = context.tenant.massMailing.campaignsByID.Get(shortID);
              if (campaign == null)
                return ierror.UserError(context, "Invalid campaign ID specified: {0}", id);

              if (!context.connection.CheckRefresh(ierror, context, campaign))
                return false;

              // A campaign outside the caller's segments gets the same "invalid" message as an
              // unknown one, so its existence is not revealed.
              if (!accessibleSegmentIDs.HasIntersection(campaign.segmentIDs))
                return ierror.UserError(context, "Invalid campaign ID specified: {0}", id);

              joinCampaignIDs.Add(id);
              // Only campaigns the contact was not already in are joined, so re-submitting does
              // not re-trigger ContactJoin.
              if (!subscribedLists.Has(id))
                joinCampaigns.Add(campaign);
              subscribedLists.Add(id);
            }
            else
            {
              // IDs without the campaign prefix are treated as mailing-list IDs and looked up
              // unchanged.
              var list = context.tenant.massMailing.listsByID.Get(id);
              if (list == null)
                return ierror.UserError(context, "Invalid mailing list ID specified: {0}", id);

              if (!context.connection.CheckRefresh(ierror, context, list))
                return false;

              if (!accessibleSegmentIDs.HasIntersection(list.segmentIDs))
                return ierror.UserError(context, "Invalid mailing list ID specified: {0}", id);

              // Recording the ID in joinListIDs keeps the clearing pass below from removing it
              // again.
              joinListIDs.Add(id);
              subscribedLists.Add(id);
            }
          }
        }

        // These sets shield requested opt-outs from removal in the clearing pass, just as the join
        // sets shield subscriptions.
        var unsubCampaignIDs = new StringSet();
        var unsubListIDs = new StringSet();
        {
          foreach (var id in details.optoutIDs)
          {
            if (id.StartsWith("campaign-"))
            {
              string shortID = id.Substring(9);
              var campaign = context.tenant.massMailing.campaignsByID.Get(shortID);
              if (campaign == null)
                return ierror.UserError(context, "Invalid campaign ID specified: {0}", id);

              if (!context.connection.CheckRefresh(ierror, context, campaign))
                return false;

              if (!accessibleSegmentIDs.HasIntersection(campaign.segmentIDs))
                return ierror.UserError(context, "Invalid campaign ID specified: {0}", id);

              optedoutLists.Add(id);
              unsubCampaignIDs.Add(id);
            }
            else
            {
              var list = context.tenant.massMailing.listsByID.Get(id);
              if (list == null)
                return ierror.UserError(context, "Invalid mailing list ID specified: {0}", id);

              if (!context.connection.CheckRefresh(ierror, context, list))
                return false;

              if (!accessibleSegmentIDs.HasIntersection(list.segmentIDs))
                return ierror.UserError(context, "Invalid mailing list ID specified: {0}", id);

              optedoutLists.Add(id);
              unsubListIDs.Add(id);
            }
          }
        }

        {
          // Clear every visible list not requested in this call; requested ones were already added
          // above, so the net effect is replacement.
          foreach (var list in context.tenant.massMailing.listsByID.Values)
          {
            if (!context.connection.CheckRefresh(ierror, context, list))
              return false;

            // Lists outside the caller's segments are skipped entirely, so both their subscription
            // and opt-out entries survive.
            if (!accessibleSegmentIDs.HasIntersection(list.segmentIDs))
              continue;

            if (!joinListIDs.Has(list.listID))
              subscribedLists.Remove(list.listID);
            // Opt-outs are replaced the same way: an empty optoutIDs clears every visible list's
            // opt-out.
            if (!unsubListIDs.Has(list.listID))
              optedoutLists.Remove(list.listID);
          }

          // Campaigns the contact leaves are collected here and acted on only after both
          // properties are saved.
          var leaveCampaigns = new MassMailingCampaign.List();
          foreach (var campaign in context.tenant.massMailing.campaignsByID.Values)
          {
            if (!context.connection.CheckRefresh(ierror, context, campaign))
              return false;

            if (!accessibleSegmentIDs.HasIntersection(campaign.segmentIDs))
              continue;

            string campaignValue = "campaign-" + campaign.campaignID;
            if (!joinCampaignIDs.Has(campaignValue))
            {
              // Only contacts actually subscribed before this call are removed from the campaign.
              if (subscribedLists.Has(campaignValue))
                leaveCampaigns.Add(campaign);
              // Has is checked before Remove, so leaveCampaigns reflects subscriptions held before
              // this pass. For example, a visible campaign 7 not requested but held as
              // "campaign-7" is added to leaveCampaigns and then removed from the set.
              subscribedLists.Remove(campaignValue);
            }
            if (!unsubCampaignIDs.Has(campaignValue))
              optedoutLists.Remove(campaignValue);
          }

          var alreadySubscribedArticles = new Interaction.List();
          // Fills the list with the articles the contact is currently subscribed to; requested
          // article IDs are checked only against this list.
          if (!context.tenant.massMailing.GetSubscribedArticles(contact, alreadySubscribedArticles, ierror, context))
            return false;

          var articleIDs = new StringSet();
          foreach (var id in details.articleIDs)
          {
            // Articles can only be kept, not added: any ID the contact is not already subscribed
            // to is rejected.
            if (alreadySubscribedArticles.Get(id) == null)
              return ierror.UserError(context, "Invalid article ID specified: {0}", id);

            articleIDs.Add(id);
          }

          foreach (var articleInfo in alreadySubscribedArticles.Values)
          {
            // Article subscriptions are stored as "article-" plus the interaction ID; any held
            // article missing from articleIDs is dropped, so an empty articleIDs removes them all.
            if (!articleIDs.Has(articleInfo.interactionID))
              subscribedLists.Remove("article-" + articleInfo.interactionID);
          }

          // Properties are saved before campaign joins and removals; a save failure returns before
          // any campaign is changed.
          if (!contact.properties.SetProperty(callingAgent, context.tenant.contactPropertyDefinitions.propertySubscriptions,
            subscribedLists, ierror, context))
            return false;

          // Saved second: if this fails, the subscriptions property written just above stays
          // saved.
          if (!contact.properties.SetProperty(callingAgent, context.tenant.contactPropertyDefinitions.propertySubscriptionsOptOut,
            optedoutLists, ierror, context))
            return false;

          // Joins run before removals; a failing ContactJoin stops the remaining joins and every
          // removal.
          foreach (var campaign in joinCampaigns.Values)
            if (!campaign.ContactJoin(contact, ierror, context))
              return false;

          foreach (var campaign in leaveCampaigns.Values)
            if (!campaign.ContactRemove(contact, ierror, context))
              return false;
        }

        return true;
      }
      catch (Exception e) { return ierror.ExceptionError(context, e); }
    }
  }
}
