/*
 * Supplies template values, repeats and conditions for My Account forms. The outer class answers
 * the details parameter with the calling agent's visible property groups. Articles, Campaigns and
 * Lists each repeat a section once per subscribed item and expose that item's fields. All three
 * rely on LoadSubscriptions, which fills the block local "subscriptions" from the calling agent
 * or, when there is none, from a contact named by mass-mailing link inputs. Repeat stores the
 * current item in a block local before each copy of the body is evaluated, and the item Value
 * methods read it back from the parent's root block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Objects;
using SolriVan.Shared.iService.Objects.FormMaker;
using SolriVan.Shared.iService.Objects.MyAccount;

using Sample;

namespace SolriVan.Shared.iService.Objects.FormMaker
{
  // MyAccountVars

  public class MyAccountVars : IValue
  {
    // Shared Methods.

    public static bool LoadSubscriptions(Block block, ref FormSubscription data, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameLoadSubscriptions);
      try
      {
        // The "subscriptions" local must already exist on the block. Once its contact is set,
        // later calls with the same block return at once, so the repeats and conditions of all
        // three classes share a single load.
        data = block.GetLocal<FormSubscription>("subscriptions");
        if (data.contact != null)
          return true;

        block.GetLocal<Connection>("connection");

        Tenant tenant = block.GetLocal<Tenant>("tenant");

        Contact callingAgent = block.GetLocal<Contact>("callingAgent");

        AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");

        StringTable<string> inputs = block.MakeValue<StringTable<string>>("inputs");

        // Preferentially use agent calling the form, whether for an agent logged into the system or an
        // editor of the contents of a form.
        if (callingAgent != null)
        {

          // Calling agent must have access right for this tab.
          if (!accessRights.Has(tenant.accessRights.rightTabTopMyAccount.right))
            return ierror.UserError(context, "Access denied (Tab.Top.MyAccount)");

          // A calling agent takes precedence over link inputs. Its rights are checked first:
          // without Tab.Top.MyAccount the result is a user error, no contact is set, and the link
          // inputs are never read.
          data.contact = callingAgent;

          // Lookup list subscriptions for the calling agent.
          if (!callingAgent.GetSubscriptions(data.get, ierror, context))
            return false;

          return true;
        }

        // Recipient, used by mass mailing panel.

        // Resource ID of card containging requested values (C003).
        string linkID = inputs["linkID"];

        // Resource ID of agent to look up (P001).
        string contactID = inputs["contactID"];

        // Params to check hash.
        string value = inputs["value"];
        // A null from inputs counts as a missing parameter. The link path runs only when linkID,
        // contactID, value and hash are all present.
        string checkHash = inputs["hash"];

        // If all params are present, use them directly.
        if (linkID != null && contactID != null && value != null && checkHash != null)
        {

          // Optomized comparison of personalized link and hash.
          string message = null, listID = null, variables = null;
          // The link, contact, value and hash are checked together by MassMailingLinkCheck; a
          // rejection that surfaces as a user error ends the load, with success and no contact.
          // The message, listID and variables it returns are not used here.
          if (!tenant.massMailing.MassMailingLinkCheck(linkID, contactID, value, checkHash, ref message, ref listID, ref variables, ierror, context))
            return false;

          // User error.
          if (ierror.HaveUserError())
            return true;

          // Find agent.
          Contact contact = null;
          // The contact is looked up only after the link check has passed.
          if (!tenant.contacts.LookForContact(contactID, ref contact, ierror, context))
            return false;

          // GetSubscriptions fills data.get in place, so its lists, articles and campaigns are
          // what the repeats iterate and the conditions count.
          data.contact = contact;

          // Lookup list subscriptions for the contact.
          if (!contact.GetSubscriptions(data.get, ierror, context))
            return false;
        }

        // If some link inputs were missing, data.contact is still null here, so the next call with
        // this block tries the lookup again.
        return true;
      }
      catch (Exception exception)
      {
        return ierror.ExceptionError(context, exception);
      }
    }

    static string nameLoadSubscriptions = "LoadSubscriptions";

    // User Vars.

    public bool IsValueMatch(Match match)
    {
      // A non-empty myaccountparam group marks a general My Account variable.
      return match.Groups["myaccountparam"].Value.Length > 0;
    }

    public bool Value(FormMaker parent, Block block, Match match, ref string value, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameValue);
      try
      {

        // Only "details" is answered; any other myaccountparam leaves value as it was passed in.
        if (Compare.Comp(match.Groups["myaccountparam"].Value, "details"))
        {

          // Empty list is default value.
          value = "[]";

          Contact callingAgent = block.GetLocal<Contact>("callingAgent");

          // Without the My Account tab right the default "[]" is returned as success, not as an
          // error.
          AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");

          // Calling agent must have access right for this tab.
          if (!accessRights.Has(context.tenant.accessRights.rightTabTopMyAccount.right))
            return true;

          // Membership list.
          StringSet membershipList = new StringSet();
          // The agent's group memberships, together with the FilterMyAccount filter built for the
          // same agent, decide which property groups CollectProperties gathers.
          if (!callingAgent.GetMembershipList(membershipList, ierror, context))
            return false;

          // Filter groups according to visbile, editable and secure groups only.
          var propertyGroups = new List<Properties.PropertyGroup>();
          if (!Properties.CollectProperties(new Properties.FilterMyAccount(callingAgent), membershipList, callingAgent, propertyGroups,
            callingAgent, ierror, context))
            return false;

          // Property detail vars.
          value = Property.PropertiesAll(parent, propertyGroups, false);
        }
        return true;
      }
      catch (Exception exception)
      {
        return ierror.ExceptionError(context, exception);
      }
    }

    static string nameValue = "Value";

    // MyAccountArticle

    public class Articles : IRepeat, IIf, IValue
    {
      // User Repeat

      public bool IsRepeatMatch(Match match)
      {
        // Each nested class keys its repeat and its condition on one group, myaccountarticles
        // here, and its item values on another, myaccountarticleparam.
        return match.Groups["myaccountarticles"].Value.Length > 0;
      }

      public bool Repeat(FormMaker parent, Block block, string body, ref string repeatedBody, IError ierror, Context caller)
      {
        Context context = new Context(caller, ref nameRepeat);
        try
        {

          // Input repeat prefix.
          string repeatPrefix = block.match.Groups["repeatprefix"].Value.ToLower().TrimOrDefault("article");

          // Lookup Subscription data.
          FormSubscription subscription = null;
          // The prefix just above comes from the block's repeatprefix group, lower-cased, with
          // "article" as the default; for example, a prefix of "News" becomes "news".
          if (!MyAccountVars.LoadSubscriptions(block, ref subscription, ierror, context))
            return false;

          // Iterate the repeat.
          for (int index = 0, total = subscription.get.articles.Count; index < total; index++)
          {

            // Repeat, with input number and prefix.
            FormMaker repeat = new FormMaker(parent, block, repeatPrefix, index, total);

            // Current article for any reference to it in the section.
            block.SetLocal<MyAccountSubscribedArticleList>("repeatArticle", subscription.get.articles[index]);

            // Format on contents using the repeat's variable values.
            string repeatResult = "";
            // Each iteration builds a child FormMaker with the prefix, the zero-based index and
            // the total, after setting the current article as "repeatArticle". Results are
            // appended to repeatedBody in list order, so three articles add three evaluated copies
            // of the body. An empty list adds nothing, and a failed evaluation stops with the
            // earlier copies already appended.
            if (!repeat.Evaluate(body, ref repeatResult, ierror, context))
              return false;

            // Accumulate each result.
            repeatedBody += repeatResult;
          }
          return true;
        }
        catch (Exception exception)
        {
          return ierror.ExceptionError(context, exception);
        }
      }

      static string nameRepeat = "Repeat";

      // User If

      public bool IsIfMatch(Match match)
      {
        return match.Groups["myaccountarticles"].Value.Length > 0;
      }

      public bool If(FormMaker parent, Block block, ref bool passed, IError ierror, Context caller)
      {
        Context context = new Context(caller, ref nameIf);
        try
        {
          // Lookup Subscription data.
          FormSubscription subscription = null;
          if (!MyAccountVars.LoadSubscriptions(block, ref subscription, ierror, context))
            return false;

          // passed is true only when the loaded data holds at least one article.
          passed = (subscription != null && subscription.get.articles.Count > 0);

          return true;
        }
        catch (Exception exception)
        {
          return ierror.ExceptionError(context, exception);
        }
      }

      static string nameIf = "If";

      // User Values

      public bool IsValueMatch(Match match)
      {
        return match.Groups["myaccountarticleparam"].Value.Length > 0;
      }

      public bool Value(FormMaker parent, Block block, Match match, ref string value, IError ierror, Context caller)
      {
        // If the parent's root block has no "repeatArticle" local, the value is an empty string.
        MyAccountSubscribedArticleList repeatArticle = parent.rootBlock.GetLocal<MyAccountSubscribedArticleList>("repeatArticle");
        if (repeatArticle == null)
        {
          value = "";
          return true;
        }

        string myAccountArticleParam = match.Groups["myaccountarticleparam"].Value;

        // Field names are matched with Compare.Comp. Null strings are replaced by KeepNotNull
        // before EncodePlain, and any unknown name gives an empty string.
        if (Compare.Comp(myAccountArticleParam, "id"))
          value = parent.EncodePlain(repeatArticle.articleID.KeepNotNull());
        else if (Compare.Comp(myAccountArticleParam, "subject"))
          value = parent.EncodePlain(repeatArticle.subject.KeepNotNull());
        else if (Compare.Comp(myAccountArticleParam, "topic"))
          value = parent.EncodePlain(repeatArticle.topicName.KeepNotNull());
        else
          value = "";

        return true;
      }

    }

    // MyAccountCampaign

    public class Campaigns : IRepeat, IIf, IValue
    {
      // User Repeat

      public bool IsRepeatMatch(Match match)
      {
        return match.Groups["myaccountcampaigns"].Value.Length > 0;
      }

      public bool Repeat(FormMaker parent, Block block, string body, ref string repeatedBody, IError ierror, Context caller)
      {
        Context context = new Context(caller, ref nameRepeat);
        try
        {
          // Input repeat prefix.
          string repeatPrefix = block.match.Groups["repeatprefix"].Value.ToLower().TrimOrDefault("campaign");

          // Lookup Subscription data.
          FormSubscription subscription = null;
          if (!MyAccountVars.LoadSubscriptions(block, ref subscription, ierror, context))
            return false;

          // Iterate the repeat.
          for (int index = 0, total = subscription.get.campaigns.Count; index < total; index++)
          {

            // Repeat, with input number and prefix.
            FormMaker repeat = new FormMaker(parent, block, repeatPrefix, index, total);

            // Current campaign for any reference to it in the section.
            block.SetLocal<MyAccountSubscriptionList>("repeatCampaign", subscription.get.campaigns[index]);

            // Format on contents using the repeat's variable values.
            string repeatResult = "";
            // Campaigns repeat the same way as articles, defaulting the prefix to "campaign" and
            // setting "repeatCampaign" for each item.
            if (!repeat.Evaluate(body, ref repeatResult, ierror, context))
              return false;

            // Accumulate each result.
            repeatedBody += repeatResult;
          }
          return true;
        }
        catch (Exception exception)
        {
          return ierror.ExceptionError(context, exception);
        }
      }

      static string nameRepeat = "Repeat";

      // User If

      public bool IsIfMatch(Match match)
      {
        return match.Groups["myaccountcampaigns"].Value.Length > 0;
      }

      public bool If(FormMaker parent, Block block, ref bool passed, IError ierror, Context caller)
      {
        Context context = new Context(caller, ref nameIf);
        try
        {
          // Lookup Subscription data.
          FormSubscription subscription = null;
          if (!MyAccountVars.LoadSubscriptions(block, ref subscription, ierror, context))
            return false;

          // passed is true only when at least one campaign was loaded.
          passed = (subscription != null && subscription.get.campaigns.Count > 0);

          return true;
        }
        catch (Exception exception)
        {
          return ierror.ExceptionError(context, exception);
        }
      }

      static string nameIf = "If";

      // User Values

      public bool IsValueMatch(Match match)
      {
        return match.Groups["myaccountcampaignparam"].Value.Length > 0;
      }

      public bool Value(FormMaker parent, Block block, Match match, ref string value, IError ierror, Context caller)
      {
        // The current campaign is read from the root block's "repeatCampaign" local; when that
        // local is missing, the value is empty.
        MyAccountSubscriptionList repeatCampaign = parent.rootBlock.GetLocal<MyAccountSubscriptionList>("repeatCampaign");
        if (repeatCampaign == null)
        {
          value = "";
          return true;
        }

        string myAccountCampaignParam = match.Groups["myaccountcampaignparam"].Value;

        // isOnList goes through parent.Encode, a separate overload from the EncodePlain used for
        // the text fields.
        if (Compare.Comp(myAccountCampaignParam, "id"))
          value = parent.EncodePlain(repeatCampaign.listID.KeepNotNull());
        else if (Compare.Comp(myAccountCampaignParam, "name"))
          value = parent.EncodePlain(repeatCampaign.name.KeepNotNull());
        else if (Compare.Comp(myAccountCampaignParam, "description"))
          value = parent.EncodePlain(repeatCampaign.description.KeepNotNull());
        else if (Compare.Comp(myAccountCampaignParam, "isOnList"))
          value = parent.Encode(repeatCampaign.isOnList);
        else
          value = "";

        return true;
      }

    }

    // MyAccountList

    public class Lists : IRepeat, IIf, IValue
    {
      // User Repeat

      public bool IsRepeatMatch(Match match)
      {
        return match.Groups["myaccountlists"].Value.Length > 0;
      }

      public bool Repeat(FormMaker parent, Block block, string body, ref string repeatedBody, IError ierror, Context caller)
      {
        Context context = new Context(caller, ref nameRepeat);
        try
        {
          // Input repeat prefix.
          string repeatPrefix = block.match.Groups["repeatprefix"].Value.ToLower().TrimOrDefault("list");

          // Lookup Subscription data.
          FormSubscription subscription = null;
          if (!MyAccountVars.LoadSubscriptions(block, ref subscription, ierror, context))
            return false;

          // Iterate the repeat.
          for (int index = 0, total = subscription.get.lists.Count; index < total; index++)
          {

            // Repeat, with input number and prefix.
            FormMaker repeat = new FormMaker(parent, block, repeatPrefix, index, total);

            // Current list for any reference to it in the section.
            block.SetLocal<MyAccountSubscriptionList>("repeatList", subscription.get.lists[index]);

            // Format on contents using the repeat's variable values.
            string repeatResult = "";
            // Lists repeat with the default prefix "list" and set "repeatList". They share the
            // MyAccountSubscriptionList type with campaigns, so they expose the same fields,
            // including isOnList.
            if (!repeat.Evaluate(body, ref repeatResult, ierror, context))
              return false;

            // Accumulate each result.
            repeatedBody += repeatResult;
          }
          return true;
        }
        catch (Exception exception)
        {
          return ierror.ExceptionError(context, exception);
        }
      }

      static string nameRepeat = "Repeat";

      // User If

      public bool IsIfMatch(Match match)
      {
        return match.Groups["myaccountlists"].Value.Length > 0;
      }

      public bool If(FormMaker parent, Block block, ref bool passed, IError ierror, Context caller)
      {
        Context context = new Context(caller, ref nameIf);
        try
        {
          // Lookup Subscription data.
          FormSubscription subscription = null;
          if (!MyAccountVars.LoadSubscriptions(block, ref subscription, ierror, context))
            return false;

          // passed is true only when at least one list was loaded.
          passed = (subscription != null && subscription.get.lists.Count > 0);

          return true;
        }
        catch (Exception exception)
        {
          return ierror.ExceptionError(context, exception);
        }
      }

      static string nameIf = "If";

      // User Values

      public bool IsValueMatch(Match match)
      {
        return match.Groups["myaccountlistparam"].Value.Length > 0;
      }

      public bool Value(FormMaker parent, Block block, Match match, ref string value, IError ierror, Context caller)
      {
        // A list value reads only "repeatList", never the current campaign, even though both
        // locals hold the same type.
        MyAccountSubscriptionList repeatList = parent.rootBlock.GetLocal<MyAccountSubscriptionList>("repeatList");
        if (repeatList == null)
        {
          value = "";
          return true;
        }
        string myAccountListParam = match.Groups["myaccountlistparam"].Value;
        if (Compare.Comp(myAccountListParam, "id"))
          value = parent.EncodePlain(repeatList.listID.KeepNotNull());
        else if (Compare.Comp(myAccountListParam, "name"))
          value = parent.EncodePlain(repeatList.name.KeepNotNull());
        else if (Compare.Comp(myAccountListParam, "description"))
          value = parent.EncodePlain(repeatList.description.KeepNotNull());
        else if (Compare.Comp(myAccountListParam, "isOnList"))
          value = parent.Encode(repeatList.isOnList);
        else
          value = "";

        return true;
      }
    }

  }
}
