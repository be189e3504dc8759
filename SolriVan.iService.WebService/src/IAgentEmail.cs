using SolriVan.Shared.iService.Objects.AgentEmail;

namespace SolriVan.iService.WebService.Services
{
	/// <summary>
	/// Web services for sending email to agents.
	/// </summary>
	public interface IAgentEmail
	{
		/// <summary>
		/// Get the properties for the page we're about to send.
		/// </summary>
		/// <param name="topicID">The topic we're getting properties for.</param>
		/// <param name="isQuestionNotAnswer">True to get properties for our question, false to get properties for our answer.</param>
		/// <returns>True if successful.</returns>
		AgentEmail.AgentEmailTopicProperties AgentEmailGetProperties(
			string topicID,
			bool isQuestionNotAnswer);

		/// <summary>
		/// Create an outgoing email message.
		/// </summary>
		/// <param name="details">Our detail parameters.</param>
		/// <returns>True if successful. Any modifications to the data model must not take effect until all validations have taken place and the check for user errors returns false.</returns>
		BoolWithErrorsResult AgentEmailCreate(
			AgentEmailCreateDetails details);
	}
}
