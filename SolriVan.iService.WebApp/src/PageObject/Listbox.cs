using System;
using System.Collections.Generic;
using System.Reflection;
using Sample;
using System.Text;
using System.Web;
using Pointer = Sample.Pointer;

namespace SolriVan.iService.WebApp.PageObject
{
	/// <summary>
	/// This PageObject class is a list box where several lines can be selected.
	/// The class 'T' is typically 'string', but it is possible to make a list of other types.
	/// When 'T' is not a string then it is typically a class with properties 'ID' and 'Value' where 'ID' is a number or a text and 'Value' is an text.
	/// </summary>
	/// <typeparam name="T">The type of the list items</typeparam> 
	public class Listbox<T> where T : class
	{
		/// <summary>
		/// Items are stored in view state, so both the item and T must be serializable.
		/// </summary>
		[Serializable]
		public class Item
		{
			public T data;
			public bool selected;
			public Item(T data)
			{
				this.data = data;
			}
		}
		private string ID;
		private PageObject owner;
		private ViewStateVar<Item[]> data;
		private PropertyInfo idField = null;
		private PropertyInfo valueField = null;
		private string cssClass;
		private int lineCount;

		/// <summary> Create the Listbox object for the 'Owner'. </summary>
		/// <param name="ID">The ID of the text box. The textbox ID must be unique among the DOM elements on the page</param>
		/// <param name="owner">The page object that owns this Listbox</param>
		/// <param name="lineCount">Number of lines the box</param>
		/// <param name="cssClass">The CSS class of the Listbox text box</param>
		/// <param name="idFieldName">The name of the property that contains the 'id' of each item, or null.</param>
		/// <param name="valueFieldName">The name of the property that contains the 'value' of each item, or null</param>
		public Listbox(string ID, PageObject owner, int lineCount, string cssClass, string idFieldName = null, string valueFieldName = null)
		{
			// The items live in view state under ID + "_Data", so they survive postbacks only
			// while the page view state is kept.
			data = new ViewStateVar<Item[]>(ID + "_Data", null, owner.Page);
			this.ID = ID;
			this.owner = owner;
			this.cssClass = cssClass;
			this.lineCount = lineCount;
			this.idField = idFieldName == null ? null : typeof(T).GetProperty(idFieldName);
			this.valueField = valueFieldName == null ? null : typeof(T).GetProperty(valueFieldName);
			// Selection is restored when the form posted this field or the hidden marker written by
			// Html for an enabled box; such a post with nothing selected clears the selection.
			if (owner.Page.Request.Form[ID] != null || owner.Page.Request.Form[ID + "_Shown"] != null)
			{
				StringSet selectedIDs = new StringSet();
				selectedIDs.Add(owner.Page.Request.Form[ID] == null ? new string[0] : owner.Page.Request.Form[ID].Split(','));
				foreach (Item item in Pointer.KeepNotNull(data.Get()))
				{
					// With no ID property the option value is the hash code of ToString(), so this
					// must match the value written by Html; Selected, IDs and Select use the plain
					// ToString() instead.
					var id = idField == null ? item.data.ToString().GetHashCode().ToString() : idField.GetValue(item.data, null).ToString();
					item.selected = selectedIDs.Has(id);
				}
			}
		}
		/// <summary> Get the data that are registeres in this listbox </summary>
		public Item[] Get() { return data.Get(); }

