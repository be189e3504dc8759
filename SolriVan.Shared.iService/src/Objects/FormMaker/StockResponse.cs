/*
 * Supplies stock responses to templates in two ways. Repeat lists stock response IDs filtered
 * either to one agent's own responses or to one segment's, after rights and access checks, and
 * renders the block body once per remaining ID. Value resolves a single stock response from the
 * match and falls back to a newly built source when it is not readable. It then returns one
 * selected field, encoded as plain text or HTML.
 */
using System;
using FM;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using SolriVan;
using System.Linq;
using SolriVan.Shared.Database;

namespace SolriVan.Shared.iService.Objects.FormMaker
{
	public class StockResponse: IRepeat, IValue
	{
		static string nameRepeat = null;
		public bool IsRepeatMatch(Match match)
		{
			// Only the segment and agent modes select this repeat.
			return Compare.Comp(match.Groups["stockresponsesparam"].Value, "segment") || Compare.Comp(match.Groups["stockresponsesparam"].Value, "agent");
		}

		public bool Repeat(FormMaker parent, Block block, string body, ref string repeatedBody, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameRepeat);
			try
			{
				string repeatPrefix = String.TrimOrDefault(block.match.Groups["repeatprefix"].Value.ToLower(), "stock");
				string mode = block.match.Groups["stockresponsesparam"].Value;
				Contact callingAgent = block.GetLocal<Contact>("callingAgent"); // may be null
				Sample.StringSet accessibleSegmentIDs = block.MakeValue<Sample.StringSet>("accessibleSegmentIDs"); // must
				AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights"); // must
				List<string> ids = new List<string>();
				
				// Starts from every stock response ID in sorted order; the mode branches below
				// remove those that do not belong.
				if (!context.tenant.stockResponses.StockResponseIDsSorted(ref ids, ierror, context))
					return false;

				if (Compare.Comp(mode, "agent"))
				{
					var customer = new Block.ContactSource("repeat-stockresponses");
					if (!block.GetCustomer(block.match, customer, ierror, context))
						return false;

					string agentID = customer.GetAgentID();

					// validate that the visitor is allowed to see global stock responses.
					if (CompareID.EmptyID(agentID) && callingAgent != null)
						agentID = callingAgent.contactID;
					
					// Listing is allowed only for the calling agent's own responses or with the
					// admin agents right; otherwise nothing renders and the call still succeeds.
					// For example, agent X asking for agent Y's list needs that right.
					if (!((callingAgent != null && CompareID.SameID(callingAgent.contactID, agentID)) || accessRights.Has(context.tenant.accessRights.rightTabAdminAgents.right)))
						return true;

					// Iterates over a copy from ToArray because entries are removed from ids
					// inside the loop; removing while enumerating ids directly would throw.
					foreach (var stockID in ids.ToArray())
					{
						string tagentID = null;
						if (!context.tenant.stockResponses.GetStockResponseOwnerID(stockID, ref tagentID, ierror, context))
							return false;
						
					// Keeps only responses whose owner matches agentID.
					if (CompareID.DiffID(agentID, tagentID))
							ids.Remove(stockID);
					}
				}
				else if (Compare.Comp(mode, "segment"))
				{
					// validate rights
					if (!accessRights.Has(context.tenant.accessRights.rightTabSegmentsStockResponses.right) && 
						!accessRights.Has(context.tenant.accessRights.rightTabTopMessageQueue.right) && 
						!accessRights.Has(context.tenant.accessRights.rightTabTopCustomerInfo.right) && 
						!accessRights.Has(context.tenant.accessRights.rightChatAnswer.right))
						return true;

					var segment = new Block.SegmentSource("repeat-stockresponses");
					if (!block.GetSegment(block.match, segment, ierror, context))
						return false;
					
					string segmentID = String.NotNull(segment.GetSegmentID());
					
					// validate that the visitor is allowed to see segment stock responses.
					if (!accessibleSegmentIDs.Has(segmentID))
						return true;

					foreach (var stockID in ids.ToArray())
					{
						string tsegmentID = null;
						if (!context.tenant.stockResponses.GetStockResponseSegmentID(stockID, ref tsegmentID, ierror, context))
							return false;
						
						// Removes responses whose segment differs from the requested one.
						if (CompareID.DiffID(tsegmentID, segmentID))
							ids.Remove(stockID);
					}
				}
				else
					return true;

				for (int I = 0, S = ids.Count; I < S; ++I)
				{
					FormMaker formMaker = new FormMaker(parent, block, repeatPrefix, I, S);
				
					// The body sees the current stock response ID through the repeatStockResponse
					// local.
					block.SetLocal("repeatStockResponse", ids[I]);
					string trepeatedBody = "";
					if (!formMaker.Evaluate(body, ref trepeatedBody, ierror, context)) return false;
					repeatedBody += trepeatedBody;
				}
				return true;
			}
			catch (Exception exception)
			{
				return ierror.ExceptionError(context, exception);
			}
		}

