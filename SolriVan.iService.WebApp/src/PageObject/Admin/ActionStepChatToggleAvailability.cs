using SampleProxy.iService;
using Shared;
using SolriVan.Shared;

namespace SolriVan.iService.WebApp.PageObject.Admin
{
    /// <summary>
    /// Admin element for the chat-availability toggle step; it has no settings to load or save.
    /// </summary>
    public class ActionStepChatToggleAvailability : PageObjectDynamic
    {
        public ActionStepChatToggleAvailability(string ID, PageCommon Page) : base(ID, Page) { }

        /// <summary>
        /// Loading the constructed dynamic elements and all the sub elements in them. For flows, check other objects rendered on the screen.
        /// </summary>
        public override void Page_Load()
        {
            base.Page_Load();
        }

        /// <summary>
        /// The re-occurring method that will need to be called after performing a data save or a database operation to ensure current data is represented on the screen.
        /// </summary>
        public void Page_LoadComplete()
        {
            // IsVisible runs before the base load-complete, and its return value is ignored here.
            IsVisible();

            base.Page_LoadComplete();
        }

        /// <summary>
        /// Transforms dynamic elements to HTML text.
        /// </summary>
        public void Page_Render()
        {
            // When hidden, nothing is written to the output.
            if (!IsVisible()) return;

            var sb = new System.Text.StringBuilder();

            // Fixed markup with no bound data, so every render of this step shows the same
            // description.
            PageObject.AppendLine(sb, "\r\n<div class=\"action-step-chattoggleavailability\">\r\n  <h4>Chat Toggle Availability</h4>\r\n  Calling agent will have chat availaibility toggled on/off.\r\n</div>");
            WriteHtml(ref sb);
        }

        /// <summary>
        /// Retrieve data from the screen that is already bound to object properties. This method is invoked when the user is submiting a save action.
        /// </summary>
        public ActionsActionStep SaveData()
        {
            // Only chatToggleAvailability is set, and only with default values, because this step
            // has no settings; LoadData likewise reads nothing.
            return new ActionsActionStep
            {
                chatToggleAvailability = new ActionsActionChatToggleAvailability
                {
                    // nothing to save, default object is all we need
                }
            };
        }

        /// <summary>
        /// Load the step data from the database to the screen.
        /// </summary>
        public void LoadData(ActionsActionChatToggleAvailability step)
        {
            // nothing to load
        }
    }
}
