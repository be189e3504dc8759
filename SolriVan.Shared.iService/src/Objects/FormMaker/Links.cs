/*
 * Rewrites link markers in a mail or interaction document into tracked links. LinkEvaluator loads
 * the links stored for the mailing or interaction and replaces each linkRegex match with a unique
 * placeholder, collecting link names it has not seen before. New viewed and unsub links get
 * default destinations, and new links are saved, or given ID 0 when createLinks is off. Every
 * placeholder is then swapped for a URL built from the website's link format with the link ID,
 * contact ID, value and an MD5 hash. Two passes are needed because new links only have IDs after
 * saving, which happens once every marker has been seen.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using Sample;

namespace SolriVan.Shared.iService.Objects.FormMaker
{
    /*
    ** make links in a document
    */
    public class Links
    {
        //-------------------------------

        static string nameUnsubscribeLinkDefault;
        /// <summary>
        /// Example: list name news gives the destination unsubscribe:news.
        /// </summary>
        static bool UnsubscribeLinkDefault(
            string mailingListName, ref string urlUnsubscribe,
            IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameUnsubscribeLinkDefault);
            try
            {
                urlUnsubscribe = string.Format("unsubscribe:{0}", Pointer.KeepNotNull(mailingListName));
                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        static string nameViewedLinkDefault;
        /// <summary>
        /// The viewed link defaults to the website root URL followed by images/blank.gif. It fails
        /// if the website cannot be loaded.
        /// </summary>
        static bool ViewedLinkDefault(
            string websiteID, ref string urlMailViewed,
            IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameViewedLinkDefault);
            try
            {
                Website newWebsite = null;
                if (!context.tenant.websites.LoadWebsite(websiteID, ref newWebsite, ierror, context))
                    return false;

                urlMailViewed = newWebsite.rootUrl + "images/blank.gif";
                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        //-------------------------------

        static string nameLoadLinks;
        /// <summary>
        /// Appends the stored links for the mailing or interaction, reading ID, name, destination
        /// and salt from columns 0 to 3. With neither a mailing nor an interaction, links are left
        /// as given and true is returned.
        /// </summary>
        static bool LoadLinks(
            Block arguments, Interaction interaction, MassMailingSent mailing,
            ref MassMailingLink.List links,
            IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameLoadLinks);
            try
            {
                if (interaction == null && mailing == null)
                    return true;
                SolriVan.Shared.Database.Connection connection = arguments.GetLocal<SolriVan.Shared.Database.Connection>("connection");
                using (SolriVan.Shared.Database.Invocation invocation =
                    Database.Procedures.iServiceMassMailingLinksGet.Invoke(
                        connection,
                        CompareID.StringID(mailing),
                        CompareID.StringID(interaction),
                        ierror, context))
                {
                    // A null invocation is treated as a failed call.
                    if (invocation == null)
                        return false;
                    while (invocation.Read())
                    {
                        string linkID = invocation.GetString(0);
                        MassMailingLink link = new MassMailingLink();
                        link.linkID = linkID;
                        links.Add(link);
                        link.name = invocation.GetString(1);
                        link.destUrl = invocation.GetString(2);
                        link.salt = invocation.GetString(3);
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        static string nameLinkEvaluator;
        /// <summary>
        /// Replaces markers in html and returns false on any load, save or hash failure. By that
        /// point the markers in html may already have been turned into placeholders.
        /// </summary>
        public static bool LinkEvaluator(
            FormMaker maker, Block arguments,
            ref string html,
            IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameLinkEvaluator);
            try
            {
                Contact customer = arguments.GetLocal<Contact>("customer");
                bool createLinks = arguments.GetLocal<bool>("createLinks");
                Interaction interaction = arguments.GetLocal<Interaction>("linkInteraction");
                MassMailingSent mailing = arguments.GetLocal<MassMailingSent>("linkMailing");
                SolriVan.Shared.Database.Connection connection = arguments.GetLocal<SolriVan.Shared.Database.Connection>("connection");
                string websiteID = arguments.GetLocal<string>("websiteID");
                string subscriptionName = String.NotNull(arguments.GetLocal<string>("subscriptionName"));

                // load links for this message or interaction
                MassMailingLink.List links = new MassMailingLink.List();
                if (!LoadLinks(arguments, interaction, mailing, ref links, ierror, context))
                    return false;

                // If two stored links share a name, the later one replaces the earlier in this
                // table.
                StringTable<MassMailingLink> linkByName = new StringTable<MassMailingLink>();
                foreach (MassMailingLink link in links.Values)
                    linkByName[link.name] = link;

                List<LinkMatch> matches = new List<LinkMatch>();
                List<MassMailingLink> newLinks = new List<MassMailingLink>();
                // Each match is replaced by a fresh GUID and recorded, so the real URL can be put
                // in after new links have IDs.
                html = Sample.Regex.linkRegex.regex.Replace(html,
                    delegate(Match match)
                    {
                        // get link for this name
                        string name = match.Groups["name"].Value;
                        // Any name longer than five characters that starts with unsub shares the
                        // one unsub link, e.g. unsub_news becomes unsub.
                        if (name.Length > 5 && name.StartsWith("unsub"))
                            name = "unsub";
                        // A link's destination is taken from the first non-empty url group seen
                        // for its name; stored links keep the destination they already have.
                        MassMailingLink link = linkByName[name];

                        // create link object if none was found
                        if (link == null)
                        {
                            // An unseen name gets a new link with a random salt. It is registered
                            // at once, so later markers with the same name reuse it.
                            link = new MassMailingLink();
                            link.name = name;
                            link.salt = Magic.GetMagicGuid();
                            linkByName[name] = link;
                            newLinks.Add(link);
                        }

                        // set real destination url
                        if (Compare.Empty(link.destUrl))
                            link.destUrl = match.Groups["url"].Value;

                        // if this is just a link definition, remove this from the document
                        if (match.Groups["def"].Value.Length > 0)
                            return "";

                        // store link for later substitution
                        string guid = Magic.GetMagicGuid();
                        // Definition-only markers returned above and leave nothing behind. Other
                        // markers keep their match, so the value, text, a and img groups can be
                        // read during substitution.
                        matches.Add(new LinkMatch(link, match, guid));
                        return guid;
                    }
                );

                // Only links created in this call are handled here. One still without a
                // destination gets a default only if it is named viewed or unsub; any other is
                // skipped and gets no ID.
                foreach (MassMailingLink link in newLinks.ToArray())
                {
                    if (Compare.Empty(link.destUrl))
                    {
                        if (Compare.Comp(link.name, "viewed"))
                        {
                            if (!ViewedLinkDefault(websiteID, ref link.destUrl, ierror, context))
                                return false;
                        }
                        else if (Compare.Comp(link.name, "unsub"))
                        {
                            if (!UnsubscribeLinkDefault(subscriptionName, ref link.destUrl, ierror, context))
                                return false;
                        }
                        else
                            continue;
                    }

                    // With createLinks off, new links get ID 0 and nothing is written. Otherwise
                    // the add procedure stores name, destination and salt and returns the new ID
                    // into link.linkID.
                    if (!createLinks)
                        link.linkID = "0";
                    else
                    {
                        // save link in database
                        if (!Database.Procedures.iServiceMassMailingLinksAdd.SingleResultString(
                            connection,
                            CompareID.StringID(mailing),
                            CompareID.StringID(interaction),
                            link.name, link.destUrl,
                            link.salt, Magic.GetMagic(),
                            ref link.linkID,
                            ierror, context))
                            return false;
                    }
                }

                // Loaded on the first placeholder and reused for the rest. With no placeholders,
                // the website is never loaded.
                string encodedUrlFormat = null;

                // substitute links
                foreach (LinkMatch linkMatch in matches)
                {
                    ierror.Trace(context, "get url");
                    // determine encoded forward url (only once for performance)
                    if (encodedUrlFormat == null)
                    {
                        Website website = null;
                        if (!context.tenant.websites.LoadWebsite(websiteID, ref website, ierror, context))
                            return false;
                        if (!Websites.GetUrlLink(website, ref encodedUrlFormat, ierror, context))
                            return false;
                    }

                    // If the website has no link format or the link has no destination, the
                    // placeholder is simply deleted. An example is a new link with another name
                    // and no url.
                    if (
                            Compare.Empty(encodedUrlFormat)
                        || Compare.Empty(linkMatch.link.destUrl)
                        )
                    {
                        html = html.Replace(linkMatch.guid, "");
                        continue;
                    }
                    ierror.Trace(context, "get value");

                    // determine value string
                    string value = "";
                    if (linkMatch.match.Groups["value"].Success)
                        value = linkMatch.match.Groups["value"].Value;
                    
                    ierror.Trace(context, "make link hash");
                    // compute validity hash
                    string contactID = customer == null ? "" : String.NotNull(customer.contactID);
                    string linkSalt = linkMatch == null || linkMatch.link == null
                        ? "" : String.NotNull(linkMatch.link.salt);
                    string linkID = linkMatch == null || linkMatch.link == null
                        ? "" : String.NotNull(linkMatch.link.linkID);
                    // The salt appears at both ends. Example: salt s, link 7, contact 42 and value
                    // v give s-7-42-v-s, whose MD5 becomes the hash token.
                    string hashText = string.Format("{0}-{1}-{2}-{3}-{0}",
                        linkSalt, linkID, contactID, value);
                    // do not allow client to chose a different url for a given linkSalt,linkID,contactID,value
                    //  by using the hash below
                    string hash = null;
                    if (!Hash.ComputeMD5(hashText, ref hash, ierror, context))
                        return false;

                    // The $linkID$, $contactID$, $value$ and $hash$ tokens in the format are
                    // replaced in that order.
                    ierror.Trace(context, "final url");
                    // create final link
                    string finalUrl = encodedUrlFormat
                        .Replace("$linkID$", linkID)
                        .Replace("$contactID$", contactID)
                        .Replace("$value$", value)
                        .Replace("$hash$", hash);

                    // In HTML output, an a-group marker becomes an anchor around its text, and an
                    // img-group marker or any viewed link becomes an image with the text as alt.
                    // Anything else, and all plain output, gets the bare URL.
                    if (maker.Encoding == FormMaker.OutputEncoding.Html)
                    {
                        ierror.Trace(context, "final html");
                        // create final html
                        string text = linkMatch.match.Groups["text"].Value;
                        if (linkMatch.match.Groups["a"].Success)
                            html = html.Replace(linkMatch.guid, string.Format(
                                "<a href=\"{0}\">{1}</a>", finalUrl, text
                                ));
                        else if (linkMatch.match.Groups["img"].Success
                                || Compare.Comp(linkMatch.link.name, "viewed"))
                            html = html.Replace(linkMatch.guid, string.Format(
                                "<img src=\"{0}\" alt=\"{1}\" />", finalUrl, text
                                ));
                        else
                            html = html.Replace(linkMatch.guid, finalUrl);
                    }
                    else
                    {
                        html = html.Replace(linkMatch.guid, finalUrl);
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
        /// Pairs a link with its regex match and the placeholder that marks its place in the html
        /// until substitution.
        /// </summary>
        class LinkMatch
        {
            public MassMailingLink link;
            public Match match;
            public string guid;

            public LinkMatch(
                MassMailingLink link, Match match, string guid
                )
            {
                this.link = link;
                this.match = match;
                this.guid = guid;
            }
        }
    }
   
}
