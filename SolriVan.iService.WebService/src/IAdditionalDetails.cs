using static SolriVan.Shared.iService.Objects.Lists;

namespace SolriVan.iService.WebService.Services
{
	/// <summary>
	/// Web services for dealing with the additional details lists.
	/// </summary>
	public interface IAdditionalDetails
	{
		/// <summary>
		/// Get a list of all defined additional details.
		/// </summary>
		/// <returns>True if successful.</returns>
		AdditionalDetailsGetAllResult AdditionalDetailsGetAll();

		/// <summary>
		/// Get all of the properties of on of the additional details.
		/// </summary>
		/// <returns>True if successful.</returns>
		AdditionalDetailsGetByIDResult AdditionalDetailsGetByID(string detailID);

		/// <summary>
		/// Add a new additional details item.
		/// </summary>
		/// <param name="detailName">Our new additional detail name.</param>
		/// <returns>True if successful. The new additional detail ID is returned.</returns>
		BoolWithErrorsResult AdditionalDetailsAdd(string detailName);

		/// <summary>
		/// Modify an existing additional details item.
		/// </summary>
		/// <param name="details">The new additional details item for the item.</param>
		/// <returns>True if successful. Any modifications to the data model must not take effect until all validations have taken place and the check for user errors returns false.</returns>
		BoolWithErrorsResult AdditionalDetailsModify(string detailID, AdditionalDetailsGetByIDResult details);
	}
}