		static string nameValue = null;
		public bool IsValueMatch(Match match)
		{
			// Any non-empty stockresponseparam selects this value handler; its text picks the
			// field below.
			return match.Groups["stockresponseparam"].Value.Length > 0;
		}

		public bool Value(FormMaker parent, Block block, Match match, ref string value, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameValue);
			try
			{
				// Reset first, so an unknown selector or a missing stock yields an empty string.
				value = "";

				var stockSource = new Block.StockSource("value-stock");
				if (!block.GetStock(match, stockSource, ierror, context))
					return false;

				bool accessible = false;
				if (!stockSource.CanRead(block, ref accessible, ierror, context))
					return false;
				
				// When the stock is not readable, the resolved source is replaced by a newly
				// constructed one, so the selectors below read from that instead.
				if (!accessible)
					stockSource = new Block.StockSource("value-stock");
				
				string selector = match.Groups["stockresponseparam"].Value;
				// The id, name, contactID, segmentID and segmentname selectors need only stockID;
				// description, bodyhtml and bodypreview load the full stock first.
				if (Compare.Comp(selector, "id"))
				{
					if (stockSource.stockID != null)
						value = parent.EncodePlain(stockSource.stockID);
						
				}
				else if (Compare.Comp(selector, "name"))
				{
					if (stockSource.stockID != null)
				{
					if (!context.tenant.stockResponses.GetStockResponseName(stockSource.stockID, ref value, ierror, context)) return false;
					value = parent.EncodePlain(value);
					}
				}
				else if (Compare.Comp(selector, "description"))
				{
					// LoadStock fills stockSource.stock; a null stock after a successful load
					// yields an empty value.
					if (!stockSource.LoadStock(block, ierror, context))
						return false;

					if (stockSource.stock == null)
						return true;

					value = parent.EncodePlain(stockSource.stock.description);
				}
				else if (Compare.Comp(selector, "bodyhtml"))
				{
					if (!stockSource.LoadStock(block, ierror, context))
						return false;

					if (stockSource.stock == null)
						return true;

					// The HTML body goes through EncodeHtml, unlike the plain fields.
					value = parent.EncodeHtml(stockSource.stock.bodyHtml);
				}
				else if (Compare.Comp(selector, "bodypreview"))
				{
					if (!stockSource.LoadStock(block, ierror, context))
						return false;

					if (stockSource.stock == null)
						return true;

					// The preview turns the HTML body into plain text with Message.CreatePlainBody
					// and then passes that through EncodeHtml.
					value = parent.EncodeHtml(Message.CreatePlainBody(stockSource.stock.bodyHtml));
				}
				else if (Compare.Comp(selector, "contactID"))
				{
					if (stockSource.stockID != null)
					{
						// contactID is the stock response's owner, the same value the agent-mode
						// filter compares.
						if (!context.tenant.stockResponses.GetStockResponseOwnerID(stockSource.stockID, ref value, ierror, context)) return false;
					value = parent.EncodePlain(value);
					}
				}
				else if (Compare.Comp(selector, "segmentID"))
				{
					if (stockSource.stockID != null)
					{
						if (!context.tenant.stockResponses.GetStockResponseSegmentID(stockSource.stockID, ref value, ierror, context)) return false;
					value = parent.EncodePlain(value);
					}
				}
				else if (Compare.Comp(selector, "segmentname"))
				{
					if (stockSource.stockID != null)
				{
					// Two lookups: the stock response's segment ID, then that segment's name.
					string segentID = null;
					if (!context.tenant.stockResponses.GetStockResponseSegmentID(stockSource.stockID, ref segentID, ierror, context)) return false;
					if (!context.tenant.segments.GetSegmentName(segentID, ref value, ierror, context)) return false;
					value = parent.EncodePlain(value);
					}
				}
				
				// Unmatched selectors fall through to here with the empty value.
				return true;
			}
			catch (Exception exception)
			{
				return ierror.ExceptionError(context, exception);
			}
		}
	}
}
