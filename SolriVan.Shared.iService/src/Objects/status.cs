/*
 * Caches the tenant's statuses from the database in two indexes, one by ID and one by name, and
 * after each refresh looks up the built-in statuses by their fixed names and stores them in the
 * named fields. Refresh rebuilds both indexes from the result rows. It reuses an existing Status
 * object whenever the ID is unchanged. CreateStatus writes the new status to the database first
 * and adds it to both indexes only when that succeeds. The built-in fields are reassigned only by
 * Refresh, so a status created later does not fill one of them.
 */
using System;
using System.Collections.Generic;
using SolriVan.Shared.Database;
using static SolriVan.Shared.iService.Database.Procedures;
using Sample;

namespace SolriVan.Shared.iService.Objects
{
public class Statuses : CachedData
{
public Tenant				tenant;
public Status				statusUnassigned;
public Status				statusQueued;
public Status				statusIgnored;
public Status				statusPending;
public Status				statusResolved;
public Status				statusUnsent;
public Status				statusPrivateNote;
public Status				statusPublicNote;
public Status				statusSentWaitingReply;
public Status				statusSent;
public Status				statusChatWaiting;
public Status				statusChatInProgress;
/// <summary>
/// The ID list and the name table hold the same Status objects. Both are rebuilt together in
/// Refresh and updated together in CreateStatus.
/// </summary>
public Status.List			statusByID		= new Status.List ();
public StringTable<Status>		statusByName		= new StringTable<Status>();
public static readonly string		nameUnassigned		= "Unassigned";
public static readonly string		nameQueued			= "Queued";
public static readonly string		nameIgnored			= "Ignored";
public static readonly string		nameResolved		= "Resolved";
public static readonly string		namePending			= "Pending";
public static readonly string		nameResolvedArchived	= "ResolvedArchived";
public static readonly string		nameChatWaiting			= "ChatWaiting";
public static readonly string		nameChatInProgres	= "ChatInProgress";
public static readonly string		nameUnsent			= "Unsent";
public static readonly string		namePrivateNote		= "PrivateNote";
public static readonly string		namePublicNote		= "PublicNote";
public static readonly string		nameSent			= "Sent";
public static readonly string		nameSentWaitingReply	= "SentWaitingReply";
public static readonly string		nameSentArchived	= "SentArchived";

public Statuses(Tenant owner) { tenant	= owner; }

private static string	nameRefresh;
/// <summary>
/// The usual refresh path checks strictly, so it fails whenever any required built-in status is
/// missing.
/// </summary>
public override bool	Refresh(
                                Connection	connection,
                                IError		ierror,
                                Context		caller)
                            { return Refresh(connection, true, ierror, caller); }
/// <summary>
/// With strictChecking false, a refresh can succeed even when some built-in statuses are missing,
/// leaving their fields null.
/// </summary>
public override bool	Refresh(
                                Connection	connection,
                                bool		strictChecking,
                                IError		ierror,
                                Context		caller)
                        {
Context context = new Context(caller, ref nameRefresh);
try
    {
    using (Invocation invocation = iServiceStatusGet.Invoke(connection, ierror, context))
        {
        if (invocation == null)
            return false;

        // The previous list is kept only as a source of objects to reuse. A status no longer
        // returned by the database drops out of both indexes, although callers may still hold its
        // object.
        Status.List	oldList		= statusByID;
        statusByID = new Status.List();
        statusByName.Clear();
        while (invocation.Read())
            {
            string		statusID	= invocation.GetString(0);
            string		name	= invocation.GetString(1);
            // Status objects are reused by ID, so held references survive a refresh and pick up
            // renames.
            Status		status	= oldList.Get(statusID);
            if (status == null)
                {
                status = new Status();
                status.statusID = statusID;
                }
            status.name = name;
            statusByID.Add(status);
            // If two rows share a name, the last row read wins in the name table. The built-in
            // lookups below then see only that row.
            statusByName[name] = status;
            }

        // The built-in statuses are found by their fixed names, so renaming one in the database
        // breaks the lookup.
        statusUnassigned      = statusByName[nameUnassigned];
        // Each field is reassigned on every refresh. With strictChecking false, a field that was
        // set before becomes null if its name is no longer in the database.
        statusQueued          = statusByName[nameQueued];
        statusChatWaiting     = statusByName[nameChatWaiting];
        statusChatInProgress      = statusByName[nameChatInProgres];
        statusIgnored         = statusByName[nameIgnored];
        statusPending         = statusByName[namePending];
        statusResolved        = statusByName[nameResolved];
        statusUnsent          = statusByName[nameUnsent];
        statusPrivateNote     = statusByName[namePrivateNote];
        statusPublicNote      = statusByName[namePublicNote];
        statusSentWaitingReply      = statusByName[nameSentWaitingReply];
        statusSent            = statusByName[nameSent];
        // The archived names are not required here; only these twelve statuses must exist.
        if (strictChecking && (  statusUnassigned == null || statusQueued == null
                              || statusChatWaiting == null || statusChatInProgress == null || statusIgnored == null
                              || statusResolved == null || statusUnsent == null
                              || statusPrivateNote == null || statusPublicNote == null
                              || statusSentWaitingReply == null || statusSent == null
                              || statusPending == null))
                return ierror.InternalError(context, "Failed to find one of the hard-coded statuses.");
        // With strictChecking false the refresh reports success even if every built-in field is
        // null, so callers using that path must check the fields themselves.
        return true;
        }
    }
catch (Exception exception)
    {
    return ierror.ExceptionError(context, exception);
    }
}	// end Refresh

private static string	nameCreateStatus;
/// <summary>
/// On success the new status is cached under its database-assigned ID and its name. For example,
/// asking for "Queued" while the cache already holds it fails before any database call.
/// </summary>
public bool			CreateStatus(
                                        string		statusName,
                                        ref Status	status,
                                        IError		ierror,
                                        Context		caller)
                                        {
Context context = new Context(caller, ref nameCreateStatus);
try
    {
    // Duplicate names are checked against the cache only.
    if (statusByName[statusName] != null)
        return ierror.InternalError(context, "Can't create a status with the same name as an existing status.");

    status		= new Status();
    // The ID returned by the add procedure is written straight into the new object's statusID. The
    // indexes are only touched after this succeeds.
    if (!iServiceStatusAdd.SingleResultString(context.connection, statusName, ref status.statusID, ierror, context))
        return false;	// Don't bother setting status to null in case of error.
                        // The whole Tenant will be discarded in case of error.
    status.name		= statusName;
    statusByID.Add(status);
    statusByName[statusName] = status;

    return true;
    }
catch (Exception exception)
    {
    return ierror.ExceptionError(context, exception);
    }
}	// end CreateStatus

/// <summary>
/// Holds just an ID and a name. Its List indexes statuses by statusID, which is why Refresh can
/// look up earlier objects with oldList.Get(statusID).
/// </summary>
public class Status
        {
        public string			statusID;
        public string			name;

        public class List : ByIDList<Status>
            {
            public override string	GetID(Status obj)	{ return obj.statusID; }
            public override string	GetName(Status obj)	{ return obj.name; }
            }
        }	// end class Status
}	// end class Statuses
}
