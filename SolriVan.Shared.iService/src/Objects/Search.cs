/*
 * Turns posted search groups into a ContactSearch.SearchParam. Each SearchGroup becomes one
 * OrGroup appended to andGroups, and each of its fields becomes one Part. A Part's LIKE pattern
 * comes from the field's location and search string, and its property ID comes from the field ID.
 * Subscription and ordinary property fields are checked against the tenant's cached definitions,
 * mailing data or interactions, each refreshed through CheckRefresh before it is read. The nested
 * classes are the XML-serializable input shapes.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using Sample;

namespace SolriVan.Shared.iService.Objects
{
	public class Search
	{
		static string nameConvertSearchParameter = "convert search parameter";

		/// <summary>
		/// Returns false with a user error on the first invalid group or field. Groups converted
		/// before that point stay in searchParam.andGroups.
		/// </summary>
		public static bool ConvertSearchParameter(List<SearchGroup> groups, ContactSearch.SearchParam searchParam, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameConvertSearchParameter);
			try
			{
				foreach (var group in groups)
				{
					// Null fields are dropped first, so a group of only null entries counts as
					// empty and is rejected.
					group.fields = group.fields.KeepNotNull();
					if (group.fields.Count < 1)
						return ierror.UserError(context, "Search group must contain at least one search field.");

					var orGroup = new ContactSearch.SearchParam.OrGroup();
					searchParam.andGroups.Add(orGroup);

					foreach (var field in group.fields)
					{
						field.searchString = field.searchString.KeepNotNull();
						field.fieldID = field.fieldID.KeepNotNull();

						var part = new ContactSearch.SearchParam.Part();

						part.likeClause = "";
						// Builds the pattern from where. For "bob": anywhere gives "%bob%", start
						// gives "bob%", end gives "%bob", and entire gives "bob". The != "%" test
						// stops an empty search at anywhere or end from becoming "%%".
						if (field.@where.Comp(SearchLocation.anywhere.ToString()) || field.@where.Comp(SearchLocation.end.ToString()))
							part.likeClause = "%";
						part.likeClause += field.searchString;
						if (part.likeClause != "%")
						{
							if (field.@where.Comp(SearchLocation.anywhere.ToString()) || field.@where.Comp(SearchLocation.start.ToString()))
								part.likeClause += "%";
						}

						if (field.fieldID.Comp("all"))
						{
							part.propertyID = "all";
						}
						else if (field.fieldID.Comp("login"))
						{
							part.propertyID = "login";
						}
						else if (field.fieldID.Comp("loginbounced"))
						{
							part.propertyID = "loginbounced";
						}
						else if (field.fieldID.Comp("ID"))
						{
							part.propertyID = "ID";
						}
						else if (field.fieldID.Comp("segment"))
						{
							part.propertyID = "segment";
						}
						else if (
							field.fieldID.Comp("opted-out") || field.fieldID.Comp("opted-out-not") ||
							field.fieldID.Comp("subscribed") || field.fieldID.Comp("subscribed-not")
						)
						{
							// Subscription fields take a target ID in searchString with one of
							// three forms: "article-" plus an interaction ID, "campaign-" plus a
							// campaign ID, or a bare mailing list ID. Each form is validated
							// before use.
							if (!context.connection.CheckRefresh(ierror, context, context.tenant.contactPropertyDefinitions))
								return false;
							if (field.searchString.StartsWith("article-"))
							{
								Interaction interaction = null;
								// Substring(8) drops the eight-character "article-" prefix, so
								// "article-42" looks up "42". The interaction must exist and have
								// composition.findAnswer, or the field is rejected.
								if (!context.tenant.interactions.LookForInteraction(field.searchString.Substring(8), ref interaction, ierror, context))
									return false;
								if (interaction == null || interaction.composition == null || interaction.composition.findAnswer == null)
									return ierror.UserError(context, "Invalid article subscription ID specified: {0}", field.searchString);
							}
							else if (field.searchString.StartsWith("campaign-"))
							{
								if (!context.connection.CheckRefresh(ierror, context, context.tenant.massMailing))
									return false;
								// Substring(9) drops the nine-character "campaign-" prefix.
								if (context.tenant.massMailing.campaignsByID.Get(field.searchString.Substring(9)) == null)
									return ierror.UserError(context, "Invalid campaign ID specified: {0}", field.searchString);
							}
							else
							{
								if (!context.connection.CheckRefresh(ierror, context, context.tenant.contactPropertyDefinitions, context.tenant.massMailing))
									return false;
								if (context.tenant.massMailing.listsByID.Get(field.searchString) == null)
									return ierror.UserError(context, "Invalid mailing list ID specified: {0}", field.searchString);
							}
							// Opted-out variants search the opt-out subscriptions property, and
							// the others search the subscriptions property. The "-not" variants
							// set doInverseSearch. The pattern built above is overwritten with the
							// raw searchString, so no wildcards apply here.
							part.propertyID = (field.fieldID.Comp("opted-out") || field.fieldID.Comp("opted-out-not") ? context.tenant.contactPropertyDefinitions.propertySubscriptionsOptOut : context.tenant.contactPropertyDefinitions.propertySubscriptions).propertyID;
							part.doInverseSearch = field.fieldID.Comp("subscribed-not") || field.fieldID.Comp("opted-out-not");
							part.likeClause = field.searchString;
						}
						else
						{
							if (!context.connection.CheckRefresh(ierror, context, context.tenant.contactPropertyDefinitions))
								return false;
							// Any other field ID must name a defined contact property that
							// IsSpecialUse does not flag.
							var cp = context.tenant.contactPropertyDefinitions.definitionsByID.Get(field.fieldID);
							if (cp == null || context.tenant.contactPropertyDefinitions.IsSpecialUse(cp))
								return ierror.UserError(context, "Invalid property ID specified: {0}", field.fieldID);
							part.propertyID = cp.propertyID;
						}

						orGroup.parts.Add(part);
					}
				}
				return true;
			}
			catch (Exception ex)
			{
				return ierror.ExceptionError(context, ex);
			}
		}

		public class SearchAdvancedParameter
		{
			public DateTime? timeStart;
			public DateTime? timeEnd;
			public string timeStartUtc;
			public string timeEndUtc;

			/// <summary>
			/// With XmlElement on the list, each SearchGroup serializes as a repeated &lt;group&gt;
			/// element with no wrapping list element; fields below do the same as &lt;field&gt;.
			/// </summary>
			[XmlElement(IsNullable = false, ElementName = "group")]
			public List<SearchGroup> groups = new List<SearchGroup>();
		}

		public class SearchParameterField
		{
			public string where;
			public string fieldID;
			public string searchString;

			public SearchParameterField()
			{
			}

			public SearchParameterField(string where, string fieldID, string searchString)
			{
				this.where = where;
				this.fieldID = fieldID;
				this.searchString = searchString;
			}
		}

		public class SearchGroup
		{
			public bool disregard = false;

			[XmlElement(IsNullable = false, ElementName = "field")]
			public List<SearchParameterField> fields = new List<SearchParameterField>();
		}

		/// <summary>
		/// Members are matched against SearchParameterField.where through ToString, so renaming one
		/// changes the accepted input text. The value entire matches no branch and so adds no
		/// wildcard.
		/// </summary>
		public enum SearchLocation
		{
			anywhere,
			start,
			end,
			entire
		}
	}
}
