/*
 * Declares one parameterless service call returning an AccessRights.AccessRightsGetAllResult.
 */
namespace SolriVan.iService.WebService.Services
{
	public interface IAccessRights
	{
		AccessRights.AccessRightsGetAllResult AccessRightsGetAll();
	}
}
