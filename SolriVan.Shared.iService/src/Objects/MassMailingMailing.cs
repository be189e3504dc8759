/*
 * Keeps one mailing's cached record, meaning the list, message and mailbox it ties together, in
 * step with the database. Refresh first brings the owning MassMailing up to date and then reloads
 * this mailing through a get-by-ID procedure. Modify writes every field through a modify procedure
 * and changes the in-memory copy only after that write succeeds. Failures go to the IError and
 * return false instead of throwing.
 */
using SolriVan.Shared.iService.Database;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Objects;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Procedures = SolriVan.Shared.iService.Database.Procedures;

namespace SolriVan.Shared.iService.Objects
{
    /// <summary>
    /// A mailing: which list gets which message, sent from which mailbox.
    /// </summary>
    public class MassMailingMailing : CachedData
    {
        /// <summary>
        /// Owner of this mailing; Refresh checks it for staleness before reading this mailing's own
        /// row.
        /// </summary>
        public MassMailing mailingLists;
        public string mailingID;
        public string name;
        public string description;
        public string listID;
        public string messageID;
        public string mailboxID;
        public DateTime? lastMailing;

        private static string nameRefresh = "MassMailingMailing.Refresh";
        private static string nameModify = "MassMailingMailing.Modify";

        public MassMailingMailing(MassMailing owner)
        {
            mailingLists = owner;
        }

        /// <summary>
        /// Name is not read here; only description and the three nullable IDs are reloaded.
        /// </summary>
        public override bool Refresh(Connection connection, IError ierror, Context caller = null)
        {
            Context context = new Context(caller, ref nameRefresh, $"Mailing { Sample.Pointer.KeepNotNull(this.mailingID) }");

            try
            {
                // If the owner cannot be brought up to date, nothing is read and the fields keep
                // their current values.
                if (!connection.CheckRefresh(ierror, context, mailingLists))
                    return false;

                using (Invocation invocation = Procedures.iServiceMassMailingMailingsGetByID.Invoke(connection, CompareID.StringID(this), ierror, context))
                {
                    if (invocation == null)
                        return false;

                    // An ID that returns no row is reported as an internal error rather than
                    // leaving the fields empty.
                    if (!invocation.Read())
                        return ierror.InternalError(context, "No details returned from database.");

                    // Columns are read by position 0 to 3, so the procedure's column order must
                    // match; name and lastMailing keep their previous values.
                    description = invocation.GetNullableString(0);
                    listID = invocation.GetNullableString(1);
                    messageID = invocation.GetNullableString(2);
                    mailboxID = invocation.GetNullableString(3);
                }

                return true;
            }
            catch(Exception e )
            {
                return ierror.ExceptionError(context, e );
            }
        }

        /// <summary>
        /// The IDs may be null or empty. They pass through CompareID.StringID like the object's own
        /// ID.
        /// </summary>
        public bool Modify(string name, string description, string listID, string messageID, string mailboxID, IError ierror, Context caller = null)
        {
            Context context = new Context(caller, ref nameModify);

            try
            {
                // The database write happens before any field is assigned, so a failed or throwing
                // call leaves the cached copy exactly as it was.
                if (!Procedures.iServiceMassMailingMailingsModify.NoResult(context.connection, CompareID.StringID(this), name, description, CompareID.StringID(listID), CompareID.StringID(messageID), CompareID.StringID(mailboxID), ierror, context))
                    return false;

                this.name = name;
                this.description = description;
                this.listID = listID;
                this.messageID = messageID;
                this.mailboxID = mailboxID;
                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        /// <summary>
        /// Lookup of mailings keyed by mailingID, with name as the display name each entry reports.
        /// </summary>
        public class List : ByIDList<MassMailingMailing>
        {
            public override string GetID(MassMailingMailing obj)
            {
                return obj.mailingID;
            }

            public override string GetName(MassMailingMailing obj)
            {
                return obj.name;
            }
        }

        #region Stored procedure results.

        public class MassMailingMailingGetByIDResult
        {
            public string mailingID;
            public string name;
            public string description;
            public string listID;
            public string messageID;
            public string mailboxID;
        }

        /// <summary>
        /// Pairs a mailing with the criteria that pick its recipients.
        /// </summary>
        public class MassMailingSendDetails
        {
            public string mailingID;
            public string criteriaID;
        }

        public class MassMailingMailingDeleteEffectResult
        {
        }
        #endregion
    }
}
