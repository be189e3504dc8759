/*
 * Resolves general template values: tenant name or ID, current date or time, form ID, root path,
 * assembly version, repeat prefix, index and count, and saved step results. IsValueMatch accepts a
 * match when any of the groups it checks is non-empty, and Value takes the first branch that
 * applies, in the order written.
 */
using System;
using System.Text.RegularExpressions;
using System.Web;

using SolriVan.Shared.Database;
using static SolriVan.Shared.iService.Database.Procedures;
using SolriVan.Shared.iService.Objects.FormMaker;
using SolriVan.Shared.iService.Objects.MyAccount;

using Sample;

namespace SolriVan.Shared.iService.Objects.FormMaker
{
  public class TenantData : IValue
  {
    public bool IsValueMatch(Match match)
    {
      return match.Groups["tenantparam"].Value.Length > 0 ||
        match.Groups["today"].Value.Length > 0 ||
        match.Groups["now"].Value.Length > 0 ||
        match.Groups["formid"].Value.Length > 0 ||
        match.Groups["version"].Value.Length > 0 ||
        match.Groups["repeatparam"].Value.Length > 0 ||
        match.Groups["result"].Value.Length > 0 ||
        match.Groups["rootpath"].Value.Length > 0;
    }

    public bool Value(FormMaker parent, Block block, Match match, ref string value, IError ierror, Context caller)
    {
       string tenantParam = match.Groups["tenantparam"].Value;
      string repeatParam = match.Groups["repeatparam"].Value;
      string resultName = match.Groups["resultname"].Value;

      // Tenant parameters.
      Tenant tenant = block.GetLocal<Tenant>("tenant");
      // The branches are tried in order, so a match with several groups filled gets the first
      // applicable one; tenant values come from the block local "tenant".
      if (Compare.Comp(tenantParam, "name"))
        value = parent.EncodePlain(tenant.name.KeepNotNull());
      else if (Compare.Comp(tenantParam, "id"))
        value = parent.EncodePlain(tenant.tenantID.KeepNotNull());

      // System time parameters.
      else if (match.Groups["today"].Value.Length > 0)
        value = parent.Encode(Time.CurrentTime(), "d");
      else if (match.Groups["now"].Value.Length > 0)
        value = parent.Encode(Time.CurrentTime());

      // Form ID parameters.
      else if (match.Groups["formid"].Value.Length > 0)
      {
        string formID = block.GetLocal<string>("formID");
        value = parent.EncodePlain(formID);
      }
      
      else if (match.Groups["rootpath"].Value.Length > 0)
      {
        // The root path is read from the form's "inputs" table.
        string rootPath = block.MakeValue<StringTable<string>>("inputs")["rootpath"];
        value = parent.EncodePlain(rootPath);
      }

      else if (match.Groups["version"].Value.Length > 0)
      {
            // Takes the version of the first loaded assembly whose full name contains "SolriVan";
            // load order decides which one, and if none matches the value is left as passed in.
            foreach (System.Reflection.Assembly assembly in System.Threading.Thread.GetDomain().GetAssemblies())
            {
                if (assembly.GetName().FullName.IndexOf("SolriVan") > -1)
                {
                    value = Sample.Reflection.PrettyVersionString(assembly);
                    // The version is URL-encoded only when the urlencode group also matched.
                    if (match.Groups["urlencode"].Value.Length > 0)
                        value = HttpUtility.UrlEncode(value);
                    break;
                }
            }
        }

      // Input repeat parameters.
      else if (Compare.Comp(repeatParam, "prefix"))
        value = parent.inputPrefix;
      else if (Compare.Comp(repeatParam, "index"))
        value = (parent.iterationNum < 0 ? "" : parent.iterationNum.ToString());
      else if (Compare.Comp(repeatParam, "count"))
        value = (parent.iterationCount <= 0 ? "" : parent.iterationCount.ToString());

      // Step result parameters.
      else if (resultName.Length > 0)
      {
        // The name from the resultname group selects a saved step result, such as the UTC time
        // stored by the SMTP delay step, and it passes through EncodePlain.
        StringTable<string> results = block.MakeValue<StringTable<string>>("results");
        value = parent.EncodePlain(results[resultName]);
      }
      else
        value = "";
      // A repeatparam other than prefix, index or count yields an empty value unless a result name
      // is also present.
      return true;
    }

  }

}
