/*
 * Shared helpers for action steps: tenant lookups that turn a missing object into a user error,
 * and a line-based text encoding for step parameters. Each helper builds its own Context from the
 * caller's plus a static name, wraps its work in try/catch, and hands any exception to
 * ierror.ExceptionError, returning what that returns. Lookups tell two failures apart: a false
 * from the tenant's LookFor or CheckRefresh call is passed straight back, while a successful call
 * that leaves the object null becomes ierror.UserError. EncodeParameter writes name:value lines
 * with continuation and escaping, which Decode undoes into parallel name and value lists.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Sample;

namespace SolriVan.Shared.iService.Objects.ActionSteps
{
  public class Base
  {
    public int                      stepIndex;


    /// <summary>
    /// Each method's name string is static and passed by ref to the Context constructor, so one
    /// string per method serves every call.
    /// </summary>
    static string nameSaveResult = "Base.SaveResult";
    protected static bool SaveResult(string resultName, string value, StringTable<string> results, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameSaveResult);

      try
      {
        // A result name that EmptyID treats as empty means no result is to be stored; this counts
        // as success and results is left untouched.
        if (resultName.EmptyID())
        {
          return true;
        }

        // The indexer assignment overwrites any value already stored under this name, so the last
        // step to save a given result name wins.
        results[resultName] = value;

        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }


      
    static string nameEvaluateContact = "Base.EvaluateContact";
    protected bool EvaluateContact(string contactID, string fieldValue, string message, ref Contact contact, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameEvaluateContact);

      try
      {
        // A false here means the lookup itself failed and is returned as is; a true with contact
        // still null means there is no such contact, which is handled next.
        if (!context.tenant.contacts.LookForContact(contactID, ref contact, ierror, context))
        {
          return false;
        }

        if (contact == null)
        {
          // Arguments fill the text in order: contactID as {0}, fieldValue as {1}, the user
          // description as {2} and message as {3}. Because {3} leads the sentence, callers pass
          // the noun naming what was sought.
          return ierror.UserError(context, "{3} not found with contact ID value: {0} ({1}): {2}", contactID, fieldValue, context.UserDescription(), message);
        }

        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }
      


    static string nameEvaluateMailbox = "Base.EvaluateMailbox";
    protected bool EvaluateMailbox(string mailboxID, string fieldValue, ref Mailbox mailbox, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameEvaluateMailbox);

      try
      {
        if (!context.tenant.mailboxes.LookForMailbox(mailboxID, ref mailbox, ierror, context))
        {
          return false;
        }

        if (mailbox == null)
        {
          return ierror.UserError(context, "Mailbox not found with mailbox ID value: {0} ({1}): {2}", mailboxID, fieldValue, context.UserDescription());
        }

        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }

    
    
    
    static string nameGetDepartment = "Base.GetDepartment";
    /// <summary>
    /// Static form of the lookup pattern, usable without a step instance; a missing department
    /// becomes a user error naming the ID and the user description.
    /// </summary>
    public static bool GetDepartment(string departmentID, ref Department department, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameGetDepartment);

      try
      {
        if (!context.tenant.departments.LookForDepartment(departmentID, ref department, ierror, context))
        {
          return false;
        }

        if (department == null)
        {
          return ierror.UserError(context, "Department not found with ID value: {0}: {1}", departmentID, context.UserDescription());
        }

        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }




    static string nameGetAutoResponse = "Base.GetAutoResponse";
    public static bool GetAutoResponse(string autoResponseID, ref AutoResponse autoResponse, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameGetAutoResponse);

      try
      {
        if (!context.tenant.autoResponses.LookForAutoResponse(autoResponseID, ref autoResponse, ierror, context))
        {
          return false;
        }

        if (autoResponse == null)
        {
          return ierror.UserError(context, "Auto response not found with ID value: {0}: {1}", autoResponseID, context.UserDescription());
        }

        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }




    static string nameGetMailbox = "Base.GetMailbox";
    /// <summary>
    /// Same lookup as EvaluateMailbox, but static, and its not-found message leaves out the field
    /// value.
    /// </summary>
    public static bool _GetMailbox(string mailboxID, ref Mailbox mailbox, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameGetMailbox);

      try
      {
        if (!context.tenant.mailboxes.LookForMailbox(mailboxID, ref mailbox, ierror, context))
        {
          return false;
        }

        if (mailbox == null)
        {
          return ierror.UserError(context, "Mailbox not found with ID value: {0}: {1}", mailboxID, context.UserDescription());
        }

        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }




    static string nameGetAgentSetting = "Base.GetAgentSetting";
    public static bool GetAgentSetting(string agentSettingID, ref SolriVan.Shared.iService.Objects.ContactPropertyDefinition agentSetting, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameGetAgentSetting);

      try
      {
        // The definitions collection is refreshed before definitionsByID is read, so the lookup
        // sees current definitions; a false from CheckRefresh is returned without further work.
        if (!context.connection.CheckRefresh(ierror, context, context.tenant.contactPropertyDefinitions))
        {
          return false;
        }

        agentSetting = context.tenant.contactPropertyDefinitions.definitionsByID.Get(agentSettingID);

        if (agentSetting == null)
        {
          return ierror.UserError(context, "Contact property not found with ID value: {0}: {1}", agentSettingID, context.UserDescription());
        }

        if (!context.connection.CheckRefresh(ierror, context, agentSetting))
        {
          return false;
        }

        // The single definition was refreshed just above, so these flags are its current ones.
        // Only a definition that is both an agent setting and owner-editable passes; one with
        // isAgentSetting true but isOwnerEditable false is rejected.
        if (!agentSetting.isAgentSetting || !agentSetting.isOwnerEditable)
        {
          return ierror.UserError(context, "Contact property ID must be user editable agent setting: {0}", agentSettingID);
        }

        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }




    static string nameGetInteractionPropertyID = "Base.GetInteractionPropertyID";
    public static bool GetInteractionPropertyID(string propertyID, ref SolriVan.Shared.iService.Objects.InteractionPropertyDefinition property, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameGetInteractionPropertyID);

      try
      {
        if (!context.connection.CheckRefresh(ierror, context, context.tenant.interactionPropertyDefinitions))
        {
          return false;
        }

        // Lookup by ID goes through definitionsByID.Get, while GetInteractionPropertyName uses the
        // definitionsByName indexer; a null from either is a user error.
        property = context.tenant.interactionPropertyDefinitions.definitionsByID.Get(propertyID);

        if (property == null)
        {
          return ierror.UserError(context, "Interaction property not found with ID value: {0}: {1}", propertyID, context.UserDescription());
        }

        if (!context.connection.CheckRefresh(ierror, context, property))
        {
          return false;
        }

        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }




    static string nameGetInteractionPropertyName = "Base.GetInteractionPropertyName";
    public static bool GetInteractionPropertyName(string name, ref SolriVan.Shared.iService.Objects.InteractionPropertyDefinition property, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameGetInteractionPropertyName);

      try
      {
        if (!context.connection.CheckRefresh(ierror, context, context.tenant.interactionPropertyDefinitions))
        {
          return false;
        }

        property = context.tenant.interactionPropertyDefinitions.definitionsByName[name];

        if (property == null)
        {
          return ierror.UserError(context, "Customer status interaction property not found: {0}: {1}", name, context.UserDescription());
        }

        if (!context.connection.CheckRefresh(ierror, context, property))
        {
          return false;
        }

        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }




    public static void EncodeParameter(System.Text.StringBuilder encoded, string name, string value)
    {
      // The value is split on CRLF only, so a lone "\n" or "\r" stays inside a line.
      // StringSplitOptions.None keeps empty lines, so blank lines inside a value survive.
      string[]                    line = value.KeepNotNull().Split(new string[] { "\r\n" }, StringSplitOptions.None);

      for (int j = 0; j < line.Length; ++j)
      {
        // Ampersands are escaped before backslashes so the "&bs;" written for a backslash is not
        // escaped again. After this no line holds a backslash, which leaves a trailing backslash
        // free to mean continuation.
        line[j] = line[j].Replace(@"&", @"&amp;").Replace(@"\", @"&bs;");
      }

      encoded.AppendFormat("{0}:", name);

      // Every line except the last ends with a backslash before CRLF. Example: name "n" and value
      // "a\b" CRLF "c&d" produce "n:a&bs;b\" CRLF "c&amp;d" CRLF.
      for (int j = 0, jc = line.Length - 1; j < jc; ++j)
      {
        encoded.AppendFormat("{0}\\\r\n", line[j]);
      }

      if (line.Length != 0)
      {
        encoded.AppendFormat("{0}\r\n", line[line.Length - 1]);
      }
    }




    /// <summary>
    /// Reverses EncodeParameter. names and values stay parallel, one entry per parameter, with
    /// continuation lines joined back together using CRLF. A first line without a colon is skipped,
    /// and so is an empty line that does not continue a value.
    /// </summary>
    public static void Decode(string encoded, List<string> names, List<string> values)
    {
      string[] line = encoded.Split(new string[] { "\r\n" }, StringSplitOptions.None);
      
      bool breakLine = false;

      // breakLine carries state between iterations. When false, the next line starts a new
      // name:value pair; when true, it continues the last entry in values.
      for (int i = 0, ic = line.Length; i < ic; ++i)
      {
        if (!breakLine)
        {
          // First line.

          int           colon = line[i].IndexOf(':');

          // Only the first colon splits the line, so a value may itself contain colons: "k:a:b"
          // gives name "k" and value "a:b".
          if (colon != -1)
          {
            // Trimmed because the step marker before the first line is written by AppendLine,
            // which ends it with "\n" alone under Mono, and that "\n" then leads the first name.
            string      name = line[i].Substring(0, colon).Trim();

            names.Add(name);

            string      value = line[i].Substring(colon + 1);

            // EncodeParameter escapes every backslash, so a trailing backslash can only be the
            // continuation marker. It is stripped, and the following lines are appended to this
            // value.
            if (value.Length > 0 && value[value.Length - 1] == '\\')
            {
              value = value.Substring(0, value.Length - 1);
              breakLine = true;
            }

            // "&bs;" is undone before "&amp;". Done the other way round, an original "&bs;"
            // (stored as "&amp;bs;") would turn into a backslash.
            value = value.Replace(@"&bs;", @"\").Replace(@"&amp;", @"&");

            values.Add(value);
          }
        }
        else
        {
          // Second line.

          string        value = line[i];

          // A continuation line that also ends with a backslash keeps breakLine set, and the first
          // line without one closes the value. Example: lines "n:a\", "b\" and "c" give the single
          // value "a" CRLF "b" CRLF "c".
          if (value.Length > 0 && value[value.Length - 1] == '\\')
          {
            value = value.Substring(0, value.Length - 1);
          }
          else
          {
            breakLine = false;
          }

          value = value.Replace(@"&bs;", @"\").Replace(@"&amp;", @"&");

          // Continuation text is appended only to the latest value, and names gets no new entry,
          // so both lists keep the same length.
          values[values.Count - 1] += "\r\n" + value;
        }
      }
    }
  }
}
