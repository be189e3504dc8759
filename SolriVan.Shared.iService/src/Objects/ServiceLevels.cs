/*
 * Keeps an in-memory cache of a tenant's service levels, indexed both by ID and by name, and
 * answers lookups, sorting, creation and reference queries against it. Refresh rebuilds both
 * indexes from the service-level list procedure and reuses the existing ServiceLevel object for
 * any ID it already held, so callers keep valid references across refreshes. Most lookups first
 * pass the cache through context.connection.CheckRefresh, and the ones that read per-level fields
 * also pass the individual ServiceLevel. Creation writes to the database first and touches the
 * indexes only after that succeeds. The nested result classes carry data out for listings and XML
 * output.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Objects;
using static SolriVan.Shared.iService.Database.Procedures;
using Sample;
using SolriVan;

namespace SolriVan.Shared.iService.Objects
{
/// <summary>
/// Both indexes must hold the same objects: every entry in serviceLevelsByID is also reachable by
/// its name in serviceLevelsByName, and Refresh and CreateServiceLevel update the two together.
/// </summary>
public class ServiceLevels: CachedData
{
public Tenant					tenant;
public ServiceLevel.List			serviceLevelsByID	= new ServiceLevel.List();
public StringTable<ServiceLevel>		serviceLevelsByName	= new StringTable<ServiceLevel>();

public ServiceLevels(Tenant owner)	{ tenant = owner; }

private static string		nameRefresh;
public override
                        bool			Refresh(Connection connection, IError ierror, Context caller)
{
// Every public method builds its own Context from the caller's, passing a static per-method name
// field, and reports failures through ierror under that context.
Context context = new Context(caller, ref nameRefresh);

try
    {
    // A null invocation means the procedure call already failed and was reported, so the method
    // returns false before the existing indexes are touched.
    using (Invocation invocation = iServiceServiceLevelsList.Invoke(connection, ierror, context))
        {
        if (invocation == null)
            return false;
        // The previous list is kept only so objects can be looked up by ID and reused. IDs that no
        // longer come back from the database are simply not carried over.
        ServiceLevel.List	oldLevels = serviceLevelsByID;
        serviceLevelsByID = new ServiceLevel.List();
        serviceLevelsByName.Clear();
        while (invocation.Read())
            {
            string		serviceLevelID = invocation.GetString(0);
            string		name = invocation.GetString(1);
            // Reusing the old object keeps any data already loaded on it, such as its properties,
            // and keeps outside references pointing at the live entry. Only the name is
            // overwritten from the row.
            ServiceLevel	serviceLevel = oldLevels.Get(serviceLevelID);
            if (serviceLevel == null)
                {
                serviceLevel = new ServiceLevel(this);
                serviceLevel.serviceLevelID = serviceLevelID;
                }
            serviceLevel.name = name;
            serviceLevelsByID.Add(serviceLevel);
            // If two rows share a name, the later row wins in the name index, while both stay in
            // the ID index.
            serviceLevelsByName[name] = serviceLevel;
            }
        return true;
        }
    }
catch (Exception exception)
    {
    return ierror.ExceptionError(context, exception);
    }
}

/// <summary>
/// Resolves an ID that is expected to exist. A null ID succeeds with a null result. An unknown ID
/// is reported as an internal error built from errorFormat with the ID as its argument, and the
/// method returns whatever ierror returns. Unlike LookForServicelevel, this does not refresh the
/// individual ServiceLevel.
/// </summary>
public bool				
                                        GetServiceLevel(
                                        string				serviceLevelID,
                                        	ref ServiceLevel	serviceLevel,
                                        string				errorFormat,
                                        IError				ierror,
                                        Context				context)
                                        {
if (serviceLevelID == null)
    {
    serviceLevel = null;
    return true;
    }
if (!context.connection.CheckRefresh(ierror, context, this))
    return false;

serviceLevel = serviceLevelsByID.Get(serviceLevelID);
return (serviceLevel != null) ? true : ierror.InternalError(context, errorFormat, serviceLevelID);
}	

private static string		nameLookForServicelevel;
/// <summary>
/// Tolerant lookup: finding nothing still counts as success. An ID that CompareID.EmptyID treats as
/// empty returns true at once and leaves servicelevel as the caller passed it. An unknown ID
/// returns true with servicelevel null. A found level is then passed through CheckRefresh itself so
/// its per-level fields are loaded before the caller uses them.
/// </summary>
public bool				LookForServicelevel(
                                        string				servicelevelID,
                                        ref ServiceLevel	servicelevel,
                                        IError				ierror,
                                        Context				caller)
                                        {
Context context = new Context(caller, ref nameLookForServicelevel, "Service Level " + Pointer.KeepNotNull(servicelevelID));
try
    {
    if (CompareID.EmptyID(servicelevelID))
        return true;
    if (!context.connection.CheckRefresh(ierror, context, this))
        return false;
    servicelevel = serviceLevelsByID.Get(servicelevelID);
    if (servicelevel == null)
        return true;	// returning true, but servicelevel will be null
    if (!context.connection.CheckRefresh(ierror, context, servicelevel))
        return false;
    return true;
    }
catch (Exception exception)
    {
    return ierror.ExceptionError(context, exception);
    }
}	

/// <summary>
/// Orders levels by name, ignoring case, so "gold" and "Gold" compare as equal and their relative
/// order is left to the sort.
/// </summary>
private int				CompareServicelevelName(
                                        ServiceLevel left,
                                        ServiceLevel right)
                                        {
return string.Compare(left.name, right.name, true);
}

private static string		nameServicelevelIDsSorted;
/// <summary>
/// Appends every cached level to the caller's list and then sorts the whole list, including any
/// entries it already held, by case-insensitive name.
/// </summary>
public bool				ServicelevelsSorted(
                                        ref List<ServiceLevel>	servicelevels,
                                        IError			ierror,
                                        Context			caller)
                                        {
Context context = new Context(caller, ref nameServicelevelIDsSorted);
try
    {
    servicelevels = SolriVan.String.NotNull(servicelevels);
    if (!context.connection.CheckRefresh(ierror, context, this))
        return false;
    servicelevels.AddRange(serviceLevelsByID.Values);
    servicelevels.Sort(CompareServicelevelName);
    return true;
    }
catch (Exception exception)
    {
    return ierror.ExceptionError(context, exception);
    }
}

public class ServiceLevelsGetByIDResult
        {
        public string		name;
        public int			minutes;
        public string		intPropertyID;
        public string		intPropertyValue;
        public string		contactPropertyID;
        public string		contactPropertyValue;
        }

private static string		nameCreateServiceLevel;
/// <summary>
/// The duplicate check uses the current name index without a refresh first. The new ID comes back
/// as the single string result of the add procedure, and the new object goes into both indexes only
/// after that call succeeds.
/// </summary>
public bool				CreateServiceLevel(
                                        string				serviceLevelName,
                                        ref ServiceLevel 	serviceLevel,
                                        IError				ierror,
                                        Context				caller)
                                        {
Context context = new Context(caller, ref nameCreateServiceLevel);
try
    {
    if (serviceLevelsByName[serviceLevelName] != null)
        return ierror.InternalError(context, "Can't create a service level with the same name as an existing service level.");

    serviceLevel = new ServiceLevel(this);
    if (!iServiceServiceLevelsAdd.SingleResultString(context.connection, serviceLevelName, ref serviceLevel.serviceLevelID, ierror, context))
        return false;	// Don't bother setting serviceLevel to null in case of error.
                        // The whole Tenant will be discarded in case of error.
    serviceLevel.name = serviceLevelName;
    serviceLevelsByID.Add(serviceLevel);
    serviceLevelsByName[serviceLevelName] = serviceLevel;

    return true;
    }
catch (Exception exception)
    {
    return ierror.ExceptionError(context, exception);
    }
}	// end CreateServiceLevel

private static string		nameThatReference;
/// <summary>
/// Collects the IDs of service levels whose interactionProperty is the same object as property.
/// This is a reference comparison, so it relies on both sides coming from the same cached
/// definitions. Each level is refreshed before its field is read, and the first failed refresh
/// stops the scan, leaving the matches found so far in serviceLevelIDs.
/// </summary>
public bool				ThatReference(
                                        InteractionPropertyDefinition	property,
                                        StringSet			serviceLevelIDs,
                                        IError				ierror,
                                        Context				caller)
                                        {
Context context = new Context(caller, ref nameThatReference);
try
    {
    if (!context.connection.CheckRefresh(ierror, context, this))
        return false;

    foreach (string serviceLevelID in serviceLevelsByID.IDs)
        {
        ServiceLevel	serviceLevel = serviceLevelsByID.Get(serviceLevelID);
        if (!context.connection.CheckRefresh(ierror, context, serviceLevel))
            return false;

        if (serviceLevel.interactionProperty == property)
            serviceLevelIDs.Add(serviceLevelID);
        }

    return true;
    }
catch (Exception exception)
    {
    return ierror.ExceptionError(context, exception);
    }
}	// end ThatReference


private static string		nameThatReferenceContact;
/// <summary>
/// Same scan as the interaction-property overload, but it matches the contactProperty field, again
/// by object reference.
/// </summary>
public bool				ThatReference(
                                        ContactPropertyDefinition	property,
                                        StringSet			serviceLevelIDs,
                                        IError				ierror,
                                        Context				caller)
                                        {
Context context = new Context(caller, ref nameThatReferenceContact);
try
    {
    if (!context.connection.CheckRefresh(ierror, context, this))
        return false;

    foreach (string serviceLevelID in serviceLevelsByID.IDs)
        {
        ServiceLevel	serviceLevel = serviceLevelsByID.Get(serviceLevelID);
        if (!context.connection.CheckRefresh(ierror, context, serviceLevel))
            return false;

        if (serviceLevel.contactProperty == property)
            serviceLevelIDs.Add(serviceLevelID);
        }

    return true;
    }
catch (Exception exception)
    {
    return ierror.ExceptionError(context, exception);
    }
}	// end ThatReference

/// <summary>
/// Holds the topics and segments that go into the XML output for a service-level delete. Each list
/// item is written as a "topic" or "segment" element, and empty lists produce no elements.
/// </summary>
public class ServiceLevelsDeleteEffectResult
    {
    [XmlElement(IsNullable = false, ElementName = "topic")]
    public List<Topics.TopicsList>	topics	 	= new List<Topics.TopicsList>();
    [XmlElement(IsNullable = false, ElementName = "segment")]
    public List<Segments.SegmentsList>	segments	 	= new List<Segments.SegmentsList>();
    }

public class ServiceLevelsList
        {
        public string		serviceLevelID;
        public string		name;

        private static string	nameServiceLevelList;
        /// <summary>
        /// Produces one entry per input ID, in input order, taken from the tenant's service levels
        /// rather than from a particular instance. Unknown IDs still get an entry with a null name,
        /// and repeated IDs give repeated entries.
        /// </summary>
        public static bool		ServiceLevelList(
                                        IEnumerable<string>	IDs,
                                        List<ServiceLevelsList>	result,
                                        IError			ierror,
                                        Context			caller)
                                        {
        Context		context = new Context(caller, ref nameServiceLevelList);
        try
            {
            if (!context.connection.CheckRefresh(ierror, context, context.tenant.serviceLevels))
                return false;

            foreach (string serviceLevelID in IDs)
                {
                ServiceLevelsList	list	= new ServiceLevelsList();
                result.Add(list);

                ServiceLevel	serviceLevel	= context.tenant.serviceLevels.serviceLevelsByID.Get(serviceLevelID);

                list.serviceLevelID	= serviceLevelID;
                list.name		= (serviceLevel != null) ? serviceLevel.name : null;
                }
            return true;
            }
        catch (Exception exception)
            {
            return ierror.ExceptionError(context, exception);
            }
        }
        }
}	// end class ServiceLevels

}
