/*
 * Wraps a WinForms text box with validation feedback: a failing check tints the background and
 * reports the message on an optional status label.
 */
using SolriVan.Shared.iService.Objects;
using System.Drawing;
using System.Windows.Forms;

namespace SolriVan.Shared.UI
{
    #region TextBoxHook

    public class TextBox : Sample.GUI.TextBox
    {
        public delegate bool IsValidFunc(string text);

        public Sample.GUI.IStatusLabel labelStatus;

        public TextBox(System.Windows.Forms.TextBox textBox, Sample.GUI.IStatusLabel labelStatus)
            : base(textBox)
        {
            this.labelStatus = labelStatus;
        }

        /// <summary>
        /// Returns result of invoke of IsValidFunc.
        /// </summary>
        public bool Validate(IsValidFunc callback, string errorMessage)
        {
            bool result = callback(Text);
            if (result)
            {
                BackColor = Color.White;
                return result;
            }

            // Failure leaves this colour in place until a later passing Validate or ClearError
            // sets the background back to white.
            BackColor = Color.FromArgb(0xFF, 0xC8, 0xC8);
            if (labelStatus != null)
            {
                labelStatus.Failure(errorMessage);
            }

            return result;
        }

        /// <summary>
        /// Does nothing if there is no error.
        /// </summary>
        public void ClearError()
        {
            // Sets white unconditionally; with no error the colour is already white, so nothing
            // changes visibly.
            BackColor = Color.White;
        }
    }
    #endregion
}
