/*
 * Mass-answer variant of the answer panel. It keeps all of MessageAnswer's actions and menus, but
 * renders the subject with a note that a blank subject uses the default subject lines. It also
 * shows a fixed placeholder label in place of the To dropdown.
 */
using System.Text;
using Sample;
using SampleProxy;

namespace SolriVan.iService.WebApp.PageObject.MessageQueue
{
    public class MassAnswer
        : MessageAnswer
    {
        public static readonly string responseToOriginating = "-- Originating Address --";

        public MassAnswer(string ID, PageCommon Page, IContainer container)
            : base(
            ID,
            Page,
            container)
        {
        }

        public void Clear()
        {
            ClearFields();
        }

        protected override void RenderSubject(ref StringBuilder html)
        {
            FormatLine(html, "            {0}", RenderHeaderLineLabel("Subject:"));
            FormatLine(
                html,
                "            <td class=\"data\">{0}<br />"
                    + "(Leave blank for default subject lines.)</td>",
                subject.Html(true));
        }

        protected override void RenderToData(ref StringBuilder html)
        {
            FormatLine(html, "        {0}", RenderHeaderLineLabel("To:"));
            // Renders a text box with ID + "ToFake" that holds responseToOriginating, in place of
            // the inherited To dropdown. Send_Click still reads its destination from the inherited
            // `to` field.
            FormatLine(
                html,
                "        <td class=\"data\">{0}</td>",
                FormSubmitter.HtmlTextBox(
                    false,
                    "entry",
                    ID + "ToFake",
                    responseToOriginating));
        }
    }
}
