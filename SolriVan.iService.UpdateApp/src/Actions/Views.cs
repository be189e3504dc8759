/*
 * Brings database views in line with lists of view definitions and obsolete view names. Each
 * public entry point adds an item to the update list, then depending on the action either checks
 * whether work is pending, marks work as pending without checking, or applies it. DoUpdateViews
 * and DoUpdateViewsDelete share Detect and Execute, passing null for the list they do not use, so
 * one pair of routines serves both creation and deletion. Detect stops at the first view that
 * needs work, while Execute drops first, then creates, reporting progress on the list item. The
 * ref counters and the haveUpdates flag come from the caller and are only ever raised here.
 */
using System;
using System.Data.SqlClient;

using System.Drawing;


using Sample;
using Sample.GUI;

using StringID = System.Int32;

using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.Database.Build;
using View = SolriVan.Shared.Database.Build.Views.View;

namespace SolriVan.iService.UpdateApp.Actions
{
    /// <summary>
    /// Creates or replaces views, and drops obsolete ones. The two lists are handled independently,
    /// and either may be null.
    /// </summary>
    public class Views
    {
        /***********************************************************************/
        #region DoUpdateTable

        private static string nameExecute = new SolriVan.Shared.Context().Subroutine("Execute");
        /// <summary>
        /// One label per method below; each method passes its own label to the Context it creates.
        /// </summary>
        private static string nameDetect = new SolriVan.Shared.Context().Subroutine("Detect");
        private static string nameDoUpdateViews = new SolriVan.Shared.Context().Subroutine("DoUpdateViews");
        private static string nameDoUpdateViewsDelete = new SolriVan.Shared.Context().Subroutine("DoUpdateViewsDelete");

