/*
 * Adds, modifies or deletes user (contact) types for a tenant as one configurable action step.
 * Encode and Decode convert the five configured fields to and from the $step$ text format. The
 * nested wrapper class copies those fields out for editing and builds a fresh step from trimmed
 * values. At run time Execute resolves the fields through the block's inputs and results tables
 * and picks UsertypesAdd, UsertypesModify or UsertypesDelete from the resolved mode; Add creates
 * the type and then reuses Modify to apply its rights. Every operation first passes
 * UsertypeCanModify, and every method reports through IError, returning false for exceptions or
 * failed calls and true once a user error has been recorded.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Sample;
using SolriVan;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Database;
using SolriVan.Shared.iService.Objects.FormMaker;
using Procedures = SolriVan.Shared.iService.Database.Procedures;
namespace SolriVan.Shared.iService.Objects.ActionSteps
{
	/// <summary>
	/// Step object held in an action; its public string fields are the configuration, and the
	/// run-time work happens in Execute and the three Usertypes methods, which share no instance
	/// state beyond that configuration.
	/// </summary>
	public class AdminUsertypes : Base, Action.IActionStep
	{
		public static AdminUsertypes.ActionsActionAdminUsertypes wrapperType;
		/// <summary>
		/// The first four fields are references rather than final values: Execute passes each one
		/// to Forms.FormInputFinalize with the block's inputs and results tables to obtain the
		/// mode, type ID, details object and replacement type ID it acts on.
		/// </summary>
		public string mode;
		public string usertypeIDField;
		public string detailsField;
		public string replaceTypeIDField;
		/// <summary>
		/// Key under which UsertypesAdd stores the new type's ID in the block's results table, so
		/// later steps can refer to it.
		/// </summary>
		public string resultName;
		/// <summary>
		/// These name strings are passed by ref to each Context constructor for the matching
		/// method.
		/// </summary>
		private static string nameEncode;
		private static string nameDecode;
		private static string nameUsertypeCanModify;
		private static string nameExecute;
		private static string nameUsertypesAdd;
		private static string nameUsertypesModify;
		private static string nameUsertypesDelete;
		/// <summary>
		/// Writes a header line, one parameter per configured field, and an end line, in that
		/// order; Decode reads parameters by name, so their order does not matter to it. Returns
		/// the IError result if appending throws.
		/// </summary>
		public bool Encode(StringBuilder encoded, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref AdminUsertypes.nameEncode);
			bool result;
			try
			{
				encoded.AppendLine("$step(AdminUsertypes)$");
				AdminUsertypes.EncodeParameter(encoded, "mode", this.mode);
				AdminUsertypes.EncodeParameter(encoded, "usertypeIDField", this.usertypeIDField);
				AdminUsertypes.EncodeParameter(encoded, "detailsField", this.detailsField);
				AdminUsertypes.EncodeParameter(encoded, "replaceTypeIDField", this.replaceTypeIDField);
				AdminUsertypes.EncodeParameter(encoded, "resultName", this.resultName);
				encoded.AppendLine("$endstep$");
				result = true;
			}
			catch (Exception e)
			{
				// The value of ExceptionError becomes the method result, so the caller sees
				// whatever the error handler decides rather than a fixed false.
				result = ierror.ExceptionError(context, e);
			}
			return result;
		}
		/// <summary>
		/// Splits the encoded text into parallel name and value lists with the static Decode, then
		/// copies each value whose name matches a field.
		/// </summary>
		public bool Decode(string encoded, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref AdminUsertypes.nameDecode);
			bool result;
			try
			{
				List<string> list = new List<string>();
				List<string> list2 = new List<string>();
				// list holds parameter names and list2 holds the values at the same indexes; the
				// loop relies on both having at least list.Count entries.
				AdminUsertypes.Decode(encoded, list, list2);
				int i = 0;
				int count = list.Count;
				while (i < count)
				{
					string a = list[i];
					string text = list2[i];
					// A name that matches no field is skipped silently, and a field whose name is
					// absent keeps its current value. If a name appears twice, the later value
					// wins.
					if (Compare.Comp(a, "mode"))
					{
						this.mode = text;
					}
					else
					{
						if (Compare.Comp(a, "usertypeIDField"))
						{
							this.usertypeIDField = text;
						}
						else
						{
							if (Compare.Comp(a, "detailsField"))
							{
								this.detailsField = text;
							}
							else
							{
								if (Compare.Comp(a, "replaceTypeIDField"))
								{
									this.replaceTypeIDField = text;
								}
								else
								{
									if (Compare.Comp(a, "resultName"))
									{
										this.resultName = text;
									}
								}
							}
						}
					}
					i++;
				}
				result = true;
			}
			catch (Exception e)
			{
				result = ierror.ExceptionError(context, e);
			}
			return result;
		}
		/// <summary>
		/// Permission gate shared by all three operations: the caller must be a contact with
		/// agentInfo whose accessRights contain the tenant's Tab.Admin.UserTypes right.
		/// </summary>
		public static bool UsertypeCanModify(Contact callingAgent, AccessRights.Right.List accessRights, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref AdminUsertypes.nameUsertypeCanModify);
			bool result;
			try
			{
				// The null checks come first, so a missing agent or agentInfo is reported as
				// access denied rather than failing on a null reference.
				if (callingAgent == null || callingAgent.agentInfo == null || !accessRights.Has(context.tenant.accessRights.rightTabAdminUserTypes.right))
				{
					result = ierror.UserError(context, "Access denied (Tab.Admin.UserTypes).", new object[0]);
				}
				else
				{
					result = true;
				}
			}
			catch (Exception e)
			{
				result = ierror.ExceptionError(context, e);
			}
			return result;
		}
		/// <summary>
		/// Entry point when the step runs in a block. It resolves all four referenced inputs before
		/// looking at the mode, so a failure in any of them stops the step even when that mode
		/// would not use the value.
		/// </summary>
		public bool Execute(Block block, string descriptionCode, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref AdminUsertypes.nameExecute, "User Type Admin");
			bool result;
			try
			{
				// When an earlier step has already recorded a user error, this step does nothing
				// and returns true, leaving that error as the outcome.
				if (ierror.HaveUserError())
				{
					result = true;
				}
				else
				{
					// MakeValue is used for both tables, so they are shared with other steps
					// through the block; results gets entries from FormInputFinalize and from
					// SaveResult in UsertypesAdd.
					StringTable<string> results = block.MakeValue<StringTable<string>>("results");
					StringTable<string> stringTable = block.MakeValue<StringTable<string>>("inputs");
					string text = null;
					// text becomes the target user type ID used by modify and delete.
					if (!Forms.FormInputFinalize(this.usertypeIDField, stringTable, results, ref text, ierror, context))
					{
						result = false;
					}
					else
					{
						ContactTypes.ContactTypesGetByIDResult contactTypesGetByIDResult = null;
						if (!Forms.FormInputFinalizeObj<ContactTypes.ContactTypesGetByIDResult>(this.detailsField, stringTable, results, ref contactTypesGetByIDResult, ierror, context))
						{
							result = false;
						}
						else
						{
							// Normalises the details so the later code can dereference them: a
							// null object is replaced, the name is made non-null and trimmed, and
							// rightIDs is made non-null. Modify's blank-name test depends on this
							// trim.
							contactTypesGetByIDResult = Pointer.KeepNotNull<ContactTypes.ContactTypesGetByIDResult>(contactTypesGetByIDResult);
							contactTypesGetByIDResult.name = String.NotNull(contactTypesGetByIDResult.name).Trim();
							contactTypesGetByIDResult.rightIDs = String.NotNull<string>(contactTypesGetByIDResult.rightIDs);
							string text2 = null;
							if (!Forms.FormInputFinalize(this.replaceTypeIDField, stringTable, results, ref text2, ierror, context))
							{
								result = false;
							}
							else
							{
								string value = null;
								// The mode is itself resolved through the form inputs, so it can
								// come from a field value as well as from the step configuration.
								if (!Forms.FormInputFinalize(this.mode, stringTable, results, ref value, ierror, context))
								{
									result = false;
								}
								else
								{
									// Recognised modes are "new", "modify" and "delete"; new
									// ignores the type ID, modify ignores the replacement ID, and
									// delete ignores the details.
									if (Compare.Comp(value, "new"))
									{
										result = this.UsertypesAdd(block, contactTypesGetByIDResult, ierror, context);
									}
									else
									{
										if (Compare.Comp(value, "modify"))
										{
											result = this.UsertypesModify(block, text, contactTypesGetByIDResult, ierror, context);
										}
										else
										{
											if (Compare.Comp(value, "delete"))
											{
												result = this.UsertypesDelete(block, text, text2, ierror, context);
											}
											else
											{
												// Any other resolved mode, including an empty one,
												// becomes a user error.
												result = ierror.UserError(context, "Invalid mode for user type admin.", new object[0]);
											}
										}
									}
								}
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				result = ierror.ExceptionError(context, e);
			}
			return result;
		}
		/// <summary>
		/// Creates a type named details.name, stores its ID under resultName, and then calls
		/// UsertypesModify on the new type so the requested rights go through the same checks and
		/// commit as an edit.
		/// </summary>
		public bool UsertypesAdd(Block block, ContactTypes.ContactTypesGetByIDResult details, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref AdminUsertypes.nameUsertypesAdd, "New");
			bool result;
			try
			{
				StringTable<string> results = block.MakeValue<StringTable<string>>("results");
				Contact local = block.GetLocal<Contact>("callingAgent");
				AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
				// The permission check runs here and again inside UsertypesModify; both must pass
				// for a new type to receive rights.
				if (!AdminUsertypes.UsertypeCanModify(local, accessRights, ierror, context))
				{
					result = false;
				}
				else
				{
					if (ierror.HaveUserError())
					{
						result = true;
					}
					else
					{
						// Blank name check before uniqueness, so an empty name never reaches
						// ValidateUniqueName.
						if (CompareID.EmptyID(details.name))
						{
							result = ierror.UserError(context, "User type name can not be blank.", new object[0]);
						}
						else
						{
							// null as the second argument means no existing type is excluded from
							// the uniqueness test, unlike Modify, which passes the type's own ID.
							if (!ContactTypes.ValidateUniqueName(details.name, null, ierror, context))
							{
								result = false;
							}
							else
							{
								if (ierror.HaveUserError())
								{
									result = true;
								}
								else
								{
									ContactType contactType = null;
									if (!context.tenant.contactTypes.CreateContactType(details.name, ref contactType, ierror, context))
									{
										result = false;
									}
									else
									{
										// If creation produced no type or recorded a user error,
										// Add stops with true, and neither the result is saved nor
										// Modify run.
										if (contactType == null || ierror.HaveUserError())
										{
											result = true;
										}
										else
										{
											// The ID is saved before rights are applied, so it is
											// already in results even if UsertypesModify then
											// reports a user error.
											if (!AdminUsertypes.SaveResult(this.resultName, contactType.typeID, results, ierror, context))
											{
												result = false;
											}
											else
											{
												// The name in details equals the one just used to
												// create the type, so Modify does not normally need
												// to rename it.
												result = this.UsertypesModify(block, contactType.typeID, details, ierror, context);
											}
										}
									}
								}
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				result = ierror.ExceptionError(context, e);
			}
			return result;
		}
		/// <summary>
		/// Applies a new name and a new access-right list to an existing type. It checks each rule
		/// before ModifyIDList.Helper.Commit applies the rights changes, except that a rename is
		/// applied as soon as its own checks pass.
		/// </summary>
		public bool UsertypesModify(Block block, string usertypeID, ContactTypes.ContactTypesGetByIDResult details, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref AdminUsertypes.nameUsertypesModify, "Modify");
			bool result;
			try
			{
				Contact local = block.GetLocal<Contact>("callingAgent");
				AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
				if (!AdminUsertypes.UsertypeCanModify(local, accessRights, ierror, context))
				{
					result = false;
				}
				else
				{
					if (ierror.HaveUserError())
					{
						result = true;
					}
					else
					{
						ContactType usertype = null;
						// Resolves the ID to a loaded ContactType; a bad ID leaves usertype unset
						// and is caught by the HaveUserError check that follows.
						if (!ContactTypes.ValidateContactTypeID(usertypeID, false, ref usertype, ierror, context))
						{
							result = false;
						}
						else
						{
							if (ierror.HaveUserError())
							{
								result = true;
							}
							else
							{
								// The Super User type is fully locked: neither its name nor its
								// rights can be changed here.
								if (Compare.Comp(usertype.name, ContactType.contactTypeSuperUser))
								{
									result = ierror.UserError(context, "Can not change Super User user type.", new object[0]);
								}
								else
								{
									// details.name was trimmed in Execute, so a name of only
									// spaces has length zero here and is rejected.
									if (details.name.Length < 1)
									{
										result = ierror.UserError(context, "User type name can not be blank.", new object[0]);
									}
									else
									{
										// Callback for the helper: an ID is valid only if the
										// tenant's access rights resolve it to a right. It returns
										// false only when the lookup itself fails.
										ModifyIDList.IsValidID isValidID = delegate(string ID, ref bool valid)
										{
											AccessRights.Right right = null;
											if (!context.tenant.accessRights.GetRight(ID, ref right, ierror, context))
											{
												return false;
											}
											valid = (right != null);
											return true;
										};
										ModifyIDList.AddItem add = (string ID) => usertype.GrantRight(ID, ierror, context);
										ModifyIDList.RemoveItem remove = (string ID) => usertype.RemoveRight(ID, ierror, context);
										// The helper starts from the type's current rightIDs. From
										// the add and remove callbacks, addItemIDs and
										// removeItemIDs (read below) hold the rights the requested
										// list would grant and remove; nothing is applied until
										// Commit.
										ModifyIDList.Helper rightsHelper = new ModifyIDList.Helper("access right ID", usertype.rightIDs, isValidID, add, remove);
										// Validate compares the requested list with the current
										// one; invalid IDs surface through ierror and are caught
										// by the HaveUserError check that follows.
										if (!rightsHelper.Validate(details.rightIDs, ierror, context))
										{
											result = false;
										}
										else
										{
											if (ierror.HaveUserError())
											{
												result = true;
											}
											else
											{
												// The rename path runs only when the name actually
												// differs, and it excludes this type's own ID from
												// the uniqueness test so it never clashes with
												// itself.
												if (CompareID.DiffID(usertype.name, details.name))
												{
													if (!ContactTypes.ValidateUniqueName(details.name, usertype.typeID, ierror, context))
													{
														result = false;
														return result;
													}
													if (ierror.HaveUserError())
													{
														result = true;
														return result;
													}
													// The Customer type may have its rights changed, but
													// its name is fixed; this check only applies when a
													// rename is requested.
													if (Compare.Comp(usertype.name, ContactType.contactTypeCustomer))
													{
														result = ierror.UserError(context, "Can not change name of Customer user type.", new object[0]);
														return result;
													}
													if (!usertype.Rename(details.name, ierror, context))
													{
														result = false;
														return result;
													}
												}
												ContactType agentType = null;
												// Loads the caller's own type so its rights can
												// bound what may be granted.
												if (!context.tenant.contactTypes.LoadContactType(local.typeID, ref agentType, ierror, context))
												{
													result = false;
													return result;
												}
												// A caller can grant only rights their own type
												// holds. The first added right the caller lacks is
												// loaded by ID so the error message can show its
												// name.
												foreach (string rightID in rightsHelper.addItemIDs.Values)
												{
													if (!agentType.rightIDs.Has(rightID))
													{
														AccessRights.Right missingRight = null;
														if (!context.tenant.accessRights.LoadRight(rightID, ref missingRight, ierror, context))
														{
															result = false;
															return result;
														}
														result = ierror.UserError(context, string.Format("Must have access right '{0}' in order to grant that right to any contact type.", missingRight.name), new object[0]);
														return result;
													}
												}
												// The agent-type status decides which rules apply to
												// the rights being added and removed.
												bool isAgent = false;
												if (!usertype.IsAgentType(ref isAgent, ierror, context))
												{
													result = false;
													return result;
												}
												if (!isAgent)
												{
													// For a non-agent type, adding any agent-defining
													// right is refused while contacts use the type
													// (TypeCount above zero); an unused type may gain
													// one freely.
													AccessRights.SystemRight addedAgentRight = String.Find<AccessRights.SystemRight>(context.tenant.accessRights.agentRights, (AccessRights.SystemRight right) => rightsHelper.addItemIDs.Has(right.right.rightID));
													if (addedAgentRight != null)
													{
														int typeCount = 0;
														if (!context.tenant.contactTypes.TypeCount(usertype.typeID, ref typeCount, ierror, context))
														{
															result = false;
															return result;
														}
														if (typeCount > 0)
														{
															result = ierror.UserError(context, string.Format("Cannot add agent-defining access right '{0}' because there are contacts already using this contact type.", addedAgentRight.name), new object[0]);
															return result;
														}
													}
												}
												else
												{
													// For an agent type, this looks for an agent right
													// the type holds now that is not being removed. Only
													// rights the type already holds count here; agent
													// rights being added in the same call are not
													// considered.
													if (!String.Has<AccessRights.SystemRight>(context.tenant.accessRights.agentRights, (AccessRights.SystemRight right) => usertype.rightIDs.Has(right.right.rightID) && !rightsHelper.removeItemIDs.Has(right.right.rightID)))
													{
														int typeCount = 0;
														if (!context.tenant.contactTypes.TypeCount(usertype.typeID, ref typeCount, ierror, context))
														{
															result = false;
															return result;
														}
														if (typeCount > 0)
														{
															// The message names the first entry of
															// removeItemIDs, looked up in rightsByID.
															result = ierror.UserError(context, string.Format("Cannot remove all agent-defining access rights '{0}' because there are contacts using this contact type.", context.tenant.accessRights.rightsByID.Get(rightsHelper.removeItemIDs.Items[0]).name), new object[0]);
															return result;
														}
													}
													bool isChatAgent = false;
													if (!usertype.IsChatAgentType(ref isChatAgent, ierror, context))
													{
														result = false;
														return result;
													}
													// Chat licensing only applies when a type that is
													// not yet a chat agent type gains a chat right.
													AccessRights.SystemRight addedChatRight = String.Find<AccessRights.SystemRight>(context.tenant.accessRights.agentRightsChat, (AccessRights.SystemRight right) => rightsHelper.addItemIDs.Has(right.right.rightID));
													if (!isChatAgent && addedChatRight != null)
													{
														int agentCount = 0;
														if (!Agents.CountAgents(context.tenant.accessRights.agentRightsChat, ref agentCount, ierror, context))
														{
															result = false;
															return result;
														}
														int typeCount = 0;
														if (!context.tenant.contactTypes.TypeCount(usertype.typeID, ref typeCount, ierror, context))
														{
															result = false;
															return result;
														}
														// CheckRefresh on the agents cache is done before
														// maximumChatAgentCount is read, so the limit
														// compared comes from that refreshed object.
														if (!context.connection.CheckRefresh(ierror, context, new CachedData[]
														{
															context.tenant.agents
														}))
														{
															result = false;
															return result;
														}
														// Each contact of this type would become a chat
														// agent. Example: maximum 10, 8 current chat agents
														// and 3 contacts of this type gives 8 + 3 = 11 > 10,
														// which is refused. A maximum of 0 or a type with no
														// contacts skips the limit.
														if (typeCount > 0 && context.tenant.agents.maximumChatAgentCount > 0 && agentCount + typeCount > context.tenant.agents.maximumChatAgentCount)
														{
															result = ierror.UserError(context, string.Format("Cannot add chat right '{0}' because it would add {1} chat agents, exceeding license limit.", addedChatRight.name, typeCount), new object[0]);
															return result;
														}
													}
												}
												// Only after every check passes are the computed
												// grants and removals applied through the GrantRight
												// and RemoveRight callbacks.
												if (!rightsHelper.Commit(ierror, context))
												{
													result = false;
												}
												else
												{
													result = true;
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				result = ierror.ExceptionError(context, e);
			}
			return result;
		}
		/// <summary>
		/// Deletes a type. If contacts still use it, they are moved to a replacement type first,
		/// and the replacement must be valid, different and within the caller's rights.
		/// </summary>
		public bool UsertypesDelete(Block block, string usertypeID, string replaceTypeID, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref AdminUsertypes.nameUsertypesDelete, "Delete");
			bool result;
			try
			{
				AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
				Contact local = block.GetLocal<Contact>("callingAgent");
				if (!AdminUsertypes.UsertypeCanModify(local, accessRights, ierror, context))
				{
					result = false;
				}
				else
				{
					if (ierror.HaveUserError())
					{
						result = true;
					}
					else
					{
						ContactType contactType = null;
						if (!ContactTypes.ValidateContactTypeID(usertypeID, false, ref contactType, ierror, context))
						{
							result = false;
						}
						else
						{
							if (ierror.HaveUserError())
							{
								result = true;
							}
							else
							{
								int num = 0;
								// The contact count is taken before the Customer check and decides
								// below whether a replacement is needed.
								if (!context.tenant.contactTypes.TypeCount(usertypeID, ref num, ierror, context))
								{
									result = false;
								}
								else
								{
									// The Customer type can never be deleted, whatever the
									// caller's rights.
									if (Compare.Comp(contactType.name, ContactType.contactTypeCustomer))
									{
										result = ierror.UserError(context, "Can not delete the Customer user type.", new object[0]);
									}
									else
									{
										ContactType contactType2 = null;
										if (!ContactTypes.ValidateContactTypeID(local.typeID, false, ref contactType2, ierror, context))
										{
											result = false;
										}
										else
										{
											if (ierror.HaveUserError())
											{
												result = true;
											}
											else
											{
												bool flag = false;
												// The caller's type must rank above the type being
												// deleted according to IsGreaterThan; the error text
												// describes this as the deleted type's rights being
												// a subset of the caller's.
												if (!contactType2.IsGreaterThan(contactType, ref flag, ierror, context))
												{
													result = false;
												}
												else
												{
													if (!flag)
													{
														result = ierror.UserError(context, "Cannot delete user type because it's rights are not a subset of the current user.", new object[0]);
													}
													else
													{
														// With no contacts on the type, replaceTypeID is
														// never examined and the type is deleted directly.
														if (num > 0)
														{
															ContactType contactType3 = null;
															if (!ContactTypes.ValidateContactTypeID(replaceTypeID, false, ref contactType3, ierror, context))
															{
																result = false;
																return result;
															}
															if (ierror.HaveUserError())
															{
																result = true;
																return result;
															}
															// Compares the loaded objects by reference, so this
															// relies on both IDs resolving to the same
															// ContactType instance when they name the same type.
															if (contactType3 == contactType)
															{
																result = ierror.UserError(context, "Cannot replace with the same type.", new object[0]);
																return result;
															}
															bool flag2 = false;
															if (!contactType2.IsGreaterThan(contactType3, ref flag2, ierror, context))
															{
																result = false;
																return result;
															}
															if (!flag2)
															{
																result = ierror.UserError(context, "Cannot replace user type because the replacement's rights are not a subset of the current user.", new object[0]);
																return result;
															}
															// Moved contacts must keep their agent status:
															// either both types define agents or neither does.
															bool flag3 = context.tenant.accessRights.IsAgent(contactType.rightIDs);
															bool flag4 = context.tenant.accessRights.IsAgent(contactType3.rightIDs);
															if (flag3 || flag4)
															{
																if (flag3 != flag4)
																{
																	if (flag3)
																	{
																		result = ierror.UserError(context, "Deleted type has agent rights but replacement does not.", new object[0]);
																	}
																	else
																	{
																		result = ierror.UserError(context, "Deleted type has no agent rights but replacement does.", new object[0]);
																	}
																	return result;
																}
																else
																{
																	bool deletedIsChatAgent = context.tenant.accessRights.IsChatAgent(contactType.rightIDs);
																	bool replacementIsChatAgent = context.tenant.accessRights.IsChatAgent(contactType3.rightIDs);
																	// Only a move from a non-chat agent type to a chat
																	// agent type adds chat agents, so only that case is
																	// checked against the license.
																	if (!deletedIsChatAgent && replacementIsChatAgent)
																	{
																		int num2 = 0;
																		if (!Agents.CountAgents(context.tenant.accessRights.agentRightsChat, ref num2, ierror, context))
																		{
																			result = false;
																			return result;
																		}
																		if (!context.connection.CheckRefresh(ierror, context, new CachedData[]
																		{
																			context.tenant.agents
																		}))
																		{
																			result = false;
																			return result;
																		}
																		// All num contacts would become chat agents.
																		// Example: maximum 5, 4 chat agents and 2 contacts
																		// to move gives 4 + 2 = 6 > 5, which is refused. A
																		// maximum of 0 means no limit is checked.
																		if (context.tenant.agents.maximumChatAgentCount > 0 && num2 + num > context.tenant.agents.maximumChatAgentCount)
																		{
																			result = ierror.UserError(context, string.Format("Cannot replace with a chat agent type, because it would add {0} chat agents, exceeding license limit.", num), new object[0]);
																			return result;
																		}
																	}
																}
															}
															// Contacts are reassigned by the stored procedure
															// before the type is deleted, so none are left
															// pointing at the removed type.
															if (!Procedures.iServiceContactTypesReassign.NoResult(context.connection, CompareID.StringID(contactType), CompareID.StringID(contactType3), ierror, context))
															{
																result = false;
																return result;
															}
														}
														// Reached either with no contacts or after a
														// successful reassignment.
														if (!context.tenant.contactTypes.Delete(contactType, ierror, context))
														{
															result = false;
														}
														else
														{
															result = true;
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				result = ierror.ExceptionError(context, e);
			}
			return result;
		}
		public AdminUsertypes()
		{
		}
		/// <summary>
		/// Identifiers for this step kind: a member name, the name written as the step parameter,
		/// and an AngularJS template whose five inputs bind through ng-model to step fields with
		/// the same names as the five configured fields.
		/// </summary>
		public static string memberName = "adminUsertypes";
		public static string stepParam = "AdminUsertypes";
		public static string ngActionStepPartial = "\r\n  <script type=\"text/ng-template\" id=\"adminUsertypes.html\">\r\n    <div class=\"row formstep box-bg-white action-step-admin-usertypes\" ng-controller=\"ControllerStep\">\r\n      <div class=\"col-md-12\">\r\n        <h4>Admin User Types</h4>\r\n      </div>\r\n      <div class=\"col-md-12\"><div class=\"row\">\r\n        <step-input-6 label=\"'Mode'\"><input iservice-id=\"Mode\" type=\"text\" value=\"\" class=\"form-control\" ng-model=\"step.mode\"></step-input-6>\r\n        <step-input-6 label=\"'User Type ID'\"><input iservice-id=\"UserTypeID\" type=\"text\" value=\"\" class=\"form-control\" ng-model=\"step.usertypeIDField\"></step-input-6>\r\n        <step-input-6 label=\"'Details'\"><input iservice-id=\"Details\" type=\"text\" value=\"\" class=\"form-control\" ng-model=\"step.detailsField\"></step-input-6>\r\n        <step-input-6 label=\"'Delete Replace Type ID'\"><input iservice-id=\"ReplaceTypeID\" type=\"text\" value=\"\" class=\"form-control\" ng-model=\"step.replaceTypeIDField\"></step-input-6>\r\n        <step-input-6 label=\"'Result Name'\"><input iservice-id=\"Result\" type=\"text\" value=\"\" class=\"form-control\" ng-model=\"step.resultName\">  *Can be referenced in other steps as &#36;result -id'name'&#36;</step-input-6>\r\n      </div></div>\r\n    </div>\r\n  </script>";
		/// <summary>
		/// Editable copy of the step's configuration: Wrap fills it from an existing step, and
		/// Validate turns the edited values back into a new step.
		/// </summary>
		public class ActionsActionAdminUsertypes
		{
			public string mode;
			public string usertypeIDField;
			public string detailsField;
			public string replaceTypeIDField;
			public string resultName;
			private static string nameValidate;
			/// <summary>
			/// Copies the five configured strings from the step; it never fails.
			/// </summary>
			public bool Wrap(AdminUsertypes step, IError ierror, Context context)
			{
				this.mode = step.mode;
				this.usertypeIDField = step.usertypeIDField;
				this.detailsField = step.detailsField;
				this.replaceTypeIDField = step.replaceTypeIDField;
				this.resultName = step.resultName;
				return true;
			}
			/// <summary>
			/// Trims each field, turning null into empty, and hands back a new AdminUsertypes
			/// carrying those values through createdStep. It performs no further checks on the
			/// values, and the helper argument is not used.
			/// </summary>
			public bool Validate(Action.ModifyHelper helper, ref Action.IActionStep createdStep, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref AdminUsertypes.ActionsActionAdminUsertypes.nameValidate);
				bool result;
				try
				{
					// Trimming here means Execute and Encode see field references without
					// surrounding spaces.
					this.mode = String.NotNull(this.mode).Trim();
					this.usertypeIDField = String.NotNull(this.usertypeIDField).Trim();
					this.detailsField = String.NotNull(this.detailsField).Trim();
					this.replaceTypeIDField = String.NotNull(this.replaceTypeIDField).Trim();
					this.resultName = String.NotNull(this.resultName).Trim();
					AdminUsertypes adminUsertypes = new AdminUsertypes();
					adminUsertypes.mode = this.mode;
					adminUsertypes.usertypeIDField = this.usertypeIDField;
					adminUsertypes.detailsField = this.detailsField;
					adminUsertypes.replaceTypeIDField = this.replaceTypeIDField;
					adminUsertypes.resultName = this.resultName;
					createdStep = adminUsertypes;
					result = true;
				}
				catch (Exception e)
				{
					result = ierror.ExceptionError(context, e);
				}
				return result;
			}
		}
	}
}
