/*
 * Keeps a per-tenant in-memory cache of mass-mailing lists, criteria, messages, mailings and
 * campaigns keyed by ID, rebuilt by Refresh from a series of stored-procedure results. Refresh
 * reuses existing objects by ID, so an object handed out before a reload is the same instance
 * afterward, and then fills in last-used times and subscriber and unsubscribe counts. Load methods
 * raise an internal error for an unknown ID, while LookFor methods return true with a null result;
 * both pass the cache and then the found item through CheckRefresh. Create and Delete methods call
 * the database first and touch the collections only when that succeeds. Send methods record a send
 * event and register a MassMailingSent in the tenant's shared sent cache, and link clicks are
 * accepted only after an MD5 check over the link parameters.
 */
namespace SolriVan.Shared.iService.Objects
{
    using System;
    using System.Data;
    using System.Collections.Generic;
    using System.Text;

    using SolriVan.Shared.Database;
    using SolriVan.Shared.iService.Database;
    using static SolriVan.Shared.iService.Database.Procedures;
    using Sample;

    /// <summary>
    /// A CachedData whose Refresh override fills five ID-keyed collections plus a name index for
    /// lists; every public method returns a bool and reports problems through the IError it is
    /// given, turning thrown exceptions into ierror.ExceptionError.
    /// </summary>
    public class MassMailing : CachedData
    {
        // Data:

        public Tenant tenant;

        /// <summary>
        /// Each of these static names belongs to exactly one method of this class and is passed by
        /// ref to the Context that method creates; none is assigned anywhere in this class.
        /// </summary>
        private static string nameRefresh;
        private static string nameMassMailingMailing;
        private static string nameLookForMassMailing;
        private static string nameMassMailingMessage;
        private static string nameLookForMassMessage;
        private static string nameMassMailingList;
        private static string nameLookForMassList;
        private static string nameMassMailingCriteria;
        private static string nameLookForMassCriteria;
        private static string nameMassMailingCampaign;
        private static string nameLookForMassCampaign;
        private static string nameRefreshLists;
        private static string nameCreateList;
        private static string nameCreateCriteria;
        private static string nameDeleteList;
        private static string nameDeleteCriteria;
        private static string nameGetSubscribedArticles;
        private static string nameMassMailingSend;
        private static string nameMassMailingSendMailing;
        private static string nameMassMailingSendCampaign;
        private static string nameLoadMailing;
        private static string nameCreateMessage;
        private static string nameDeleteMessage;
        private static string nameCreateMailing;
        private static string nameDeleteMailing;
        private static string nameMassMailingLinkCheck;
        private static string nameMassMailingLinkClick;
        private static string nameCreateCampaign;
        private static string nameDeleteCampaign;

        /// <summary>
        /// Two indexes over the same lists: Refresh swaps listsByID for a new instance but clears
        /// listsByName in place, and CreateList and DeleteList update both. When two lists share a
        /// name, the name index keeps whichever was stored last.
        /// </summary>
        public MassMailingList.List listsByID = new MassMailingList.List();
        public Sample.StringTable<MassMailingList> listsByName = new Sample.StringTable<MassMailingList>();

        /// <summary>
        /// Like listsByID, each ID collection below is replaced by a new instance on every Refresh,
        /// so code that captured an old collection reference keeps seeing the earlier contents
        /// rather than the reloaded ones.
        /// </summary>
        public MassMailingCriteria.List criteriaByID = new MassMailingCriteria.List();

        public MassMailingMessage.List messagesByID = new MassMailingMessage.List();

        public MassMailingMailing.List mailingsByID = new MassMailingMailing.List();

        public MassMailingCampaign.List campaignsByID = new MassMailingCampaign.List();

        // Construction:

        public MassMailing(Tenant owner)
        {
            // Only the owner is stored; every collection stays empty until Refresh runs.
            this.tenant = owner;

            return;
        }

        // Operations:

