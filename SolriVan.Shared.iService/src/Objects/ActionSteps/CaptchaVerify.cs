/*
 * Runs a form action step that checks a reCAPTCHA token before later steps run. The editor works
 * on ActionsActionCaptchaVerify, whose Validate builds a fresh CaptchaVerify. Encode and Decode
 * move the step's one setting, secretKey, into and out of a $step(captchaverify)$ text block. At
 * run time Execute takes the secret from the step, resolved against the form inputs and results,
 * or else from the master database setting. It sends the posted g-recaptcha-response token to the
 * reCAPTCHA siteverify service and records a user error when the reply reports failure.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using Sample;
using SolriVan.Shared.Database;
using System.IO;

namespace SolriVan.Shared.iService.Objects.ActionSteps
{
  public class CaptchaVerify : Base, Action.IActionStep
  {
    public static string memberName = "captchaVerify";
    public static string stepParam = "captchaverify";

    /// <summary>
    /// The template id is memberName plus ".html", and its ng-model step.secretKey binds to the
    /// wrapper field of the same name.
    /// </summary>
    public static string ngActionStepPartial = @"
  <script type=""text/ng-template"" id=""captchaVerify.html"">
    <div class=""row formstep box-bg-white action-step-captchaverify"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Google reCAPTCHA Verify</h4>
      </div>
      <div class=""col-md-12"">
        Google Secret Key: <input iservice-id=""SecretKey"" type=""text"" value="""" class=""text secret-key"" ng-model=""step.secretKey""><br />(Leave blank to use default key for this iService installation.)<br>
      </div>
    </div>
  </script>";

    /// <summary>
    /// Field names match the JSON keys of the siteverify reply; Execute reads only success.
    /// </summary>
    public class RecaptchaVerifyResponse
    {
      public bool success;
      public string challenge_ts;
      public string hostname;
    }

    public class ActionsActionCaptchaVerify
    {
      public string secretKey;

      public bool Wrap(CaptchaVerify step, IError ierror, Context context)
      {
        secretKey = step.secretKey;
        return true;
      }

      static string nameValidate = "CaptchaVerifyStep.Validate";

      /// <summary>
      /// Builds a new CaptchaVerify rather than changing an existing one and hands it back through
      /// createdStep. The key passes through Pointer.TrimOrNull and is written back to the wrapper
      /// as well.
      /// </summary>
      public bool Validate(Action.ModifyHelper helper, ref Action.IActionStep createdStep, IError ierror, Context caller)
      {
        var context = new Context(caller, ref nameValidate);
        try
        {
          var step = new CaptchaVerify();
          secretKey = Pointer.TrimOrNull(secretKey);
          step.secretKey = secretKey;
          createdStep = step;

          return true;
        }
        catch (Exception e) { return ierror.ExceptionError(context, e); }
      }

    } // class ActionsActionCaptchaVerify
    public static ActionsActionCaptchaVerify wrapperType;

    public string secretKey;

    static string nameEncode = "CaptchaVerifyStep.Encode";

    public bool Encode(StringBuilder encoded, IError ierror, Context caller)
    {
      var context = new Context(caller, ref nameEncode);
      try
      {
        encoded.AppendLine("$step(captchaverify)$");

        EncodeParameter(encoded, "secretKey", secretKey);

        encoded.AppendLine("$endstep$");

        return true;
      }
      catch (Exception e) { return ierror.ExceptionError(context, e); }
    }

    static string nameDecode = "CaptchaVerifyStep.Decode";

    /// <summary>
    /// The base Decode splits the block into parallel name and value lists. Only a parameter named
    /// secretKey is applied, other names are skipped, and if it appears twice the last value wins.
    /// </summary>
    public bool Decode(string encoded, IError ierror, Context caller)
    {
      var context = new Context(caller, ref nameDecode);
      try
      {
        var parameterNames = new List<string>();
        var parameterValues = new List<string>();
        Decode(encoded, parameterNames, parameterValues);
        var parameterCount = parameterNames.Count;
        for (var parameterI = 0; parameterI < parameterCount; parameterI++)
        {
          var parameterName = parameterNames[parameterI];
          var parameterValue = parameterValues[parameterI];
          if (Compare.Comp(parameterName, "secretKey"))
            secretKey = parameterValue;
        } // loop over property values

        return true;
      }
      catch (Exception e) { return ierror.ExceptionError(context, e); }
    }

    static string nameExecute = "CaptchaVerifyStep.Execute";

    public bool Execute(FormMaker.Block arguments, string descriptionCode, IError ierror, Context caller)
    {
      var context = new Context(caller, ref nameExecute, "Captcha Verify");

      try
      {
        var callingAgent = arguments.GetLocal<Contact>("callingAgent");
        var tenant = arguments.GetLocal<Tenant>("tenant");
        var inputs = arguments.MakeValue<StringTable<string>>("inputs");
        var results = arguments.MakeValue<StringTable<string>>("results");

        // Validate input and secret key
        var secretKeyFinal = "";
        if (CompareID.NotEmpty(secretKey))
        {
          if (!Forms.FormInputFinalize(secretKey, inputs, results, ref secretKeyFinal, ierror, context))
            return false;
        }
        // Example: a secretKey left blank in the editor leaves secretKeyFinal as "", so the master
        // database's GoogleRecaptchaSecretKey setting is read; the using block disposes the
        // connection after that single read.
        if (CompareID.EmptyID(secretKeyFinal))
        {
          // get key from master DB
          SolriVan.Shared.Database.Connection connection = null;
          if (!context.tenant.master.GetConnection(ref connection, ierror, context))
            return false;
          using (connection)
          {
            if (!Database.Master.Procedures.iServiceSettingsGet.SingleResultString(connection, "GoogleRecaptchaSecretKey", ref secretKeyFinal, ierror, context))
              return false;
          }
        }
        // With both sources empty the step ends with a user error and the service is never called.
        if (CompareID.EmptyID(secretKeyFinal))
          return ierror.UserError(context, "No reCAPTCHA key configured. Contact your iService administrator.");

        // A null token is sent as an empty response, and the token is escaped for the query
        // string.
        var recaptchaResponse = inputs["g-recaptcha-response"];
        // Verify the CAPTCHA.
        var request = WebRequest.Create(String.Format("https://www.google.com/recaptcha/api/siteverify?secret={0}&response={1}", secretKeyFinal, Uri.EscapeDataString(recaptchaResponse ?? "")));
        WebResponse webResponse = request.GetResponse();
        // The whole reply body is read and stripped of newline characters before deserialization;
        // a network or parse exception lands in the catch and goes to ierror.ExceptionError.
        var responseJson = new StreamReader(webResponse.GetResponseStream()).ReadToEnd().Replace("\n","");
        var captchaResponse = FM.Json.Deserialize<RecaptchaVerifyResponse>(responseJson);
        if (!captchaResponse.success)
          return ierror.UserError(context, "reCAPTCHA not verified.");

        return true;
      }
      catch (Exception e) { return ierror.ExceptionError(context, e); }
    }

  } // class CaptchaVerify
}
