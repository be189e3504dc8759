/*
 * Template handlers for admin pages: AdminForm expands over and reads from the tenant's forms, and
 * AdminWebsite does the same for websites. Each Repeat checks that the repeat's captured parameter
 * is "admin". It then evaluates the body once per sorted ID in a child FormMaker, with the current
 * ID stored in a block local, and concatenates the results. Each Value picks the record the match
 * names, looks up one property by name and writes it encoded into value. Every call runs inside a
 * Context built from a static name field, and any exception is handed to ierror.ExceptionError. A
 * false result means failure and is passed straight up; a missing record returns true with an
 * empty or default value.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;
using SolriVan.Shared.Database;

namespace SolriVan.Shared.iService.Objects.FormMaker
{
	public class AdminForm : IRepeat, IValue
	{
		/// <summary>
		/// Static, so it is shared by every AdminForm; it is passed by reference into each Context
		/// built in Repeat, as nameValue is in Value.
		/// </summary>
		private static string nameRepeat;
		private static string nameValue;

		/// <summary>
		/// Selects this handler for any repeat whose regex captured a non-empty "formsparam" group;
		/// Repeat itself only produces output when that value compares equal to "admin".
		/// </summary>
		public bool IsRepeatMatch(System.Text.RegularExpressions.Match match)
		{
			return SolriVan.Compare.Empty(match.Groups["formsparam"].Value) == false;
		}

		/// <summary>
		/// With any other parameter value, this returns true and leaves repeatedBody untouched. If
		/// one pass fails, it returns false and keeps the text appended by the earlier passes.
		/// </summary>
		public bool Repeat(FormMaker parent, Block block, System.String body, ref System.String repeatedBody, IError ierror, Context caller)
		{
			var context = new Context(caller, ref nameRepeat);
			try {
				// The captured prefix is lowercased and falls back to "form", and every child
				// FormMaker gets it.
				var prefix = String.TrimOrDefault(block.match.Groups["repeatprefix"].Value.ToLower(), "form");
				var connection = block.GetLocal<Connection>("connection");
				if (SolriVan.Compare.Comp(block.match.Groups["formsparam"].Value, "admin")) {
					List<string> formIDs = null;
					if (context.tenant.forms.FormsIDSorted(ref formIDs, ierror, context) == false) {
						return false;
					}
					// Each child gets its index and the total count, so with three IDs the
					// children are built with (0, 3), (1, 3) and (2, 3).
					for (int i = 0, c = formIDs.Count; i < c; i++) {
						var repeat = new FormMaker(parent, block, prefix, i, c);
						// The local is set before Evaluate so values inside the body resolve
						// against this pass's form; it is overwritten on each pass and still holds
						// the last ID after the loop.
						block.SetLocal<string>("repeatFormID", formIDs[i]);
						var repeated = "";
						if (repeat.Evaluate(body, ref repeated, ierror, context) == false) {
							return false;
						}
						// The output follows the sorted ID order.
						repeatedBody += repeated;
					}
				}
				return true;
			} catch (Exception exception) {
				// Whatever ExceptionError returns becomes the result of Repeat.
				return ierror.ExceptionError(context, exception);
			}
		}

		/// <summary>
		/// Tests the Length of "formparam" directly, where IsRepeatMatch uses Compare.Empty.
		/// </summary>
		public bool IsValueMatch(System.Text.RegularExpressions.Match match)
		{
			return match.Groups["formparam"].Value.Length > 0;
		}

		/// <summary>
		/// Properties come from one of three sources, tried in this order: the form's
		/// serviceResult, then the tenant's cached dictionaries keyed by formID, then LoadForm. A
		/// parameter that matches no branch leaves value as "".
		/// </summary>
		public bool Value(FormMaker parent, Block block, System.Text.RegularExpressions.Match match, ref System.String value, IError ierror, Context caller)
		{
			var context = new Context(caller, ref nameValue);
			try {
				// Reset first so every early return of true, such as for a missing form, yields an
				// empty string rather than the caller's old text.
				value = "";
				var formSource = new Block.FormSource("value-form");
				if (block.GetForm(match, formSource, ierror, context) == false) {
					return false;
				}
				// Refreshes the tenant's form cache before any _formIDs or *ForID dictionary
				// lookup below.
				if (context.tenant.forms.Refresh(ierror, context) == false) {
					return false;
				}
				var param = match.Groups["formparam"].Value;
				if (SolriVan.Compare.Comp(param, "id")) {
					// A serviceResult, when present, takes precedence over both the cache and a
					// load.
					if (formSource.serviceResult != null) {
						value = parent.EncodePlain(formSource.serviceResult.formID);
					}
					else if (context.tenant.forms._formIDs.Has(formSource.formID)) {
						value = parent.EncodePlain(formSource.formID);
					}
					else {
						// LoadForm is only reached when neither the serviceResult nor the cache
						// has the form. A form still null after loading is treated as empty
						// output, not as an error.
						if (formSource.LoadForm(block, ierror, context) == false) {
							return false;
						}
						if (formSource.form == null) {
							return true;
						}
						value = parent.EncodePlain(formSource.form.formID);
					}
				}
				else if (SolriVan.Compare.Comp(param, "name")) {
					if (formSource.serviceResult != null) {
						value = parent.EncodePlain(formSource.serviceResult.name);
					}
					else if (context.tenant.forms._formIDs.Has(formSource.formID)) {
						value = parent.EncodePlain(context.tenant.forms._formNameForID[formSource.formID]);
					}
					else {
						if (formSource.LoadForm(block, ierror, context) == false) {
							return false;
						}
						if (formSource.form == null) {
							return true;
						}
						value = parent.EncodePlain(formSource.form.name);
					}
				}
				else if (SolriVan.Compare.Comp(param, "description")) {
					if (formSource.serviceResult != null) {
						value = parent.EncodePlain(formSource.serviceResult.description);
					}
					else if (context.tenant.forms._formIDs.Has(formSource.formID)) {
						value = parent.EncodePlain(context.tenant.forms._formDescriptionForID[formSource.formID]);
					}
					else {
						if (formSource.LoadForm(block, ierror, context) == false) {
							return false;
						}
						if (formSource.form == null) {
							return true;
						}
						value = parent.EncodePlain(formSource.form.description);
					}
				}
				else if (SolriVan.Compare.Comp(param, "redirectUrl")) {
					// redirectUrl and body have no cached dictionary, so without a serviceResult
					// they always need the full form.
					if (formSource.serviceResult != null) {
						value = parent.EncodePlain(formSource.serviceResult.successRedirectUrl);
					}
					else {
						if (formSource.LoadForm(block, ierror, context) == false) {
							return false;
						}
						if (formSource.form == null) {
							return true;
						}
						value = parent.EncodePlain(formSource.form.successRedirectUrl);
					}
				}
				else if (SolriVan.Compare.Comp(param, "body")) {
					if (formSource.serviceResult != null) {
						value = parent.EncodePlain(formSource.serviceResult.body);
					}
					else {
						if (formSource.LoadForm(block, ierror, context) == false) {
							return false;
						}
						if (formSource.form == null) {
							return true;
						}
						value = parent.EncodePlain(formSource.form.body);
					}
				}
				else if (SolriVan.Compare.Comp(param, "isRegistration")) {
					// Stays "false" if the form is missing; booleans go through Encode, not
					// EncodePlain.
					value = "false";
					if (formSource.serviceResult != null) {
						value = parent.Encode(formSource.serviceResult.isRegistration);
					}
					else {
						if (formSource.LoadForm(block, ierror, context) == false) {
							return false;
						}
						if (formSource.form == null) {
							return true;
						}
						value = parent.Encode(formSource.form.isRegistration);
					}
				}
				else if (SolriVan.Compare.Comp(param, "actions")) {
					// Stays "[]" when no form is found. Actions always come from the loaded form,
					// wrapped into a FormsGetByIDResult and serialized to JSON by
					// JavaScriptSerializer.
					value = "[]";
					if (formSource.LoadForm(block, ierror, context) == false) {
						return false;
					}
					if (formSource.form == null) {
						return true;
					}
					Forms.FormsGetByIDResult get = null;
					if (Forms.FormsGetByIDResult.FormWrap(formSource.form, ref get, ierror, context) == false) {
						return false;
					}
					value = parent.EncodeJson(new JavaScriptSerializer().Serialize(get.actions));
				}
				else if (SolriVan.Compare.Comp(param, "modifierName")) {
					// The modifier ID is read from the cache by formID, and the matching contact
					// is looked up from it.
					if (context.tenant.forms.Refresh(ierror, context) == false) {
						return false;
					}
					Contact contact = null;
					if (context.tenant.contacts.LookForContact(context.tenant.forms._formModifierForID[formSource.formID], ref contact, ierror, context) == false) {
						return false;
					}
					if (contact != null) {
						// ContactName receives "Contact " as its first argument and writes the
						// name into value.
						if (contact.ContactName("Contact ", ref value, ierror, context) == false) {
							return false;
						}
					}
					// Encoding runs in both cases, so a missing contact produces an encoded empty
					// string.
					value = parent.EncodePlain(value);
				}
				else if (SolriVan.Compare.Comp(param, "modifyTime")) {
					if (context.tenant.forms.Refresh(ierror, context) == false) {
						return false;
					}
					// A null time leaves value as "".
					DateTime? modifyTime = context.tenant.forms._formTimeForID[formSource.formID];
					if (modifyTime != null) {
						value = parent.Encode(modifyTime.Value);
					}
				}
				else if (SolriVan.Compare.Comp(param, "deleteeffects")) {
					// Stays "{}" for a missing form; otherwise DeleteEffects fills a
					// FormsDeleteEffectResult for the form's ID, and the result is serialized to
					// JSON.
					value = "{}";
					if (formSource.LoadForm(block, ierror, context) == false) {
						return false;
					}
					if (formSource.form == null) {
						return true;
					}
					Forms.FormsDeleteEffectResult result = new Forms.FormsDeleteEffectResult();
					if (Form.DeleteEffects(block, formSource.form.formID, result, ierror, context) == false) {
						return false;
					}
					value = parent.EncodeJson(new JavaScriptSerializer().Serialize(result));
				}
				return true;
			} catch (Exception exception) {
				return ierror.ExceptionError(context, exception);
			}
		}
	}

	/// <summary>
	/// Mirrors AdminForm for websites, using the "websitesparam" and "websiteparam" groups.
	/// </summary>
	public class AdminWebsite : IRepeat, IValue
	{
		private static string nameRepeat;
		private static string nameValue;

		public bool IsRepeatMatch(System.Text.RegularExpressions.Match match)
		{
			return SolriVan.Compare.Empty(match.Groups["websitesparam"].Value) == false;
		}

		public bool Repeat(FormMaker parent, Block block, System.String body, ref System.String repeatedBody, IError ierror, Context caller)
		{
			var context = new Context(caller, ref nameRepeat);
			try {
				// The prefix defaults to "website".
				var prefix = String.TrimOrDefault(block.match.Groups["repeatprefix"].Value.ToLower(), "website");
				var connection = block.GetLocal<Connection>("connection");
				if (SolriVan.Compare.Comp(block.match.Groups["websitesparam"].Value, "admin")) {
					List<string> websiteIDs = null;
					if (context.tenant.websites.WebsiteIDsSorted(ref websiteIDs, ierror, context) == false) {
						return false;
					}
					for (int i = 0, c = websiteIDs.Count; i < c; i++) {
						var repeat = new FormMaker(parent, block, prefix, i, c);
						// Set before each Evaluate so the body reads the current website's ID.
						block.SetLocal<string>("repeatWebsiteID", websiteIDs[i]);
						var repeated = "";
						if (repeat.Evaluate(body, ref repeated, ierror, context) == false) {
							return false;
						}
						repeatedBody += repeated;
					}
				}
				return true;
			} catch (Exception exception) {
				return ierror.ExceptionError(context, exception);
			}
		}

		public bool IsValueMatch(System.Text.RegularExpressions.Match match)
		{
			return match.Groups["websiteparam"].Value.Length > 0;
		}

		/// <summary>
		/// Unlike the form handler, this one does no cache refresh, and except for "name" every
		/// property comes from LoadWebsite. A parameter that matches no branch yields "".
		/// </summary>
		public bool Value(FormMaker parent, Block block, System.Text.RegularExpressions.Match match, ref System.String value, IError ierror, Context caller)
		{
			var context = new Context(caller, ref nameValue);
			try {
				value = "";
				var websiteSource = new Block.WebsiteSource("value-website");
				if (block.GetWebsite(match, websiteSource, ierror, context) == false) {
					return false;
				}
				var param = match.Groups["websiteparam"].Value;
				if (SolriVan.Compare.Comp(param, "id")) {
					if (websiteSource.LoadWebsite(block, ierror, context) == false) {
						return false;
					}
					if (websiteSource.website == null) {
						return true;
					}
					value = parent.EncodePlain(websiteSource.website.websiteID);
				}
				else if (SolriVan.Compare.Comp(param, "name")) {
					// When the source already knows the websiteID, the name comes from the
					// tenant's websites without loading the whole website.
					if (websiteSource.websiteID != null) {
						if (context.tenant.websites.GetWebsiteName(websiteSource.websiteID, ref value, ierror, context) == false) {
							return false;
						}
						value = parent.EncodePlain(value);
					}
					else {
						if (websiteSource.LoadWebsite(block, ierror, context) == false) {
							return false;
						}
						if (websiteSource.website == null) {
							return true;
						}
						value = parent.EncodePlain(websiteSource.website.name);
					}
				}
				else if (SolriVan.Compare.Comp(param, "style")) {
					if (websiteSource.LoadWebsite(block, ierror, context) == false) {
						return false;
					}
					if (websiteSource.website == null) {
						return true;
					}
					value = parent.EncodePlain(websiteSource.website.style);
				}
				else if (SolriVan.Compare.Comp(param, "alsoUseDefaultCSS")) {
					// Stays "false" for a missing website.
					value = "false";
					if (websiteSource.LoadWebsite(block, ierror, context) == false) {
						return false;
					}
					if (websiteSource.website == null) {
						return true;
					}
					value = parent.Encode(websiteSource.website.alsoUseDefaultCSS);
				}
				else if (SolriVan.Compare.Comp(param, "rootUrl")) {
					if (websiteSource.LoadWebsite(block, ierror, context) == false) {
						return false;
					}
					if (websiteSource.website == null) {
						return true;
					}
					value = parent.EncodePlain(websiteSource.website.rootUrl);
				}
				else if (SolriVan.Compare.Comp(param, "spamPolicyUrl")) {
					if (websiteSource.LoadWebsite(block, ierror, context) == false) {
						return false;
					}
					if (websiteSource.website == null) {
						return true;
					}
					value = parent.EncodePlain(websiteSource.website.spamPolicyUrl);
				}
				else if (SolriVan.Compare.Comp(param, "domains")) {
					value = "[]";
					if (websiteSource.LoadWebsite(block, ierror, context) == false) {
						return false;
					}
					if (websiteSource.website == null) {
						return true;
					}
					// Domains are sorted and serialized as a JSON array; "domainsnames" joins the
					// same sorted list into text, so ["a", "b"] becomes "a, b".
					value = parent.EncodeJson(new JavaScriptSerializer().Serialize(websiteSource.website.domainURLs.ItemsSorted()));
				}
				else if (SolriVan.Compare.Comp(param, "domainsnames")) {
					if (websiteSource.LoadWebsite(block, ierror, context) == false) {
						return false;
					}
					if (websiteSource.website == null) {
						return true;
					}
					value = parent.EncodePlain(string.Join(", ", websiteSource.website.domainURLs.ItemsSorted()));
				}
				else if (SolriVan.Compare.Comp(param, "segmentIDs")) {
					value = "[]";
					if (websiteSource.LoadWebsite(block, ierror, context) == false) {
						return false;
					}
					if (websiteSource.website == null) {
						return true;
					}
					// IDs are serialized in the order Items yields them, without sorting here.
					value = parent.EncodeJson(new JavaScriptSerializer().Serialize(websiteSource.website.segmentIDs.Items));
				}
				else if (SolriVan.Compare.Comp(param, "segmentnames")) {
					if (websiteSource.LoadWebsite(block, ierror, context) == false) {
						return false;
					}
					if (websiteSource.website == null) {
						return true;
					}
					// Segment names are resolved, sorted and joined with ", " by the tenant's
					// segments, then encoded as plain text.
					if (context.tenant.segments.NamesSortedJoined(websiteSource.website.segmentIDs, ", ", ref value, ierror, context) == false) {
						return false;
					}
					value = parent.EncodePlain(value);
				}
				else if (SolriVan.Compare.Comp(param, "passwordResetMailboxID")) {
					if (websiteSource.LoadWebsite(block, ierror, context) == false) {
						return false;
					}
					if (websiteSource.website == null) {
						return true;
					}
					value = parent.EncodePlain(websiteSource.website.resetMailboxID);
				}
				else if (SolriVan.Compare.Comp(param, "passwordResetNotificationID")) {
					if (websiteSource.LoadWebsite(block, ierror, context) == false) {
						return false;
					}
					if (websiteSource.website == null) {
						return true;
					}
					value = parent.EncodePlain(websiteSource.website.resetNotificationID);
				}
				else if (SolriVan.Compare.Comp(param, "placeholders")) {
					// Builds one entry per placeholder name. A name set only by the website keeps
					// its value and gets no defaultValue. A built-in name the website overrides
					// keeps the website's value and gets the built-in text as defaultValue. A
					// built-in name the website does not set gets the built-in text as both.
					value = "[]";
					if (websiteSource.LoadWebsite(block, ierror, context) == false) {
						return false;
					}
					if (websiteSource.website == null) {
						return true;
					}
					var templates = new Sample.StringTable<Websites.WebsitesGetByIDResult.Placeholder>();
					foreach (var name in websiteSource.website.placeholders.KeysSorted()) {
						var placeholder = new Websites.WebsitesGetByIDResult.Placeholder() { name = name, value = websiteSource.website.placeholders[name] };
						templates.Add(name, placeholder);
					}
					foreach (var name in Website.builtinPlaceholders.KeysSorted()) {
						// The null test relies on the table's indexer returning null for a name it
						// does not hold.
						var placeholder = templates[name];
						if (placeholder == null) {
							placeholder = new Websites.WebsitesGetByIDResult.Placeholder() { name = name, value = Website.builtinPlaceholders[name] };
							templates.Add(name, placeholder);
						}
						placeholder.defaultValue = Website.builtinPlaceholders[name];
					}
					// Sorting by key orders the JSON array by placeholder name.
					value = parent.EncodeJson(new JavaScriptSerializer().Serialize(templates.ItemsSortedByKey()));
				}
				return true;
			} catch (Exception exception) {
				return ierror.ExceptionError(context, exception);
			}
		}
	}
}
