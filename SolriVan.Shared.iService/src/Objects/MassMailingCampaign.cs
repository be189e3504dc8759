/*
 * Keeps an in-memory copy of one mass-mailing campaign, owned by a MassMailing object, and mirrors
 * each change into the database through stored procedures. Refresh loads the record from three
 * result sets read in a fixed order: the detail row, then the event rows, then the segment IDs.
 * Modify, AddSegment and RemoveSegment call the database first and change the cached fields only
 * after those calls succeed. ContactJoin and ContactRemove write to the database alone and leave
 * the cached fields untouched. Each database method returns false on failure, and any exception is
 * passed to ierror.ExceptionError.
 */
using SolriVan.Shared.iService.Database;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Objects;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Sample;
using Procedures = SolriVan.Shared.iService.Database.Procedures;

namespace SolriVan.Shared.iService.Objects
{
    /// <summary>
    /// The owning MassMailing comes in through the constructor, and Refresh refreshes it before it
    /// loads the campaign itself.
    /// </summary>
    public class MassMailingCampaign : CachedData
    {
        public MassMailing mailingLists;
        public string campaignID;
        public string name;
        public string description;
        public bool isShownMyAccount;
        public int subCount, unsubCount;
        /// <summary>
        /// Refresh replaces this set with a new object, while AddSegment and RemoveSegment change
        /// it in place.
        /// </summary>
        public Sample.StringSet segmentIDs = new Sample.StringSet();
        /// <summary>
        /// Refresh fills this list in the order the rows arrive, and Modify replaces it with a copy
        /// of the array it saved.
        /// </summary>
        public List<Event> events = new List<Event>();

        /// <summary>
        /// dayOffset is read as an int column and written back unchanged; messageID and mailboxID
        /// are passed through CompareID.StringID when saved.
        /// </summary>
        public class Event
        {
            public int dayOffset;
            public string messageID;
            public string mailboxID;
        }

        /// <summary>
        /// Each method uses one of these names for the Context it builds, so errors it reports
        /// carry the method's name.
        /// </summary>
        private static string nameRefresh = "MassMailingCampaign.Refresh";
        private static string nameModify = "MassMailingCampaign.Modify";
        private static string nameContactJoin = "MassMailingCampaign.ContactJoin";
        private static string nameContactRemove = "MassMailingCampaign.ContactRemove";
        private static string nameAddSegment = "MassMailingCampaign.AddSegment";
        private static string nameRemoveSegment = "MassMailingCampaign.RemoveSegment";

        public MassMailingCampaign(MassMailing owner)
        {
            mailingLists = owner;
        }

