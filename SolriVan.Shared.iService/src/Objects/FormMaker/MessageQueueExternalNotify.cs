/*
 * Expands a repeat block once for each auto response that forwards to an external notification.
 * Auto response IDs are gathered from the sorted segments that are in the accessible segment set.
 * Each response body is evaluated only to see whether it sets the forward-external flag. The block
 * body is then rendered once per matching response, with that response's ID in a block local.
 */
using System;
using FM;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using SolriVan;
using SolriVan.Shared.Database;

namespace SolriVan.Shared.iService.Objects.FormMaker
{
	public class MessageQueueExternalNotify: IRepeat
	{
		static string nameRepeat = null;
		/// <summary>
		/// Selected when the auto-responses parameter of the repeat tag compares equal to
		/// externalnotify.
		/// </summary>
		public bool IsRepeatMatch(Match match)
		{
			return Compare.Comp(match.Groups["autoresponsesparam"].Value, "externalnotify");
		}

		public bool Repeat(FormMaker parent, Block block, string body, ref string repeatedBody, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameRepeat);
			try
			{
				string repeatPrefix = String.TrimOrDefault(block.match.Groups["repeatprefix"].Value.ToLower(), "autoresponse");

				string websiteID = block.GetLocal<string>("websiteID"); // may be standard
				Contact callingAgent = block.GetLocal<Contact>("callingAgent"); // may be null
				AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights"); // must
				Sample.StringSet accessibleSegmentIDs = block.MakeValue<Sample.StringSet>("accessibleSegmentIDs"); // must
				List<string> autoResponseIDs = new List<string>();

				// Without the message queue tab right the block renders nothing, but the call
				// still reports success.
				if (!accessRights.Has(context.tenant.accessRights.rightTabTopMessageQueue.right))
					return true;

				List<string> segmentIDs = new List<string>();
				if (!context.tenant.segments.SegmentIDsSorted(ref segmentIDs, ierror, context)) return false;
				foreach (string segmentID in segmentIDs)
				{
					if (accessibleSegmentIDs.Has(segmentID))
					{
						Segment segment = null;
						if (!context.tenant.segments.LoadSegment(segmentID, ref segment, ierror, context)) return false;

						// The same list is passed for every accessible segment.
						if (!context.tenant.autoResponses.AutoResponsesIDSorted(segmentID, ref autoResponseIDs, ierror, context)) return false;
					}
				}

				List<AutoResponse> autoResponses = new List<AutoResponse>();
				foreach (string autoResponseID in autoResponseIDs)
				{
					AutoResponse response = null;
					if (!context.tenant.autoResponses.LoadAutoResponse(autoResponseID, ref response, ierror, context)) return false;

					// A fresh FoundVariables is stored as the block local under a null name before
					// each evaluation, so the flag read afterwards reflects only this response;
					// the evaluated text in tbody is discarded.
					var foundVariables = new FormMaker.FoundVariables();
					block.SetLocal((string)null, foundVariables);
					string tbody = "";
					if (!FormMaker.Evaluate(response.bodyHtml, ref tbody, block, ierror, context)) return false;

					if (foundVariables.foundForwardExternal)
						autoResponses.Add(response);
				}

				for (int A = 0, S = autoResponses.Count; A < S; ++A)
				{
					// Each pass gets a child FormMaker carrying the prefix, index and total (for
					// example index 0 of 3 for the first of three matches). repeatNotificationID
					// is set before evaluation so the body can read the current response ID.
					FormMaker formMaker = new FormMaker(parent, block, repeatPrefix, A, S);
				
					block.SetLocal("repeatNotificationID", autoResponses[A].responseID);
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
	}
}
