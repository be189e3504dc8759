/*
 * Resolves a form placeholder for properties: it picks a source (customer, question, answer,
 * interaction or case) from a regex match, collects that source's property groups, and renders all
 * properties, one by ID, or one by name. Value reads the named groups, fills the group list
 * through the Properties helpers and hands it to PropertiesAll, PropertyWithID or
 * PropertyWithName, which all format values through Values. nameValue is static and passed by ref
 * to every Context, so all instances share it.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;
using SolriVan;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Objects;
using SolriVan.Shared.iService.Objects.FormMaker;
using Sample;

namespace SolriVan.Shared.iService.Objects.FormMaker
{
	public class Property: IValue
		{
		private static string		nameValue;

		/// <summary>
		/// A match is handled here only when the propsourceparam group captured non-empty text.
		/// </summary>
		public bool IsValueMatch(Match match)
			{
			return match.Groups["propsourceparam"].Value.Length > 0;
			}

		public bool Value(FormMaker parent, Block block, Match match, ref string value, IError ierror, Context caller)
			{
			Context		context;

			context = new Context(caller, ref nameValue);
			try
				{
				// Cleared first so that a false return or an exception leaves an empty string, not
				// the caller's earlier text.
				value = "";

				string				source					= match.Groups["propsourceparam"].Value;
				string				propertyID				= match.Groups["propid"].Value;
				string				name					= match.Groups["propname"].Value;
				bool				showEmpty				= match.Groups["propshowempty"].Value.Length > 0;
				bool				readonlyProperties		= match.Groups["propreadonly"].Value.Length > 0;
				bool				noDescriptions			= match.Groups["propnodescription"].Value.Length > 0;
				bool				justText				= match.Groups["proptextonly"].Value.Length > 0;
				Connection			connection				= block.GetLocal<Connection>("connection");
				StringSet			ids						= block.MakeValue<StringSet>("accessibleSegmentIDs");
				Contact				agent					= block.GetLocal<Contact>("callingAgent");
				List<Properties.PropertyGroup>	properties	= new List<Properties.PropertyGroup>();

				// A source that matches no branch leaves properties empty, so the rendering below
				// gives the empty result for the current encoding.
				if (Compare.Comp(source, "customer"))
					{
					Block.ContactSource contactSource = new Block.ContactSource("value-customer");
					if (!block.GetCustomer(match, contactSource, ierror, context))
						return false;
					if (!contactSource.LoadCustomer(block, ierror, context))
						return false;

					if (!Properties.CollectCustProp(block, contactSource.contact, properties, agent, ierror, context))
						return false;
					}
				else if (Compare.Comp(source, "question"))
					{
					// Question and answer always pass true for the access flag, while interaction
					// and case pass true only when accessLevel is Agent.
					if (!Properties.GetMessageProperties(block.GetLocal<Interaction>("question"), ids, true, showEmpty, readonlyProperties, properties, ierror, context))
						return false;
					}
				else if (Compare.Comp(source, "answer"))
					{
					if (!Properties.GetMessageProperties(block.GetLocal<Interaction>("answer"), ids, true, showEmpty, readonlyProperties, properties, ierror, context))
						return false;
					}
				else if (CompareID.SameID(source, "interaction") || CompareID.SameID(source, "case"))
					{
					Block.InteractionSource	interactionSource	= new Block.InteractionSource("value-interaction");

					if (!block.GetInteraction(match, interactionSource, ierror, context))
						return false;
					if (!interactionSource.LoadInteraction(block, ierror, context))
						return false;


					// Interaction and case load the interaction the same way and differ only in
					// which properties are collected.
					if (CompareID.SameID(source, "interaction"))
						{
						if (!Properties.GetMessageProperties(interactionSource.interaction, ids, interactionSource.accessLevel == CheckAccess.AccessLevel.Agent, showEmpty, readonlyProperties, properties, ierror, context))
							return false;
						}
					else
						{
						// For case a null interaction is skipped and leaves properties empty.
						if (interactionSource.interaction != null && !Properties.GetCaseProperties(interactionSource.interaction, ids, interactionSource.accessLevel == CheckAccess.AccessLevel.Agent, showEmpty, readonlyProperties, properties, ierror, context))
							return false;
						}
					}

				// An ID takes precedence over a name when both are given, and neither means every
				// property is rendered.
				if (Compare.Empty(propertyID) && Compare.Empty(name))
					value = PropertiesAll(parent, properties, noDescriptions);
				else if (!Compare.Empty(propertyID))
					value = PropertyWithID(parent, propertyID, properties, noDescriptions, justText);
				else if (!Compare.Empty(name))
					value = PropertyWithName(parent, name, properties, noDescriptions, justText);

				return true;
				}
			catch (Exception exception)
				{
				// The result of ierror.ExceptionError becomes this method's return value.
				return ierror.ExceptionError(context, exception);
				}
			}

		public static string PropertiesAll(FormMaker maker, List<Properties.PropertyGroup> properties, bool noDescriptions)
			{
			FormMaker.OutputEncoding	encoding = maker.Encoding;

			// Json serializes the whole group list at once, so noDescriptions has no effect there.
			if (encoding == FormMaker.OutputEncoding.Json)
				return maker.EncodeJson(new JavaScriptSerializer().Serialize(properties));
			else
				{
				string result = "";
				string separator = "";

				foreach (Properties.PropertyGroup group in properties)
					foreach (Properties.Property property in group.properties)
						if (property.values.Count >= 1)
							{
							result += separator;
							// The separator is set after the first append, so it only appears
							// between entries. For example, in Html, A=[x] and B=[y,z] give "A:
							// x<br />\r\nB: y, z".
							separator = (encoding == FormMaker.OutputEncoding.Html) ? "<br />\r\n" : "\r\n";
							result += maker.EncodePlain(property.name) + ": ";
							// justText is always false here, so every value is listed.
							result += Values(maker, property.values, noDescriptions, false);
							}

				return result;
				}
			}
		
		private static string PropertyWithID(FormMaker maker, string propertyID, List<Properties.PropertyGroup> properties, bool noDescriptions, bool justText)
			{
			foreach (Properties.PropertyGroup group in properties)
				foreach (Properties.Property property in group.properties)
					if (!CompareID.DiffID(property.propertyID, propertyID))
						return Values(maker, property.values, noDescriptions, justText);

			// With no match, the empty-list output is returned: an empty string outside Json.
			return Values(maker, new List<Properties.PropertyValue>(), noDescriptions, justText);
			}

		private static string PropertyWithName(FormMaker maker, string name, List<Properties.PropertyGroup> properties, bool noDescriptions, bool justText)
			{
			foreach (Properties.PropertyGroup group in properties)
				foreach (Properties.Property property in group.properties)
					if (Compare.Comp(property.name, name))
						return Values(maker, property.values, noDescriptions, justText);

			return Values(maker, new List<Properties.PropertyValue>(), noDescriptions, justText);
			}

		private static string Values(FormMaker maker, List<Properties.PropertyValue> values, bool noDescriptions, bool justText)
			{
			if (maker.Encoding == FormMaker.OutputEncoding.Json)
				{
				// With justText in Json, only the first value's text is returned, plain-encoded,
				// or an empty string when there are no values.
				if (!justText)
					return maker.EncodeJson(new JavaScriptSerializer().Serialize(values));
				else
					return maker.EncodePlain((values.Count > 0) ? values[0].value : "");
				}
			else
				{
				string result = "";
				string separator = "";

				foreach (Properties.PropertyValue value in values)
					{
					result += separator;
					separator = ", ";
					// A value "v" with description "d" renders as "(d) v", or as "v" when
					// noDescriptions is set. justText is not used outside Json.
					if (!Compare.Empty(value.description) && !noDescriptions)
						result += "(" + maker.EncodePlain(value.description) + ") ";
					result += maker.EncodePlain(value.value);
					}

				return result;
				}
			}
		}
	}
