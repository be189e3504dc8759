/*
 * The constructor builds the whole dialog: a read-only monospace text box that does not wrap and
 * fills the window, above an OK button docked at the bottom.
 */
using System.Drawing;

namespace SolriVan.Shared.UI
{
    /// <summary>
    /// A window showing the trace of a failed command (Report.Display), with an OK button.
    /// </summary>
    public class ErrorBox : System.Windows.Forms.Form
    {
        public ErrorBox(Report error)
        {
            Text = "Error";
            ClientSize = new Size(640, 400);
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;

            System.Windows.Forms.TextBox details = new System.Windows.Forms.TextBox();
            details.Multiline = true;
            details.ReadOnly = true;
            details.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            details.WordWrap = false;
            details.Font = new Font(FontFamily.GenericMonospace, 9);
            details.Dock = System.Windows.Forms.DockStyle.Fill;
            // A null report shows an empty box rather than throwing.
            details.Text = error == null ? "" : error.Display();

            System.Windows.Forms.Button ok = new System.Windows.Forms.Button();
            ok.Text = "OK";
            ok.Dock = System.Windows.Forms.DockStyle.Bottom;
            // On a modal ShowDialog, DialogResult closes the form by itself; the Click handler
            // also closes a form opened with Show.
            ok.DialogResult = System.Windows.Forms.DialogResult.OK;
            ok.Click += (sender, e) => Close();

            // The filling text box is added before the button, so it takes only the space left
            // after the button is docked at the bottom.
            Controls.Add(details);
            Controls.Add(ok);
            // Pressing Enter clicks OK.
            AcceptButton = ok;
        }
    }
}
