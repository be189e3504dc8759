/*
 * Looks up one article for form templates and either tests whether it is there (If) or renders one
 * named field of it (Value). Both methods build an InteractionSource. They call
 * block.GetInteraction and then source.LoadInteraction, in that order, and treat an article at
 * AccessLevel.None as absent. Value matches the parameter against each field name and encodes the
 * result through the parent FormMaker. Helper failures return false, while exceptions are handed
 * to ierror.ExceptionError.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Script.Serialization;
using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService;
using SolriVan.Shared.iService.Objects;

namespace SolriVan.Shared.iService.Objects.FormMaker
{
public class Article: IIf, IValue
{
	/// <summary>
	/// Passed by ref to the Context constructor in If; nameValue plays the same role for Value.
	/// </summary>
	private static string nameIf = null;
	private static string nameValue = null;

	public bool IsIfMatch(System.Text.RegularExpressions.Match match)
		{
		// The tag counts as an article test only when the "article" group captured some text.
		return match.Groups["article"].Value.Length > 0;
		}

	public bool If(FormMaker parent, Block block, ref bool passed, IError ierror, Context caller)
	{
		Context context = new Context(caller, ref nameIf);
		try
		{
			string interactionID = block.match.Groups["Pid"].Value.Trim();
			Block.InteractionSource source = new Block.InteractionSource("value-interaction");
			// GetInteraction fills the source from the tag and must run before LoadInteraction; a
			// false from either aborts rendering instead of failing the test.
			if (!block.GetInteraction(block.match, source, ierror, context))
				return false;
			if (!source.LoadInteraction(block, ierror, context))
				return false;

			Interaction interaction = source.interaction;
			// An article the caller has no access to is treated exactly like a missing one.
			if (source.accessLevel == CheckAccess.AccessLevel.None)
				interaction = null;

			// A missing article is not an error: the method returns true with passed false, so the
			// template simply takes the failing branch.
			if (interaction == null)
				{
				passed = false;
				return true;
			}

			passed = true;
			return true; 
		}
		catch (Exception ex)
		{
			// The result of ExceptionError becomes this method's return value.
			return ierror.ExceptionError(context, ex);
		}
	}

	public bool IsValueMatch(System.Text.RegularExpressions.Match match)
		{
		return match.Groups["articleparam"].Value.Length > 0;
		}

	public bool Value(FormMaker parent, Block block, System.Text.RegularExpressions.Match match, ref string value, IError ierror, Context caller)
	{
		Context context = new Context(caller, ref nameValue);
		try
		{
			// Cleared first so that every early return and any unrecognised parameter render empty
			// text.
			value = "";

			// The parameter is compared with Compare.Comp against each field name in turn, and the
			// first match wins.
			string param = match.Groups["articleparam"].Value;

			Block.InteractionSource source = new Block.InteractionSource("value-interaction");
			if (!block.GetInteraction(match, source, ierror, context))
				return false;
			if (!source.LoadInteraction(block, ierror, context))
				return false;

			Interaction interaction = source.interaction;
			if (source.accessLevel == CheckAccess.AccessLevel.None)
				interaction = null;

			if (SolriVan.Compare.Comp(param, "id"))
				{
				if (interaction == null)
					return true;
				value = parent.EncodePlain(interaction.interactionID);
			}
			else
				if (SolriVan.Compare.Comp(param, "subject"))
				{
				if (interaction == null)
					return true;
				value = parent.EncodePlain(Sample.Pointer.KeepNotNull(interaction.composition.subject));
			}
			else
				if (SolriVan.Compare.Comp(param, "date"))
				{
				if (interaction == null)
					return true;
				// The modified time wins over the creation time stamp when one is set.
				if (interaction.composition.findAnswer.modifiedTime != null)
					value = parent.Encode(interaction.composition.findAnswer.modifiedTime.Value);
				else
					value = parent.Encode(interaction.timeStamp);
			}
			else
				if (SolriVan.Compare.Comp(param, "question"))
				{
				if (interaction == null)
					return true;
				Interaction.Body question = interaction.GetBody("question");
				if (question != null)
				{
					string text = null;
					// A failed text read aborts the whole render with false; it does not fall back
					// to empty text.
					if (!question.GetText(ref text, ierror, context))
						return false;
					// Question and answer text is HTML-encoded via EncodeHtml; a missing body
					// leaves the value empty.
					value = parent.EncodeHtml(text);
				}
			}
			else
				if (SolriVan.Compare.Comp(param, "answer"))
				{
				if (interaction == null)
					return true;
				Interaction.Body answer = interaction.GetBody("answer");
				if (answer != null)
				{
					string text = null;
					if (!answer.GetText(ref text, ierror, context))
						return false;
					value = parent.EncodeHtml(text);
				}
			}
			else
				if (SolriVan.Compare.Comp(param, "public"))
				{
				if (interaction == null)
					return true;
				// The isPublic flag renders as the literal word "public" or "private".
				value = parent.EncodePlain(interaction.composition.findAnswer.isPublic ? "public" : "private");
			}
			else
				if (SolriVan.Compare.Comp(param, "segmentid"))
				{
				if (interaction == null)
					return true;
				value = parent.EncodePlain(interaction.segmentID);
			}
			else
				if (SolriVan.Compare.Comp(param, "segmentname"))
				{
				if (interaction == null)
					return true;
				// GetSegmentName writes the name straight into value, which is then encoded in
				// place; a failed lookup returns false.
				if (!context.tenant.segments.GetSegmentName(interaction.segmentID, ref value, ierror, context))
					return false;
				value = parent.EncodePlain(value);
			}
			else
				if (SolriVan.Compare.Comp(param, "topicid"))
				{
				if (interaction == null)
					return true;
				value = parent.EncodePlain(interaction.topicID);
			}
			else
				if (SolriVan.Compare.Comp(param, "topicname"))
				{
				if (interaction == null)
					return true;
				// Same pattern as segmentname: the topic name is written into value and then
				// encoded.
				if (!context.tenant.topics.GetTopicName(interaction.topicID, ref value, ierror, context))
					return false;
				value = parent.EncodePlain(value);
			}
			else
				if (SolriVan.Compare.Comp(param, "rating"))
				{
				// Numeric fields render "0" rather than empty when the article is missing.
				value = "0";
				if (interaction == null)
					return true;
				// One decimal place is always shown, e.g. an average of 4 renders as "4.0".
				value = parent.EncodePlain(interaction.composition.findAnswer.ratingAverage.ToString("0.0"));
			}
			else
				if (SolriVan.Compare.Comp(param, "viewcount"))
				{
				value = "0";
				if (interaction == null)
					return true;
				value = parent.EncodePlain(interaction.composition.findAnswer.viewCount.ToString());
			}
			else
				if (SolriVan.Compare.Comp(param, "myrating"))
				{
				value = "0";
				if (interaction == null)
					return true;
				// Always renders "0"; no per-user rating is looked up.
				value = parent.EncodePlain("0");
			}
			else
				if (SolriVan.Compare.Comp(param, "attachments"))
				{
				// Attachments render as a JSON array, "[]" when the article is missing.
				value = "[]";
				if (interaction == null)
					return true;
				List<AttachmentList> attachments = new List<AttachmentList>();
				if (!interaction.GetAttachments(attachments, ierror, context))
					return false;
				// GetAttachments fills the list, which JavaScriptSerializer turns into JSON text
				// before EncodeJson is applied.
				value = parent.EncodeJson((new JavaScriptSerializer()).Serialize(attachments));
			}
			else
				if (SolriVan.Compare.Comp(param, "creatorname"))
				{
				if (interaction == null)
					return true;
				// The creator lookup is skipped for an empty creatorID, and a contact that is not
				// found also leaves value empty.
				if (SolriVan.CompareID.NotEmpty(interaction.composition.findAnswer.creatorID))
				{
					Contact contact = null;
					if (!context.tenant.contacts.LookForContact(interaction.composition.findAnswer.creatorID, ref contact, ierror, context))
						return false;
					if (contact != null)
					{
						// ContactName writes into value, which is re-encoded on the next line.
						if (!contact.ContactName("Contact ", ref value, ierror, context))
							return false;
						value = parent.EncodePlain(value);
					}
				}
			}
			else
				if (SolriVan.Compare.Comp(param, "url"))
				value = parent.EncodePlain(block.GetLocal<string>("articleUrl"));
			else
				if (SolriVan.Compare.Comp(param, "isSubscribed"))
				{
				// Defaults to "false" so that a missing article or a missing calling agent still
				// renders a boolean.
				value = "false";
				if (interaction == null)
					return true;
				Contact contact = block.GetLocal<Contact>("callingAgent");
				if (contact == null)
					return true;
				// Contact properties are refreshed before reading so the subscription set reflects
				// the stored state.
				if (!context.connection.CheckRefresh(ierror, context, contact.properties, context.tenant.contactPropertyDefinitions))
					return false;
				Sample.StringSet setSubscribed = contact.properties.GetValueStringSet(context.tenant.contactPropertyDefinitions.propertySubscriptions);
				// Subscriptions are keyed as "article-" plus the interaction ID, e.g.
				// "article-42".
				string propertyFindAnswerId = "article-" + interaction.interactionID.ToString();
				// Has tests the key against the contact's subscription set, and Encode turns the
				// boolean into output text.
				value = parent.Encode(setSubscribed.Has(propertyFindAnswerId));
			}
			return true; 
		}
		catch (Exception ex)
		{
			return ierror.ExceptionError(context, ex);
		}
	}

	/// <summary>
	/// Plain text is HTML-encoded line by line with a &lt;br /&gt; after each CRLF-separated line,
	/// including the last; HTML bodies pass through unchanged.
	/// </summary>
	private string MakeHtml(bool isHtml, string body)
	{
        if (isHtml)
            return body;
        StringBuilder buf = new StringBuilder();
        // Only CRLF splits lines, so a bare LF stays inside its line. For example, "a\r\nb" gives
        // "a<br />b<br />".
        string[] lines = body.Split(new[] { "\r\n" }, StringSplitOptions.None);
		foreach (string line in lines)
            buf.AppendFormat("{0}<br />", System.Web.HttpUtility.HtmlEncode(line));
        return buf.ToString();
	}
}
}
