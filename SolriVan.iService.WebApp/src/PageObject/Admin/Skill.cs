/*
 * Builds the admin screen for skills: a list of skills, a form for a new skill, the selected
 * skill's details, and a two-step delete. The selected ID, whether the new form is open, and the
 * last delete preview are kept in view state. On the first request the skillID query option seeds
 * the selection, and the value "new" opens the form. The delete preview fetches the agents,
 * departments and topics that would be affected and renders them as links. Confirming deletes the
 * skill and redirects, or shows the errors and refreshes the preview. URL parameters are tagged
 * with the owning panel so that AddOptions emits only this panel's options.
 */
using Sample;
using SampleProxy.iService;
using System.Collections.Generic;
using System.Text;

namespace SolriVan.iService.WebApp.PageObject.Admin
{
	//////////////////////////////////////////////
	//////////// Skill
	//////////////////////////////////////////////
	public class Skill : PageObjectDynamic, SkillDetail.IContainer, SkillNew.IContainer, Table<SkillsList>.IContainer
	{
		public static readonly string parameterItemID = "skillID";
		/// <summary>
		/// Reserved skillID value that means "show the new-skill form" instead of naming a skill.
		/// </summary>
		public static readonly string optionNewItem = "new";
		public IContainer container;

		public Button newItem;
		public Button deleteEffect;
		public Button deleteConfirm;

		public ViewStateVar<string> selectedItemID;
		public ViewStateVar<bool> showNew;
		/// <summary>
		/// Holds the delete preview between the preview click and the confirm click; null means no
		/// preview is drawn.
		/// </summary>
		public ViewStateVar<SkillsDeleteEffectResult> deleteEffects;

		public Table<SkillsList> panelList;
		public SkillDetail panelDetails;
		public SkillNew panelNew;

		public Skill(string ID, PageCommon Page, IContainer container) : base(ID, Page)
		{
			this.container = container;
		}

		public override void Page_Load()
		{
			base.Page_Load();

			selectedItemID = new ViewStateVar<string>(ID + "SelectedID", null, Page);
			showNew = new ViewStateVar<bool>(ID + "ShowNew", false, Page);
			deleteEffects = new ViewStateVar<SkillsDeleteEffectResult>(ID + "DeleteEffects", null, Page);

			newItem = new Button(ID + "New", this, "New Skill", "new", "New", New_Click);
			deleteEffect = new Button(ID + "Delete", this, "Delete Skill...", "delete-effect", "DeleteEffect", DeleteEffect_Click);
			deleteConfirm = new Button(ID + "Confirm", this, "Confirm Deletion", "delete-confirm", "DeleteConfirm", DeleteConfirm_Click);

			panelDetails = new SkillDetail(ID + "_Details", Page, this);
			panelNew = new SkillNew(ID + "_New", Page, this);
			panelList = new Table<SkillsList>(ID + "_List", Page, this, new string[] { "Skill Name" }, new string[] { "name" }, 0, PageCommon.clearListSkills);

			if (!Page.IsPostBack)
			{
				selectedItemID.Set(Page.RequestParam(parameterItemID));
				// With skillID=new the form opens and selectedItemID holds "new".
				// Page_LoadComplete then clears it unless some skill has that ID.
				showNew.Set(Compare.Comp(selectedItemID.Get(), optionNewItem));
			}

			panelDetails.Page_Load();
			panelNew.Page_Load();
			panelList.Page_Load();
		}

		public void Page_LoadComplete()
		{
			if (IsVisible())
			{
				panelList.LoadItems();
				if (panelList.HaveAny())
				{
					AddPlaceholder();
					panelList.Show(true, LastSpot());
				}
				else
					panelList.Show(false);

				// it could have been deleted, in which case we have to start over.
				if (selectedItemID.Get() != null)
				{
					if (!panelList.HaveItem(selectedItemID.Get()))
					{
						selectedItemID.Set(null);
					}
				}

				// The new-skill form and the details panel are never shown together.
				if (showNew.Get())
				{
					AddPlaceholder();
					panelNew.Show(true, LastSpot());
					panelDetails.Show(false, null);
				}
				else
				{
					panelNew.Show(false, null);
					if (panelList.HaveItem(selectedItemID.Get()))
					{
						AddPlaceholder();
						panelDetails.Show(true, LastSpot());
					}
					else
					{
						panelDetails.Show(false, null);
					}
				}
			}
			base.Page_LoadComplete();
			panelDetails.Page_LoadComplete();
			panelNew.Page_LoadComplete();
		}

