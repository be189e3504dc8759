/*
 * Builds a JSON template value listing the pending outgoing SMTP messages together with the
 * tenant's last SMTP processing time. IsValueMatch picks this handler, and Value first sets an
 * empty object and returns early if the caller lacks the admin SMTP tab right. Otherwise Value
 * reads the last processing time through a master-database connection, then reads the pending rows
 * through the tenant connection. It fills one SmtpOutPendingResult and serializes it. A false
 * return means an error has already been passed to ierror.
 */
using System;
using System.Collections.Generic;
using SolriVan;
using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService;
using SolriVan.Shared.iService.Database;
using static SolriVan.Shared.iService.Database.Procedures;
using static SolriVan.Shared.iService.Database.Master;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;
using System.Xml.Serialization;
using Sample;

namespace SolriVan.Shared.iService.Objects.FormMaker
{
    /// <summary>
    /// Template value for the pending outgoing SMTP list, returned as JSON. Without the admin SMTP
    /// tab right the value is "{}".
    /// </summary>
    public class AdminSmtpOut : IValue
    {
        /// <summary>
        /// Passed by ref to each Context constructor, so every call shares this one static name.
        /// </summary>
        private static string nameValue = "AdminSmtpOut.Value";

        [CleanThisClass]
        public class SmtpOutList
        {
            public string messageID;
            public bool isDeleted;
            public string interactionID;
            public string contactID;
            [CleanThisString]
            public string to;
            [CleanThisString]
            public string subject;

            public DateTime? intended;
            /// <summary>
            /// The *Utc strings are ISO 8601 round-trip ("o") renderings; they are empty when the
            /// matching DateTime is null.
            /// </summary>
            public string intendedUtc;
            public DateTime? when;
            public string whenUtc;
            public int numberErrors;
        }

        [CleanThisClass]
        public class SmtpOutPendingResult
        {
            public int resultCount;
            public int pageNumber;
            public DateTime? lastProcessing;
            public string lastProcessingUtc;
            [CleanThisList]
            [XmlElement(IsNullable = false, ElementName = "message")]
            public List<SmtpOutList> messages = new List<SmtpOutList>();
        }

        /// <summary>
        /// Selects this handler only when the named group "smtpout" captured non-empty text.
        /// </summary>
        public bool IsValueMatch(Match match)
        {
            return match.Groups["smtpout"].Value.Length > 0;
        }

        public bool Value(FormMaker parent, Block block, Match match, ref string value, IError ierror, Context caller)
        {
            Context nv = new Context(caller, ref nameValue);

            try
            {
                // Set before the rights check so a denied caller still gets "{}" with a true
                // return.
                value = "{}";

                // Missing the right is not an error: the method succeeds and the page receives the
                // empty object.
                if (!block.MakeValue<AccessRights.Right.List>("accessRights").Has(nv.tenant.accessRights.rightTabAdminSmtpOut.right)) return true;

                var reason = new SmtpOutPendingResult();

                Connection ms = null;
                // GetConnection reports its own failure to ierror, so this only propagates false.
                if (!nv.tenant.master.GetConnection(ref ms, ierror, nv)) return false;
                // The master connection is disposed as soon as the time query finishes, before the
                // pending list is read.
                using (ms)
                {
                    // The last processing time is read through a separate master-database
                    // connection, not through nv.connection.
                    using (var inv = SolriVan.Shared.iService.Database.Master.Procedures.iServiceTenantsSmtpGetTime.Invoke(ms, CompareID.StringID(nv.tenant), ierror, nv))
                    {
                        // A null reader means the procedure call failed and its error was
                        // reported.
                        if (inv == null) return false;

                        // Only the first column of the first row is used, and a result with no
                        // rows is treated as an internal error.
                        if (!inv.Read()) return ierror.InternalError(nv, "Smtp last time not found.");

                        object db = inv.GetValue(0);
                        // A null reference or a DBNull value means no processing time is recorded.
                        if (db == null || db is DBNull)
                        {
                            reason.lastProcessing = null;
                            reason.lastProcessingUtc = "";
                        }
                        else
                        {
                            reason.lastProcessing = (DateTime)db;
                            // A recorded time is converted to UTC before it is rendered, so the
                            // string and the raw DateTime can show different clock values.
                            reason.lastProcessingUtc = reason.lastProcessing.Value.ToUniversalTime().ToString("o");
                        }
                    }
                }

                // Unlike the time query, the pending list comes from the tenant's own connection.
                using (var inv = iServiceSmtpOutPending.Invoke(nv.connection, ierror, nv))
                {
                    if (inv == null) return false;
                    while (inv.Read())
                    {
                        // Expected column order: 0 message ID, 1 scheduled time, 2 recipient, 3
                        // subject, 4 interaction ID, 5 contact ID, 6 error count, 7 intended time.
                        var entry = new SmtpOutList
                        {
                            messageID = inv.GetString(0),
                            when = inv.GetNullableValue<DateTime>(1),
                        };
                        entry.whenUtc = entry.when == null ? "" : entry.when.Value.ToUniversalTime().ToString("o");
                        // A past scheduled time is cleared from when, but whenUtc keeps it because
                        // it was set on the line above.
                        if (entry.when != null && entry.when.Value < Time.CurrentTime()) entry.when = null;
                        entry.to = inv.GetString(2);
                        entry.subject = inv.GetString(3);
                        entry.interactionID = inv.GetString(4);
                        entry.contactID = inv.GetString(5);
                        // The direct cast needs column 6 to hold a non-null int; anything else
                        // throws and is handled by the catch below.
                        entry.numberErrors = (int)inv.GetValue(6);
                        entry.intended = inv.GetNullableValue<DateTime>(7);
                        entry.intendedUtc = entry.intended == null ? "" : entry.intended.Value.ToUniversalTime().ToString("o");
                        // Rows are kept in the order the procedure returns them.
                        reason.messages.Add(entry);
                    }
                }

                // The serialized JSON passes through parent.EncodeJson before it is put into the
                // page.
                value = parent.EncodeJson(new JavaScriptSerializer().Serialize(reason));
                // On success, value holds the encoded JSON instead of "{}".
                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(nv, e); }
        }
    }
}