        public override bool Refresh(Connection connection, IError ierror, Context caller)
        {
            // Refresh uses the connection passed in rather than context.connection, unlike the
            // other methods here.
            Context context = new Context(caller, ref nameRefresh);

            // The steps run in a fixed order and each replaces its collection as it goes, so if a
            // later step fails or throws, collections replaced earlier keep their new contents
            // while later ones keep the previous ones.
            try
            {
                // Get lists.
                using (Invocation invList =
                    iServiceMailingListListsList.Invoke(
                        connection, ierror, context))
                {
                    // A null Invocation ends the refresh with false before listsByID is touched.
                    if (invList == null) return false;

                    // The old collection survives only as a lookup for reuse. For example, if the
                    // cache holds A and B and the query returns B and C, then B is the same object
                    // with updated fields, C is new, and A drops out of the cache.
                    MassMailingList.List oldListsByID = listsByID;
                    listsByID = new MassMailingList.List();
                    // The name index is rebuilt alongside the new ID collection so both describe
                    // the same set of lists.
                    listsByName.Clear();

                    while (invList.Read())
                    {
                        // Columns are read by position: 0 is the ID, 1 the name, 2 a flag. The
                        // direct bool cast requires column 2 to hold a non-null boolean; otherwise
                        // the cast throws and the catch below handles it.
                        string listID = invList.GetString(0);
                        MassMailingList list = oldListsByID.Get(listID);
                        if (list == null)
                        {
                            list = new MassMailingList(this);
                            list.listID = listID;
                        }

                        list.name = invList.GetString(1);
                        list.isShownMyAccount = (bool)invList.GetValue(2);

                        listsByID.Add(list);
                        listsByName[list.name] = list;
                    }
                }

                // Get criteria.
                using (Invocation invCriteria =
                    iServiceMassMailingCriteriaList.Invoke(
                        connection, ierror, context))
                {
                    if (invCriteria == null) return false;

                    // Criteria follow the same reuse-by-ID pattern as lists, with only an ID and a
                    // name per row.
                    MassMailingCriteria.List oldCriteriaByID = criteriaByID;
                    criteriaByID = new MassMailingCriteria.List();

                    while (invCriteria.Read())
                    {
                        string criteriaID = invCriteria.GetString(0);
                        MassMailingCriteria criteria = oldCriteriaByID.Get(criteriaID);
                        if (criteria == null)
                        {
                            criteria = new MassMailingCriteria(this);
                            criteria.criteriaID = criteriaID;
                        }

                        criteria.name = invCriteria.GetString(1);

                        criteriaByID.Add(criteria);
                    }
                }

                // Get messages.
                using (Invocation invMessages =
                    iServiceMassMailingMessagesList.Invoke(
                        connection, ierror, context))
                {
                    if (invMessages == null) return false;

                    // Messages follow the same reuse-by-ID pattern; rows give the ID, the name and
                    // a boolean column.
                    MassMailingMessage.List oldMessagesByID = messagesByID;
                    messagesByID = new MassMailingMessage.List();

                    while (invMessages.Read())
                    {
                        string messageID = invMessages.GetString(0);
                        MassMailingMessage message = oldMessagesByID.Get(messageID);
                        if (message == null)
                        {
                            message = new MassMailingMessage(this);
                            message.messageID = messageID;
                        }

                        messagesByID.Add(message);
                        message.name = invMessages.GetString(1);
                        _ = (bool)invMessages.GetValue(2);
                    }
                }

                // Get mailings.
                using (Invocation invMailings =
                    iServiceMassMailingMailingsList.Invoke(
                        connection, ierror, context))
                {
                    if (invMailings == null) return false;

                    // Mailings follow the same reuse-by-ID pattern with ID and name only; their
                    // list and message IDs are not set here.
                    MassMailingMailing.List oldMailingsByID = mailingsByID;
                    mailingsByID = new MassMailingMailing.List();

                    while (invMailings.Read())
                    {
                        string mailingID = invMailings.GetString(0);
                        MassMailingMailing mailing = oldMailingsByID.Get(mailingID);
                        if (mailing == null)
                        {
                            mailing = new MassMailingMailing(this);
                            mailing.mailingID = mailingID;
                        }

                        mailingsByID.Add(mailing);
                        mailing.name = invMailings.GetString(1);

                    }
                }

                // Get campaigns.
                using (Invocation invCampaigns =
                    iServiceMassMailingCampaignsList.Invoke(
                        connection, ierror, context))
                {
                    if (invCampaigns == null) return false;

                    // Campaigns follow the same pattern and also carry the isShownMyAccount flag
                    // from column 2, like lists.
                    MassMailingCampaign.List oldCampaignsByID = campaignsByID;
                    campaignsByID = new MassMailingCampaign.List();

                    while (invCampaigns.Read())
                    {
                        string campaignID = invCampaigns.GetString(0);
                        MassMailingCampaign campaign = oldCampaignsByID.Get(campaignID);
                        if (campaign == null)
                        {
                            campaign = new MassMailingCampaign(this);
                            campaign.campaignID = campaignID;
                        }

                        campaignsByID.Add(campaign);
                        campaign.name = invCampaigns.GetString(1);
                        campaign.isShownMyAccount = (bool)invCampaigns.GetValue(2);

                    }
                }

                // Get recent usage.
                using (Invocation invRecent =
                    iServiceMassMailingRecent.Invoke(
                        connection, ierror, context))
                {
                    // One call returns three result sets in a fixed order (messages, then
                    // mailings, then lists), each of rows holding an ID and a DateTime. IDs that
                    // are not in the freshly built collections are skipped. Because objects are
                    // reused, an item absent from these results keeps the lastMailing it had
                    // before this refresh.
                    if (invRecent == null) return false;

                    while (invRecent.Read())
                    {
                        string messageID = invRecent.GetString(0);
                        DateTime time = (DateTime)invRecent.GetValue(1);
                        MassMailingMessage message = messagesByID.Get(messageID);
                        if (message != null)
                        {
                            message.lastMailing = time;
                        }
                    }

                    // Get recent usage.
                    if (!invRecent.NextResult())
                    {
                        return ierror.InternalError(context, "No mailing result found.");
                    }

                    while (invRecent.Read())
                    {
                        string mailingID = invRecent.GetString(0);
                        DateTime time = (DateTime)invRecent.GetValue(1);
                        MassMailingMailing mailing = mailingsByID.Get(mailingID);
                        if (mailing != null)
                        {
                            mailing.lastMailing = time;
                        }
                    }

                    // Get recent usage.
                    if (!invRecent.NextResult())
                    {
                        return ierror.InternalError(context, "No list result found.");
                    }

                    while (invRecent.Read())
                    {
                        string listID = invRecent.GetString(0);
                        DateTime time = (DateTime)invRecent.GetValue(1);
                        MassMailingList list = listsByID.Get(listID);
                        if (list != null)
                        {
                            list.lastMailing = time;
                        }
                    }
                }

                // Get the counts.
                using (Invocation invCounts =
                    iServiceMailingListListsCounts.Invoke(
                        connection, ierror, context))
                {
                    // Two result sets, subscriber counts and then unsubscribe counts, share one ID
                    // column in which campaigns carry a "campaign-" prefix and article
                    // subscriptions an "article-" prefix. Campaign rows are matched after
                    // stripping the prefix, article rows are ignored, and everything else is
                    // looked up as a list ID.
                    if (invCounts == null) return false;

                    while (invCounts.Read())
                    {
                        string listID = invCounts.GetString(0);
                        int count = (int)invCounts.GetValue(1);
                        // "campaign-" is 9 characters, so Substring(9) turns "campaign-42" into
                        // the campaign ID "42"; MassMailingLinkClick builds opt-outs with the same
                        // prefix.
                        if (listID.StartsWith("campaign-"))
                        {
                            MassMailingCampaign campaign = campaignsByID.Get(listID.Substring(9));
                            if (campaign != null) campaign.subCount = count;
                        }
                        else if (!listID.StartsWith("article-"))
                        {
                            MassMailingList list = listsByID.Get(listID);
                            if (list != null) list.subCount = count;
                        }
                    }

                    // Get the unsub counts.
                    if (!invCounts.NextResult())
                    {
                        return ierror.InternalError(context, "No unsub result found.");
                    }

                    while (invCounts.Read())
                    {
                        string listID = invCounts.GetString(0);
                        int count = (int)invCounts.GetValue(1);
                        if (listID.StartsWith("campaign-"))
                        {
                            MassMailingCampaign campaign = campaignsByID.Get(listID.Substring(9));
                            if (campaign != null) campaign.unsubCount = count;
                        }
                        else if (!listID.StartsWith("article-"))
                        {
                            MassMailingList list = listsByID.Get(listID);
                            if (list != null) list.unsubCount = count;
                        }
                    }
                }

                // Reached only after all seven result sets have been read successfully.
                return true;
            }
            catch (Exception exception)
            {
                return ierror.ExceptionError(context, exception);
            }
        }

