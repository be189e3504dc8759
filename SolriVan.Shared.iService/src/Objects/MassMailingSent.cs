/*
 * Loads one send-event record from the database into this object's fields. Refresh passes the
 * object to CompareID.StringID to key a stored-procedure call, reads one row and copies nine
 * nullable columns by position, reporting problems through IError and returning false. The nested
 * List indexes records by sendEventID.
 */
using SolriVan.Shared.iService.Database;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Objects;
using System;
using Procedures = SolriVan.Shared.iService.Database.Procedures;

namespace SolriVan.Shared.iService.Objects
{
    /// <summary>
    /// Record of one send event, linking the message, mailbox, list, campaign and agent that took
    /// part in it.
    /// </summary>
    public class MassMailingSent : CachedData
    {
        public MassMailing massMailings;

        /// <summary>
        /// Used in the Refresh context label and as the List key. Refresh fills the other nine
        /// string fields but never this one, so it must be set before Refresh is called.
        /// </summary>
        public string sendEventID;
        public string articleID;
        public string notificationID;
        public string massMailingID;
        public string mailingListID;
        public string campaignID;
        public string messageID;
        public string mailboxID;
        public string agentID;
        public string websiteID;

        private static string nameRefresh = "MassMailingSent.Refresh";

        public MassMailingSent(MassMailing owner)
        {
            massMailings = owner;
        }

        /// <summary>
        /// All nine columns are nullable and read by position; the order must match the procedure's
        /// output.
        /// </summary>
        public override bool Refresh(Connection connection, IError ierror, Context caller = null)
        {
            Context context = new Context(caller, ref nameRefresh, $"Mass Mailing { Sample.Pointer.KeepNotNull(this.sendEventID) }");

            try
            {
                using (Invocation invocation = Procedures.iServiceMassMailingGet.Invoke(connection, CompareID.StringID(this), ierror, context))
                {
                    // A null invocation makes Refresh return false without adding an error of its
                    // own here.
                    if (invocation == null)
                        return false;

                    // Only the first row is read; any further rows are ignored. An empty result is
                    // reported as an internal error.
                    if (!invocation.Read())
                        return ierror.InternalError(context, "No data read for mass mailing.");

                    // The column order differs from the field declaration order: agent comes first
                    // and website last.
                    agentID = invocation.GetNullableString(0);
                    articleID = invocation.GetNullableString(1);
                    notificationID = invocation.GetNullableString(2);
                    massMailingID = invocation.GetNullableString(3);
                    mailingListID = invocation.GetNullableString(4);
                    messageID = invocation.GetNullableString(5);
                    mailboxID = invocation.GetNullableString(6);
                    campaignID = invocation.GetNullableString(7);
                    websiteID = invocation.GetNullableString(8);
                }

                return true;
            }
            catch (Exception e)
            {
                // Any exception, including a failed column read above, is caught and handed to
                // ierror.ExceptionError, whose result is returned.
                return ierror.ExceptionError(context, e);
            }
        }

        #region Collection name lookup.

        /// <summary>
        /// Lookup by sendEventID only; no name accessor is given.
        /// </summary>
        public class List : ByIDList<MassMailingSent>
        {
            public override string GetID(MassMailingSent obj)
            {
                return obj.sendEventID;
            }
        }
        #endregion

    }
}
