/*
 * Adds mass-mailing support to the form templates: a repeat block that renders its body once per
 * mailing, and a value tag that prints one field of a single mailing. Repeat does nothing unless
 * the block's access rights include the admin mailings tab right. It refreshes the tenant's
 * mass-mailing data, then, for each mailing ID, stores the ID as a block local and evaluates the
 * body with a child FormMaker. Value picks the mailing through the block from the match and loads
 * it only when a field other than the ID is asked for. Methods return false after an error has
 * gone to ierror; a missing mailing gives an empty value, not an error.
 */
namespace SolriVan.Shared.iService.Objects.FormMaker;

using System;
using System.Text.RegularExpressions;
using SolriVan;
using SolriVan.Shared;
using SolriVan.Shared.Database;
using Sample;
using Compare = SolriVan.Compare;
using static SolriVan.Shared.iService.Objects.FormMaker.Block;

public class AdminMassmailing :IRepeat, IValue
   {static string nameRepeat="AdminMassmailing/IRepeat";
    static string nameValue="AdminMassmailing/IValue";

    public bool IsRepeatMatch(Match match)
      {return Compare.Comp(match.Groups["massmailingsparam"].Value,"admin");
      }//IsRepeatMatch

    public bool Repeat(FormMaker parent,Block block,string body,ref string repeatedBody,IError ierror,Context caller)
      {Context context=new Context(caller,ref nameRepeat);
       try{
          // The prefix comes from the repeatprefix group in lower case and falls back to
          // "massmailing" when that group is empty; the child FormMaker gets it along with the
          // index and count.
          string prefix=SolriVan.String.TrimOrDefault(block.match.Groups["repeatprefix"].Value.ToLower(),"massmailing");
          // A missing right returns true with repeatedBody unchanged, so the block just renders
          // nothing.
          if (!block.MakeValue<AccessRights.Right.List>("accessRights").Has(context.tenant.accessRights.rightTabAdminMailings.right)) return true;
          // The refresh must succeed before the ID list is read, or the loop could run over
          // outdated mailings.
          if (!context.connection.CheckRefresh(ierror,context,context.tenant.massMailing)) return false;
          string[] keys=context.tenant.massMailing.mailingsByID.IDs;
          int keysCount=keys.Length;
          for (int keyIndex=0;keyIndex<keysCount;keyIndex++)
             {string keyID=keys[keyIndex];
              // Each iteration gets its own FormMaker with the position and total, for example
              // keyIndex 1 of keysCount 3 for the second of three mailings.
              FormMaker formMaker=new FormMaker(parent,block,prefix,keyIndex,keysCount);
              // Set before Evaluate so that the body evaluated next can read the current mailing's
              // ID from the block.
              block.SetLocal<string>("repeatMassmailingID",keyID);
              string repeatBody="";
              // The first failed evaluation stops the loop; output already appended from earlier
              // mailings stays in repeatedBody.
              if (!formMaker.Evaluate(body,ref repeatBody,ierror,context)) return false;
              repeatedBody+=repeatBody;
             };
           return true;
       } catch (Exception exc)
             {return ierror.ExceptionError(context,exc);};
      }//Repeat

    public bool IsValueMatch(Match match)
      {return match.Groups["massmailingparam"].Value.Length>0;
      }//IsValueMatch

    public bool Value(FormMaker parent,Block block,Match match,ref string value,IError ierror,Context caller)
      {Context context=new Context(caller,ref nameValue);
       // Cleared first so every early return below leaves an empty string rather than a value from
       // the caller.
       try{value="";
           MassmailingSource massmailingSource=new MassmailingSource("value-massmailing");
           if (!block.GetMassmailing(match,massmailingSource,ierror,context)) return false;
           string param=match.Groups["massmailingparam"].Value;
           // The ID comes straight from the source without loading the mailing, so it costs no
           // lookup.
           if (Compare.Comp(param,"id")) value=parent.EncodePlain(massmailingSource.GetID());
           else if (Compare.Comp(param,"name"))
              {if (!massmailingSource.LoadMassmailing(block,ierror,context)) return false;
               // A mailing that cannot be found is not an error; the tag just renders empty.
               if (massmailingSource.massmailing==null) return true;
               value=parent.EncodePlain(massmailingSource.massmailing.name);
              }
           else if (Compare.Comp(param,"description"))
              {if (!massmailingSource.LoadMassmailing(block,ierror,context)) return false;
               if (massmailingSource.massmailing==null) return true;
               value=parent.EncodePlain(massmailingSource.massmailing.description);
              }
           else if (Compare.Comp(param,"topicID"))
              {if (!massmailingSource.LoadMassmailing(block,ierror,context)) return false;
               if (massmailingSource.massmailing==null) return true;
               MassMailingMessage message=null;
               // The topic is not stored on the mailing; it is read from the message the mailing
               // points to, found by messageID and then refreshed.
               if (!context.tenant.massMailing.LookForMassMessage(massmailingSource.massmailing.messageID,ref message,ierror,context)) return false;
               if (message==null) return true;
               if (!context.connection.CheckRefresh(ierror,context,message)) return false;
               value=parent.EncodePlain(message.topicID);
              }
           else if (Compare.Comp(param,"listID"))
              {if (!massmailingSource.LoadMassmailing(block,ierror,context)) return false;
               if (massmailingSource.massmailing==null) return true;
               value=parent.EncodePlain(massmailingSource.massmailing.listID);
              }
           else if (Compare.Comp(param,"messageID"))
              {if (!massmailingSource.LoadMassmailing(block,ierror,context)) return false;
               if (massmailingSource.massmailing==null) return true;
               value=parent.EncodePlain(massmailingSource.massmailing.messageID);
              }
           else if (Compare.Comp(param,"mailboxID"))
              {if (!massmailingSource.LoadMassmailing(block,ierror,context)) return false;
               if (massmailingSource.massmailing==null) return true;
               value=parent.EncodePlain(massmailingSource.massmailing.mailboxID);
              }
           else if (Compare.Comp(param,"lastmail"))
              {if (!massmailingSource.LoadMassmailing(block,ierror,context)) return false;
               if (massmailingSource.massmailing==null) return true;
               // With no last mailing date the value stays empty; otherwise Encode formats the
               // date value.
               if (massmailingSource.massmailing.lastMailing.HasValue)
                  value=parent.Encode(massmailingSource.massmailing.lastMailing.Value);
                else
                  value="";
              }
           // Any other parameter also succeeds with an empty value.
           return true;
       } catch (Exception exc)
             {return ierror.ExceptionError(context,exc);};
      }//Value
   };//AdminMassmailing
