/*
 * Loads an interaction's status history into StatusAuditRecord entries with readable names.
 * Refresh, the CachedData override, replaces records with a new list and reads raw IDs from
 * iServiceInteractionsStatusGet in column order. It then resolves modifier, assignee, topic and
 * status names through the tenant's caches and substitutes placeholder text for missing or deleted
 * items.
 */
#pragma warning disable 108

using System;
using System.Collections.Generic;
using SolriVan.Shared.Database;
using static SolriVan.Shared.iService.Database.Procedures;

using SolriVan.Shared.iService.Objects;

namespace SolriVan.Shared.iService.Objects
{
	public class StatusAuditRecord
	{
		public DateTime 	timeStamp;
		public string		date;			// ISO timestamp.
		public string		action;
		public string 		modifierID;
		public string 		modifierName;
		public string 		topicID;
		public string 		topicName;
		public string 		assignedToID;
		public string 		assignedToName;
		public string 		statusID;
		public string 		statusName;
	}
	
	public class InteractionStatusAudit : CachedData
	{
		public Interaction interaction;
		public List<StatusAuditRecord> records;
		
		public InteractionStatusAudit(Interaction owner)
		{
			this.interaction = owner;
		}
		
		private static string nameRefresh;
			
		public override bool Refresh(Connection connection, IError ierror, Context caller)
		{
			var context = new Context(caller, ref nameRefresh);
			try {
				var tenant = context.tenant;
				// records is replaced before the query, so a failure partway leaves a partial
				// list.
				records = new List<StatusAuditRecord>();
				using (var inv = iServiceInteractionsStatusGet.Invoke(connection, 
						CompareID.StringID(interaction), ierror, context))
				{
					// A null invoker means the call failed and the error is already in ierror.
					if (inv == null)
					{
						return false;
					}
					while (inv.Read())
					{
						var r = new StatusAuditRecord();
						// Columns are read by position: 0 time, 1 modifier, 2 topic, 3 assignee, 4
						// status, 5 action.
						r.timeStamp = (DateTime)inv.GetValue(0);
						r.date = r.timeStamp.ToUniversalTime().ToString("o"); // ISO timestamp: 1970-12-31T01:23:45Z
						r.modifierID = inv.GetNullableString(1);
						r.topicID = inv.GetNullableString(2);
						r.assignedToID = inv.GetNullableString(3);
						r.statusID = inv.GetNullableString(4);
						r.action = inv.GetNullableString(5);
						records.Add(r);
					}
				}
				// Names are resolved in a second pass, after the reader has been disposed.
				foreach (var r in records)
				{
					// A null modifier means an automatic change; a modifier ID with no contact
					// found is shown as a deleted agent.
					if (r.modifierID != null)
					{
						Contact contact = null;
						if (!tenant.contacts.LookForContact(r.modifierID, ref contact, ierror, context))
						{
							return false;
						}
						if (contact != null)
						{
							if (!contact.ContactName("Agent ", ref r.modifierName, ierror, context))
							{
								return false;
							}
						}
						else
						{
							r.modifierName = "** Deleted Agent **";
						}
					}
					else
					{
						r.modifierName = "* Automatic Process *";
					}
					// Unlike the modifier, a null assignee gets no placeholder, so assignedToName
					// stays null.
					if (r.assignedToID != null)
					{
						Contact contact = null;
						if (!tenant.contacts.LookForContact(r.assignedToID, ref contact, ierror, context))
						{
							return false;
						}
						if (contact != null)
						{
							if (!contact.ContactName("Agent ", ref r.assignedToName, ierror, context))
							{
								return false;
							}
						}
						else
						{
							r.assignedToName = "** Deleted Agent **";
						}
					}
					Topic topic = null;
					// The lookup runs even when topicID is null; a topic that is not found is
					// shown as deleted.
					if (!tenant.topics.LookForTopic(r.topicID, ref topic, ierror, context))
					{
						return false;
					}
					if (topic != null)
					{
						if (!(context.tenant.topics.GetTopicDisplayPath(topic.topicID, ref r.topicName, ierror, context)))
						{
							return false;
						}
					}
					else
					{
						r.topicName = "** Deleted Topic **";
					}
					var status = tenant.statuses.statusByID.Get(r.statusID);
					if (status != null)
					{
						r.statusName = status.name;
					}
					else
					{
						r.statusName = "** Deleted Status **";
					}
					// Rows with no recorded action get a placeholder, so action is never empty
					// afterwards.
					if (Compare.Empty(r.action))
					{
						r.action = "** Legacy Unspecified **";
					}
				}
				return true;
			}
			catch (Exception exc)
			{
				return ierror.ExceptionError(context, exc);
			}
		}
	}
}
