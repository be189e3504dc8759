/*
 * Edits an action as an ordered list of steps, each an ActionStep control whose step number is
 * kept in view state so the list survives postbacks. Page_Load rebuilds one step per stored
 * number. The add, move and delete handlers keep the steps list and stepIDs in the same order.
 * greatestID only grows, so each new step gets a fresh control ID. LoadAction fills the list from
 * an ActionsAction and SaveAction turns it back into one, while the limits on auto-responses and
 * segments are asked of the container when it implements the matching interface.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using SampleProxy.iService;
using Sample;
using System.Web.UI.WebControls;
using SolriVan.iService.WebApp.PageObject.Admin;
using SolriVan.iService.WebApp.PageObject.MyAccount;
using SolriVan.iService.WebApp.PageObject.MessageQueue;

namespace SolriVan.iService.WebApp.PageObject.Admin
{
	public class Action : PageObjectDynamic, ActionStep.IContainer
	{
        /// <summary>
        /// Optional on the container; when present, AutoResponseLists below returns its answer
        /// instead of the default.
        /// </summary>
        public interface IActionLimitAutoResponse
        {
            string[] AutoResponseLists();
        }

        /// <summary>
        /// Optional on the container; when present, LimitSegmentID below returns its segment
        /// instead of null.
        /// </summary>
        public interface IActionLimitSegment
        {
            string GetSegmentID();
        }

		public PageObject container;
        public Button addStep;
		public List<ActionStep> steps = new List<ActionStep>();
        /// <summary>
        /// Step numbers in display order; entry i belongs to steps[i], which Up_Click and
        /// Down_Click rely on when they move both lists together.
        /// </summary>
        public ViewStateVar<List<int>> stepIDs;
        /// <summary>
        /// Highest step number handed out so far; nothing here lowers it, so numbers are not reused
        /// after a delete.
        /// </summary>
        public ViewStateVar<int> greatestID;

		public Action(string ID, PageCommon Page, PageObject container) : base(ID, Page)
		{
			this.container = container;
		}

        public override void Page_Load()
        {
            base.Page_Load();
            this.stepIDs = new ViewStateVar<List<int>>(this.ID + "StepIDs", new List<int>(), Page);
            this.greatestID = new ViewStateVar<int>(this.ID + "GreatestID", 0, Page);
            this.addStep = new Button(ID + "AddStep", this, "Add Step", "add-step-button", "AddStep", AddStep_Click);
            // Steps are recreated from view state on every load, in stored order, so their
            // controls exist again for this request.
            foreach (int id in stepIDs.Get())
            {
                CreateStep(id);
            }
        }

        public void Page_LoadComplete()
        {
            // Steps are placed in a placeholder before the base load-complete runs, and only then
            // does each step finish its own load.
            if (IsVisible() && steps.Count > 0)
            {
                AddPlaceholder();
                foreach (var step in steps)
                {
                    step.Show(true, LastSpot());
                }
            }
            base.Page_LoadComplete();
            foreach (var step in steps)
            {
                step.Page_LoadComplete();
            }
        }

        public void Page_Render()
        {
            if (!IsVisible())
                return;
            StringBuilder html = new StringBuilder();
            AppendLine(html, "<div class=\"admin-action\">");
            AppendLine(html, "    <div class=\"action-steps\">");
            if (steps.Count > 0)
            {
                WriteHtml(ref html);
            }
            else
            {
                AppendLine(html, "        Empty action.<br />");
            }
            AppendLine(html, "    </div>");
            FormatLine(html, "    {0}", addStep.HtmlAjax(true));
            AppendLine(html, "</div>");
            WriteHtml(ref html);
            foreach (var step in steps)
            {
                step.Page_Render();
            }
        }

        #region steps

        ActionStep CreateStep(int stepID)
        {
            // The control ID embeds the step number, e.g. step 3 of action "A1" becomes
            // "A1_Step3".
            var step = new ActionStep(ID + "_Step" + stepID.ToString(), Page, this);
            this.steps.Add(step);
            step.Page_Load();
            return step;
        }

        public void AddStep_Click()
        {
            int stepID = this.greatestID.Get() + 1;
            // The number is also stored on the step itself; Delete later uses it to find the
            // step's entry in stepIDs.
            this.CreateStep(stepID).integerID.Set(stepID);
            this.stepIDs.Get().Add(stepID);
            greatestID.Set(stepID);
            Update();
        }

        public void Up_Click(ActionStep step)
        {
            int index = steps.IndexOf(step);
            if (index == -1)
                return;
            steps.Remove(step);
            int stepID = stepIDs.Get()[index];
            this.stepIDs.Get().RemoveAt(index);
            // Example: in [A,B,C], moving C up removes index 2, leaving two steps, and reinserts C
            // at 1, giving [A,C,B]; the first step stays at 0.
            index = Math.Max(0, Math.Min(index - 1, steps.Count));
            steps.Insert(index, step);
            stepIDs.Get().Insert(index, stepID);
            Update();
        }

        public void Down_Click(ActionStep step)
        {
            int index = steps.IndexOf(step);
            if (index == -1)
                return;
            steps.Remove(step);
            int stepID = stepIDs.Get()[index];
            this.stepIDs.Get().RemoveAt(index);
            // After the removal steps.Count is one less, so the last step cannot pass the end: C
            // at index 2 in [A,B,C] goes to min(3,2)=2 and stays put.
            index = Math.Max(0, Math.Min(index + 1, steps.Count));
            steps.Insert(index, step);
            stepIDs.Get().Insert(index, stepID);
            Update();
        }

        public ActionsAction SaveAction()
        {
            ActionsAction result = new ActionsAction();
            List<ActionsActionStep> steps = new List<ActionsActionStep>();
            foreach (var step in this.steps)
            {
                // Steps whose SaveData returns null are left out of the saved action.
                var data = step.SaveData();
                if (data != null)
                {
                    steps.Add(data);
                }
            }
            result.step = steps.ToArray();
            return result;
        }

        public void LoadAction(ActionsAction data)
        {
            data = Pointer.KeepNotNull<ActionsAction>(data);
            steps.Clear();
            stepIDs.Get().Clear();
            foreach (var it in Pointer.KeepNotNull<ActionsActionStep>(data.step))
            {
                // Numbering continues from greatestID rather than restarting at 1, so the loaded
                // steps get control IDs different from those of the steps just cleared.
                int stepID = greatestID.Get() + 1;
                var step = CreateStep(stepID);
                step.integerID.Set(stepID);
                stepIDs.Get().Add(stepID);
                step.LoadData(it);
                this.greatestID.Set(stepID);
            }
        }

        public void Delete(ActionStep step)
        {
            steps.Remove(step);
            // Removes by value, not by position, using the number stored on the step.
            stepIDs.Get().Remove(step.integerID.Get());
            Update();
        }

        #endregion
        public string[] AutoResponseLists()
        {
            if (container is IActionLimitAutoResponse)
            {
                return (container as IActionLimitAutoResponse).AutoResponseLists();
            }
            // Without the interface the result is a one-element array whose only entry is null.
            return new string[1];
        }

        public string LimitSegmentID()
        {
            if (container is IActionLimitSegment)
            {
                return (container as IActionLimitSegment).GetSegmentID();
            }
            return null;
        }
    }
}
