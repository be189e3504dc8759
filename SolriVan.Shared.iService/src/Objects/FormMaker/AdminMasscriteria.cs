/*
 * Renders recipient criteria data into templates, following the same pattern as the campaign
 * handler. Repeat outputs its body once for each ID in criteriaByID, and stores the current ID in
 * the block local "repeatMasscriteriaID" for nested tags. Value finds one criteria entry through
 * block.GetMasscriteria and writes the requested field into value, encoded for the page. A false
 * return always follows an error already recorded in ierror.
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
/// Template handler for recipient criteria; it lists them and fills in their fields.
/// </summary>
public class AdminMasscriteria :IRepeat, IValue
   {static string nameRepeat="AdminMasscriteria/IRepeat";
    static string nameValue="AdminMasscriteria/IValue";

    /// <summary>
    /// Only the plural group "masscriteriasparam" equal to "admin" selects the repeat. Any
    /// non-empty singular "masscriteriaparam" selects Value.
    /// </summary>
    public bool IsRepeatMatch(Match match)
      {return Compare.Comp(match.Groups["masscriteriasparam"].Value,"admin");
      }//IsRepeatMatch

    public bool Repeat(FormMaker parent,Block block,string body,ref string repeatedBody,IError ierror,Context caller)
      {Context context=new Context(caller,ref nameRepeat);
       try{
          // A blank prefix defaults to "masscriteria".
          string prefix=SolriVan.String.TrimOrDefault(block.match.Groups["repeatprefix"].Value.ToLower(),"masscriteria");
          // Callers without the right get an empty block and no error.
          if (!block.MakeValue<AccessRights.Right.List>("accessRights").Has(context.tenant.accessRights.rightTabAdminMailings.right)) return true;
          // The mass mailing data is refreshed before criteriaByID.IDs is read, so the loop works
          // on current IDs.
          if (!context.connection.CheckRefresh(ierror,context,context.tenant.massMailing)) return false;
          string[] keys=context.tenant.massMailing.criteriaByID.IDs;
          // A count of zero gives an empty block and a true result.
          int keysCount=keys.Length;
          for (int keyIndex=0;keyIndex<keysCount;keyIndex++)
             {string keyID=keys[keyIndex];
              FormMaker formMaker=new FormMaker(parent,block,prefix,keyIndex,keysCount);
              // Nested value tags use this local to find the criteria for the current pass.
              block.SetLocal<string>("repeatMasscriteriaID",keyID);
              string repeatBody="";
              // The first failing pass returns false, leaving earlier output in repeatedBody.
              if (!formMaker.Evaluate(body,ref repeatBody,ierror,context)) return false;
              repeatedBody+=repeatBody;
             };
           return true;
       } catch (Exception exc)
             {return ierror.ExceptionError(context,exc);};
      }//Repeat

    public bool IsValueMatch(Match match)
      {return match.Groups["masscriteriaparam"].Value.Length>0;
      }//IsValueMatch

    public bool Value(FormMaker parent,Block block,Match match,ref string value,IError ierror,Context caller)
      {Context context=new Context(caller,ref nameValue);
       // Value starts empty, so an unknown parameter or a criteria entry that is not found renders
       // as nothing.
       try{value="";
           MasscriteriaSource masscriteriaSource=new MasscriteriaSource("value-masscriteria");
           if (!block.GetMasscriteria(match,masscriteriaSource,ierror,context)) return false;
           string param=match.Groups["masscriteriaparam"].Value;
           // The ID is read without LoadMasscriteria, so it is available even when the entry
           // itself is not loaded.
           if (Compare.Comp(param,"id")) value=parent.EncodePlain(masscriteriaSource.GetID());
           else if (Compare.Comp(param,"name"))
              {if (!masscriteriaSource.LoadMasscriteria(block,ierror,context)) return false;
               // A missing entry returns true, not an error, and leaves the field empty.
               if (masscriteriaSource.masscriteria==null) return true;
               value=parent.EncodePlain(masscriteriaSource.masscriteria.name);
              }
           else if (Compare.Comp(param,"description"))
              {if (!masscriteriaSource.LoadMasscriteria(block,ierror,context)) return false;
               if (masscriteriaSource.masscriteria==null) return true;
               value=parent.EncodePlain(masscriteriaSource.masscriteria.description);
              }
           else if (Compare.Comp(param,"segmentnames"))
              {if (!masscriteriaSource.LoadMasscriteria(block,ierror,context)) return false;
               if (masscriteriaSource.masscriteria==null) return true;
               // The value is used as the output buffer for the joined names and is encoded
               // afterwards; for example, three segments give "A, B, C" sorted by name.
               if (!context.tenant.segments.NamesSortedJoined(masscriteriaSource.masscriteria.segmentIDs,", ",ref value,ierror,context)) return false;
               value=parent.EncodePlain(value);
              }
           else if (Compare.Comp(param,"segmentIDs"))
              {value="[]";
               if (!masscriteriaSource.LoadMasscriteria(block,ierror,context)) return false;
               if (masscriteriaSource.masscriteria==null) return true;
               value=parent.EncodeJson(new JavaScriptSerializer().Serialize(masscriteriaSource.masscriteria.segmentIDs.GetArray()));
              }
           else if (Compare.Comp(param,"fields"))
              {value="[]";
               if (!masscriteriaSource.LoadMasscriteria(block,ierror,context)) return false;
               if (masscriteriaSource.masscriteria==null) return true;
               // The "fields" parameter outputs the entry's groups collection, serialized to JSON
               // and passed through EncodeJson.
               value=parent.EncodeJson(new JavaScriptSerializer().Serialize(masscriteriaSource.masscriteria.groups));
              }
           // Parameters with no matching branch end here with value still empty.
           return true;
       } catch (Exception exc)
             {return ierror.ExceptionError(context,exc);};
      }//Value
   };//AdminMasscriteria
