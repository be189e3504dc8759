/*
 * Builds the HTML for a message-type contact property: a wrapper div with the property name, a
 * values cell, and an add-value control when several values are allowed and the property is
 * editable. Each value then renders itself.
 */
using System.Text;

namespace SolriVan.iService.WebApp.PageObject.CustomerInfo
{
	public class MessageProperty : Property
	{
        public MessageProperty(string ID, PageCommon Page) : base (ID, Page)
        {
        }

        public void Page_Render()
        {
            StringBuilder html = new StringBuilder();

            AppendLine(html, "<div class=\"contact-property\">");
            // The definition name is HTML-encoded because it is data, not markup.
            FormatLine(html, "    <span class=\"property-name\">{0}</span><br />", System.Web.HttpUtility.HtmlEncode(state.propertyDefinition.name));
            AppendLine(html, "    <table><tr>");
            AppendLine(html, "        <td class=\"property-values\">");
            WriteHtml(ref html);
            AppendLine(html, "        </td>");
            if (AllowMultiple() && !IsReadOnly())
            {
                AppendLine(html, "        <td class=\"property-add-value\">");
                FormatLine(html, "            {0}", addValue.HtmlAjax(true));
                AppendLine(html, "        </td>");
            }
            AppendLine(html, "    </tr></table>");
            AppendLine(html, "</div>");
            WriteHtml(ref html);

            // Values render through their own Page_Render after both WriteHtml calls have been
            // made.
            foreach (PropertyValue propertyValue in values)
                propertyValue.Page_Render();
        }
    }
}
