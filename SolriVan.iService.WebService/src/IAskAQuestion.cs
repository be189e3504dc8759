using SolriVan.Shared.iService.Objects.AgentEmail;

namespace SolriVan.iService.WebService.Services
{
	/// <summary>
	/// Web services for creating users that can post questions.
	/// </summary>
	public interface IAskAQuestion
	{
		/// <summary>
		/// Submit a question.
		/// </summary>
		/// <param name="details">Our detail parameters.</param>
		/// <returns>True if successful. Check result if modifications were actually made to the data model.</returns>
		BoolWithErrorsResult AskAQuestionSubmit(AgentEmailCreateDetails details);
	}
}
