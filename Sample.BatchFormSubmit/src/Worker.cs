/*
 * Shapes for JSON deserialization: a list of forms, each with an id and a name.
 */
using System.Web.Script.Serialization;

namespace Sample.BatchFormSubmit
{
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