        public override bool Refresh(Connection connection, IError ierror, Context caller = null)
        {
            Context context = new Context(caller, ref nameRefresh, $"Campaign { Sample.Pointer.KeepNotNull(this.campaignID) }");

            try
            {
                // The owning MassMailing must be current before the campaign loads; if its refresh
                // fails, Refresh stops with false and reads nothing.
                if (!connection.CheckRefresh(ierror, context, mailingLists))
                    return false;

                // A null invocation makes Refresh return false with no further error raised here.
                using (Invocation invocation = Procedures.iServiceMassMailingCampaignsGetByID.Invoke(connection, CompareID.StringID(this), ierror, context))
                {
                    if (invocation == null)
                        return false;

                    // The first result set must hold one row: column 0 is a nullable description
                    // and column 1 a bool flag. A non-bool value in column 1 makes the cast throw,
                    // and the catch below turns that into an error. The name field is not read
                    // here, so it keeps whatever value it had.
                    if (!invocation.Read())
                        return ierror.InternalError(context, "No details returned from database.");

                    description = invocation.GetNullableString(0);
                    isShownMyAccount = (bool)invocation.GetValue(1);

                    // The second result set holds one event per row: the day offset in column 0,
                    // then the message ID and the mailbox ID.
                    if (!invocation.NextResult())
                        return ierror.InternalError(context, "Events list result set not found.");

                    // Events are cleared first, so a second Refresh on the same object replaces
                    // the earlier list.
                    events.Clear();
                    while (invocation.Read())
                    {
                        Event data = new Event();
                        data.dayOffset = (int)invocation.GetValue(0);
                        data.messageID = invocation.GetString(1);
                        data.mailboxID = invocation.GetString(2);
                        events.Add(data);
                    }

                    // The third result set holds one segment ID per row in column 0.
                    if (!invocation.NextResult())
                        return ierror.InternalError(context, "Segment list result set not found.");

                    // The segment set is replaced as well, so segments removed since the last
                    // Refresh drop out.
                    segmentIDs = new Sample.StringSet();
                    while (invocation.Read())
                    {
                        segmentIDs.Add(invocation.GetString(0));
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        /// <summary>
        /// The database steps run in order: update the campaign row, delete all of its events, then
        /// add back each event in array order. If an add fails partway, the database holds only the
        /// events added before it, while the cached fields keep their old values. A null events
        /// array throws inside foreach after the update and clear have already run.
        /// </summary>
        public bool Modify(string name, string description, bool isShownMyAccount, Event[] events, IError ierror, Context caller = null)
        {
            Context context = new Context(caller, ref nameModify);

            try
            {
                // The connection comes from the Context rather than from a parameter, unlike
                // Refresh.
                if (!Procedures.iServiceMassMailingCampaignsModify.NoResult(context.connection, CompareID.StringID(this), name, description, isShownMyAccount, ierror, context))
                    return false;

                if (!Procedures.iServiceMassMailingCampaignEventsClear.NoResult(context.connection, CompareID.StringID(this), ierror, context))
                    return false;

                foreach (Event e in events)
                {
                    if (!Procedures.iServiceMassMailingCampaignEventsAdd.NoResult(context.connection, CompareID.StringID(this), e.dayOffset, CompareID.StringID(e.messageID), CompareID.StringID(e.mailboxID), ierror, context))
                        return false;
                }

                this.name = name;
                this.description = description;
                this.isShownMyAccount = isShownMyAccount;
                // The array is copied into a new list, so later changes to the caller's array do
                // not reach the cache.
                this.events = new List<Event>(events);
                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        /// <summary>
        /// Records the current time with the join. Neither subCount nor any other cached field is
        /// changed.
        /// </summary>
        public bool ContactJoin(Contact contact, IError ierror, Context caller = null)
        {
            Context context = new Context(caller, ref nameContactJoin);

            try
            {
                DateTime now = Time.CurrentTime();
                if (!Procedures.iServiceMassMailingCampaignsStatusJoin.NoResult(context.connection, CompareID.StringID(this), CompareID.StringID(contact), now, ierror, context))
                    return false;

                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        /// <summary>
        /// Only the database row is removed; the cached counts are left as they are.
        /// </summary>
        public bool ContactRemove(Contact contact, IError ierror, Context caller = null)
        {
            Context context = new Context(caller, ref nameContactRemove);

            try
            {
                if (!Procedures.iServiceMassMailingCampaignsStatusRemove.NoResult(context.connection, CompareID.StringID(this), CompareID.StringID(contact), ierror, context))
                    return false;

                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        /// <summary>
        /// The segment is added to the cached set only after the stored procedure succeeds.
        /// </summary>
        public bool AddSegment(string segmentID, IError ierror, Context caller = null)
        {
            Context context = new Context(caller, ref nameAddSegment);

            try
            {
                if (!Procedures.iServiceMassMailingCampaignsSegmentsAdd.NoResult(context.connection, CompareID.StringID(this), CompareID.StringID(segmentID), ierror, context))
                    return false;

                segmentIDs.Add(segmentID);
                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        /// <summary>
        /// The segment leaves the cached set only after the stored procedure succeeds.
        /// </summary>
        public bool RemoveSegment(string segmentID, IError ierror, Context caller = null)
        {
            Context context = new Context(caller, ref nameRemoveSegment);

            try
            {
                if (!Procedures.iServiceMassMailingCampaignsSegmentsRemove.NoResult(context.connection, CompareID.StringID(this), CompareID.StringID(segmentID), ierror, context))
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
        /// Indexes campaigns by campaignID and by name.
        /// </summary>
        public class List : ByIDList<MassMailingCampaign>
        {
            public override string GetID(MassMailingCampaign obj)
            {
                return obj.campaignID;
            }

            public override string GetName(MassMailingCampaign obj)
            {
                return obj.name;
            }
        }

        #region Stored procedure results.

        /// <summary>
        /// With XmlElement on a list, each item is serialized as its own repeated segmentID or item
        /// element, with no wrapping element.
        /// </summary>
        public class MassMailingCampaignGetByIDResult
        {
            public string campaignID;
            public string name;
            public string description;
            public bool shown;

            [XmlElement(IsNullable = false, ElementName = "segmentID")]
            public List<string> segmentIDs = new List<string>();

            [XmlElement(IsNullable = false, ElementName = "item")]
            public List<MassMailingCampaignEvent> events = new List<MassMailingCampaignEvent>();

        }
        /// <summary>
        /// dayOffset is a string here, whereas Event holds it as an int.
        /// </summary>
        public class MassMailingCampaignEvent
        {
            public string dayOffset;
            public string messageID;
            public string mailboxID;
        }

        public class MassMailingCampaignDeleteEffectResult
        {

        }

        #endregion
    }
}