        /// <summary>
        /// Callers reach this only with a non-null item. It returns false at the first failed drop
        /// or creation, so views handled earlier stay changed and later ones are left as they were,
        /// and Complete is reported only after every view was created.
        /// </summary>
        public static bool Execute(View[] createViews, string[] deleteViewNames, Form1.UpdateItem item, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameExecute);
            try
            {
                // Drops the listed views before any creation, so a name that appears in both lists
                // ends up recreated.
                if (!SolriVan.Shared.Database.Build.Views.DropIfExists(deleteViewNames, ierror, context))
                {
                    return false;
                }
                // KeepNotNull makes nViews 0 when createViews is null, so the loop can index
                // createViews directly.
                for (int iView = 0, nViews = Pointer.KeepNotNull(createViews).Length; iView < nViews; iView++)
                {
                    View view = createViews[iView];
                    // The counter is one-based, so with three views the second one shows as "2 of
                    // 3: " followed by its name.
                    item.Progress(listBox, string.Format("{0} of {1}: {2}", iView + 1, nViews, view.name));
                    if (!view.CreateView(ierror, context))
                    {
                        return false;
                    }
                }
                item.Complete(listBox, "done");
                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        /// <summary>
        /// needUpdate is only ever set to true, never reset, so the caller must start it at false.
        /// Views to create are checked before names to delete, and the scan returns at the first
        /// hit without looking at the rest.
        /// </summary>
        private static bool Detect(View[] createViews, string[] deleteViewNames, ref bool needUpdate, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameDetect);
            try
            {
                // A view to create is pending when it does not exist yet, or when it exists but
                // its stored text no longer matches the definition.
                foreach (SolriVan.Shared.Database.Build.Views.View view in Pointer.KeepNotNull(createViews))
                {
                    bool isExists;
                    if (!SolriVan.Shared.Database.Build.Views.Exists(view.name, out isExists, ierror, context))
                    {
                        return false;
                    }
                    if (!isExists)
                    {
                        needUpdate = true;
                        return true;
                    }
                    string commands;
                    if (!SolriVan.Shared.Database.Build.Views.GetText(view.name, out commands, ierror, context))
                    {
                        return false;
                    }
                    // A view is rebuilt when its stored text differs from the generated CREATE
                    // text, compared case-sensitively. Any change in whitespace or case therefore
                    // counts as a change.
                    string commandNew = view.MakeCreateCommandText();
                    if (!Sample.Compare.StringSensitive(commands, commandNew))
                    {
                        needUpdate = true;
                        return true;
                    }
                }
                // An obsolete name counts as pending only while the view still exists, so once it
                // has been dropped a later Detect reports nothing for it.
                foreach (string viewName in Pointer.KeepNotNull(deleteViewNames))
                {
                    bool isExists;
                    if (!SolriVan.Shared.Database.Build.Views.Exists(viewName, out isExists, ierror, context))
                    {
                        return false;
                    }
                    if (isExists)
                    {
                        needUpdate = true;
                        return true;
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
        /// In Detect, the item added below is removed again when every view already exists with
        /// matching text; otherwise haveUpdates is raised. NoDetect raises haveUpdates without
        /// querying the database. haveUpdates is never set back to false, so it collects results
        /// across many calls. Returns false on quit or error, which callers use to stop the
        /// following steps.
        /// </summary>
        public static bool DoUpdateViews(
            string featureName,
            Form1.UpdateAction action,
            ref int updateCurrentIndex,
            ref bool haveUpdates,
            IListBox listBox,
            IError ierror,
            Context caller,
            params View[] views
        )
        {
            Context context = new Context(caller, ref nameDoUpdateViews);
            try
            {
                if (Form1.isQuitting)
                {
                    return false;
                }
                // The item is added before the action is examined, because Detect needs it to
                // exist and removes it when nothing is pending.
                Form1.UpdateItem item = Form1.AddUpdateItem(1, featureName + ": update views", Color.Red, action, ref updateCurrentIndex, listBox);
                if (action == Form1.UpdateAction.Detect)
                {
                    bool needUpdate = false;
                    if (!Detect(views, null, ref needUpdate, ierror, context))
                    {
                        return false;
                    }
                    if (!needUpdate)
                    {
                        Form1.RemoveUpdateItem(item, listBox);
                        return true;
                    }
                    haveUpdates = true;
                }
                else if (action == Form1.UpdateAction.NoDetect)
                {
                    haveUpdates = true;
                }
                // Only Do runs Execute. A null item skips the work but still returns true, so the
                // caller carries on with its next step.
                if (action == Form1.UpdateAction.Do && item != null)
                {
                    haveUpdates = true;
                    if (!Execute(views, null, item, listBox, ierror, context))
                    {
                        return false;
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
        /// Same pattern as DoUpdateViews, but the names go in as the delete list and null as the
        /// create list, so Detect and Execute only look for views to drop.
        /// </summary>
        public static bool DoUpdateViewsDelete(
            string featureName,
            Form1.UpdateAction action,
            ref int updateCurrentIndex,
            ref bool haveUpdates,
            IListBox listBox,
            IError ierror,
            Context caller,
            params string[] views
        )
        {
            Context context = new Context(caller, ref nameDoUpdateViewsDelete);
            try
            {
                if (Form1.isQuitting)
                {
                    return false;
                }
                // The label ends in "delete views", which keeps it apart from the "update views"
                // item for the same feature.
                Form1.UpdateItem item = Form1.AddUpdateItem(1, featureName + ": delete views", Color.Red, action, ref updateCurrentIndex, listBox);
                if (action == Form1.UpdateAction.Detect)
                {
                    bool needUpdate = false;
                    if (!Detect(null, views, ref needUpdate, ierror, context))
                    {
                        return false;
                    }
                    if (!needUpdate)
                    {
                        Form1.RemoveUpdateItem(item, listBox);
                        return true;
                    }
                    haveUpdates = true;
                }
                else if (action == Form1.UpdateAction.NoDetect)
                {
                    haveUpdates = true;
                }
                if (action == Form1.UpdateAction.Do && item != null)
                {
                    haveUpdates = true;
                    if (!Execute(null, views, item, listBox, ierror, context))
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        #endregion
        /***********************************************************************/
    }



}
