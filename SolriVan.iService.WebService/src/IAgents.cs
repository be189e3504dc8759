using static SolriVan.Shared.iService.Objects.Agents;

namespace SolriVan.iService.WebService.Services
{
	/// <summary>
	/// Web services for dealing with Agents.
	/// </summary>
	public interface IAgents
	{
		/// <summary>
		/// Get a list with all of our defined agents.
		/// </summary>
		/// <returns>True if successful. Note that only those agents that belong to segments that are available to our calling agent will be returned.</returns>
		AgentsGetAllResult AgentsGetAll();

		/// <summary>
		/// Get a with all of the properties for one of our defined agents.
		/// </summary>
		/// <returns>True if successful.</returns>
		AgentsGetByIDResult AgentsGetByID(string contactID);

		/// <summary>
		/// Get the list of agent types that the current session can create or modify.
		/// </summary>
		/// <param name="isCreateNotModify">True to get agent types for create.</param>
		/// <returns>True if successful.</returns>
		SolriVan.iService.WebService.Services.ContactTypes.ContactTypesGetAllResult AgentsGetAgentTypes(
			bool isCreateNotModify);

		/// <summary>
		/// Get detailed agent information for one agent.
		/// </summary>
		/// <param name="contactID">The agent.</param>
		/// <returns>True if successful.</returns>
		SolriVan.iService.WebService.Services.CustomerInfo.CustomerInfoGetDetailsResult AgentsGetSettings(
			string contactID);

		/// <summary>
		/// Log out an agent.
		/// </summary>
		/// <param name="contactID">The agent to log out.</param>
		/// <returns>True if successful.</returns>
		bool AgentsLogout(string contactID);

		/// <summary>
		/// Get a list of segments that agents can be added to.
		/// </summary>
		/// <returns>True if successful.</returns>
		SolriVan.iService.WebService.Services.Segments.SegmentsGetAllResult AgentsGetSegments();
	}
}
