/*
 * Caches one alert's settings and conditions, writes edits through stored procedures, and decides
 * when the alert fires. Refresh fills the settings, rebuilds the condition list, then lets each
 * condition load itself; the name and enabled flag also arrive from the owning collection's
 * refresh. CheckAndRun checks the enabled flag, the frequency window and the assigned action,
 * gathers matching interactions through GetInteractions, records the send, and then executes the
 * action with the interactions and the alert in scope. Each edit writes to the database first and
 * changes the cached fields only after that succeeds, keeping the owner's name table in step on a
 * rename.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;

using SolriVan.Shared.iService.Database;
using SolriVan.Shared.iService.Objects.AlertConditions;
using Sample;

namespace SolriVan.Shared.iService.Objects
{
	public class Alert : SolriVan.Shared.Database.CachedData
	{
		/// <summary>
		/// Owning collection; Modify rekeys its name table when this alert is renamed.
		/// </summary>
		public Alerts				alerts;
		
		public string				alertID;
		public string				name;
		public bool					enabled;
		public int					frequencyMinutes;
		/// <summary>
		/// Time of the last recorded send, or null when none is recorded; CheckAndRun measures the
		/// frequency window from it.
		/// </summary>
		public DateTime?			lastSent;
		/// <summary>
		/// True combines the conditions' results by intersection, false by union; see
		/// GetInteractions.
		/// </summary>
		public bool					isAndNotOr;
		/// <summary>
		/// ID of the action CheckAndRun executes; an empty ID makes CheckAndRun skip the alert.
		/// </summary>
		public string				actionID;

		/// <summary>
		/// Rebuilt by Refresh and replaced outright by the conditions overload of Modify.
		/// </summary>
		public List<ICondition>		conditions = new List<ICondition>();

		public Alert(Alerts owner)
		{
			alerts = owner;
		}

		private static string nameRefresh = "Alert.Refresh";
		public override bool Refresh(SolriVan.Shared.Database.Connection connection, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameRefresh, "Alert " + Sample.Pointer.KeepNotNull(alertID));
			try
			{
				// Reads this alert's settings row by column position, so columns 0 to 4 must stay
				// last sent, frequency, and/or flag, action ID and enabled in that order; a
				// missing row is reported as an internal error.
				using (SolriVan.Shared.Database.Invocation invocation = Procedures.iServiceAlertsGetByID.Invoke(connection, CompareID.StringID(this), ierror, context))
				{
					if (invocation == null)
						return false;
					
					if (!invocation.Read())
						return ierror.InternalError(context, "No data returned for alert.");

					lastSent = invocation.GetNullableValue<DateTime>(0);
					frequencyMinutes = (int)invocation.GetValue(1);
					isAndNotOr = (bool)invocation.GetValue(2);
					actionID = invocation.GetNullableString(3);
					enabled = (bool)invocation.GetValue(4);
				}

				using (SolriVan.Shared.Database.Invocation invocation = Procedures.iServiceAlertsConditionsGet.Invoke(connection, CompareID.StringID(this), ierror, context))
				{
					if (invocation == null)
						return false;

					// Cleared only after the query succeeds, so a failed invocation leaves the
					// previous conditions in place.
					conditions.Clear();

					while (invocation.Read())
					{
						// Rows with a null type are skipped; every other row becomes an Unanswered
						// condition, whatever the type string says.
						string type = invocation.GetNullableString(0);
						if (type != null)
							conditions.Add(new AlertConditions.Unanswered(this, type));
					}
				}

				// Conditions load after both readers are disposed; the first failing Load ends the
				// refresh with the remaining conditions unloaded.
				foreach(ICondition condition in conditions)
					if (!condition.Load(ierror, context))
						return false;

				return true;
			}
			catch (Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}

		private static string nameModify = "Alert.Modify";
		public bool Modify(string name, int frequencyMinutes, bool isAndNotOr, bool enabled, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameModify);
			try
			{
				// Database first: on failure none of the cached fields change.
				if (!Procedures.iServiceAlertsModify.NoResult(context.connection, CompareID.StringID(this), name, frequencyMinutes, isAndNotOr, enabled, ierror, context))
					return false;

				// name must not be null, since CompareTo is called on it. On a rename the old key
				// is set to null and the new key to this alert, so a lookup by the old name then
				// finds nothing.
				if (name.CompareTo(this.name) != 0)
				{
					alerts.alertsByName[this.name] = null;

					this.name = name;

					alerts.alertsByName[this.name] = this;
				}

				this.frequencyMinutes = frequencyMinutes;
				this.isAndNotOr = isAndNotOr;
				this.enabled = enabled;

				return true;
			}
			catch (Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}

		private static string nameSetAction = "Alert.SetAction";
		public bool SetAction(Action action, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameSetAction);
			try
			{
				if (!Procedures.iServiceAlertsSetAction.NoResult(context.connection, CompareID.StringID(this), CompareID.StringID(action), ierror, context))
					return false;

				actionID = CompareID.GetID(action);

				return true;
			}
			catch (Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}

		public interface ICondition
		{
			bool Load(IError ierror, Context caller);

			bool GetInteractions(InteractionSearch.Row.List interactions, IError ierror, Context caller);

			bool CreateCondition(IError ierror, Context caller);
		}

		private static string nameGetInteractions = "Alert.GetInteractions";
		public bool GetInteractions(InteractionSearch.Row.List interactions, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameGetInteractions);
			try
			{
				// The first condition writes straight into the caller's list, so its merge step
				// compares the list with itself and changes nothing; each later condition fills a
				// fresh list that is then merged. Example: A yields 1, 2, 3 and B yields 2, 4;
				// with AND the result is 2, with OR it is 1, 2, 3, 4. With no conditions the list
				// comes back as passed.
				InteractionSearch.Row.List source = interactions;

				foreach (ICondition condition in conditions)
				{
					if (!condition.GetInteractions(source, ierror, context))
						return false;

					if (isAndNotOr)
					{
						foreach (InteractionSearch.Row row in interactions.Items)
							if (source.Get(row.interactionID) == null)
								interactions.Remove(row);
					}
					else
					{
						foreach (InteractionSearch.Row row in source.Values)
							if (interactions.Get(row.interactionID) == null)
								interactions.Add(row);
					}

					source = new InteractionSearch.Row.List();
				}
			
				return true;
			}
			catch (Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}

		private static string nameCheckAndRun = "Alert.CheckAndRun";
		public bool CheckAndRun(FormMaker.Block scope, string descriptionCode, ref bool didRun, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameCheckAndRun, "Alert " + Sample.Pointer.KeepNotNull(alertID));
			try
			{
				didRun = false;

				if (!enabled)
					return true;

				// Skips while the last send is inside the frequency window. Example: 30 minutes,
				// last sent at 10:00; at 10:20 the gap of 20 is under 30 and nothing runs, from
				// 10:30 on the alert may run. A null lastSent always passes.
				if (lastSent.HasValue && Time.CurrentTime() - lastSent.Value < new TimeSpan(0, frequencyMinutes, 0))
					return true;

				if (CompareID.EmptyID(actionID))
					return true;

				InteractionSearch.Row.List interactions = new InteractionSearch.Row.List();
				if (!GetInteractions(interactions, ierror, context))
					return false;

				// With no matching interactions no send is recorded and lastSent stays unchanged.
				if (interactions.Count < 1)
					return true;

				// The send is recorded before the action is loaded and executed, so a failure in
				// either still moves lastSent forward and the next run waits a full window.
				if (!Procedures.iServiceAlertsSent.NoResult(context.connection, CompareID.StringID(this), Time.CurrentTime(), ierror, context))
					return false;

				didRun = true;
				lastSent = Time.CurrentTime();

				// A child block of the caller's scope that carries the matched interactions and
				// this alert as unnamed locals for the action.
				FormMaker.Block block = new FormMaker.Block(scope);
				block.SetLocal(null, interactions);
				block.SetLocal(null, this);

				Action action = null;
				if (!context.tenant.actions.LoadAction(actionID, ref action, ierror, context))
					return false;

				if (!action.Execute(block, descriptionCode, ierror, context))
					return false;

				return true;
			}
			catch (Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}

		private static string nameModifyConditions = "Alert.ModifyConditions";
		public bool Modify(List<ICondition> newConditions, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameModifyConditions);
			try
			{
				// Every stored condition is cleared, then each is written back under its list
				// index; a failure part-way leaves only the conditions written so far in the
				// database while the cached list keeps its old contents.
				if (!Procedures.iServiceAlertsConditionsClear.NoResult(context.connection, CompareID.StringID(this), ierror, context))
					return false;

				for (int i = 0; i < newConditions.Count; ++i)
				{
					ICondition obj = newConditions[i];

					if (!obj.CreateCondition(ierror, context))
						return false;

					// Only Unanswered conditions supply an ID; a condition of any other type is
					// stored with a null ID.
					string conditionID = (obj is AlertConditions.Unanswered) ? CompareID.GetID(obj as AlertConditions.Unanswered) : null;

					if (!Procedures.iServiceAlertsConditionsSet.NoResult(context.connection, CompareID.StringID(this), i, CompareID.StringID(conditionID), ierror, context))
						return false;
				}

				// The caller's list object becomes this alert's list, so later changes the caller
				// makes to it show here.
				conditions = newConditions;

				return true;
			}
			catch (Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}

		/// <summary>
		/// Indexes alerts by alertID and reports name as each alert's name.
		/// </summary>
		public class List : ByIDList<Alert>
		{
			public override string GetID(Alert obj)
			{
				return obj.alertID;
			}

			public override string GetName(Alert obj)
			{
				return obj.name;
			}
		}
	}
}
