/*
 * Supports chat supervision in form templates. The repeat searches for interactions whose status
 * is chat waiting or chat in progress and renders the body once per result row, storing the row as
 * "repeatSuperviseChat". It requires the supervise right on the message queue tab and first
 * resolves abandoned chats and refreshes the tenant's statuses. The value tag gives the elapsed
 * wait or chat time in milliseconds for one interaction picked from the match.
 */
namespace SolriVan.Shared.iService.Objects.FormMaker;

using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using SolriVan;
using SolriVan.Shared.Database;
using Sample;
using Compare = SolriVan.Compare;
using Contact = SolriVan.Shared.iService.Objects.Contact;
using static InteractionSearch;
using static SolriVan.Shared.iService.Objects.FormMaker.Block;

public class ChatSupervise :IValue, IRepeat
   {static string nameValue="ChatSupervise/IValue";
    static string nameRepeat="ChatSupervise/IRepeat";

    public bool IsValueMatch(Match match)
      {return match.Groups["supervisechatparam"].Value.Length>0;
      }//IsValueMatch

    public bool Value(FormMaker parent,Block block,Match match,ref string value,IError ierror,Context caller)
      {Context context=new Context(caller,ref nameValue);
       try{value="";
           InteractionSearch.Row superviseChatRow=block.GetLocal<Row>("repeatSuperviseChat");
           Tenant tenant=block.GetLocal<Tenant>("tenant");
           InteractionSource interactionSource=new InteractionSource("value-interaction");
           if (!block.GetInteraction(match,interactionSource,ierror,context)) return false;
           string param=match.Groups["supervisechatparam"].Value;
           if (Compare.Comp(param,"elapsedWaitMs") || Compare.Comp(param,"elapsedChatMs"))
              {value="0";
               if (!interactionSource.LoadInteraction(block,ierror,context)) return false;
               if (interactionSource.interaction==null) return true;
               int elapsedWaitMs=0;
               int elapsedChatMs=0;
               // One call yields both figures; the parameter only chooses which one is printed.
               if (!interactionSource.interaction.GetWaitTime(ref elapsedWaitMs,ref elapsedChatMs,ierror,context)) return false;
               // For example "elapsedChatMs" prints elapsedChatMs even though elapsedWaitMs was
               // also computed.
               value=parent.Encode(Compare.Comp(param,"elapsedWaitMs")?elapsedWaitMs:elapsedChatMs);
              }
           return true;
       } catch (Exception exc)
             {return ierror.ExceptionError(context,exc);};
      }//Value

    public bool IsRepeatMatch(Match match)
      {return Compare.Comp(match.Groups["superviseparam"].Value,"chat");
      }//IsRepeatMatch

    public bool Repeat(FormMaker parent,Block block,string body,ref string repeatedBody,IError ierror,Context caller)
      {Context context=new Context(caller,ref nameRepeat);
       // The work runs in a local function with its own try/catch; it reads block, body and
       // context from the enclosing method.
       return doRepeat(ref repeatedBody);

       //Function
       bool doRepeat(ref string repeatedBody)
         {try{Connection connection=block.GetLocal<Connection>("connection");
              Contact callingAgent=block.GetLocal<Contact>("callingAgent");
              AccessRights.Right.List agentRights=block.MakeValue<AccessRights.Right.List>("accessRights");
              StringSet agentSegmentIDs=block.MakeValue<StringSet>("accessibleSegmentIDs");
              Tenant tenant=block.GetLocal<Tenant>("tenant");
              // Without the supervise right the repeat renders nothing and reports success.
              if (!agentRights.Has(tenant.accessRights.rightTabMessageQueueSupervise.right)) return true;
              // Abandoned chats are resolved before the search, so the search runs only after that
              // step has finished.
              if (!Chats.ResolveAbandoned(block,ierror,context)) return false;
              // Statuses are refreshed because the waiting and in-progress status IDs are read
              // from them just below.
              if (!connection.CheckRefresh(ierror,context,tenant.statuses)) return false;
              string param=block.match.Groups["superviseparam"].Value;
              // The prefix comes from the repeatprefix group in lower case and falls back to
              // "chat" when that group is empty.
              string prefix=SolriVan.String.TrimOrDefault(block.match.Groups["repeatprefix"].Value.ToLower(),"chat");
              // A full search is run as the calling agent.
              InteractionSearch.SearchParam chatParam=new SearchParam(SearchParam.SearchType.Full,callingAgent);
              // Parts inside one OrGroup are alternatives, so this group matches status waiting or
              // status in progress.
              chatParam.andGroups.Add(new SearchParam.OrGroup{parts=new List<SearchParam.Part>{new SearchParam.Part("status",tenant.statuses.statusChatWaiting.statusID),new SearchParam.Part("status",tenant.statuses.statusChatInProgress.statusID)}});
              InteractionSearch.SearchResults chatResults=null;
              if (!tenant.interactions.searches.Search(chatParam,ref chatResults,ierror,context)) return false;
              // Guards against a null result or rows collection before Items is read.
              chatResults=Pointer.KeepNotNull(chatResults);
              chatResults.rows=Pointer.KeepNotNull(chatResults.rows);
              InteractionSearch.Row[] rows=chatResults.rows.Items;
              int rowsCount=rows.Length;
              for (int rowIndex=0;rowIndex<rowsCount;rowIndex++)
                 {InteractionSearch.Row row=rows[rowIndex];

                  //Repeat
                  FormMaker formMaker=new FormMaker(parent,block,prefix,rowIndex,rowsCount);
                  // Set before each evaluation so the body, and the Value method through its
                  // block, can read the current row.
                  block.SetLocal<Row>("repeatSuperviseChat",row);
                  string abandonedBody="";
                  // The first failed evaluation ends the loop, keeping output already built for
                  // earlier rows.
                  if (!formMaker.Evaluate(body,ref abandonedBody,ierror,context)) return false;
                  repeatedBody+=abandonedBody;
                 };
              return true;
          } catch (Exception exc)
                  {return ierror.ExceptionError(context,exc);};
         };
      }//Repeat
   };//ChatSupervise
