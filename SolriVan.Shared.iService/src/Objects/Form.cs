/*
 * Holds one form's settings and its conditional actions, and writes changes through stored
 * procedures. ModifyForm updates the form row and replaces the form's action rows. Only after
 * every call succeeds does it copy the values into this object and into the tenant's form lookup
 * tables. DeleteEffects checks admin rights and lists the websites the procedure reports for a
 * form. Form.List keys forms by ID and by name.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Serialization;

using SolriVan.Shared.iService.Database;
using Sample;
using Objects = SolriVan.Shared.iService.Objects;
using Pointer = Sample.Pointer;

namespace SolriVan.Shared.iService.Objects
{
	public class Form
	{
		public string formID;
		public bool isBuiltIn;

		public List<Action> actions =
			new List<Action>();

		public string name;
		public string description;
		public string body;
		public bool isRegistration;
		public bool isFullPage;
		public string successRedirectUrl;
		public string modifierID;
		public DateTime? modifyTime;

		public Form(
			bool isBuiltIn
			)
		{
			this.isBuiltIn = isBuiltIn;
		}

		[XmlIgnore]
		private static string nameModify =
			"Form.Modify";

		/// <summary>
		/// A null actions list is treated as empty, which leaves the form with no actions after the
		/// clear step.
		/// </summary>
		public bool ModifyForm(
			Contact callingAgent,
			string name,
			string description,
			string body,
			bool isRegistration,
			bool isFullPage,
			string successRedirectUrl,
			List<Action> actions,
			IError ierror,
			Context caller
			)
		{
			Context context =
				new Context(
					caller,
					ref nameModify
					);
			try
			{
				actions =
					Pointer.KeepNotNull<List<Action>>(actions);

				// One timestamp is stored both in the row and in the tenant's time table, so the
				// two agree.
				DateTime modifyTime = Time.CurrentTime();
				if (!Database.Procedures.iServiceFormsModify.NoResult(
					context.connection,
					CompareID.StringID(this),
					name,
					description,
					body,
					isRegistration,
					isFullPage,
					successRedirectUrl,
					CompareID.StringID(callingAgent),
					modifyTime,
					ierror,
					context
					))
				{
					return false;
				}
				// The steps run in the request's transaction, so a failure after the clear is
				// rolled back with it.
				if (!Database.Procedures.iServiceFormsActionClear.NoResult(
					context.connection,
					CompareID.StringID(this),
					ierror,
					context
					))
				{
					return false;
				}
				// Actions are added in list order, each with its input ID and value to check.
				foreach (Action action in actions)
				{
					if (!Database.Procedures.iServiceFormsActionAdd.NoResult(
						context.connection,
						CompareID.StringID(this),
						CompareID.StringID(action.actionID),
						action.checkInputID,
						action.checkValue,
						ierror,
						context
						))
					{
						return false;
					}
				}

				// In-memory state changes only after every database step succeeds, so a failure
				// leaves this object and the tenant tables as they were.
				this.name = name;
				this.description = description;
				this.body = body;
				this.isRegistration = isRegistration;
				this.isFullPage = isFullPage;
				this.successRedirectUrl = successRedirectUrl;
				this.actions = actions;

				context.tenant.forms._formNameForID[formID] = name;
				context.tenant.forms._formDescriptionForID[formID] = description;
				context.tenant.forms._formModifierForID[formID] =
					CompareID.GetID(callingAgent);
				context.tenant.forms._formTimeForID[formID] = modifyTime;

				return true;
			}
			catch (Exception exception)
			{
				return
					ierror.ExceptionError(
						context,
						exception
						);
			}
		}

		[XmlIgnore]
		private static string nameDeleteEffects =
			"Forms.DeleteEffects";

		/// <summary>
		/// Requires both the admin-tools right and the admin-forms right, and a caller with agent
		/// info; otherwise it records 'Access denied.' as a user error. The IDs the procedure
		/// returns for formID are collected in a set and passed to WebsiteList, which fills
		/// result.websites.
		/// </summary>
		public static bool DeleteEffects(
			FormMaker.Block block,
			string formID,
			Forms.FormsDeleteEffectResult result,
			IError ierror,
			Context caller
			)
		{
			Context context =
				new Context(
					caller,
					ref nameDeleteEffects
					);
			try
			{
				AccessRights.Right.List accessRights =
					block.MakeValue<AccessRights.Right.List>("accessRights");
				Contact callingAgent = block.GetLocal<Contact>("callingAgent");
				if (
					!accessRights.Has(context.tenant.accessRights.rightTabTopAdminTools.right) ||
					!accessRights.Has(context.tenant.accessRights.rightTabAdminForms.right) ||
					callingAgent == null ||
					callingAgent.agentInfo == null
					)
				{
					return
						ierror.UserError(
							context,
							"Access denied."
							);
				}

				StringSet accessibleSegmentIDs = new StringSet();
				if (!Database.Procedures.iServiceFormsDeleteEffects.ArrayOfStrings(
					context.connection,
					CompareID.StringID(formID),
					accessibleSegmentIDs,
					ierror,
					context
					))
				{
					return false;
				}

				if (!Websites.WebsitesList.WebsiteList(
					accessibleSegmentIDs.Values,
					result.websites,
					ierror,
					context
					))
				{
					return false;
				}

				return true;
			}
			catch (Exception exception)
			{
				return
					ierror.ExceptionError(
						context,
						exception
						);
			}
		}

		/// <summary>
		/// Pairs an action reference with the input check described below. builtInAction holds the
		/// action object itself when SetAction was used.
		/// </summary>
		public class Action
		{
			/// <summary>
			/// The assigned ID of the input box to check.
			/// </summary>
			public string checkInputID;

			/// <summary>
			/// The value to look for in the input box identified by <c>checkInputID</c>.
			/// </summary>
			public string checkValue;

			public string actionID;

			public Shared.iService.Objects.Action builtInAction;

			[XmlIgnore]
			private static string nameSetAction =
				"Form.Action.SetAction";

			/// <summary>
			/// Sets the ID and the object together so that both refer to the same action, with
			/// CompareID.GetID supplying the ID.
			/// </summary>
			public bool SetAction(
				Shared.iService.Objects.Action action,
				IError ierror,
				Context caller
				)
			{
				Context context =
					new Context(
						caller,
						ref nameSetAction
						);
				try
				{
					actionID = CompareID.GetID(action);
					builtInAction = action;

					return true;
				}
				catch (Exception exception)
				{
					return
						ierror.ExceptionError(
							context,
							exception
							);
				}
			}
		}

		/// <summary>
		/// Lets ByIDList look up forms by formID and by name.
		/// </summary>
		public class List : ByIDList<Form>
		{
			public override string GetID(Form obj)
			{
				return obj.formID;
			}

			public override string GetName(Form obj)
			{
				return obj.name;
			}
		}
	}
}
