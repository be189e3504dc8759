/*
 * Resolves, for a tree of nested form blocks, which stored record each form element refers to, and
 * then loads that record. Each Block keeps its own variables in locals, and lookups walk from a
 * block through its parent links to the root, so the nearest value wins. Every GetX method reads
 * the "Pid" group of a regex match. When that group is present and permitted, the ID is stored on
 * the current block under a "pid" key suffixed with the source's group. Otherwise the chain is
 * searched for repeat keys, stored pid keys or search rows. The findings go into an XSource
 * object, whose LoadX method later fetches the object through the tenant's lookups.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using SolriVan;
using SolriVan.Shared.iService.Objects;


namespace SolriVan.Shared.iService.Objects.FormMaker
{
	/// <summary>
	/// A node in the block tree whose locals act as a scoped variable store. Only parent is
	/// followed by the methods in this class; children, childrenElse, match and the guid fields are
	/// kept on the node, but no method here reads them.
	/// </summary>
	public class Block
	{
		/// <summary>
		/// Null marks the root; SetGlobal and MakeGlobal climb until they reach the block whose
		/// parent is null.
		/// </summary>
		public Block parent;
		public Match match;
		public List<Block> children = new List<Block>();
		public List<Block> childrenElse = new List<Block>();
		public string guidBegin;
		public string guidElse;
		public string guidEnd;
		/// <summary>
		/// Each block owns its own store, created empty with the block. A value set here is visible
		/// to this block and its descendants through the parent walks, but never to the parent or
		/// to siblings.
		/// </summary>
		public Action.Arguments locals = new Action.Arguments();
		
		/// <summary>
		/// Only the upward link is set; this constructor does not add the new block to the parent's
		/// children list.
		/// </summary>
		public Block(Block parent) { this.parent = parent; }
		
		/// <summary>
		/// Example: root holds "x" = 1 and its child holds "x" = 2. Then
		/// child.GetLocal&lt;int&gt;("x") returns 2, root.GetLocal&lt;int&gt;("x") returns 1, and a
		/// grandchild with no "x" of its own returns 2.
		/// </summary>
		public T GetLocal<T>(string name)
		{
			// Searches this block first and then each parent in turn; the nearest block holding a
			// value for the name wins, and default(T) is returned when no block has one.
			for (Block block = this; block != null; block = block.parent)
			{
				// Presence is tested with HaveValue before the value is read, whereas
				// ReplaceLocal, MakeValue and MakeGlobal decide by whether the read value is null.
				if (block.locals.HaveValue<T>(name))
					return block.locals.GetValue<T>(name);
			}
			return default(T);
		}
		
		/// <summary>
		/// Same nearest-wins walk as the named overload, but HaveValue and GetValue are called with
		/// no name, so the lookup goes by the type T only.
		/// </summary>
		public T GetLocal<T>()
		{
			for (Block block = this; block != null; block = block.parent)
			{
				if (block.locals.HaveValue<T>())
					return block.locals.GetValue<T>();
			}
			return default(T);
		}
		
		/// <summary>
		/// Updates the value in the nearest block that already holds one, so the change is seen by
		/// every block sharing that ancestor; if none holds it, the value is set locally instead.
		/// </summary>
		public void ReplaceLocal<T>(string name, T value)
		{
			// Example: root holds "n" = "a" and a child calls ReplaceLocal("n", "b"). The walk
			// finds the root's entry, the root now holds "b", and the child gets no entry of its
			// own.
			for (Block block = this; block != null; block = block.parent)
			{
				// A value that exists but is null counts as absent here, so a null stored in an
				// ancestor is not replaced in place and the new value lands in this block.
				if (block.locals.GetValue<T>(name) != null)
				{
					block.locals.ReplaceValue<T>(name, value);
					return;
				}
			}
			// Falling back to SetLocal puts the value on this block, not on the root, so it is
			// seen only here and in descendants.
			SetLocal<T>(name, value);
		}
		
		/// <summary>
		/// Writes only to this block's store. An ancestor holding the same name is shadowed for
		/// this block and its descendants but keeps its own value.
		/// </summary>
		public void SetLocal<T>(string name, T value)
		{
			this.locals.ReplaceValue<T>(name, value);
		}
		
		/// <summary>
		/// Removes the name from this block and every ancestor, but not from sibling or child
		/// blocks.
		/// </summary>
		public void RemoveGlobal<T>(string name)
		{
			// Removing at every level matters: deleting only the nearest entry would let the next
			// GetLocal find an ancestor's copy under the same name.
			for (Block block = this; block != null; block = block.parent)
				block.locals.Remove<T>(name);
		}
		
		/// <summary>
		/// Stores on the root block so every block in the tree sees the value unless a nearer block
		/// shadows it.
		/// </summary>
		public void SetGlobal<T>(string name, T value)
		{
			// Climbs the parent links. For a grandchild the loop moves to the child, then to the
			// root, and stops there because the root's parent is null.
			Block block = this;
			while (block.parent != null)
				block = block.parent;
			block.SetLocal<T>(name, value);
		}
		
		/// <summary>
		/// Returns the nearest existing value; otherwise creates one and stores it on this block
		/// only, so siblings each get their own instance.
		/// </summary>
		public T MakeValue<T>(string name) where T : class, new()
		{
			// A stored null counts as absent here, so a new instance is created and stored on this
			// block even when an ancestor holds a null under the name.
			for (Block block = this; block != null; block = block.parent)
			{
				T t = block.locals.GetValue<T>(name);
				if (t != null)
					return t;
			}
			// The class, new() constraint allows a fresh T to be built. Storing it before
			// returning means the next MakeValue call from this block or a descendant finds the
			// same instance instead of building another.
			T t2 = new T();
			SetLocal<T>(name, t2);
			return t2;
		}
		
		/// <summary>
		/// Like MakeValue(name), matching by type alone; a new instance is stored without a name.
		/// </summary>
		public T MakeValue<T>() where T : class, new()
		{
			// The null name reaches both the walk and SetLocal, so finding and storing use the
			// same key.
			return MakeValue<T>(null);
		}
		
		/// <summary>
		/// Like MakeValue, but a newly created instance goes on the root so all blocks share it.
		/// </summary>
		public T MakeGlobal<T>(string name) where T : class, new()
		{
			// Same nearest-wins search as MakeValue; only the place where a new instance is stored
			// differs.
			for (Block block = this; block != null; block = block.parent)
			{
				T t = block.locals.GetValue<T>(name);
				if (t != null)
					return t;
			}
			T t2 = new T();
			// SetGlobal puts the new instance on the root. Later MakeGlobal or GetLocal calls from
			// any block in the tree therefore find it, unless a nearer block holds a non-null
			// value under the name.
			SetGlobal<T>(name, t2);
			return t2;
		}
		
		
		/// <summary>
		/// Each method pairs a static name like this one with a Context built from the caller at
		/// entry. Every exception inside is passed to ierror.ExceptionError with that context, and
		/// its result becomes the method's return value.
		/// </summary>
		private static string nameGetCustomer = typeof(Block).FullName + ".GetCustomer";
		/// <summary>
		/// Fills source with the first customer reference it finds. It also returns true when
		/// nothing is found; false comes only from a failed interaction lookup or from an exception
		/// reported through ierror.
		/// </summary>
		public bool GetCustomer(Match match, ContactSource source, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameGetCustomer);
			try
			{
				// An absent match and an empty "Pid" group are treated the same: both fall through
				// to the block chain.
				string pidID = match != null ? match.Groups["Pid"].Value : "";
				// MakeValue creates an empty rights list on this block when no block holds one, so
				// Has then fails and a "Pid" is ignored.
				AccessRights.Right.List accessRights = MakeValue<AccessRights.Right.List>("accessRights");
				// A "Pid" is honoured only with the customer-info right; without it, the call
				// falls back to walking the block chain as if no "Pid" were given.
				if (pidID.Length > 0 && accessRights.Has(context.tenant.accessRights.rightTabTopCustomerInfo.right))
				{
					// The raw "Pid" text is passed with this block to ArticleList.ParameterString,
					// and its output replaces pidID before validation.
					ArticleList.ParameterString(pidID, this, out pidID);
					// An ID that fails validation becomes empty rather than null, so it still
					// stops later block walks at the stored key.
					if (!IntStringID.Validate(pidID)) pidID = "";
					// Only a calling agent may direct the source to an arbitrary contact; the ID is
					// then also stored, so a later GetCustomer without a "Pid" finds it through the
					// "pidContactID" key. For other callers nothing is stored.
					Contact callingAgent = GetLocal<Contact>("callingAgent");
					// A contact counts as an agent only when agentInfo is set; a contact without
					// it stored under "callingAgent" is treated as no caller at all.
					if (callingAgent != null && callingAgent.agentInfo != null)
					{
						source.contactID = pidID;
						// The key carries the source's group, so elements with different groups
						// keep separate IDs; for example, group "2" stores under "pidContactID2".
						SetLocal<string>("pidContactID" + source.group, pidID);
					}
				}
				else for (Block block = this; block != null; block = block.parent)
				{
					// The email address is overwritten on every block visited, so after the walk
					// it reflects the block where the walk stopped, or the root if nothing was
					// found.
					source.emailAddress = block.locals.GetValue<string>("customerEmail");
					// Each visited block assigns its own lookup results, usually null, to every
					// field it checks before the break. The fields checked ahead of the hit
					// therefore end up holding that final block's nulls, and the hit field holds
					// the value found.
					source.contactID = block.locals.GetValue<string>("customerID");
					if (source.contactID != null) break;
					// A "pidContactID" key stored by an earlier GetCustomer with the same group is
					// found here; an empty string stored for an invalid "Pid" also stops the walk.
					source.contactID = block.locals.GetValue<string>("pidContactID" + source.group);
					if (source.contactID != null) break;
					// These row lookups pass a null name, so no key name is involved. Each row
					// type has its own customer ID field, which GetCustomerID or LoadCustomer
					// reads later.
					source.interactionSearch = block.locals.GetValue<InteractionSearch.Row>(null);
					if (source.interactionSearch != null) break;
					source.messageSearch = block.locals.GetValue<MessageSearch.MessageSearchResultList>(null);
					if (source.messageSearch != null) break;
					source.interactionList = block.locals.GetValue<MessageSearch.InteractionList>(null);
					if (source.interactionList != null) break;
					source.contactSearch = block.locals.GetValue<SolriVan.Shared.iService.Objects.ContactSearch.SearchResults.Row>(null);
					if (source.contactSearch != null) break;
					source.agentList = block.locals.GetValue<Agents.AgentsList>(null);
					if (source.agentList != null) break;
					// A whole Contact stored as "customer" goes straight into source.contact, and
					// LoadCustomer then returns without a lookup.
					source.contact = block.locals.GetValue<Contact>("customer");
					if (source.contact != null) break;
					// As a last resort the customer is taken from an interaction stored by
					// GetInteraction; a failed lookup aborts the whole call, while an interaction
					// without a customer lets the walk continue upward.
					string interactionID = block.locals.GetValue<string>("pidInteractionIDvalue-interaction");
					if (interactionID != null)
					{
						Interaction interaction = null;
						// A failing lookup returns false at once and leaves source with whatever
						// fields the blocks visited so far assigned.
						if (!context.tenant.interactions.LookForInteraction(interactionID, ref interaction, ierror, context))
							return false;
						if (interaction != null && interaction.Customer != null)
						{
							source.contactID = interaction.Customer.contactID;
							break;
						}
					}
				}
				// Reaching here counts as success whether or not anything was found; callers tell
				// a miss from a hit by the fields left in source.
				return true;
			}
			catch (Exception exc) { return ierror.ExceptionError(context, exc); }
		}
		
		
		/// <summary>
		/// Collects where a customer reference came from. GetCustomer fills the reference fields,
		/// and GetCustomerID, GetAgentID and LoadCustomer each read them in their own order.
		/// </summary>
		public class ContactSource
		{
			/// <summary>
			/// Appended to key names such as "pidContactID", so elements with different groups do
			/// not see each other's stored IDs.
			/// </summary>
			public string group;
			public string contactID;
			public InteractionSearch.Row interactionSearch;
			public MessageSearch.MessageSearchResultList messageSearch;
			public MessageSearch.InteractionList interactionList;
			public SolriVan.Shared.iService.Objects.ContactSearch.SearchResults.Row contactSearch;
			public Agents.AgentsList agentList;
			/// <summary>
			/// Set only by GetCustomer's walk; no member of this class reads it.
			/// </summary>
			public string emailAddress;
			/// <summary>
			/// Once this is set, LoadCustomer returns at once without a lookup.
			/// </summary>
			public Contact contact;
			
			/// <summary>
			/// A non-empty contactID wins; an empty one falls through to the search rows, which are
			/// checked in a fixed order.
			/// </summary>
			public string GetCustomerID()
			{
				if (CompareID.NotEmpty(contactID)) return contactID;
				if (interactionSearch != null) return interactionSearch.customerID;
				if (messageSearch != null) return messageSearch.customerID;
				if (interactionList != null) return interactionList.customerID;
				if (contactSearch != null) return contactSearch.contactID;
				return null;
			}
			
			/// <summary>
			/// Agent IDs can come only from contactSearch or agentList; the interaction and message
			/// rows that GetCustomerID uses are ignored here. A non-empty contactID still wins.
			/// </summary>
			public string GetAgentID()
			{
				if (CompareID.NotEmpty(contactID)) return contactID;
				if (contactSearch != null) return contactSearch.contactID;
				if (agentList != null) return agentList.contactID;
				return null;
			}
			
			/// <summary>
			/// The group is fixed at construction, and GetCustomer uses it to build key names.
			/// </summary>
			public ContactSource(string group) { this.group = group; }
			
			
			private static string nameLoadCustomer = typeof(Block).FullName + ".ContactSource.LoadCustomer";
			/// <summary>
			/// Loads the contact once; an already set contact short-circuits. Unlike GetCustomerID,
			/// a non-null but empty contactID is still used for the lookup here.
			/// </summary>
			public bool LoadCustomer(Block block, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameLoadCustomer);
				try
				{
					// Makes LoadCustomer safe to call repeatedly: a contact found earlier, or one
					// taken from the "customer" key, is kept.
					if (contact != null) return true;
					string cID = null;
					// Includes agentList, which GetCustomerID skips, so a source holding only an
					// agent row loads that agent's contact.
					if      (contactID         != null) cID = contactID;
					else if (interactionSearch != null) cID = interactionSearch.customerID;
					else if (messageSearch     != null) cID = messageSearch.customerID;
					else if (interactionList   != null) cID = interactionList.customerID;
					else if (contactSearch     != null) cID = contactSearch.contactID;
					else if (agentList         != null) cID = agentList.contactID;
					// Nothing to load is success, not an error; callers must check contact for
					// null.
					if (cID == null) return true;
					// LookForContact writes its result into contact through ref; only its bool
					// return decides failure.
					if (!context.tenant.contacts.LookForContact(cID, ref contact, ierror, context))
						return false;
					return true;
				}
				catch (Exception exc) { return ierror.ExceptionError(context, exc); }
			}
		}
		
		
		private static string nameGetInteraction = typeof(Block).FullName + ".GetInteraction";
		/// <summary>
		/// Resolves the interaction an element shows. A "Pid" is checked for access and may be
		/// redirected to the parent or thread; without one, the block chain supplies an ID, a row
		/// or a preview interaction. Misses return true; false comes only from a failed lookup, a
		/// failed access check or an exception.
		/// </summary>
		public bool GetInteraction(Match match, InteractionSource source, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameGetInteraction);
			try
			{
				string pidID = match != null ? match.Groups["Pid"].Value : "";
				if (pidID.Length > 0)
				{
					// parse
					int dot = pidID.IndexOf('.');
					// A "Pid" of the form "<id>.parentID" or "<id>.threadID" asks for the parent
					// or thread root of that interaction rather than the interaction itself; any
					// other suffix is dropped and only the part before the dot is kept.
					string parentThreadID = null;
					// Only the first dot splits. "123.parentID" gives pidID "123" and a parent
					// request, "123.foo" gives pidID "123" with no redirect, and "1.2.threadID"
					// gives pidID "1" while the suffix "2.threadID" matches neither name and is
					// dropped.
					if (dot != -1)
					{
						parentThreadID = pidID.Substring(dot + 1);
						pidID = pidID.Substring(0, dot);
						if (CompareID.DiffID(parentThreadID, "parentID")
						 && CompareID.DiffID(parentThreadID, "threadID"))
							parentThreadID = null;
					}
					
					// check access
					ArticleList.ParameterString(pidID, this, out pidID);
					// An ID that fails validation still goes to the lookup, as an empty string.
					if (!IntStringID.Validate(pidID)) pidID = "";
					Interaction interaction = null;
					// The interaction is fetched before any access check so that CheckAccess
					// judges this specific record rather than a bare ID.
					if (!context.tenant.interactions.LookForInteraction(pidID, ref interaction, ierror, context))
						return false;
					// An unknown ID is not an error: the call succeeds and the source stays empty.
					if (interaction == null)
						return true;
					// Fetched before the access check because the message-queue branch below needs
					// it; MakeValue creates an empty list on this block if none exists yet.
					AccessRights.Right.List accessRights = MakeValue<AccessRights.Right.List>("accessRights");
					// accessLevel is passed by ref and enters with the source's current value,
					// which is Customer for a new source; the check may change it.
					if (!CheckAccess.ToInteraction(this, interaction, ref source.accessLevel, ierror, context))
						return false;
					
					// store
					if (source.accessLevel != CheckAccess.AccessLevel.Customer)
					{
						// The parent or thread is looked up only after access to the named
						// interaction has been checked, and access is then checked again on the
						// redirected interaction, because the caller's rights to one do not imply
						// rights to the other.
						if (CompareID.NotEmpty(parentThreadID))
						{
							// Picks the redirect target from the first interaction's fields; the
							// lookup below then replaces interaction through ref.
							pidID =   CompareID.SameID(parentThreadID, "parentID")
							        ? interaction.parentID
							        : CompareID.SameID(parentThreadID, "threadID")
							        ? interaction.threadID
							        : "";
							// An empty pidID here, from a row with no parent or thread, goes to
							// the lookup as is; a null interaction then ends the call as success.
							if (!context.tenant.interactions.LookForInteraction(pidID, ref interaction, ierror, context))
								return false;
							if (interaction == null)
								return true;
							if (!CheckAccess.ToInteraction(this, interaction, ref source.accessLevel, ierror, context))
								return false;
							// A customer-level result on the redirected interaction ends the call
							// with nothing stored, even though the first interaction was
							// accessible.
							if (source.accessLevel == CheckAccess.AccessLevel.Customer)
								return true;
						}
						// Only non-customer access stores the ID, so that nested blocks calling
						// GetInteraction without a "Pid" reuse it through the walk.
						SetLocal<string>("pidInteractionID" + source.group, pidID);
						source.interactionID = pidID;
					}
					else if (accessRights.Has(context.tenant.accessRights.rightTabTopMessageQueue.right))
					{
						// Customer-level callers holding the message-queue right still get an ID,
						// including a parent or thread redirect. The ID goes only into
						// interactionIDOnly; nothing is stored on the block and no second access
						// check runs.
						if (CompareID.NotEmpty(parentThreadID))
						{
							pidID =   CompareID.SameID(parentThreadID, "parentID")
							        ? interaction.parentID
							        : CompareID.SameID(parentThreadID, "threadID")
							        ? interaction.threadID
							        : "";
							if (!context.tenant.interactions.LookForInteraction(pidID, ref interaction, ierror, context))
								return false;
							if (interaction == null)
								return true;
						}
						source.interactionIDOnly = pidID;
					}
					// A customer-level caller without the message-queue right ends here with no ID
					// set; only accessLevel reflects the check.
					return true;
				}
				
				// With no "Pid", the nearest block wins, and within one block the checks run in
				// the order below; the first non-null value stops the walk, so reordering changes
				// which record a form shows.
				for (Block block = this; block != null; block = block.parent)
				{
					// A stored "pidInteractionID" for this group takes precedence over every row
					// in the same block.
					source.interactionID = block.locals.GetValue<string>("pidInteractionID" + source.group);
					if (source.interactionID != null) break;
					source.article = block.locals.GetValue<Interaction>("article");
					if (source.article != null) break;
					
					// dynamic answers
					source.interactionSearch = block.locals.GetValue<InteractionSearch.Row>(null);
					if (source.interactionSearch != null) break;
					// This line and the one above both read an InteractionSearch.Row. The nameless
					// lookup runs first, so a block holding both yields the nameless row.
					source.superviseChat = block.locals.GetValue<InteractionSearch.Row>("repeatSuperviseChat");
					if (source.superviseChat != null) break;
					source.messageSearch = block.locals.GetValue<MessageSearch.MessageSearchResultList>(null);
					if (source.messageSearch != null) break;
					source.interactionList = block.locals.GetValue<MessageSearch.InteractionList>(null);
					if (source.interactionList != null) break;
					// History rows are the only source of a parent ID; see GetParentID.
					source.historyRow = block.locals.GetValue<InteractionHistory.Row>(null);
					if (source.historyRow != null) break;
					
					// preview answers
					source.interaction = block.locals.GetValue<Interaction>("answer");
					// Preview interactions go into source.interaction directly with Agent access
					// and no CheckAccess call. LoadInteraction then finds no ID source and keeps
					// this interaction.
					if (source.interaction != null)
					{
						source.accessLevel = CheckAccess.AccessLevel.Agent;
						break;
					}
					
					source.interaction = block.locals.GetValue<Interaction>("question");
					if (source.interaction != null)
					{
						source.accessLevel = CheckAccess.AccessLevel.Agent;
						break;
					}
				}
				// A walk that finds nothing still succeeds, leaving the checked fields null.
				return true;
			}
			catch (Exception exc) { return ierror.ExceptionError(context, exc); }
		}
		
		
		/// <summary>
		/// Holds whatever GetInteraction, GetQuestion or GetAnswer found. The accessors below read
		/// display values straight from the rows without loading anything; LoadInteraction fetches
		/// the full record.
		/// </summary>
		public class InteractionSource
		{
			public string group;
			public string interactionID;
			/// <summary>
			/// Set only by the message-queue branch of GetInteraction.
			/// </summary>
			public string interactionIDOnly;
			public Interaction article;
			public InteractionSearch.Row interactionSearch;
			/// <summary>
			/// Holds the row found under "repeatSuperviseChat". It has the same type as
			/// interactionSearch, but most accessors check it second.
			/// </summary>
			public InteractionSearch.Row superviseChat;
			public MessageSearch.MessageSearchResultList messageSearch;
			public MessageSearch.InteractionList interactionList;
			public InteractionHistory.Row historyRow;
			public Interaction interaction;
			/// <summary>
			/// Starts at Customer and is changed only by CheckAccess or by the question, answer and
			/// preview paths, which set Agent.
			/// </summary>
			public CheckAccess.AccessLevel accessLevel = CheckAccess.AccessLevel.Customer;
			
			public InteractionSource(string group) { this.group = group; }
			
			
			private static string nameLoadInteraction = typeof(Block).FullName + ".InteractionSource.LoadInteraction";
			/// <summary>
			/// Resolves an ID from the first set source, loads the interaction and sets accessLevel
			/// from CheckAccess; accessLevel keeps its previous value when nothing is found.
			/// </summary>
			public bool LoadInteraction(Block block, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameLoadInteraction);
				try
				{
					string iid = null;
					// Neither interactionIDOnly nor an already set interaction counts as an ID
					// source. Unlike the other loaders, there is no early return when interaction
					// is already set, so a present ID source replaces it through ref.
					if      (interactionID     != null) iid = interactionID;
					else if (article           != null) iid = article.interactionID;
					else if (interactionSearch != null) iid = interactionSearch.interactionID;
					else if (superviseChat     != null) iid = superviseChat.interactionID;
					else if (messageSearch     != null) iid = messageSearch.interactionID;
					else if (interactionList   != null) iid = interactionList.id;
					else if (historyRow        != null) iid = historyRow.interactionID;
					// No source means success, with interaction and accessLevel untouched.
					if (iid == null) return true;
					if (!context.tenant.interactions.LookForInteraction(iid, ref interaction, ierror, context))
						return false;
					// When the interaction is not found, the access check is skipped and
					// accessLevel stays as it was.
					if (interaction != null && !CheckAccess.ToInteraction(block, interaction, ref accessLevel, ierror, context))
						return false;
					return true;
				}
				catch (Exception exc) { return ierror.ExceptionError(context, exc); }
			}
			
			/// <summary>
			/// interactionIDOnly is reported here but is not used by LoadInteraction, so an ID may
			/// be shown without the record being loaded.
			/// </summary>
			public string GetInteractionID()
			{
				// Every accessor below picks the first non-null field in its own fixed order, and
				// the orders differ. GetInteraction's walk normally leaves one row set, so the
				// order matters only when a caller has set several.
				if      (interactionID        != null) return interactionID;
				else if (article              != null) return article.interactionID;
				else if (interactionIDOnly    != null) return interactionIDOnly;
				else if (interactionSearch    != null) return interactionSearch.interactionID;
				else if (superviseChat        != null) return superviseChat.interactionID;
				else if (messageSearch        != null) return messageSearch.interactionID;
				else if (interactionList      != null) return interactionList.id;
				else if (historyRow           != null) return historyRow.interactionID;
				else                                   return null;
			}
			
			/// <summary>
			/// Only history rows carry a parent ID.
			/// </summary>
			public string GetParentID()
			{
				if      (historyRow != null) return historyRow.parentID;
				else                         return null;
			}
			
			/// <summary>
			/// History rows call the field threadRootID; the other rows use threadID.
			/// </summary>
			public string GetThreadID()
			{
				if      (historyRow           != null) return historyRow.threadRootID;
				else if (superviseChat        != null) return superviseChat.threadID;
				else if (interactionSearch    != null) return interactionSearch.threadID;
				else if (interactionList      != null) return interactionList.threadID;
				else                                   return null;
			}
			
			/// <summary>
			/// Type names come from message rows, while GetTypeID uses search and history rows, so
			/// a source may have one without the other.
			/// </summary>
			public string GetTypeName()
			{
				if      (interactionList != null) return interactionList.type;
				else if (messageSearch   != null) return messageSearch.type;
				else                              return null;
			}
			
			public string GetTypeID()
			{
				if      (interactionSearch != null) return interactionSearch.typeID;
				else if (superviseChat     != null) return superviseChat.typeID;
				else if (historyRow        != null) return historyRow.typeID;
				else                                return null;
			}
			
			/// <summary>
			/// The search and history rows expose tags through Items; the two message row kinds
			/// pass their tags through String.NotNull instead.
			/// </summary>
			public string[] GetTags()
			{
				if      (interactionSearch != null) return interactionSearch.tags.Items;
				else if (superviseChat     != null) return superviseChat.tags.Items;
				else if (historyRow        != null) return historyRow.tags.Items;
				else if (messageSearch     != null) return String.NotNull(messageSearch.tags);
				else if (interactionList   != null) return String.NotNull(interactionList.tags);
				else                                return null;
			}
			
			/// <summary>
			/// Status names and status IDs come from disjoint sets of rows, as with types.
			/// </summary>
			public string GetStatusName()
			{
				if      (messageSearch != null) return messageSearch.status;
				else if (interactionList != null) return interactionList.status;
				else                         return null;
			}
			
			public string GetStatusID()
			{
				if      (interactionSearch != null) return interactionSearch.statusID;
				else if (superviseChat     != null) return superviseChat.statusID;
				else if (historyRow        != null) return historyRow.statusID;
				else                                return null;
			}
			
			/// <summary>
			/// Search rows supply the customer email as the from-address; message rows supply their
			/// own fromAddress.
			/// </summary>
			public string GetFromAddress()
			{
				if      (interactionSearch != null) return interactionSearch.customerEmail;
				else if (superviseChat     != null) return superviseChat.customerEmail;
				else if (messageSearch     != null) return messageSearch.fromAddress;
				else if (interactionList   != null) return interactionList.fromAddress;
				else                                return null;
			}
			
			/// <summary>
			/// History rows need a computed date from timestamp, resolution time and type; a failed
			/// computation returns null with the error recorded.
			/// </summary>
			public DateTime? GetDate(IError ierror, Context context)
			{
				// Rows with a ready date return it directly; only history rows go through
				// MessageSearch.GetInteractionDate.
				if      (interactionSearch != null) return interactionSearch.timeStamp;
				else if (superviseChat     != null) return superviseChat.timeStamp;
				else if (messageSearch     != null) return messageSearch.date;
				else if (interactionList   != null) return interactionList.date;
				else if (historyRow        != null)
				{
					DateTime date = default(DateTime);
					if (!MessageSearch.GetInteractionDate(historyRow.timeStamp, historyRow.resolvedTime, historyRow.typeID, ref date, ierror, context))
						return default(DateTime?);
					return date;
				}
				else                               return default(DateTime?);
			}
			
			/// <summary>
			/// Unlike GetDate, a history row gives its raw timeStamp here, with no computation and
			/// no error path.
			/// </summary>
			public DateTime? GetDateCreate()
			{
				if      (interactionSearch != null) return interactionSearch.timeStamp;
				else if (superviseChat     != null) return superviseChat.timeStamp;
				else if (messageSearch     != null) return messageSearch.date;
				else if (interactionList   != null) return interactionList.date;
				else if (historyRow        != null) return historyRow.timeStamp;
				else                               return default(DateTime?);
			}
			
			/// <summary>
			/// Resolve times exist only on search and history rows; message rows give null.
			/// </summary>
			public DateTime? GetDateResolve()
			{
				if      (interactionSearch != null) return interactionSearch.resolvedTime;
				else if (superviseChat     != null) return superviseChat.resolvedTime;
				else if (historyRow        != null) return historyRow.resolvedTime;
				else                               return default(DateTime?);
			}
			
			public DateTime? GetDateAnswer()
			{
				if      (interactionSearch != null) return interactionSearch.receivedTime;
				else if (superviseChat     != null) return superviseChat.receivedTime;
				else                               return default(DateTime?);
			}
			
			/// <summary>
			/// Covers history rows, which GetCustomerName below does not.
			/// </summary>
			public string GetCustomerID()
			{
				if      (interactionSearch != null) return interactionSearch.customerID;
				else if (superviseChat     != null) return superviseChat.customerID;
				else if (messageSearch     != null) return messageSearch.customerID;
				else if (interactionList   != null) return interactionList.customerID;
				else if (historyRow        != null) return historyRow.customerID;
				else                                return null;
			}
			
			public string GetCustomerName()
			{
				if      (interactionSearch != null) return interactionSearch.customerName;
				else if (superviseChat     != null) return superviseChat.customerName;
				else if (messageSearch     != null) return messageSearch.customerName;
				else if (interactionList   != null) return interactionList.customerName;
				else                                return null;
			}
			
			public string GetTopicID()
			{
				if      (interactionSearch != null) return interactionSearch.topicID;
				else if (superviseChat     != null) return superviseChat.topicID;
				else if (messageSearch     != null) return messageSearch.topicID;
				else if (interactionList   != null) return interactionList.topicID;
				else                                return null;
			}
			
			public string GetTopicName()
			{
				if      (interactionSearch != null) return interactionSearch.topicName;
				else if (superviseChat     != null) return superviseChat.topicName;
				else if (messageSearch     != null) return messageSearch.topicName;
				else if (interactionList   != null) return interactionList.topicName;
				else                                return null;
			}
			
			/// <summary>
			/// Neither history rows nor message search rows supply a segment ID here.
			/// </summary>
			public string GetSegmentID()
			{
				if      (interactionSearch != null) return interactionSearch.segmentID;
				else if (superviseChat     != null) return superviseChat.segmentID;
				else if (interactionList   != null) return interactionList.segmentID;
				else                                return null;
			}
			
			/// <summary>
			/// interactionList is checked before messageSearch here, the reverse of most accessors.
			/// </summary>
			public string GetSubject()
			{
				if      (interactionSearch != null) return interactionSearch.subject;
				else if (superviseChat     != null) return superviseChat.subject;
				else if (interactionList   != null) return interactionList.subject;
				else if (messageSearch     != null) return messageSearch.subject;
				else if (historyRow        != null) return historyRow.subject;
				else                                return null;
			}
			
			/// <summary>
			/// Ratings and view counts come only from message search rows.
			/// </summary>
			public float? GetRating()
			{
				if      (messageSearch     != null) return messageSearch.rating;
				else                                return default(float?);
			}
			
			public int? GetViewCount()
			{
				if      (messageSearch     != null) return messageSearch.viewCount;
				else                                return default(int?);
			}
			
			/// <summary>
			/// Message rows call these fields agentName and agentID; each value goes through
			/// String.NotNull.
			/// </summary>
			public string GetOperatorName()
			{
				if      (interactionSearch != null) return String.NotNull(interactionSearch.operatorName);
				else if (superviseChat     != null) return String.NotNull(superviseChat.operatorName);
				else if (messageSearch     != null) return String.NotNull(messageSearch.agentName);
				else                                return null;
			}
			
			public string GetAssignedToID()
			{
				if      (interactionSearch != null) return String.NotNull(interactionSearch.assignedToID);
				else if (superviseChat     != null) return String.NotNull(superviseChat.assignedToID);
				else if (messageSearch     != null) return String.NotNull(messageSearch.agentID);
				else                                return null;
			}
			
			public string GetResolvedByID()
			{
				if      (interactionSearch != null) return String.NotNull(interactionSearch.resolvedByID);
				else if (superviseChat     != null) return String.NotNull(superviseChat.resolvedByID);
				else                                return null;
			}
			
			/// <summary>
			/// interactionList comes first here, then messageSearch, and the search row only after
			/// both.
			/// </summary>
			public List<Properties.SetProperty> GetProperties()
			{
				if      (interactionList   != null) return interactionList.properties;
				else if (messageSearch     != null) return messageSearch.properties;
				else if (interactionSearch != null) return interactionSearch.properties;
				else if (historyRow        != null) return historyRow.properties;
				else                                return null;
			}
		}
		
		
		private static string nameGetQuestion = typeof(Block).FullName + ".GetQuestion";
		/// <summary>
		/// Takes the preview question with agent access; the match is not used.
		/// </summary>
		public bool GetQuestion(Match match, InteractionSource source, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameGetQuestion);
			try
			{
				// The nearest "question" in the chain wins. Only interactionID is set, not
				// interaction, so LoadInteraction will fetch it and run CheckAccess starting from
				// Agent.
				Interaction interaction = GetLocal<Interaction>("question");
				if (interaction != null)
				{
					source.interactionID = interaction.interactionID;
					source.accessLevel = CheckAccess.AccessLevel.Agent;
				}
				// With no question in any block, the source is left as it was and the call still
				// succeeds.
				return true;
			}
			catch (Exception exc) { return ierror.ExceptionError(context, exc); }
		}
		
		
		private static string nameGetAnswer = typeof(Block).FullName + ".GetAnswer";
		/// <summary>
		/// Takes the preview answer with agent access; the match is not used.
		/// </summary>
		public bool GetAnswer(Match match, InteractionSource source, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameGetAnswer);
			try
			{
				// Same as GetQuestion, using the "answer" key.
				Interaction interaction = GetLocal<Interaction>("answer");
				if (interaction != null)
				{
					source.interactionID = interaction.interactionID;
					source.accessLevel = CheckAccess.AccessLevel.Agent;
				}
				return true;
			}
			catch (Exception exc) { return ierror.ExceptionError(context, exc); }
		}
		
		
		private static string nameGetTopic = typeof(Block).FullName + ".GetTopic";
		/// <summary>
		/// A "Pid" topic ID is stored for every caller, with no agent or rights check.
		/// </summary>
		public bool GetTopic(Match match, TopicSource topic, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameGetTopic);
			try
			{
				string pidID = match != null ? match.Groups["Pid"].Value : "";
				if (pidID.Length > 0)
				{
					ArticleList.ParameterString(pidID, this, out pidID);
					if (!IntStringID.Validate(pidID)) pidID = "";
					// The ID, even an empty one from failed validation, is stored for nested
					// blocks under "pidTopicID" plus the group.
					SetLocal<string>("pidTopicID" + topic.group, pidID);
					topic.topicID = pidID;
				}
				else for (Block block = this; block != null; block = block.parent)
				{
					// A Topic object found by type fills topic as well as topicID, so LoadTopic
					// returns without a lookup.
					topic.topic = block.locals.GetValue<Topic>(null);
					if (topic.topic != null) { topic.topicID = topic.topic.topicID; break; }
					topic.topicID = block.locals.GetValue<string>("pidTopicID" + topic.group);
					if (topic.topicID != null) break;
					// After the pid key, a repeating element's "repeatTopicID" is tried; each row
					// that follows contributes its own topicID field.
					topic.topicID = block.locals.GetValue<string>("repeatTopicID");
					if (topic.topicID != null) break;
					topic.interactionSearch = block.locals.GetValue<InteractionSearch.Row>(null);
					if (topic.interactionSearch != null) { topic.topicID = topic.interactionSearch.topicID; break; }
					topic.superviseChat = block.locals.GetValue<InteractionSearch.Row>("repeatSuperviseChat");
					if (topic.superviseChat != null) { topic.topicID = topic.superviseChat.topicID; break; }
					topic.messageSearch = block.locals.GetValue<MessageSearch.MessageSearchResultList>(null);
					if (topic.messageSearch != null) { topic.topicID = topic.messageSearch.topicID; break; }
					topic.interactionList = block.locals.GetValue<MessageSearch.InteractionList>(null);
					if (topic.interactionList != null) { topic.topicID = topic.interactionList.topicID; break; }
					// The last three kinds are checked only after every interaction and message
					// row.
					topic.findAnswerTopic = block.locals.GetValue<FindAnswers.FindAnswersTopicList>(null);
					if (topic.findAnswerTopic != null) { topic.topicID = topic.findAnswerTopic.topicID; break; }
					topic.adminTopic = block.locals.GetValue<Topics.TopicsList>(null);
					if (topic.adminTopic != null) { topic.topicID = topic.adminTopic.topicID; break; }
					topic.superviseTopic = block.locals.GetValue<MessageQueueSupervise.List>(null);
					if (topic.superviseTopic != null) { topic.topicID = topic.superviseTopic.topicID; break; }
				}
				return true;
			}
			catch (Exception exc) { return ierror.ExceptionError(context, exc); }
		}
		
		
		/// <summary>
		/// Fields are filled by GetTopic; LoadTopic turns them into topic, and GetTopicID reads an
		/// ID without loading.
		/// </summary>
		public class TopicSource
		{
			public string group;
			public string topicID;
			public FindAnswers.FindAnswersTopicList findAnswerTopic;
			public Topics.TopicsList adminTopic;
			public MessageQueueSupervise.List superviseTopic;
			public InteractionSearch.Row interactionSearch;
			public InteractionSearch.Row superviseChat;
			public MessageSearch.MessageSearchResultList messageSearch;
			public MessageSearch.InteractionList interactionList;
			public Topic topic;
			
			public TopicSource(string group) { this.group = group; }
			
			
			private static string nameLoadTopic = typeof(Block).FullName + ".TopicSource.LoadTopic";
			/// <summary>
			/// The source order here differs from GetTopicID: superviseTopic is tried last for
			/// loading but fourth for the ID.
			/// </summary>
			public bool LoadTopic(Block block, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameLoadTopic);
				try
				{
					// A topic found directly by GetTopic, or loaded earlier, short-circuits the
					// lookup.
					if (topic != null) return true;
					string tID = null;
					if      (topicID           != null) tID = topicID;
					else if (findAnswerTopic   != null) tID = findAnswerTopic.topicID;
					else if (adminTopic        != null) tID = adminTopic.topicID;
					else if (interactionSearch != null) tID = interactionSearch.topicID;
					else if (superviseChat     != null) tID = superviseChat.topicID;
					else if (messageSearch     != null) tID = messageSearch.topicID;
					else if (interactionList   != null) tID = interactionList.topicID;
					else if (superviseTopic    != null) tID = superviseTopic.topicID;
					if (tID == null) return true;
					// The loaded Topic is written to topic through ref, so later LoadTopic calls
					// return early.
					if (!context.tenant.topics.LookForTopic(tID, ref topic, ierror, context))
						return false;
					return true;
				}
				catch (Exception exc) { return ierror.ExceptionError(context, exc); }
			}
			
			public string GetTopicID()
			{
				if      (topicID           != null) return topicID;
				else if (findAnswerTopic   != null) return findAnswerTopic.topicID;
				else if (adminTopic        != null) return adminTopic.topicID;
				else if (superviseTopic    != null) return superviseTopic.topicID;
				else if (interactionSearch != null) return interactionSearch.topicID;
				else if (superviseChat     != null) return superviseChat.topicID;
				else if (messageSearch     != null) return messageSearch.topicID;
				else if (interactionList   != null) return interactionList.topicID;
				else                               return null;
			}
		}
		

		private static string nameGetForm = typeof(Block).FullName + ".GetForm";
		/// <summary>
		/// A "Pid" form ID is stored for nested blocks without an agent or rights check. Without
		/// one, the walk prefers repeat IDs and form service results over stored pid keys.
		/// </summary>
		public bool GetForm(Match match, FormSource form, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameGetForm);
			try
			{
				string pidID = match != null ? match.Groups["Pid"].Value : "";
				if (pidID.Length > 0)
				{
					// Form IDs are not validated with IntStringID, unlike the other kinds, and no
					// access check applies.
					ArticleList.ParameterString(pidID, this, out pidID);
					SetLocal<string>("pidFormID" + form.group, pidID);
					form.formID = pidID;
				}
				else for (Block block = this; block != null; block = block.parent)
				{
					// A repeat form ID outranks a stored "pidFormID" within the same block.
					form.formID = block.locals.GetValue<string>("repeatFormID");
					if (form.formID != null) break;
					// A FormsGetByIDResult found by type supplies its formID and is kept in
					// serviceResult.
					form.serviceResult = block.locals.GetValue<Forms.FormsGetByIDResult>(null);
					if (form.serviceResult != null) { form.formID = form.serviceResult.formID; break; }
					form.formID = block.locals.GetValue<string>("pidFormID" + form.group);
					if (form.formID != null) break;
				}
				return true;
			}
			catch (Exception exc) { return ierror.ExceptionError(context, exc); }
		}
		
		
		/// <summary>
		/// LoadForm prefers formID over serviceResult when both are set.
		/// </summary>
		public class FormSource
		{
			public string group;
			public string formID;
			public Forms.FormsGetByIDResult serviceResult;
			public Form form;
			
			public FormSource(string group) { this.group = group; }
			
			
			private static string nameLoadForm = typeof(Block).FullName + ".FormSource.LoadForm";
			public bool LoadForm(Block block, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameLoadForm);
				try
				{
					if (form != null) return true;
					string fID = null;
					if      (formID        != null) fID = formID;
					else if (serviceResult != null) fID = serviceResult.formID;
					// No ID means success with form left null.
					if (fID == null) return true;
					// The extra true argument is passed to LookForForm on every load.
					if (!context.tenant.forms.LookForForm(fID, true, ref form, ierror, context))
						return false;
					return true;
				}
				catch (Exception exc) { return ierror.ExceptionError(context, exc); }
			}
		}

		
		private static string nameGetWebsite = typeof(Block).FullName + ".GetWebsite";
		/// <summary>
		/// A "Pid" website needs an agent caller and the admin-websites right. Failing either, the
		/// ID is neither used nor stored, and unlike GetCustomer the walk is not tried instead.
		/// </summary>
		public bool GetWebsite(Match match, WebsiteSource website, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameGetWebsite);
			try
			{
				string pidID = match != null ? match.Groups["Pid"].Value : "";
				if (pidID.Length > 0)
				{
					ArticleList.ParameterString(pidID, this, out pidID);
					if (!IntStringID.Validate(pidID)) pidID = "";
					Contact callingAgent = GetLocal<Contact>("callingAgent");
					AccessRights.Right.List accessRights = MakeValue<AccessRights.Right.List>("accessRights");
					// The admin-websites right and an agent caller are both needed before the ID
					// is used or stored.
					if (callingAgent != null && callingAgent.agentInfo != null && accessRights.Has(context.tenant.accessRights.rightTabAdminWebsites.right))
					{
						website.websiteID = pidID;
						SetLocal<string>("pidWebsiteID" + website.group, pidID);
					}
				}
				else for (Block block = this; block != null; block = block.parent)
				{
					website.websiteID = block.locals.GetValue<string>("repeatWebsiteID");
					if (website.websiteID != null) break;
					// A plain "websiteID" key sits between the repeat key and the stored pid key.
					website.websiteID = block.locals.GetValue<string>("websiteID");
					if (website.websiteID != null) break;
					website.websiteID = block.locals.GetValue<string>("pidWebsiteID" + website.group);
					if (website.websiteID != null) break;
				}
				return true;
			}
			catch (Exception exc) { return ierror.ExceptionError(context, exc); }
		}
		
		
		/// <summary>
		/// websiteID comes from GetWebsite; website is filled by LoadWebsite.
		/// </summary>
		public class WebsiteSource
		{
			public string group;
			public string websiteID;
			public Website website;
			
			public WebsiteSource(string group) { this.group = group; }
			
			
			private static string nameLoadWebsite = typeof(Block).FullName + ".WebsiteSource.LoadWebsite";
			public bool LoadWebsite(Block block, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameLoadWebsite);
				try
				{
					// An already loaded website is kept, so repeated calls do one lookup.
					if (website != null) return true;
					string wID = null;
					if (websiteID != null) wID = websiteID;
					if (wID == null) return true;
					if (!context.tenant.websites.LookForWebsite(wID, ref website, ierror, context))
						return false;
					return true;
				}
				catch (Exception exc) { return ierror.ExceptionError(context, exc); }
			}
		}
		
		
		private static string nameGetInteractionProperty = typeof(Block).FullName + ".GetInteractionProperty";
		/// <summary>
		/// Same shape as GetWebsite, gated by the admin interaction-properties right and keyed
		/// "pidIntPropertyID".
		/// </summary>
		public bool GetInteractionProperty(Match match, InteractionPropertySource property, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameGetInteractionProperty);
			try
			{
				string pidID = match != null ? match.Groups["Pid"].Value : "";
				if (pidID.Length > 0)
				{
					ArticleList.ParameterString(pidID, this, out pidID);
					if (!IntStringID.Validate(pidID)) pidID = "";
					Contact callingAgent = GetLocal<Contact>("callingAgent");
					AccessRights.Right.List accessRights = MakeValue<AccessRights.Right.List>("accessRights");
					if (callingAgent != null && callingAgent.agentInfo != null && accessRights.Has(context.tenant.accessRights.rightTabAdminInteractionProperties.right))
					{
						property.propertyID = pidID;
						SetLocal<string>("pidIntPropertyID" + property.group, pidID);
					}
				}
				else for (Block block = this; block != null; block = block.parent)
				{
					// The repeat key outranks the stored pid key within one block.
					property.propertyID = block.locals.GetValue<string>("repeatIntPropertyID");
					if (property.propertyID != null) break;
					property.propertyID = block.locals.GetValue<string>("pidIntPropertyID" + property.group);
					if (property.propertyID != null) break;
				}
				return true;
			}
			catch (Exception exc) { return ierror.ExceptionError(context, exc); }
		}
		
		
		public class InteractionPropertySource
		{
			public string group;
			public string propertyID;
			public InteractionPropertyDefinition property;
			
			public InteractionPropertySource(string group) { this.group = group; }
			
			
			private static string nameLoadInteractionProperty = typeof(Block).FullName + ".InteractionPropertySource.LoadInteractionProperty";
			/// <summary>
			/// Unlike most loaders, this one reads from the tenant's cached definition list instead
			/// of calling a LookFor method.
			/// </summary>
			public bool LoadInteractionProperty(Block block, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameLoadInteractionProperty);
				try
				{
					if (property != null) return true;
					string pID = null;
					if (propertyID != null) pID = propertyID;
					if (pID == null) return true;
					// The definition list is refreshed before reading by ID, and the found
					// definition is refreshed again; a missing definition is success with property
					// left null.
					if (!context.connection.CheckRefresh(ierror, context, context.tenant.interactionPropertyDefinitions))
						return false;
					// Get reads the list refreshed just above; the second refresh below runs only
					// for a definition that was found.
					property = context.tenant.interactionPropertyDefinitions.definitionsByID.Get(pID);
					if (property == null) return true;
					if (!context.connection.CheckRefresh(ierror, context, property))
						return false;
					return true;
				}
				catch (Exception exc) { return ierror.ExceptionError(context, exc); }
			}
		}
		
		
		private static string nameGetContactProperty = typeof(Block).FullName + ".GetContactProperty";
		/// <summary>
		/// Mirrors GetInteractionProperty, with the admin contact-properties right and
		/// "pidContactPropertyID" keys.
		/// </summary>
		public bool GetContactProperty(Match match, ContactPropertySource property, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameGetContactProperty);
			try
			{
				string pidID = match != null ? match.Groups["Pid"].Value : "";
				if (pidID.Length > 0)
				{
					ArticleList.ParameterString(pidID, this, out pidID);
					if (!IntStringID.Validate(pidID)) pidID = "";
					Contact callingAgent = GetLocal<Contact>("callingAgent");
					AccessRights.Right.List accessRights = MakeValue<AccessRights.Right.List>("accessRights");
					if (callingAgent != null && callingAgent.agentInfo != null && accessRights.Has(context.tenant.accessRights.rightTabAdminContactProperties.right))
					{
						property.propertyID = pidID;
						SetLocal<string>("pidContactPropertyID" + property.group, pidID);
					}
				}
				else for (Block block = this; block != null; block = block.parent)
				{
					property.propertyID = block.locals.GetValue<string>("repeatContactPropertyID");
					if (property.propertyID != null) break;
					property.propertyID = block.locals.GetValue<string>("pidContactPropertyID" + property.group);
					if (property.propertyID != null) break;
				}
				return true;
			}
			catch (Exception exc) { return ierror.ExceptionError(context, exc); }
		}
		
		
		public class ContactPropertySource
		{
			public string group;
			public string propertyID;
			public ContactPropertyDefinition property;
			
			public ContactPropertySource(string group) { this.group = group; }
			
			
			private static string nameLoadContactProperty = typeof(Block).FullName + ".ContactPropertySource.LoadContactProperty";
			/// <summary>
			/// Mirrors LoadInteractionProperty against the tenant's contact property definitions:
			/// refresh the list, read by ID, then refresh the found definition.
			/// </summary>
			public bool LoadContactProperty(Block block, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameLoadContactProperty);
				try
				{
					if (property != null) return true;
					string pID = null;
					if (propertyID != null) pID = propertyID;
					if (pID == null) return true;
					if (!context.connection.CheckRefresh(ierror, context, context.tenant.contactPropertyDefinitions))
						return false;
					property = context.tenant.contactPropertyDefinitions.definitionsByID.Get(pID);
					if (property == null) return true;
					if (!context.connection.CheckRefresh(ierror, context, property))
						return false;
					return true;
				}
				catch (Exception exc) { return ierror.ExceptionError(context, exc); }
			}
		}
		
		
		private static string nameGetUsertype = typeof(Block).FullName + ".GetUsertype";
		/// <summary>
		/// Gated by the admin user-types right; the result goes to usertypeID for LoadUsertype.
		/// </summary>
		public bool GetUsertype(Match match, UsertypeSource source, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameGetUsertype);
			try
			{
				string pidID = match != null ? match.Groups["Pid"].Value : "";
				if (pidID.Length > 0)
				{
					ArticleList.ParameterString(pidID, this, out pidID);
					if (!IntStringID.Validate(pidID)) pidID = "";
					Contact callingAgent = GetLocal<Contact>("callingAgent");
					AccessRights.Right.List accessRights = MakeValue<AccessRights.Right.List>("accessRights");
					if (callingAgent != null && callingAgent.agentInfo != null && accessRights.Has(context.tenant.accessRights.rightTabAdminUserTypes.right))
					{
						source.usertypeID = pidID;
						SetLocal<string>("pidUsertypeID" + source.group, pidID);
					}
				}
				else for (Block block = this; block != null; block = block.parent)
				{
					source.usertypeID = block.locals.GetValue<string>("repeatUsertypeID");
					if (source.usertypeID != null) break;
					source.usertypeID = block.locals.GetValue<string>("pidUsertypeID" + source.group);
					if (source.usertypeID != null) break;
				}
				return true;
			}
			catch (Exception exc) { return ierror.ExceptionError(context, exc); }
		}
		
		
		public class UsertypeSource
		{
			public string group;
			public string usertypeID;
			public ContactType usertype;
			
			public UsertypeSource(string group) { this.group = group; }
			
			
			private static string nameLoadUsertype = typeof(Block).FullName + ".UsertypeSource.LoadUsertype";
			/// <summary>
			/// Loads the contact type through tenant.contactTypes, skipping the lookup when one is
			/// already set or no ID is present.
			/// </summary>
			public bool LoadUsertype(Block block, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameLoadUsertype);
				try
				{
					if (usertype != null) return true;
					string uID = null;
					if (usertypeID != null) uID = usertypeID;
					if (uID == null) return true;
					if (!context.tenant.contactTypes.LookForContactType(uID, ref usertype, ierror, context))
						return false;
					return true;
				}
				catch (Exception exc) { return ierror.ExceptionError(context, exc); }
			}
		}
		
		
		private static string nameGetList = typeof(Block).FullName + ".GetList";
		/// <summary>
		/// Gated by the admin lists right and stored under "pidListID".
		/// </summary>
		public bool GetList(Match match, ListSource source, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameGetList);
			try
			{
				string pidID = match != null ? match.Groups["Pid"].Value : "";
				if (pidID.Length > 0)
				{
					ArticleList.ParameterString(pidID, this, out pidID);
					if (!IntStringID.Validate(pidID)) pidID = "";
					Contact callingAgent = GetLocal<Contact>("callingAgent");
					AccessRights.Right.List accessRights = MakeValue<AccessRights.Right.List>("accessRights");
					if (callingAgent != null && callingAgent.agentInfo != null && accessRights.Has(context.tenant.accessRights.rightTabAdminLists.right))
					{
						source.listID = pidID;
						SetLocal<string>("pidListID" + source.group, pidID);
					}
				}
				else for (Block block = this; block != null; block = block.parent)
				{
					source.listID = block.locals.GetValue<string>("repeatListID");
					if (source.listID != null) break;
					source.listID = block.locals.GetValue<string>("pidListID" + source.group);
					if (source.listID != null) break;
				}
				return true;
			}
			catch (Exception exc) { return ierror.ExceptionError(context, exc); }
		}
		
		
		public class ListSource
		{
			public string group;
			public string listID;
			/// <summary>
			/// Lists load as AdditionalDetail objects through tenant.lists.
			/// </summary>
			public AdditionalDetail list;
			
			public ListSource(string group) { this.group = group; }
			
			
			private static string nameLoadList = typeof(Block).FullName + ".ListSource.LoadList";
			public bool LoadList(Block block, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameLoadList);
				try
				{
					if (list != null) return true;
					string lID = null;
					if (listID != null) lID = listID;
					if (lID == null) return true;
					if (!context.tenant.lists.LookForList(lID, ref list, ierror, context))
						return false;
					return true;
				}
				catch (Exception exc) { return ierror.ExceptionError(context, exc); }
			}
		}
		
		
		private static string nameGetSkill = typeof(Block).FullName + ".GetSkill";
		/// <summary>
		/// Skills are gated by the admin-tools right rather than by a skills-specific one.
		/// </summary>
		public bool GetSkill(Match match, SkillSource source, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameGetSkill);
			try
			{
				string pidID = match != null ? match.Groups["Pid"].Value : "";
				if (pidID.Length > 0)
				{
					ArticleList.ParameterString(pidID, this, out pidID);
					if (!IntStringID.Validate(pidID)) pidID = "";
					Contact callingAgent = GetLocal<Contact>("callingAgent");
					AccessRights.Right.List accessRights = MakeValue<AccessRights.Right.List>("accessRights");
					if (callingAgent != null && callingAgent.agentInfo != null && accessRights.Has(context.tenant.accessRights.rightTabTopAdminTools.right))
					{
						source.skillID = pidID;
						SetLocal<string>("pidSkillID" + source.group, pidID);
					}
				}
				else for (Block block = this; block != null; block = block.parent)
				{
					source.skillID = block.locals.GetValue<string>("repeatSkillID");
					if (source.skillID != null) break;
					source.skillID = block.locals.GetValue<string>("pidSkillID" + source.group);
					if (source.skillID != null) break;
				}
				return true;
			}
			catch (Exception exc) { return ierror.ExceptionError(context, exc); }
		}
		
		
		public class SkillSource
		{
			public string group;
			public string repeatSkillID;
			public string skillID;
			public Skill skill;
			
			public SkillSource(string group) { this.group = group; }
			
			
			private static string nameLoadSkill = typeof(Block).FullName + ".SkillSource.LoadSkill";
			public bool LoadSkill(Block block, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameLoadSkill);
				try
				{
					if (skill != null) return true;
					string sID = null;
					// repeatSkillID is checked first but is never assigned in this file; only
					// skillID is filled by GetSkill.
					if      (repeatSkillID != null) sID = repeatSkillID;
					else if (skillID       != null) sID = skillID;
					if (sID == null) return true;
					// Same order as the property loaders: refresh the skill list, read by ID, then
					// refresh the found skill.
					if (!context.connection.CheckRefresh(ierror, context, context.tenant.skills))
						return false;
					skill = context.tenant.skills.skillsByID.Get(sID);
					if (skill != null && !context.connection.CheckRefresh(ierror, context, skill))
						return false;
					return true;
				}
				catch (Exception exc) { return ierror.ExceptionError(context, exc); }
			}
		}
		
		
		private static string nameGetStock = typeof(Block).FullName + ".GetStock";
		/// <summary>
		/// Stock IDs are stored for any caller; read permission is decided separately by
		/// StockSource.CanRead.
		/// </summary>
		public bool GetStock(Match match, StockSource stock, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameGetStock);
			try
			{
				string pidID = match != null ? match.Groups["Pid"].Value : "";
				if (pidID.Length > 0)
				{
					ArticleList.ParameterString(pidID, this, out pidID);
					if (!IntStringID.Validate(pidID)) pidID = "";
					SetLocal<string>("pidStockID" + stock.group, pidID);
					stock.stockID = pidID;
				}
				else for (Block block = this; block != null; block = block.parent)
				{
					// The repeat key for stock responses holds the ID as a string, under
					// "repeatStockResponse".
					stock.stockID = block.locals.GetValue<string>("repeatStockResponse");
					if (stock.stockID != null) break;
					stock.stockID = block.locals.GetValue<string>("pidStockID" + stock.group);
					if (stock.stockID != null) break;
				}
				return true;
			}
			catch (Exception exc) { return ierror.ExceptionError(context, exc); }
		}
		
		
		public class StockSource
		{
			public string group;
			public string stockID;
			public SolriVan.Shared.iService.Objects.StockResponse stock;
			
			public StockSource(string group) { this.group = group; }
			
			
			private static string nameCanRead = typeof(Block).FullName + ".StockSource.CanRead";
			/// <summary>
			/// A caller may read a stock response when it lies in one of the agent's accessible
			/// segments, or when the caller owns it, or when the caller holds the admin-agents
			/// right. Example: ownerID "7" and callingAgent.contactID "7" gives canRead true
			/// without any segment.
			/// </summary>
			public bool CanRead(Block block, ref bool canRead, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameCanRead);
				try
				{
					string segmentID = null;
					// Both lookups run before any rule is checked, and either one failing returns
					// false with canRead unchanged.
					if (!context.tenant.stockResponses.GetStockResponseSegmentID(stockID, ref segmentID, ierror, context))
						return false;
					string ownerID = null;
					if (!context.tenant.stockResponses.GetStockResponseOwnerID(stockID, ref ownerID, ierror, context))
						return false;
					Contact callingAgent = block.GetLocal<Contact>("callingAgent");
					AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
					// MakeValue creates an empty set on this block when none exists, so a missing
					// set denies segment-based access.
					Sample.StringSet accessibleSegmentIDs = block.MakeValue<Sample.StringSet>("accessibleSegmentIDs");
					// Example: segmentID "5" listed in accessibleSegmentIDs, with an agent caller,
					// gives true. The same segment with a caller lacking agentInfo and an empty
					// ownerID fails both clauses and gives false.
					if (    (   CompareID.NotEmpty(segmentID)
					        && callingAgent != null && callingAgent.agentInfo != null
					        && accessibleSegmentIDs.Has(segmentID))
					     || (   CompareID.NotEmpty(ownerID)
					        && (   callingAgent != null && CompareID.SameID(callingAgent.contactID, ownerID)
					            || accessRights.Has(context.tenant.accessRights.rightTabAdminAgents.right))))
						canRead = true;
					else
						canRead = false;
					return true;
				}
				catch (Exception exc) { return ierror.ExceptionError(context, exc); }
			}
			
			
			private static string nameLoadStock = typeof(Block).FullName + ".StockSource.LoadStock";
			/// <summary>
			/// LoadStock does not call CanRead, so loading a stock response implies no read
			/// decision.
			/// </summary>
			public bool LoadStock(Block block, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameLoadStock);
				try
				{
					if (stock != null) return true;
					string sID = null;
					if (stockID != null) sID = stockID;
					if (sID == null) return true;
					if (!context.tenant.stockResponses.LookForStockResponse(sID, ref stock, ierror, context))
						return false;
					return true;
				}
				catch (Exception exc) { return ierror.ExceptionError(context, exc); }
			}
		}
		
		
		private static string nameGetSegment = typeof(Block).FullName + ".GetSegment";
		/// <summary>
		/// Segment IDs are stored for any caller, with no agent or rights check.
		/// </summary>
		public bool GetSegment(Match match, SegmentSource segment, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameGetSegment);
			try
			{
				string pidID = match != null ? match.Groups["Pid"].Value : "";
				if (pidID.Length > 0)
				{
					ArticleList.ParameterString(pidID, this, out pidID);
					if (!IntStringID.Validate(pidID)) pidID = "";
					SetLocal<string>("pidSegmentID" + segment.group, pidID);
					segment.segmentID = pidID;
				}
				else for (Block block = this; block != null; block = block.parent)
				{
					// For segments and the kinds below, an explicit "pid" key outranks the repeat
					// key within the same block, the reverse of forms, websites and lists.
					segment.segmentID = block.locals.GetValue<string>("pidSegmentID" + segment.group);
					if (segment.segmentID != null) break;
					// A repeat hit is copied into segmentID but also kept in repeatSegmentID.
					segment.repeatSegmentID = block.locals.GetValue<string>("repeatSegmentID");
					if (segment.repeatSegmentID != null) { segment.segmentID = segment.repeatSegmentID; break; }
				}
				return true;
			}
			catch (Exception exc) { return ierror.ExceptionError(context, exc); }
		}
		
		
		public class SegmentSource
		{
			public string group;
			public string segmentID;
			public string repeatSegmentID;
			public Segment segment;
			
			public SegmentSource(string group) { this.group = group; }
			
			/// <summary>
			/// Empty IDs are treated as absent, so an invalid "Pid" that became "" falls through to
			/// the repeat ID.
			/// </summary>
			public string GetSegmentID()
			{
				if      (CompareID.NotEmpty(segmentID))       return segmentID;
				else if (CompareID.NotEmpty(repeatSegmentID)) return repeatSegmentID;
				else                                          return null;
			}
			
			private static string nameLoadSegment = typeof(Block).FullName + ".SegmentSource.LoadSegment";
			public bool LoadSegment(Block block, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameLoadSegment);
				try
				{
					if (segment != null) return true;
					string sID = null;
					// Loading tests for null, not emptiness, so an empty segmentID is still passed
					// to the lookup and shadows repeatSegmentID.
					if      (segmentID       != null) sID = segmentID;
					else if (repeatSegmentID != null) sID = repeatSegmentID;
					if (sID == null) return true;
					if (!context.tenant.segments.LookForSegment(sID, ref segment, ierror, context))
						return false;
					return true;
				}
				catch (Exception exc) { return ierror.ExceptionError(context, exc); }
			}
		}
		
		
		private static string nameGetServicelevel = typeof(Block).FullName + ".GetServicelevel";
		/// <summary>
		/// Same pattern as GetSegment, except that the repeat slot holds a ServiceLevel object.
		/// </summary>
		public bool GetServicelevel(Match match, ServicelevelSource servicelevel, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameGetServicelevel);
			try
			{
				string pidID = match != null ? match.Groups["Pid"].Value : "";
				if (pidID.Length > 0)
				{
					ArticleList.ParameterString(pidID, this, out pidID);
					if (!IntStringID.Validate(pidID)) pidID = "";
					SetLocal<string>("pidServicelevelID" + servicelevel.group, pidID);
					servicelevel.servicelevelID = pidID;
				}
				else for (Block block = this; block != null; block = block.parent)
				{
					servicelevel.servicelevelID = block.locals.GetValue<string>("pidServicelevelID" + servicelevel.group);
					if (servicelevel.servicelevelID != null) break;
					servicelevel.repeatServicelevel = block.locals.GetValue<ServiceLevel>("repeatServicelevel");
					// The repeat slot holds a whole ServiceLevel object, and its ID is copied into
					// servicelevelID.
					if (servicelevel.repeatServicelevel != null) { servicelevel.servicelevelID = servicelevel.repeatServicelevel.serviceLevelID; break; }
				}
				return true;
			}
			catch (Exception exc) { return ierror.ExceptionError(context, exc); }
		}
		
		
		public class ServicelevelSource
		{
			public string group;
			public string servicelevelID;
			/// <summary>
			/// Filled only by GetServicelevel's walk, with the whole repeat object.
			/// </summary>
			public ServiceLevel repeatServicelevel;
			public ServiceLevel servicelevel;
			
			public ServicelevelSource(string group) { this.group = group; }
			
			
			private static string nameLoadServicelevel = typeof(Block).FullName + ".ServicelevelSource.LoadServicelevel";
			public bool LoadServicelevel(Block block, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameLoadServicelevel);
				try
				{
					if (servicelevel != null) return true;
					string sID = null;
					// A repeatServicelevel object is not reused as the result; its ID is looked up
					// again like any other.
					if      (servicelevelID     != null) sID = servicelevelID;
					else if (repeatServicelevel != null) sID = repeatServicelevel.serviceLevelID;
					if (sID == null) return true;
					if (!context.tenant.serviceLevels.LookForServicelevel(sID, ref servicelevel, ierror, context))
						return false;
					return true;
				}
				catch (Exception exc) { return ierror.ExceptionError(context, exc); }
			}
		}
		
		
		private static string nameGetDepartment = typeof(Block).FullName + ".GetDepartment";
		/// <summary>
		/// Same pattern as GetSegment, for departments.
		/// </summary>
		public bool GetDepartment(Match match, DepartmentSource department, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameGetDepartment);
			try
			{
				string pidID = match != null ? match.Groups["Pid"].Value : "";
				if (pidID.Length > 0)
				{
					ArticleList.ParameterString(pidID, this, out pidID);
					if (!IntStringID.Validate(pidID)) pidID = "";
					SetLocal<string>("pidDepartmentID" + department.group, pidID);
					department.departmentID = pidID;
				}
				else for (Block block = this; block != null; block = block.parent)
				{
					department.departmentID = block.locals.GetValue<string>("pidDepartmentID" + department.group);
					if (department.departmentID != null) break;
					department.repeatDepartmentID = block.locals.GetValue<string>("repeatDepartmentID");
					if (department.repeatDepartmentID != null) { department.departmentID = department.repeatDepartmentID; break; }
				}
				return true;
			}
			catch (Exception exc) { return ierror.ExceptionError(context, exc); }
		}
		
		
		public class DepartmentSource
		{
			public string group;
			public string departmentID;
			public string repeatDepartmentID;
			public Department department;
			
			public DepartmentSource(string group) { this.group = group; }
			
			/// <summary>
			/// Empty IDs count as absent, so an invalid "Pid" stored as "" yields the repeat ID or
			/// null.
			/// </summary>
			public string GetDepartmentID()
			{
				if      (CompareID.NotEmpty(departmentID))       return departmentID;
				else if (CompareID.NotEmpty(repeatDepartmentID)) return repeatDepartmentID;
				else                                             return null;
			}
			
			private static string nameLoadDepartment = typeof(Block).FullName + ".DepartmentSource.LoadDepartment";
			public bool LoadDepartment(Block block, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameLoadDepartment);
				try
				{
					if (department != null) return true;
					string dID = null;
					// Null tests, as in LoadSegment, so an empty departmentID shadows
					// repeatDepartmentID.
					if      (departmentID       != null) dID = departmentID;
					else if (repeatDepartmentID != null) dID = repeatDepartmentID;
					if (dID == null) return true;
					if (!context.tenant.departments.LookForDepartment(dID, ref department, ierror, context))
						return false;
					return true;
				}
				catch (Exception exc) { return ierror.ExceptionError(context, exc); }
			}
		}
		
		
		private static string nameGetMasslist = typeof(Block).FullName + ".GetMasslist";
		/// <summary>
		/// Rights are checked before the "Pid" is parsed; a set "Pid" without the mailings-lists
		/// right falls through to the walk.
		/// </summary>
		public bool GetMasslist(Match match, MasslistSource masslist, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameGetMasslist);
			try
			{
				string pidID = match != null ? match.Groups["Pid"].Value : "";
				AccessRights.Right.List accessRights = MakeValue<AccessRights.Right.List>("accessRights");
				// Mailing items need the matching mailings right to honour a "Pid"; without it the
				// call uses the block chain like a missing "Pid".
				if (pidID.Length > 0 && accessRights.Has(context.tenant.accessRights.rightTabMailingsLists.right))
				{
					ArticleList.ParameterString(pidID, this, out pidID);
					if (!IntStringID.Validate(pidID)) pidID = "";
					Contact callingAgent = GetLocal<Contact>("callingAgent");
					// Even with the right, only a calling agent gets the ID, and only then is it
					// stored for nested blocks.
					if (callingAgent != null && callingAgent.agentInfo != null)
					{
						masslist.masslistID = pidID;
						SetLocal<string>("pidMasslistID" + masslist.group, pidID);
					}
				}
				else for (Block block = this; block != null; block = block.parent)
				{
					masslist.masslistID = block.locals.GetValue<string>("pidMasslistID" + masslist.group);
					if (masslist.masslistID != null) break;
					masslist.repeatMasslistID = block.locals.GetValue<string>("repeatMasslistID");
					if (masslist.repeatMasslistID != null) { masslist.masslistID = masslist.repeatMasslistID; break; }
				}
				return true;
			}
			catch (Exception exc) { return ierror.ExceptionError(context, exc); }
		}
		
		
		public class MasslistSource
		{
			public string group;
			public string masslistID;
			public string repeatMasslistID;
			public MassMailingList masslist;
			
			public MasslistSource(string group) { this.group = group; }
			
			
			public string GetID()
			{
				if      (CompareID.NotEmpty(masslistID))       return masslistID;
				else if (CompareID.NotEmpty(repeatMasslistID)) return repeatMasslistID;
				else                                           return null;
			}
			
			private static string nameLoadMasslist = typeof(Block).FullName + ".MasslistSource.LoadMasslist";
			public bool LoadMasslist(Block block, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameLoadMasslist);
				try
				{
					if (masslist != null) return true;
					string mID = null;
					// Null tests, unlike GetID's emptiness tests, let an empty masslistID reach
					// the lookup.
					if      (masslistID       != null) mID = masslistID;
					else if (repeatMasslistID != null) mID = repeatMasslistID;
					if (mID == null) return true;
					if (!context.tenant.massMailing.LookForMassList(mID, ref masslist, ierror, context))
						return false;
					return true;
				}
				catch (Exception exc) { return ierror.ExceptionError(context, exc); }
			}
		}
		
		
		private static string nameGetMassmessage = typeof(Block).FullName + ".GetMassmessage";
		/// <summary>
		/// Same as GetMasslist, with the mailings-messages right and "pidMassmessageID" keys.
		/// </summary>
		public bool GetMassmessage(Match match, MassmessageSource massmessage, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameGetMassmessage);
			try
			{
				string pidID = match != null ? match.Groups["Pid"].Value : "";
				AccessRights.Right.List accessRights = MakeValue<AccessRights.Right.List>("accessRights");
				if (pidID.Length > 0 && accessRights.Has(context.tenant.accessRights.rightTabMailingsMessages.right))
				{
					ArticleList.ParameterString(pidID, this, out pidID);
					if (!IntStringID.Validate(pidID)) pidID = "";
					Contact callingAgent = GetLocal<Contact>("callingAgent");
					if (callingAgent != null && callingAgent.agentInfo != null)
					{
						massmessage.massmessageID = pidID;
						SetLocal<string>("pidMassmessageID" + massmessage.group, pidID);
					}
				}
				else for (Block block = this; block != null; block = block.parent)
				{
					massmessage.massmessageID = block.locals.GetValue<string>("pidMassmessageID" + massmessage.group);
					if (massmessage.massmessageID != null) break;
					massmessage.repeatMassmessageID = block.locals.GetValue<string>("repeatMassmessageID");
					if (massmessage.repeatMassmessageID != null) { massmessage.massmessageID = massmessage.repeatMassmessageID; break; }
				}
				return true;
			}
			catch (Exception exc) { return ierror.ExceptionError(context, exc); }
		}
		
		
		public class MassmessageSource
		{
			public string group;
			public string massmessageID;
			public string repeatMassmessageID;
			public MassMailingMessage massmessage;
			
			public MassmessageSource(string group) { this.group = group; }
			
			
			public string GetID()
			{
				if      (CompareID.NotEmpty(massmessageID))       return massmessageID;
				else if (CompareID.NotEmpty(repeatMassmessageID)) return repeatMassmessageID;
				else                                              return null;
			}
			
			private static string nameLoadMassmessage = typeof(Block).FullName + ".MassmessageSource.LoadMassmessage";
			public bool LoadMassmessage(Block block, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameLoadMassmessage);
				try
				{
					if (massmessage != null) return true;
					string mID = null;
					if      (massmessageID       != null) mID = massmessageID;
					else if (repeatMassmessageID != null) mID = repeatMassmessageID;
					if (mID == null) return true;
					if (!context.tenant.massMailing.LookForMassMessage(mID, ref massmessage, ierror, context))
						return false;
					return true;
				}
				catch (Exception exc) { return ierror.ExceptionError(context, exc); }
			}
		}
		
		
		private static string nameGetMassmailing = typeof(Block).FullName + ".GetMassmailing";
		/// <summary>
		/// Same as GetMasslist, with the right for mailings and "pidMassmailingID" keys.
		/// </summary>
		public bool GetMassmailing(Match match, MassmailingSource massmailing, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameGetMassmailing);
			try
			{
				string pidID = match != null ? match.Groups["Pid"].Value : "";
				AccessRights.Right.List accessRights = MakeValue<AccessRights.Right.List>("accessRights");
				if (pidID.Length > 0 && accessRights.Has(context.tenant.accessRights.rightTabMailingsMailings.right))
				{
					ArticleList.ParameterString(pidID, this, out pidID);
					if (!IntStringID.Validate(pidID)) pidID = "";
					Contact callingAgent = GetLocal<Contact>("callingAgent");
					if (callingAgent != null && callingAgent.agentInfo != null)
					{
						massmailing.massmailingID = pidID;
						SetLocal<string>("pidMassmailingID" + massmailing.group, pidID);
					}
				}
				else for (Block block = this; block != null; block = block.parent)
				{
					massmailing.massmailingID = block.locals.GetValue<string>("pidMassmailingID" + massmailing.group);
					if (massmailing.massmailingID != null) break;
					massmailing.repeatMassmailingID = block.locals.GetValue<string>("repeatMassmailingID");
					if (massmailing.repeatMassmailingID != null) { massmailing.massmailingID = massmailing.repeatMassmailingID; break; }
				}
				return true;
			}
			catch (Exception exc) { return ierror.ExceptionError(context, exc); }
		}
		
		
		public class MassmailingSource
		{
			public string group;
			public string massmailingID;
			public string repeatMassmailingID;
			public MassMailingMailing massmailing;
			
			public MassmailingSource(string group) { this.group = group; }
			
			
			public string GetID()
			{
				if      (CompareID.NotEmpty(massmailingID))       return massmailingID;
				else if (CompareID.NotEmpty(repeatMassmailingID)) return repeatMassmailingID;
				else                                              return null;
			}
			
			private static string nameLoadMassmailing = typeof(Block).FullName + ".MassmailingSource.LoadMassmailing";
			public bool LoadMassmailing(Block block, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameLoadMassmailing);
				try
				{
					if (massmailing != null) return true;
					string mID = null;
					if      (massmailingID       != null) mID = massmailingID;
					else if (repeatMassmailingID != null) mID = repeatMassmailingID;
					if (mID == null) return true;
					if (!context.tenant.massMailing.LookForMassMailing(mID, ref massmailing, ierror, context))
						return false;
					return true;
				}
				catch (Exception exc) { return ierror.ExceptionError(context, exc); }
			}
		}
		
		
		private static string nameGetMasscriteria = typeof(Block).FullName + ".GetMasscriteria";
		/// <summary>
		/// Same as GetMasslist, with the criteria right and "pidMasscriteriaID" keys.
		/// </summary>
		public bool GetMasscriteria(Match match, MasscriteriaSource masscriteria, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameGetMasscriteria);
			try
			{
				string pidID = match != null ? match.Groups["Pid"].Value : "";
				AccessRights.Right.List accessRights = MakeValue<AccessRights.Right.List>("accessRights");
				if (pidID.Length > 0 && accessRights.Has(context.tenant.accessRights.rightTabMailingsCrtieria.right))
				{
					ArticleList.ParameterString(pidID, this, out pidID);
					if (!IntStringID.Validate(pidID)) pidID = "";
					Contact callingAgent = GetLocal<Contact>("callingAgent");
					if (callingAgent != null && callingAgent.agentInfo != null)
					{
						masscriteria.masscriteriaID = pidID;
						SetLocal<string>("pidMasscriteriaID" + masscriteria.group, pidID);
					}
				}
				else for (Block block = this; block != null; block = block.parent)
				{
					masscriteria.masscriteriaID = block.locals.GetValue<string>("pidMasscriteriaID" + masscriteria.group);
					if (masscriteria.masscriteriaID != null) break;
					masscriteria.repeatMasscriteriaID = block.locals.GetValue<string>("repeatMasscriteriaID");
					if (masscriteria.repeatMasscriteriaID != null) { masscriteria.masscriteriaID = masscriteria.repeatMasscriteriaID; break; }
				}
				return true;
			}
			catch (Exception exc) { return ierror.ExceptionError(context, exc); }
		}
		
		
		public class MasscriteriaSource
		{
			public string group;
			public string masscriteriaID;
			public string repeatMasscriteriaID;
			public MassMailingCriteria masscriteria;
			
			public MasscriteriaSource(string group) { this.group = group; }
			
			
			public string GetID()
			{
				if      (CompareID.NotEmpty(masscriteriaID))       return masscriteriaID;
				else if (CompareID.NotEmpty(repeatMasscriteriaID)) return repeatMasscriteriaID;
				else                                               return null;
			}
			
			private static string nameLoadMasscriteria = typeof(Block).FullName + ".MasscriteriaSource.LoadMasscriteria";
			public bool LoadMasscriteria(Block block, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameLoadMasscriteria);
				try
				{
					if (masscriteria != null) return true;
					string mID = null;
					if      (masscriteriaID       != null) mID = masscriteriaID;
					else if (repeatMasscriteriaID != null) mID = repeatMasscriteriaID;
					if (mID == null) return true;
					if (!context.tenant.massMailing.LookForMassCriteria(mID, ref masscriteria, ierror, context))
						return false;
					return true;
				}
				catch (Exception exc) { return ierror.ExceptionError(context, exc); }
			}
		}
		
		
		private static string nameGetMasscampaign = typeof(Block).FullName + ".GetMasscampaign";
		/// <summary>
		/// Same as GetMasslist, with the campaigns right and "pidMasscampaignID" keys.
		/// </summary>
		public bool GetMasscampaign(Match match, MasscampaignSource masscampaign, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameGetMasscampaign);
			try
			{
				string pidID = match != null ? match.Groups["Pid"].Value : "";
				AccessRights.Right.List accessRights = MakeValue<AccessRights.Right.List>("accessRights");
				if (pidID.Length > 0 && accessRights.Has(context.tenant.accessRights.rightTabMailingsCampaigns.right))
				{
					ArticleList.ParameterString(pidID, this, out pidID);
					if (!IntStringID.Validate(pidID)) pidID = "";
					Contact callingAgent = GetLocal<Contact>("callingAgent");
					if (callingAgent != null && callingAgent.agentInfo != null)
					{
						masscampaign.masscampaignID = pidID;
						SetLocal<string>("pidMasscampaignID" + masscampaign.group, pidID);
					}
				}
				else for (Block block = this; block != null; block = block.parent)
				{
					masscampaign.masscampaignID = block.locals.GetValue<string>("pidMasscampaignID" + masscampaign.group);
					if (masscampaign.masscampaignID != null) break;
					masscampaign.repeatMasscampaignID = block.locals.GetValue<string>("repeatMasscampaignID");
					if (masscampaign.repeatMasscampaignID != null) { masscampaign.masscampaignID = masscampaign.repeatMasscampaignID; break; }
				}
				return true;
			}
			catch (Exception exc) { return ierror.ExceptionError(context, exc); }
		}
		
		
		public class MasscampaignSource
		{
			public string group;
			public string masscampaignID;
			public string repeatMasscampaignID;
			public MassMailingCampaign masscampaign;
			
			public MasscampaignSource(string group) { this.group = group; }
			
			
			public string GetID()
			{
				if      (CompareID.NotEmpty(masscampaignID))       return masscampaignID;
				else if (CompareID.NotEmpty(repeatMasscampaignID)) return repeatMasscampaignID;
				else                                               return null;
			}
			
			private static string nameLoadMasscampaign = typeof(Block).FullName + ".MasscampaignSource.LoadMasscampaign";
			public bool LoadMasscampaign(Block block, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameLoadMasscampaign);
				try
				{
					if (masscampaign != null) return true;
					string mID = null;
					if      (masscampaignID       != null) mID = masscampaignID;
					else if (repeatMasscampaignID != null) mID = repeatMasscampaignID;
					if (mID == null) return true;
					if (!context.tenant.massMailing.LookForMassCampaign(mID, ref masscampaign, ierror, context))
						return false;
					return true;
				}
				catch (Exception exc) { return ierror.ExceptionError(context, exc); }
			}
		}
		
		
		private static string nameGetMailbox = typeof(Block).FullName + ".GetMailbox";
		/// <summary>
		/// A "Pid" needs an agent caller. Without one, the ID is neither used nor stored and no
		/// walk runs.
		/// </summary>
		public bool GetMailbox(Match match, MailboxSource mailbox, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameGetMailbox);
			try
			{
				string pidID = match != null ? match.Groups["Pid"].Value : "";
				if (pidID.Length > 0)
				{
					ArticleList.ParameterString(pidID, this, out pidID);
					if (!IntStringID.Validate(pidID)) pidID = "";
					Contact callingAgent = GetLocal<Contact>("callingAgent");
					// Mailboxes and filters need only an agent caller, with no specific access
					// right.
					if (callingAgent != null && callingAgent.agentInfo != null)
					{
						mailbox.mailboxID = pidID;
						SetLocal<string>("pidMailboxID" + mailbox.group, pidID);
					}
				}
				else for (Block block = this; block != null; block = block.parent)
				{
					mailbox.mailboxID = block.locals.GetValue<string>("pidMailboxID" + mailbox.group);
					if (mailbox.mailboxID != null) break;
					mailbox.repeatMailboxID = block.locals.GetValue<string>("repeatMailboxID");
					if (mailbox.repeatMailboxID != null) { mailbox.mailboxID = mailbox.repeatMailboxID; break; }
				}
				return true;
			}
			catch (Exception exc) { return ierror.ExceptionError(context, exc); }
		}
		
		
		public class MailboxSource
		{
			public string group;
			public string mailboxID;
			public string repeatMailboxID;
			public Mailbox mailbox;
			
			public MailboxSource(string group) { this.group = group; }
			
			
			public string GetID()
			{
				if      (CompareID.NotEmpty(mailboxID))       return mailboxID;
				else if (CompareID.NotEmpty(repeatMailboxID)) return repeatMailboxID;
				else                                          return null;
			}
			
			private static string nameLoadMailbox = typeof(Block).FullName + ".MailboxSource.LoadMailbox";
			public bool LoadMailbox(Block block, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameLoadMailbox);
				try
				{
					if (mailbox != null) return true;
					string mID = null;
					if      (mailboxID       != null) mID = mailboxID;
					else if (repeatMailboxID != null) mID = repeatMailboxID;
					if (mID == null) return true;
					if (!context.tenant.mailboxes.LookForMailbox(mID, ref mailbox, ierror, context))
						return false;
					return true;
				}
				catch (Exception exc) { return ierror.ExceptionError(context, exc); }
			}
		}
		
		
		private static string nameGetFilter = typeof(Block).FullName + ".GetFilter";
		/// <summary>
		/// Same shape as GetMailbox, with "pidFilterID" and "repeatFilterID" keys.
		/// </summary>
		public bool GetFilter(Match match, FilterSource filter, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameGetFilter);
			try
			{
				string pidID = match != null ? match.Groups["Pid"].Value : "";
				if (pidID.Length > 0)
				{
					ArticleList.ParameterString(pidID, this, out pidID);
					if (!IntStringID.Validate(pidID)) pidID = "";
					Contact callingAgent = GetLocal<Contact>("callingAgent");
					if (callingAgent != null && callingAgent.agentInfo != null)
					{
						filter.filterID = pidID;
						SetLocal<string>("pidFilterID" + filter.group, pidID);
					}
				}
				else for (Block block = this; block != null; block = block.parent)
				{
					filter.filterID = block.locals.GetValue<string>("pidFilterID" + filter.group);
					if (filter.filterID != null) break;
					filter.repeatFilterID = block.locals.GetValue<string>("repeatFilterID");
					if (filter.repeatFilterID != null) { filter.filterID = filter.repeatFilterID; break; }
				}
				return true;
			}
			catch (Exception exc) { return ierror.ExceptionError(context, exc); }
		}
		
		
		public class FilterSource
		{
			public string group;
			public string filterID;
			public string repeatFilterID;
			public Filter filter;
			
			public FilterSource(string group) { this.group = group; }
			
			
			/// <summary>
			/// Returns null when both IDs are empty or null.
			/// </summary>
			public string GetID()
			{
				if      (CompareID.NotEmpty(filterID))       return filterID;
				else if (CompareID.NotEmpty(repeatFilterID)) return repeatFilterID;
				else                                         return null;
			}
			
			private static string nameLoadFilter = typeof(Block).FullName + ".FilterSource.LoadFilter";
			/// <summary>
			/// Null tests here, unlike GetID's emptiness tests, let an empty filterID reach
			/// LookForFilter instead of falling back to repeatFilterID.
			/// </summary>
			public bool LoadFilter(Block block, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameLoadFilter);
				try
				{
					if (filter != null) return true;
					string fID = null;
					if      (filterID       != null) fID = filterID;
					else if (repeatFilterID != null) fID = repeatFilterID;
					if (fID == null) return true;
					if (!context.tenant.filters.LookForFilter(fID, ref filter, ierror, context))
						return false;
					return true;
				}
				catch (Exception exc) { return ierror.ExceptionError(context, exc); }
			}
		}
	}
}
