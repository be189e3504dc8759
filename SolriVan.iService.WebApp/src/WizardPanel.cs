/*
 * Runs a multi-stage wizard. WizardPanel keeps its stages keyed by stage name and stores the
 * current stage name and step counters in a serializable view-state object. Load-complete and
 * render are passed on to the stage named there. Each stage is an abstract WizardStage that
 * renders its part and can reset itself. ButtonWizardStage moves between stages: its optional
 * check can block the move or change the target, "Finish" also closes the wizard through the
 * container, and the new stage can be reset before the panel updates. Errors reported through
 * UserError are HTML-encoded and shown below the current stage.
 */
using Sample;
using System;
using System.Text;
using System.Web;
using System.Web.UI;

namespace SolriVan.iService.WebApp
{
	namespace PageObject
	{
		namespace Admin
		{
			public abstract class WizardStage
			{
				/// <summary>
				/// The stage name a button targets to close the wizard.
				/// </summary>
				public static readonly string stageFinish = "Finish";

				public string ID;
				public PageCommon Page;
				public WizardPanel owner;
				public string stage;

				abstract public void Render (ref StringBuilder html);

				abstract public void Reset ();

				public WizardStage (string stage,
									PageCommon Page)
				{
					this.stage = stage;
					this.Page = Page;
				}

				/// <summary>
				/// ID and owner are set here rather than in the constructor, because stages are
				/// built before the WizardPanel that receives them; owner stays null until this
				/// runs.
				/// </summary>
				public virtual void Page_Load (	string ID,
												WizardPanel owner)
				{
					this.ID = ID;
					this.owner = owner;
				}

				public virtual void Page_LoadComplete ()
				{
				}

				/// <summary>
				/// Returns false so a check function can end with return UserError(...), which
				/// blocks the stage change and shows the encoded message.
				/// </summary>
				public bool UserError (string messagePlain)
				{
					owner.errorHtml = HttpUtility.HtmlEncode (messagePlain);

					return false;
				}
			}

			public class ButtonWizardStage : Button
			{
				/// <summary>
				/// A check returns false to block the click, and it may rewrite nextStage to send
				/// the wizard somewhere else.
				/// </summary>
				public delegate bool CheckStageFunc (ref string nextStage);

				public string nextStage;
				public WizardPanel owner;
				public CheckStageFunc checkStageFunc;
				public bool doReset;

				public ButtonWizardStage (	string ID,
											WizardPanel owner,
											string text,
											string cssClass,
											ButtonWizardStage.CheckStageFunc checkStageFunc,
											string nextStage,
											bool doReset) :
					base (	ID,
							owner,
							text,
							cssClass,
							ID,
							null)
				{
					this.nextStage = nextStage;
					this.owner = owner;
					this.checkStageFunc = checkStageFunc;
					this.doReset = doReset;

					owner.AddCallback (ID,
										Button_Click);
				}

				public void Button_Click ()
				{
					if ((checkStageFunc != null) &&
						!checkStageFunc (ref nextStage)) {
						return;
					}

					// Reaching "Finish" notifies the container, but the stage is still set and the
					// panel still updated afterwards.
					if (nextStage.Comp (WizardStage.stageFinish))
						owner.container.WizardClosed ();

					owner.state.stage = nextStage;
					// The reset applies to the stage that has just become current, looked up after
					// state.stage changes.
					if (doReset) {
						WizardStage stage = owner.GetStage ();

						if (stage != null)
							stage.Reset ();
					}

					owner.Update ();
				}
			}

			public class WizardPanel : PageObjectDynamic
			{
				public interface IContainer
				{
					void WizardClosed ();
					void ItemCreated ();
				}

				[Serializable]
				public class ViewState
				{
					public string stage;
					/// <summary>
					/// Steps count from 1; with stepCountTotal null, the progress line shows no
					/// total.
					/// </summary>
					public int stepCurrentIndex = 1;
					public int? stepCountTotal;
				}

				public IContainer container;
				private ViewStateVar<ViewState> viewState;
				public ViewState state;
				/// <summary>
				/// Stages are keyed by their stage name, which is the value stored in state.stage.
				/// </summary>
				public Sample.Hashtable<string, WizardStage> stages = new Sample.Hashtable<string, WizardStage> ();
				public string firstStage;
				public Button cancel;
				public string errorHtml;

				public WizardPanel (string ID,
									PageCommon Page,
									IContainer container,
									params WizardStage [] stages) :
					base (ID, Page)
				{
					this.container = container;

					// At least one stage must be passed; the first one becomes the starting stage
					// for Start.
					firstStage = stages [0].stage;

					foreach (WizardStage stage in stages)
						this.stages.Add (stage.stage, stage);
				}

				public override void Page_Load ()
				{
					base.Page_Load ();

					this.viewState = new ViewStateVar<ViewState> (ID + "State",
																	null,
																	Page);

					// The object is written back at once, so this request's state is the one
					// registered in view state even on the first request.
					this.state = viewState.Get ().KeepNotNull ();

					this.viewState.Set (state);

					this.cancel = new Button (	this.ID + "Cancel",
															this,
															"Cancel",
															"cancel-button",
															"Cancel",
															Cancel_Click);

					foreach (WizardStage stage in stages.Values)
						stage.Page_Load (	ID,
											this);
				}

				public void Page_LoadComplete ()
				{
					if (IsVisible ()) {
						// The stage named in state is looked up; the null check skips stage work
						// when the lookup yields no stage.
						WizardStage stage = stages [state.stage];

						if (stage != null)
							stage.Page_LoadComplete ();
					}

					base.Page_LoadComplete ();
				}

				public void Page_Render ()
				{
					if (!IsVisible ())
						return;

					StringBuilder html = new StringBuilder ();

					PageObject.AppendLine (html, "<div class=\"admin-wizard property-block\">");
					PageObject.FormatLine (html, "<div class=\"cancel-button\">{0}</div>",
											this.cancel.HtmlImage (true, true));

					WizardStage stage = stages [state.stage];

					if (stage != null) {
						stage.Render (ref html);
					}

					PageObject.FormatLine (html, "<div class=\"error-messages\">{0}</div>",
											errorHtml.KeepNotNull ());

					PageObject.AppendLine (html, "</div>");

					WriteHtml (ref html);
				}

				public void RenderProgress (ref StringBuilder html)
				{
					// For example, index 2 with a total of 5 gives "Step 2 of 5", and with no
					// total gives "Step 2".
					string indexString = state.stepCountTotal.HasValue ?
								" of " + state.stepCountTotal.Value.ToString () :
								"";

					PageObject.FormatLine (html, "<div class=\"progress\">Step {0}{1}</div>",
											state.stepCurrentIndex,
											indexString);
				}

				public WizardStage GetStage ()
				{
					return stages [state.stage];
				}

				/// <summary>
				/// Restarts at the first stage and resets it; the step counters are left unchanged.
				/// </summary>
				public void Start ()
				{
					this.state.stage = this.firstStage;

					WizardStage stage = this.GetStage ();

					if (stage != null)
						stage.Reset ();
				}

				public void Cancel_Click ()
				{
					// Only notifies the container; the stored stage is left as it was.
					this.container.WizardClosed ();
				}
			}
		}
	}
}
