/*
 * Gives form templates an "available" condition that passes when agents can take a chat on a
 * topic. The topic comes from an answer topic held by the block, or else from the Ptopic parameter
 * resolved against the block. A per-block counter of these checks decides whether a narrower or a
 * wider agent search is used.
 */
namespace SolriVan.Shared.iService.Objects.FormMaker;

using System;
using System.Text.RegularExpressions;
using SolriVan;
using SolriVan.Shared;
using SolriVan.Shared.Database;
using Sample;
using Compare = SolriVan.Compare;
using Contact = SolriVan.Shared.iService.Objects.Contact;
using static SolriVan.Shared.iService.Objects.FormMaker.Block;

public class Chat :IIf, IRepeat
   {static string nameIf="Chat/IIf";
    static string nameRepeat="Chat/IRepeat";

    public bool IsIfMatch(Match match)
      {return match.Groups["ifchatparam"].Value.Length>0;
      }//IsIfMatch

    public bool If(FormMaker parent,Block block,ref bool passed,IError ierror,Context caller)
      {Context context=new Context(caller,ref nameIf);
       try{string param=block.match.Groups["ifchatparam"].Value;
           string topicParam=block.match.Groups["Ptopic"].Value;
           Tenant tenant=block.GetLocal<Tenant>("tenant");
           Connection connection=block.GetLocal<Connection>("connection");
           StringTable<string> inputs=block.MakeValue<StringTable<string>>("inputs");
           FindAnswers.FindAnswersTopicList answerTopic=block.GetLocal<FindAnswers.FindAnswersTopicList>(null);
           // The counter lives as a block local, so every check made through the same block shares
           // it.
           int? timesAvailableCalled=block.GetLocal<int?>("timesAvailableCalled");
           if (timesAvailableCalled==null)
              {timesAvailableCalled=0;
               block.SetLocal<int?>("timesAvailableCalled",timesAvailableCalled);
              };
           if (Compare.Comp(param,"available"))
              {string topicID=null;
               // An answer topic, when present, takes precedence over the Ptopic parameter.
               if (answerTopic!=null)
                  topicID=answerTopic.topicID;
                else if (topicParam.Length>0)
                  ArticleList.ParameterString(topicParam,block,out topicID);
               // The counter rises before the topic is checked, so a check with an invalid topic
               // still counts.
               timesAvailableCalled++;
               block.SetLocal<int?>("timesAvailableCalled",timesAvailableCalled);
               // With an invalid or missing topic, passed is left as the caller set it.
               if (IntStringID.Validate(topicID))
                  {//Messagewall in iOS chat is not filtered by topic therefore find all available for chat goes a bit too far.
                   //topicID for users who have all topics doesn't refresh while in messagewall.  Regardless we'll consistently find all
                   //available from third call on.  This fixes messagewall suppression via double buffering topicID.
                   Contact.List users=new Contact.List();
                   // Worked case: the first and second checks call FindForChat, and from the third
                   // check on FindAllAvailableForChat is used.
                   if (timesAvailableCalled.Value>2)
                      {if (!tenant.agents.FindAllAvailableForChat(topicID,ref users,ierror,context)) return false;
                      }
                    else if (!tenant.agents.FindForChat(topicID,ref users,ierror,context)) return false;
                   // A null or empty list sets passed to false.
                   if (users!=null && users.Count>0)
                      {passed=true;
                       return true;
                      };
                   passed=false;
                  };
              };
           // Parameters other than "available" leave passed unchanged and succeed.
           return true;
       } catch (Exception exc)
             {return ierror.ExceptionError(context,exc);};
      }//If

    public bool IsRepeatMatch(Match match)
      {return false;
      }//IsRepeatMatch

    public bool Repeat(FormMaker parent,Block block,string body,ref string repeatedBody,IError ierror,Context caller)
      {Context context=new Context(caller,ref nameRepeat);
       try{return true;
       } catch (Exception exc)
             {return ierror.ExceptionError(context,exc);};
      }//Repeat
   };//Chat
