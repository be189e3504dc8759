/*
 * Gives form templates access to OpenID sign-in settings and loads the public certificates used to
 * check tokens from Google and Azure. Settings are read through a per-instance cache that is
 * filled from the database on first use and updated on every successful write. The If and Value
 * handlers read the tenant's OpenID object through context, not the instance they run on. The two
 * static certificate loaders fetch the providers' published key documents and add each certificate
 * to a caller-supplied table.
 */
using SolriVan;
using static SolriVan.Shared.iService.Database.Procedures;
using SolriVan.Shared.iService.Objects;
using System.Security.Cryptography.X509Certificates;
using System.Net;
using FM;
using System.Security.Cryptography;
using System.Text;
using System;

namespace SolriVan.Shared.iService.Objects.FormMaker
{
  #region Settings
  public class OpenID : IValue, IIf
  {
    /// <summary>
    /// Caches settings by name. An entry is only written after the database call succeeds.
    /// </summary>
    public Sample.StringTable<string> settings = new Sample.StringTable<string>();
    public static readonly string googleClientIDName = "OpenIDGoogleClientID";
    public static readonly string azureClientIDName = "OpenIDAzureClientID";
    public static readonly string azureTenantGuid = "OpenIDAzureTenantGuid";

    static string nameGetSetting = "openid.getsetting";
    static string nameSetSetting = "openid.setsetting";

    public bool GetSetting(string name, ref string value, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameGetSetting);

      try
      {
        value = settings[name];
        // A non-null cached value is returned without a query, so a setting changed outside
        // SetSetting is not seen by this instance.
        if (value != null) return true;
        if (!iServiceSettingsGet.SingleOrNoResultString(context.connection, name, ref value, ierror, context)) return false;
        value = String.NotNull(value);
        settings[name] = value;
        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }

    public bool SetSetting(string name, string value, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameSetSetting);

      try
      {
        // The database receives the TrimOrNull form of the value, while the cache keeps the
        // NotNull form of the untrimmed input.
        if (!iServiceSettingsSet.NoResult(context.connection, name, String.TrimOrNull(value), ierror, context)) return false;
        value = String.NotNull(value);
        settings[name] = value;
        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }
    #endregion

    #region Certificates
    /// <summary>
    /// These markers contain a backslash followed by 'n', because the JSON response escapes the
    /// newlines inside each PEM string.
    /// </summary>
    public static string markerStartGoogle = "-----BEGIN CERTIFICATE-----\\n";
    public static string markerEndGoogle = "\\n-----END CERTIFICATE-----\\n";

    static string nameGetCertificatesGoogle = "openid.getcertificatesgoogle";
    static string nameGetCertificatesAzure = "openid.getcertificatesazure";

    public static bool GetCertificatesGoogle(Sample.StringTable<X509Certificate2> certificates, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameGetCertificatesGoogle);

      try
      {
        var response = WebRequest.Create("https://www.googleapis.com/oauth2/v1/certs").GetResponse();
        string json = new System.IO.StreamReader(response.GetResponseStream()).ReadToEnd();
        // Real newlines are removed and the text is split on ':'. Each certificate then ends up
        // inside one token, usually followed by the next key name.
        string[] tokens = json.Replace("\n", "").Split(':');
        foreach (string token in tokens)
        {
          int markerStart = token.IndexOf(markerStartGoogle);
          // The check requires the marker at an index above zero, which a token starting with the
          // value's opening quote meets.
          if (markerStart > 0)
          {
            int markerEnd = token.IndexOf(markerEndGoogle) + markerEndGoogle.Length;
            // The PEM is cut from the begin marker through the end marker. Its escaped newlines
            // are turned back into real ones so X509Certificate2 can parse it.
            string pem = token.Substring(markerStart, markerEnd - markerStart).Replace("\\n", "\n");
            var cert = new X509Certificate2(new System.Text.UTF8Encoding().GetBytes(pem));
            // Google certificates are keyed by thumbprint, while Azure certificates are keyed by
            // the key's kid.
            certificates.Add(cert.Thumbprint, cert);
          }
        }
        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }

    public static bool GetCertificatesAzure(Sample.StringTable<X509Certificate2> certificates, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameGetCertificatesAzure);

      try
      {
        var response = WebRequest.Create("https://login.microsoftonline.com/common/discovery/v2.0/keys").GetResponse();
        string json = new System.IO.StreamReader(response.GetResponseStream()).ReadToEnd();
        try
        {
          AzureCerts azureCerts = FM.Json.Deserialize<AzureCerts>(json);
          foreach (AzureCerts.Cert azureCert in azureCerts.keys)
          {
            // Only the first x5c entry is used. Its text is passed as UTF-8 bytes.
            var cert = new X509Certificate2(new System.Text.UTF8Encoding().GetBytes(azureCert.x5c[0]));
            certificates.Add(azureCert.kid, cert);
          }
          return true;
        }
        catch (Exception)
        {
          // A response that does not deserialize or load reports an error; certificates added
          // before the failure stay in the table.
          throw;
        }
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }
    #endregion

    #region IIf
    static string nameIf = "if.openid";

    public bool IsIfMatch(System.Text.RegularExpressions.Match match)
    {
      return match.Groups["openid"].Value.Length > 0;
    }

    public bool If(FormMaker parent, Block block, ref bool passed, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameIf);

      try
      {
        string provider = block.match.Groups["openid"].Value;
        // "any" runs both checks. passed is only ever ORed, so it turns true when either client ID
        // is non-empty and never turns a prior true back to false.
        if (Compare.Comp(provider, "google") || Compare.Comp(provider, "any"))
        {
          string clientID = null;
          if (!context.tenant.openID.GetSetting(googleClientIDName, ref clientID, ierror, context)) return false;
          passed = passed || CompareID.NotEmpty(clientID);
        }
        if (Compare.Comp(provider, "azure") || Compare.Comp(provider, "any"))
        {
          string clientID = null;
          if (!context.tenant.openID.GetSetting(azureClientIDName, ref clientID, ierror, context)) return false;
          passed = passed || CompareID.NotEmpty(clientID);
        }
        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }
    #endregion
    
    #region IValue
    static string nameValue = "value.openid";

    public bool IsValueMatch(System.Text.RegularExpressions.Match match)
    {
      return match.Groups["openid"].Value.Length > 0;
    }

    public bool Value(FormMaker parent, Block block, System.Text.RegularExpressions.Match match, ref string value, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameValue);

      try
      {
        string openidProperty = match.Groups["openid"].Value;
        // An unrecognised property leaves value as the caller passed it, since value is a ref
        // parameter that no branch resets.
        if (Compare.Comp(openidProperty, "googleclientid"))
        {
          if (!context.tenant.openID.GetSetting(googleClientIDName, ref value, ierror, context)) return false;
          value = parent.EncodePlain(value);
        }
        else if (Compare.Comp(openidProperty, "azureclientid"))
        {
          if (!context.tenant.openID.GetSetting(azureClientIDName, ref value, ierror, context)) return false;
          value = parent.EncodePlain(value);
        }
        else if (Compare.Comp(openidProperty, "azuretenantid"))
        {
          if (!context.tenant.openID.GetSetting(azureTenantGuid, ref value, ierror, context)) return false;
          value = parent.EncodePlain(value);
        }
        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }
    #endregion

    #region AzureCerts
    /// <summary>
    /// Matches the shape of the Azure keys document: a "keys" array whose entries carry a key ID
    /// and a certificate chain.
    /// </summary>
    public class AzureCerts
    {
      public Cert[] keys;

      public class Cert
      {
        public string kid;
        public string[] x5c;
      }
    }
    #endregion
  }
}
