/*
 * Static helpers write the opening markup of a drop-down menu block into a StringBuilder. Each
 * Start variant opens a root div, a button row and an items container whose id is menuName + ID +
 * "-menu-items". Each leaves a table cell open for the caller to append items, and End closes that
 * cell, the container and the root. Start's main button posts back to the target's event, and its
 * separate right button toggles the items through o2o.clickMenu. StartPlain's main button does the
 * toggling itself, while StartText shows the title as plain text and always starts closed.
 */
using System.Text;
using System.Web;
using System.Collections.Generic;
using Sample;
using JNode = System.Collections.Generic.Dictionary<string, object>;
using JList = System.Collections.Generic.List<object>;


namespace SolriVan.iService.WebApp.PageObject
{
    public class MenuRoot
    {
      public static void Start(ref StringBuilder html, string color, string menuName, string buttonTitle, string buttonEvent, string expandTitle, PageObject target, bool isOpen)
      {
        // Builds the postback script for buttonEvent on the target; it becomes the main button's
        // onclick.
        string post = Javascript.PostbackToObj(target.ID, buttonEvent);

        PageObject.FormatLine(html, "<div class=\"root {0} {1}\">", color, menuName);
        PageObject.AppendLine(html, "    <div class=\"root-button\">");
        PageObject.FormatLine(html, "        <table><tr><td class=\"{0}-menu\">", menuName);
        PageObject.FormatLine(html, "            <div class=\"main {0}-menu {0}-menu-image sprite button-height\" title=\"{1}\" onclick=\"{2}\">", menuName, HttpUtility.HtmlEncode(buttonTitle), post);
        PageObject.FormatLine(html, "                <div class=\"{0}-menu {0}-menu-image sprite button-height\"></div>", menuName);
        PageObject.AppendLine(html, "            </div>");
        PageObject.AppendLine(html, "        </td><td class=\"right-width\">");
        // The id passed to o2o.clickMenu must match the container id written below, so both are
        // built from menuName + target.ID.
        PageObject.FormatLine(html, "            <div class=\"right right-width right-image sprite button-height\" title=\"{1}\" onclick=\"o2o.clickMenu('{0}-menu-items');\">", menuName + target.ID, expandTitle);
        PageObject.AppendLine(html, "                <div class=\"right-width right-image sprite button-height\"></div>");
        PageObject.AppendLine(html, "            </div>");
        PageObject.AppendLine(html, "        </td></tr></table>");
        PageObject.AppendLine(html, "    </div>");
        // isOpen adds the below-shown class so the items render expanded.
        PageObject.FormatLine(html, "    <div id=\"{0}-menu-items\" class=\"below{1}\">", menuName + target.ID, isOpen ? " below-shown" : "");
        PageObject.AppendLine(html, "        <table><tr><td>");
      }

      /// <summary>
      /// Like Start but without a postback or right button; clicking the main button only toggles
      /// the items.
      /// </summary>
      public static void StartPlain(ref StringBuilder html, string color, string menuName, string buttonTitle, string ID, bool isOpen)
      {
        PageObject.FormatLine(html, "<div class=\"root {0} {1}\">", color, menuName);
        PageObject.AppendLine(html, "    <div class=\"root-button\">");
        PageObject.FormatLine(html, "        <table><tr><td class=\"{0}-menu\">", menuName);
        PageObject.FormatLine(html, "            <div class=\"main {0}-menu {0}-menu-image sprite button-height\" title=\"{1}\" onclick=\"o2o.clickMenu('{2}-menu-items');\">", menuName, HttpUtility.HtmlEncode(buttonTitle), menuName + ID);
        PageObject.FormatLine(html, "                <div class=\"{0}-menu {0}-menu-image sprite button-height\"></div>", menuName);
        PageObject.AppendLine(html, "            </div>");
        PageObject.AppendLine(html, "        </td></tr></table>");
        PageObject.AppendLine(html, "    </div>");
        PageObject.FormatLine(html, "    <div id=\"{0}-menu-items\" class=\"below{1}\">", menuName + ID, isOpen ? " below-shown" : "");
        PageObject.AppendLine(html, "        <table><tr><td>");
      }

        /// <summary>
        /// The title is written HTML-encoded as the button's text, and there is no isOpen
        /// parameter, so the items always begin hidden.
        /// </summary>
        public static void StartText(StringBuilder html, string color, string menuName, string buttonTitle, string ID)
        {
            PageObject.FormatLine(html, "<div class=\"root {0} {1}\">", color, menuName);
            PageObject.AppendLine(html, "    <div class=\"root-button\">");
            PageObject.FormatLine(html, "        <table><tr><td class=\"{0}-menu\">", menuName);
            PageObject.FormatLine(html, "            <div class=\"main {0}-menu\" onclick=\"o2o.clickMenu('{2}-menu-items');\">{1}</div>", menuName, HttpUtility.HtmlEncode(buttonTitle), menuName + ID);
            PageObject.AppendLine(html, "        </td></tr></table>");
            PageObject.AppendLine(html, "    </div>");
            PageObject.FormatLine(html, "    <div id=\"{0}-menu-items\" class=\"below\">", menuName + ID);
            PageObject.AppendLine(html, "        <table class=\"below\"><tr><td>");
        }

        /// <summary>
        /// Closes, in order, the table cell, the items container and the root div opened by any
        /// Start variant.
        /// </summary>
        public static void End(StringBuilder html)
      {
        PageObject.AppendLine(html, "        </td></tr></table>");
        PageObject.AppendLine(html, "    </div>");
        PageObject.AppendLine(html, "</div>");
      }
    }
}