        /// <summary>
        /// Looks up a mailing by ID. The whole cache goes through CheckRefresh first, so the lookup
        /// sees the current collection, and the found mailing goes through CheckRefresh after that.
        /// An unknown ID returns the result of ierror.InternalError, with the ref parameter left
        /// null.
        /// </summary>
        public bool LoadMassMailingMailing(
            string mailingID, ref MassMailingMailing mailing, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameMassMailingMailing);

            try
            {
                if (!context.connection.CheckRefresh(ierror, context, this))
                {
                    return false;
                }

                // Find that Mailing.
                mailing = mailingsByID.Get(mailingID);
                if (mailing == null)
                {
                    return ierror.InternalError(
                        context, "Mass mailing Mailing ID invalid: {0}", mailingID);
                }

                // Make sure our copy is up to date.
                if (!context.connection.CheckRefresh(ierror, context, mailing)) return false;

                return true;
            }
            catch (Exception exception)
            {
                return ierror.ExceptionError(context, exception);
            }
        }

        /// <summary>
        /// Same steps as LoadMassMailingMailing, except that an unknown ID returns true with a null
        /// mailing, so callers must test the result for null instead of relying on an error.
        /// </summary>
        public bool LookForMassMailing(string mailingID, ref MassMailingMailing mailing, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameLookForMassMailing);

