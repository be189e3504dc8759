using System;
using System.Linq;
using Sample;

namespace SolriVan.iService.WebApp.PageObject
{
	/// <summary>
	/// This PageObject class is a date input field in the format yyyy-MM-dd with the capability to recognize a few more inputs.
	/// </summary>
	public class DatePicker
	{
		private string ID;
		private PageObject owner;
		private string cssClass;
		private ViewStateVar<DateTime?> value;
		private TextBox input;

		public DatePicker(string ID, PageObject owner, DateTime? initialValue, string cssClass)
		{
			this.ID = ID;
			this.owner = owner;
			this.cssClass = cssClass;
			this.value = new ViewStateVar<DateTime?>(ID, initialValue, owner.Page);
			input = new TextBox(ID + "_Date", owner, initialValue.HasValue ? initialValue.Value.ToString("yyyy-MM-dd") : "", "datepicker " + cssClass);
		}
		public DateTime? Get()
		{
			// Blank or whitespace-only input counts as no date.
			string txt = Pointer.KeepNotNull(input.Get()).Trim();
			if (txt == null || txt.Length < 1)
			{
				return null;
			}
			try
			{
				// Parsing uses the current culture and accepts more forms than yyyy-MM-dd; any
				// parse failure returns null.
				return DateTime.Parse(input.Get());
			}
			catch
			{
				return null;
			}
		}
		public bool HasValue()
		{
			try
			{
				// Unlike Get, this reads the text box only; the view state value is not consulted.
				DateTime.Parse(input.Get());
				return true;
			}
			catch
			{
				return false;
			}
		}
		public void Set(DateTime? value)
		{
			this.value.Set(value);
			if (value.HasValue)
			{
				input.Set(value.Value.ToString("yyyy-MM-dd"));
			}
			else
			{
				input.Set("");
			}
		}
		public string Html(bool enabled = true)
		{
			var css = (String.Format(" class=\"date-picker{0}\"", cssClass != null && cssClass != "" ? " " + cssClass : ""));
			return "<span " + css + ">" + 
					"<span class=\"date-picker-valid\">" +
						input.Html(enabled) +
					"</span>" +
				"</span>";
		}
		/// <summary> Set the date from an option string. The format of the option string is 'YYYYMMDD'. The date defaults to null, when the option string is null. </summary>
		/// <param name="option"></param>
		/// <returns>Return false if the option was not valid</returns>
		public bool OptionParse(string option)
		{
			// Input and value are cleared first, so any invalid option leaves the picker empty.
			input.Set("");
			value.Set(null);
			if (option == null || option.Length != 8)
			{
				return false;
			}
			int year, month, day;
			if (!int.TryParse(option.Substring(0, 4), out year) || !int.TryParse(option.Substring(4, 2), out month) || !int.TryParse(option.Substring(6, 2), out day))
			{
				return false;
			}
			try
			{
				// The DateTime constructor throws for impossible dates such as month 13 or
				// February 30, which gives false.
				DateTime result = new DateTime(year, month, day);
				value.Set(result);
				input.Set(result.ToString("yyyy-MM-dd"));
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
		/// <summary> Turn a date into an option string for the query part of a URL. </summary>
		public static string OptionPrint(DateTime? date)
		{
			// Produces YYYYMMDD, the form OptionParse reads, e.g. 2024-03-05 gives "20240305";
			// date must have a value.
			return string.Format("{0}{1}{2}", date.Value.Year.ToString("D4"), date.Value.Month.ToString("D2"), date.Value.Day.ToString("D2"));
		}

		private void Exist_Check()
		{
			owner.Update();
		}
	}
}
