/*
 * Publishes real-time updates for chats, agents and inboxes over WebSync channels. Each static
 * method fills a small message object from interaction, contact, topic and tenant data, serialises
 * it to JSON and publishes it. The channel name is built from the tenant ID plus an agent,
 * segment, interaction or chat GUID. Inbox updates take two steps: PublishUpdateAgentInbox records
 * the affected agents per interaction in the tenant's interactionUpdates table, and
 * SendAllAgentUpdates later builds and sends the messages for each entry. Every method takes the
 * caller's Context and an IError, returns false as soon as a called step reports failure, and
 * hands exceptions to ierror.ExceptionError.
 */
using System;
using System.Web;
using System.Collections.Generic;

using static SolriVan.Shared.iService.Database.Procedures;

using FM;
using FM.WebSync.Server;
using Sample;

namespace SolriVan.Shared.iService.Objects
{
    /// <summary>
    /// Mostly static publishers; the one instance member, the interactionUpdates table, is reached
    /// by the methods through context.tenant.chats rather than through this.
    /// </summary>
    public class Chats
    {
        /// <summary>
        /// Each method has a static string field of this form. It is passed by reference, with the
        /// caller's context, to the Context constructor, and the new context supplies the tenant
        /// and connection used in the body.
        /// </summary>
        static string namePublishUpdateChatSupervise;
        /// <summary>
        /// Builds a ChatUpdate for one chat and publishes it on the supervise channel of the chat's
        /// segment; SendAllAgentUpdates calls it once per queued chat. chat.status and chat.type
        /// are read without checks, so both must be set; a null there throws and ends in
        /// ExceptionError.
        /// </summary>
        public static bool PublishUpdateChatSupervise(Interaction chat, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref namePublishUpdateChatSupervise);
            try
            {
                // create message
                ChatUpdate update = new ChatUpdate();
                update.inboxUpdate.id = chat.interactionID;
                update.inboxUpdate.status = chat.status.name;

                update.inboxUpdate.type = chat.type.name;

                // With no customer, customerID and customerName stay null. Otherwise the contact
                // first goes through context.connection.CheckRefresh, and the message is abandoned
                // if that fails, before its ID and name are copied.
                if (chat.Customer != null)
                {
                    // get customer
                    if (!context.connection.CheckRefresh(ierror, context, chat.Customer))
                        return false;

                    update.inboxUpdate.customerID = chat.Customer.contactID;
                    if (!chat.Customer.ContactName("Customer", ref update.inboxUpdate.customerName, ierror, context))
                        return false;
                }

                // Unlike the agent names, the topic name is looked up unconditionally, even when
                // topicID is empty.
                update.inboxUpdate.topicID = chat.topicID;
                if (!context.tenant.topics.GetTopicName(chat.topicID, ref update.inboxUpdate.topicName, ierror, context))
                    return false;

                update.inboxUpdate.assignedToID = chat.assignedToID;
                // The assigned agent's name is looked up only when an agent is set. With no agent,
                // operatorName and assignedToName stay null in the message.
                if (CompareID.NotEmpty(chat.assignedToID))
                {
                    Contact agent = null;
                    if (!context.tenant.contacts.LookForContact(chat.assignedToID, ref agent, ierror, context))
                        return false;

                    if (!agent.ContactName("Agent", ref update.inboxUpdate.operatorName, ierror, context))
                        return false;

                    // The supervise view shows the same name twice, once as operator and once as
                    // assignee, so the lookup result is copied over rather than fetched again.
                    update.inboxUpdate.assignedToName = update.inboxUpdate.operatorName;
                }

                // The subject is fetched whole, then cleaned in place by the two MessageParse
                // calls below, so the supervise view only ever sees the stripped form.
                if (!chat.GetSubject(ref update.inboxUpdate.subject, ierror, context))
                    return false;

                // The reference is stripped before the prefixes, so a prefix sitting after a
                // reference tag is still found and removed.
                if (!MessageParse.Subject.RemoveReference(ref update.inboxUpdate.subject, ierror, context))
                    return false;

                if (!MessageParse.Subject.RemovePrefixes(ref update.inboxUpdate.subject, ierror, context))
                    return false;

                // resolvedByID is always copied, but resolvedByName is filled only when the ID is
                // non-empty, mirroring the assignee handling above.
                update.inboxUpdate.resolvedByID = chat.resolvedByID;
                if (CompareID.NotEmpty(chat.resolvedByID))
                {
                    Contact agent = null;
                    if (!context.tenant.contacts.LookForContact(chat.resolvedByID, ref agent, ierror, context))
                        return false;

                    if (!agent.ContactName("Agent", ref update.inboxUpdate.resolvedByName, ierror, context))
                        return false;
                }

                // GetWaitTime fills both durations in milliseconds into int fields, in a single
                // call.
                if (!chat.GetWaitTime(ref update.inboxUpdate.elapsedWaitMs, ref update.inboxUpdate.elapsedChatMs, ierror, context))
                    return false;

                // Supervisors subscribe per tenant and segment, so the channel is built from the
                // tenant ID and the chat's segment ID. An update for one segment never reaches
                // another segment's watchers.
                WebSyncServer.Publish(string.Format("/supervisechats/{0}/{1}", context.tenant.tenantID, chat.segmentID), Json.Serialize(update));

                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        static string namePublishUpdateAgentStatus;
        /// <summary>
        /// Sends one agent's availability and open-chat count to that agent's own channel.
        /// PublishUpdateChatCount calls it for every agent of a topic. A failing count search
        /// returns false and nothing is published.
        /// </summary>
        public static bool PublishUpdateAgentStatus(Contact agent, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref namePublishUpdateAgentStatus);
            try
            {
                // create message
                AgentStatusUpdate update = new AgentStatusUpdate();
                // A contact with no agentInfo still gets a message, with isAvailable false and
                // numChats 0 left at their defaults.
                if (agent.agentInfo != null)
                {
                    // Availability is copied from agentInfo as is; numChats then comes from a
                    // separate count search rather than from agentInfo.
                    update.agentStatus.isAvailable = agent.agentInfo.isAvailable;

                    // get breakdown
                    InteractionSearch.SearchParam search = new InteractionSearch.SearchParam(InteractionSearch.SearchParam.SearchType.Count, agent);
                    // This is a count search, so only totalCount is read. It counts the
                    // interactions matching "can-chat-answer" for this agent.
                    search.AddOrGroup(new InteractionSearch.SearchParam.Part("can-chat-answer", null));
                    InteractionSearch.SearchResults results = null;
                    if (!context.tenant.interactions.searches.Search(search, ref results, ierror, context))
                        return false;

                    // The count result is stored directly as the number of chats shown to the
                    // agent.
                    update.agentStatus.numChats = results.totalCount;
                }

                // send
                WebSyncServer.Publish(
                    string.Format("/agent/{0}/{1}", context.tenant.tenantID, agent.contactID),
                    Json.Serialize(update));

                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        static string namePublishUpdateAgentChatnbox;
        /// <summary>
        /// Sends a chat-inbox row for one chat to the given agent, who need not be the chat's
        /// assignee. For example, when a chat moves from agent A to agent B, SendAllAgentUpdates
        /// calls this for A and for B. A gets isDeleted true and B gets false. PublishChatMessage
        /// also calls it for the current assignee.
        /// </summary>
        public static bool PublishUpdateAgentChatInbox(string agentID, Interaction chat, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref namePublishUpdateAgentChatnbox);
            try
            {
                // create message
                ChatInboxUpdate update = new ChatInboxUpdate();
                // ForInteraction fills the row from the chat; if it fails nothing is published.
                if (!update.chatInboxUpdate.ForInteraction(chat, ierror, context))
                    return false;

                // isDeleted is true when the chat is now assigned to someone else. The agent's
                // client then drops the row, which is how the previous owner learns of a
                // reassignment.
                update.chatInboxUpdate.isDeleted = CompareID.DiffID(chat.assignedToID, agentID);

                // send
                WebSyncServer.Publish(
                    string.Format("/agent/{0}/{1}", context.tenant.tenantID, agentID),
                    Json.Serialize(update));

                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        static string namePublishUpdateAgentInactivity;
        /// <summary>
        /// Tells an agent's client how long remains before an inactivity logout. secondsRemaining
        /// is copied without range checks, so zero or negative values reach the client unchanged.
        /// </summary>
        public static bool PublishUpdateAgentInactivity(string agentID, int secondsRemaining, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref namePublishUpdateAgentInactivity);
            try
            {
                // create message
                AgentInactivityUpdate update = new AgentInactivityUpdate();
                update.inactivityUpdate.secondsRemaining = secondsRemaining;

                // send it
                WebSyncServer.Publish(
                    string.Format("/agent/{0}/{1}", context.tenant.tenantID, agentID),
                    Json.Serialize(update));

                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        static string namePublishUpdateAgentLogout;
        /// <summary>
        /// Tells an agent's client it is logged out; fromInactivity lets the client tell a timeout
        /// from another logout.
        /// </summary>
        public static bool PublishUpdateAgentLogout(string agentID, bool fromInactivity, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref namePublishUpdateAgentLogout);
            try
            {
                // create message
                AgentLogoutUpdate update = new AgentLogoutUpdate();
                update.logoutUpdate.fromInactivity = fromInactivity;

                // send it
                WebSyncServer.Publish(
                    string.Format("/agent/{0}/{1}", context.tenant.tenantID, agentID),
                    Json.Serialize(update));

                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        static string nameSendAllAgentUpdates;
        /// <summary>
        /// Sends every queued inbox update. Per interaction it loads the interaction and builds one
        /// shared AgentInboxUpdate. For each recorded agent it adds that agent's properties,
        /// publishes the update, and also publishes a chat-inbox row if it is a chat. Last comes
        /// one segment-wide message: manage-messages for non-chats, supervise for chats. For
        /// example, an entry with agents A and B for a chat publishes inbox A, chat row A, inbox B,
        /// chat row B, then one supervise update.
        /// </summary>
        public static bool SendAllAgentUpdates(IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameSendAllAgentUpdates);
            try
            {
                // This drains the updates queued by PublishUpdateAgentInbox. Any failure returns
                // at once, so items after the failing one are not sent in this pass.
                foreach (InteractionUpdate update in context.tenant.chats.interactionUpdates.Items)
                {
                    // load the interaction
                    Interaction interaction = null;
                    // The interaction is loaded by ID at send time, so the messages reflect its
                    // state now rather than when it was queued.
                    if (!context.tenant.interactions.LoadInteraction(update.interactionID, ref interaction, ierror, context))
                        return false;

                    // create inbox update
                    AgentInboxUpdate inboxUpdate = new AgentInboxUpdate();
                    // The fields that are the same for every agent are built once per interaction.
                    // Only the properties change per agent, in the loop below.
                    if (!inboxUpdate.CreateUpdate(interaction, ierror, context))
                        return false;

                    // for each agent
                    foreach (string agentID in update.agentIDs.Items)
                    {
                        // set properties
                        inboxUpdate.inboxUpdate.properties = null;
                        // The null assignment just above clears the previous agent's list, so the
                        // fill for this agentID starts from null rather than from the last agent's
                        // properties.
                        if (!inboxUpdate.GetProperties(agentID, interaction, ierror, context))
                            return false;

                        // send it
                        WebSyncServer.Publish(
                            string.Format("/agent/{0}/{1}", context.tenant.tenantID, agentID),
                            Json.Serialize(inboxUpdate));

                        // also send chat message
                        if (interaction.chat != null)
                        {
                            // send chat update
                            if (!PublishUpdateAgentChatInbox(agentID, interaction, ierror, context))
                                return false;
                        }
                    }

                    // send publish
                    if (interaction.chat == null)
                    {
                        // for emails, manage messages
                        WebSyncServer.Publish(
                            string.Format("/managemsg/{0}/{1}", context.tenant.tenantID, inboxUpdate.inboxUpdate.segmentID),
                            Json.Serialize(inboxUpdate));
                    }
                    else
                    {
                        // for chats, supervise
                        if (!PublishUpdateChatSupervise(interaction, ierror, context))
                            return false;
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        static string namePublishUpdateAgentInbox;
        /// <summary>
        /// Only records an inbox change; nothing is published until SendAllAgentUpdates runs. Calls
        /// for the same interaction add to one entry. For example, moving X from A to B and then
        /// from B to C before sending leaves agents A, B and C on X's entry. Empty agent IDs are
        /// skipped, so with both empty an entry with no agents is still created. It then gets only
        /// the segment-wide message.
        /// </summary>
        public static bool PublishUpdateAgentInbox(string oldAgentID, string newAgentID, string interactionID, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref namePublishUpdateAgentInbox);
            try
            {
                // get/create the item
                InteractionUpdate update = context.tenant.chats.interactionUpdates[interactionID];
                // A missing key returns null here, which is the signal to create and store a new
                // entry keyed by the interaction ID.
                if (update == null)
                {
                    update = new InteractionUpdate();
                    context.tenant.chats.interactionUpdates[interactionID] = update;
                    update.interactionID = interactionID;
                }

                // add agent IDs
                if (CompareID.NotEmpty(oldAgentID))
                    update.agentIDs.Add(oldAgentID);

                if (CompareID.NotEmpty(newAgentID))
                    update.agentIDs.Add(newAgentID);

                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        static string namePublishChatMessage;
        /// <summary>
        /// Publishes one chat line to both sides of a chat, then refreshes the assignee's
        /// chat-inbox row through PublishUpdateAgentChatInbox. The tenant comes from the arguments
        /// block's local "tenant" value rather than from context.tenant. chat.chat must be set
        /// because its chatGuid names the customer channel.
        /// </summary>
        public static bool PublishChatMessage(FormMaker.Block arguments, Interaction chat, DateTime time, string name, bool isAgent, string messageHtml, string chatLineHtml, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref namePublishChatMessage);
            try
            {
                // create message
                Tenant tenant = arguments.GetLocal<Tenant>("tenant");
                ChatMessage chatMessage = new ChatMessage();
                // date is an ISO 8601 round-trip string in UTC, for example
                // "2020-01-02T03:04:05.0000000Z". time is the local time of day, not converted,
                // for example "15:04:05".
                chatMessage.date = time.ToUniversalTime().ToString("o");
                // TimeSpan's default format adds a seven-digit fraction when the time has
                // sub-second ticks, for example "15:04:05.2500000" instead of "15:04:05".
                chatMessage.time = time.TimeOfDay.ToString();
                chatMessage.name = name;
                chatMessage.isAgent = isAgent;
                chatMessage.messageHtml = messageHtml;
                chatMessage.chatLineHtml = chatLineHtml;

                // send it
                WebSyncServer.Publish(
                    string.Format("/agentchat/{0}/{1}", tenant.tenantID, chat.interactionID),
                    Json.Serialize(chatMessage));
                // The same line is published on two channels: agents address the chat by
                // interaction ID, and the customer addresses it by chat GUID.
                WebSyncServer.Publish(
                    string.Format("/userchat/{0}/{1}", tenant.tenantID, chat.chat.chatGuid),
                    Json.Serialize(chatMessage));

                // update in chat count
                if (!PublishUpdateAgentChatInbox(chat.assignedToID, chat, ierror, context))
                    return false;

                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        static string namePublishUpdateChatCount;
        /// <summary>
        /// Refreshes the status message for every agent of one or two topics. Both FindForTopic
        /// calls fill the same list by reference, so the agents of both topics are gathered before
        /// any message is sent. topicID is used as given, while topicID2 is skipped when empty.
        /// </summary>
        public static bool PublishUpdateChatCount(string topicID, string topicID2, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref namePublishUpdateChatCount);
            try
            {
                // find agents for this topic
                Contact.List list = new Contact.List();
                if (!context.tenant.agents.FindForTopic(topicID, ref list, ierror, context))
                    return false;

                // also find for topic 2
                if (CompareID.NotEmpty(topicID2) && !context.tenant.agents.FindForTopic(topicID2, ref list, ierror, context))
                    return false;

                // for each agent
                foreach (Contact agent in list.Values)
                {
                    // A failure for one agent returns at once, leaving the remaining agents
                    // without an update in this call.
                    if (!PublishUpdateAgentStatus(agent, ierror, context))
                        return false;
                }

                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }


        static string namePublishUserChatStatus;
        /// <summary>
        /// Tells the customer's side of a chat whether it has been answered or ended, on the
        /// chat-GUID channel that PublishChatMessage also uses. chat.chat must be set.
        /// </summary>
        public static bool PublishUserChatStatus(Interaction chat, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref namePublishUserChatStatus);
            try
            {
                // create message
                UserChatUpdate update = new UserChatUpdate();
                // Any status other than waiting counts as answered, including resolved, so an
                // ended chat reports both isAnswered and isEnded.
                update.isAnswered = chat.status != context.tenant.statuses.statusChatWaiting;
                // For a waiting chat both flags are false; an in-progress chat gets isAnswered
                // true and isEnded false.
                update.isEnded = chat.status == context.tenant.statuses.statusResolved;

                // send
                WebSyncServer.Publish(
                    string.Format("/userchat/{0}/{1}", context.tenant.tenantID, chat.chat.chatGuid),
                    Json.Serialize(update));

                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        static string nameResolveAbandoned;
        /// <summary>
        /// Closes chats that are in progress or waiting and older than the cutoff. For each, it
        /// posts an inactivity notice to the customer and then resolves the chat with the current
        /// assignee and the dead-chat description code. The extra "Find Dead Chats" argument goes
        /// to the Context constructor along with the name field.
        /// </summary>
        public static bool ResolveAbandoned(FormMaker.Block arguments, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameResolveAbandoned, "Find Dead Chats");
            try
            {
                // get the status description
                if (!context.connection.CheckRefresh(ierror, context, context.tenant.statuses, context.tenant.descriptionCodes))
                    return false;

                // Every chat closed here is resolved with the "chat dead" description code, which
                // is why statuses and description codes are refreshed first.
                string statusDescription = context.tenant.descriptionCodes.codeChatDead.codeID;

                // find chats older than 2 minutes
                List<string> interactionIDs = new List<string>();
                // The cutoff is the current time minus 2 minutes. For example, at 10:05 any
                // in-progress or waiting chat older than 10:03 by the stored procedure's measure
                // is treated as abandoned.
                DateTime deadTime = Time.CurrentTime().AddMinutes(-2);
                // The in-progress and waiting statuses go through CompareID.StringID along with
                // deadTime, and the matching interaction IDs come back in interactionIDs. An empty
                // result makes the loop below do nothing.
                if (!iServiceInteractionsChatsGetOld.ArrayOfStrings(context.connection,
                        CompareID.StringID(context.tenant.statuses.statusChatInProgress),
                        CompareID.StringID(context.tenant.statuses.statusChatWaiting),
                        deadTime, ref interactionIDs, ierror, context))
                    return false;

                // A failure on one chat stops the loop, leaving the later chats for the next run.
                foreach (string interactionID in interactionIDs)
                {
                    // get the chat
                    Interaction chat = null;
                    // Each ID from the query is looked up again as a full interaction before
                    // anything is sent for it.
                    if (!context.tenant.interactions.LookForInteraction(interactionID, ref chat, ierror, context))
                        return false;

                    // send status to customer
                    if (!ActionSteps.ChatSend.SendChatMessage(chat, chat.Customer, "<b>Chat was closed due to inactivity.</b>", arguments, ierror, context))
                        return false;

                    // The notice is sent before ResolveChat, so a failure while sending leaves
                    // that chat unresolved and the method returns.
                    if (!chat.chat.ResolveChat(arguments, chat.assignedToID, statusDescription, ierror, context))
                        return false;
                }

                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        static string nameChatLineHtml;
        /// <summary>
        /// Builds the HTML for one chat line into chatLineHtml. The name is contactSpecial if
        /// given, else the contact's name through ContactName, else an empty string when contact is
        /// null. Only the name is HTML-encoded; messageHtml is inserted as given, so it must
        /// already be HTML.
        /// </summary>
        public static bool ChatLineHtml(Interaction chat, DateTime time, Contact contact, string contactSpecial, string messageHtml, ref string chatLineHtml, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameChatLineHtml);
            try
            {
                string name = "";
                if (contactSpecial != null)
                    name = contactSpecial;
                else if (contact != null && !contact.ContactName("Participant ", ref name, ierror, context))
                    return false;

                // The CSS modifier is " is-label" for special lines such as system labels, empty
                // for the customer (compared by reference), and " is-agent" for anyone else,
                // including a null contact.
                string isAgent = contactSpecial != null ? " is-label" : (object)contact == (object)chat.Customer ? "" : " is-agent";

                // For a customer line this yields, in an en-US culture, a chat-time span holding
                // "[ 3:04 PM ]", then a "chat-name" span, then ": " and the message. "t" is the
                // culture's short time pattern, so the time text varies with culture.
                chatLineHtml = "<div class=\"chat-line\">"
                    + "<span class=\"chat-time\">[ " + time.ToString("t") + " ]</span>"
                    + " <span class=\"chat-name" + isAgent + "\">" + HttpUtility.HtmlEncode(name) + "</span>"
                    + ": " + messageHtml
                    + "</div>";

                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        /// <summary>
        /// The JSON shape published on the supervise channel; its single inboxUpdate member holds
        /// one row of the supervisor's chat list.
        /// </summary>
        public class ChatUpdate
        {
            public ChatSuperviseList inboxUpdate = new ChatSuperviseList();

            public class ChatSuperviseList
            {
                public string id;
                public string customerID;
                public string customerName;
                public string status;
                public string topicID;
                public string topicName;
                public string operatorName;
                public string subject;
                /// <summary>
                /// Milliseconds in an int cover at most 2,147,483,647 ms, about 24.8 days, for both
                /// elapsed fields.
                /// </summary>
                public int elapsedWaitMs;
                public int elapsedChatMs;
                public string assignedToID;
                public string assignedToName;
                public string resolvedByID;
                public string resolvedByName;
                public string type;
            }
        }

        /// <summary>
        /// The JSON shape for an agent's availability and count; a contact without agentInfo sends
        /// the defaults false and 0.
        /// </summary>
        public class AgentStatusUpdate
        {
            public Update agentStatus = new Update();

            public class Update
            {
                public bool isAvailable;
                public int numChats;
            }
        }

        /// <summary>
        /// Reuses the MessageSearch.InteractionList row shape, so a pushed chat row matches the
        /// rows that shape already describes; ForInteraction fills it.
        /// </summary>
        public class ChatInboxUpdate
        {
            public MessageSearch.InteractionList chatInboxUpdate = new MessageSearch.InteractionList();
        }

        /// <summary>
        /// The agent-channel wrapper types differ in the name of their single field (agentStatus,
        /// chatInboxUpdate, inactivityUpdate, logoutUpdate, inboxUpdate). Each kind of message on
        /// the shared /agent channel therefore carries a different top-level member.
        /// </summary>
        public class AgentInactivityUpdate
        {
            public Update inactivityUpdate = new Update();

            public class Update
            {
                public int secondsRemaining;
            }
        }

        public class AgentLogoutUpdate
        {
            public Update logoutUpdate = new Update();

            public class Update
            {
                public bool fromInactivity;
            }
        }

        /// <summary>
        /// The queue of pending inbox updates, keyed by interaction ID and filled by
        /// PublishUpdateAgentInbox.
        /// </summary>
        public Sample.StringTable<InteractionUpdate> interactionUpdates = new Sample.StringTable<InteractionUpdate>();
        /// <summary>
        /// One queued entry: the interaction to reload and the agents to notify when
        /// SendAllAgentUpdates runs.
        /// </summary>
        public class InteractionUpdate
        {
            public string interactionID;
            /// <summary>
            /// Old and new assignees from every PublishUpdateAgentInbox call for this interaction
            /// collect here.
            /// </summary>
            public Sample.StringSet agentIDs = new Sample.StringSet();
        }

        /// <summary>
        /// Used by SendAllAgentUpdates in a fixed order: CreateUpdate once per interaction fills
        /// the shared fields, then GetProperties per agent fills properties before each publish.
        /// CreateUpdate must run first, since publishing an unfilled instance sends nulls.
        /// </summary>
        public class AgentInboxUpdate
        {
            static string nameCreateUpdate;
            /// <summary>
            /// Fills every field but properties. subject keeps the raw subject, while subjectBare
            /// gets the same reference-then-prefix stripping as the supervise message. The date is
            /// the interaction's time as a UTC round-trip string. Customer ID, name and fromAddress
            /// are set only when there is a customer.
            /// </summary>
            public bool CreateUpdate(Interaction interaction, IError ierror, Context caller)
            {
                Context context = new Context(caller, ref nameCreateUpdate);
                try
                {
                    // set all fields
                    inboxUpdate.id = interaction.interactionID;
                    inboxUpdate.threadID = interaction.threadID;
                    inboxUpdate.assignedToID = interaction.assignedToID;
                    inboxUpdate.resolvedByID = interaction.resolvedByID;
                    if (!interaction.GetSubject(ref inboxUpdate.subject, ierror, context))
                        return false;

                    // subject is copied first so that the stripping below changes only
                    // subjectBare.
                    inboxUpdate.subjectBare = inboxUpdate.subject;
                    if (!MessageParse.Subject.RemoveReference(ref inboxUpdate.subjectBare, ierror, context))
                        return false;

                    if (!MessageParse.Subject.RemovePrefixes(ref inboxUpdate.subjectBare, ierror, context))
                        return false;

                    DateTime time = new DateTime();
                    if (!interaction.GetDateTime(ref time, ierror, context))
                        return false;

                    // For example, a local time one hour ahead of UTC at 12:00 becomes
                    // "...T11:00:00.0000000Z".
                    inboxUpdate.date = time.ToUniversalTime().ToString("o");
                    inboxUpdate.topicID = interaction.topicID;
                    if (!context.tenant.topics.GetTopicName(interaction.topicID, ref inboxUpdate.topicName, ierror, context))
                        return false;

                    inboxUpdate.segmentID = interaction.segmentID;
                    if (!context.tenant.segments.GetSegmentName(interaction.segmentID, ref inboxUpdate.segmentName, ierror, context))
                        return false;

                    if (interaction.Customer != null)
                    {
                        inboxUpdate.customerID = interaction.Customer.contactID;
                        if (!interaction.Customer.ContactName("Customer ", ref inboxUpdate.customerName, ierror, context))
                            return false;

                        if (!interaction.SourceEmail(ref inboxUpdate.fromAddress, ierror, context))
                            return false;
                    }

                    inboxUpdate.status = interaction.status.name;

                    inboxUpdate.type = interaction.type.name;
                    // This serialises the tag set's current items as an array.
                    inboxUpdate.tags = interaction.tags.Items;

                    // agentName comes from the interaction's OperatorName, separately from
                    // assignedToName, which is looked up from assignedToID below.
                    if (!interaction.OperatorName(ref inboxUpdate.agentName, ierror, context))
                        return false;

                    Contact agent = null;
                    // The lookup is skipped when the chat is unassigned, and agent then stays
                    // null, so assignedToName is left unset.
                    if (CompareID.NotEmpty(interaction.assignedToID) &&
                        !context.tenant.contacts.LookForContact(interaction.assignedToID, ref agent, ierror, context))
                        return false;

                    if (agent != null &&
                        !agent.ContactName("Agent ", ref inboxUpdate.assignedToName, ierror, context))
                        return false;

                    return true;
                }
                catch (Exception e)
                {
                    return ierror.ExceptionError(context, e);
                }
            }

            static string nameGetProperties;
            /// <summary>
            /// Fills properties with the property summary for one agent through
            /// Interaction.GetPropertiesSummary. The caller clears properties first, so each
            /// agent's message holds only that agent's summary.
            /// </summary>
            public bool GetProperties(string agentID, Interaction interaction, IError ierror, Context caller)
            {
                Context context = new Context(caller, ref nameGetProperties);
                try
                {
                    // get list of displayed properties
                    if (!Interaction.GetPropertiesSummary(interaction, agentID, ref inboxUpdate.properties, ierror, context))
                        return false;

                    return true;
                }
                catch (Exception e)
                {
                    return ierror.ExceptionError(context, e);
                }
            }

            /// <summary>
            /// The single member that is serialised for the agent and manage-messages channels.
            /// </summary>
            public Update inboxUpdate = new Update();

            public class Update
            {
                public string id;
                public string threadID;
                public string subject;
                public string subjectBare;
                public string date;
                public string topicID;
                public string topicName;
                public string segmentID;
                public string segmentName;
                public string customerID;
                public string customerName;
                public string fromAddress;
                public string type;
                public string[] tags;
                public string status;
                public string assignedToID;
                public string assignedToName;
                public string resolvedByID;
                public string agentName;
                /// <summary>
                /// Stays null until GetProperties runs for an agent; the manage-messages publish in
                /// SendAllAgentUpdates sends whatever the last agent's fill left here.
                /// </summary>
                public List<Properties.SetProperty> properties;
            }
        }

        /// <summary>
        /// The JSON shape sent on both the agent chat channel and the customer chat channel for one
        /// chat line, carrying both the raw message HTML and the full line HTML.
        /// </summary>
        public class ChatMessage
        {
            public string date;
            public string time;
            public string name;
            public bool isAgent;
            public string messageHtml;
            public string chatLineHtml;
        }

        /// <summary>
        /// The JSON shape for the customer side's answered and ended flags, sent on the chat-GUID
        /// channel.
        /// </summary>
        public class UserChatUpdate
        {
            public bool isAnswered;
            public bool isEnded;
        }
    }
}
