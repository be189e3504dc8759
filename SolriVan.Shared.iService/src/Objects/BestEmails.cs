/*
 * Picks one login name from a login table, preferring type "email", then "bounced", then an empty
 * type, then any other type; an empty table gives "".
 */
namespace SolriVan.Shared.iService.Objects
{
    public static class BestEmails
    {
        public static string BestEmail(this Sample.StringTable<Contact.Login> logins)
        {
            Contact.Login best = null;
            foreach (Contact.Login login in logins.Values)
            {
                // Strict less-than keeps the first login seen among equal ranks, so ties follow
                // the table's iteration order.
                if (best == null ||
                    LoginRank(login.type) < LoginRank(best.type))
                    best = login;
            }

            return best != null ? best.name : "";
        }

        public static int LoginRank(string type)
        {
            if (CompareID.SameID(type, "email"))
                return 0;

            if (CompareID.SameID(type, "bounced"))
                return 1;

            if (CompareID.EmptyID(type))
                return 2;

            return 3;
        }
    }
}