            try
            {
                if (!context.connection.CheckRefresh(ierror, context, this))
                {
                    return false;
                }

                mailing = mailingsByID.Get(mailingID);
                if (mailing == null)
                {
                    return true;
                }

                if (!context.connection.CheckRefresh(ierror, context, mailing)) return false;

                return true;
            }
            catch (Exception exception)
            {
                return ierror.ExceptionError(context, exception);
            }
        }

        /// <summary>
        /// Message counterpart of LoadMassMailingMailing: refresh the cache, look up messagesByID,
        /// report an unknown ID as an internal error, then refresh the message itself.
        /// </summary>
        public bool LoadMassMailingMessage(
            string messageID, ref MassMailingMessage message, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameMassMailingMessage);

            try
            {
                if (!context.connection.CheckRefresh(ierror, context, this))
                {
                    return false;
                }

                message = messagesByID.Get(messageID);
                if (message == null)
                {
                    return ierror.InternalError(
                        context, "Mass mailing Message ID invalid: {0}", messageID);
                }

                if (!context.connection.CheckRefresh(ierror, context, message)) return false;

                return true;
            }
            catch (Exception exception)
            {
                return ierror.ExceptionError(context, exception);
            }
        }

        /// <summary>
        /// Message counterpart of LookForMassMailing: a missing ID yields true and a null message.
        /// </summary>
        public bool LookForMassMessage(string messageID, ref MassMailingMessage message, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameLookForMassMessage);

            try
            {
                if (!context.connection.CheckRefresh(ierror, context, this))
                {
                    return false;
                }

                message = messagesByID.Get(messageID);
                if (message == null)
                {
                    return true;
                }

                if (!context.connection.CheckRefresh(ierror, context, message)) return false;

                return true;
            }
            catch (Exception exception)
            {
                return ierror.ExceptionError(context, exception);
            }
        }

        /// <summary>
        /// List counterpart of the Load pattern. It uses listsByID, so lookups are by ID only;
        /// lookups by name go through listsByName directly.
        /// </summary>
        public bool LoadMassMailingList(
            string listID, ref MassMailingList list, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameMassMailingList);

            try
            {
                if (!context.connection.CheckRefresh(ierror, context, this))
                {
                    return false;
                }

                list = listsByID.Get(listID);
                if (list == null)
                {
                    return ierror.InternalError(
                        context, "Mass mailing List ID invalid: {0}", listID);
                }

                if (!context.connection.CheckRefresh(ierror, context, list)) return false;

                return true;
            }
            catch (Exception exception)
            {
                return ierror.ExceptionError(context, exception);
            }
        }

        /// <summary>
        /// List counterpart of the LookFor pattern: a missing ID yields true and a null list.
        /// </summary>
        public bool LookForMassList(string listID, ref MassMailingList list, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameLookForMassList);

            try
            {
                if (!context.connection.CheckRefresh(ierror, context, this))
                {
                    return false;
                }

                list = listsByID.Get(listID);
                if (list == null)
                {
                    return true;
                }

                if (!context.connection.CheckRefresh(ierror, context, list)) return false;

                return true;
            }
            catch (Exception exception)
            {
                return ierror.ExceptionError(context, exception);
            }
        }

        /// <summary>
        /// Criteria counterpart of the Load pattern, reporting an unknown ID as an internal error.
        /// </summary>
        public bool LoadMassMailingCriteria(
            string criteriaID, ref MassMailingCriteria criteria, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameMassMailingCriteria);

            try
            {
                if (!context.connection.CheckRefresh(ierror, context, this))
                {
                    return false;
                }

                criteria = criteriaByID.Get(criteriaID);
                if (criteria == null)
                {
                    return ierror.InternalError(
                        context, "Mass mailing Criteria ID invalid: {0}", criteriaID);
                }

                if (!context.connection.CheckRefresh(ierror, context, criteria)) return false;

                return true;
            }
            catch (Exception exception)
            {
                return ierror.ExceptionError(context, exception);
            }
        }

        /// <summary>
        /// Criteria counterpart of the LookFor pattern: a missing ID yields true and a null
        /// criteria.
        /// </summary>
        public bool LookForMassCriteria(string criteriaID, ref MassMailingCriteria criteria, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameLookForMassCriteria);

            try
            {
                if (!context.connection.CheckRefresh(ierror, context, this))
                {
                    return false;
                }

                criteria = criteriaByID.Get(criteriaID);
                if (criteria == null)
                {
                    return true;
                }

                if (!context.connection.CheckRefresh(ierror, context, criteria)) return false;

                return true;
            }
            catch (Exception exception)
            {
                return ierror.ExceptionError(context, exception);
            }
        }

        /// <summary>
        /// Campaign counterpart of the Load pattern, reporting an unknown ID as an internal error.
        /// </summary>
        public bool LoadMassMailingCampaign(
            string campaignID, ref MassMailingCampaign campaign, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameMassMailingCampaign);

            try
            {
                if (!context.connection.CheckRefresh(ierror, context, this))
                {
                    return false;
                }

                campaign = campaignsByID.Get(campaignID);
                if (campaign == null)
                {
                    return ierror.InternalError(
                        context, "Mass mailing Campaign ID invalid: {0}", campaignID);
                }

                if (!context.connection.CheckRefresh(ierror, context, campaign)) return false;

                return true;
            }
            catch (Exception exception)
            {
                return ierror.ExceptionError(context, exception);
            }
        }

        /// <summary>
        /// Campaign counterpart of the LookFor pattern: a missing ID yields true and a null
        /// campaign.
        /// </summary>
        public bool LookForMassCampaign(string campaignID, ref MassMailingCampaign campaign, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameLookForMassCampaign);

            try
            {
                if (!context.connection.CheckRefresh(ierror, context, this))
                {
                    return false;
                }

                campaign = campaignsByID.Get(campaignID);
                if (campaign == null)
                {
                    return true;
                }

                if (!context.connection.CheckRefresh(ierror, context, campaign)) return false;

                return true;
            }
            catch (Exception exception)
            {
                return ierror.ExceptionError(context, exception);
            }
        }

        /// <summary>
        /// Passes each cached list through CheckRefresh and stops at the first false. The
        /// MassMailing itself is not refreshed first, so the lists visited are whatever listsByID
        /// held when the call started.
        /// </summary>
        public bool RefreshLists(IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameRefreshLists);

            try
            {
                foreach (MassMailingList list in listsByID.Values)
                {
                    if (!context.connection.CheckRefresh(ierror, context, list)) return false;
                }

                return true;
            }
            catch (Exception exception)
            {
                return ierror.ExceptionError(context, exception);
            }
        }

        /// <summary>
        /// Builds the list object before the database call, which fills list.listID through the ref
        /// argument. On failure the caller's ref already points at the new object, which has no
        /// saved ID and is in neither collection.
        /// </summary>
        public bool CreateList(
            string name, ref MassMailingList list, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameCreateList);

            try
            {
                // Create the list.
                list = new MassMailingList(this);
                list.name = name;

                // Look up our ID.
                if (!iServiceMailingListListsAdd.SingleResultString(
                    context.connection, name, Magic.GetMagic(), ref list.listID, ierror, context))
                {
                    return false;
                }

                // Added to both indexes only once the ID is known, so listsByID never holds an
                // entry without one.
                listsByID.Add(list);
                listsByName[name] = list;

                return true;
            }
            catch (Exception exception)
            {
                return ierror.ExceptionError(context, exception);
            }
        }

        /// <summary>
        /// Same order as CreateList: build the object, let the database fill criteria.criteriaID by
        /// ref, then cache it. On failure the new object is returned uncached.
        /// </summary>
        public bool CreateCriteria(
            string name, ref MassMailingCriteria criteria, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameCreateCriteria);

            try
            {
                // Create the criteria object.
                criteria = new MassMailingCriteria(this);
                criteria.name = name;

                // Fetch the criteria ID.
                if (!iServiceMassMailingCriteriaAdd.SingleResultString(
                    context.connection, name, Magic.GetMagic(), ref criteria.criteriaID, ierror, context))
                {
                    return false;
                }

                // Update our cache.
                criteriaByID.Add(criteria);

                return true;
            }
            catch (Exception exception)
            {
                return ierror.ExceptionError(context, exception);
            }
        }

        /// <summary>
        /// Deletes in the database first and updates the cache only when that succeeds. The name
        /// index entry is removed by the list's current name.
        /// </summary>
        public bool DeleteList(MassMailingList list, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameDeleteList);

            try
            {
                if (!iServiceMailingListListsDelete.NoResult(
                    context.connection, CompareID.StringID(list), ierror, context))
                {
                    return false;
                }

                listsByID.Remove(list);
                listsByName.Remove(list.name);

                return true;
            }
            catch (Exception exception)
            {
                return ierror.ExceptionError(context, exception);
            }
        }

        /// <summary>
        /// Database delete first, then removal from criteriaByID only when it succeeds.
        /// </summary>
        public bool DeleteCriteria(MassMailingCriteria criteria, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameDeleteCriteria);

            try
            {
                if (!iServiceMassMailingCriteriaDelete.NoResult(
                    context.connection, CompareID.StringID(criteria), ierror, context))
                {
                    return false;
                }

                criteriaByID.Remove(criteria);

                return true;
            }
            catch (Exception exception)
            {
                return ierror.ExceptionError(context, exception);
            }
        }
        /// <summary>
        /// Appends to the caller's list, without clearing it first, the articles a contact is
        /// subscribed to. The contact's properties, the property definitions and the tenant's
        /// mass-mailing cache are refreshed before the subscription set is read.
        /// </summary>
        public bool GetSubscribedArticles(Contact contact, Interaction.List interactions, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameGetSubscribedArticles);

            try
            {
                if (!context.connection.CheckRefresh(ierror, context, contact.properties)) return false;
                if (!context.connection.CheckRefresh(ierror, context, tenant.contactPropertyDefinitions)) return false;
                if (!context.connection.CheckRefresh(ierror, context, tenant.massMailing)) return false;
                foreach (string prop in contact.properties.GetValueStringSet(tenant.contactPropertyDefinitions.propertySubscriptions).Values)
                {
                    // Only entries with the "article-" prefix count. Substring(8) strips its 8
                    // characters, so "article-17" becomes the interaction ID "17". Other
                    // subscription entries, such as list or campaign ones, are skipped.
                    if (prop.StartsWith("article-"))
                    {
                        string articleID = prop.Substring(8);
                        Interaction article = null;
                        if (!tenant.interactions.LookForInteraction(articleID, ref article, ierror, context)) return false;

                        // An article is kept only if it exists and has a composition with a
                        // findAnswer; missing or incomplete articles are skipped without an error.
                        if (article != null && article.composition != null && article.composition.findAnswer != null)
                        {
                            interactions.Add(article);
                        }
                    }
                }
                return true;
            }
            catch (Exception exception)
            {
                return ierror.ExceptionError(context, exception);
            }
        }

        /// <summary>
        /// Records a send to an article's subscribers. The event is labelled from the topic name
        /// and the article subject; for example, topic "Billing" and subject "New fees" give
        /// "Article Subscribers: Billing -- New fees". The article must have a composition, because
        /// its subject is read before any database call.
        /// </summary>
        public bool MassMailingSend(
            string websiteID, Contact agent, Interaction article, string notificationID, ref MassMailingSent mailing, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameMassMailingSend);

            try
            {
                string topicName = null;
                if (!context.tenant.topics.GetTopicName(article.topicID, ref topicName, ierror, context)) return false;

                string name = string.Format(
                    "Article Subscribers: {0} -- {1}", topicName, article.composition.subject);

                // Record this sent mailing to the database.
                string sendEventID = null;
                // The database assigns the send event ID. Nothing is cached until this call
                // succeeds.
                if (!iServiceMassMailingCreateArticleUpdate.SingleResultString(
                    context.connection,
                    CompareID.StringID(websiteID), CompareID.StringID(agent), CompareID.StringID(article),
                    CompareID.StringID(notificationID), Magic.GetMagic(), name, Time.CurrentTime(), ref sendEventID, ierror, context))
                {
                    return false;
                }

                // Create the mailing Object to track our mailing.
                mailing = new MassMailingSent(this);
                mailing.sendEventID = sendEventID;

                // The same instance is filled in after it is added to the shared cache, so readers
                // of sentByID see the notification, article and agent IDs once this method
                // returns.
                tenant.cache.sentByID.Add(mailing);

                // Track some stuff so we don't have to retrieve the database.
                mailing.notificationID = notificationID;
                mailing.articleID = CompareID.GetID(article);
                mailing.agentID = CompareID.GetID(agent);

                return true;
            }
            catch (Exception exception)
            {
                return ierror.ExceptionError(context, exception);
            }
        }

        /// <summary>
        /// Records a send of a saved mailing. The mailing's list and message must both exist,
        /// because their names are written into the event, and each criteria field is then stored
        /// against the new event ID.
        /// </summary>
        public bool MassMailingSend(
            string websiteID, Contact agent,
            MassMailingMailing massMailing, string criteriaName,
            List<Search.SearchGroup> criteria, ref MassMailingSent mailing, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameMassMailingSendMailing);

            try
            {
                MassMailingList list = null;
                // Load rather than LookFor is used, so a missing list or message turns into an
                // internal error before anything is written.
                if (!context.tenant.massMailing.LoadMassMailingList(
                    massMailing.listID, ref list, ierror, context))
                {
                    return false;
                }

                MassMailingMessage message = null;
                if (!context.tenant.massMailing.LoadMassMailingMessage(
                    massMailing.messageID, ref message, ierror, context))
                {
                    return false;
                }

                // Record this sent mailing to the database.
                string sendEventID = null;
                if (!iServiceMassMailingCreateMailing.SingleResultString(
                    context.connection,
                    CompareID.StringID(websiteID), CompareID.StringID(agent), CompareID.StringID(massMailing),
                    Magic.GetMagic(), CompareID.StringID(massMailing.listID), list.name, message.name, criteriaName, Time.CurrentTime(), ref sendEventID, ierror, context))
                {
                    return false;
                }

                // Create the mailing Object to track our mailing.
                mailing = new MassMailingSent(this);
                mailing.sendEventID = sendEventID;

                tenant.cache.sentByID.Add(mailing);

                // Track some stuff so we don't have to retrieve the database.
                mailing.agentID = CompareID.GetID(agent);
                mailing.massMailingID = CompareID.GetID(massMailing);

                // Each field row carries its group index i and its field index j. For example, two
                // groups with three fields and one field produce rows (0,0), (0,1), (0,2) and
                // (1,0). If any insert fails, the event is already recorded and the
                // MassMailingSent is already cached.
                for (int i = 0, n = criteria.Count; i < n; i++)
                {
                    Search.SearchGroup group = criteria[i];

                    for (int j = 0, m = group.fields.Count; j < m; j++)
                    {
                        Search.SearchParameterField field = group.fields[j];

                        if (!iServiceMassMailingCriteriaFieldAdd.NoResult(
                            context.connection,
                            null,
                            CompareID.StringID(sendEventID),
                            field.where.ToString(), field.fieldID, field.searchString, i, j, ierror, context))
                        {
                            return false;
                        }
                    }
                }

                return true;
            }
            catch (Exception exception)
            {
                return ierror.ExceptionError(context, exception);
            }
        }

        /// <summary>
        /// Records a send for one event of a campaign. eventIndex must lie within campaign.events;
        /// otherwise the indexer throws and the catch reports it.
        /// </summary>
        public bool MassMailingSend(
            string websiteID,
            MassMailingCampaign campaign, int eventIndex, ref MassMailingSent mailing, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameMassMailingSendCampaign);

            try
            {
                // Get the event.
                MassMailingCampaign.Event ev = campaign.events[eventIndex];

                // Update our MassMailings.
                if (!context.connection.CheckRefresh(
                    ierror, context, context.tenant.massMailing))
                {
                    return false;
                }

                // Find the message.
                MassMailingMessage message = context.tenant.massMailing.messagesByID.Get(ev.messageID);
                if (!context.connection.CheckRefresh(ierror, context, message)) return false;

                // Record this sent mailing to the database.
                string sendEventID = null;
                if (!iServiceMassMailingCreateCampaign.SingleResultString(
                    context.connection,
                    CompareID.StringID(websiteID),
                    CompareID.StringID(ev.messageID), CompareID.StringID(ev.mailboxID), CompareID.StringID(campaign), message.name,
                    campaign.name + " [Day " + campaign.events[eventIndex].dayOffset.ToString() + "]",
                    Magic.GetMagic(), Time.CurrentTime(), ref sendEventID, ierror, context))
                {
                    return false;
                }

                // Create the mailing Object to track our mailing.
                mailing = new MassMailingSent(this);
                mailing.sendEventID = sendEventID;
                tenant.cache.sentByID.Add(mailing);

                // Track some stuff so we don't have to retrieve the database.
                mailing.campaignID = campaign.campaignID;
                mailing.mailboxID = ev.mailboxID;
                mailing.messageID = ev.messageID;

                return true;
            }
            catch (Exception exception)
            {
                return ierror.ExceptionError(context, exception);
            }
        }

        /// <summary>
        /// Finds a sent mailing, checking the shared cache first and the database second. An ID
        /// that fails IntStringID.Validate, or that has no database row, yields true with a null
        /// result. A database hit creates a MassMailingSent holding only its ID, caches it, and
        /// then passes it through CheckRefresh like a cache hit.
        /// </summary>
        public bool LoadSentMailing(string mailingID, ref MassMailingSent mailing, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameLoadMailing);

            try
            {
                mailing = tenant.cache.sentByID.Get(mailingID);
                if (mailing != null)
                {
                    if (!context.connection.CheckRefresh(ierror, context, mailing)) return false;
                    return true;
                }

                if (!IntStringID.Validate(mailingID)) return true;

                using (Invocation inv =
                    iServiceMassMailingGet.Invoke(
                        context.connection, CompareID.StringID(mailingID), ierror, context))
                {
                    if (inv == null) return false;

                    // Only the existence of a row is used here; its columns are not read.
                    if (!inv.Read()) return true;

                    mailing = new MassMailingSent(this);
                    mailing.sendEventID = mailingID;
                    tenant.cache.sentByID.Add(mailing);
                }

                if (!context.connection.CheckRefresh(ierror, context, mailing)) return false;

                return true;
            }
            catch (Exception exception)
            {
                return ierror.ExceptionError(context, exception);
            }
        }

        /// <summary>
        /// Same create order as the other Create methods: build, let the database fill
        /// message.messageID by ref, then cache on success.
        /// </summary>
        public bool CreateMessage(
            string name, ref MassMailingMessage message, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameCreateMessage);

            try
            {
                // Create the message.
                message = new MassMailingMessage(this);
                message.name = name;

                // Look up our ID.
                if (!iServiceMassMailingMessagesAdd.SingleResultString(
                    context.connection, name, "", "", Magic.GetMagic(), ref message.messageID, ierror, context))
                {
                    return false;
                }

                messagesByID.Add(message);

                return true;
            }
            catch (Exception exception)
            {
                return ierror.ExceptionError(context, exception);
            }
        }

        /// <summary>
        /// Database delete first, then removal from messagesByID only on success.
        /// </summary>
        public bool DeleteMessage(MassMailingMessage message, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameDeleteMessage);

            try
            {
                if (!iServiceMassMailingMessagesDelete.NoResult(
                    context.connection, CompareID.StringID(message), ierror, context))
                {
                    return false;
                }

                messagesByID.Remove(message);

                return true;
            }
            catch (Exception exception)
            {
                return ierror.ExceptionError(context, exception);
            }
        }

        /// <summary>
        /// Creates a mailing with only a name; its list and message IDs are not set here, and the
        /// mailing is cached only once the database returns its ID.
        /// </summary>
        public bool CreateMailing(
            string name, ref MassMailingMailing mailing, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameCreateMailing);

            try
            {
                // Create the Mailing.
                mailing = new MassMailingMailing(this);
                mailing.name = name;

                // Look up our ID.
                if (!iServiceMassMailingMailingsAdd.SingleResultString(
                    context.connection, name, Magic.GetMagic(), ref mailing.mailingID, ierror, context))
                {
                    return false;
                }

                mailingsByID.Add(mailing);

                return true;
            }
            catch (Exception exception)
            {
                return ierror.ExceptionError(context, exception);
            }
        }

        /// <summary>
        /// Database delete first, then removal from mailingsByID only on success.
        /// </summary>
        public bool DeleteMailing(MassMailingMailing mailing, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameDeleteMailing);

            try
            {
                if (!iServiceMassMailingMailingsDelete.NoResult(
                    context.connection, CompareID.StringID(mailing), ierror, context))
                {
                    return false;
                }

                mailingsByID.Remove(mailing);

                return true;
            }
            catch (Exception exception)
            {
                return ierror.ExceptionError(context, exception);
            }
        }

        /// <summary>
        /// Checks that a tracked link and its parameters match the hash carried with it, and
        /// returns the link's mailing ID, name and redirect target. Invalid input is reported
        /// through ierror.UserError; MassMailingLinkClick tests HaveUserError after a true result,
        /// so a rejected link need not return false.
        /// </summary>
        public bool MassMailingLinkCheck(
            string linkID,
            string contactID, string value,
            string hash,
            ref string mailingID, ref string name, ref string redirectUrl,
            IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameMassMailingLinkCheck);

            try
            {
                linkID = Sample.Pointer.KeepNotNull(linkID);
                contactID = Sample.Pointer.TrimOrNull(contactID);
                value = Sample.Pointer.TrimOrNull(value);

                if (!IntStringID.Validate(linkID))
                {
                    return ierror.UserError(context, "Invalid linkID.");
                }

                // contactID is optional; only a non-null value has to pass IntStringID.Validate.
                if (contactID != null && !IntStringID.Validate(contactID))
                {
                    return ierror.UserError(context, "Invalid contactID");
                }

                using (Invocation inv =
                    iServiceMassMailingLinksFind.Invoke(context.connection, CompareID.StringID(linkID), ierror, context))
                {
                    if (inv == null) return false;

                    if (!inv.Read())
                    {
                        return ierror.UserError(
                            context, "Invalid link.");
                    }

                    // Row columns: 0 is the nullable mailing ID, 2 the link name, 3 the redirect
                    // target and 4 the URL that is hashed. mailingID and name are set before the
                    // hash check, so they hold the link's values even when the hash is rejected.
                    mailingID = inv.GetNullableString(0);
                    inv.GetNullableString(1);

                    name = inv.GetString(2);
                    string redirect = inv.GetString(3);
                    string url = inv.GetString(4);

                    // Verify the hash with the parameters we were given.
                    string baseString = string.Format(
                        "{0}-{1}-{2}-{3}-{0}", url, linkID, contactID, Sample.Pointer.KeepNotNull(value));

                    string correctHash = null;
                    if (!Hash.ComputeMD5(baseString, ref correctHash, ierror, context))
                        return false;

                    if (!Compare.Comp(correctHash, hash))
                    {
                        return ierror.UserError(context, "Invalid link.");
                    }

                    // redirectUrl is assigned only after the hash matches, so a rejected link
                    // leaves the caller's value unchanged.
                    redirectUrl = redirect;
                }

                return true;
            }
            catch (Exception exception)
            {
                return ierror.ExceptionError(context, exception);
            }
        }

        /// <summary>
        /// Handles a click: verifies the link, records the click, then applies link-specific
        /// behaviour. A link named "unsub" removes a subscription or adds an opt-out; a link
        /// matching MassMailingLink.nameMyAccount asks the caller to pass the link parameters on to
        /// the redirect.
        /// </summary>
        public bool MassMailingLinkClick(
            string linkID,
            string contactID, string value,
            string hash,
            ref string redirectUrl, ref bool redirectLinkParams,
            IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameMassMailingLinkClick);

            try
            {
                linkID = Sample.Pointer.KeepNotNull(linkID);
                contactID = Sample.Pointer.TrimOrNull(contactID);
                value = Sample.Pointer.TrimOrNull(value);

                string mailingID = null;
                string name = null;
                if (!MassMailingLinkCheck(linkID, contactID, value, hash, ref mailingID, ref name, ref redirectUrl,
                        ierror, context))
                {
                    return false;
                }

                // A user error from the check ends the call with true before the click is
                // recorded, so rejected links leave no click row.
                if (ierror.HaveUserError()) return true;

                if (!iServiceMassMailingClicksAdd.NoResult(
                    context.connection,
                    CompareID.StringID(linkID),
                    CompareID.StringID(contactID), value, Time.CurrentTime(), ierror, context))
                {
                    return false;
                }

                // The sent record decides what an unsubscribe means, checked in a fixed order: an
                // article subscription is removed first; otherwise the mailing list is opted out;
                // otherwise the campaign is opted out. If none of the three IDs is set, the click
                // is recorded and nothing else changes.
                if (Compare.Comp(name, "unsub"))
                {
                    MassMailingSent sent = null;
                    if (!LoadSentMailing(mailingID, ref sent, ierror, context)) return false;
                    if (!context.connection.CheckRefresh(ierror, context, sent)) return false;

                    Contact contact = null;
                    if (!tenant.contacts.LookForContact(contactID, ref contact, ierror, context))
                        return false;

                    if (CompareID.NotEmpty(sent.articleID))
                    {
                        if(!contact.RemoveSubscription(sent.articleID, contact, ierror, context)) return false;
                    }
                    else if (CompareID.NotEmpty(sent.mailingListID))
                    {
                        if (!contact.AddOptOut(sent.mailingListID, contact, ierror, context)) return false;
                    }
                    else if (sent.campaignID != null)
                    {
                        // The "campaign-" prefix matches the IDs that Refresh strips when it reads
                        // subscriber and unsubscribe counts.
                        if (!contact.AddOptOut("campaign-" + sent.campaignID, contact, ierror, context)) return false;
                    }
                }
                else if (Compare.Comp(name, MassMailingLink.nameMyAccount))
                {
                    redirectLinkParams = true;
                }

                return true;
            }
            catch (Exception exception)
            {
                return ierror.ExceptionError(context, exception);
            }
        }

        /// <summary>
        /// Same create order as the others: build, let the database fill campaign.campaignID by
        /// ref, then add to campaignsByID on success. No events are set here.
        /// </summary>
        public bool CreateCampaign(
            string name, ref MassMailingCampaign campaign, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameCreateCampaign);

            try
            {
                // Create the Campaign.
                campaign = new MassMailingCampaign(this);
                campaign.name = name;

                // Look up our ID.
                if (!iServiceMassMailingCampaignsAdd.SingleResultString(
                    context.connection, name, Magic.GetMagic(), ref campaign.campaignID, ierror, context))
                {
                    return false;
                }

                campaignsByID.Add(campaign);

                return true;
            }
            catch (Exception exception)
            {
                return ierror.ExceptionError(context, exception);
            }
        }

        /// <summary>
        /// Database delete first, then removal from campaignsByID only on success.
        /// </summary>
        public bool DeleteCampaign(MassMailingCampaign campaign, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameDeleteCampaign);

            try
            {
                if (!iServiceMassMailingCampaignsDelete.NoResult(
                    context.connection, CompareID.StringID(campaign), ierror, context))
                {
                    return false;
                }

                campaignsByID.Remove(campaign);

                return true;
            }
            catch (Exception exception)
            {
                return ierror.ExceptionError(context, exception);
            }
        }

    }
}
