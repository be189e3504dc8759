/*
 * Does for mass-mailing messages what AdminMassmailing does for mailings: the repeat walks every
 * message ID under the same admin mailings right and sets "repeatMassmessageID" before evaluating
 * each copy of the body. The value tag resolves one message and prints a field, loading the
 * message only for fields beyond its ID. Some fields give a default that stays in place when the
 * message is missing, and one field returns a JSON summary of what deleting the message would
 * affect.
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
using static MassMailingMessage;
using static SolriVan.Shared.iService.Objects.FormMaker.Block;

public class AdminMassmessage :IRepeat, IValue
   {static string nameRepeat="AdminMassmessage/IRepeat";
    static string nameValue="AdminMassmessage/IValue";

    public bool IsRepeatMatch(Match match)
      {return Compare.Comp(match.Groups["massmessagesparam"].Value,"admin");
      }//IsRepeatMatch

    public bool Repeat(FormMaker parent,Block block,string body,ref string repeatedBody,IError ierror,Context caller)
      {Context context=new Context(caller,ref nameRepeat);
       try{
          // The prefix is taken from the repeatprefix group in lower case, falling back to
          // "massmessage" when that group is empty.
          string prefix=SolriVan.String.TrimOrDefault(block.match.Groups["repeatprefix"].Value.ToLower(),"massmessage");
          // Without the right the method returns true and adds nothing to repeatedBody.
          if (!block.MakeValue<AccessRights.Right.List>("accessRights").Has(context.tenant.accessRights.rightTabAdminMailings.right)) return true;
          // The tenant's mass-mailing data is refreshed before the message IDs are read from it.
          if (!context.connection.CheckRefresh(ierror,context,context.tenant.massMailing)) return false;
          string[] keys=context.tenant.massMailing.messagesByID.IDs;
          int keysCount=keys.Length;
          for (int keyIndex=0;keyIndex<keysCount;keyIndex++)
             {string keyID=keys[keyIndex];
              FormMaker formMaker=new FormMaker(parent,block,prefix,keyIndex,keysCount);
              block.SetLocal<string>("repeatMassmessageID",keyID);
              string repeatBody="";
              // Evaluation stops at the first failure, keeping the output of earlier messages.
              if (!formMaker.Evaluate(body,ref repeatBody,ierror,context)) return false;
              repeatedBody+=repeatBody;
             };
           return true;
       } catch (Exception exc)
             {return ierror.ExceptionError(context,exc);};
      }//Repeat

    public bool IsValueMatch(Match match)
      {return match.Groups["massmessageparam"].Value.Length>0;
      }//IsValueMatch

    public bool Value(FormMaker parent,Block block,Match match,ref string value,IError ierror,Context caller)
      {Context context=new Context(caller,ref nameValue);
       // Starting empty means a missing message or an unknown parameter renders an empty string.
       try{value="";
           MassmessageSource massmessageSource=new MassmessageSource("value-massmessage");
           if (!block.GetMassmessage(match,massmessageSource,ierror,context)) return false;
           string param=match.Groups["massmessageparam"].Value;
           // The ID branch skips loading the message entirely.
           if (Compare.Comp(param,"id")) value=parent.EncodePlain(massmessageSource.GetID());
           else if (Compare.Comp(param,"name"))
              {if (!massmessageSource.LoadMassmessage(block,ierror,context)) return false;
               if (massmessageSource.massmessage==null) return true;
               value=parent.EncodePlain(massmessageSource.massmessage.name);
              }
           else if (Compare.Comp(param,"description"))
              {if (!massmessageSource.LoadMassmessage(block,ierror,context)) return false;
               if (massmessageSource.massmessage==null) return true;
               value=parent.EncodePlain(massmessageSource.massmessage.description);
              }
           else if (Compare.Comp(param,"topicID"))
              {if (!massmessageSource.LoadMassmessage(block,ierror,context)) return false;
               if (massmessageSource.massmessage==null) return true;
               value=parent.EncodePlain(massmessageSource.massmessage.topicID);
              }
           else if (Compare.Comp(param,"subject"))
              {if (!massmessageSource.LoadMassmessage(block,ierror,context)) return false;
               if (massmessageSource.massmessage==null) return true;
               value=parent.EncodePlain(massmessageSource.massmessage.subject);
              }
           else if (Compare.Comp(param,"includeref"))
              {value="false";
               if (!massmessageSource.LoadMassmessage(block,ierror,context)) return false;
               if (massmessageSource.massmessage==null) return true;
               // addRefNum goes through Encode, not EncodePlain, like the other non-text values.
               value=parent.Encode(massmessageSource.massmessage.addRefNum);
              }
           else if (Compare.Comp(param,"bodyplain"))
              {if (!massmessageSource.LoadMassmessage(block,ierror,context)) return false;
               if (massmessageSource.massmessage==null) return true;
               value=parent.EncodePlain(massmessageSource.massmessage.body);
              }
           else if (Compare.Comp(param,"bodyhtml"))
              {if (!massmessageSource.LoadMassmessage(block,ierror,context)) return false;
               if (massmessageSource.massmessage==null) return true;
               // The HTML body is passed through EncodeHtml, while the plain body above uses
               // EncodePlain.
               value=parent.EncodeHtml(massmessageSource.massmessage.bodyHtml);
              }
           else if (Compare.Comp(param,"lastmail"))
              {if (!massmessageSource.LoadMassmessage(block,ierror,context)) return false;
               if (massmessageSource.massmessage==null) return true;
               // With no last mailing date the value is an empty string.
               if (massmessageSource.massmessage.lastMailing.HasValue)
                  value=parent.Encode(massmessageSource.massmessage.lastMailing.Value);
                else
                  value="";
              }
           else if (Compare.Comp(param,"deleteeffects"))
              {value="{}";
               if (!massmessageSource.LoadMassmessage(block,ierror,context)) return false;
               if (massmessageSource.massmessage==null) return true;
               MassMailingMessageDeleteEffectResult sp=new MassMailingMessageDeleteEffectResult();
               // The result object gathers the delete effects for this message; a failure here
               // returns false with the default "{}" still in value.
               if (!sp.For(massmessageSource.massmessage,ierror,context)) return false;
               // The whole result object is serialized with JavaScriptSerializer and then passed
               // through EncodeJson.
               value=parent.EncodeJson(new JavaScriptSerializer().Serialize(sp));
              }
           return true;
       } catch (Exception exc)
             {return ierror.ExceptionError(context,exc);};
      }//Value
   };//AdminMassmessage
