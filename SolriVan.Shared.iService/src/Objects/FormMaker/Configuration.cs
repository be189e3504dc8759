/*
 * Supplies configuration entries to form templates in two ways: Repeat loads a list of entries
 * from the database and renders the block body once per entry, and Value prints one field (name,
 * websiteID or json) of a single entry. Repeat hands each entry to Value through the block local
 * "repeatConfiguration", which it sets just before each child evaluation. Value can instead load
 * an entry by name and keep it in the block local "namedConfiguration" for later tags that name
 * the same entry. Both methods report exceptions through ierror and return false on failure.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using SolriVan;
using SolriVan.Shared.Database;
using static SolriVan.Shared.iService.Database.Procedures;
using SolriVan.Shared.iService.Objects;

namespace SolriVan.Shared.iService.Objects.FormMaker
{
    public class Configuration : IRepeat, IValue
    {
      /// <summary>
      /// One configuration row. websiteID stays null when the row has no website.
      /// </summary>
      public class Item
      {
        public string name;
        public string websiteID;
        public string json;
      }

      #region IRepeat
      static string nameRepeat = "repeat.configuration";

      public bool IsRepeatMatch(Match match)
      {
        // Only the "website" and "name" forms are repeatable. Value accepts any non-empty
        // configurationparam.
        return Compare.Comp(match.Groups["configurationparam"].Value, "website") || Compare.Comp(match.Groups["configurationparam"].Value, "name");
      }

      public bool Repeat(FormMaker parent, Block block, string body, ref string repeatedBody, IError ierror, Context caller)
      {
        Context context = new Context(caller, ref nameRepeat);

        try
        {
          // The prefix falls back to "stock" when the template gives none. It is passed to every
          // child FormMaker.
          string prefix = String.TrimOrDefault(block.match.Groups["repeatprefix"].Value.ToLower(), "stock");
          string configurationparam = block.match.Groups["configurationparam"].Value;
          string nameParam = block.match.Groups["Pname"].Value;
          string appParam = String.NotNull(block.match.Groups["Papp"].Value);

          Sample.StringTable<string> inputs = block.MakeValue<Sample.StringTable<string>>("inputs");
          Sample.StringTable<string> results = block.MakeValue<Sample.StringTable<string>>("results");
          Contact callingAgent = block.GetLocal<Contact>("callingAgent");
          Sample.StringSet accessibleSegmentIDs = block.MakeValue<Sample.StringSet>("accessibleSegmentIDs");
          AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");

          string websiteID = block.GetLocal<string>("websiteID");

          List<Item> items = new List<Item>();

          if (Compare.Comp(configurationparam, "website"))
          {
            // Rows are collapsed to one Item per name. The first row for a name creates the Item,
            // and a later row whose website matches the current one overwrites its websiteID and
            // json.
            Sample.StringTable<Item> uniques = new Sample.StringTable<Configuration.Item>();
            using (Invocation invocation = iServiceConfigurationForWebsite.Invoke(context.connection, CompareID.StringID(websiteID), appParam, ierror, context))
            {
              // A null invocation stops the whole repeat with false, so no body is produced.
              if (invocation == null) return false;
              while (invocation.Read())
              {
                string iname = invocation.GetString(0);
                string iwebsiteID = invocation.GetNullableString(1);
                string json = invocation.GetString(2);

                Item item = uniques[iname];
                if (item != null)
                {
                  if (CompareID.SameID(websiteID, iwebsiteID))
                  {
                    item.websiteID = iwebsiteID;
                    item.json = json;
                  }
                }
                else
                {
                  uniques[iname] = new Configuration.Item { name = iname, websiteID = iwebsiteID, json = json };
                }
              }
            }
            foreach (Item item in uniques.Items) items.Add(item);
          }
          else if (Compare.Comp(configurationparam, "name"))
          {
            string name = null;
            // In this form, Pname and Papp name entries in the "inputs" table rather than holding
            // the values themselves. For example, Pname "cfg" repeats over the name stored at
            // inputs["cfg"]. If no name is found, items stays empty and the repeat renders nothing
            // but still succeeds.
            if ( CompareID.NotEmpty(nameParam) ) name = inputs[nameParam];
            string app = null;
            if ( CompareID.NotEmpty(appParam) ) app = inputs[appParam];
            if ( CompareID.NotEmpty(name) )
            {
              using (Invocation invocation = iServiceConfigurationForName.Invoke(context.connection, name, app, ierror, context))
              {
                if (invocation == null) return false;
                while (invocation.Read())
                {
                  string iname = invocation.GetString(0);
                  string iwebsiteID = invocation.GetNullableString(1);
                  string json = invocation.GetString(2);

                  items.Add(new Item { name = iname, websiteID = iwebsiteID, json = json });
                }
              }
            }
          }

          int repeatIndex = 0;
          int repeatCount = items.Count;
          // Each pass builds a child with its index and the total count. It then stores the
          // current item in the shared block local before evaluating, so Value tags in the body
          // see that item. After the loop, the local still holds the last item.
          foreach (Item item in items)
          {
            FormMaker child = new FormMaker(parent, block, prefix, repeatIndex, repeatCount);
            block.SetLocal<Item>("repeatConfiguration", item);
            string body2 = "";
            // A failing child stops the loop. Output already appended to repeatedBody is kept.
            if (!child.Evaluate(body, ref body2, ierror, context)) return false;
            repeatedBody += body2;
            ++repeatIndex;
          }

          return true;
        }
        catch (System.Exception e)
        {
          return ierror.ExceptionError(context, e);
        }
      }
      #endregion

      #region IValue
      static string nameValue = "value.configuration";

      public bool IsValueMatch(Match match)
      {
        return match.Groups["configurationparam"].Value.Length > 0;
      }

      public bool Value(FormMaker parent, Block block, Match match, ref string value, IError ierror, Context caller)
      {
        Context context = new Context(caller, ref nameValue);

        try
        {
          value = "";
          string websiteID = block.GetLocal<string>("websiteID");
          string nameParam = match.Groups["Pname"].Value;
          string appParam = String.NotNull(match.Groups["Papp"].Value);
          string configurationparam = match.Groups["configurationparam"].Value;
          Item repeatConfiguration = block.GetLocal<Item>("repeatConfiguration");
          Item namedConfiguration = block.GetLocal<Item>("namedConfiguration");

          // Here Pname is used directly as the configuration name, unlike in Repeat. The database
          // is queried only when no entry is cached or the cached entry has a different name. If
          // the query returns no rows, namedConfiguration stays null and the block local is left
          // as it was.
          if (CompareID.NotEmpty(nameParam))
          {
            if (namedConfiguration == null || CompareID.DiffID(namedConfiguration.name, nameParam))
            {
              namedConfiguration = null;
              using (Invocation invocation = iServiceConfigurationGet.Invoke(context.connection, nameParam, CompareID.StringID(websiteID), appParam, ierror, context))
              {
                if (invocation == null) return false;
                while (invocation.Read())
                {
                  string iname = invocation.GetString(0);
                  string iwebsiteID = invocation.GetNullableString(1);
                  string json = invocation.GetString(2);

                  // First row creates the entry; a later row for the current website replaces its
                  // data.
                  if (namedConfiguration == null)
                  {
                    namedConfiguration = new Item { name = iname, websiteID = iwebsiteID, json = json };
                    block.SetLocal<Item>("namedConfiguration", namedConfiguration);
                  }
                  else if (CompareID.SameID(websiteID, iwebsiteID))
                  {
                    namedConfiguration.websiteID = iwebsiteID;
                    namedConfiguration.json = json;
                  }
                }
              }
            }
          }
          Item configuration = null;
          // A tag that names a configuration uses the named entry. Without a name, it uses the
          // entry of the enclosing repeat, which is null outside one.
          if (CompareID.NotEmpty(nameParam)) configuration = namedConfiguration; else configuration = repeatConfiguration;

          if (Compare.Comp(configurationparam, "name"))
          {
            if (configuration == null) value = "";
            else value = parent.EncodePlain(configuration.name);
            return true;
          }

          if (Compare.Comp(configurationparam, "websiteID"))
          {
            if (configuration == null) value = "";
            else value = parent.EncodePlain(configuration.websiteID);
            return true;
          }

          if (Compare.Comp(configurationparam, "json"))
          {
            // A missing entry yields the literal "null" rather than an empty string. json is
            // inserted as stored, without EncodePlain.
            if (configuration == null) value = "null";
            else value = configuration.json;
            return true;
          }
          // An unrecognised field succeeds with an empty value.
          return true;
        }
        catch (System.Exception e)
        {
          return ierror.ExceptionError(context, e);
        }
      }
      #endregion
  }
}
