/*
 * Proxy.AutoResponsesFilter builds the service's auto-response filter in one call, putting each
 * argument into the filter field of the same role, with listNames going to listName. Each Proxy
 * instance also holds its own service client in funcs.
 */
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using SampleProxy.iService;

namespace SolriVan.iService.WebApp
{
	public class Proxy
	{
		static public AutoResponsesFilter AutoResponsesFilter(string[] listNames, string segmentID, string topicID,
		                                                      string interactionID, bool onlyForwardExternal)
		{
			return new AutoResponsesFilter
			{
				listName = listNames,
				segmentID = segmentID,
				topicID = topicID,
				interactionID = interactionID,
				onlyForwardExternal = onlyForwardExternal
			};
		}
		public SampleProxy.iService.iService funcs = new SampleProxy.iService.iService();
	}
}
