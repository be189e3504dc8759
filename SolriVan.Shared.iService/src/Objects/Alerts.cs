/*
 * Holds a tenant's alerts in two indexes, by ID and by name, and keeps them in step with the
 * database. Refresh reloads only each alert's ID, name and enabled flag. It reuses existing Alert
 * objects by ID, so details loaded by their own refresh survive, and alerts absent from the result
 * drop out. CreateAlert and Delete write to the database first and then update both indexes. The
 * ThatReference methods refresh each alert, load and wrap its action, and collect the alerts whose
 * steps point at a given auto response or property; the nested classes are result shapes for XML
 * serialization.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;

using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Database;
using Procedures = SolriVan.Shared.iService.Database.Procedures;

namespace SolriVan.Shared.iService.Objects
{
	public class Alerts : SolriVan.Shared.Database.CachedData
	{
		public Tenant			tenant;

		/// <summary>
		/// Both indexes hold the same Alert objects, so every add or remove must touch both.
		/// </summary>
		public Alert.List		alertsByID = new Alert.List();
		public Sample.StringTable<Alert>	alertsByName = new Sample.StringTable<Alert>();

		public Alerts(Tenant owner)
		{
			tenant = owner;
		}

		private static string nameRefresh = "Alerts.Refresh";
		public override bool Refresh(Connection connection, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameRefresh);
			try
			{
				using (Invocation invocation = Procedures.iServiceAlertsGetAll.Invoke(connection, ierror, context))
				{
					if (invocation == null)
						return false;

					// The old list is kept only so that existing objects can be found by ID while
					// the new list is filled.
					Alert.List oldAlertsByID = alertsByID;

					alertsByID = new Alert.List();
					alertsByName.Clear();

					// If two rows share a name, the later row owns that name in alertsByName while
					// both stay in alertsByID.
					while (invocation.Read())
					{
						string id = invocation.GetString(0);
						Alert alert = oldAlertsByID.Get(id);
						if (alert == null)
						{
							alert = new Alert(this);
							alert.alertID = id;
						}
						alert.name = invocation.GetString(1);
						alert.enabled = (bool)invocation.GetValue(2);
						alertsByID.Add(alert);
						alertsByName[alert.name] = alert;
					}
				}

				return true;
			}
			catch (Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}

		private static string nameCreateAlert = "Alert.CreateAlert";
		public bool CreateAlert(string name, ref Alert alert, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameCreateAlert);
			try
			{
				// The duplicate test reads cached names only; a name not present reads as null.
				if (alertsByName[name] != null)
					return ierror.InternalError(context, "The alert name '{0}' is already in use.", name);

				// The ref is set before the insert, so on failure the caller holds an Alert that
				// is in neither index.
				alert = new Alert(this);

				// The add procedure writes the new ID straight into alert.alertID.
				if (!Procedures.iServiceAlertsAdd.SingleResultString(context.connection, name, ref alert.alertID, ierror, context))
					return false;

				alert.name = name;

				alertsByID.Add(alert);
				alertsByName[name] = alert;

				return true;
			}
			catch (Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}

		private static string nameDelete = "Alert.Delete";
		public bool Delete(string alertID, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameDelete);
			try
			{
				// The lookup below reads only cached IDs, so this cache is passed to CheckRefresh
				// first.
				if (!context.connection.CheckRefresh(ierror, context, this))
					return false;

				Alert alert = alertsByID.Get(alertID);
				// An unknown ID returns success without a database call, so repeating a delete
				// succeeds.
				if (alert == null)
					return true;

				if (!Procedures.iServiceAlertsDelete.NoResult(context.connection, CompareID.StringID(alertID), ierror, context))
					return false;

				alertsByID.Remove(alert);
				alertsByName.Remove(alert.name);

				return true;
			}
			catch (Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}

		public class AlertsList
		{
			public string		alertID;
			public string		name;
			public bool			enabled;

			private static string nameAlertList = "Alert.AlertList";
			/// <summary>
			/// Static: it reads the tenant's alerts from the context, not from an instance. Rows
			/// are appended in the order of alertIDs; the first unknown ID fails the call and
			/// leaves the rows added before it in result.
			/// </summary>
			public static bool AlertList(IEnumerable<string> alertIDs, List<AlertsList> result, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameAlertList);
				try
				{
					Alerts alerts = context.tenant.alerts;

					if (!context.connection.CheckRefresh(ierror, context, alerts))
						return false;

					foreach (string id in alertIDs)
					{
						Alert alert = context.tenant.alerts.alertsByID.Get(id);
						if (alert == null)
							return ierror.InternalError(context, "Invalid alert ID: {0}", id);

						AlertsList listAlert = new AlertsList();
						listAlert.alertID = alert.alertID;
						listAlert.name = alert.name;
						listAlert.enabled = alert.enabled;
						result.Add(listAlert);
					}

					return true;
				}
				catch (Exception e)
				{
					return ierror.ExceptionError(context, e);
				}
			}
		}

		public class AlertsGetByIDResult
		{
			public string						name;
			public bool							enabled;
			public int							frequencyMinutes;
			public int							ageMinutes;
			public Action.ActionsAction			action;
			public bool							isAndNotOr;
			/// <summary>
			/// A named XmlElement on a list serializes each item as a repeated topicID element
			/// directly under the parent, with no wrapping element; the same holds for the
			/// condition list below.
			/// </summary>
			[XmlElement(IsNullable=false, ElementName="topicID")]
			public List<string>					topicIDs = new List<string>();
			[XmlElement(IsNullable=false, ElementName="condition")]
			public List<AlertsCondition>		conditions = new List<AlertsCondition>();
		}

		public class AlertsCondition
		{
			public AlertsConditionUnanswered	unanswered;
		}

		public class AlertsConditionUnanswered
		{
			public int							ageMinutes;
			[XmlElement(IsNullable=false, ElementName="topicID")]
			public List<string>					topicIDs = new List<string>();
		}

		public class AlertsGetTopicsResult
		{
			[XmlElement(IsNullable=false, ElementName="topic")]
			public List<Topics.TopicsList>		topics = new List<Topics.TopicsList>();
		}

		private static string nameThatReferenceAutoResponse = "Alerts.ThatReferenceAutoResponse";
		public bool ThatReferenceAutoResponse(string responseID, Alert.List referencedAlerts, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameThatReferenceAutoResponse);
			try
			{
				if (!context.connection.CheckRefresh(ierror, context, this))
					return false;

				// Each alert is refreshed before its actionID is read, because Alerts.Refresh does
				// not load it; any failure returns with earlier matches already in
				// referencedAlerts.
				foreach (Alert alert in alertsByID.Values)
				{
					if (!context.connection.CheckRefresh(ierror, context, alert))
						return false;

					if (!CompareID.EmptyID(alert.actionID))
					{
						Action action = null;
						if (!context.tenant.actions.LoadAction(alert.actionID, ref action, ierror, context))
							return false;

						Action.ActionsAction wrappedAction = null;
						if (!action.Wrap(ref wrappedAction, ierror, context))
							return false;

						// Add is called once per matching step, so an action with two steps that
						// send the same response passes its alert to Add twice.
						foreach (Action.ActionsActionStep step in wrappedAction.steps)
							if (step.sendAutoResponse != null && CompareID.SameID(step.sendAutoResponse.autoResponseID, responseID))
								referencedAlerts.Add(alert);
					}
				}

				return true;
			}
			catch (Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}

		private static string nameThatReferenceIntProperty = "Alerts.ThatReferenceIntProperty";
		public bool ThatReferenceIntProperty(string propertyID, Alert.List referencedAlerts, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameThatReferenceIntProperty);
			try
			{
				if (!context.connection.CheckRefresh(ierror, context, this))
					return false;

				foreach (Alert alert in alertsByID.Values)
				{
					if (!context.connection.CheckRefresh(ierror, context, alert))
						return false;

					if (!CompareID.EmptyID(alert.actionID))
					{
						Action action = null;
						if (!context.tenant.actions.LoadAction(alert.actionID, ref action, ierror, context))
							return false;

						Action.ActionsAction wrappedAction = null;
						if (!action.Wrap(ref wrappedAction, ierror, context))
							return false;

						foreach (Action.ActionsActionStep step in wrappedAction.steps)
						{
							// Because of else if, a step whose interactionPropertySet matches is
							// counted once; the parent check runs only when that field is null or
							// names another property.
							if (step.interactionPropertySet != null && CompareID.SameID(step.interactionPropertySet.propertyID, propertyID))
								referencedAlerts.Add(alert);
							else if (step.interactionSetParent != null && CompareID.SameID(step.interactionSetParent.propertyID, propertyID))
								referencedAlerts.Add(alert);
						}
					}
				}

				return true;
			}
			catch (Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}
	}
}