		public void SetData(T[] data)
		{
			if (data == null)
			{
				this.data.Set(null);
				return;
			}
			Item[] temp = new Item[data.Length];
			for (int i = 0; i < data.Length; i++)
			{
				temp[i] = new Item(data[i]);
			}
			this.data.Set(temp);
		}
		/// <summary> Append items to the end of the listbox </summary>
		public void AddData(T[] data)
		{
			List<Item> list = new List<Item>(Pointer.KeepNotNull(this.data.Get()));
			foreach (T item in data)
			{
				list.Add(new Item(item));
			}
			this.data.Set(list.ToArray());
		}
		/// <summary> Get a list of IDs for the currently selected items </summary>
		public string[] Selected()
		{
			List<string> selectedIDs = new List<string>();
			foreach (Item item in Pointer.KeepNotNull(data.Get()))
			{
				if (item.selected)
				{
					var id = idField == null ? item.data.ToString() : idField.GetValue(item.data, null).ToString();
					selectedIDs.Add(id);
				}
			}
			return selectedIDs.ToArray();
		}
		/// <summary> Get the HTML for this listbox. This HTML must be embedded in a form element as a sinle unit. </summary>
		/// <param name="isEnabled">false means the textbox is read only because the owner page does not support the user role of the current user.</param>
		public string Html(bool isEnabled = true)
		{
			var items = Pointer.KeepNotNull(data.Get());
			StringBuilder html = new StringBuilder();
			var disabled = isEnabled ? "" : " disabled=\"disabled\"";
			var css = cssClass != null ? string.Format(" class=\"{0}\"", cssClass) : "";
			PageObject.FormatLine(html, "<select multiple=\"multiple\" size=\"{3}\" name=\"{0}\" id=\"{0}\"{1}{2}>", ID, disabled, css, lineCount);
			foreach (Item item in items)
			{
				// The option value is the hash of ToString() when no ID property is given; the
				// constructor compares posted values against this same form.
				var id = idField == null ? item.data.ToString().GetHashCode().ToString() : idField.GetValue(item.data, null).ToString();
				var value = valueField == null ? item.data.ToString() : valueField.GetValue(item.data, null).ToString();
				var selected = item.selected ? " selected=\"selected\"" : "";
				PageObject.FormatLine(html, "    <option{0} value=\"{1}\">{2}</option>",
					selected, HttpUtility.HtmlEncode(id), HttpUtility.HtmlEncode(value));
			}
			PageObject.AppendLine(html, "</select>");
			if (isEnabled)
			{
				PageObject.FormatLine(html, "<input type=\"hidden\" name=\"{0}_Shown\" value=\"1\" />", ID);
			}
			return html.ToString();
		}
		/// <summary>
		/// Get all the IDs in this listbox
		/// </summary>
		public string[] IDs()
		{
			Item[] items = Pointer.KeepNotNull(data.Get());
			string[] result = new string[items.Length];
			for (int i = 0; i < items.Length; i++)
			{
				var id = idField == null ? items[i].data.ToString() : idField.GetValue(items[i].data, null).ToString();
				result[i] = id;
			}
			return result;
		}
		/// <summary> Remove the selected items. </summary>
		public void RemoveSelected()
		{
			List<Item> temp = new List<Item>();
			foreach (Item item in Pointer.KeepNotNull(data.Get()))
			{
				if (!item.selected)
				{
					temp.Add(item);
				}
			}
			data.Set(temp.ToArray());
		}
		/// <summary> Select the items that have the specified 'id's </summary>
		public void Select(params string[] IDs)
		{
			StringSet selectedIDs = new StringSet(Pointer.KeepNotNull(IDs));
			selectedIDs.Add(Pointer.KeepNotNull(IDs));
			foreach (Item item in Pointer.KeepNotNull(data.Get()))
			{
				var id = idField == null ? item.data.ToString() : idField.GetValue(item.data, null).ToString();
				item.selected = selectedIDs.Has(id);
			}
		}
		/// <summary> make a new instance of an item for the list. </summary>
		public object Alloc(string id, string value)
		{
			// if T == string then return the string
			if (typeof(T).Equals(typeof(string)))
			{
				return id;
			}
			// Else try to find a constructor and a public property ID, and one property Value
			ConstructorInfo cons = typeof(T).GetConstructor(new Type[] { });
			if (cons == null || idField == null || valueField == null)
			{
				return null;
			}
			// Alloc only builds an item when T has a public parameterless constructor and both the
			// ID and Value properties were named; otherwise it returns null.
			T item = (T) cons.Invoke(null);
			idField.SetValue(item, id, null);
			valueField.SetValue(item, value, null);
			return item;
		}
		/// <summary> Take the specified IDs away from the current listbox and tranfer them to 'other'. If the current listbox has the
		/// ID then the existing item is used, otherwise a new item is made with the value 'namePrefix' + ID </summary>
		/// <param name="other"></param>
		/// <param name="IDs"></param>
		/// <param name="namePrefix"></param>
		public void TransferTo(Listbox<T> other, string[] IDs, string namePrefix)
		{
			IDs = Pointer.KeepNotNull(IDs);
			StringSet idSet = new StringSet(IDs);

			List<Item> to = new List<Item>();
			List<Item> from = new List<Item>(Pointer.KeepNotNull(other.data.Get()));
			Hashtable<string, Item> existing = new Hashtable<string, Item>();
			foreach (Item item in Pointer.KeepNotNull(data.Get()))
			{
				var id = idField == null ? item.data.ToString() : idField.GetValue(item.data, null).ToString();
				// Two items with the same ID cannot both be added to this table.
				existing.Add(id, item);
				if (!idSet.Has(id))
				{
					to.Add(item);
				}
			}
			foreach (string id in IDs)
			{
				// An ID not present here gets a new item whose value is namePrefix + ID; if Alloc
				// returns null, that item holds null data.
				Item source = existing[id];
				if (source == null)
				{
					// For string lists Alloc returns the ID itself, so namePrefix is not used.
					source = new Item((T) Alloc(id, namePrefix + id));
				}
				// Items are appended to the end of 'other' in the order of IDs; duplicates in IDs
				// are added more than once.
				from.Add(source);
			}
			data.Set(to.ToArray());
			other.data.Set(from.ToArray());
		}

		public void TransferSelected(Listbox<T> toOther)
		{
			List<Item> to = new List<Item>();
			to.AddRange(Pointer.KeepNotNull(toOther.data.Get()));
			List<Item> from = new List<Item>();
			foreach (Item item in Pointer.KeepNotNull(data.Get()))
			{
				if (item.selected)
				{
					// Moved items keep their selected flag, so they are still selected in the
					// target box.
					to.Add(item);
				}
				else
				{
					from.Add(item);
				}
			}
			toOther.data.Set(to.ToArray());
			data.Set(from.ToArray());
		}

		internal void ShiftSelectedUp()
		{
			Item[] items = Pointer.KeepNotNull(data.Get());
			// Scanning from the top means a selected block moves up as a unit by one place, e.g.
			// [a, B, C] becomes [B, C, a]; a selected item already at the top stays put.
			for (int i = 1; i < items.Length; i++)
			{
				if (items[i].selected && !items[i-1].selected)
				{
					Item tempItem = items[i-1];
					items[i-1] = items[i]; items[i] = tempItem;
				}
			}
			data.Set(items);
		}
		public void ShiftSelectedDown()
		{
			Item[] items = Pointer.KeepNotNull(data.Get());
			// Scanning from the bottom is the mirror of ShiftSelectedUp, so selected blocks move
			// down one place without overtaking each other.
			for (int i = items.Length-2; i >=0; i--)
			{
				if (items[i].selected && !items[i + 1].selected)
				{
					Item tempItem = items[i + 1];
					items[i + 1] = items[i]; items[i] = tempItem;
				}
			}
			data.Set(items);
		}
	}
}
