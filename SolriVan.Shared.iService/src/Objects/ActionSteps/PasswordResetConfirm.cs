/*
 * Defines a form action step that takes a confirmation code and a new password, matches the code
 * against the tenant's contacts and, if the code is known and recent enough, sets that contact's
 * password. Encode and Decode carry the two fields in a marker-delimited text block. Execute
 * resolves each field against the form's inputs and results and then hands both values to
 * PasswordConfirm. The nested wrapper class copies fields out of a step and builds a fresh step
 * from them. Errors inside the try blocks are reported through ierror with a false return.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SolriVan.Shared;
using Sample;

namespace SolriVan.Shared.iService.Objects.ActionSteps
{
  ///  <summary>
  ///  Action step that confirms a password reset code and sets the new password
  ///  </summary>
  public class PasswordResetConfirm : Base, Action.IActionStep
  {
    public static string memberName = "passwordResetConfirm";
    public static string stepParam = "passwordResetConfirm";

    /// <summary>
    /// These hold the values as configured on the step. Execute does not use them directly; it
    /// passes each through Forms.FormInputFinalize with the form's inputs and results to get the
    /// value it acts on.
    /// </summary>
    public string confirmGuid;
    public string newPassword;

    public static ActionsActionPasswordResetConfirm wrapperType;

    ///  <summary>
    ///  Encoding function for PasswordResetConfirm
    ///  </summary>
    public bool Encode (StringBuilder encoded, IError ierror, Context caller)
    {
      // The Context is built from the caller and this method's name, and it is the context handed
      // to ierror on failure.
      Context context = new Context(caller, ref nameEncode);
      try
      {
        // Output is a start marker, one EncodeParameter entry per field in declaration order, then
        // an end marker. Decode below reads back the same two names.
        encoded.AppendLine("$step(PasswordResetConfirm)$");

        EncodeParameter(encoded, "confirmGuid", confirmGuid);

        EncodeParameter(encoded, "newPassword", newPassword);

        encoded.AppendLine("$endstep$");
      }
      catch (System.Exception ee) { return ierror.ExceptionError(context, ee); }

      return true;
    }
    static string nameEncode = "Encode";

    ///  <summary>
    ///  Decoding function for PasswordResetConfirm
    ///  </summary>
    public bool Decode (string encoded, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameDecode);
      try
      {
        List<string> names = new List<string>();
        List<string> values = new List<string>();

        // The base Decode fills two lists that are read as pairs, names[index] with values[index].
        Decode(encoded, names, values);

        for (int index = 0, total = names.Count; index < total; index++)
        {
          string name = names [index];
          string value = values [index];

          // Names other than the two fields are skipped. If a name repeats, the later value wins
          // because each match overwrites the field.
          if (Compare.Comp(name, "confirmGuid"))
          {
            confirmGuid = value;
            continue;
          }

          if (Compare.Comp(name, "newPassword"))
          {
            newPassword = value;
            continue;
          }
        }
      }
      catch (System.Exception ee) { return ierror.ExceptionError(context, ee); }

      return true;
    }
    static string nameDecode = "Decode";

    ///  <summary>
    ///  Execute function for PasswordResetConfirm
    ///  </summary>
    public bool Execute (FormMaker.Block arguments, string descriptionCode, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameExecute, "Password Reset Send");
      try
      {
        StringTable<string> results = arguments.MakeValue<StringTable<string>>("results");
        StringTable<string> inputs = arguments.MakeValue<StringTable<string>>("inputs");

        string confirmGuid_Final = null;

        // Each field is resolved separately, and the first one that fails stops Execute. As a
        // result, PasswordConfirm never runs with only one resolved value.
        if (!Forms.FormInputFinalize(this.confirmGuid, inputs, results, ref confirmGuid_Final, ierror, context))
        {
          return false;
        }

        string newPassword_Final = null;

        if (!Forms.FormInputFinalize(this.newPassword, inputs, results, ref newPassword_Final, ierror, context))
        {
          return false;
        }

        return PasswordConfirm(arguments, confirmGuid_Final, newPassword_Final, ierror, context);
      }
      catch (System.Exception ee) { return ierror.ExceptionError(context, ee); }
    }
    static string nameExecute = "Execute";

    public static bool PasswordConfirm (FormMaker.Block arguments, string confirmGuid, string newPassword, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref namePasswordReset);
      try
      {
        bool found = false;

        Contact contact = null;

        string displayName = null;

        // The default request time is one day before now. The lookup below receives it by ref and
        // may replace it with the stored request time; if it is left unchanged, the expiry test
        // compares a one-day age with Contact.passwordResetMinimum.
        DateTime requestDate = Time.CurrentTime() - new TimeSpan(1, 0, 0, 0);

        // A false return means the lookup itself failed and its error is already in ierror. A true
        // return with found false or contact null means the code is unknown.
        if (!context.tenant.contacts.PasswordResetConfirm(confirmGuid, ref found, ref contact, ref displayName, ref requestDate, ierror, context)) return false;

        if ((found == false) || (contact == null)) return ierror.UserError(context, "Confirmation code is not recognized.");

        // The request's age is now minus requestDate, and a code older than
        // Contact.passwordResetMinimum is rejected. For example, a request made 3 hours ago passes
        // only if that limit is at least 3 hours.
        if (Time.CurrentTime() - requestDate > Contact.passwordResetMinimum) return ierror.UserError(context, "Password reset confirmation code has expired.");

        // The length test runs after the code checks, so an unknown or expired code is reported
        // ahead of a short password. "abc" (3 characters) is rejected; "abcd" (4 characters)
        // passes.
        if (newPassword.Length < 4) return ierror.UserError(context, "Password must be four characters or greater in length.");

        // This is reached only when every check above has passed.
        if (!contact.PasswordSet(newPassword, ierror, context)) return false;
      }
      catch (System.Exception ee) { return ierror.ExceptionError(context, ee); }

      return true;
    }
    static string namePasswordReset = "PasswordReset";

    /// <summary>
    /// AngularJS template registered under passwordResetConfirm.html. Its two inputs bind through
    /// ng-model to step.confirmGuid and step.newPassword, the same names Encode writes.
    /// </summary>
    public static string ngActionStepPartial = @"
  <script type=""text/ng-template"" id=""passwordResetConfirm.html"">
    <div class=""row formstep box-bg-white action-step-passwordresetconfirm"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Password Reset Confirm</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Confirmation GUID'""><input iservice-id=""ConfirmGuid"" type=""text"" value="""" class=""form-control"" ng-model=""step.confirmGuid""></step-input-6>
        <step-input-6 label=""'New Password'""><input iservice-id=""Password"" type=""text"" value="""" class=""form-control"" ng-model=""step.newPassword""></step-input-6>
      </div></div>
    </div>
  </script>";

    public class ActionsActionPasswordResetConfirm
    {
      public string confirmGuid;
      public string newPassword;

      /// <summary>
      /// Copies the step's fields as they are, with no trimming; Validate does the trimming when it
      /// turns the wrapper back into a step.
      /// </summary>
      public bool Wrap (PasswordResetConfirm step, IError ierror, Context context)
      {
        this.confirmGuid = step.confirmGuid;
        this.newPassword = step.newPassword;

        return true;
      }

      public bool Validate(Action.ModifyHelper helper, ref Action.IActionStep createdStep, IError ierror, Context caller)
      {
        Context context = new Context(caller, ref nameValidate);
        try
        {
          // Validate creates a new step rather than altering an existing one and hands it back
          // through createdStep. The field contents are not checked here.
          PasswordResetConfirm step = new PasswordResetConfirm();

          step.confirmGuid = String.TrimOrNull(this.confirmGuid);

          step.newPassword = String.TrimOrNull(this.newPassword);

          createdStep = step;

          return true;
        }
        catch (System.Exception ee) { return ierror.ExceptionError(context, ee); }
      }
      static string nameValidate = "Validate";
    }
  }
}
