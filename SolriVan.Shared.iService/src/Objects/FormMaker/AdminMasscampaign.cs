/*
 * Renders campaign data into templates through two entry points. Repeat outputs its body once for
 * each campaign ID in the tenant's mass mailing data. Each pass gets a child FormMaker that knows
 * the item's index and the total count, and the pass's ID is stored in the block local
 * "repeatMasscampaignID". Value finds one campaign through block.GetMasscampaign and writes one
 * named field into value, encoded for the page. Both methods return false only after ierror has
 * recorded the problem, and both route any exception through ierror.ExceptionError.
 */
namespace SolriVan.Shared.iService.Objects.FormMaker;

using System;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;
using SolriVan;
using SolriVan.Shared;
using SolriVan.Shared.Database;
using Sample;
using Compare = SolriVan.Compare;
using static SolriVan.Shared.iService.Objects.FormMaker.Block;

/// <summary>
/// Template handler for campaigns; it lists them and fills in their fields.
/// </summary>
public class AdminMasscampaign :IRepeat, IValue
   {static string nameRepeat="AdminMasscampaign/IRepeat";
    /// <summary>
    /// Each method passes its name to the Context it creates, so the two interface paths are named
    /// separately.
    /// </summary>
    static string nameValue="AdminMasscampaign/IValue";

    /// <summary>
    /// The repeat is selected by the plural group "masscampaignsparam" equalling "admin". Value is
    /// selected by the singular group, and any non-empty parameter matches it, even one Value does
    /// not handle.
    /// </summary>
    public bool IsRepeatMatch(Match match)
      {return Compare.Comp(match.Groups["masscampaignsparam"].Value,"admin");
      }//IsRepeatMatch

    public bool Repeat(FormMaker parent,Block block,string body,ref string repeatedBody,IError ierror,Context caller)
      {Context context=new Context(caller,ref nameRepeat);
       try{
          // A blank prefix defaults to "masscampaign".
          string prefix=SolriVan.String.TrimOrDefault(block.match.Groups["repeatprefix"].Value.ToLower(),"masscampaign");
          // Callers without the right get an empty block and no error.
          if (!block.MakeValue<AccessRights.Right.List>("accessRights").Has(context.tenant.accessRights.rightTabAdminMailings.right)) return true;
          // The tenant's mass mailing data is refreshed before its ID list is read; a false result
          // means the error is already reported.
          if (!context.connection.CheckRefresh(ierror,context,context.tenant.massMailing)) return false;
          // With no campaigns the loop never runs, and Repeat returns true with repeatedBody
          // unchanged.
          string[] keys=context.tenant.massMailing.campaignsByID.IDs;
          int keysCount=keys.Length;
          for (int keyIndex=0;keyIndex<keysCount;keyIndex++)
             {string keyID=keys[keyIndex];
              // The child receives the index and count, so with three campaigns the passes are 0,
              // 1 and 2 of 3.
              FormMaker formMaker=new FormMaker(parent,block,prefix,keyIndex,keysCount);
              // Nested value tags use this local to find the campaign for the current pass.
              block.SetLocal<string>("repeatMasscampaignID",keyID);
              string repeatBody="";
              // A failing pass returns false at once, and bodies from earlier passes stay in
              // repeatedBody.
              if (!formMaker.Evaluate(body,ref repeatBody,ierror,context)) return false;
              // Output is appended rather than assigned, so anything already in repeatedBody is
              // kept.
              repeatedBody+=repeatBody;
             };
           return true;
       } catch (Exception exc)
             {return ierror.ExceptionError(context,exc);};
      }//Repeat

    public bool IsValueMatch(Match match)
      {return match.Groups["masscampaignparam"].Value.Length>0;
      }//IsValueMatch

    public bool Value(FormMaker parent,Block block,Match match,ref string value,IError ierror,Context caller)
      {Context context=new Context(caller,ref nameValue);
       // Clearing value first means an unrecognised parameter, or a campaign that is not found,
       // renders as an empty string.
       try{value="";
           MasscampaignSource masscampaignSource=new MasscampaignSource("value-masscampaign");
           // If the campaign cannot be resolved, the method stops with false before any field is
           // read.
           if (!block.GetMasscampaign(match,masscampaignSource,ierror,context)) return false;
           string param=match.Groups["masscampaignparam"].Value;
           // The ID comes from the source itself, so this branch skips LoadMasscampaign.
           if (Compare.Comp(param,"id")) value=parent.EncodePlain(masscampaignSource.GetID());
           else if (Compare.Comp(param,"name"))
              {if (!masscampaignSource.LoadMasscampaign(block,ierror,context)) return false;
               // A campaign that is not found is not an error; the method returns true and the
               // field stays empty.
               if (masscampaignSource.masscampaign==null) return true;
               value=parent.EncodePlain(masscampaignSource.masscampaign.name);
              }
           else if (Compare.Comp(param,"description"))
              {if (!masscampaignSource.LoadMasscampaign(block,ierror,context)) return false;
               if (masscampaignSource.masscampaign==null) return true;
               value=parent.EncodePlain(masscampaignSource.masscampaign.description);
              }
           else if (Compare.Comp(param,"segmentnames"))
              {if (!masscampaignSource.LoadMasscampaign(block,ierror,context)) return false;
               if (masscampaignSource.masscampaign==null) return true;
               // Names are joined with ", " in sorted order into value, which is then encoded.
               if (!context.tenant.segments.NamesSortedJoined(masscampaignSource.masscampaign.segmentIDs,", ",ref value,ierror,context)) return false;
               value=parent.EncodePlain(value);
              }
           else if (Compare.Comp(param,"segmentIDs"))
              {value="[]";
               if (!masscampaignSource.LoadMasscampaign(block,ierror,context)) return false;
               if (masscampaignSource.masscampaign==null) return true;
               // The ID set is turned into an array and serialized, so two IDs give a two-element
               // JSON array, which is then passed through EncodeJson.
               value=parent.EncodeJson(new JavaScriptSerializer().Serialize(masscampaignSource.masscampaign.segmentIDs.GetArray()));
              }
           else if (Compare.Comp(param,"shown"))
              {value="false";
               if (!masscampaignSource.LoadMasscampaign(block,ierror,context)) return false;
               if (masscampaignSource.masscampaign==null) return true;
               // Encode is used here and for the counts because the values are not strings.
               value=parent.Encode(masscampaignSource.masscampaign.isShownMyAccount);
              }
           else if (Compare.Comp(param,"events"))
              {value="[]";
               if (!masscampaignSource.LoadMasscampaign(block,ierror,context)) return false;
               if (masscampaignSource.masscampaign==null) return true;
               value=parent.EncodeJson(new JavaScriptSerializer().Serialize(masscampaignSource.masscampaign.events));
              }
           else if (Compare.Comp(param,"subcount"))
              {value="0";
               if (!masscampaignSource.LoadMasscampaign(block,ierror,context)) return false;
               if (masscampaignSource.masscampaign==null) return true;
               value=parent.Encode(masscampaignSource.masscampaign.subCount);
              }
           else if (Compare.Comp(param,"unsubcount"))
              {value="0";
               if (!masscampaignSource.LoadMasscampaign(block,ierror,context)) return false;
               if (masscampaignSource.masscampaign==null) return true;
               value=parent.Encode(masscampaignSource.masscampaign.unsubCount);
              }
           return true;
       } catch (Exception exc)
             {return ierror.ExceptionError(context,exc);};
      }//Value
   };//AdminMasscampaign
