/*
 * Holds a view's name and body text as plain public fields.
 */
namespace SolriVan.Shared.Database
{
    public class View
    {
        public string name;
        public string body;

        public View(string name, string body)
        {
            this.name = name;
            this.body = body;
        }
    }
}
