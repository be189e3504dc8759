/*
 * Holds a mass-mailing link record, and List indexes links by linkID and by name.
 */
using SolriVan.Shared.iService.Database;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Objects;

namespace SolriVan.Shared.iService.Objects
{
    public class MassMailingLink
    {
        public string linkID;
        public string name;
        public string salt;
        public string destUrl;
		
		/// <summary>
		/// A fixed name value that code in other places can compare against.
		/// </summary>
		public static readonly string nameMyAccount = "myaccount";
        public class List : ByIDList<MassMailingLink>
        {
            public override string GetID(MassMailingLink obj)
            {
                return obj.linkID;
            }

            public override string GetName(MassMailingLink obj)
            {
                return obj.name;
            }
        }
    }
}
