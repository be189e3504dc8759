/*
 * Renders a static image from imgUrl inside a div, and only while this object is visible. The URL
 * goes into the src attribute and also, HTML-encoded, into the alt text. AddOptions adds nothing,
 * so the mockup puts no query options into links.
 */
namespace SolriVan.iService.WebApp.PageObject.Admin {
    using System.Collections.Generic;
    using System.Text;
    using System.Web;

    public class Mockup : PageObjectDynamic {
        public string imgUrl;

        public Mockup(string ID, PageCommon Page, string imgUrl) : base(ID, Page) {
            this.imgUrl = imgUrl;
        }
    
        public void Page_LoadComplete() {
            IsVisible();
            base.Page_LoadComplete();
        }

        public void Page_Render() {
            if (!IsVisible()) {
                return;
            }
            StringBuilder output = new StringBuilder();
            output.AppendLine("<div>");
            // The src is attribute-encoded, so slashes and colons in imgUrl are kept as they are;
            // the alt text is HTML-encoded.
            output.FormatLine("    <img src=\"{0}\" alt=\"mockup img: {1}\" />", HttpUtility.HtmlAttributeEncode(imgUrl), HttpUtility.HtmlEncode(imgUrl));
            output.AppendLine("</div>");
            WriteHtml(ref output);
        }

        public void AddOptions(List<string> options, params object[] arguments) {
        }
    }
}
