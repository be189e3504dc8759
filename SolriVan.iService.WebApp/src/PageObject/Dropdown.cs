/*
 * Dropdown<T> renders an HTML select from a list of T items and keeps those items and the selected
 * id across requests in a per-control ViewState object. Every constructor first calls Setup, which
 * loads that state, registers it for clearing and hands the selection to the page's form reader.
 * Some constructors then point DataGet/DataSet at the state through ManageData; others take
 * caller-supplied delegates instead. All the editing methods read and write items only through
 * DataGet/DataSet. Html and HtmlOptions build the markup from those items, marking as selected the
 * option whose id matches the stored selection, ignoring case.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Data;
using System.Web;


using Sample;
using Pointer = Sample.Pointer;

namespace SolriVan.iService.WebApp.PageObject
{
  /// <summary>
  /// Each item's id and display text come from the properties named at construction, or from
  /// ToString when no name is given.
  /// </summary>
  public class Dropdown<T> where T : class
  {
    public string ID;
    private PageObject owner;
    /// <summary>
    /// The stored state lives under ID + "_State", so two dropdowns with the same ID on one page
    /// read and write the same state.
    /// </summary>
    private ViewStateVar<ViewState> viewState;
    private ViewState state;
    public delegate T[] DataGetFunc();
    public DataGetFunc DataGet;
    public delegate void DataSetFunc(T[] data);
    public DataSetFunc DataSet;
    private string idFieldName;
    private string valueFieldName;
    private PropertyInfo idField;
    private PropertyInfo valueField;
    private string cssClass;
    /// <summary>
    /// A null eventName means no onchange handler is rendered.
    /// </summary>
    private string eventName;
    private bool useAjax;

    public Dropdown(string ID, PageObject owner, string cssClass, string idFieldName, string valueFieldName, string clearSet)
    {
      Setup(ID, owner, cssClass, idFieldName, valueFieldName, clearSet);
      // ManageData makes DataGet and DataSet read and write state.data, so the items persist with
      // the view state.
      ManageData();
    }

    public Dropdown(string ID, PageObject owner, string cssClass) : this(ID, owner, cssClass, null, null, null)
    {
    }

    public Dropdown(string ID, PageObject owner, string cssClass, string idFieldName, string valueFieldName, string clearSet, string eventName, PageObject.EventFunc eventFunc, bool useAjax)
    {
      Setup(ID, owner, cssClass, idFieldName, valueFieldName, clearSet);
      ManageData();

      this.eventName = eventName;
      this.useAjax = useAjax;
        
      // Registers eventFunc under eventName; the onchange script built in HtmlOptions and Html
      // targets the same owner and event.
      owner.AddCallback(eventName, eventFunc);
    }

    /// <summary>
    /// ManageData is not called here, so the items live wherever the supplied delegates keep them,
    /// not in the view state.
    /// </summary>
    public Dropdown(string ID, PageObject owner, string cssClass, string idFieldName, string valueFieldName, DataGetFunc DataGet, DataSetFunc DataSet)
    {
      Setup(ID, owner, cssClass, idFieldName, valueFieldName, null);
      this.DataSet = DataSet;
      this.DataGet = DataGet;
    }

    public Dropdown(string ID, PageObject owner, string cssClass, string idFieldName, string valueFieldName, DataGetFunc DataGet, DataSetFunc DataSet, string eventName, PageObject.EventFunc eventFunc, bool useAjax)
    {
      Setup(ID, owner, cssClass, idFieldName, valueFieldName, null);
      this.DataSet = DataSet;
      this.DataGet = DataGet;

      this.eventName = eventName;
      this.useAjax = useAjax;
      
      owner.AddCallback(eventName, eventFunc);
    }

    private void ManageData()
    {
      this.DataGet = delegate()
      {
        return state.data;
      };

      this.DataSet = delegate(T[] data)
      {
        state.data = data;
      };

    }

    public void Setup(string ID, PageObject owner, string cssClass, string idFieldName, string valueFieldName, string clearSet)
    {
      this.viewState = new ViewStateVar<ViewState>(ID + "_State", null, owner.Page);
      // The loaded state object is stored back at once, so later changes to its fields are the
      // ones kept for the next request.
      this.state = Pointer.KeepNotNull<ViewState>(viewState.Get());
      this.viewState.Set(this.state);

      this.ID = ID;
      this.owner = owner;
      this.idFieldName = idFieldName;
      this.valueFieldName = valueFieldName;
      this.cssClass = cssClass;

      state.clearSet = clearSet;
      // Re-registers clearing for the subsets remembered from the last request; an empty array
      // registers the default null subset.
      SetClearSubSets(state.subsets);

      // GetProperty returns null for an unknown name, so a misspelled field name falls back
      // silently to ToString in ItemID and ItemValue.
      this.idField = idFieldName == null ? null : typeof(T).GetProperty(idFieldName);
      this.valueField = valueFieldName == null ? null : typeof(T).GetProperty(valueFieldName);

      // state.selected is passed by reference to FormParam under the control's ID.
      owner.Page.FormParam(ID, ref state.selected);
    }

    /// <summary>
    /// Serializable so it can be kept in view state; Clear drops only the items, leaving the
    /// selection and clearSet intact.
    /// </summary>
    [Serializable]
    public class ViewState
    {
      public T[] data;
      public string selected;
      public string clearSet;
      
      public void Clear()
      {
        data = null;
      }

      public string[] subsets = new string[] { };
    }

    public string ItemID(T item)
    {
      if(idField != null)
      {
        return idField.GetValue(item, null).ToString();
      }
      else
      {
        return item.ToString();
      }
    }

    public string ItemValue(T item)
    {
      if(valueField != null)
      {
        return valueField.GetValue(item, null).ToString();
      }
      else
      {
        return item.ToString();
      }
    }

    public ViewStateVar<T[]> DataVar()
    {
      return null;
    }

    public T[] Get()
    {
      return DataGet();
    }

    /// <summary>
    /// Replaces the items, then replaces the remembered subsets; calling it with no subsets
    /// registers only the default null subset.
    /// </summary>
    public void SetData(T[] data, params string[] clearSubsets)
    {
      DataSet(data);
      SetClearSubSets(clearSubsets);
    }

    /// <summary>
    /// Example: ("a","b") registers state.Clear under (clearSet,"a") and (clearSet,"b"); no
    /// arguments registers it once under (clearSet,null).
    /// </summary>
    private void SetClearSubSets(params string[] clearSubsets) 
    {
      state.subsets = clearSubsets;

      if(clearSubsets.Length < 1)
      { 
        owner.Page.ClearRegister(state.clearSet, null, state.Clear);
      }

      foreach(string sub in state.subsets)
      {
        owner.Page.ClearRegister(state.clearSet, sub, state.Clear);
      }
    }

    public void AddData(params T[] data)
    {
      // The first add into an empty list registers the default clear before appending.
      if(DataGet() == null)
      {
        // Ensure a default subset has been registered for clearing
        SetClearSubSets();
      }

      List<T> list = new List<T>(Pointer.KeepNotNull(DataGet()));
      list.AddRange(Pointer.KeepNotNull(data));
      DataSet(list.ToArray());
    }

    /// <summary>
    /// Appends to the current items every item from data except exceptID and its descendants. Each
    /// skipped id joins the except set, so a later child of a skipped item is skipped too. Example
    /// with exceptID "A": A is skipped, giving {A}; B with parent A is skipped, giving {A,B}; C
    /// with parent B is skipped. A child placed before its parent in data is kept.
    /// </summary>
    public void AddDataWithout(T[] data, string exceptID, string parentFieldName)
    {
      List<T> list = new List<T>(Pointer.KeepNotNull(DataGet()));

      PropertyInfo parentField = parentFieldName == null ? null : typeof(T).GetProperty(parentFieldName);

      var exceptIDSet = new StringSet();
      exceptIDSet.Add(exceptID);

      foreach(T item in data)
      {
        var itemID = ItemID(item);
        var parent = parentField == null ? null : parentField.GetValue(item, null);
        string parentID = parent == null ? null : parent.ToString();

        if(exceptIDSet.Has(itemID) || (parentID != null && exceptIDSet.Has(parentID)))
        {
          exceptIDSet.Add(itemID);
          continue;
        }
        
        list.Add(item);
      }

      DataSet(list.ToArray());
    }

    public void RemoveItem(string itemID, string parentFieldName = null)
    {
      var oldItems = Pointer.KeepNotNull(Get());
      // SetData with no subsets also empties the remembered subsets and registers the default
      // clear before the remaining items are re-added.
      SetData(new T[] { });
      AddDataWithout(oldItems, itemID, parentFieldName);
    }

    public void Select(string id)
    {
      state.selected = id;
    }

    public void EnsureExistsAndSelect(string id, string valuePrefix)
    {
      EnsureExists(id, valuePrefix);
      Select(id);
    }

    /// <summary>
    /// Returns the first item whose id matches by Compare.Comp; otherwise it appends a new item
    /// whose value is valuePrefix + id, e.g. "7" with "Item " gives "Item 7".
    /// </summary>
    public T EnsureExists(string id, string valuePrefix)
    {
      var list = Pointer.KeepNotNull(Get());

      foreach(T item in list)
      {
        if(Compare.Comp(ItemID(item), id))
        {
          return item;
        }
      }

      T[] alloced = Alloc(id, valuePrefix + id);

      AddData(alloced);

      return alloced[0];
    }

    public T FindItem(string id)
    {
      var list = Pointer.KeepNotNull(Get());

      foreach(T item in list)
      {
        if(Compare.Comp(ItemID(item), id))
        {
          return item;
        }
      }

      return null;
    }

    public string Selected()
    {
      return state.selected;
    }

    public T SelectedItem()
    {
      return FindItem(Selected());
    }

    /// <summary>
    /// For string items the item is the id itself and value is ignored. Otherwise T needs a
    /// parameterless constructor, both id and value properties, and properties that accept a
    /// string; without the constructor or either property it returns null.
    /// </summary>
    public T[] Alloc(string id, string value)
    {
      if(typeof(T) == typeof(string))
      {
        return new T[] { id as T };
      }

      var cons = typeof(T).GetConstructor(new Type[] { });
      if(cons == null || idField == null || valueField == null)
      {
        return null;
      }

      T item = (T)cons.Invoke(null);
      idField.SetValue(item, id, null);
      valueField.SetValue(item, value, null);

      return new T[] { item };
    }

    /// <summary>
    /// Acts only when nothing is selected and takes the first item's id; it does not check that an
    /// existing selection is still among the items.
    /// </summary>
    public void EnsureSomethingSelected()
    {
      if(state.selected == null)
      {
        var list = DataGet();
        if(list != null && list.Length > 0)
        {
          Select(ItemID(list[0]));
        }
      }
    }

    /// <summary>
    /// A selection missing from the items is cleared first, so the code then falls through to
    /// picking the first item's id.
    /// </summary>
    public void EnsureSomethingValidSelected()
    {
      if(state.selected != null)
      {
        if(FindItem(state.selected) == null)
        {
          Select(null);
        }
        else
        {
          return;
        }
      }

      if(state.selected == null)
      {
        var list = DataGet();
        if(list != null && list.Length > 0)
        {
          Select(ItemID(list[0]));
        }
      }
    }

    public string Html(bool isEnabled = true)
    {
      var data = Pointer.KeepNotNull(DataGet());

      StringBuilder html = new StringBuilder();
		
      foreach(T t in data)
      {
        string id = ItemID(t);
        string val = ItemValue(t);

        // String.Compare with ignoreCase true, so "ab" and "AB" match; with no selection, no
        // option is marked.
        string select = String.Compare(id, state.selected, true) == 0 ? " selected=\"selected\"" : "";

        PageObject.FormatLine(html, "    <option{0} value=\"{1}\">{2}</option>", select, HttpUtility.HtmlEncode(id), HttpUtility.HtmlEncode(val));
      }

      return HtmlOptions(isEnabled, html.ToString());
    }

    /// <summary>
    /// optionsHtml is inserted as given, so callers must encode it themselves.
    /// </summary>
    public string HtmlOptions(bool isEnabled, string optionsHtml)
    {
      // Means DataSet (and therefore the viewstate) is setup
      Pointer.KeepNotNull(DataGet());

      StringBuilder html = new StringBuilder();

      string enabled = !isEnabled ? " disabled=\"disabled\"" : "";
      string css = cssClass != null ? String.Format(" class=\"{0}\"", cssClass) : "";
      // No handler is rendered when the control is disabled or has no event; useAjax chooses an
      // AJAX call through the owner's panel over a full postback.
      string onchange = isEnabled && eventName != null ? String.Format(" onchange=\"javascript:setTimeout('{0}', 0);\"", 
          !useAjax ? Javascript.PostbackToObj("\\'", owner.ID, eventName) : Javascript.AjaxToObj("\\'", owner.PanelID, owner.ID, eventName)
          ) : "";

      PageObject.FormatLine(html, "<select name=\"{0}\" id=\"{0}\"{1}{2}{3}>", ID, enabled, css, onchange);

      PageObject.AppendLine(html, optionsHtml);

      PageObject.AppendLine(html, "</select>");

      return html.ToString();	
    }

    /// <summary>
    /// Prefixes each option's text with ". . " once per level of ancestry, and writes its own
    /// select tag instead of calling HtmlOptions.
    /// </summary>
    public string Html(bool isEnabled, string parentFieldName)
    {
      var data = Pointer.KeepNotNull(DataGet());

      StringBuilder html = new StringBuilder();

      PropertyInfo parentField = parentFieldName == null ? null : typeof(T).GetProperty(parentFieldName);
      
      var itemValToAdd = new Hashtable<string, string>();

      string enabled = !isEnabled ? " disabled=\"disabled\"" : "";
      string css = cssClass != null ? String.Format(" class=\"{0}\"", cssClass) : "";
      string onchange = isEnabled && eventName != null ? String.Format(" onchange=\"javascript:setTimeout('{0}', 0);\"", 
        !useAjax ? Javascript.PostbackToObj("\\'", owner.ID, eventName) : Javascript.AjaxToObj("\\'", owner.PanelID, owner.ID, eventName)
        ) : "";

      PageObject.FormatLine(html, "<select name=\"{0}\" id=\"{0}\"{1}{2}{3}>", ID, enabled, css, onchange);

      foreach(T t in data)
      {
        string id = ItemID(t);
        string val = ItemValue(t);

        var parent = parentField == null ? null : parentField.GetValue(t, null); 
        string valToAdd = "";
        if(parent != null && parent.ToString().Length > 0)
        {
          // The prefix is looked up from itemValToAdd, which is filled only as items are emitted,
          // so parents must come before their children. Example: A (no parent) gets "", B (parent
          // A) gets ". . ", C (parent B) gets ". . . . ".
          valToAdd = ". . " + Pointer.KeepNotNull(itemValToAdd[parent.ToString()]);
        }

        itemValToAdd[id] = valToAdd;

        string select = String.Compare(id, state.selected, true) == 0 ? " selected=\"selected\"" : "";

        PageObject.FormatLine(html, "    <option{0} value=\"{1}\">{2}</option>", select, HttpUtility.HtmlEncode(id), HttpUtility.HtmlEncode(valToAdd + val));
      }

      PageObject.AppendLine(html, "</select>");

      return html.ToString();	
    }
  }
}