		public void Page_Render()
		{
			if (!IsVisible())
				return;

			StringBuilder sb = new StringBuilder();

			AppendLine(sb, "<div class=\"admin-object admin-skill\">");

			// the list of skills
			if (panelList.IsVisible())
			{
				WriteHtml(ref sb);
			}
			else
				AppendLine(sb, "    <div class=\"empty-list\">No Skills</div>");

			if (showNew.Get())
			{
				WriteHtml(ref sb);
			}
			else
			{
				FormatLine(sb, "    <div class=\"new-button\">{0}",
					newItem.HtmlPost(MakeURL(true), true));
				// The delete button appears only while a skill ID is selected.
				if (selectedItemID.Get().KeepNotNull().Length > 0)
				{
					FormatLine(sb, "        {0}",
						deleteEffect.HtmlPost(true));
				}

				AppendLine(sb, "    </div>");
				if (deleteEffects.Get() != null)
				{
					// figure what this will affect if the delete happens
					AppendLine(sb, "    <div class=\"delete-effects\">");
					AppendLine(sb, "        <p class=\"header\">Deleting this will affect the following:</p>");

					// affect on agents
					AppendLine(sb, "        <div class=\"item-list\">Agents that have this skill.  These agents will lose this skill:<br /><ul>");
					// These Length checks rely on DeleteEffect_Click having passed each array
					// through KeepNotNull before storing it.
					if (deleteEffects.Get().agent.Length < 1)
						AppendLine(sb, "            <li>None</li>");
					else
					{
						foreach (AgentsList agent in deleteEffects.Get().agent)
						{
							// Display text is HTML-encoded; IDs are URL-encoded and then
							// attribute-encoded for the href. Links open in a new window.
							FormatLine(sb, "            <li><a href=\"{1}\" target=\"_blank\">{0}</a></li>",
								System.Web.HttpUtility.HtmlEncode(agent.emailAddress),
								System.Web.HttpUtility.HtmlAttributeEncode(string.Format("Admin.aspx?admin=agent&agentID={0}", System.Web.HttpUtility.UrlEncode(agent.contactID))));

						}
					}
					AppendLine(sb, "        </ul></div>");

					// affect on departments
					AppendLine(sb, "        <div class=\"item-list\">Departments that have this skill.  These departments will lose this skill:<br /><ul>");
					if (deleteEffects.Get().department.Length < 1)
						AppendLine(sb, "            <li>None</li>");
					else
					{
						foreach (DepartmentsList department in deleteEffects.Get().department)
						{
							FormatLine(sb, "            <li><a href=\"{1}\" target=\"_blank\">{0}</a></li>",
								System.Web.HttpUtility.HtmlEncode(department.name),
								System.Web.HttpUtility.HtmlAttributeEncode(string.Format("Admin.aspx?admin=department&departmentID={0}", System.Web.HttpUtility.UrlEncode(department.departmentID))));

						}
					}
					AppendLine(sb, "        </ul></div>");

					// affect on topics
					AppendLine(sb, "        <div class=\"item-list\">Topics that require this skill.  These topics will no longer require this skill:<br /><ul>");
					if (deleteEffects.Get().topic.Length < 1)
						AppendLine(sb, "            <li>None</li>");
					else
					{
						foreach (TopicsList topics in deleteEffects.Get().topic)
						{
							// A topic link carries both its segment ID and its topic ID, and the
							// label shows the segment name before the topic name.
							FormatLine(sb, "            <li><a href=\"{2}\" target=\"_blank\">{0} - {1}</a></li>",
								System.Web.HttpUtility.HtmlEncode(topics.segmentName),
								System.Web.HttpUtility.HtmlEncode(topics.name),
								System.Web.HttpUtility.HtmlAttributeEncode(string.Format("Admin.aspx?segmentID={0}&segtab=topic&topicID={1}", System.Web.HttpUtility.UrlEncode(topics.segmentID), System.Web.HttpUtility.UrlEncode(topics.topicID))));

						}
					}
					AppendLine(sb, "        </ul></div>");

					AppendLine(sb, "        <p class=\"warning\">Deletion is immediate and irrevocable upon confirmation.</p>");
					FormatLine(sb, "        <p class=\"confirm\">{0}</p>", deleteConfirm.HtmlPost(true));
					AppendLine(sb, "    </div>");
				}

				// the selected skill details
				if (panelDetails.IsVisible())
					WriteHtml(ref sb);
			}

			AppendLine(sb, "</div>");

			WriteHtml(ref sb);
			panelNew.Page_Render();
			panelList.Page_Render();
			panelDetails.Page_Render();
		}

