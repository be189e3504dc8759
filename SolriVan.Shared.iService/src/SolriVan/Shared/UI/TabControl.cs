using SolriVan.Shared.iService.Objects;
using System;
using System.Windows.Forms;

namespace SolriVan.Shared.UI
{
    #region TabControlHook

    public class TabControl : Sample.GUI.TabControl
    {
        private Command tabs_Selecting;
        public TabPage activeTab;
        public TabPage desiredTab;

        public TabControl(System.Windows.Forms.TabControl tabs, Command tabs_Selecting)
            : base(tabs)
        {
            this.tabs_Selecting = tabs_Selecting;
        }

        /// <summary>
        /// Called when the calling Tab Change was requested.
        /// </summary>
        public void Selecting(object sender, System.Windows.Forms.TabControlCancelEventArgs e)
        {
            // While the command runs, only a Selecting event for activeTab gets through; every
            // other tab change is cancelled.
            if (tabs_Selecting.IsRunning)
            {
                // The command that is running is probably one of our own calls to switch tabs after it gets new data.
                if (e.Action != TabControlAction.Selecting || e.TabPage != activeTab)
                {
                    // Not some kind of odd secondary call to switch rentrancy - user has clicked yet-another tab.
                    e.Cancel = true;
                }
                return;
            }

            // Always cancel the event, we will re-cause it if appropriate.
            e.Cancel = true;

            if (tabs_Selecting.IsRunning)
            {
                return;
            }

            // Note in this case we do not set tabControl.SelectedIndex.
            desiredTab = e.TabPage;
            tabs_Selecting.Run(sender, e);
        }
    }
    #endregion
}
