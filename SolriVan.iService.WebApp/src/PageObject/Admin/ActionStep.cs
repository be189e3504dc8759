/*
 * Builds one editable step in an admin action list: the user picks a step type, and the step
 * creates a matching type-specific panel and forwards page events, saving and loading to it. The
 * chosen type lives in a ViewStateVar, and Page_Load calls CreatePanel, so the panel is rebuilt on
 * each load once a type is stored. Three static tables keyed by Type give each type its display
 * name, its panel class and its property on the proxy ActionsActionStep. Panels are built and
 * called only through reflection by method name. Reordering, deleting and list lookups are
 * forwarded to the owning IContainer.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using SolriVan.iService.WebApp;
using Sample;

namespace SolriVan.iService.WebApp.PageObject.Admin
{
  public class ActionStep : PageObjectDynamic
  {
    /// <summary>
    /// Contract for the owner of the step list; the step passes itself to Delete, Up_Click and
    /// Down_Click so the owner knows which entry to act on, and panels reach AutoResponseLists and
    /// LimitSegmentID through the step.
    /// </summary>
    public interface IContainer
    {
      void Delete(Admin.ActionStep step);
      string[] AutoResponseLists();
      string LimitSegmentID();
      void Up_Click(Admin.ActionStep step);
      void Down_Click(Admin.ActionStep step);
    }

    public IContainer container;

    public Button reorderUp;
    public Button reorderDown;
    public Button delete;
    public Dropdown<string> typePicker;
    public Button selectType;
    public ViewStateVar<Type> type;
    public ViewStateVar<int> integerID;
    public object panelCurrent;


    /// <summary>
    /// Display names; SelectedType maps the picker's selected text back to a Type by these values,
    /// so each must match an option value in the grouped HTML in Page_Render.
    /// </summary>
    public static Hashtable<Type, string> typeNames = new Hashtable<Type, string>();
    /// <summary>
    /// Panel class for each type; CreatePanel instantiates it by reflection, so each class needs a
    /// (string, PageCommon, ActionStep) or (string, PageCommon) constructor.
    /// </summary>
    public static Hashtable<Type, System.Type> typePanelClass = new Hashtable<Type, System.Type>();
    /// <summary>
    /// Property on the proxy step that holds each type's payload; LoadData finds the type by which
    /// of these is non-null.
    /// </summary>
    public static Hashtable<Type, PropertyInfo> typeWrapperField = new Hashtable<Type,PropertyInfo>();

    /// <summary>
    /// Fills all three tables with the same 20 non-none types; none gets no entry, and CreatePanel
    /// and SelectedType never look it up.
    /// </summary>
    static ActionStep()
    {
      typeNames[Type.changetopic] = "Change Topic";
      typeNames[Type.selectagents] = "Select Agents";
      typeNames[Type.sendautoresponse] = "Send Auto Response";
      typeNames[Type.interactionpropertyset] = "Set Interaction Property";
      typeNames[Type.filter] = "Filter";
      typeNames[Type.forwardexternal] = "Forward External";
      typeNames[Type.interactionsetparent] = "Change Interaction Parent";
      typeNames[Type.interactionresolve] = "Resolve Interaction";
      typeNames[Type.contactfindcreate] = "Find/Create Contact";
      typeNames[Type.ticket] = "Create Ticket/Ask A Question";
      typeNames[Type.agentemail] = "Create Agent Email";
      typeNames[Type.note] = "Create Note";
      typeNames[Type.myaccountsubscriptions] = "My Account Subscriptions";
      typeNames[Type.roundrobin] = "Round Robin Assignment";
      typeNames[Type.chattoggleavailability] = "Chat Toggle Availability";
      typeNames[Type.chatcreate] = "Chat Create";
      typeNames[Type.chatgetnext] = "Chat Get Next";
      typeNames[Type.chatkeepalive] = "Chat Keep Alive";
      typeNames[Type.chatsend] = "Chat Send";
      typeNames[Type.chatend] = "Chat End";

      typePanelClass[Type.agentemail] = typeof(ActionStepAgentEmail);
      typePanelClass[Type.changetopic] = typeof(ActionStepChangeTopic);
      typePanelClass[Type.contactfindcreate] = typeof(ActionStepContactFindCreate);
      typePanelClass[Type.filter] = typeof(ActionStepFilter);
      typePanelClass[Type.forwardexternal] = typeof(ActionStepForwardExternal);
      typePanelClass[Type.interactionpropertyset] = typeof(ActionStepInteractionPropertySet);
      typePanelClass[Type.interactionresolve] = typeof(ActionStepInteractionResolve);
      typePanelClass[Type.interactionsetparent] = typeof(ActionStepInteractionSetParent);
      typePanelClass[Type.myaccountsubscriptions] = typeof(ActionStepMyAccountSubscriptions);
      typePanelClass[Type.note] = typeof(ActionStepNote);
      typePanelClass[Type.selectagents] = typeof(ActionStepSelectAgents);
      typePanelClass[Type.sendautoresponse] = typeof(ActionStepSendAutoResponse);
      typePanelClass[Type.ticket] = typeof(ActionStepTicket);
      typePanelClass[Type.roundrobin] = typeof(ActionStepRoundRobin);
      typePanelClass[Type.chattoggleavailability] = typeof(ActionStepChatToggleAvailability);
      typePanelClass[Type.chatcreate] = typeof(ActionStepChatCreate);
      typePanelClass[Type.chatgetnext] = typeof(ActionStepChatGetNext);
      typePanelClass[Type.chatkeepalive] = typeof(ActionStepChatKeepAlive);
      typePanelClass[Type.chatsend] = typeof(ActionStepChatSend);
      typePanelClass[Type.chatend] = typeof(ActionStepChatEnd);

      typeWrapperField[Type.agentemail] = typeof(SampleProxy.iService.ActionsActionStep).GetProperty("agentEmail");
      typeWrapperField[Type.changetopic] = typeof(SampleProxy.iService.ActionsActionStep).GetProperty("changeTopic");
      typeWrapperField[Type.contactfindcreate] = typeof(SampleProxy.iService.ActionsActionStep).GetProperty("contactFindCreate");
      typeWrapperField[Type.filter] = typeof(SampleProxy.iService.ActionsActionStep).GetProperty("filter");
      typeWrapperField[Type.forwardexternal] = typeof(SampleProxy.iService.ActionsActionStep).GetProperty("forwardExternal");
      typeWrapperField[Type.interactionpropertyset] = typeof(SampleProxy.iService.ActionsActionStep).GetProperty("interactionPropertySet");
      typeWrapperField[Type.interactionresolve] = typeof(SampleProxy.iService.ActionsActionStep).GetProperty("interactionResolve");
      typeWrapperField[Type.interactionsetparent] = typeof(SampleProxy.iService.ActionsActionStep).GetProperty("interactionSetParent");
      typeWrapperField[Type.myaccountsubscriptions] = typeof(SampleProxy.iService.ActionsActionStep).GetProperty("myAccountSubscriptions");
      typeWrapperField[Type.note] = typeof(SampleProxy.iService.ActionsActionStep).GetProperty("note");
      typeWrapperField[Type.selectagents] = typeof(SampleProxy.iService.ActionsActionStep).GetProperty("selectAgents");
      typeWrapperField[Type.sendautoresponse] = typeof(SampleProxy.iService.ActionsActionStep).GetProperty("sendAutoResponse");
      typeWrapperField[Type.ticket] = typeof(SampleProxy.iService.ActionsActionStep).GetProperty("ticket");
      typeWrapperField[Type.roundrobin] = typeof(SampleProxy.iService.ActionsActionStep).GetProperty("roundRobin");
      typeWrapperField[Type.chattoggleavailability] = typeof(SampleProxy.iService.ActionsActionStep).GetProperty("chatToggleAvailability");
      typeWrapperField[Type.chatcreate] = typeof(SampleProxy.iService.ActionsActionStep).GetProperty("chatCreate");
      typeWrapperField[Type.chatgetnext] = typeof(SampleProxy.iService.ActionsActionStep).GetProperty("chatGetNext");
      typeWrapperField[Type.chatkeepalive] = typeof(SampleProxy.iService.ActionsActionStep).GetProperty("chatKeepAlive");
      typeWrapperField[Type.chatsend] = typeof(SampleProxy.iService.ActionsActionStep).GetProperty("chatSend");
      typeWrapperField[Type.chatend] = typeof(SampleProxy.iService.ActionsActionStep).GetProperty("chatEnd");
    }

    /// <summary>
    /// none is the default and means no type has been picked yet; until then the step shows the
    /// picker instead of a panel.
    /// </summary>
    public enum Type
    {
      none,
      agentemail,
      changetopic,
      contactfindcreate,
      filter,
      forwardexternal,
      interactionpropertyset,
      interactionresolve,
      interactionsetparent,
      myaccountsubscriptions,
      note,
      selectagents,
      sendautoresponse,
      ticket,
      roundrobin,
      chattoggleavailability,
      chatcreate,
      chatgetnext,
      chatkeepalive,
      chatsend,
      chatend,
      }

    public ActionStep(string ID, PageCommon Page, IContainer container)
      : base(ID, Page)
    {
      this.container = container;
    }

    public override void Page_Load()
    {
      base.Page_Load();

      // Keys are derived from ID, so each step on the page needs a distinct ID to keep its own
      // type and integer.
      type = new ViewStateVar<Type>(ID + "Type", Type.none, Page);
      integerID = new ViewStateVar<int>(ID + "IntegerID", 0, Page);

      reorderUp = new Button(ID + "Up", this, "Up", "reorder-up-button", "Up", Up_Click);
      reorderDown = new Button(ID + "Down", this, "Down", "reorder-down-button", "Down", Down_Click);
      delete = new Button(ID + "Delete", this, "Delete", "delete-button", "Delete", Delete_Click);
      typePicker = new Dropdown<string>(ID + "TypePick", this, "type", null, null, null, "Select", Select_Click, true);

      // Runs after type is created so a type already stored for this step gets its panel back
      // before any click handler or LoadComplete runs.
      CreatePanel();
    }

    public void Page_LoadComplete()
    {
      if (IsVisible())
      {
        // The picker is filled only while it has no data, so its list and selection are set once
        // and not reset on later loads.
        if(typePicker.Get()==null)
        {
          typePicker.SetData(new string[] { "Choose A Type..." });
          // The "Choose A Type..." entry matches no typeNames value, so leaving it selected makes
          // SelectedType return none.
          typePicker.AddData( typeNames.SortedItems() );
          typePicker.EnsureSomethingSelected();
        }

        // Only a step with a chosen type adds a placeholder and shows its panel at LastSpot.
        if(type.Get()!=Type.none)
        {
          AddPlaceholder();

          if (panelCurrent != null)
          {
            Reflection.MethodInvoke(panelCurrent, "Show", true, LastSpot());
          }
        }
      }

      // The step's own LoadComplete runs before the panel's, so the panel sees the step already
      // completed.
      base.Page_LoadComplete();

      if (panelCurrent != null)
      {
        Reflection.MethodInvoke(panelCurrent, "Page_LoadComplete");
      }
    }

    /// <summary>
    /// Renders a two-cell table: the left cell holds the type picker while no type is chosen, the
    /// right cell holds the up, down and delete buttons; the panel then renders its own HTML after
    /// the step's.
    /// </summary>
    public void Page_Render()
    {
      if (!IsVisible()) return;

      StringBuilder b = new StringBuilder();

      AppendLine(b, "<div class=\"action-step\">");
      AppendLine(b, "    <table class=\"action-step\"><tr class=\"action-step\"><td class=\"action-step-left\">");
      if(type.Get()==Type.none)
      {
    string groupsHtml = @"  <option selected=""selected"" value=""Choose A Type..."">Choose A Type...</option>
  <optgroup label=""Forms Actions"">
    <option value=""Create Agent Email"">Create Agent Email</option>
    <option value=""Create Note"">Create Note</option>
    <option value=""Create Ticket/Ask A Question"">Create Ticket/Ask A Question</option>
    <option value=""Find/Create Contact"">Find/Create Contact</option>
    <option value=""My Account Subscriptions"">My Account Subscriptions</option>
    <option value=""Chat Create"">Chat Create</option>
    <option value=""Chat End"">Chat End</option>
    <option value=""Chat Get Next"">Chat Get Next</option>
    <option value=""Chat Keep Alive"">Chat Keep Alive</option>
    <option value=""Chat Send"">Chat Send</option>
    <option value=""Chat Toggle Availability"">Chat Toggle Availability</option>
  </optgroup>
  <optgroup label=""Filter Actions"">
    <option value=""Change Topic"">Change Topic</option>
    <option value=""Change Interaction Parent"">Change Interaction Parent</option>
    <option value=""Filter"">Filter</option>
    <option value=""Forward External"">Forward External</option>
    <option value=""Resolve Interaction"">Resolve Interaction</option>
    <option value=""Round Robin Assignment"">Round Robin Assignment</option>
    <option value=""Select Agents"">Select Agents</option>
    <option value=""Send Auto Response"">Send Auto Response</option>
    <option value=""Set Interaction Property"">Set Interaction Property</option>
  </optgroup>
  <optgroup label=""Alerts Actions"">
    <option value=""Resolve Interaction"">Resolve Interaction</option>
    <option value=""Select Agents"">Select Agents</option>
    <option value=""Send Auto Response"">Send Auto Response</option>
    <option value=""Set Interaction Property"">Set Interaction Property</option>
  </optgroup>";
        // The fixed option groups are passed to HtmlOptions; their value attributes are the
        // strings SelectedType compares against typeNames.
        FormatLine(b, "    Step Type: {0}", typePicker.HtmlOptions(true, groupsHtml));
      }
      else
      {
        WriteHtml(ref b);
      }

      AppendLine(b, "    </td><td class=\"action-step-right\">");

      FormatLine(b, "        {0}{1}{2}", reorderUp.HtmlAjax(true), reorderDown.HtmlAjax(true), delete.HtmlAjax(true));

      AppendLine(b, "    </td></tr></table>");
      AppendLine(b, "</div>");

      WriteHtml(ref b);

      if (panelCurrent != null)
      {
        Reflection.MethodInvoke(panelCurrent, "Page_Render");
      }
    }

    public void Up_Click()
    {
      container.Up_Click(this);
    }

    public void Down_Click()
    {
      container.Down_Click(this);
    }

    /// <summary>
    /// The early return makes the type fixed once chosen: a second Select click with a type already
    /// stored does nothing.
    /// </summary>
    public void Select_Click()
    {
      if (type.Get() != Type.none) return;

      type.Set( SelectedType() );

      // The panel must exist before Update so the refreshed step renders with it.
      CreatePanel();

      this.Update();
    }

    /// <summary>
    /// Linear search over typeNames comparing each display name to the picker's selection with
    /// Compare.Comp; for example "Create Note" yields Type.note, and any text with no match yields
    /// none.
    /// </summary>
    private Type SelectedType()
    {
      foreach(KeyValuePair<Type,string> pair in typeNames)
      {
        if(Compare.Comp(pair.Value, typePicker.Selected())) return pair.Key;
      }

      return Type.none;
    }

    public void Delete_Click()
    {
      container.Delete(this);
    }

    /// <summary>
    /// The panel ID joins the step ID and the enum name, e.g. step "Step3" with Type.ticket gives
    /// "Step3_ticket". The three-argument constructor is tried first so the panel can hold a
    /// reference back to this step; the two-argument one is the fallback.
    /// </summary>
    private void CreatePanel()
    {
      if (type.Get() != Type.none)
      {
        System.Type stepType = typePanelClass[type.Get()];
        System.Reflection.ConstructorInfo panelConst = stepType.GetConstructor(new System.Type[] { typeof(string), typeof(PageCommon), typeof(Admin.ActionStep) });
        if (panelConst != null)
        {
          panelCurrent = panelConst.Invoke(new object[] { ID + "_" + type.Get().ToString(), Page, this });
        }
        else
        {
          panelConst = stepType.GetConstructor(new System.Type[] { typeof(string), typeof(PageCommon) });
          panelCurrent = panelConst.Invoke(new object[] { ID + "_" + type.Get().ToString(), Page });
        }

        if (panelCurrent != null)
        {
          // The panel builds its controls in its own Page_Load, so this call must come before any
          // LoadData or Page_Render sent to it.
          Reflection.MethodInvoke(panelCurrent, "Page_Load");
        }
      }
    }

    /// <summary>
    /// Returns null while no panel exists, i.e. while the type is still none; otherwise the panel
    /// builds the whole proxy step itself.
    /// </summary>
    public SampleProxy.iService.ActionsActionStep SaveData()
    {
      SampleProxy.iService.ActionsActionStep step = null;

      if (panelCurrent != null)
      {
        step = (SampleProxy.iService.ActionsActionStep)(Reflection.MethodInvoke(panelCurrent, "SaveData"));
      }

      return step;
    }


    /// <summary>
    /// Takes the type from the first wrapper property found non-null, sets it, rebuilds the panel,
    /// which replaces any existing one, and hands the panel that payload; if every property is null
    /// the step is left unchanged.
    /// </summary>
    public void LoadData(SampleProxy.iService.ActionsActionStep step)
    {
      foreach(KeyValuePair<Type, PropertyInfo> pair in typeWrapperField)
      {
        object wrapperStep = pair.Value.GetValue(step, null);
        if(wrapperStep!=null)
        {
          type.Set(pair.Key);
          // CreatePanel runs the panel's Page_Load, so its controls exist before LoadData fills
          // them.
          this.CreatePanel();
          Reflection.MethodInvoke(panelCurrent, "LoadData", wrapperStep);
          return;
        }
      }

      return;
    }

    public string[] AutoResponseLists()
    {
      return container.AutoResponseLists();
    }

    public string LimitSegmentID()
    {
      return container.LimitSegmentID();
    }
  }
}
