/*
 * Defines an action step that takes an OpenID Connect ID token from Google or Microsoft, validates
 * it, and then signs in, links or registers the matching contact. The step stores two form-input
 * expressions, idToken and provider, which Encode and Decode carry as parameters and Execute
 * resolves against the block's inputs. Execute checks the token against the provider's signing
 * certificates and collects name, subject and verified-email claims. It then compares the calling
 * contact with the contacts that own those logins to choose between success, a conflict error,
 * adding a login and creating a contact. Any chosen contact is reported through
 * registeredContactID and registeredContact.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

using Sample;


namespace SolriVan.Shared.iService.Objects.ActionSteps
{
  public class LoginOpenID: Base, Action.IActionStep
  {
    public static LoginOpenID.ActionsActionLoginOpenID wrapperType;

    /// <summary>
    /// Both fields hold unresolved form-input text; Execute turns them into the actual token and
    /// provider name through Forms.FormInputFinalize.
    /// </summary>
    public string                   idToken;
    public string                   provider;
 
    static string nameEncode = "LoginOpenID.Encode";
    public bool Encode(System.Text.StringBuilder encoded, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameEncode);

      try
      {
        encoded.AppendLine("$step(LoginOpenID)$");

        EncodeParameter(encoded, "idToken", idToken);
        EncodeParameter(encoded, "provider", provider);

        encoded.AppendLine("$endstep$");
        
        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }



    static string nameDecode = "LoginOpenID.Decode";
    public bool Decode(string encoded, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameDecode);

      try
      {
        List<string>        names = new List<string>();
        List<string>        values = new List<string>();

        Base.Decode(encoded, names, values);

        int                 count = names.Count;

        for (int i = 0; i < count ; ++i)
        {
          string            name = names[i];
          string            value = values[i];

          // Each name is tested against both fields, so the parameters may come in either order;
          // unknown names are ignored.
          if (name.Comp("idToken"))
          {
            idToken = value;
          }

          if (name.Comp("provider"))
          {
            provider = value;
          }
        }

        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }



    public static string memberName = "loginOpenID";
    public static string stepParam = "LoginOpenID";

    static string nameExecute = "LoginOpenID.Execute";
    public bool Execute(FormMaker.Block arguments, string descriptionCode, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameExecute, "Register");
      try
      {
        // Login with Windows or Google token.

        StringTable<string> inputs = arguments.MakeValue<StringTable<string>>("inputs");

        string                                                          idTokenString = "";

        if (!Forms.FormInputFinalize(idToken, inputs, null, ref idTokenString, ierror, context))
        {
          return false;
        }

        // An empty token, or below an empty provider name, leaves nothing to log in with, so the
        // step ends successfully and changes nothing.
        if (CompareID.EmptyID(idTokenString))
        {
          return true;
        }

        string                                                          providerName = "";

        if (!Forms.FormInputFinalize(provider, inputs, null, ref providerName, ierror, context))
        {
          return false;
        }

        if (CompareID.EmptyID(providerName))
        {
          return true;
        }

        // Self register the new user.
        // Get properties from token.

        List<Properties.SetProperty>                                    setProperties = new List<Properties.SetProperty>();
        List<Properties.PropertyLogin>                                  propertyLogins= new List<Properties.PropertyLogin>();
        StringSet                                                       validEmails = new StringSet();
        // firstLogin holds the provider's subject login and emailLogin the verified email login;
        // both stay null until matching claims are found.
        Properties.PropertyLogin                                        firstLogin = null;
        Properties.PropertyLogin                                        emailLogin = null;
        // callingAgent is the contact already signed in, if any. Whether it is present decides,
        // further down, between linking logins to it and selecting or creating a contact.
        Contact                                                         callerContact = arguments.GetLocal<Contact>("callingAgent");

        System.IdentityModel.Tokens.Jwt.JwtSecurityTokenHandler             tokenReader = new System.IdentityModel.Tokens.Jwt.JwtSecurityTokenHandler();
        // The token is parsed once before validation, and any exception from this parse reaches
        // the outer catch and is reported through ExceptionError.
        tokenReader.ReadToken(idTokenString);

        Microsoft.IdentityModel.Tokens.SecurityToken                       validatedToken = null;

        // A provider name other than google or windows matches neither branch and leaves
        // validatedToken null, so the step later stops with the "OAuth user ID not found" user
        // error.
        if (providerName.SameID("google"))
        {
          string                                                        googleId = null;

          // The tenant's Google client ID becomes the only valid audience, so tokens issued to
          // other clients fail validation.
          if (!context.tenant.openID.GetSetting(SolriVan.Shared.iService.Objects.FormMaker.OpenID.googleClientIDName, ref googleId, ierror, context))
          {
            return false;
          }

          StringTable<System.Security.Cryptography.X509Certificates.X509Certificate2> certificates = new StringTable<System.Security.Cryptography.X509Certificates.X509Certificate2>();

          if (!SolriVan.Shared.iService.Objects.FormMaker.OpenID.GetCertificatesGoogle(certificates, ierror, context))
          {
            return false;
          }

          Microsoft.IdentityModel.Tokens.TokenValidationParameters         validationParameters;


          // The Google issuer is accepted both with and without the https scheme.
          List<string> validIssuers = new List<string> { "accounts.google.com", "https://accounts.google.com"  };


          // Lifetime must be present and current, allowing five minutes of clock skew. A token
          // that expired three minutes ago still passes; one that expired six minutes ago fails.
          validationParameters = new Microsoft.IdentityModel.Tokens.TokenValidationParameters
          {
            ValidateActor = false, // check the profile ID
                                                    
            ValidateAudience = true, // check the client ID
            ValidAudience = googleId,
  
            ValidateIssuer = true, // check token came from Google
            ValidIssuers = validIssuers,
                                                    
            ValidateIssuerSigningKey = true,
            RequireSignedTokens = true,
            // Signing certificates are not chain-validated (the 4.x CertificateValidator = X509CertificateValidator.None; 6.x has no such setting).
                                                    
            IssuerSigningKeyResolver = new Microsoft.IdentityModel.Tokens.IssuerSigningKeyResolver((s, securityToken, identifier, parameters) =>
                                                      {
                                                        // The token's key identifier is upper-cased before
                                                        // indexing the certificate table. A match returns a
                                                        // one-key array; otherwise null is returned, and
                                                        // validation finds no key and fails.
                                                        foreach (string keyClause in new string[] { identifier })                                                        
                                                        {
                                                          string                                                                                                                                                                 idUpper = keyClause.ToUpper();
                                                          System.Security.Cryptography.X509Certificates.X509Certificate2                                                                                                         certificate = certificates[idUpper];
                                                          if (certificate != null)                                                        
                                                          {
                                                            return new Microsoft.IdentityModel.Tokens.SecurityKey[] { new Microsoft.IdentityModel.Tokens.X509SecurityKey(certificate) };
                                                          }
                                                        }
                                                        
                                                        return null;
                                                      }),
                                                    
            ValidateLifetime = true,
            RequireExpirationTime= true,
            ClockSkew = TimeSpan.FromMinutes(5)
         };
                  
          try
          {
            // A null result or a token of another type counts as failure. Any exception from
            // validation is caught here and turned into the same user error, without its message.
            if (tokenReader.ValidateToken(idTokenString, validationParameters, out validatedToken) == null || !(validatedToken is System.IdentityModel.Tokens.Jwt.JwtSecurityToken))
            {
              return ierror.UserError(context, "Could not validate Google ID.");
            }
          }
          catch (System.Exception)
          {
            return ierror.UserError(context, "Could not validate Google ID.");
          }
        }
        else if (providerName.SameID("windows"))
        {       
          string                                                        azureClientId = null;
          string                                                        azureTenantID = null;

          if (!context.tenant.openID.GetSetting(SolriVan.Shared.iService.Objects.FormMaker.OpenID.azureClientIDName, ref azureClientId, ierror, context))
          {
            return false;
          }

          if (!context.tenant.openID.GetSetting(SolriVan.Shared.iService.Objects.FormMaker.OpenID.azureTenantGuid, ref azureTenantID, ierror, context))
          {
            return false;
          }

          // The expected issuer embeds the tenant's configured Azure tenant GUID in the Microsoft
          // login path ending in /v2.0; a second issuer with a fixed GUID is accepted alongside
          // it.
          string                                                        azureIssuer = $@"https://login.microsoftonline.com/{azureTenantID}/v2.0";
          string                                                        azureIssuerAlso = $@"https://login.microsoftonline.com/9188040d-6c67-4c5b-b112-36a304b66dad/v2.0";

          StringTable<System.Security.Cryptography.X509Certificates.X509Certificate2> certificates = new StringTable<System.Security.Cryptography.X509Certificates.X509Certificate2>();

          if (!SolriVan.Shared.iService.Objects.FormMaker.OpenID.GetCertificatesAzure(certificates, ierror, context))
          {
            return false;
          }

          Microsoft.IdentityModel.Tokens.TokenValidationParameters         validationParameters;


          List<string> validIssuers = new List<string> { azureIssuer, azureIssuerAlso };


          validationParameters = new Microsoft.IdentityModel.Tokens.TokenValidationParameters
          {
            ValidateActor = false, // check the profile ID
                                                    
            ValidateAudience = true, // check the client ID
            ValidAudience = azureClientId,
  
            ValidateIssuer = true, // check token came from Microsoft
              ValidIssuers = validIssuers,
                                                    
            ValidateIssuerSigningKey = true,
            RequireSignedTokens = true,
            // Signing certificates are not chain-validated (the 4.x CertificateValidator = X509CertificateValidator.None; 6.x has no such setting).
                                                    
            IssuerSigningKeyResolver = new Microsoft.IdentityModel.Tokens.IssuerSigningKeyResolver((s, securityToken, identifier, parameters) =>
                                                      {
                                                        foreach (string keyClause in new string[] { identifier })                                                        
                                                        {
                                                          string                                                                                                                                                                 idUpper = keyClause.NotNull().ToUpper();
                                                          System.Security.Cryptography.X509Certificates.X509Certificate2                                                                                                         certificate = certificates[idUpper];
                                                          if (certificate != null)                                                        
                                                          {
                                                            return new Microsoft.IdentityModel.Tokens.SecurityKey[] { new Microsoft.IdentityModel.Tokens.X509SecurityKey(certificate) };
                                                          }
                                                        }
                                                        
                                                        return null;
                                                      }),
                                                    
            ValidateLifetime = true,
            RequireExpirationTime= true,
            ClockSkew = TimeSpan.FromMinutes(5)
         };
                  
          try
          {
            if (tokenReader.ValidateToken(idTokenString, validationParameters, out validatedToken) == null || !(validatedToken is System.IdentityModel.Tokens.Jwt.JwtSecurityToken))
            {
              return ierror.UserError(context, "Could not validate Azure ID.");
            }
          }
          catch (Exception e)
          {
            // Unlike the Google branch, this user error carries the validation exception's
            // message.
            return ierror.UserError(context, "Could not validate Azure ID:\n{0}", e.Message);
          }
        }

        // token is null when no provider branch ran, and the claim loop is then skipped.
        System.IdentityModel.Tokens.Jwt.JwtSecurityToken                    token = validatedToken as System.IdentityModel.Tokens.Jwt.JwtSecurityToken;

        // Contact property definitions are refreshed before the first and last name property IDs
        // are read from them.
        if (!context.connection.CheckRefresh(ierror, context, context.tenant.contactPropertyDefinitions))
        {
          return false;
        }

        string                                                          firstNamePropertyID = context.tenant.contactPropertyDefinitions.propertyFirstName.propertyID;
        string                                                          lastNamePropertyID = context.tenant.contactPropertyDefinitions.propertyLastName.propertyID;

        if (token != null)
        {
          string                                                        emailClaim = null;
          bool                                                          emailVerified = false;

          // Claims are matched by exact type name. given_name and family_name become first and
          // last name properties for a new contact, and types other than these, email,
          // email_verified and sub are ignored.
          foreach (System.Security.Claims.Claim claim in token.Claims)
          {
            if (claim.Type == "given_name")
            {
              setProperties.Add(Properties.SetProperty.SingleString(firstNamePropertyID, claim.Value));
            }
            else if (claim.Type == "family_name")
            {
              setProperties.Add(Properties.SetProperty.SingleString(lastNamePropertyID, claim.Value));
            }
            else if (claim.Type == "email")
            {
              emailClaim = claim.Value;
            }
            else if (claim.Type == "email_verified")
            {
              // Only a claim value of "true", in any letter case, marks the email as verified.
              emailVerified = string.Equals(claim.Value, "true", StringComparison.OrdinalIgnoreCase);
            }
            else if (claim.Type == "sub")
            {
              // The sub claim becomes the provider login, typed Google or Azure by provider name;
              // this login name is what existing contacts are looked up by.
              string            type = CompareID.SameID(providerName, "google") ? "Google" : "Azure";

              firstLogin = new Properties.PropertyLogin { name = claim.Value, type = type };

              propertyLogins.Add(firstLogin);
              validEmails.Add(claim.Value);
            }
          }

          // An email login is added only when the token has both an email claim and a verified
          // flag, so an unverified address is not used to match or attach a contact.
          if (emailClaim != null && emailVerified)
          {
            emailLogin = new Properties.PropertyLogin { name = emailClaim, type = "Email" };

            propertyLogins.Add(emailLogin);

            validEmails.Add(emailClaim);
          }
        }

        if (firstLogin == null)
        {
          return ierror.UserError(context, "OAuth user ID not found.");
        }

        // Check to see if already registered.

        Contact             firstContact = null;

        // Both logins are looked up as login emails to find existing owners; emailContact stays
        // null when there is no verified email.
        if (!context.tenant.contacts.GetFromLoginEmail(firstLogin.name, ref firstContact, ierror, context))
        {
          return false;
        }

        Contact             emailContact = null;

        if (emailLogin != null)
        {
          if (!context.tenant.contacts.GetFromLoginEmail(emailLogin.name, ref emailContact, ierror, context))
          {
            return false;
          }
        }

        // Order matters here. A caller who already owns this provider login is plain success; then
        // another owner of the login or of the verified email is a conflict; only after that are
        // logins linked or a contact created.
        if ((callerContact != null) && (callerContact == firstContact))
        {
          // Already registered.

          return true;
        }

        // For example, signed-in contact A presenting a token whose subject login belongs to
        // contact B gets this error.
        if ((callerContact != null) && (firstContact != null))
        {
          return ierror.UserError(context, $"A different user is already associated with this {firstLogin.type} account.");
        }
        else if ((callerContact != null) && (emailContact != null) && (emailContact != callerContact))
        {
          return ierror.UserError(context, $"The {firstLogin.type} account's email address '{emailLogin.name}' is already associated with a different iService contact.");
        }
      
        // Complete linking of accounts.

        if ((callerContact == null) && (firstContact != null))
        {
          // Associating caller account with Google or Azure Account.

          arguments.ReplaceLocal<string>("registeredContactID", CompareID.GetID(firstContact));
          // With no caller and an existing owner of the subject login, that contact is the result:
          // its ID replaces registeredContactID in the block locals, and the contact is set
          // globally as registeredContact.
          arguments.SetGlobal<Contact>("registeredContact", firstContact);
          return true;
        }
        else if ((callerContact == null)&& (emailLogin != null) && (emailContact != null))
        {
          // With no caller, a contact found by verified email first gains the provider login and
          // then becomes the result the same way.
          if (!emailContact.LoginNameAddOrUpdate(emailContact, firstLogin.name, firstLogin.type, ierror, context))
          {
            return false;
          }

          // Associating caller account with Google or Azure Account.

          arguments.ReplaceLocal<string>("registeredContactID", CompareID.GetID(emailContact));
          arguments.SetGlobal<Contact>("registeredContact", emailContact);
          return true;
        }
        else if (callerContact != null)
        {
          // Add useAccount=true.

          if (!callerContact.LoginNameAddOrUpdate(callerContact, firstLogin.name, firstLogin.type, ierror, context))
          {
            return false;
          }

          // Reaching here, the caller has no conflicts, so the provider login is added to the
          // caller's own contact and nothing is registered in the block.
          return true;
        }
        else if (callerContact == null)
        {
          // Create new user.
                  
          ContactType                   customerType = null;

          // A new contact is always created with the customer contact type.
          if (!context.tenant.contactTypes.LoadContactTypeName(ContactType.contactTypeCustomer, ref customerType, ierror, context))
          {
            return false;
          }

          if (!context.tenant.contacts.CreateContact(customerType, ref firstContact, ierror, context))
          {
            return false;
          }
                  
          Website                       website = null;
          string                        websiteID = arguments.GetLocal<string>("websiteID");

          // The websiteID local selects the website whose segment IDs the new contact joins.
          if (!context.tenant.websites.LoadWebsite(websiteID, ref website, ierror, context))
          {
            return false;
          }

          if (!firstContact.AddSegmentMemberships(website.segmentIDs, ierror, context))
          {
            return false;
          }

          // No email validation here.
          // Google and Azure are already certified email providers.

          if (!ContactProperties.SetProperties(firstContact, new Properties.FilterSystem(), null, firstContact, setProperties, propertyLogins, ierror, context))
          {
            return false;
          }

          // SetProperties stores the name claims and both logins on the new contact. If it left a
          // user error, the step returns without registering the contact, which has already been
          // created.
          if (ierror.HaveUserError())
          {
            return true;
          }

          arguments.ReplaceLocal<string>("registeredContactID", CompareID.GetID(firstContact));
          arguments.SetGlobal<Contact>("registeredContact", firstContact);
          return true;
        }

        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }




    /// <summary>
    /// Angular template for editing the step; its two inputs bind step.idToken and step.provider.
    /// </summary>
    public static string ngActionStepPartial =
@"
  <script type=""text/ng-template"" id=""register-openid.html"">
    <div class=""row formstep box-bg-white action-step-register-openid"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Register New OpenID User</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'ID Token'""><input iservice-id=""IdToken"" type=""text"" value="""" class=""form-control"" ng-model=""step.idToken""></step-input-6>
        <step-input-6 label=""'Provider Name'""><input iservice-id=""Provider"" type=""text"" value="""" class=""form-control"" ng-model=""step.provider""></step-input-6>
      </div></div>
    </div>
  </script>";

    
    public class ActionsActionLoginOpenID
    {
      public string                     idToken;
      public string                     provider;
    
      public bool Wrap(LoginOpenID step, IError ierror, Context context)
      {
        idToken = step.idToken;
        provider = step.provider;
        return true;
      }

      static string nameValidate = "LoginOpenID.ActionsActionLoginOpenID.Validate";
      public bool Validate(Action.ModifyHelper helper, ref Action.IActionStep createdStep, IError ierror, Context caller)
      {
        Context context = new Context(caller, ref nameValidate);

        try
        {
          // Validate only passes both fields through NotNull and checks nothing else, so an
          // unsupported provider shows up only when Execute runs.
          idToken = idToken.NotNull();
          provider = provider.NotNull();

          LoginOpenID step = new LoginOpenID {
                    idToken = idToken,
                    provider = provider,
                  };

          createdStep = step;

          return true;
        }
        catch (Exception e)
        {
          return ierror.ExceptionError(context, e);
        }
      }
    }
    
    
  }
  
  
}
