/*
 * Holds a stock response's ID, name, description, HTML body, segment and contact, with a Modify
 * method that saves name, description and body and then updates the tenant's stock-response cache.
 */
using System;
using System.Collections.Generic;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Objects;
using static SolriVan.Shared.iService.Database.Procedures;
using Sample;
using SolriVan;

namespace SolriVan.Shared.iService.Objects
{
public class StockResponse
{
public string					stockResponseID;
public string					name;
public string					description;
public string 					bodyHtml;
public string					segmentID;
public string   					contactID;

public StockResponse()		{}

private static string	nameModify;
/// <summary>
/// The procedure takes name, bodyHtml, description in that order, which is not the order of this
/// method's parameters. Fields are changed only after the database call succeeds. A failed Refresh
/// of the tenant's stock responses then returns false with the fields already updated, and the
/// name-for-ID entry is set only after a successful Refresh.
/// </summary>
public bool				Modify(
                                        string				name,
                                        string				description,
                                        string				bodyHtml,
                                        IError				ierror,
                                        Context				caller)
                                        {
Context context = new Context(caller, ref nameModify);
try
    {
    if (!iServiceStockResponsesModify.NoResult(context.connection, CompareID.StringID(this), name, bodyHtml, description, ierror, context))
        return false;
    this.bodyHtml 	= bodyHtml;
    this.name		= name;
    this.description 	= description;
    if (!context.tenant.stockResponses.Refresh(ierror, context))
        return false;
    context.tenant.stockResponses._responseNameForID[this.stockResponseID] = name;
    return true;
    }
catch (Exception exception)
    {
    return ierror.ExceptionError(context, exception);
    }
}	// end Modify


/// <summary>
/// ID-keyed list of stock responses. Entries are keyed by stockResponseID and named by name.
/// </summary>
public class List : ByIDList<StockResponse>
    {
    public override string	GetID(StockResponse obj)	{ return obj.stockResponseID; }
    public override string	GetName(StockResponse obj)	{ return obj.name; }
    }
}	// end class StockResponse
}	// end namespace SolriVan.Shared.iService.Objects
