/*
 * Resolves form-template placeholders. Each class decides from named regex groups whether it
 * applies (IsValueMatch or IsRepeatMatch). It then either produces one encoded string or repeats a
 * template body once per item. State passes between calls through block locals: GetChat caches a
 * looked-up chat with its key, and each Repeat stores the current item (chat message, agent or
 * alert row) before a child FormMaker evaluates the body, so nested Value calls read that item.
 * Failures are returned as false, and most methods turn exceptions into ierror.ExceptionError
 * results.
 */
using System;

namespace SolriVan.Shared.iService.Objects.FormMaker
{
    /// <summary>
    /// Handles placeholders that carry a userchatparam group, both as single values about one chat
    /// and as a repeat over that chat's messages.
    /// </summary>
    public class UserChat : IValue, IRepeat
    {
        /// <summary>
        /// Name handed by reference to each Context built in GetChat, so errors raised there are
        /// labelled with it.
        /// </summary>
        static string nameGetChat = "GetChat";
        /// <summary>
        /// Any non-empty userchatparam group makes this class claim the placeholder as a value; the
        /// specific parameter is only examined later in Value.
        /// </summary>
        public bool IsValueMatch(System.Text.RegularExpressions.Match match)
        {
            return match.Groups["userchatparam"].Value.Length > 0;
        }
        /// <summary>
        /// Finds the chat a placeholder refers to, by Pguid group first and otherwise by Pid group,
        /// and returns it through chat. A false return means a lookup failed or threw. A chat that
        /// cannot be found or is filtered out still gives true with chat set to null. Value and
        /// both Repeat methods rely on this split.
        /// </summary>
        public static bool GetChat(Block block, System.Text.RegularExpressions.Match match, ref Interaction chat, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameGetChat);
            try
            {
                // These four locals act as a per-block cache: the last resolved chat for each key
                // kind, with the key it was resolved from. They are written back at the end of
                // each branch.
                Interaction callingChat = block.GetLocal<Interaction>("pguidChat");
                string callingPguid = block.GetLocal<string>("pguid");
                Interaction callingIdChat = block.GetLocal<Interaction>("pidChat");
                string callingID = block.GetLocal<string>("pid");
                Tenant tenant = block.GetLocal<Tenant>("tenant");
                Contact callingAgent = block.GetLocal<Contact>("callingAgent");
                AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
                SolriVan.Shared.Database.Connection connection = block.GetLocal<SolriVan.Shared.Database.Connection>("connection");

                // When both groups are present, Pguid wins and Pid is ignored entirely.
                string pguid = match.Groups["Pguid"].Value;
                string pid = match.Groups["Pid"].Value;

                // Each raw group value is replaced by the output of ParameterString before it is
                // compared or cached, so the cached keys hold the processed form.
                ArticleList.ParameterString(pguid, block, out pguid);
                ArticleList.ParameterString(pid, block, out pid);
                if (pguid.Length > 0)
                {
                    // Cache hit: the same pguid as the previous call returns the stored chat at
                    // once, without repeating the lookup or the status filter.
                    if (SolriVan.Compare.Comp(pguid, callingPguid))
                    {
                        chat = callingChat;
                        return true;
                    }
                    // is this chatGUID for one of our current assigned chats?
                    if (!SolriVan.Shared.iService.Objects.InteractionChat.FindChat(block, pguid, ref chat, ierror, context))
                        return false;
                    // A found chat is kept only if it has chat data and its status is in progress
                    // or waiting. Anything else becomes null, which callers treat as "no chat".
                    if (chat != null)
                    {
                        if (chat.chat == null)
                            chat = null;
                        else if (chat.status != tenant.statuses.statusChatInProgress && chat.status != tenant.statuses.statusChatWaiting)
                            chat = null;
                    }
                    // The result is cached even when it is null. A later call with the same pguid
                    // then returns null from the cache without a new lookup.
                    block.SetLocal<Interaction>("pguidChat", chat);
                    block.SetLocal<string>("pguid", pguid);
                }
                else if (pid.Length > 0)
                {
                    // Same cache check as the pguid branch, but matched with CompareID.SameID
                    // against the cached pid.
                    if (SolriVan.CompareID.SameID(pid, callingID))
                    {
                        chat = callingIdChat;
                        return true;
                    }
                    if (!tenant.interactions.LookForInteraction(pid, ref chat, ierror, context))
                        return false;
                    // Same filter as the pguid branch, plus one rule: a caller lacking the
                    // chat-answer right keeps the chat only when they are its customer.
                    if (chat != null)
                    {
                        if (chat.chat == null)
                            chat = null;
                        else if (chat.status != tenant.statuses.statusChatInProgress && chat.status != tenant.statuses.statusChatWaiting)
                            chat = null;
                        else if (!accessRights.Has(tenant.accessRights.rightChatAnswer.right) && callingAgent != chat.Customer)
                            chat = null;
                    }
                    // Stores the filtered chat and processed pid so the next placeholder with the
                    // same pid hits the cache above.
                    block.SetLocal<Interaction>("pidChat", chat);
                    block.SetLocal<string>("pid", pid);
                }
                else if (callingChat != null)
                    chat = callingChat;
                else if (callingIdChat != null)
                    chat = callingIdChat;
                // With no key in the match, the chat comes from the cache: the pguid chat first,
                // then the pid chat. If neither is cached, chat stays as passed in.
                return true;
            }
            catch (Exception exception)
            {
                // Any exception becomes whatever ExceptionError returns, so callers see the same
                // bool contract as a normal failure.
                return ierror.ExceptionError(context, exception);
            }
        }
        /// <summary>
        /// Context label shared by Value calls in this class.
        /// </summary>
        static string nameValue = "Value";
        /// <summary>
        /// Produces the text for one userchatparam. Chat-level parameters come from GetChat.
        /// Line-level parameters come from the repeatChatMessage locals that Repeat sets per
        /// message. A parameter that matches no branch, or lacks its source object, yields an empty
        /// string.
        /// </summary>
        public bool Value(FormMaker parent, Block block, System.Text.RegularExpressions.Match match, ref string value, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameValue);
            try
            {
                // Reset first so every branch that skips assignment, for example with a null chat,
                // returns an empty string rather than the caller's old text.
                value = "";
                Tenant tenant = block.GetLocal<Tenant>("tenant");
                SolriVan.Shared.iService.Objects.InteractionChat.ChatMessage repeatChatMessage = block.GetLocal<SolriVan.Shared.iService.Objects.InteractionChat.ChatMessage>("repeatChatMessage");
                Interaction repeatChatMessageInteraction = block.GetLocal<Interaction>("repeatChatMessageInteraction");
                SolriVan.Shared.Database.Connection connection = block.GetLocal<SolriVan.Shared.Database.Connection>("connection");

                Interaction chat = null;
                // A failed lookup aborts the whole placeholder, but a null chat is not an error
                // and the branches below handle it.
                if (!GetChat(block, match, ref chat, ierror, context))
                    return false;
                string userchatparam = match.Groups["userchatparam"].Value;
                if (SolriVan.Compare.Comp(userchatparam, "id"))
                    value = chat != null ? chat.interactionID : "";
                else if (SolriVan.Compare.Comp(userchatparam, "isAnswered"))
                {
                    value = "false";
                    // The dereference of chat.chat depends on GetChat having dropped chats without
                    // chat data. The result is true only once an answer time has been recorded.
                    if (chat != null)
                        value = parent.Encode(chat.chat.answerTime.HasValue);
                }
                else if (SolriVan.Compare.Comp(userchatparam, "topicID"))
                {
                    if (chat != null)
                        value = parent.EncodePlain(chat.topicID);
                }
                else if (SolriVan.Compare.Comp(userchatparam, "subjectlinehtml"))
                {
                    // The subject is cleaned in a fixed order: fetch, strip the reference, strip
                    // prefixes. Any step failing aborts with false and leaves value empty.
                    if (chat != null)
                    {
                        string subject = "";
                        if (!chat.GetSubject(ref subject, ierror, context))
                            return false;
                        if (!SolriVan.Shared.iService.MessageParse.Subject.RemoveReference(ref subject, ierror, context))
                            return false;
                        if (!SolriVan.Shared.iService.MessageParse.Subject.RemovePrefixes(ref subject, ierror, context))
                            return false;
                        string html = "";
                        // The subject is plain text, so it is HTML-encoded here before being
                        // placed into the chat line markup. The question branches pass a body that
                        // is already HTML.
                        if (!Chats.ChatLineHtml(chat, chat.timeStamp, chat.Customer, "Subject", System.Web.HttpUtility.HtmlEncode(subject), ref html, ierror, context))
                            return false;
                        value = parent.EncodeHtml(html);
                    }
                }
                else if (SolriVan.Compare.Comp(userchatparam, "subject"))
                {
                    if (chat != null)
                    {
                        string subject = "";
                        if (!chat.GetSubject(ref subject, ierror, context))
                            return false;
                        if (!SolriVan.Shared.iService.MessageParse.Subject.RemoveReference(ref subject, ierror, context))
                            return false;
                        if (!SolriVan.Shared.iService.MessageParse.Subject.RemovePrefixes(ref subject, ierror, context))
                            return false;
                        value = parent.EncodePlain(subject);
                    }
                }
                else if (SolriVan.Compare.Comp(userchatparam, "questionlinehtml"))
                {
                    // Resolved chats give no question line, so the output stays empty for them.
                    if (chat != null && chat.status != tenant.statuses.statusResolved)
                    {
                        string body = "";
                        if (!chat.GetBestHtmlBody(ref body, ierror, context))
                            return false;
                        string html = "";
                        if (!Chats.ChatLineHtml(chat, chat.timeStamp, chat.Customer, "Question", body, ref html, ierror, context))
                            return false;
                        value = parent.EncodeHtml(html);
                    }
                }
                else if (SolriVan.Compare.Comp(userchatparam, "questionhtml"))
                {
                    if (chat != null && chat.status != tenant.statuses.statusResolved)
                    {
                        string body = "";
                        if (!chat.GetBestHtmlBody(ref body, ierror, context))
                            return false;
                        value = parent.EncodeHtml(body);
                    }
                }
                else if (SolriVan.Compare.Comp(userchatparam, "linehtml"))
                {
                    // Line parameters only have data inside a UserChat.Repeat pass, which sets
                    // both locals. Outside one, these values stay empty.
                    if (repeatChatMessage != null && repeatChatMessageInteraction != null)
                    {
                        Contact contact = null;
                        // The message stores only a contact ID, so the author is looked up in the
                        // tenant's contacts before the line can be rendered.
                        if (!tenant.contacts.LookForContact(repeatChatMessage.contactID, ref contact, ierror, context))
                            return false;
                        string html = "";
                        if (!Chats.ChatLineHtml(repeatChatMessageInteraction, repeatChatMessage.time, contact, null, repeatChatMessage.messageHtml, ref html, ierror, context))
                            return false;
                        value = parent.EncodeHtml(html);
                    }
                }
                else if (SolriVan.Compare.Comp(userchatparam, "linedate"))
                {
                    // The date, time, datetime and ISO variants differ only in the format argument
                    // passed to parent.Encode with the same message time.
                    if (repeatChatMessage != null)
                        value = parent.Encode(repeatChatMessage.time, "d");
                }
                else if (SolriVan.Compare.Comp(userchatparam, "linetime"))
                {
                    if (repeatChatMessage != null)
                        value = parent.Encode(repeatChatMessage.time, "t");
                }
                else if (SolriVan.Compare.Comp(userchatparam, "linedatetime"))
                {
                    if (repeatChatMessage != null)
                        value = parent.Encode(repeatChatMessage.time);
                }
                else if (SolriVan.Compare.Comp(userchatparam, "linedatetimeiso"))
                {
                    if (repeatChatMessage != null)
                        value = parent.Encode(repeatChatMessage.time, "o");
                }
                else if (SolriVan.Compare.Comp(userchatparam, "linename"))
                {
                    if (repeatChatMessage != null)
                    {
                        Contact contact = null;
                        if (!tenant.contacts.LookForContact(repeatChatMessage.contactID, ref contact, ierror, context))
                            return false;
                        string name = null;
                        // The "Contact " text is passed to ContactName alongside the name
                        // reference. The encoded name becomes the value.
                        if (!contact.ContactName("Contact ", ref name, ierror, context))
                            return false;
                        value = parent.EncodePlain(name);
                    }
                }
                else if (SolriVan.Compare.Comp(userchatparam, "lineisagent"))
                {
                    // Defaults to "false" so the value is still a usable boolean when no message
                    // is being repeated.
                    value = "false";
                    if (repeatChatMessage != null && repeatChatMessageInteraction != null)
                    {
                        Contact contact = null;
                        if (!tenant.contacts.LookForContact(repeatChatMessage.contactID, ref contact, ierror, context))
                            return false;
                        // A message counts as from an agent whenever its author is not the
                        // interaction's customer. The two Contact references are compared with !=.
                        value = parent.Encode(contact != repeatChatMessageInteraction.Customer);
                    }
                }
                else if (SolriVan.Compare.Comp(userchatparam, "linemessagehtml"))
                {
                    if (repeatChatMessage != null)
                        value = parent.EncodeHtml(repeatChatMessage.messageHtml);
                }
                else if (SolriVan.Compare.Comp(userchatparam, "linemessageplain"))
                {
                    if (repeatChatMessage != null)
                    {
                        // The HTML body is converted to plain text and cut to its first 30
                        // characters. A 45-character body keeps characters 0 to 29; a 12-character
                        // body is unchanged.
                        string plain = SolriVan.Shared.Message.CreatePlainBody(repeatChatMessage.messageHtml);
                        if (plain.Length > 30)
                            plain = plain.Substring(0, 30);
                        value = parent.EncodePlain(plain);
                    }
                }
                return true;
            }
            catch (Exception exception)
            {
                return ierror.ExceptionError(context, exception);
            }
        }
        /// <summary>
        /// Context label for Repeat in this class.
        /// </summary>
        static string nameRepeat = "Repeat";
        /// <summary>
        /// Same test as IsValueMatch, so a userchatparam placeholder can act as either a value or a
        /// repeat block.
        /// </summary>
        public bool IsRepeatMatch(System.Text.RegularExpressions.Match match)
        {
            return match.Groups["userchatparam"].Value.Length > 0;
        }
        /// <summary>
        /// Repeats body once per message of the chat resolved by GetChat and appends each result to
        /// repeatedBody. Because the result is appended, any text already in repeatedBody is kept.
        /// </summary>
        public bool Repeat(FormMaker parent, Block block, string body, ref string repeatedBody, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameRepeat);
            try
            {
                SolriVan.Shared.Database.Connection connection = block.GetLocal<SolriVan.Shared.Database.Connection>("connection"); ;
                Contact callingAgent = block.GetLocal<Contact>("callingAgent");
                AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
                Sample.StringSet accessibleSegmentIDs = block.MakeValue<Sample.StringSet>("accessibleSegmentIDs");
                Tenant tenant = block.GetLocal<Tenant>("tenant");
                Interaction chat = null;
                if (!GetChat(block, block.match, ref chat, ierror, context))
                    return false;
                // No chat, for example one that was closed or failed the status filter, means the
                // block produces nothing. This still counts as success.
                if (chat == null)
                    return true;
                string userchatparam = block.match.Groups["userchatparam"].Value;
                // The prefix names the repeat item for the child FormMaker. An empty or missing
                // repeatprefix group falls back to "chat".
                string repeatprefix = SolriVan.String.TrimOrDefault(block.match.Groups["repeatprefix"].Value.ToLower(), "chat");
                // n is fixed before the loop. With three messages the children are built with (i,
                // n) of (0,3), (1,3) and (2,3).
                for (int i = 0, n = chat.chat.messages.Count; i < n; i++)
                {
                    SolriVan.Shared.iService.Objects.InteractionChat.ChatMessage message = chat.chat.messages[i];
                    FormMaker item = new FormMaker(parent, block, repeatprefix, i, n);
                    // Both locals must be set before Evaluate, because the line parameters in
                    // Value read them while the child body is expanded. They keep the last message
                    // once the loop ends.
                    block.SetLocal<SolriVan.Shared.iService.Objects.InteractionChat.ChatMessage>("repeatChatMessage", message);
                    block.SetLocal<Interaction>("repeatChatMessageInteraction", chat);
                    string repeatItem = "";
                    // The first failing item stops the loop. repeatedBody keeps the items already
                    // appended.
                    if (!item.Evaluate(body, ref repeatItem, ierror, context))
                        return false;
                    repeatedBody += repeatItem;
                }
                return true;
            }
            catch (Exception exception)
            {
                return ierror.ExceptionError(context, exception);
            }
        }
    }

	/// <summary>
	/// Repeats a body once per agent who could take over the current chat.
	/// </summary>
	public class AgentChat : IRepeat
	{
		static string nameRepeat = "Repeat";
		/// <summary>
		/// Applies only when the reassignagentsparam group equals "chat" according to Compare.Comp.
		/// </summary>
		public bool IsRepeatMatch(System.Text.RegularExpressions.Match match)
		{
			return SolriVan.Compare.Comp(match.Groups[ "reassignagentsparam" ].Value, "chat");
		}
		/// <summary>
		/// Resolves the chat through the shared UserChat.GetChat cache, collects the agents for its
		/// topic, filters them, and expands body once per remaining agent.
		/// </summary>
		public bool Repeat(FormMaker parent, Block block, string body, ref string repeatedBody, IError ierror, Context caller)
		{
			Context context = new	 Context(caller, ref nameRepeat);
			try
			{
				SolriVan.Shared.Database.Connection connection = block.GetLocal<SolriVan.Shared.Database.Connection>("connection");;
				Contact callingAgent = block.GetLocal<Contact>("callingAgent");
				AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
				Sample.StringSet accessibleSegmentIDs = block.MakeValue<Sample.StringSet>("accessibleSegmentIDs");
				Tenant tenant = block.GetLocal<Tenant>("tenant");
				string reassignagentsparam = block.match.Groups[ "reassignagentsparam" ].Value;
				// An empty repeatprefix group falls back to "agent" as the item prefix.
				string repeatprefix = SolriVan.String.TrimOrDefault(block.match.Groups["repeatprefix"].Value.ToLower(), "agent");
				// The presence of any text in the notme group asks for the calling agent to be
				// left out.
				bool notme = block.match.Groups[ "notme" ].Value.Length > 0;
				Interaction chat = null;
				if (!UserChat.GetChat(block, block.match, ref chat, ierror, context))
					return false;
				// this interaction has been closed
				if (chat == null)
					return true;
				// get the list of available agents
				Contact.List agents = new Contact.List();
				// Candidates are the agents FindForTopic returns for the chat's topic. The loop
				// below only narrows this list.
				if (!tenant.agents.FindForTopic(chat.topicID, ref agents, ierror, context))
					return false;
				foreach (Contact agent in agents.Items)
				{
					if (notme && agent == callingAgent)
						agents.Remove(agent);
					ContactType type = null;
					// The contact type is loaded only for contacts with agent info. The
					// short-circuit || on the next test therefore never reads type when it is
					// null.
					if (agent.agentInfo != null && !tenant.contactTypes.LoadContactType(agent.typeID, ref type, ierror, context))
						return false;
					// An agent stays only if they have agent info and their contact type grants
					// the chat-answer right ID.
					if (agent.agentInfo == null || !type.rightIDs.Has(tenant.accessRights.rightChatAnswer.right.rightID))
						agents.Remove(agent);
				}
				// The filtered items are read once, so n and the index passed to each child match
				// the final agent list.
				Contact[] agentItems = agents.Items;
				for (int i = 0, n = agentItems.Length; i < n; i++)
				{
					Contact agent = agentItems[i];
					FormMaker item = new FormMaker(parent, block, repeatprefix, i, n);
					// Nested placeholders read the current agent from this local while the body is
					// evaluated.
					block.SetLocal<Contact>("repeatReassignAgent", agent);
					string repeatItem = "";
					if (!item.Evaluate(body, ref repeatItem, ierror, context))
						return false;
					repeatedBody += repeatItem;
				}
				return true;
			}
			catch (Exception exception)
			{
				return ierror.ExceptionError(context, exception);
			}
		}
	}
	/// <summary>
	/// Handles alert placeholders: a repeat over interaction search rows, and values for the alert,
	/// its row count and the current row.
	/// </summary>
	public class Alerts : IRepeat, IValue
	{
		static string nameRepeat = "Repeat";
		/// <summary>
		/// Any text in the alertitems group selects this repeat.
		/// </summary>
		public bool IsRepeatMatch(System.Text.RegularExpressions.Match match)
		{
			return match.Groups[ "alertitems" ].Value.Length > 0;
		}
		public bool Repeat(FormMaker parent, Block block, string body, ref string repeatedBody, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameRepeat);
			try
			{
				// An empty repeatprefix group falls back to "alertitem".
				string repeatprefix = SolriVan.String.TrimOrDefault(block.match.Groups["repeatprefix"].Value.ToLower(), "alertitem");
				// The rows come from the InteractionSearch.Row.List stored in the block under a
				// null name, passed through KeepNotNull, and are visited in ID-sorted order.
				InteractionSearch.Row[] rows = Sample.Pointer.KeepNotNull(block.GetLocal<InteractionSearch.Row.List>(null)).ItemsSortedByID();
				for ( int i = 0, n = rows.Length; i < n; i++ )
				{
					FormMaker item = new FormMaker( parent, block, repeatprefix, i, n );
					// Nested alertitemparam values read the current row from this local.
					block.SetLocal<InteractionSearch.Row>( "repeatAlert", rows[i] );
					string repeatItem = "";
					if ( !item.Evaluate( body, ref repeatItem, ierror, context ) )
						return false;
					repeatedBody += repeatItem;
				}
				return true;
			}
			catch ( Exception exception )
			{
				return ierror.ExceptionError(context, exception);
			}
		}

		/// <summary>
		/// Claims the placeholder when either the alert-level group or the item-level group is
		/// present.
		/// </summary>
		public bool IsValueMatch( System.Text.RegularExpressions.Match match )
		{
			return match.Groups[ "alertparam" ].Value.Length > 0 || match.Groups[ "alertitemparam" ].Value.Length > 0;
		}
		/// <summary>
		/// Unlike the other Value methods, this one builds no Context and has no catch block, so
		/// exceptions reach the caller. alertparam is tested before alertitemparam.
		/// </summary>
		public bool Value( FormMaker parent, Block block, System.Text.RegularExpressions.Match match, ref string value, IError ierror, Context caller )
		{
			string alertparam = match.Groups[ "alertparam" ].Value;
			string alertitemparam = match.Groups[ "alertitemparam" ].Value;
			if ( SolriVan.Compare.Comp( alertparam, "name" ) )
			{
				Alert alert = block.GetLocal<Alert>( null );
				// A missing alert produces an empty value, but the call still succeeds.
				if ( alert == null )
				{
					value = "";
					return true;
				}
				value = parent.EncodePlain( alert.name );
			}
			else if ( SolriVan.Compare.Comp( alertparam, "count" ) )
			{
				InteractionSearch.Row.List rows = block.GetLocal<InteractionSearch.Row.List>( null );
				if ( rows == null )
				{
					value = "";
					return true;
				}
				// The count is the size of the stored row list, the same list that Repeat walks.
				value = parent.Encode( rows.Count );
			}
			else if ( alertitemparam.Length > 0 )
			{
				// The row comes from Repeat's repeatAlert local. Outside a repeat pass there is no
				// row, so the value is empty.
				InteractionSearch.Row alert = block.GetLocal<InteractionSearch.Row>( "repeatAlert" );
				if ( alert == null )
				{
					value = "";
					return true;
				}
				if ( SolriVan.Compare.Comp( alertitemparam, "id" ) )
					value = parent.EncodePlain( alert.interactionID );
				else if ( SolriVan.Compare.Comp( alertitemparam, "agent" ) )
					value = parent.EncodePlain( alert.operatorName );
				else if ( SolriVan.Compare.Comp( alertitemparam, "name" ) )
					value = parent.EncodePlain( alert.customerName );
				else if ( SolriVan.Compare.Comp( alertitemparam, "email" ) )
					value = parent.EncodePlain( alert.customerEmail );
				else if ( SolriVan.Compare.Comp( alertitemparam, "subject" ) )
					value = parent.EncodePlain( alert.subject );
				else if ( SolriVan.Compare.Comp( alertitemparam, "time" ) )
					value = parent.Encode( alert.timeStamp, "t" );
				else if ( SolriVan.Compare.Comp( alertitemparam, "date" ) )
					value = parent.Encode( alert.timeStamp, "d" );
				// If no item parameter matched, value still holds what the caller passed in.
				// KeepNotNull is applied to whichever string is left.
				value = Sample.Pointer.KeepNotNull( value );
			}
			return true;
		}
	}
	/// <summary>
	/// Produces raw JSON for the logged-in state or for the process status of tenants.
	/// </summary>
	public class Json : IValue
	{
		static string nameValue = "Value";
		public bool IsValueMatch( System.Text.RegularExpressions.Match match )
		{
			return match.Groups[ "json" ].Value.Length > 0;
		}
		/// <summary>
		/// Starts from an empty value, and only the first present group among loginloggedin and
		/// processstatus is served.
		/// </summary>
		public bool Value( FormMaker parent, Block block, System.Text.RegularExpressions.Match match, ref string value, IError ierror, Context caller )
		{
			Context context = new Context(caller, ref nameValue);
			try
			{
				value = "";
				if ( match.Groups[ "loginloggedin" ].Value.Length > 0)
				{
					Contacts.LoginLoggedInResult loggedIn = new Contacts.LoginLoggedInResult();
					if ( !Contacts.LoginLoggedIn( block, ref loggedIn, ierror, caller ) )
						return false;
					// The whole LoginLoggedInResult object is serialized as the value, without
					// parent encoding.
					value = new System.Web.Script.Serialization.JavaScriptSerializer().Serialize( loggedIn );
				}
				else if ( match.Groups[ "processstatus" ].Value.Length > 0)
				{
					AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>( "accessRights" );
					System.Collections.Generic.List<Shared.iService.Processes.ProcessStatus.Tenant> tenants = new System.Collections.Generic.List<Shared.iService.Processes.ProcessStatus.Tenant>();
					// A caller without the admin-monitor right gets an empty list, which
					// serializes as "[]". With it, the monitor-all right admits every tenant.
					// Otherwise only the tenant whose name matches the current tenant's database
					// name is added.
					if ( accessRights.Has( context.tenant.accessRights.rightTabAdminMonitor.right ))
						foreach ( Shared.iService.Processes.ProcessStatus.Tenant tenant in Shared.iService.Processes.ProcessStatus.processStatus.tenants.Values )
							if ( accessRights.Has( context.tenant.accessRights.rightTabAdminMonitorAll.right ) || !SolriVan.CompareID.DiffID( tenant.name, context.tenant.databaseName ) )
								tenants.Add( tenant );
					System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
					// JavaScriptSerializer throws when its output would exceed MaxJsonLength. This
					// raises the limit from the default 2097152 to 8388608 characters.
					serializer.MaxJsonLength *= 4;
					value = serializer.Serialize( tenants );
				}
				return true;
			}
			catch ( Exception exception )
			{
				return ierror.ExceptionError(context, exception);
			}
		}
	}
	/// <summary>
	/// Produces values about a customer contact. The contact is found through Block.GetCustomer,
	/// and search-result rows are preferred over loading the full contact where they already carry
	/// the field.
	/// </summary>
	public class Customer : IValue
	{
		static string nameValue = "Value";
		public bool IsValueMatch( System.Text.RegularExpressions.Match match )
		{
			return match.Groups[ "customerparam" ].Value.Length > 0;
		}
		/// <summary>
		/// Each parameter reads the cheapest available source. It uses the row data attached to
		/// contactSource when present, and calls LoadCustomer only when that is missing. A customer
		/// that cannot be loaded gives true with an empty or default value.
		/// </summary>
		public bool Value( FormMaker parent, Block block, System.Text.RegularExpressions.Match match, ref string value, IError ierror, Context caller )
		{
			Context context = new Context(caller, ref nameValue);
			try
			{
				// The source object is filled by GetCustomer from the match. It may hold a search
				// row, a message row, an interaction row, an email address or, after LoadCustomer,
				// the contact itself.
				Block.ContactSource contactSource = new Block.ContactSource( "value-customer" );
				if ( !block.GetCustomer( match, contactSource, ierror, context ) )
					return false;
				string customerparam = match.Groups[ "customerparam" ].Value;
				Contact callingAgent = block.GetLocal<Contact>( "callingAgent" );
				if ( SolriVan.Compare.Comp( customerparam, "id" ) )
				{
					string contactID = contactSource.GetCustomerID( );
					// A known customer ID is used directly. The contact is loaded only when the ID
					// is empty.
					if ( SolriVan.CompareID.NotEmpty( contactID ) )
						value = parent.EncodePlain( contactID );
					else
					{
						if ( !contactSource.LoadCustomer( block, ierror, context ) )
							return false;
						if ( contactSource.contact == null )
							return true;
						value = parent.EncodePlain( contactSource.contact.contactID );
					}
				}
				else if ( SolriVan.Compare.Comp( customerparam, "name" ) )
				{
					// The name is taken from the first non-null source in this order: interaction
					// search, message search, interaction list, contact search. The full contact
					// is the last resort.
					if ( contactSource.interactionSearch != null )
						value = parent.EncodePlain( contactSource.interactionSearch.customerName );
					else if ( contactSource.messageSearch != null )
						value = parent.EncodePlain( contactSource.messageSearch.customerName );
					else if ( contactSource.interactionList != null )
						value = parent.EncodePlain( contactSource.interactionList.customerName );
					else if ( contactSource.contactSearch != null )
						value = parent.EncodePlain( contactSource.contactSearch.name );
					else
					{
						if ( !contactSource.LoadCustomer( block, ierror, context ) )
							return false;
						if ( contactSource.contact == null )
							return true;
						SolriVan.Shared.Database.Connection connection = block.GetLocal<SolriVan.Shared.Database.Connection>("connection");;
						// ContactName writes the name into value, which is then encoded in place.
						if ( !contactSource.contact.ContactName( "User ", ref value, ierror, caller ) )
							return false;
						value = parent.EncodePlain( value );
					}
				}
				else if ( SolriVan.Compare.Comp( customerparam, "firstname" ) )
				{
					if ( !contactSource.LoadCustomer( block, ierror, context ) )
						return false;
					if ( contactSource.contact == null )
						return true;
					Tenant tenant = block.GetLocal<Tenant>( "tenant" );
					SolriVan.Shared.Database.Connection connection = block.GetLocal<SolriVan.Shared.Database.Connection>( "connection" );
					// The property definitions are refreshed through the connection before the
					// first-name definition is read from them. The same refresh precedes each
					// property lookup below.
					if ( !connection.CheckRefresh(ierror, context, tenant.contactPropertyDefinitions ) )
						return false;
					value = parent.EncodePlain( contactSource.contact.properties.FirstValue( tenant.contactPropertyDefinitions.propertyFirstName ) );
				}
				else if ( SolriVan.Compare.Comp( customerparam, "lastname" ) )
				{
					if ( !contactSource.LoadCustomer( block, ierror, context ) )
						return false;
					if ( contactSource.contact == null )
						return true;
					Tenant tenant = block.GetLocal<Tenant>( "tenant" );
					SolriVan.Shared.Database.Connection connection = block.GetLocal<SolriVan.Shared.Database.Connection>( "connection" );
					if ( !connection.CheckRefresh(ierror, context, tenant.contactPropertyDefinitions ) )
						return false;
					value = parent.EncodePlain( contactSource.contact.properties.FirstValue( tenant.contactPropertyDefinitions.propertyLastName ) );
				}
				else if ( SolriVan.Compare.Comp( customerparam, "company" ) )
				{
					// Company, phone and address come straight from a contact search row when one
					// exists. Otherwise they come from the loaded contact's first value for the
					// matching property definition.
					if ( contactSource.contactSearch != null )
						value = parent.EncodePlain( contactSource.contactSearch.company );
					else
					{
						if ( !contactSource.LoadCustomer( block, ierror, context ) )
							return false;
						if ( contactSource.contact == null )
							return true;
						Tenant tenant = block.GetLocal<Tenant>( "tenant" );
						SolriVan.Shared.Database.Connection connection = block.GetLocal<SolriVan.Shared.Database.Connection>( "connection" );
						if ( !connection.CheckRefresh(ierror, context, tenant.contactPropertyDefinitions ) )
							return false;
						value = parent.EncodePlain( contactSource.contact.properties.FirstValue( tenant.contactPropertyDefinitions.propertyCompany ) );
					}
				}
				else if ( SolriVan.Compare.Comp( customerparam, "phone" ) )
				{
					if ( contactSource.contactSearch != null )
						value = parent.EncodePlain( contactSource.contactSearch.phone );
					else
					{
						if ( !contactSource.LoadCustomer( block, ierror, context ) )
							return false;
						if ( contactSource.contact == null )
							return true;
						Tenant tenant = block.GetLocal<Tenant>( "tenant" );
						SolriVan.Shared.Database.Connection connection = block.GetLocal<SolriVan.Shared.Database.Connection>( "connection" );
						if ( !connection.CheckRefresh(ierror, context, tenant.contactPropertyDefinitions ) )
							return false;
						value = parent.EncodePlain( contactSource.contact.properties.FirstValue( tenant.contactPropertyDefinitions.propertyPhone ) );
					}
				}
				else if ( SolriVan.Compare.Comp( customerparam, "address" ) )
				{
					if ( contactSource.contactSearch != null )
						value = parent.EncodePlain( contactSource.contactSearch.address );
					else
					{
						if ( !contactSource.LoadCustomer( block, ierror, context ) )
							return false;
						if ( contactSource.contact == null )
							return true;
						Tenant tenant = block.GetLocal<Tenant>( "tenant" );
						SolriVan.Shared.Database.Connection connection = block.GetLocal<SolriVan.Shared.Database.Connection>( "connection" );
						if ( !connection.CheckRefresh(ierror, context, tenant.contactPropertyDefinitions ) )
							return false;
						value = parent.EncodePlain( contactSource.contact.properties.FirstValue( tenant.contactPropertyDefinitions.propertyAddress ) );
					}
				}
				else if ( SolriVan.Compare.Comp( customerparam, "email" ) )
				{
					// The email source order is interaction search, message search, interaction
					// list, contact search login, then an explicit email address. Only after these
					// does it load the contact.
					if ( contactSource.interactionSearch != null )
						value = parent.EncodePlain( contactSource.interactionSearch.customerEmail );
					else if ( contactSource.messageSearch != null )
						value = parent.EncodePlain( contactSource.messageSearch.fromAddress );
					else if ( contactSource.interactionList != null )
						value = parent.EncodePlain( contactSource.interactionList.fromAddress );
					else if ( contactSource.contactSearch != null )
						value = parent.EncodePlain( contactSource.contactSearch.login );
					else if ( contactSource.emailAddress != null )
						value = parent.EncodePlain( contactSource.emailAddress );
					else
					{
						if ( !contactSource.LoadCustomer( block, ierror, context ) )
							return false;
						if ( contactSource.contact == null )
							return true;
						// When the contact has no valid email address, any login name is used
						// instead. A contact with no logins leaves the value empty.
						if ( !contactSource.contact.GetValidEmailAddress( ref value ) )
						{
							// fall back to any valid login
							if ( contactSource.contact.logins.Count > 0 )
								value = contactSource.contact.logins.GetAny().name;
							else
								return true;
						}
						value = parent.EncodePlain( value );
					}
				}
				else if ( SolriVan.Compare.Comp( customerparam, "password" ) )
				{
					if ( contactSource.contact == null )
						return true;
					value = parent.EncodePlain( contactSource.contact.password );
				}
				else if ( SolriVan.Compare.Comp( customerparam, "membership" ) )
				{
					// The empty-array default is set before loading, so a missing contact still
					// yields a valid JSON array.
					value = parent.EncodeJson( "[]" );
					if ( !contactSource.LoadCustomer( block, ierror, context ) )
						return false;
					if ( contactSource.contact == null )
						return true;
					SolriVan.Shared.Database.Connection connection = block.GetLocal<SolriVan.Shared.Database.Connection>("connection");;
					if ( !contactSource.contact.LoadMembership( ierror, context ) )
						return false;
					// Membership is loaded on demand, and the contact's segment IDs are serialized
					// as a JSON array.
					value = parent.EncodeJson( new System.Web.Script.Serialization.JavaScriptSerializer().Serialize( contactSource.contact.segmentIDs.Items ) );
				}
				else if ( SolriVan.Compare.Comp( customerparam, "emailaddresses" ) )
				{
					value = "[]";
					if ( !contactSource.LoadCustomer( block, ierror, context ) )
						return false;
					if ( contactSource.contact == null )
						return true;
					System.Collections.Generic.List<string> emailAddresses = new System.Collections.Generic.List<string>( );
					// Only logins whose type matches "Email" under CompareID.DiffID are kept. The
					// list is sorted with the default string comparer before serialization, so
					// ["b@x", "a@x"] becomes ["a@x", "b@x"].
					foreach ( Contact.Login login in contactSource.contact.logins.Values )
						if ( !SolriVan.CompareID.DiffID( login.type, "Email" ) )
							emailAddresses.Add( login.name );
					emailAddresses.Sort();
					value = parent.EncodeJson( new System.Web.Script.Serialization.JavaScriptSerializer().Serialize( emailAddresses ) );
				}
				else if ( SolriVan.Compare.Comp( customerparam, "logins" ) )
				{
					value = "[]";
					if ( !contactSource.LoadCustomer( block, ierror, context ) )
						return false;
					if ( contactSource.contact == null )
						return true;
					System.Collections.Generic.List<SolriVan.Shared.iService.Objects.Properties.PropertyLogin> logins = new System.Collections.Generic.List<SolriVan.Shared.iService.Objects.Properties.PropertyLogin>();
					// Each login is reduced to its name and type so that only those two fields are
					// serialized.
					foreach (SolriVan.Shared.iService.Objects.Contact.Login login in contactSource.contact.logins.Values)
						logins.Add(new SolriVan.Shared.iService.Objects.Properties.PropertyLogin() { name = login.name, type = login.type });
					value = parent.EncodeJson(new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(logins));
				}
				else if ( SolriVan.Compare.Comp( customerparam, "myaccountproperties" ) )
				{
					Sample.StringSet accessibleSegmentIDs = block.MakeValue<Sample.StringSet>( "accessibleSegmentIDs" );
					System.Collections.Generic.List<SolriVan.Shared.iService.Objects.Properties.PropertyGroup> groups = new System.Collections.Generic.List<SolriVan.Shared.iService.Objects.Properties.PropertyGroup>();
					// My-account properties are collected for the segments the caller can access.
					// No contact is passed, so no particular customer's values are involved.
					if ( !SolriVan.Shared.iService.Objects.Properties.CollectProperties( new SolriVan.Shared.iService.Objects.Properties.FilterMyAccount( null ), accessibleSegmentIDs, null, groups, callingAgent, ierror, context ) )
						return false;
					value = parent.EncodeJson( new System.Web.Script.Serialization.JavaScriptSerializer().Serialize( groups ) );
				}
				else if ( SolriVan.Compare.Comp( customerparam, "custinfoproperties" ) )
				{
					Sample.StringSet accessibleSegmentIDs = block.MakeValue<Sample.StringSet>( "accessibleSegmentIDs" );
					System.Collections.Generic.List<SolriVan.Shared.iService.Objects.Properties.PropertyGroup> groups = new System.Collections.Generic.List<SolriVan.Shared.iService.Objects.Properties.PropertyGroup>( );
					if ( !SolriVan.Shared.iService.Objects.Properties.CollectProperties( new SolriVan.Shared.iService.Objects.Properties.FilterCustInfo(true), accessibleSegmentIDs, null, groups, callingAgent, ierror, context ) )
						return false;
					value = parent.EncodeJson( new System.Web.Script.Serialization.JavaScriptSerializer().Serialize( groups ) );
				}
				else if ( SolriVan.Compare.Comp( customerparam, "propertysummary" ) )
				{
					Sample.StringSet accessibleSegmentIDs = block.MakeValue<Sample.StringSet>( "accessibleSegmentIDs" );
					// The loaded contact is passed to CollectPropertySummary even when
					// LoadCustomer leaves it null. This branch has no null check.
					if ( !contactSource.LoadCustomer( block, ierror, context ) )
						return false;
					System.Collections.Generic.List<SolriVan.Shared.iService.Objects.Properties.SetProperty> set = new System.Collections.Generic.List<SolriVan.Shared.iService.Objects.Properties.SetProperty>( );
					if ( !SolriVan.Shared.iService.Objects.Properties.CollectPropertySummary( new SolriVan.Shared.iService.Objects.Properties.FilterCustInfo(true), accessibleSegmentIDs, contactSource.contact, set, callingAgent, ierror, context ) )
						return false;
					value = parent.EncodeJson( new System.Web.Script.Serialization.JavaScriptSerializer().Serialize( set ) );
				}
				else if ( SolriVan.Compare.Comp( customerparam, "subscriptions" ) )
				{
					// Defaults to an empty JSON object so a missing contact still gives parseable
					// output.
					value = "{}";
					if ( !contactSource.LoadCustomer( block, ierror, context ) )
						return false;
					if ( contactSource.contact == null )
						return true;
					Sample.StringSet accessibleSegmentIDs = block.MakeValue<Sample.StringSet>( "accessibleSegmentIDs" );
					SolriVan.Shared.iService.Objects.Contact.CustomerInfoGetSubscriptionsResult subscriptions = new Shared.iService.Objects.Contact.CustomerInfoGetSubscriptionsResult();
					// Subscriptions are limited to the segments the caller can access, and the
					// whole result object is serialized.
					if ( !contactSource.contact.GetCustInfoSubscriptions( accessibleSegmentIDs, ref subscriptions, ierror, context ) )
						return false;
					value = parent.EncodeJson( new System.Web.Script.Serialization.JavaScriptSerializer().Serialize( subscriptions ) );
				}
				return true;
			}
			catch ( Exception exception )
			{
				return ierror.ExceptionError(context, exception);
			}
		}
		/// <summary>
		/// Context label for GetLoggedIn.
		/// </summary>
		static string nameGetLoggedIn = "GetLoggedIn";
		/// <summary>
		/// Returns the logged-in result cached in the block under a null name. It computes the
		/// result only on first use and stores it there, so later calls in the same block reuse it.
		/// </summary>
		public bool GetLoggedIn(Block block, ref Contacts.LoginLoggedInResult loggedIn, IError ierror, Context caller)
		{
			Context context = new	 Context(caller, ref nameGetLoggedIn);
			try
			{
				loggedIn = block.GetLocal<Contacts.LoginLoggedInResult>(null);
				if (loggedIn == null)
				{
					if (!Contacts.LoginLoggedIn(block, ref loggedIn, ierror, caller))
						return false;
					// Storing the computed result is what lets the next call skip LoginLoggedIn.
					block.SetLocal<Contacts.LoginLoggedInResult>(null, loggedIn);
				}
				return true;
			}
			catch (Exception exception)
			{
				return ierror.ExceptionError(context, exception);
			}
		}
	}
}
