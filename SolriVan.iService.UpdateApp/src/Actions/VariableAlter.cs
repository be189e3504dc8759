/*
 * Finds text that matches a set of regex patterns in the Forms, AutoResponses, Websites,
 * StockResponses and MassMailingMessages tables and replaces it using each pattern's evaluator.
 * DoUpdateVariables is the entry point: it adds one update item and then, depending on the action,
 * calls Detect, only flags the item, or calls Execute. Detect streams rows and stops at the first
 * row where any pattern matches. Execute loads each table into the private holder classes at the
 * bottom of the file, applies the variables in array order, and writes back only the rows that
 * changed. Each method passes its own static name field by ref to Context, and a false return from
 * any step passes straight up to the caller.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Web;
using Sample;
using Sample.GUI;
using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService;
using SolriVan.Shared.iService.Objects;
using static SolriVan.Shared.iService.Database.Procedures;
using Invocation = SolriVan.Shared.Database.Invocation;
using Regex = System.Text.RegularExpressions.Regex;

namespace SolriVan.iService.UpdateApp.Actions
{
    /// <summary>
    /// Rewrites template variables in every form, auto-response, website, stock response and mass
    /// mailing message. Each Variable is a regex plus the evaluator that produces its replacement.
    /// </summary>
    public class VariableAlter
    {
        /// <summary>
        /// The pattern is always applied case-insensitively, both when testing and when replacing.
        /// </summary>
        public class Variable
        {
            /// <summary>
            /// This is a regex, not literal text, so characters such as brackets, dots and braces
            /// keep their regex meaning unless they are escaped.
            /// </summary>
            public string pattern;
            /// <summary>
            /// Runs once for each match, and the string it returns replaces the matched text.
            /// </summary>
            public MatchEvaluator replaceFunc;
            public Variable(string pattern, MatchEvaluator replaceFunc)
            {
                this.pattern = pattern;
                this.replaceFunc = replaceFunc;
            }
        }

        /// <summary>
        /// Holds the name that Context stores for Execute. It is shared by every call, because the
        /// field is static and is passed by ref on each call.
        /// </summary>
        static string nameExecute = null;
        /// <summary>
        /// Works through the tables in a fixed order: Forms, AutoResponses, Websites,
        /// StockResponses, MassMailingMessages. For each table it reads every row, rewrites the
        /// rows in memory, and then writes back the changed ones before it moves on to the next
        /// table.
        /// </summary>
        static bool Execute(Variable[] variables, Form1.UpdateItem item, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameExecute);
            try
            {
                // All rows are read into memory before any are modified, so the reader is closed
                // before the modify procedures run on the same connection.
                List<Form> forms = new List<Form>();
                // Description, body and successRedirectUrl are read as nullable and are written
                // back exactly as read. Only the body is ever tested or rewritten.
                using (Invocation invocation = context.connection.Execute("SELECT ID, name, description, body, isRegistration, isFullPage, successRedirectUrl FROM Forms", false, ierror, context))
                {
                    while (invocation.Read())
                    {
                        // The two flag columns are unboxed straight to bool. A database null there
                        // would throw, the catch below would handle it, and no table after Forms
                        // would be processed.
                        forms.Add(new Form() { ID = invocation.GetString(0), name = invocation.GetString(1), description = invocation.GetNullableString(2), body = invocation.GetNullableString(3), isRegistration = (bool)invocation.GetValue(4), isFullPage = (bool)invocation.GetValue(5), successRedirectUrl = invocation.GetNullableString(6) });
                    }
                }
                foreach (Form form in forms)
                {
                    bool isUpdate = false;
                    // The progress line is written for every form, including forms that match no
                    // pattern.
                    item.Progress(listBox, string.Format("Checking form ID: {0}", form.ID));
                    foreach (Variable variable in variables)
                    {
                        // Each variable runs on the output of the one before it, so the order of
                        // the array matters when one replacement could match a later pattern.
                        if (form.body != null && Regex.IsMatch(form.body, variable.pattern, RegexOptions.IgnoreCase))
                        {
                            // With IgnoreCase, case is ignored when matching. For example, a
                            // pattern for "[ticket]" whose evaluator returns "[case]" turns "See
                            // [TICKET]" into "See [case]".
                            form.body = Regex.Replace(form.body, variable.pattern, variable.replaceFunc, RegexOptions.IgnoreCase);
                            isUpdate = true;
                        }
                    }
                    if (isUpdate)
                    {
                        // Only changed forms are written back. A failure returns at once, leaving
                        // earlier rows already updated.
                        if (!iServiceFormsModify.NoResult(context.connection, CompareID.StringID(form.ID), form.name, form.description, form.body, form.isRegistration, form.isFullPage, form.successRedirectUrl, null, null, ierror, context))
                        {
                            return false;
                        }
                    }
                }
                // This holds every auto response row for the whole table, so memory use grows with
                // the row count.
                List<AutoResponse> autoResponses = new List<AutoResponse>();
                using (Invocation invocation = context.connection.Execute("SELECT ID, subject, bodyHtml, description, noReply FROM AutoResponses", false, ierror, context))
                {
                    // bodyHtml is coerced to non-null because it is passed to Regex.IsMatch.
                    // Subject and description are read with GetString.
                    while (invocation.Read())
                    {
                        // The constructor takes subject before bodyHtml and description after it,
                        // which differs from the column order.
                        autoResponses.Add(new AutoResponse(invocation.GetString(0), invocation.GetString(1), String.NotNull(invocation.GetNullableString(2)), invocation.GetString(3), (bool)invocation.GetValue(4)));
                    }
                }
                foreach (AutoResponse autoResponse in autoResponses)
                {
                    bool isUpdate = false;
                    item.Progress(listBox, string.Format("Checking auto response ID: {0}", autoResponse.ID));
                    foreach (Variable variable in variables)
                    {
                        // A match in either field rewrites both fields, so the subject and the
                        // body stay in step.
                        if (Regex.IsMatch(autoResponse.bodyHtml, variable.pattern, RegexOptions.IgnoreCase)
                        || Regex.IsMatch(autoResponse.subject, variable.pattern, RegexOptions.IgnoreCase))
                        {
                            // Regex.Replace returns the input unchanged when nothing matches, so
                            // rewriting the field that had no match leaves it as it was.
                            autoResponse.bodyHtml = Regex.Replace(autoResponse.bodyHtml, variable.pattern, variable.replaceFunc, RegexOptions.IgnoreCase);
                            autoResponse.subject = Regex.Replace(autoResponse.subject, variable.pattern, variable.replaceFunc, RegexOptions.IgnoreCase);
                            isUpdate = true;
                        }
                    }
                    if (isUpdate)
                    {
                        // The description and noReply values are sent back exactly as read. A
                        // bodyHtml that was null in the table is written in its coerced non-null
                        // form.
                        if (!iServiceAutoResponsesModify.NoResult(context.connection, CompareID.StringID(autoResponse.ID), autoResponse.description, autoResponse.subject, autoResponse.bodyHtml, autoResponse.noReply, ierror, context))
                        {
                            return false;
                        }
                    }
                };

                // Only urlForwardExternal and urlFindAnswerArticle are rewritten. Name, style, the
                // password reset IDs, alsoUseDefaultCSS and spamPolicyUrl are read only so that
                // the modify procedure gets the whole row back.
                List<Website> websites = new List<Website>();
                using (Invocation invocation = context.connection.Execute("SELECT ID, name, style, passwordResetMailboxID, passwordResetAutoResponseID, alsoUseDefaultCSS, urlForwardExternal, urlFindAnswerArticle, spamPolicyUrl FROM Websites", false, ierror, context))
                {
                    while (invocation.Read())
                    {
                        // The URL columns are coerced from null to a non-null value, because
                        // Regex.IsMatch throws on a null input.
                        websites.Add(new Website() { ID = invocation.GetString(0), name = invocation.GetString(1), style = invocation.GetNullableString(2), passwordResetMailboxID = invocation.GetNullableString(3), passwordResetAutoResponseID = invocation.GetNullableString(4), alsoUseDefaultCSS = (bool)invocation.GetValue(5), urlForwardExternal = String.NotNull(invocation.GetNullableString(6)), urlFindAnswerArticle = String.NotNull(invocation.GetNullableString(7)), spamPolicyUrl = invocation.GetNullableString(8) });
                    }
                }
                // Within this loop, each variable tests and rewrites the URLs as left by the
                // variable before it.
                foreach (Website website in websites)
                {
                    bool isUpdate = false;
                    item.Progress(listBox, string.Format("Checking website ID: {0}", website.ID));
                    foreach (Variable variable in variables)
                    {
                        // A match in either URL rewrites both URLs.
                        if (Regex.IsMatch(website.urlFindAnswerArticle, variable.pattern, RegexOptions.IgnoreCase)
                        || Regex.IsMatch(website.urlForwardExternal, variable.pattern, RegexOptions.IgnoreCase))
                        {
                            // If a URL was null in the table and the row changes, the coerced
                            // value is stored in its place.
                            website.urlFindAnswerArticle = Regex.Replace(website.urlFindAnswerArticle, variable.pattern, variable.replaceFunc, RegexOptions.IgnoreCase);
                            website.urlForwardExternal = Regex.Replace(website.urlForwardExternal, variable.pattern, variable.replaceFunc, RegexOptions.IgnoreCase);
                            isUpdate = true;
                        }
                    }
                    if (isUpdate)
                    {
                        // The ID columns are passed back through CompareID.StringID, in the same
                        // form as the other IDs.
                        if (!iServiceWebsitesModify.NoResult(context.connection, CompareID.StringID(website.ID), website.name, website.style, website.alsoUseDefaultCSS, CompareID.StringID(website.passwordResetMailboxID), CompareID.StringID(website.passwordResetAutoResponseID), website.urlForwardExternal, website.urlFindAnswerArticle, website.spamPolicyUrl, ierror, context))
                        {
                            return false;
                        }
                    }
                }

                // Keyed by ID, so a repeated ID read from the table would keep only the last body.
                Sample.StringTable<string> bodies = new Sample.StringTable<string>();
                // Only the body column is read, because stock responses are written back through a
                // procedure that sets the body alone.
                using (Invocation invocation = context.connection.Execute("SELECT ID, bodyHtml FROM StockResponses", false, ierror, context))
                {
                    while (invocation.Read())
                    {
                        string ID = invocation.GetString(0);
                        string bodyHtml = invocation.GetString(1);
                        bodies[ID] = bodyHtml;
                    }
                }
                // The loop only reads from bodies and never changes it. The working copy lives in
                // newBodyHtml.
                foreach (string ID in bodies.Keys)
                {
                    bool isUpdate = false;
                    // This starts as the stored body, and each variable that matched the original
                    // body replaces text in it.
                    string newBodyHtml = bodies[ID];
                    item.Progress(listBox, string.Format("Checking stock response ID: {0}", ID));
                    foreach (Variable variable in variables)
                    {
                        // The test runs against the original body while replacements build up in
                        // newBodyHtml. A pattern that only an earlier replacement creates
                        // therefore will not fire.
                        if (Regex.IsMatch(bodies[ID], variable.pattern, RegexOptions.IgnoreCase))
                        {
                            // In the other tables the test sees earlier replacements. Here every
                            // test is made against the stored text.
                            newBodyHtml = Regex.Replace(newBodyHtml, variable.pattern, variable.replaceFunc, RegexOptions.IgnoreCase);
                            isUpdate = true;
                        }
                    }
                    if (isUpdate)
                    {
                        // Only the ID and the new body are sent. Other stock response columns are
                        // not touched.
                        if (!iServiceStockResponsesSetBody.NoResult(context.connection, CompareID.StringID(ID), newBodyHtml, ierror, context))
                        {
                            return false;
                        }
                    }
                }
                 
                // The subject, body and bodyHtml are rewritten. Name, description, isSecure,
                // addRefNum and topicID are read only so that the modify call can pass them back
                // unchanged.
                List<MassMailingMessage> massMailingMessages = new List<MassMailingMessage>();
                using (Invocation invocation = context.connection.Execute("SELECT ID, name, description, isSecure, subject, addRefNum, body, bodyHtml, topicID FROM MassMailingMessages", false, ierror, context))
                {
                    while (invocation.Read())
                    {
                        // Only bodyHtml is coerced to non-null. The subject and plain body come
                        // from GetString and go to Regex.IsMatch as read.
                        massMailingMessages.Add(new MassMailingMessage() { ID = invocation.GetString(0), name = invocation.GetString(1), description = invocation.GetNullableString(2), isSecure = (bool)invocation.GetValue(3), subject = invocation.GetString(4), addRefNum = (bool)invocation.GetValue(5), body = invocation.GetString(6), bodyHtml = String.NotNull(invocation.GetNullableString(7)), topicID = invocation.GetNullableString(8) });
                    }
                }
                foreach (MassMailingMessage massMailingMessage in massMailingMessages)
                {
                    bool isUpdate = false;
                    item.Progress(listBox, string.Format("Checking mass mailing message ID: {0}", massMailingMessage.ID));
                    foreach (Variable variable in variables)
                    {
                        // A match in the plain body, the HTML body or the subject rewrites all
                        // three.
                        if (Regex.IsMatch(massMailingMessage.body, variable.pattern, RegexOptions.IgnoreCase)
                         || Regex.IsMatch(massMailingMessage.bodyHtml, variable.pattern, RegexOptions.IgnoreCase)
                         || Regex.IsMatch(massMailingMessage.subject, variable.pattern, RegexOptions.IgnoreCase))
                        {
                            // All three fields are rewritten whenever any one of them matched.
                            // Fields with no match come back unchanged from Replace.
                            massMailingMessage.bodyHtml = Regex.Replace(massMailingMessage.bodyHtml, variable.pattern, variable.replaceFunc, RegexOptions.IgnoreCase);
                            massMailingMessage.body = Regex.Replace(massMailingMessage.body, variable.pattern, variable.replaceFunc, RegexOptions.IgnoreCase);
                            massMailingMessage.subject = Regex.Replace(massMailingMessage.subject, variable.pattern, variable.replaceFunc, RegexOptions.IgnoreCase);
                            isUpdate = true;
                        }
                    }
                    if (isUpdate)
                    {
                        // topicID goes through CompareID.StringID in the same way as the row ID.
                        if (!iServiceMassMailingMessagesModify.NoResult(context.connection, CompareID.StringID(massMailingMessage.ID), massMailingMessage.name, massMailingMessage.description, massMailingMessage.isSecure, massMailingMessage.subject, massMailingMessage.addRefNum, massMailingMessage.body, massMailingMessage.bodyHtml, CompareID.StringID(massMailingMessage.topicID), ierror, context))
                        {
                            return false;
                        }
                    }
                }
                // The item is marked done only after all five tables have been processed without
                // failure.
                item.Complete(listBox, "done");
                return true;
            }
            catch (Exception ex)
            {
                // An exception in any table ends the run. Rows already written, from this table or
                // an earlier one, stay changed, and the item is never marked done.
                return ierror.ExceptionError(context, ex);
            }
        }


        /// <summary>
        /// Holds the Context name for Detect, in the same way nameExecute does for Execute.
        /// </summary>
        static private string nameDetect = null;
        /// <summary>
        /// Scans the same tables in a different order and reports the first match, naming the
        /// pattern in the progress text. It only ever sets needUpdate to true.
        /// </summary>
        static bool Detect(Variable[] variables, Form1.UpdateItem item, IListBox listBox, ref bool needUpdate, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameDetect);
            try
            {
                // Unlike Execute, Detect reads rows through the open invocation and matches them
                // as they arrive, with no list in memory. Returning from inside the using block
                // still disposes the invocation.
                using (Invocation invocation = context.connection.Execute("SELECT ID, subject, bodyHtml FROM AutoResponses", false, ierror, context))
                {
                    while (invocation.Read())
                    {
                        string responseID = invocation.GetString(0);
                        string subject = invocation.GetString(1);
                        string bodyHtml = invocation.GetString(2);

                        // A progress line is written for every row checked, so the item shows how
                        // far the scan has got.
                        item.Progress(listBox, string.Format("Checking auto response ID: {0}", responseID));
                        foreach (Variable variable in variables)
                        {
                            // The variables are tested in array order, and the first one that
                            // matches ends the scan. Patterns after it are not tried on this row
                            // or any later row.
                            if (Regex.IsMatch(bodyHtml, variable.pattern, RegexOptions.IgnoreCase)
                             || Regex.IsMatch(subject, variable.pattern, RegexOptions.IgnoreCase))
                            {
                                needUpdate = true;
                                // The found message names the matching pattern string, so the list
                                // shows which variable caused the update.
                                item.Progress(listBox, string.Format("Found auto response ID: {0}: {1}", responseID, variable.pattern));
                                return true;
                            }
                        }
                    }
                }
                // The URL columns are read in a different order from Execute. The result does not
                // depend on it, because either URL matching is enough.
                using (Invocation invocation = context.connection.Execute("SELECT ID, urlForwardExternal, urlFindAnswerArticle FROM Websites", false, ierror, context))
                {
                    while (invocation.Read())
                    {
                        string websiteID = invocation.GetString(0);
                        // Nulls are coerced here too so that IsMatch does not throw.
                        string urlForwardExternal = String.NotNull(invocation.GetNullableString(1));
                        string urlFindAnswerArticle = String.NotNull(invocation.GetNullableString(2));
                        item.Progress(listBox, string.Format("Checking website ID: {0}", websiteID));
                        foreach (Variable variable in variables)
                        {
                            if (Regex.IsMatch(urlForwardExternal, variable.pattern, RegexOptions.IgnoreCase)
                            || Regex.IsMatch(urlFindAnswerArticle, variable.pattern, RegexOptions.IgnoreCase))
                            {
                                needUpdate = true;
                                item.Progress(listBox, string.Format("Found website ID: {0}: {1}", websiteID, variable.pattern));
                                return true;
                            }
                        }
                    }
                }
                // Only the stock response body is tested, as in Execute.
                using (Invocation invocation = context.connection.Execute("SELECT ID, bodyHtml FROM StockResponses", false, ierror, context))
                {
                    while (invocation.Read())
                    {
                        string stockResponseId = invocation.GetString(0);
                        string bodyHtml = invocation.GetString(1);

                        item.Progress(listBox, string.Format("Checking stock response ID: {0}", stockResponseId));
                        foreach (Variable variable in variables)
                        {
                            if (Regex.IsMatch(bodyHtml, variable.pattern, RegexOptions.IgnoreCase))
                            {
                                needUpdate = true;
                                item.Progress(listBox, string.Format("Found stock response ID: {0}: {1}", stockResponseId, variable.pattern));
                                return true;
                            }
                        }
                    }
                }
                // The subject, plain body and HTML body are tested, which are the same three
                // fields Execute rewrites.
                using (Invocation invocation = context.connection.Execute("SELECT ID, subject, body, bodyHtml FROM MassMailingMessages", false, ierror, context))
                {
                    while (invocation.Read())
                    {
                        string mailingID = invocation.GetString(0);
                        string subject = invocation.GetString(1);
                        string templateBody = invocation.GetString(2);
                        string templateBodyHtml = invocation.GetString(3);
                        item.Progress(listBox, string.Format("Checking mass mailing message ID: {0}", mailingID));
                        foreach (Variable variable in variables)
                        {
                            // A match in the subject alone is enough to report an update for this
                            // row.
                            if (Regex.IsMatch(subject, variable.pattern, RegexOptions.IgnoreCase)
                            || Regex.IsMatch(templateBody, variable.pattern, RegexOptions.IgnoreCase)
                            || Regex.IsMatch(templateBodyHtml, variable.pattern, RegexOptions.IgnoreCase))
                            {
                                needUpdate = true;
                                item.Progress(listBox, string.Format("Found mass mailing message ID: {0}: {1}", mailingID, variable.pattern));
                                return true;
                            }
                        }
                    }
                }
                // Forms are checked last here but first in Execute. The order does not change the
                // outcome, because any single match is enough.
                using (Invocation invocation = context.connection.Execute("SELECT ID, body FROM Forms", false, ierror, context))
                {
                    while (invocation.Read())
                    {
                        string formId = invocation.GetString(0);
                        string body = invocation.GetString(1);

                        item.Progress(listBox, string.Format("Checking form ID: {0}", formId));

                        foreach (Variable variable in variables)
                        {
                            if (Regex.IsMatch(body, variable.pattern, RegexOptions.IgnoreCase))
                            {
                                needUpdate = true;
                                item.Progress(listBox, string.Format("Found form ID: {0}: {1}", formId, variable.pattern));
                                return true;
                            }
                        }
                    }
                }
                // Reached only when no row in any table matched, which leaves needUpdate at the
                // value the caller passed in.
                return true;
            }
            catch (Exception ex)
            {
                // An exception during the scan is handed to ierror, and its return value becomes
                // the result of Detect.
                return ierror.ExceptionError(context, ex);
            }
        }

        /// <summary>
        /// Holds the Context name for DoUpdateVariables.
        /// </summary>
        static string nameDoUpdateVariables = null;
        /// <summary>
        /// Detect lists the item only if some text matches a pattern. NoDetect always lists it. Do
        /// rewrites all matching text. A false return stops the worker thread.
        /// </summary>
        public static bool DoUpdateVariables
        (
           string featureName,
           Form1.UpdateAction action, ref int updateCurrentIndex,
           ref bool haveUpdates, IListBox listBox,
           IError ierror, Context caller,
           params Variable[] variables
        )
        {
            // The incoming Context is passed on to Detect and Execute, so their contexts are
            // created from this one.
            Context context = new Context(caller, ref nameDoUpdateVariables);
            try
            {
                // The quit flag is checked only on entry, so it does not stop a Detect or Execute
                // that is already running.
                if (Form1.isQuitting)
                {
                    return false; // quit Thread and let the GUI exit
                }

                // The item is added before Detect because Detect reports its progress through it.
                Form1.UpdateItem item = Form1.AddUpdateItem(1, featureName + ": update variables", System.Drawing.Color.Red, action, ref updateCurrentIndex, listBox);
                // Detect mode scans the tables without writing anything.
                if (action == Form1.UpdateAction.Detect)
                {
                    bool needUpdate = false;
                    // A false return here means the scan failed, not that there was nothing to
                    // change.
                    if (!Detect(variables, item, listBox, ref needUpdate, ierror, context))
                    {
                        return false;
                    }
                    // When no text matched, the item added above is removed, so the list shows
                    // only pending work.
                    if (!needUpdate)
                    {
                        Form1.RemoveUpdateItem(item, listBox);
                        return true;
                    }
                    else
                    {
                        // haveUpdates is only ever set to true, so it can gather results across
                        // several update steps.
                        haveUpdates = true;
                    }
                }
                else if (action == Form1.UpdateAction.NoDetect)
                {
                    // In NoDetect mode the item stays listed and is counted as an update without
                    // any table being scanned.
                    haveUpdates = true;
                }

                // With a null item the rewrite is skipped and true is still returned.
                if (action == Form1.UpdateAction.Do && item != null)
                {
                    // Do mode runs Execute directly and does not call Detect first, so it reads
                    // all five tables even if nothing matches.
                    haveUpdates = true;
                    // A failure stops the worker. Any rows Execute wrote before the failure stay
                    // changed.
                    if (!Execute(variables, item, listBox, ierror, context))
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // Exceptions from adding the item or from the mode checks end up here, outside the
                // Detect and Execute handlers.
                return ierror.ExceptionError(context, ex);
            }
        }

        /// <summary>
        /// The constructor takes subject and bodyHtml before description, so callers must pass
        /// arguments in that order and not in field order.
        /// </summary>
        private class AutoResponse
        {
            public string ID;
            public string description;
            public string subject;
            public string bodyHtml;
            public bool noReply;
            public AutoResponse(string ID, string subject, string bodyHtml, string description, bool noReply)
            {
                this.ID = ID;
                this.description = description;
                this.subject = subject;
                this.bodyHtml = bodyHtml;
                this.noReply = noReply;
            }
        }

        /// <summary>
        /// Holds one row read from the MassMailingMessages table. Its fields match the columns
        /// selected in Execute and the arguments of the modify call.
        /// </summary>
        private class MassMailingMessage
        {
            public string ID;
            public string name;
            public string description;
            public bool isSecure;
            public string subject;
            public bool addRefNum;
            public string body;
            public string bodyHtml;
            public string topicID;
        }

        /// <summary>
        /// Holds one row read from the Websites table. Only the two URL fields are changed by the
        /// rewrite, and the others are carried through to the modify call.
        /// </summary>
        private class Website
        {
            public string ID;
            public string name;
            public string style;
            public bool alsoUseDefaultCSS;
            public string passwordResetMailboxID;
            public string passwordResetAutoResponseID;
            public string urlForwardExternal;
            public string urlFindAnswerArticle;
            public string spamPolicyUrl;
        }

        /// <summary>
        /// Holds one row read from the Forms table. This nested Form class is what the name Form
        /// means inside VariableAlter.
        /// </summary>
        private class Form
        {
            public string ID;
            public string name;
            public string description;
            public string body;
            public bool isRegistration;
            public bool isFullPage;
            public string successRedirectUrl;
        }
    }
}
