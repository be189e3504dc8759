/*
 * Loads and saves one mailing list through stored procedures, changing in-memory fields only after
 * the database call they mirror succeeds. Refresh reads the list row and then its segment IDs from
 * two result sets, in that order. Modify, AddSegment and RemoveSegment each run one procedure.
 * Modify also keeps the owning MassMailing's listsByName dictionary in step, so that dictionary is
 * shared state between the list and its owner. Each method that touches the database catches
 * exceptions and returns the IError result instead of throwing.
 */
using SolriVan.Shared.iService.Database;
using SolriVan.Shared.Database;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Procedures = SolriVan.Shared.iService.Database.Procedures;

namespace SolriVan.Shared.iService.Objects
{
    /// <summary>
    /// A mailing list: name, visibility on the customer account page, and the segments that may use
    /// it.
    /// </summary>
    public class MassMailingList : CachedData
    {
        /// <summary>
        /// The owner, whose listsByName index Modify rewrites when the name changes.
        /// </summary>
        public MassMailing mailingLists;
        public string listID;
        public string name;
        public string description;
        public bool isShownMyAccount;
        public DateTime? lastMailing;
        public int subCount, unsubCount;
        /// <summary>
        /// Starts empty; Refresh swaps in a new set, and AddSegment and RemoveSegment edit it.
        /// </summary>
        public Sample.StringSet segmentIDs = new Sample.StringSet();

        /// <summary>
        /// Passed by ref to Context as the operation label used in error reports.
        /// </summary>
        private static string nameRefresh = "MassMailingList.Refresh";
        private static string nameModify = "MassMailingList.Modify";
        private static string nameAddSegment = "MassMailingList.AddSegment";
        private static string nameRemoveSegment = "MassMailingList.RemoveSegment";

        public MassMailingList(MassMailing owner)
        {
            mailingLists = owner;
        }

        /// <summary>
        /// Reads details then segment IDs. The segment set is replaced on each refresh.
        /// </summary>
        public override bool Refresh(Connection connection, IError ierror, Context caller = null)
        {
            // The label carries the list ID, so errors name which list failed.
            Context context = new Context(caller, ref nameRefresh, $"Mailing List { Sample.Pointer.KeepNotNull(this.listID) }");

            try
            {
                using (Invocation invocation = Procedures.iServiceMailingListListsGetByID.Invoke(connection, CompareID.StringID(this), ierror, context))
                {
                    // A null invocation returns false here with no further message.
                    if (invocation == null)
                        return false;

                    // An empty first result set is an internal error, not an empty list.
                    if (!invocation.Read())
                        return ierror.InternalError(context, "No details returned for mailing list.");

                    // Name uses GetString while description uses GetNullableString, so only
                    // description may be null. The bool cast below throws on DBNull, which the
                    // catch reports.
                    name = invocation.GetString(0);
                    description = invocation.GetNullableString(1);
                    isShownMyAccount = (bool)invocation.GetValue(2);

                    // The segment result set must exist even when it has no rows.
                    if (!invocation.NextResult())
                        return ierror.InternalError(context, "No segment ID data set.");

                    // A new set is built rather than clearing the old one, so a caller still
                    // holding the old set keeps its contents.
                    segmentIDs = new Sample.StringSet();
                    while (invocation.Read())
                        segmentIDs.Add(invocation.GetString(0));
                }

                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        /// <summary>
        /// Re-keys the owner's name index. The old name's slot is set to null before the save and
        /// filled under the new name only on success.
        /// </summary>
        public bool Modify(string name, string description, bool isShownMyAccount, IError ierror, Context caller = null)
        {
            Context context = new Context(caller, ref nameModify);

            try
            {
                // If the save fails, the old name now maps to null and no entry exists for the new
                // name.
                mailingLists.listsByName[this.name] = null;

                // The new values go to the database first; the fields below still hold the old
                // ones until this succeeds.
                if (!Procedures.iServiceMailingListListsModify.NoResult(context.connection, CompareID.StringID(this), name, description, isShownMyAccount, ierror, context))
                    return false;

                this.name = name;
                this.description = description;
                this.isShownMyAccount = isShownMyAccount;
                // If the name is unchanged, this overwrites the null written above with this
                // object again.
                mailingLists.listsByName[this.name] = this;
                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        public bool AddSegment(string segmentID, IError ierror, Context caller = null)
        {
            Context context = new Context(caller, ref nameAddSegment);

            try
            {
                // The set is updated only after the procedure succeeds, as in RemoveSegment.
                if (!Procedures.iServiceMailingListListsSegmentsAdd.NoResult(context.connection, CompareID.StringID(this), CompareID.StringID(segmentID), ierror, context))
                    return false;

                segmentIDs.Add(segmentID);
                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        public bool RemoveSegment(string segmentID, IError ierror, Context caller = null)
        {
            Context context = new Context(caller, ref nameRemoveSegment);

            try
            {
                if (!Procedures.iServiceMailingListListsSegmentsRemove.NoResult(context.connection, CompareID.StringID(this), CompareID.StringID(segmentID), ierror, context))
                    return false;

                segmentIDs.Remove(segmentID);
                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        /// <summary>
        /// Indexes lists by listID, with name as the display key.
        /// </summary>
        public class List : ByIDList<MassMailingList>
        {
            public override string GetID(MassMailingList obj)
            {
                return obj.listID;
            }

            public override string GetName(MassMailingList obj)
            {
                return obj.name;
            }
        }

        #region Stored procedure results.

        public class MassMailingListGetByIDResult
        {
            public string listID;
            public string name;
            public string description;
            public bool shown;

            /// <summary>
            /// Each ID is its own segmentID element with no wrapper, and null entries are not
            /// written.
            /// </summary>
            [XmlElement(IsNullable = false, ElementName = "segmentID")]
            public List<string> segmentIDs = new List<string>();

        }
        /// <summary>
        /// Lists the mailing IDs that deleting this list would affect. Results add to mailingIDs,
        /// so calling For twice gives duplicates.
        /// </summary>
        public class MassMailingListDeleteEffectResult
        {
            [XmlElement(IsNullable = false, ElementName = "mailingID")]
            public List<string> mailingIDs = new List<string>();

            /// <summary>
            /// Context label for the For lookup below.
            /// </summary>
            private static string nameFor = "iServiceListBind.Delete.For";

            public bool For(MassMailingList masslist, IError ierror, Context caller = null)
            {
                Context context = new Context(caller, ref nameFor);

                try
                {
                    // Uses the context's connection, since For takes no Connection argument.
                    using (Invocation invocation = Procedures.iServiceMailingListListsDeleteEffects.Invoke(context.connection, CompareID.StringID(masslist), ierror, context))
                    {
                        if (invocation == null)
                            return false;

                        // Each row's first column is one affected mailing ID; no rows leaves
                        // mailingIDs as it was.
                        while (invocation.Read())
                        {
                            string mailingID = invocation.GetString(0);

                            this.mailingIDs.Add(mailingID);
                        }
                    }

                    return true;
                }
                catch (Exception e)
                {
                    return ierror.ExceptionError(context, e);
                }
            }
        }

        #endregion
    }
}
