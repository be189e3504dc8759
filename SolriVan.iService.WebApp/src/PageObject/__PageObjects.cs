/*
 * Builds HTML strings for form controls (check boxes, checkbox lists, buttons, tabs, text boxes,
 * text areas and a multi-file upload) and ties each control to per-page state so its value
 * survives postbacks. Each control takes a PageObject owner and registers itself through the
 * owner's Page with ViewStateVar, FormParam, ClearRegister and AddCallback, so controls are
 * rebuilt on every request and pick up posted values in their constructors. Click handlers are
 * calls built by the Javascript helpers, which send an event name back to the owner's ID by
 * postback or by an ajax refresh of the owner's panel. Text shown to the user is HTML-encoded
 * before it is written into element content or value, alt and title attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SampleProxy.iService;
using static SolriVan.iService.WebApp.PageObject.Javascript;

namespace SolriVan.iService.WebApp.PageObject {
#region Javascript
/// <summary>
/// Formats the client calls that send an event back to a page object. The overloads without a quote
/// argument wrap each argument in single quotes; a caller that nests the call inside an already
/// single-quoted string passes an escaped quote instead. For example, PostbackToObj("Grid1",
/// "Save") gives o2o.postbackToObj('Grid1', 'Save');
/// </summary>
public class Javascript {
	public static string PostbackToObjUrl(string ownerID, string eventName, string url) {
		return PostbackToObjUrl("'", ownerID, eventName, url);
	}
	public static string PostbackToObj(string ownerID, string eventName) {
		return PostbackToObj("'", ownerID, eventName);
	}
	public static string AjaxToObj(string panelID, string ownerID, string eventName) {
		return AjaxToObj("'", panelID, ownerID, eventName);
	}

	public static string PostbackToObjUrl(string quote, string ownerID, string eventName, string url) {
		// Only the URL is HTML-encoded: a?x=1&y=2 becomes a?x=1&amp;y=2, which the browser decodes
		// back because every caller in this document places the call inside an HTML attribute.
		return $"o2o.postbackToObjUrl({quote}{ownerID}{quote}, {quote}{eventName}{quote}, {quote}{HttpUtility.HtmlEncode(url)}{quote});";
	}
	public static string PostbackToObj(string quote, string ownerID, string eventName) {
		return $"o2o.postbackToObj({quote}{ownerID}{quote}, {quote}{eventName}{quote});";
	}
	public static string AjaxToObj(string quote, string panelID, string ownerID, string eventName) {
		return $"o2o.ajaxToObj({quote}{panelID}{quote}, {quote}{ownerID}{quote}, {quote}{eventName}{quote});";
	}
} // class Javascript
#endregion Javascript






#region File
/// <summary>
/// Collects the files posted by a client-side attach widget: the hidden ID_Num field gives how many
/// file inputs the client added, and those inputs are named ID_Files_0, ID_Files_1 and so on.
/// </summary>
public class FileUpload {
	/// <summary>
	/// Filled only from the request during construction; inputs with an empty file name, meaning
	/// slots where no file was chosen, are skipped.
	/// </summary>
	public List<HttpPostedFile> postedFiles = new List<HttpPostedFile>();

	private string ID;
	private PageObject owner;
	private string cssClass;
	private int numFiles;

	public FileUpload(string ID, PageObject owner, string cssClass) {
		this.ID = ID;
		this.owner = owner;
		this.cssClass = cssClass;

		// A missing or non-numeric count leaves numFiles at 0, so no files are read. For example,
		// ID Att with Att_Num=2 reads Att_Files_0 and Att_Files_1.
		if (owner.Page.Request.Form[ID+"_Num"] != null) {
			Int32.TryParse(owner.Page.Request.Form[ID+"_Num"], out numFiles);
		}

		for (int i = 0; i < numFiles; i++) {
			string fileIDKey = ID+"_Files_"+i;
			HttpPostedFile hpf = owner.Page.Request.Files[fileIDKey];
			if (hpf != null && hpf.FileName.Length > 0) {
				postedFiles.Add(hpf);
			}
		}
	}

	/// <summary>
	/// Renders the empty container that the client script fills in; the hidden count is written as
	/// 0 on every render.
	/// </summary>
	public string Html(bool enabled = true) {
		string css = cssClass != null && cssClass != "" ? $" class=\"{cssClass}\"" : "";

		string result = "<div id=\"" + ID + "\"" + css + ">\r\n";
		result += "    <input type=\"hidden\" value=\"0\" id=\"" + ID + "_Num\" name=\"" + ID + "_Num\" />\r\n";
		result += "    <div id=\"" + ID + "_Files\"></div>\r\n";
		result += "    <a id=\"" + ID + "_Add\" href=\"javascript:o2o.attachAdd('" + ID + "');\">Attach a file</a> -- Maximum 10 MB upload at one time.<br />\r\n";
		result += "</div>\r\n";
		return result;
	}

} // FileUpload
#endregion File






#region CheckboxList
/// <summary>
/// Renders one check box per item of T, reading each label and ID by reflection from the named
/// properties (or from ToString when a name is null), and can indent items under a parent item.
/// Items are reached through DataGet and DataSet, which either wrap caller storage or, with the
/// shorter constructor, the view-state ViewState object. The boxes are built lazily and rebuilt
/// after the data changes.
/// </summary>
public class CheckboxList <T> {
	public delegate T[] DataGetFunc();
	public delegate void DataSetFunc(T[] data);

	/// <summary>
	/// Saved in page view state under ID_State. data holds the items when the list manages its own
	/// data; clearSet and subsets name the clear registrations that empty it through Clear.
	/// </summary>
	[Serializable]
	public class ViewState {
		public T[] data;
		public string clearSet;
		public void Clear() {
			data = null;
		}
		public string[] subsets = new string[0];
	}

	/// <summary>
	/// Takes caller-supplied accessors, so the items live wherever the caller keeps them; Setup
	/// still creates the ViewState entry that the clear registration uses.
	/// </summary>
	public CheckboxList(string ID, PageObject owner, string cssClass, string idFieldName, string valueFieldName, string parentFieldName, string clearSet, DataGetFunc DataGet, DataSetFunc DataSet) {
		this.DataSet = DataSet;
		this.DataGet = DataGet;
		Setup(ID, owner, cssClass, idFieldName, valueFieldName, parentFieldName, clearSet);
	}

	public CheckboxList(string ID, PageObject owner, string cssClass, string idFieldName, string valueFieldName, string parentFieldName, string clearSet) {
		// ManageData must run before Setup, because Setup calls DataGet; the lambdas read the
		// state field, which Setup assigns before that call.
		ManageData();
		Setup(ID, owner, cssClass, idFieldName, valueFieldName, parentFieldName, clearSet);
	}

	private void ManageData() {
		DataGet = () => state.data;
		DataSet = (T[] data) => state.data = data;
	}
	private void Setup(string ID, PageObject owner, string cssClass, string idFieldName, string valueFieldName, string parentFieldName, string clearSet) {
		viewState = new ViewStateVar<ViewState>(ID + "_State", null, owner.Page);
		state = viewState.Get().KeepNotNull();
		viewState.Set(state);

		this.ID = ID;
		this.owner = owner;
		this.idFieldName = idFieldName;
		this.valueFieldName = valueFieldName;
		this.parentFieldName = parentFieldName;
		this.cssClass = cssClass;

		// clearSet comes from the constructor on every request and replaces the saved one. The
		// saved subsets are registered again, so a clear during this request still empties the
		// data.
		state.clearSet = clearSet;
		SetClearSubSets(state.subsets);

		// Boxes are created here only when there is data; otherwise Check, Checked and Html create
		// them when first needed.
		if (DataGet() != null) {
			CreateCheckBoxes();
		}
	}

	public T[] Get() {
		return DataGet();
	}

	/// <summary>
	/// Replaces the data and registers the clear set under the given subsets, or for the whole set
	/// when none are given. The old boxes are dropped and rebuilt lazily from the new data.
	/// </summary>
	public void SetData(T[] data, params string[] clearSubsets) {
		DataSet(data);
		SetClearSubSets(clearSubsets);
		checkBoxes.Clear();
		checkBoxesCreated = false;
	}

	/// <summary>
	/// An empty subset list registers state.Clear for the whole clear set with a null subset;
	/// otherwise it registers once per subset name.
	/// </summary>
	private void SetClearSubSets(params string[] clearSubsets) {
		state.subsets = clearSubsets;

		if (clearSubsets.Length < 1) {
			owner.Page.ClearRegister(state.clearSet, null, new PageCommon.ClearListFunc(state.Clear));
		}

		foreach(string ss in state.subsets) {
			owner.Page.ClearRegister(state.clearSet, ss, new PageCommon.ClearListFunc(state.Clear));
		}
	}

	/// <summary>
	/// Appends to the current data; when there was no data, the clear registration for the whole
	/// set is made first.
	/// </summary>
	public void AddData(T[] data) {
		if (DataGet() == null) {
			SetClearSubSets();
		}

		var allData = new List<T>(DataGet().KeepNotNull()); 
		allData.AddRange(data.KeepNotNull());

		DataSet(allData.ToArray());
		checkBoxes.Clear();
		checkBoxesCreated = false;
	}

	/// <summary>
	/// Sets each box to checked exactly when its parsed item ID is in ids, so every box not listed
	/// is unchecked.
	/// </summary>
	public void Check(string[] ids) {
		ids = ids.KeepNotNull();

		if (!checkBoxesCreated) {
			CreateCheckBoxes();
		}

		var set = new Sample.StringSet();
		foreach (string id in ids) {
			set.Add(id);
		}

		foreach (var cbox in checkBoxes) {
			if (set.Has(ParsedId(cbox))) {
				cbox.Set(true);
			}
			else {
				cbox.Set(false);
			}
		}
	}

	/// <summary>
	/// Returns the item IDs of the checked boxes in data order, parsed back from each box ID.
	/// </summary>
	public string[] Checked() {
		if (!checkBoxesCreated) {
			CreateCheckBoxes();
		}

		var checkedItems = new List<string>();
		foreach (var cbox in checkBoxes) {
			if (cbox.Get()) {
				checkedItems.Add(ParsedId(cbox));
			}
		}

		return checkedItems.ToArray();
	}

	/// <summary>
	/// Finds the first item whose ID (from the property or ToString) matches itemID through
	/// Compare.Comp and returns its value text; returns null when no item matches.
	/// </summary>
	public string GetValue(string itemID) {
		PropertyInfo valueProp = (valueFieldName == null) ? null : typeof(T).GetProperty(valueFieldName);
		PropertyInfo idProp    = (idFieldName    == null) ? null : typeof(T).GetProperty(idFieldName);
		
		var dataArr = DataGet().KeepNotNull();
		foreach (var item in dataArr) {
			var myID = (idProp == null) ? item.ToString() : idProp.GetValue(item, null).ToString();
			if (Compare.Comp(myID, itemID)) {
				if (valueProp == null) { return item.ToString(); }
				return valueProp.GetValue(item, null).ToString();
			}
		}
		return null;
	}

	private void CreateCheckBoxes() {
		var dataArr = DataGet().KeepNotNull();

		// use of reflection
		PropertyInfo valueProp  = (valueFieldName  == null) ? null : typeof(T).GetProperty(valueFieldName);
		PropertyInfo idProp     = (idFieldName     == null) ? null : typeof(T).GetProperty(idFieldName);
		PropertyInfo parentProp = (parentFieldName == null) ? null : typeof(T).GetProperty(parentFieldName);

		// Maps each item ID seen so far to its own display prefix, so a child gets its parent's
		// prefix plus ". . ". A parent must come before its children in the data, because the
		// lookup sees only earlier items.
		var cachedParents = new Sample.Hashtable<string, string>();

		foreach (var item in dataArr) {
			string rawValue = (valueProp == null) ? item.ToString() : valueProp.GetValue(item, null).ToString();
			string itemID = (idProp == null) ? item.ToString() : idProp.GetValue(item, null).ToString();

			var parent = (parentProp == null) ? "" : parentProp.GetValue(item, null);
			string parentName = "";
			if (parent != null && parent.ToString().Length > 0) {
				// For example, A with no parent gets the prefix "", B with parent A gets ". . ",
				// and C with parent B gets ". . . . ", so C's label reads ". . . . " followed by
				// its value.
				parentName = ". . " + cachedParents[parent.ToString()].KeepNotNull();
			}

			cachedParents[itemID] = parentName;
			// The box ID is ListID_checkBox_itemID; ParsedId takes the item ID back from it.
			var cbox = new CheckBox(ID+"_checkBox_"+itemID, owner, false, parentName + rawValue);
			checkBoxes.Add(cbox);
		}
		checkBoxesCreated = true;
	}

	/// <summary>
	/// Returns the text after the last underscore, so an ID such as Roles_checkBox_42 yields 42.
	/// </summary>
	private string ParsedId(CheckBox cbox) {
		string[] split = cbox.ID.Split('_');
		return split[split.Length-1];
	}

	/// <summary>
	/// Wraps the boxes in a div with class checkboxlist plus cssClass, one box per line.
	/// </summary>
	public string Html(bool isEnabled = true) {
		if (!checkBoxesCreated) {
			CreateCheckBoxes();
		}

		var builder = new StringBuilder();
		string cssStr = string.Format(" class=\"checkboxlist{0}\"", (cssClass != null && cssClass != "") ? " "+cssClass : "");
		builder.AppendFormat("<div{0}>", cssStr);
		foreach (var cbox in checkBoxes) {
			// isEnabled is passed through to each box.
			builder.Append(cbox.Html(isEnabled));
			builder.Append("<br />");
		}
		builder.Append("</div>");

		return builder.ToString();
	}

	private string ID;
	private PageObject owner;
	private ViewStateVar<ViewState> viewState;
	private ViewState state;
	public DataGetFunc DataGet;
	public DataSetFunc DataSet;

	private string cssClass;
	private string idFieldName;
	private string valueFieldName;
	private string parentFieldName;

	private bool checkBoxesCreated;
	private List<CheckBox> checkBoxes = new List<CheckBox>();

} // CheckboxList
#endregion CheckboxList






#region CheckBox
/// <summary>
/// A single check box whose checked state is kept in view state under its ID. The posted form value
/// is applied only when the box was rendered on the previous request. It can also fire a registered
/// owner event on click, by postback or by ajax.
/// </summary>
public class CheckBox {
	string id;
	string text;
	PageObject owner;

	ViewStateVar<bool> _checked;
	ViewStateVar<bool> visible;

	string eventName;
	bool useAjax;
	public CheckBox(string id, PageObject owner, bool isChecked, string labelText = null) {
		Setup(id, owner, isChecked, labelText);
	}
	/// <summary>
	/// Registers eventFunc with the owner under eventName, the name that the rendered onclick sends
	/// back.
	/// </summary>
	public CheckBox(string id, PageObject owner, bool isChecked, string labelText, string eventName, PageObject.EventFunc eventFunc, bool useAjax) {
		Setup(id, owner, isChecked, labelText);

		this.eventName = eventName;
		this.useAjax = useAjax;
		owner.AddCallback(eventName, eventFunc);
	}
	private void Setup(string id, PageObject owner, bool isChecked, string labelText) {
		this.id = id;
		this.owner = owner;
		text = labelText;

		// The ID+"Visible" flag records whether Html ran while the owner was visible on the
		// previous request. Only then is the posted value bound to _checked, so a box that was not
		// on the page keeps its saved state. The flag is then reset to false until Html sets it
		// again.
		_checked = new ViewStateVar<bool>(id, isChecked, owner.Page);
		visible = new ViewStateVar<bool>(id+"Visible", false, owner.Page);

		if (visible.Get()) {
			owner.Page.FormParam(id, _checked);
		}
		visible.Set(false);
	}

	public string ID {
		get{return id;}
	}
	public bool Get() {
		return _checked.Get();
	}
	public void Set(bool isChecked) {
		_checked.Set(isChecked);
	}
	public string Html(bool enabled = true) {
		visible.Set(owner.IsVisible());
		string result = "";

		string htmlDisabled = (enabled) ? "" : " disabled=\"disabled\"";
		// The call is placed inside a setTimeout string, so it is built with the escaped quote \'
		// to sit within that single-quoted argument.
		string htmlOnclick = (enabled && eventName != null) ? $" onclick=\"javascript:setTimeout('{(!useAjax ? PostbackToObj("\\'", owner.ID, eventName) : AjaxToObj("\\'", owner.PanelID, owner.ID, eventName))}', 0);\"" : "";
		string htmlChecked = _checked.Get() ? " checked=\"checked\"" : "";
		result += $"<span{htmlDisabled}><input id=\"{id}\" type=\"checkbox\" name=\"{id}\"{htmlDisabled}{htmlOnclick}{htmlChecked} />";

		if (text != null && text.Length > 0) {
			result += $"<label for=\"{id}\">{HttpUtility.HtmlEncode(text)}</label>";
		}

		result +="</span>";
		return result;
	}
	/// <summary>
	/// Same as Html, except that a non-ajax click posts back together with url through
	/// PostbackToObjUrl.
	/// </summary>
	public string Html(bool enabled, string url) {
		visible.Set(owner.IsVisible());
		string result = "";

		string htmlDisabled = (enabled) ? "" : " disabled=\"disabled\"";
		string htmlOnclick = (enabled && eventName != null) ? $" onclick=\"javascript:setTimeout('{(!useAjax ? PostbackToObjUrl("\\'", owner.ID, eventName, url) : AjaxToObj("\\'", owner.PanelID, owner.ID, eventName))}', 0);\"" : "";
		string htmlChecked = _checked.Get() ? " checked=\"checked\"" : "";
		result += $"<span{htmlDisabled}><input id=\"{id}\" type=\"checkbox\" name=\"{id}\"{htmlDisabled}{htmlOnclick}{htmlChecked} />";

		if (text != null && text.Length > 0) {
			result += $"<label for=\"{id}\">{HttpUtility.HtmlEncode(text)}</label>";
		}

		result += "</span>";
		return result;
	}
} // class CheckBox
#endregion CheckBox






#region Button
/// <summary>
/// Renders one owner event as a submit button, a link, an image or a script body; a click sends
/// eventName to the owner ID. The constructor registers eventFunc for that name when one is given.
/// </summary>
public class Button {
	public string ID;

	protected string text;
	protected PageObject owner;
	protected string eventName;
	protected string cssClass;
	public Button(string ID, PageObject owner, string text, string cssClass, string eventName, PageObject.EventFunc eventFunc = null) {
		this.ID = ID;
		this.text = text;
		this.eventName = eventName;
		this.owner = owner;
		this.cssClass = cssClass;

		if (eventFunc != null) {
			owner.AddCallback(eventName, eventFunc);
		}
	}
	public void SetText(string text) {
		this.text = text;
	}

	public string HtmlPost(bool enabled = true) {
		return HtmlPost(enabled, text, cssClass, owner.ID, ID, eventName);
	}
	public string HtmlPost(string url, bool enabled) {
		string htmlDisabled = (enabled) ? "" : " disabled=\"disabled\"";
		// The "return false" after the call stops the submit button's own form submission.
		string htmlOnclick = $" onclick=\"javascript:{PostbackToObjUrl(owner.ID, eventName, url)} return false;\"";
		string css = (cssClass != null && cssClass != "") ? $" class=\"{cssClass}\"" : "";
		return $"<input type=\"submit\" id=\"{ID}\" name=\"{ID}\" value=\"{HttpUtility.HtmlEncode(text)}\"{htmlOnclick}{htmlDisabled}{css} />";
	}
	/// <summary>
	/// Static form for callers that have no Button instance. With a null or empty eventName the
	/// button gets no onclick and acts as a plain submit button.
	/// </summary>
	public static string HtmlPost(bool enabled, string text, string cssClass, string ownerID, string ID, string eventName) {
		string htmlDisabled = (enabled) ? "" : " disabled=\"disabled\"";
		string htmlOnclick = (eventName != null && eventName.Length > 0) ? $" onclick=\"javascript:{PostbackToObj(ownerID, eventName)} return false;\"" : "";
		string css = (cssClass != null && cssClass.Length > 0) ? $" class=\"{cssClass}\"" : "";

		return $"<input type=\"submit\" id=\"{ID}\" name=\"{ID}\" value=\"{HttpUtility.HtmlEncode(text)}\"{htmlOnclick}{htmlDisabled}{css} />";
	}
	/// <summary>
	/// When disabled, only the encoded text is returned, with no link.
	/// </summary>
	public string HtmlLinkPost(bool enabled = true) {
		if (enabled) {
			return $"<a href=\"javascript:{PostbackToObj(owner.ID, eventName)};\">{HttpUtility.HtmlEncode(text)}</a>";
		}
		return HttpUtility.HtmlEncode(text);
	}

	public string HtmlLinkAjax(bool enabled = true) {
		return HtmlLink(enabled, true, text, cssClass, owner.PanelID, owner.ID, eventName);
	}
	/// <summary>
	/// Here ID is the owner ID used in the client call, not an element ID.
	/// </summary>
	public static string HtmlLink(bool enabled, bool ajax, string text, string cssClass, string panelID, string ID, string eventName) {
		if (enabled) {
			return $"<a class=\"{cssClass}\" href=\"javascript:{(ajax ? AjaxToObj(panelID, ID, eventName) : PostbackToObj(ID, eventName))};\">{HttpUtility.HtmlEncode(text)}</a>";
		}
		return HttpUtility.HtmlEncode(text);
	}
	public string HtmlLink(bool enabled = true, bool useAjax = false) {
		if (!useAjax) {
			return HtmlLinkPost(enabled);
		}
		return HtmlLinkAjax(enabled);
	}
	public string JavascriptBody() {
		return PostbackToObj(owner.ID, eventName) + ";";
	}
	public string HtmlLinkJavascript(bool enabled, string javascript) {
		if (enabled) {
			return $"<a class=\"{cssClass}\" href=\"javascript:{javascript};\">{HttpUtility.HtmlEncode(text)}</a>";
		}
		return HttpUtility.HtmlEncode(text);
	}

	public string HtmlAjax(bool enabled) {
		return HtmlAjax(enabled, text, cssClass, owner.PanelID, owner.ID, ID, eventName);
	}
	/// <summary>
	/// ID serves both as the owner ID in the call and as the element ID.
	/// </summary>
	public static string HtmlAjax(bool enabled, string text, string cssClass, string panelID, string ID, string eventName) {
		return HtmlAjax(enabled, text, cssClass, panelID, ID, ID, eventName);
	}
	public static string HtmlAjax(bool enabled, string text, string cssClass, string panelID, string ownerID, string ID, string eventName) {
		string htmlDisabled = (enabled) ? "" : " disabled=\"disabled\"";
		string htmlOnclick = $" onclick=\"javascript:{AjaxToObj(panelID, ownerID, eventName)} return false;\"";
		string css = (cssClass == null || cssClass == "") ? "" : $" class=\"{cssClass}\"";
		return $"<input type=\"submit\" id=\"{ID}\" name=\"{ID}\" value=\"{HttpUtility.HtmlEncode(text)}\"{htmlOnclick}{htmlDisabled}{css} />";
	}

	public string HtmlImage(bool enabled = true) {
		string onclick = enabled ? $" onclick=\"javascript:{PostbackToObj(owner.ID, eventName)}\"" : "";
		return HtmlImage(enabled, onclick, cssClass, ID, text, owner.Page.rootPath);
	}
	public string HtmlImage(bool enabled, string url) {
		string onclick = enabled ? $" onclick=\"javascript:{PostbackToObjUrl(owner.ID, eventName, url)}\"" : "";
		return HtmlImage(enabled, onclick, cssClass, ID, text, owner.Page.rootPath);
	}
		
	public string HtmlImage(bool enabled, bool useAjax) {
		string onclick;
		if (enabled) {
			if (useAjax) onclick = $" onclick=\"javascript:{AjaxToObj(owner.PanelID, owner.ID, eventName)}\"";
			else onclick = $" onclick=\"javascript:{PostbackToObj(owner.ID, eventName)}\"";
		}
		else {
			onclick = "";
		}
		return HtmlImage(enabled, onclick, cssClass, ID, text, owner.Page.rootPath);
	}

	/// <summary>
	/// Passes empty strings for the mouse handlers.
	/// </summary>
	public static string HtmlImage(bool enabled, string onclick, string cssClass, string ID, string text, string rootPath) {
		return HtmlImage(enabled, onclick, "", "", cssClass, ID, text, rootPath);
	}
	/// <summary>
	/// Renders a hidden submit input plus a blank image at rootPath + "images/blank.gif" styled
	/// with cssClass plus sprite. Both elements carry onclick, and text becomes the value, alt and
	/// title.
	/// </summary>
	public static string HtmlImage(bool enabled, string onclick, string onmouseover, string onmouseout, string cssClass, string ID, string text, string rootPath) {
		
		string cssSpan = (cssClass != null && cssClass.Length > 0) ? $" class=\"{cssClass}\"" : "";
		string cssImg = (cssClass != null && cssClass.Length > 0) ? $" class=\"{cssClass} sprite\"" : "";
		return $"<span{cssSpan} id=\"{ID}_SPAN\"><input style=\"display: none;\" type=\"submit\" id=\"{ID}\" name=\"{ID}\" value=\"{HttpUtility.HtmlEncode(text)}\"{onclick} /><img src=\"{rootPath}images/blank.gif\"{cssImg}{onclick}{onmouseover}{onmouseout} alt=\"{HttpUtility.HtmlEncode(text)}\" title=\"{HttpUtility.HtmlEncode(text)}\" /></span>";
	}
} // Button
#endregion	Button






#region ButtonTab
/// <summary>
/// A Button used as a tab, identified by a value of T, and shown only when the page's accessRights
/// hold every named right. The constructors that take tabVar register a callback that stores the
/// tab's value in tabVar when the tab is clicked.
/// </summary>
public class ButtonTab <T> : Button where T: struct {
	private string[] rightsNames;
	public T ourValue;
	public bool justLink;

	public ButtonTab(string ID, PageObject owner, string text, string eventName, string accessRightName, T ourValue) : base(ID, owner, text, null, eventName, null) {
		rightsNames = accessRightName.Strings();
		this.ourValue = ourValue;
	}
	public ButtonTab(string ID, PageObject owner, string text, string eventName, T ourValue) : base(ID, owner, text, null, eventName, null) {
		rightsNames = new string[0];
		this.ourValue = ourValue;
	}

	public ButtonTab(string ID, PageObject owner, string text, string eventName, ViewStateVar<T> tabVar, string accessRightName, T ourValue) : base(ID, owner, text, null, eventName, () => {tabVar.Set(ourValue);}) {
		rightsNames = accessRightName.Strings();
		this.ourValue = ourValue;
	}
	public ButtonTab(string ID, PageObject owner, string text, string eventName, ViewStateVar<T> tabVar, T ourValue) : base(ID, owner, text, null, eventName, () => {tabVar.Set(ourValue);}) {
		rightsNames = new string[0];
		this.ourValue = ourValue;
	}
	public ButtonTab(string ID, PageObject owner, string text, string eventName, ViewStateVar<T> tabVar, string[] accessRightsNames, T ourValue) : base(ID, owner, text, null, eventName, () => { tabVar.Set(ourValue); }) {
		rightsNames = accessRightsNames;
		this.ourValue = ourValue;
	}

	public ButtonTab(string ID, PageObject owner, string text, string eventName, PageObject.EventFunc eventFunc, string accessRightName, T ourValue) : base(ID, owner, text, null, eventName, eventFunc) {
		rightsNames = accessRightName.Strings();
		this.ourValue = ourValue;
	}

	/// <summary>
	/// With no rights names the tab is open to everyone; otherwise every name must be present.
	/// </summary>
	public bool HaveAccess() {
		if (rightsNames.Length < 1) {
			return true;
		}
		foreach (string rn in rightsNames) {
			if (!owner.Page.accessRights.Has(rn)) {
				return false;
			}
		}
		return true;
	}
	/// <summary>
	/// Returns an empty string when access is denied. The active tab shows plain text. An inactive
	/// tab links straight to url when justLink is set, otherwise posts the event with url, or
	/// without url when url is null.
	/// </summary>
	public string HtmlPageTab(string url, T currentTab) {
		if (!HaveAccess()) { return ""; }

		bool isActive = currentTab.Equals(ourValue);

		string result = "";

		string textstring = HttpUtility.HtmlEncode(text);

		// Yields the class "tab active" or "tab inactive".
		result += $"<td><div class=\"tab {(isActive?"":"in")}active\">"; // outer
	
		if (!isActive) {
			result += "<div class=\"background spritex\"></div>";
		}
		result += "<div class=\"label\">";
		if (isActive) {
			result += textstring;
		}
		else if (url != null) {
			if (justLink) {
				result += $"<a href=\"{url}\">{textstring}</a>";
			}
			else {
				result += $"<a href=\"javascript:{PostbackToObjUrl(owner.ID, eventName, url)};\">{textstring}</a>";
			}
		}
		else {
			result += $"<a href=\"javascript:{PostbackToObj(owner.ID, eventName)};\">{textstring}</a>";
		}
		result += "</div></div></td>"; // inner
		
		return result;
	}

	/// <summary>
	/// Writes the result back to whichTab in every case; when no tab is allowed, the written value
	/// is the unchanged current one.
	/// </summary>
	public static bool FindAllowedTab(ViewStateVar<T> whichTab, params ButtonTab<T>[] tabs) {
		T curTab = whichTab.Get();
		bool result = FindAllowedTab(ref curTab, tabs);
		whichTab.Set(curTab);
		return result;
	}
	/// <summary>
	/// Keeps whichTab when a tab with that value exists and is allowed. Otherwise it picks the
	/// first allowed tab in argument order and returns true, or returns false and leaves whichTab
	/// as it was when no tab is allowed. For example, with tabs A (denied), B and C and whichTab=A,
	/// whichTab becomes B.
	/// </summary>
	public static bool FindAllowedTab(ref T whichTab, params ButtonTab<T>[] tabs) {
		ButtonTab<T> curTab = null;
		foreach (var tab in tabs) {
			if (tab.ourValue.Equals(whichTab)) {
				curTab = tab;
				break;
			}
		}
		if (curTab == null || !curTab.HaveAccess()) {
			for (int i = 0; i < tabs.Length; i++) {
				if (tabs[i].HaveAccess()) {
					whichTab = tabs[i].ourValue;
					return true;
				}
			}
			return false;
		}
		return true;
	}
} // ButtonTab
#endregion ButtonTab






#region TextBox
/// <summary>
/// A text input whose value is kept in view state under its ID and bound to the posted form field
/// of the same ID. The owner and the view-state variable are not serialized, so after
/// deserialization Page_Load must recreate the variable and bind the field again.
/// </summary>
[Serializable]
public class TextBox {
	public string ID;

	[NonSerializedAttribute]
	private PageObject owner;
	[NonSerializedAttribute]
	private ViewStateVar<string> value;

	private string cssClass;

	[NonSerializedAttribute]
	public Button enterButton;
	[NonSerializedAttribute]
	public bool takeFocus;

	public TextBox(string ID, PageObject owner, string initialValue = "", string cssClass = null) {
		this.ID = ID;
		this.owner = owner;
		this.cssClass = cssClass;

		SetupVar(owner.Page, initialValue);
	}

	private void SetupVar(PageCommon Page, string initialValue) {
		value = new ViewStateVar<string>(ID, initialValue, Page);
		Page.FormParam(ID, value);
	}
	internal void Page_Load(PageCommon Page) {
		SetupVar(Page, null);
	}

	public void Set(string value) {
		this.value.Set(value.KeepNotNull());
	}
	public string Get() {
		return value.Get();
	}
	/// <summary>
	/// Parses a float and scales it, truncating toward zero: "12.345" with multiplier 100 gives
	/// 1234. On failure value is left untouched and false is returned.
	/// </summary>
	public bool GetFloat(int multiplier, ref int value) {
		float f = 0.0f;
		if (!float.TryParse(Get(), out f)) {
			return false;
		}
		value = (int)(f*multiplier);
		return true;
	}
	public bool GetInt(ref int value) {
		int f = 0;
		if (!int.TryParse(Get(), out f)) {
			return false;
		}
		value = f;
		return true;
	}
	/// <summary>
	/// Writes the parsed int to the named property of obj by reflection; returns false only when
	/// the text is not an int.
	/// </summary>
	public bool GetInt(object obj, string propertyName) {
		int f = 0;
		if (!int.TryParse(Get(), out f)) {
			return false;
		}
		obj.GetType().GetProperty(propertyName).SetValue(obj, f, null);
		return true;
	}
	public string Html(bool isEnabled = true) {
		string htmlDisabled = !isEnabled ? " disabled=\"disabled\"" : "";
		string css = cssClass != null && cssClass != "" ? $" class=\"text {cssClass}\"" : " class=\"text\"";

		// Pressing Enter (key 13) clicks enterButton's element and cancels the keystroke, so Enter
		// runs that button's handler.
		string htmlEnter = enterButton == null ? "" : " onkeydown=\"javascript:var key = event.which || event.keyCode;if (key == 13) {o2o.element('"+enterButton.ID+"').click();event.returnValue = false; event.cancel = true; return false; };\"";

		// When takeFocus is set, adds a hidden field named ID_TakeFocusNow whose value is this
		// box's ID.
		string elemFocusNow = takeFocus ? "<input style=\"visibility: hidden; position: absolute;\" id=\""+ID+"_TakeFocusNow\" name=\""+ID+"_TakeFocusNow\" type=\"text\" value=\""+ID+"\" />" : "";

		return $"<input id=\"{ID}\" name=\"{ID}\" type=\"text\" value=\"{HttpUtility.HtmlEncode(value.Get())}\"{htmlDisabled}{css}{htmlEnter} />{elemFocusNow}";
	}
	public string HtmlPassword(bool isEnabled = true) {
		string htmlDisabled = !isEnabled ? " disabled=\"disabled\"" : "";
		string css = cssClass != null && cssClass != "" ? $" class=\"text {cssClass}\"" : " class=\"text\"";

		string htmlEnter = enterButton == null ? "" : " onkeydown=\"javascript:var key = event.which || event.keyCode;if (key == 13) {o2o.element('"+enterButton.ID+"').click();event.returnValue = false; event.cancel = true; return false; };\"";

		string elemFocusNow = takeFocus ? "<input style=\"visibility: hidden; position: absolute;\" id=\""+ID+"_TakeFocusNow\" name=\""+ID+"_TakeFocusNow\" type=\"text\" value=\""+ID+"\" />" : "";

		// The stored password is not written back into the value attribute, and it is emptied
		// before view state is saved, so it is absent from the page source.
		value.Set("");
		return $"<input id=\"{ID}\" name=\"{ID}\" type=\"password\" value=\"\"{htmlDisabled}{css}{htmlEnter} />{elemFocusNow}";
	}
} // TextBox
#endregion TextBox






#region ClearData
/// <summary>
/// Names a clear set of PageCommon.ClearRegister/ResetLists and stands for that name wherever a
/// clear set name is taken; T only records the item type of the list it clears.
/// </summary>
public class ClearData {
	public string setName;
	public ClearData(string setName) {
		this.setName = setName;
	}
	/// <summary>
	/// Lets a ClearData be passed wherever a clear set name string is expected; a null ClearData
	/// converts to null.
	/// </summary>
	public static implicit operator string(ClearData clearData) {
		return clearData == null ? null : clearData.setName;
	}
}
public class ClearData<T> : ClearData {
	public ClearData(string setName) : base(setName) {
	}
}
#endregion ClearData






#region TextArea
/// <summary>
/// A textarea whose text is kept in view state under its ID and bound to the posted field of the
/// same ID.
/// </summary>
public class TextArea {
	public string ID;
	private PageObject owner;
	private ViewStateVar<string> value;
	private string cssClass;

	public TextArea(string ID, PageObject owner, string initialValue, string cssClass) {
		this.ID = ID;
		this.owner = owner;
		this.cssClass = cssClass;

		value = new ViewStateVar<string>(ID, initialValue, owner.Page);
		owner.Page.FormParam(ID, value);
	}

	public void Set(string value) {
		this.value.Set(value.KeepNotNull());
	}
	public string Get() {
		return value.Get();
	}
	public string Html(bool isEnabled = true) {
		string htmlDisabled = !isEnabled ? " disabled=\"disabled\"" : "";
		string css = cssClass != null && cssClass != "" ? $" class=\"{cssClass}\"" : "";
		// HTML parsing drops a single line break right after the opening tag, so text that starts
		// with a newline keeps that newline.
		return $"<textarea id=\"{ID}\" name=\"{ID}\" type=\"text\"{htmlDisabled}{css} onblur=\"o2o.LoseFocus(this);\" onfocus=\"o2o.GotFocus(this);\">\r\n{HttpUtility.HtmlEncode(value.Get())}</textarea>";
	}
	/// <summary>
	/// Renders the same textarea wrapped in a div with class htmleditorborder.
	/// </summary>
	public string HtmlEditor(bool isEnabled = true) {
		return $"<div class=\"htmleditorborder\">{Html(isEnabled)}</div>";
	}
} // TextArea
#endregion TextArea



} // namespace SolriVan.iService.WebApp.PageObject
