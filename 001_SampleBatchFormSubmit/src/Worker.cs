using System.Web.Script.Serialization;
using System.Windows.Forms;

namespace Sample.BatchFormSubmit
{
	/// <summary>
	/// JavaScriptSerializer fills these by field name, so renaming breaks mapping.
	/// </summary>
	public class FormsList
	{
		public string id;
		public string name;
	}

	public class AdminList
	{
		public FormsList[] forms;
	}
}
