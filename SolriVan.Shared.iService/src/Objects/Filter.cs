/*
 * A mail filter is either a single regular expression matched against chosen parts of an
 * interaction or a group of child filters run in order. RunFilter takes the group path whenever
 * childIDs is non-empty; otherwise it tries each enabled source until one matches, then runs the
 * filter's action with the Match attached to a new block. Filter.Stack records the filters
 * currently running in a block, so a filter reached again through its own children is skipped
 * instead of recursing. Contains searches the child graph with a visited set for the same reason.
 * The Rename, Modify, ModifyAction and SetChildren methods write to the database before changing
 * the in-memory fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Sample;
using static SolriVan.Shared.iService.Database.Procedures;
using System.Text.RegularExpressions;
using Regex = System.Text.RegularExpressions.Regex;
using SolriVan;
using SolriVan.Shared.Database;


namespace SolriVan.Shared.iService.Objects
{
    public class Filter
    {
        public string filterID;
        public string segmentID;
        /// <summary>
        /// RunFilter decides group behaviour from childIDs.Count, not from this flag.
        /// </summary>
        public bool isGroup;
        public string name;
        public string description;
        /// <summary>
        /// When false, a group stops at its first child that matches.
        /// </summary>
        public bool runAllChildren;
        /// <summary>
        /// Compiled case-insensitive and multiline by RunFilter. A pattern that does not compile
        /// counts as no match, not as an error.
        /// </summary>
        public string expression;
        public bool matchSubject;
        public bool matchBody;
        public bool matchTo;
        public bool matchFrom;
        public bool matchContactProperty;
        public bool matchAttachments;
        /// <summary>
        /// The action run when this filter matches. When it is empty, a match is only reported
        /// through foundMatch.
        /// </summary>
        public string actionID;

        /// <summary>
        /// Child filter IDs in evaluation order. SetChildren stores each one's index as its
        /// position.
        /// </summary>
        public System.Collections.Generic.List<string> childIDs = new System.Collections.Generic.List<string>();

        static string nameContains = "iService.Objects.Filter.Contains";
        public bool Contains(Filter child, ref bool hasChild, IError ierror, Context caller)
        {
            // Starts each search with a new visited set.
            return Contains(child, ref hasChild, new HashSet<string>(), ierror, caller);
        }

        /// <summary>
        /// Depth-first search for child anywhere under this filter. A filter that has already been
        /// visited returns true without setting hasChild, so a cycle ends the search. For example,
        /// with A→B→A and a search for C, A and B are visited, the second A returns, and hasChild
        /// stays false.
        /// </summary>
        private bool Contains(Filter child, ref bool hasChild, HashSet<string> visited, IError ierror, Context caller)
        {
            Context fr = new Context(caller, ref nameContains);
            try
            {
                if (!visited.Add(filterID))
                {
                    return true;
                }

                // Direct children are checked before any child is loaded, so a direct hit needs no
                // database load.
                if (childIDs.Contains(child.filterID))
                {
                    hasChild = true;
                    return true;
                }

                foreach (string childIDx in childIDs)
                {
                    Filter child1 = null;
                    if (!fr.tenant.filters.LoadFilter(childIDx, ref child1, ierror, fr))
                    {
                        return false;
                    }
                    if (!child1.Contains(child, ref hasChild, visited, ierror, fr))
                    {
                        return false;
                    }
                    // The first hit ends the search at every level of the recursion.
                    if (hasChild)
                    {
                        return true;
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(fr, e);
            }
        }


        static string nameRename = "iService.Objects.Filter.Rename";
        /// <summary>
        /// The database rename happens first. The owning segment's name table is updated only if
        /// that segment is cached: the old name is mapped to null and the new name to this filter.
        /// </summary>
        public bool Rename(string newName, IError ierror, Context caller)
        {
            Context fr = new Context(caller, ref nameRename);

            if (!iServiceFiltersRename.NoResult(fr.connection, CompareID.StringID(this), newName, ierror, fr))
            {
                return false;
            }

            Segment segment = fr.tenant.segments._segments.Get(segmentID);

            if (segment != null)
            {
                segment._filterIDForName[name] = null;
                segment._filterIDForName[newName] = filterID;
            }

            name = newName;

            return true;
        }

        static string nameModify = "iService.Objects.Filter.Modify";
        /// <summary>
        /// The stored row is updated first, and the fields are copied only on success, so a failed
        /// call leaves this object unchanged. The name, action and children are not affected.
        /// </summary>
        public bool Modify(
                string description,
                string expression,
                bool matchSubject,
                bool matchBody,
                bool matchTo,
                bool matchFrom,
                bool matchContactProperty,
                bool matchAttachments,
                bool runAllChildren,
                IError ierror,
                Context caller
                )
        {
            Context fr = new Context(caller, ref nameModify);
            try
            {
                if (!iServiceFiltersModify.NoResult(
                        fr.connection,
                        CompareID.StringID(this),
                        description,
                        expression,
                        matchSubject,
                        matchBody,
                        matchTo,
                        matchFrom,
                        matchContactProperty,
                        matchAttachments,
                        runAllChildren,
                        ierror,
                        fr))
                {
                    return false;
                }

                this.description = description;
                this.expression = expression;
                this.matchSubject = matchSubject;
                this.matchBody = matchBody;
                this.matchTo = matchTo;
                this.matchFrom = matchFrom;
                this.matchContactProperty = matchContactProperty;
                this.matchAttachments = matchAttachments;
                this.runAllChildren = runAllChildren;

                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(fr, e);
            }
        }

        static string nameModifyAction = "iService.Objects.Filter.ModifyAction";
        /// <summary>
        /// The filter's action is stored first, and then actionID is set from the action's ID.
        /// </summary>
        public bool ModifyAction(
                Action action,
                IError ierror,
                Context caller
                )
        {
            Context fr = new Context(caller, ref nameModifyAction);

            try
            {
                if (!iServiceFiltersSetAction.NoResult(
                        fr.connection,
                        CompareID.StringID(this),
                        CompareID.StringID(action),
                        ierror,
                        fr))
                {
                    return false;
                }

                this.actionID = CompareID.GetID(action);

                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(fr, e);
            }
        }

        static string nameSetChildren = "iService.Objects.Filter.SetChildren";
        /// <summary>
        /// Replaces all children: the existing group rows are removed, the list is cleared, and
        /// each child is added with its index as position. For example, [X, Y] stores X at 0 and Y
        /// at 1. A failure partway leaves the database and childIDs both holding the children added
        /// so far.
        /// </summary>
        public bool SetChildren (List<string> childIDs, IError ierror, Context caller)
        {
            Context fr = new Context (caller, ref nameSetChildren);

            try
            {
                if (!iServiceFiltersGroupsRemove.NoResult (fr.connection, CompareID.StringID (this), ierror, fr))
                {
                    return false;
                }

                this.childIDs.Clear ();

                for (int i = 0; i < childIDs.Count; i++)
                {
                    string childID = childIDs [i];

                    if (!iServiceFiltersGroupsAdd.NoResult (fr.connection, CompareID.StringID (this), CompareID.StringID (childID), i, ierror, fr))
                    {
                        return false;
                    }

                    this.childIDs.Add (childID);
                }

                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError (fr, e);
            }
        }

        static string nameRunFilter = "iService.Objects.Filter.RunFilter";
        public bool RunFilter (Interaction interaction, FormMaker.Block block, string descriptionCode, ref bool foundMatch, IError ierror, Context caller)
        {
            Context fr = new Context (caller, ref nameRunFilter);
            
            try
            {
                Filter.Stack stack = new Filter.Stack (block);

                // A filter that is already running in this block returns success and leaves
                // foundMatch untouched. Without this, a cycle in group children would recurse
                // without end.
                if (stack.AlreadyRunning (this))
                {
                    return true;
                }

                // Disposing the stack removes this filter from the running set, so later runs in
                // the same block are not blocked.
                using (stack)
                {
                    // Children run in order, and the group reports a match if any child matched.
                    // For example, with children [A, B, C] where B matches and runAllChildren is
                    // false, C is not run. The group returns here, so a group's own actionID is
                    // not executed.
                    if (childIDs.Count > 0)
                    {
                        foundMatch = false;

                        using (var context1 = new SubContext (fr, string.Format ("Filter Group {0} ({1})", filterID, name)))
                        {
                            foreach (string childID in this.childIDs)
                            {
                                Filter child = null;
                                
                                if (! fr.tenant.filters.LoadFilter (childID, ref child, ierror, fr))
                                {
                                    return false;
                                }
                                
                                bool found = false;
                                if (!child.RunFilter (interaction, block, descriptionCode, ref found, ierror, fr))
                                {
                                    return false;
                                }
                                
                                if (found)
                                {
                                    foundMatch = true;
                                    if (!runAllChildren)
                                    {
                                        break;
                                    }
                                }
                            }
                        }

                        return true;
                    }

                    using (var context2 = new SubContext (fr, string.Format ("Filter {0} ({1})", filterID, name)))
                    {
                        Regex r = null;
                        try
                        {
                            // Multiline makes ^ and $ match at each line break as well as at the
                            // ends of the text.
                            r = new Regex(expression, RegexOptions.IgnoreCase | RegexOptions.Multiline);
                        }
                        catch (ArgumentException)
                        {
                            // Invalid regular expression
                            foundMatch = false;
                            // The pattern error is absorbed without recording anything in ierror,
                            // and the filter simply does not match.
                            return true;
                        }
                        // m starts null, so the first source is tried. Each later block runs only
                        // while there is still no successful match, giving the order subject,
                        // body, sender, mailbox name, CC, contact properties, attachments. Sources
                        // after the first hit are never read.
                        Match m = null;

                        if (m == null || !m.Success)
                        {
                            if (matchSubject)
                            {
                                string subject = null;
                                if (!interaction.GetSubject(ref subject, ierror, fr))
                                {
                                    return false;
                                }
                                m = r.Match(subject);
                            }
                        }

                        if (m == null || !m.Success)
                        {
                            if (matchBody)
                            {
                                string body = null;
                                if (!interaction.GetBestPlainBody(ref body, ierror, fr))
                                {
                                    return false;
                                }
                                m = r.Match(body);
                            }
                        }

                        if (m == null || !m.Success)
                        {
                            if (matchFrom)
                            {
                                string from = null;
                                if (!interaction.SourceEmail(ref from, ierror, fr))
                                {
                                    return false;
                                }
                                m = r.Match(from);
                            }
                        }

                        if (m == null || !m.Success)
                        {
                            if (matchTo)
                            {
                                string to = null;
                                // The To text is the display name of the Mailbox stored as a local
                                // in the block, not an address taken from the interaction. When
                                // there is no mailbox, the empty string is matched.
                                Mailbox mailbox = block.GetLocal<Mailbox>(null);
                                if (mailbox != null)
                                {
                                    to = mailbox.DisplayName();
                                }
                                m = r.Match(String.NotNull(to));
                            }
                        }

                        if (m == null || !m.Success)
                        {
                            // CC is tried as the second half of matchTo, and only when the
                            // interaction has an email.
                            if (matchTo && interaction.email != null)
                            {
                                m = r.Match(String.NotNull(interaction.email.reCC));
                            }
                        }

                        if (m == null || !m.Success)
                        {
                            if (matchContactProperty)
                            {
                                string propertyValues = null;
                                // Without a customer, propertyValues stays null and the empty
                                // string is matched.
                                if (interaction.Customer != null && !interaction.Customer.properties.GetAllProperties(ref propertyValues, ierror, fr))
                                {
                                    return false;
                                }

                                m = r.Match(String.NotNull(propertyValues));
                            }
                        }

                        if (m == null || !m.Success)
                        {
                            if (matchAttachments)
                            {
                                // Each attachment is refreshed before its data is read, and
                                // attachments with no data are skipped. The bytes are decoded as
                                // UTF-8, falling back to ASCII, and the loop stops at the first
                                // attachment that matches.
                                foreach (InteractionAttachment attachment in interaction.attachmentsByID.Values)
                                {
                                    if (!fr.connection.CheckRefresh(ierror, fr, attachment))
                                    {
                                        return false;
                                    }

                                    byte[] bytes = null;
                                    if (!attachment.TryGetData(ref bytes, ierror, fr))
                                    {
                                        return false;
                                    }

                                    if (bytes != null)
                                    {
                                        string s = null;
                                        try
                                        {
                                            s = System.Text.Encoding.UTF8.GetString(bytes);
                                        }
                                        catch
                                        {
                                            try
                                            {
                                                s = System.Text.Encoding.ASCII.GetString(bytes);
                                            }
                                            catch
                                            {
                                                continue;
                                            }
                                        }
                                        m = r.Match(s);
                                        if (m.Success)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        // The action receives a new block built from the current one, carrying the
                        // Match as a local under a null key. A failure in the action fails the
                        // filter.
                        if (m != null && m.Success)
                        {
                            foundMatch = true;

                            if (CompareID.NotEmpty(actionID))
                            {
                                Action action = null;

                                if (!fr.tenant.actions.LoadAction(actionID, ref action, ierror, fr))
                                {
                                    return false;
                                }

                                FormMaker.Block block2 = new FormMaker.Block (block);
                                block2.SetLocal<Match>(null, m);
                                if (!action.Execute (block2, descriptionCode, ierror, fr))
                                {
                                    return false;
                                }
                            }
                        }
                        else
                        {
                            foundMatch = false;
                        }
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError (fr, e);
            }
        }

        /// <summary>
        /// Tracks which filters are running in a block. Dispose removes only the filter this
        /// instance added; when AlreadyRunning returned true, nothing was added and Dispose does
        /// nothing.
        /// </summary>
        public class Stack : IDisposable
        {
            Sample.Set<Filter> runningFilters;
            Filter filter;

            public Stack (FormMaker.Block block)
            {
                // The set comes from the block under the key "runningFilters". The re-entry check
                // depends on nested RunFilter calls getting the same set back from the block.
                runningFilters = block.MakeValue<Set<Filter>>("runningFilters");
            }
            
            public void Dispose ()
            {
                if (filter != null)
                {
                    runningFilters.Remove(filter);
                }
            }

            public bool AlreadyRunning (Filter filter)
            {
                if (runningFilters.Has(filter))
                {
                    return true;
                }
                runningFilters.Add(filter);
                this.filter = filter;
                return false;
            }
        }

        /// <summary>
        /// A by-ID list of filters, keyed by filterID and named by name.
        /// </summary>
        public class List : ByIDList<Filter>
        {
            public override string GetID (Filter obj)
            {
                return obj.filterID;
            }

            public override string GetName (Filter obj)
            {
                return obj.name;
            }
        }
    }
}
