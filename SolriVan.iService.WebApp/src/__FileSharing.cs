/*
 * Keeps typed values in a page-state dictionary that is serialized per name, and builds lists of
 * attachment links to File.aspx.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SampleProxy.iService;

namespace SolriVan.iService.WebApp {
/// <summary>
/// Each variable registers an encoder that serializes its current value under its name. On
/// construction it takes the decoded value from pageStateEncoded when the name is present there,
/// else initialValue.
/// </summary>
public class PageStateVar <T> {
	public string name;
	private PageCommon page;
	public PageStateVar(string name, T initialValue, PageCommon page) {
		this.name = name;
		this.page = page;

		page.pageStateEncoders[name] = new PageCommon.EncodePageState(() => {
			return FM.Json.Serialize(Get());
		});

		if (!page.pageStateEncoded.ContainsKey(name)) {
			Set(initialValue);
		}
		else {
			var value = FM.Json.Deserialize<T>(page.pageStateEncoded[name]);
			Set(value);
		}
	}
	public T Get() {
		return (T)page.pageState[name];
	}
	public void Set(T value) {
		page.pageState[name] = value;
	}
	public override string ToString() {
		return Get().ToString();
	}
}

} // namespace SolriVan.iService.WebApp






namespace SolriVan.iService.WebApp.Pages {
public class File {
	public static readonly string parameterInteractionID = "interactionID";
	public static readonly string parameterForwardGuid = "guid";
	public static readonly string parameterFileID = "fileID";

	/// <summary>
	/// Links each attachment to File.aspx by interaction ID and attachment ID, joined by separator;
	/// when there are no attachments the result is "-- None --".
	/// </summary>
	public static string MakeAttachmentHtml(SampleProxy.iService.AttachmentList[] attachments, string interactionID, string separator) {
		var result = "";
		attachments = attachments.KeepNotNull();
		var first = "";
		for (var i = 0; i < attachments.Length; i++) {
			result += first
				+ $"<a href=\"File.aspx?{parameterInteractionID}={interactionID}&{parameterFileID}={attachments[i].attachmentID}\">{HttpUtility.HtmlEncode(attachments[i].name)}</a>";

			first = separator;

		}
		if (result.Length < 1) {
			result = "-- None --";
		}

		return result;
	}

	/// <summary>
	/// Same as above, except that the links are keyed by the forward guid.
	/// </summary>
	public static string MakeForwardAttachmentHtml(SampleProxy.iService.AttachmentList[] attachments, string forwardGuid, string separator) {
		string result = "";
		if (attachments != null && attachments.Length > 0) {
			for (int i = 0; i < attachments.Length; i++) {
				if (i > 0) { result += separator; }
				result += $"<a href=\"File.aspx?{parameterForwardGuid}={forwardGuid}&{parameterFileID}={attachments[i].attachmentID}\">{HttpUtility.HtmlEncode(attachments[i].name)}</a>";
			}
		}
		else {
			result = "-- None --";
		}

		return result;
	}
} // class File

} // namespace SolriVan.iService.WebApp.Pages