		/////////////////////////////////////////////////
		///  control events
		/////////////////////////////////////////////////
		public void New_Click()
		{
			showNew.Set(true);
			// Opening the new form discards any pending delete preview.
			deleteEffects.Set(null);
			panelNew.name.takeFocus = true;
		}

		public void DeleteEffect_Click()
		{
			// Fetches what deleting the selected skill would affect; the preview stays in view
			// state until it is replaced or cleared.
			var seffect = Page.proxy.SkillsDeleteEffect(selectedItemID.Get()).KeepNotNull();
			seffect.agent = seffect.agent.KeepNotNull();
			seffect.department = seffect.department.KeepNotNull();
			seffect.topic = seffect.topic.KeepNotNull();
			deleteEffects.Set(seffect);
		}

		public void DeleteConfirm_Click()
		{
			var sconfirm = Page.proxy.SkillsDeleteConfirm(selectedItemID.Get()).KeepNotNull();
			if (sconfirm.success)
			{
				// On success the browser is redirected to a URL with an empty skill ID, which
				// AddOptions leaves out, so the reloaded page has no selection.
				Page.Response.Redirect(container.MakeURL(Array.Make<object>(new QueryParameters("", this))), true);
			}
			else
			{
				Page.ShowErrors(sconfirm.errors);
				// On failure the errors are shown and the preview is fetched again so it reflects
				// the current server state.
				DeleteEffect_Click();
			}
		}

		/////////////////////////////////////////////////
		///  implementation of Table<SkillsList>.IContainer
		/////////////////////////////////////////////////
		public SkillsList[] GetItems()
		{
			return Page.proxy.SkillsGetAll();
		}

		public string MakeURL(SkillsList item)
		{
			List<object> arguments = Array.Make<object>(new QueryParameters(item.skillID, this));
			return container.MakeURL(arguments);
		}

		public string ItemID(SkillsList item)
		{
			return item.skillID;
		}

		public string ParentID(SkillsList item)
		{
			// Skills have no hierarchy, so every row reports no parent.
			return null;
		}

		public bool IsSelected(SkillsList item)
		{
			return Compare.Comp(item.skillID, selectedItemID.Get());
		}

		//////////////////////////////////////////////////////
		///  implementation of SkillNew.IContainer
		//////////////////////////////////////////////////////
		public void CancelNewItem()
		{
			showNew.Set(false);
		}

		public void ItemAdded(string itemID)
		{
			// Closes the form, refreshes the skill lists, selects the new skill and marks its
			// details stale, so the next Page_LoadComplete shows and loads it.
			showNew.Set(false);
			Page.ResetLists(PageCommon.clearListSkills);
			selectedItemID.Set(itemID);
			panelDetails.SelectedItemChanged();
		}

		public string MakeURL(bool showNewItem)
		{
			// Passing true yields skillID=new, which opens the form when the page is next loaded
			// without a postback.
			return container.MakeURL(Array.Make<object>(new QueryParameters(showNewItem ? optionNewItem : selectedItemID.Get(), this)));
		}

		//////////////////////////////////////////////////
		///  implementation of SkillDetail.IContainer
		//////////////////////////////////////////////////
		public string SelectedItemID()
		{
			return selectedItemID.Get();
		}

		public void ItemModified()
		{
			Page.ResetLists(PageCommon.clearListSkills);
		}

		public class QueryParameters
		{
			public Skill panel;
			public string itemID = "";

			public QueryParameters(string itemID, Skill panel)
			{
				this.itemID = itemID;
				this.panel = panel;
			}
		}

		public void AddOptions(List<string> options, params object[] arguments)
		{
			foreach (var argument in arguments)
			{
				var paramsX = argument as QueryParameters;
				if (paramsX != null)
				{
					// Only parameters created by this instance count, so several Skill panels or
					// other panels can share one argument list.
					if (paramsX.panel == this)
					{
						// An empty ID adds no option, which is how the redirect after a delete
						// clears the selection.
						if (paramsX.itemID != "")
							options.Add(string.Format("{0}={1}", parameterItemID, paramsX.itemID));
					}
				}
			}
		}

		public string MakeURL(List<object> arguments)
		{
			// Adds this panel's current selection so that URLs built by child panels keep it.
			arguments.Add(new QueryParameters(selectedItemID.Get(), this));
			return container.MakeURL(arguments);
		}

		public string SelectedSkillName()
		{
			SkillsList item;
			// Looks up the selected skill's name in the loaded list.
			item = panelList.GetItem(SelectedItemID()).KeepNotNull();
			return item.name;
		}

		public interface IContainer
		{
			string MakeURL(List<object> arguments);
		}
	}
}
