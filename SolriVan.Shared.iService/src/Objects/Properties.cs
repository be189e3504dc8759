/*
 * Builds the client-side view of contact properties and interaction properties, and checks values
 * sent back for them. Contact properties go through CollectCustProp or CollectAgentSettings. Each
 * checks segment access, picks an IPropertyFilter and calls CollectProperties, which groups
 * definitions by owner segment and fills each group with choices, values and logins.
 * CollectPropertySummary does the same definition pass but returns only property IDs that have
 * values. Interaction properties go through GetMessageProperties, GetCaseProperties or
 * GetTopicInteractionProperties; each first calls GetVisibleDefinitions, and the first two then
 * hand the definitions to GetAccessibleProperties. Each static method returns false when a step it
 * calls returns false, and otherwise returns what ierror gives back for user, internal or
 * exception errors.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using SolriVan;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Objects.FormMaker;
using Sample;

namespace SolriVan.Shared.iService.Objects {
	public class Properties {
		/// <summary>
		/// Name slots, one for each static method below. Each is passed by ref into that method's
		/// Context constructor.
		/// </summary>
		static string nameCollectCustProp;
		static string nameCollectAgentSettings;
		static string nameCollectProperties;
		static string nameCollectPropertySummary;
		static string nameValidateValues;
		static string nameGetAccessibleProperties;
		static string nameGetVisibleDefinitions;
		static string nameGetMessageProperties;
		static string nameGetCaseProperties;
		static string nameGetTopicInteractionProperties;

		/// <summary>
		/// The arguments alternate lowercase type keys with capitalized labels. The keys are the
		/// same strings that ValidateValues tests valueSpecialType against.
		/// </summary>
		public static StringTable<string> sqlTypes = new StringTable<string>("text", "Text", "date", "Date", "datetime", "DateTime", "int", "Integer", "number", "Number");

		/// <summary>
		/// One property as sent to the client. The collecting methods copy or derive the type flags
		/// and isMultiLine, isReadOnly and isRequired from its definition. valueChoices holds the
		/// allowed values, descriptionChoices the allowed descriptions, and values the current
		/// values. Because the lists use XmlElement, XmlSerializer writes each item as a repeated
		/// element named value, valueChoice or descriptionChoice, with no wrapper element.
		/// </summary>
		public class Property {
			public string propertyID;
			public string name;
			public bool isDate;
			public bool isDatetime;
			public bool isInteger;
			public bool isNumber;
			public bool allowMultiple;
			public bool hasDescriptions;
			public bool isMultiLine;
			public bool isReadOnly;
			public bool isRequired;
			[XmlElement(IsNullable = false, ElementName = "value")]
			public List<PropertyValue> values = new List<PropertyValue>();
			[XmlElement(IsNullable = false, ElementName = "valueChoice")]
			public List<string> valueChoices = new List<string>();
			[XmlElement(IsNullable = false, ElementName = "descriptionChoice")]
			public List<string> descriptionChoices = new List<string>();
		}

		/// <summary>
		/// Properties that come from one owner segment. Root segments are named "Global". logins is
		/// only created for a root-segment group whose filter includes logins, so it can be null.
		/// The inclusion test in CollectProperties checks for null before reading Count.
		/// </summary>
		public class PropertyGroup {
			public string name;
			[XmlElement(IsNullable = false, ElementName = "login")]
			public List<PropertyLogin> logins;
			public bool canModifyLogins;
			[XmlElement(IsNullable = false, ElementName = "property")]
			public List<Property> properties = new List<Property>();
		}

		/// <summary>
		/// One value of a property: text with an optional description, plus optional date,
		/// date/time, integer and number forms. The dates are stored as UTC strings. Ordering,
		/// equality and hashing use only description and value; the typed fields are ignored.
		/// </summary>
		public class PropertyValue : IComparable<PropertyValue>, IEqualityComparer<PropertyValue> {
			public string description;
			public string value;
			public string valueDateUtc;
			public string valueDatetimeUtc;
			public int? valueInt;
			public decimal? valueNumber;

			/// <summary>
			/// Field-by-field copy. GetAccessibleProperties uses it so the values it returns are
			/// new objects and not the container's own items.
			/// </summary>
			public PropertyValue (PropertyValue other) {
				this.description = other.description;
				this.value = other.value;
				this.valueDateUtc = other.valueDateUtc;
				this.valueDatetimeUtc = other.valueDatetimeUtc;
				this.valueInt = other.valueInt;
				this.valueNumber = other.valueNumber;
			}

			/// <summary>
			/// Nullable dates are turned into strings through CompareID.ToUtcString. ValidateValues
			/// later tests those strings with CompareID.EmptyID.
			/// </summary>
			public PropertyValue (string description, string value, DateTime? valueDate, DateTime? valueDatetime, int? valueInt, decimal? valueNumber) {
				this.description = description;
				this.value = value;
				this.valueDateUtc = CompareID.ToUtcString(valueDate);
				this.valueDatetimeUtc = CompareID.ToUtcString(valueDatetime);
				this.valueInt = valueInt;
				this.valueNumber = valueNumber;
			}

			public PropertyValue () {
			}

			/// <summary>
			/// Orders by description first and uses value only to break ties. For example,
			/// ("Home","b") sorts before ("Work","a"), and ("Home","a") sorts before ("Home","b").
			/// Both sides go through String.NotNull before the culture-sensitive string CompareTo.
			/// </summary>
			public int CompareTo (PropertyValue other) {
				int comp1 = String.NotNull(description).CompareTo(String.NotNull(other.description));
				if (comp1 != 0) {
					return comp1;
				} else {
					return String.NotNull(value).CompareTo(String.NotNull(other.value));
				}
			}

			/// <summary>
			/// Two values count as equal exactly when CompareTo returns 0, which means same
			/// description and same value.
			/// </summary>
			public bool Equals (PropertyValue x, PropertyValue y) {
				return x.CompareTo(y) == 0;
			}

			/// <summary>
			/// Hashes the same two fields as CompareTo, using current-culture rules, so values that
			/// compare equal hash alike. unchecked lets the multiply-by-31 combination wrap on
			/// overflow instead of throwing.
			/// </summary>
			public int GetHashCode (PropertyValue obj) {
				return unchecked(StringComparer.CurrentCulture.GetHashCode(String.NotNull(obj.description)) * 31 + StringComparer.CurrentCulture.GetHashCode(String.NotNull(obj.value)));
			}
		}

		public class SetProperty {
			public string propertyID;
			/// <summary>
			/// Builds a set request for a single plain-text value. The description and all typed
			/// fields are null.
			/// </summary>
			public static SetProperty SingleString (string propertyID, string value) {
				SetProperty setProperty = new SetProperty {propertyID = propertyID};
				setProperty.values = new List<PropertyValue> {new PropertyValue(null, value, null, null, null, null)};
				return setProperty;
			}

			[XmlElement(IsNullable = false, ElementName = "value")]
			public List<PropertyValue> values = new List<PropertyValue>();
		}

		public class PropertyLogin {
			public string name;
			public string type;
		}

		/// <summary>
		/// Shape of a set request: SetProperty entries under repeated property elements and login
		/// entries under repeated login elements.
		/// </summary>
		public class CustomerInfoSetDetailsAdvancedParameter {
			public bool setLogins;

			[XmlElement(IsNullable = false, ElementName = "property")]
			public List<SetProperty> properties = new List<SetProperty>();
			[XmlElement(IsNullable = false, ElementName = "login")]
			public List<PropertyLogin> logins = new List<PropertyLogin>();
		}

		/// <summary>
		/// Allows everything: every property, logins, login changes, passwords, OpenID, and setting
		/// any property.
		/// </summary>
		public class FilterSystem : IPropertyFilter {
			public bool IncludeProperty (ContactPropertyDefinition property) {
				return true;
			}

			public bool IncludeProperty (ContactPropertyDefinition property, ContactProperties values) {
				return true;
			}

			public bool IncludeLogins () {
				return true;
			}

			public bool CanModifyLogins () {
				return true;
			}

			public bool CanSetPassword () {
				return true;
			}

			public bool AllowSet (ContactPropertyDefinition property) {
				return true;
			}

			public bool CanSetOpenID () {
				return true;
			}
		}

		/// <summary>
		/// Filter for a contact viewing its own account. It works from the contact passed in, and
		/// that contact decides whether agent settings are visible.
		/// </summary>
		public class FilterMyAccount : IPropertyFilter {
			public Contact contact;
			public FilterMyAccount (Contact contact) {
				this.contact = contact;
			}

			/// <summary>
			/// A definition must be owner-viewable. An agent setting is also shown only when the
			/// contact exists and has agentInfo, so a plain customer never sees agent settings
			/// here.
			/// </summary>
			public bool IncludeProperty (ContactPropertyDefinition property) {
				if (!property.isOwnerViewable) {
					return false;
				}
				if (property.isAgentSetting) {
					if (contact != null && contact.agentInfo != null) {
						return true;
					} else {
						return false;
					}
				}
				return true;
			}

			/// <summary>
			/// Drops a property the owner cannot edit when the contact has no value for it. A
			/// read-only property with one stored value is still shown, because there is something
			/// to display.
			/// </summary>
			public bool IncludeProperty (ContactPropertyDefinition property, ContactProperties values) {
				if (!property.isOwnerEditable && values.GetValueItems(property).Length < 1) {
					return false;
				}
				return true;
			}

			/// <summary>
			/// Settable only when the owner can both edit and view it. Otherwise CollectProperties
			/// marks the property isReadOnly.
			/// </summary>
			public bool AllowSet (ContactPropertyDefinition property) {
				if (!property.isOwnerEditable || !property.isOwnerViewable) {
					return false;
				}
				return true;
			}

			public bool CanSetPassword () {
				return true;
			}

			public bool CanModifyLogins () {
				return true;
			}

			public bool IncludeLogins () {
				return true;
			}

			public bool CanSetOpenID () {
				return false;
			}
		}

		/// <summary>
		/// Filter used when another party views a customer. Agent settings are excluded, and the
		/// constructor flag decides whether logins may be changed. CollectCustProp passes false.
		/// </summary>
		public class FilterCustInfo : IPropertyFilter {
			public bool canModifyLogins;
			public FilterCustInfo (bool canModifyLogins) {
				this.canModifyLogins = canModifyLogins;
			}

			public bool IncludeProperty (ContactPropertyDefinition property) {
				if (property.isAgentSetting) {
					return false;
				}
				return true;
			}

			public bool IncludeProperty (ContactPropertyDefinition property, ContactProperties values) {
				return true;
			}

			public bool AllowSet (ContactPropertyDefinition property) {
				return true;
			}

			public bool CanSetPassword () {
				return false;
			}

			public bool CanModifyLogins () {
				return canModifyLogins;
			}

			public bool IncludeLogins () {
				return true;
			}

			public bool CanSetOpenID () {
				return false;
			}
		}


		/// <summary>
		/// Used when the contact being viewed is the calling agent. It allows every property and
		/// login change but not OpenID.
		/// </summary>
		public class FilterCustInfoMe : IPropertyFilter {
			public FilterCustInfoMe () {
			}

			public bool IncludeProperty (ContactPropertyDefinition property) {
				return true;
			}

			public bool IncludeProperty (ContactPropertyDefinition property, ContactProperties values) {
				return true;
			}

			public bool AllowSet (ContactPropertyDefinition property) {
				return true;
			}

			public bool CanSetPassword () {
				return true;
			}

			public bool CanModifyLogins () {
				return true;
			}

			public bool IncludeLogins () {
				return true;
			}

			public bool CanSetOpenID () {
				return false;
			}
		}

		/// <summary>
		/// Includes only definitions flagged isAgentSetting. It turns off logins, so
		/// CollectProperties never builds a login list under this filter.
		/// </summary>
		public class FilterAgentSetting : IPropertyFilter {
			public FilterAgentSetting () {
			}

			public bool IncludeProperty (ContactPropertyDefinition property) {
				return property.isAgentSetting;
			}

			public bool IncludeProperty (ContactPropertyDefinition property, ContactProperties values) {
				return true;
			}

			public bool AllowSet (ContactPropertyDefinition property) {
				return true;
			}

			public bool CanSetPassword () {
				return false;
			}

			public bool CanModifyLogins () {
				return false;
			}

			public bool IncludeLogins () {
				return false;
			}

			public bool CanSetOpenID () {
				return false;
			}
		}

		/// <summary>
		/// The first IncludeProperty decides whether a definition joins the candidate set. The
		/// second is asked again with the contact's stored values when a contact is present.
		/// AllowSet is inverted into Property.isReadOnly, and IncludeLogins and CanModifyLogins
		/// control the login list of root-segment groups.
		/// </summary>
		public interface IPropertyFilter {
			bool IncludeProperty (ContactPropertyDefinition property);
			bool IncludeProperty (ContactPropertyDefinition property, ContactProperties values);
			bool IncludeLogins ();
			bool CanModifyLogins ();
			bool CanSetPassword ();
			bool AllowSet (ContactPropertyDefinition property);
			bool CanSetOpenID ();
		}

		/// <summary>
		/// Fills groups with the customer's visible properties. A null customer, or a customer
		/// outside the caller's segments, gives success with nothing added rather than an error.
		/// </summary>
		public static bool CollectCustProp (Block arguments, Contact customer, List<PropertyGroup> groups, Contact callingAgent, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameCollectCustProp);
			try {
				arguments.GetLocal<Connection>("connection");
				arguments.GetLocal<Tenant>("tenant");
				StringSet accessibleSegmentIDs = arguments.MakeValue<StringSet>("accessibleSegmentIDs"); // Segments accessible to the current client.

				if (customer == null) {
					return true;
				}

				if (!context.connection.CheckRefresh(ierror, context, customer)) {
					return false;
				}

				string hiddenSegmentID = null;
				if (!context.tenant.segments.GetHiddenSegmentID(ref hiddenSegmentID, ierror, context)) {
					return false;
				}

				// Membership must be loaded before customer.segmentIDs is read in the access test
				// below.
				if (!customer.LoadMembership(ierror, context)) {
					return false;
				}

				// Access needs the caller to share at least one segment with the customer, or to
				// have the hidden segment. For example, accessible {A}, customer in {B}, hidden
				// segment H not accessible: the method returns true and groups stays unchanged.
				if (!accessibleSegmentIDs.HasIntersection(customer.segmentIDs) && !accessibleSegmentIDs.Has(hiddenSegmentID)) {
					return true;
				}

				// The self filter applies only when the customer is an agent and is the same
				// object as callingAgent. Everyone else gets FilterCustInfo with login changes
				// turned off.
				IPropertyFilter filter;
				if (customer.agentInfo != null && customer == callingAgent) {
					filter = new FilterCustInfoMe();
				} else {
					filter = new FilterCustInfo(false);
				}

				if (!CollectProperties(filter, accessibleSegmentIDs, customer, groups, callingAgent, ierror, context)) {
					return false;
				}
				return true;
			} catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}

		/// <summary>
		/// Same access flow as CollectCustProp. The difference is that FilterAgentSetting restricts
		/// the output to agent-setting properties and no login list.
		/// </summary>
		public static bool CollectAgentSettings (Block arguments, Contact agent, List<PropertyGroup> groups, Contact callingAgent, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameCollectAgentSettings);
			try {
				arguments.GetLocal<Connection>("connection");
				arguments.GetLocal<Tenant>("tenant");
				StringSet accessibleSegmentIDs = arguments.MakeValue<StringSet>("accessibleSegmentIDs"); // Segments accessible to the current client.

				if (agent == null) {
					return true;
				}

				if (!context.connection.CheckRefresh(ierror, context, agent)) {
					return false;
				}

				string hiddenSegmentID = null;
				if (!context.tenant.segments.GetHiddenSegmentID(ref hiddenSegmentID, ierror, context)) {
					return false;
				}

				if (!agent.LoadMembership(ierror, context)) {
					return false;
				}

				if (!accessibleSegmentIDs.HasIntersection(agent.segmentIDs) && !accessibleSegmentIDs.Has(hiddenSegmentID)) {
					return true;
				}

				if (!CollectProperties(new FilterAgentSetting(), accessibleSegmentIDs, agent, groups, callingAgent, ierror, context)) {
					return false;
				}
				return true;
			} catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}

		/// <summary>
		/// Works in two passes. The first pass collects the definitions that pass the filter and
		/// the segment check, keyed by owner segment. The second pass turns each segment's list
		/// into a PropertyGroup with choices, current values and, for root segments, logins. groups
		/// is only appended to, so earlier contents of the list are kept. contact may be null,
		/// which gives empty definitions without values.
		/// </summary>
		public static bool CollectProperties (IPropertyFilter filter, StringSet accessibleSegmentIDs, Contact contact, List<PropertyGroup> groups, Contact callingAgent, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameCollectProperties);
			try {
				// check data
				if (contact != null) {
					if (!context.connection.CheckRefresh(ierror, context, contact, contact.properties)) {
						return false;
					}
				}
				// The definition set is refreshed before it is enumerated, because the loop reads
				// its definitionsByID directly.
				if (!context.connection.CheckRefresh(ierror, context, context.tenant.contactPropertyDefinitions)) {
					return false;
				}

				// create list of visible property definitions
				MultiMap<string, ContactPropertyDefinition, ContactPropertyDefinition.List> matchingBySegment = new MultiMap<string, ContactPropertyDefinition, ContactPropertyDefinition.List>();
				foreach (ContactPropertyDefinition definition in context.tenant.contactPropertyDefinitions.definitionsByID.Values) {
					// Special-use definitions are skipped entirely, whatever the filter says.
					if (!context.tenant.contactPropertyDefinitions.IsSpecialUse(definition)) {
						if (!context.connection.CheckRefresh(ierror, context, definition)) {
							return false;
						}
						if (filter.IncludeProperty(definition)) {
							// A shared definition is visible from any segment. Otherwise its owner
							// segment must be one the caller can access.
							if (definition.isShared || accessibleSegmentIDs.Has(definition.ownerSegmentID)) {
								Segment segment = null;
								if (!context.tenant.segments.LoadSegment(definition.ownerSegmentID, ref segment, ierror, context)) {
									return false;
								}
								matchingBySegment.Add(definition.ownerSegmentID, definition);
							}
						}
					}
				}

				// list definitions by group
				foreach (var list in matchingBySegment.SortedLists()) {
					// Groups come out in the order of SortedLists. Each list holds definitions of
					// one owner segment, so any member gives the segment to load.
					PropertyGroup group = new PropertyGroup();
					Segment segment = null;
					if (!context.tenant.segments.LoadSegment(list.GetAny().ownerSegmentID, ref segment, ierror, context)) {
						return false;
					}
					// A segment with no parent is shown as "Global", and a child segment under its
					// own name. This root test also decides below whether logins are attached.
					if (CompareID.EmptyID(segment.parentID)) {
						group.name = "Global";
					} else {
						group.name = segment.name;
					}
					foreach (ContactPropertyDefinition definition in list.SegmentOrderSorted) {
						if (!context.connection.CheckRefresh(ierror, context, definition)) {
							return false;
						}
						if (contact == null || filter.IncludeProperty(definition, contact.properties)) {
							Property property = new Property();
							property.propertyID = definition.propertyID;
							property.name = definition.name;
							property.allowMultiple = definition.allowMultiple;
							property.hasDescriptions = definition.hasDescriptions;
							property.isMultiLine = definition.isMultiLine;
							// The filter's AllowSet decides editability here, not the definition
							// alone.
							property.isReadOnly = !filter.AllowSet(definition);
							property.isDate = definition.IsDate();
							property.isDatetime = definition.IsDatetime();
							property.isInteger = definition.IsInteger();
							property.isNumber = definition.IsNumber();
							// Date, date/time, integer and number properties are always
							// single-line, even if the definition says multi-line.
							if (definition.IsDate() || definition.IsDatetime() || definition.IsInteger() || definition.IsNumber()) {
								property.isMultiLine = false;
							}
							// Choices are appended from up to three sources in this order: a
							// detail list, another property's values on the same contact, and the
							// contact's logins.
							if (CompareID.NotEmpty(definition.valueDetailTypeID)) {
								AdditionalDetail detail = null;
								if (!context.tenant.lists.LoadDetail(definition.valueDetailTypeID, ref detail, ierror, context)) {
									return false;
								}
								property.valueChoices.AddRange(detail.values.Values);
							}
							// Choices that come from another property need a contact. Without one,
							// continue skips this property entirely, so it is not added to the
							// group. The login case below does the same.
							if (CompareID.NotEmpty(definition.valuePropertyID)) {
								if (contact == null) {
									continue;
								}
								if (!context.connection.CheckRefresh(ierror, context, context.tenant.contactPropertyDefinitions)) {
									return false;
								}
								ContactPropertyDefinition valueDefinition = context.tenant.contactPropertyDefinitions.definitionsByID.Get(definition.valuePropertyID);
								if (!context.connection.CheckRefresh(ierror, context, valueDefinition)) {
									return false;
								}
								string[] values = contact.properties.GetValueStrings(valueDefinition);
								// When the source property has no values, one empty-string choice
								// is offered. The client then gets a one-item list and not an
								// empty one.
								if (values == null || values.Length == 0) {
									values = new []{""};
								}
								property.valueChoices.AddRange(values);
							}
							if (Compare.Comp(definition.valueSpecialType, "login")) {
								if (contact == null) {
									continue;
								}
								foreach (Contact.Login login in contact.logins.Values) {
									property.valueChoices.Add(login.name);
								}
							}
							// Description choices are offered only for multi-value properties that
							// have a description detail list.
							if (definition.allowMultiple && CompareID.NotEmpty(definition.descriptionDetailTypeID)) {
								AdditionalDetail detail = null;
								if (!context.tenant.lists.LoadDetail(definition.descriptionDetailTypeID, ref detail, ierror, context)) {
									return false;
								}
								property.descriptionChoices.AddRange(detail.values.Values);
							}
							// Current values are copied from the contact's stored items, typed
							// parts included. With no contact the property has no values.
							if (contact != null) {
								foreach (ContactProperties.Value.Item item in contact.properties.GetValueItems(definition)) {
									PropertyValue value = new PropertyValue(item.description, item.value, item.valueDate, item.valueDatetime, item.valueInt, item.valueNumber);
									if (definition.hasDescriptions) {
										value.description = item.description;
									}
									property.values.Add(value);
								}
							}
							group.properties.Add(property);
						}
					}
					// Logins are attached only to the root-segment group, and only when the filter
					// includes logins. In that case the list is non-null even if it ends up empty.
					if (CompareID.EmptyID(segment.parentID)) { // don't include these for custom segmentations
						if (filter.IncludeLogins()) {
							group.logins = new List<PropertyLogin>();
							if (contact != null) {
								foreach (Contact.Login login in contact.logins.Values) {
									PropertyLogin loginItem = new PropertyLogin { name = login.name, type = login.type};
									group.logins.Add(loginItem);
								}
							}
							// If the contact has no logins but the filter allows changes, one
							// blank Email login is added as a starting entry. That entry alone is
							// enough to keep the group in the result.
							if (group.logins.Count < 1 && filter.CanModifyLogins()) {
								PropertyLogin loginItem = new PropertyLogin { name = "", type = "Email"};
								group.logins.Add(loginItem);
							}
							ContactType callerType = null;
							ContactType contactType = null;
							if (callingAgent != null) {
								if (!context.tenant.contactTypes.LoadContactType(callingAgent.typeID, ref callerType, ierror, context)) {
									return false;
								}
							}
							if (contact != null) {
								if (!context.tenant.contactTypes.LoadContactType(contact.typeID, ref contactType, ierror, context)) {
									return false;
								}
							}
							// Viewing yourself always allows login changes. The test is by
							// reference, so a null contact with a null callingAgent also lands
							// here. Otherwise IsGreaterThan sets the flag by comparing the
							// caller's type with the contact's. Without a calling agent the flag
							// keeps its default of false.
							if (contact == callingAgent) {
								group.canModifyLogins = true;
							} else {
								if (callerType != null) {
									if (!callerType.IsGreaterThan(contactType, ref group.canModifyLogins, ierror, context)) {
										return false;
									}
								}
							}
						}
					}
					// A group is kept only if it has at least one login or property. For example,
					// a non-root segment whose definitions were all filtered out is dropped.
					if ((group.logins != null && group.logins.Count >= 1) || group.properties.Count >= 1) {
						groups.Add(group);
					}
				}
				return true;
			} catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}

		/// <summary>
		/// Same first pass as CollectProperties. It then appends to summary one SetProperty for
		/// each visible property that has at least one stored value, with no groups, choices or
		/// logins. With a null contact nothing is added, because no property gets values.
		/// </summary>
		public static bool CollectPropertySummary (IPropertyFilter filter, StringSet accessibleSegmentIDs, Contact contact, List<SetProperty> summary, Contact callingAgent, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameCollectPropertySummary);
			try {
				// check data
				if (contact != null) {
					if (!context.connection.CheckRefresh(ierror, context, contact, contact.properties)) {
						return false;
					}
				}
				if (!context.connection.CheckRefresh(ierror, context, context.tenant.contactPropertyDefinitions)) {
					return false;
				}

				// create list of visible property definitions
				MultiMap<string, ContactPropertyDefinition, ContactPropertyDefinition.List> matchingBySegment = new MultiMap<string, ContactPropertyDefinition, ContactPropertyDefinition.List>();
				foreach (ContactPropertyDefinition definition in context.tenant.contactPropertyDefinitions.definitionsByID.Values) {
					if (!context.tenant.contactPropertyDefinitions.IsSpecialUse(definition)) {
						if (!context.connection.CheckRefresh(ierror, context, definition)) {
							return false;
						}
						if (filter.IncludeProperty(definition)) {
							if (definition.isShared || accessibleSegmentIDs.Has(definition.ownerSegmentID)) {
								Segment segment = null;
								if (!context.tenant.segments.LoadSegment(definition.ownerSegmentID, ref segment, ierror, context)) {
									return false;
								}
								matchingBySegment.Add(definition.ownerSegmentID, definition);
							}
						}
					}
				}

				// copy groups to client
				foreach (var list in matchingBySegment.SortedLists()) {
					Segment segment = null;
					if (!context.tenant.segments.LoadSegment(list.GetAny().ownerSegmentID, ref segment, ierror, context)) {
						return false;
					}
					foreach (ContactPropertyDefinition definition in list.SegmentOrderSorted) {
						if (!context.connection.CheckRefresh(ierror, context, definition)) {
							return false;
						}
						if (contact == null || filter.IncludeProperty(definition, contact.properties)) {
							SetProperty property = new SetProperty();
							property.propertyID = definition.propertyID;
							if (contact != null) {
								foreach (ContactProperties.Value.Item item in contact.properties.GetValueItems(definition)) {
									PropertyValue value = new PropertyValue(item.description, item.value, item.valueDate, item.valueDatetime, item.valueInt, item.valueNumber);
									if (definition.hasDescriptions) {
										value.description = item.description;
									}
									property.values.Add(value);
								}
							}
							// Properties without values are left out, so summary lists only what
							// is actually set.
							if (property.values.Count >= 1) {
								summary.Add(property);
							}
						}
					}
				}
				return true;
			} catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}

		/// <summary>
		/// Checks values for one property definition and may rewrite them in place. isValid is set
		/// to true only on success. On failure it stays false, and the method returns what ierror
		/// returns. Descriptions are checked first. The value rule comes from the first match in
		/// this order: value detail list, source property, logins, then the text, date, datetime,
		/// int or number type. An empty values list passes every branch that loops.
		/// </summary>
		public static bool ValidateValues (string contactID, string propertyID, string propertyName, bool hasDescriptions, string descriptionDetailTypeID, string valueDetailTypeID, string valuePropertyID, string valueSpecialType, List<PropertyValue> values, ref bool isValid, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameValidateValues);
			try {
				isValid = false;
				// Every description must be a key of the description detail list. A missing or
				// empty description gets a different message from an unknown one.
				if (hasDescriptions && CompareID.NotEmpty(descriptionDetailTypeID)) {
					foreach (PropertyValue value in values) {
						string description = value != null && value.description != null ? value.description : null;
						AdditionalDetail detail = null;
						if (!context.tenant.lists.LoadDetail(descriptionDetailTypeID, ref detail, ierror, context)) {
							return false;
						}
						if (description == null || !detail.values.Has(description)) {
							if (Compare.Empty(description)) {
								return ierror.UserError(context, "Must specify description for property of type '{0}'.", propertyName);
							} else {
								return ierror.UserError(context, "Invalid description specified for property '{0}': {1}", propertyName, description);
							}
						}
					}
				}
				// Each value must be a key of the detail list and is replaced with what
				// detail.values.Value returns for that key. If a later value fails, the earlier
				// ones have already been rewritten.
				if (CompareID.NotEmpty(valueDetailTypeID)) {
					AdditionalDetail detail = null;
					if (!context.tenant.lists.LoadDetail(valueDetailTypeID, ref detail, ierror, context)) {
						return false;
					}
					foreach (PropertyValue value in values) {
						string key = value != null && value.value != null ? value.value : null;
						if (key == null || !detail.values.Has(key)) {
							return ierror.UserError(context, "Invalid value specified for property '{0}': {1}", propertyName, key);
						}
						value.value = detail.values.Value(key);
					}
					isValid = true;
					return true;
				} else if (CompareID.NotEmpty(valuePropertyID)) {
					if (contactID == null) {
						return ierror.UserError(context, "Can't set contact properties typed to another contact property without a contact.");
					}
					Contact contact = null;
					if (!context.tenant.contacts.LookForContact(contactID, ref contact, ierror, context)) {
						return false;
					}
					if (!context.connection.CheckRefresh(ierror, context, context.tenant.contactPropertyDefinitions)) {
						return false;
					}
					var valueDefinition = context.tenant.contactPropertyDefinitions.definitionsByID.Get(valuePropertyID);
					if (valueDefinition == null) {
						return ierror.InternalError(context, "Invalid contact property ID: {0}", valuePropertyID);
					}
					if (!context.connection.CheckRefresh(ierror, context, valueDefinition)) {
						return false;
					}
					StringSet strings = new StringSet();
					strings.Add(contact.properties.GetValueStrings(valueDefinition));
					foreach (PropertyValue value in values) {
						if (!strings.Has(value.value)) {
							return ierror.UserError(context, "Invalid value specified for property '{0}': {1}", propertyName, value.value);
						}
						value.value = strings.Value(value.value);
					}
					isValid = true;
					return true;
				} else if (Compare.Comp(valueSpecialType, "login")) {
					if (contactID == null) {
						return ierror.UserError(context, "Can't set contact properties typed to contact logins without a contact.");
					}
					Contact contact = null;
					if (!context.tenant.contacts.LookForContact(contactID, ref contact, ierror, context)) {
						return false;
					}
					foreach (PropertyValue value in values) {
						Contact.Login login = contact.logins[value.value];
						if (login == null) {
							return ierror.UserError(context, "Invalid value specified for property '{0}': {1}", propertyName, value.value);
						}
						value.value = login.name;
					}
					isValid = true;
					return true;
				} else if (CompareID.SameID(valueSpecialType, "text")) {
					isValid = true;
					return true;
				} else if (CompareID.SameID(valueSpecialType, "date")) {
					foreach (PropertyValue value in values) {
						if (CompareID.EmptyID(value.valueDateUtc)) {
							return ierror.UserError(context, "Date value not specified for date property {0}", propertyName);
						}
					}
					isValid = true;
					return true;
				} else if (CompareID.SameID(valueSpecialType, "datetime")) {
					foreach (PropertyValue value in values) {
						if (CompareID.EmptyID(value.valueDatetimeUtc)) {
							return ierror.UserError(context, "Value not specified for date/time property {0}", propertyName);
						}
					}
					isValid = true;
					return true;
				} else if (CompareID.SameID(valueSpecialType, "int")) {
					foreach (PropertyValue value in values) {
						if (!value.valueInt.HasValue) {
							return ierror.UserError(context, "Integer value not specified for integer property {0}", propertyName);
						}
					}
					isValid = true;
					return true;
				} else if (CompareID.SameID(valueSpecialType, "number")) {
					foreach (PropertyValue value in values) {
						if (!value.valueNumber.HasValue) {
							return ierror.UserError(context, "Number value not specified for number property {0}", propertyName);
						}
					}
					isValid = true;
					return true;
				} else {
					return ierror.InternalError(context, "Unknown value type in property definition: {0}", propertyID);
				}
			} catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}

		/// <summary>
		/// Builds groups for definitions already gathered by segment, filling in values from the
		/// given container. A definition without values is shown only when the "hide empty" test
		/// below allows it. Callers pass in the topic, customer and container that the choices and
		/// values come from.
		/// </summary>
		static bool GetAccessibleProperties (Topic topic, Contact customer, InteractionPropertyDefinition.List[] definitions, InteractionPropertyContainer values, bool isAgent, bool displayEmpty, bool readOnly, List<PropertyGroup> resultGroups, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameGetAccessibleProperties);
			try {
				foreach (InteractionPropertyDefinition.List list in definitions) {
					PropertyGroup group = new PropertyGroup();
					Segment segment = null;
					if (!context.tenant.segments.LoadSegment(list.GetAny().segmentID, ref segment, ierror, context)) {
						return false;
					}
					if (CompareID.EmptyID(segment.parentID)) {
						group.name = "Global";
					} else {
						group.name = segment.name;
					}
					// list definitions in a group
					foreach (InteractionPropertyDefinition definition in list.SegmentOrderSorted) {
						if (!context.connection.CheckRefresh(ierror, context, definition)) {
							return false;
						}
						Property property = new Property();
						// list values in a definition
						foreach (PropertyValue subitem in values.GetValueItems(definition)) {
							// Values are copied, so later edits to the result do not touch the
							// container's items.
							PropertyValue value = new PropertyValue(subitem);
							property.values.Add(value);
						}
						// if we have nothing to show, skip the item
						if (!topic.LoadProperties(ierror, context)) {
							return false;
						}
						var notInTopic = !topic.propertyIDs.Has(definition.propertyID);
						var notSettable = !values.CanSetProperty(definition);
						var notOwnerEditable = !isAgent && !definition.isOwnerEditable;
						// An empty property is hidden unless displayEmpty is on and the property
						// is in the topic, settable on the container, and editable by this user.
						// For example, a non-agent with a definition that is not owner-editable
						// never sees it empty, though stored values still show.
						var hideEmpty = !displayEmpty || notInTopic || notSettable || notOwnerEditable;

						if (property.values.Count >= 1 || !hideEmpty) {
							// set definition properties
							property.propertyID = definition.propertyID;
							property.name = definition.name;
							property.allowMultiple = definition.allowMultiple;
							property.hasDescriptions = definition.hasDescriptions;
							property.isMultiLine = definition.isMultiLine;
							property.isDate = definition.IsDate();
							property.isDatetime = definition.IsDatetime();
							property.isInteger = definition.IsInteger();
							property.isNumber = definition.IsNumber();
							// A property is marked required only when it would also be shown
							// empty. A property shown only because it has values is not required
							// here.
							property.isRequired = definition.isRequired && !hideEmpty;
							if (definition.IsDate() || definition.IsDatetime() || definition.IsInteger() || definition.IsNumber()) {
								property.isMultiLine = false;
							}
							// The readOnly argument makes every property read-only. Otherwise only
							// non-agents on properties they cannot edit are read-only.
							property.isReadOnly = (!isAgent && !definition.isOwnerEditable) || readOnly;
							// get allowed data from details
							if (CompareID.NotEmpty(definition.detailTypeID)) {
								AdditionalDetail detail = null;
								if (!context.tenant.lists.LoadDetail(definition.detailTypeID, ref detail, ierror, context)) {
									return false;
								}
								property.valueChoices.AddRange(detail.values.Values);
							}
							// get allowed data from another customer property
							if (definition.valuePropertyDefinition != null) {
								if (!context.connection.CheckRefresh(ierror, context, definition.valuePropertyDefinition, customer, customer.properties)) {
									return false;
								}
								property.valueChoices.AddRange(customer.properties.GetValueStrings(definition.valuePropertyDefinition));
							}
							// special case for logins
							if (Compare.Comp(definition.valueSpecialType, "login")) {
								foreach (Contact.Login login in customer.logins.Values) {
									property.valueChoices.Add(login.name);
								}
							}
							// get descriptions
							if (definition.allowMultiple && CompareID.NotEmpty(definition.descriptionDetailTypeID)) {
								AdditionalDetail detail = null;
								if (!context.tenant.lists.LoadDetail(definition.descriptionDetailTypeID, ref detail, ierror, context)) {
									return false;
								}
								property.descriptionChoices.AddRange(detail.values.Values);
							}
							// add it to the list
							group.properties.Add(property);
						}
					}
					// if we added any items to the group, add it to the list
					if (group.properties.Count > 0) {
						resultGroups.Add(group);
					}
				}
				return true;
			} catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}

		/// <summary>
		/// Adds each interaction property definition that is shared or in an accessible segment,
		/// keyed by its segment. Non-agents only get definitions flagged isOwnerViewable. Unlike
		/// the contact pass, no definitions are skipped as special-use.
		/// </summary>
		public static bool GetVisibleDefinitions (StringSet accessibleSegmentIDs, bool isAgent, MultiMap<string, InteractionPropertyDefinition, InteractionPropertyDefinition.List> definitions, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameGetVisibleDefinitions);
			try {
				if (!context.connection.CheckRefresh(ierror, context, context.tenant.interactionPropertyDefinitions)) {
					return false;
				}
				foreach (InteractionPropertyDefinition definition in context.tenant.interactionPropertyDefinitions.definitionsByID.Values) {
					if (!context.connection.CheckRefresh(ierror, context, definition)) {
						return false;
					}
					if (definition.isShared || accessibleSegmentIDs.Has(definition.segmentID)) {
						if (isAgent || definition.isOwnerViewable) {
							definitions.Add(definition.segmentID, definition);
						}
					}
				}
				return true;
			} catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}

		/// <summary>
		/// A null interaction gives success with no groups. Otherwise the interaction's own
		/// properties are both the value container and the settability check, and its topic decides
		/// which empty properties may show.
		/// </summary>
		public static bool GetMessageProperties (Interaction interaction, StringSet accessibleSegmentIDs, bool isAgent, bool displayEmpty, bool readOnly, List<PropertyGroup> result, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameGetMessageProperties);
			try {
				if (interaction == null) {
					return true;
				}
				if (!context.connection.CheckRefresh(ierror, context, interaction.properties)) {
					return false;
				}
				MultiMap<string, InteractionPropertyDefinition, InteractionPropertyDefinition.List> definitions = new MultiMap<string, InteractionPropertyDefinition, InteractionPropertyDefinition.List>();
				if (!GetVisibleDefinitions(accessibleSegmentIDs, isAgent, definitions, ierror, context)) {
					return false;
				}
				if (!GetAccessibleProperties(interaction.topic, interaction.Customer, definitions.SortedLists(), interaction.properties, isAgent, displayEmpty, readOnly, result, ierror, context)) {
					return false;
				}
				return true;
			} catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}

		/// <summary>
		/// Uses the case found under the interaction's threadID as the value container. The
		/// thread's root interaction, or the interaction itself when threadID is empty, supplies
		/// the customer. The passed interaction still supplies the topic. No case or no thread
		/// interaction gives success with nothing added.
		/// </summary>
		public static bool GetCaseProperties (Interaction interaction, StringSet accessibleSegmentIDs, bool isAgent, bool displayEmpty, bool readOnly, List<PropertyGroup> result, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameGetCaseProperties);
			try {
				InteractionCase issue = null;
				if (!context.tenant.cases.LookForCase(interaction.threadID, ref issue, ierror, context)) {
					return false;
				}
				if (issue == null) {
					return true;
				}
				Interaction subject = interaction;
				if (!CompareID.EmptyID(interaction.threadID)) {
					if (!context.tenant.interactions.LookForInteraction(interaction.threadID, ref subject, ierror, context)) {
						return false;
					}
				}
				if (subject == null) {
					return true;
				}
				MultiMap<string, InteractionPropertyDefinition, InteractionPropertyDefinition.List> definitions = new MultiMap<string, InteractionPropertyDefinition, InteractionPropertyDefinition.List>();
				if (!GetVisibleDefinitions(accessibleSegmentIDs, isAgent, definitions, ierror, context)) {
					return false;
				}
				if (!GetAccessibleProperties(interaction.topic, subject.Customer, definitions.SortedLists(), issue, isAgent, displayEmpty, readOnly, result, ierror, context)) {
					return false;
				}
				return true;
			} catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}

		/// <summary>
		/// Lists the properties a new interaction on the given topic can take, with no current
		/// values. A definition must be visible, in the topic, accepted by definitionMatch, and
		/// either viewed by an agent or owner-editable. Since GetVisibleDefinitions already
		/// required owner-viewable for non-agents, they need both flags. customer may be null; then
		/// choices that come from the customer are skipped.
		/// </summary>
		public static bool GetTopicInteractionProperties (string topicID, InteractionPropertyDefinition.PropertyDefinitionMatch definitionMatch, Contact customer, StringSet accessibleSegmentIDs, bool isAgent, List<PropertyGroup> resultGroups, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameGetTopicInteractionProperties);
			try {
				MultiMap<string, InteractionPropertyDefinition, InteractionPropertyDefinition.List> definitions = new MultiMap<string, InteractionPropertyDefinition, InteractionPropertyDefinition.List>();
				if (!GetVisibleDefinitions(accessibleSegmentIDs, isAgent, definitions, ierror, context)) {
					return false;
				}
				// list visible definitions in groups
				foreach (InteractionPropertyDefinition.List list in definitions.SortedLists()) {
					PropertyGroup group = new PropertyGroup();
					Segment segment = null;
					if (!context.tenant.segments.LoadSegment(list.GetAny().segmentID, ref segment, ierror, context)) {
						return false;
					}
					if (CompareID.EmptyID(segment.parentID)) {
						group.name = "Global";
					} else {
						group.name = segment.name;
					}
					// Definitions are ordered by name here, not by segment order as in the other
					// builders.
					foreach (InteractionPropertyDefinition definition in list.ItemsSortedByName()) {
						if (!context.connection.CheckRefresh(ierror, context, definition)) {
							return false;
						}
						Topic topic = null;
						// The topic is loaded, and its properties too, for each definition before
						// propertyIDs is read.
						if (!context.tenant.topics.LoadTopic(topicID, ref topic, ierror, context)) {
							return false;
						}
						if (!topic.LoadProperties(ierror, context)) {
							return false;
						}
						if (topic.propertyIDs.Has(definition.propertyID) && definitionMatch(definition)) {
							if (isAgent || definition.isOwnerEditable) {
								Property property = new Property();
								property.propertyID = definition.propertyID;
								property.name = definition.name;
								property.allowMultiple = definition.allowMultiple;
								property.hasDescriptions = definition.hasDescriptions;
								property.isMultiLine = definition.isMultiLine;
								property.isDate = definition.IsDate();
								property.isDatetime = definition.IsDatetime();
								property.isInteger = definition.IsInteger();
								property.isNumber = definition.IsNumber();
								property.isRequired = definition.isRequired;
								// Every listed property is editable and keeps the definition's
								// required flag, because this list is meant for entering values.
								property.isReadOnly = false;
								if (definition.IsDate() || definition.IsDatetime() || definition.IsInteger() || definition.IsNumber()) {
									property.isMultiLine = false;
								}
								if (CompareID.NotEmpty(definition.detailTypeID)) {
									AdditionalDetail detail = null;
									if (!context.tenant.lists.LoadDetail(definition.detailTypeID, ref detail, ierror, context)) {
										return false;
									}
									property.valueChoices.AddRange(detail.values.Values);
								}
								if (definition.valuePropertyDefinition != null && customer != null) {
									if (!context.connection.CheckRefresh(ierror, context, definition.valuePropertyDefinition, customer, customer.properties)) {
										return false;
									}
									property.valueChoices.AddRange(customer.properties.GetValueStrings(definition.valuePropertyDefinition));
								}
								if (Compare.Comp(definition.valueSpecialType, "login") && customer != null) {
									foreach (Contact.Login login in customer.logins.Values) {
										property.valueChoices.Add(login.name);
									}
								}
								if (definition.allowMultiple && CompareID.NotEmpty(definition.descriptionDetailTypeID)) {
									AdditionalDetail detail = null;
									if (!context.tenant.lists.LoadDetail(definition.descriptionDetailTypeID, ref detail, ierror, context)) {
										return false;
									}
									property.descriptionChoices.AddRange(detail.values.Values);
								}
								group.properties.Add(property);
							}
						}
					}
					if (group.properties.Count > 0) {
						resultGroups.Add(group);
					}
				}
				return true;
			} catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}
	}
}
