using static SolriVan.Shared.iService.Objects.Alerts;

namespace SolriVan.iService.WebService.Services
{
	/// <summary>
	/// Web services for dealing with Alert Rules.
	/// </summary>
	public interface IAlerts
	{
		/// <summary>
		/// Get a list with all of our defined alert rules.
		/// </summary>
		/// <returns>True if successful.</returns>
		SolriVan.iService.WebService.Services.Alerts.AlertsGetAllResult AlertsGetAll();

		/// <summary>
		/// Get a with all of the properties for one of our defined alert rules.
		/// </summary>
		/// <returns>True if successful.</returns>
		AlertsGetByIDResult AlertsGetByID(string alertID);

		/// <summary>
		/// Add a new alert rule.
		/// </summary>
		/// <param name="name">The name of our new alert rule.</param>
		/// <returns>True if successful. Show any errors.</returns>
		BoolWithErrorsResult AlertsAdd(string name);
	
		/// <summary>
		/// Modify the properties of an existing alert rule.
		/// </summary>
		/// <param name="alertID">The alert rule we are modifying.</param>
		/// <param name="details">New properties for our alert rule.</param>
		/// <returns>True if successful.</returns>
		BoolWithErrorsResult AlertsModify(string alertID, AlertsGetByIDResult details);

		/// <summary>
		/// Get the tree of topics available in the calling agent's tenant.
		/// </summary>
		/// <returns>True if successful.</returns>
		AlertsGetTopicsResult AlertsGetTopics();
	}
}
