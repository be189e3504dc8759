/*
 * Makes sure a set of named interaction statuses exists for the tenant. DoUpdateInteractionStatus
 * adds an update-list item and, depending on the action, either checks for missing statuses, flags
 * the step without checking, or creates the missing ones. Detect and Execute both refresh the
 * tenant's statuses first and treat a null from statusByName as a missing status. Failures come
 * back as false, and exceptions go through ierror.
 */
using System;
using System.Web;
using Sample;
using Sample.GUI;
using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService;
using SolriVan.Shared.iService.Objects;
using static SolriVan.Shared.iService.Database.Procedures;
using Invocation = SolriVan.Shared.Database.Invocation;


namespace SolriVan.iService.UpdateApp.Actions
{
    public class InteractionStatus
    {
        /// <summary>
        /// This field is passed by reference to each Context created in Execute, so whatever the
        /// constructor stores in it persists between calls.
        /// </summary>
        static string nameExecute = null;
        static bool Execute(string[] statusNames, Form1.UpdateItem item, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameExecute);
            try
            {
                if (!context.connection.CheckRefresh(false, ierror, context, context.tenant.statuses))
                {
                    return false;
                }

                for (int i = 0, len = statusNames.Length; i < len; i++)
                {
                    string statusName = statusNames[i];
                    // Example: with statusNames {"Open", "Closed"} where only "Open" exists, only
                    // "Closed" is passed to CreateStatus.
                    if (context.tenant.statuses.statusByName[statusName] == null)
                    {
                        Statuses.Status status = null;
                        if (!context.tenant.statuses.CreateStatus(statusName, ref status, ierror, context))
                        {
                            return false;
                        }
                    }
                }

                // Also reached when statusNames is empty. In that case the item is marked done
                // without any status being created.
                item.Complete(listBox, "done");
                return true;
            }
            catch (Exception ex)
            {
                // The value returned by ExceptionError becomes this method's result, so the caller
                // does not see the exception itself.
                return ierror.ExceptionError(context, ex);
            }
        }


        static string nameDetect = null;
        static bool Detect(string[] statusNames, ref bool needUpdate, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameDetect);
            try
            {
                if (!context.connection.CheckRefresh(false, ierror, context, context.tenant.statuses))
                {
                    return false;
                }

                // The scan stops at the first missing status, because a single missing entry is
                // enough to keep the step.
                foreach (string statusName in statusNames)
                {
                    if (context.tenant.statuses.statusByName[statusName] == null)
                    {
                        needUpdate = true;
                        return true;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                return ierror.ExceptionError(context, ex);
            }
        }

        static string nameDoUpdateInteractionStatus = null;
        public static bool DoUpdateInteractionStatus
        (
           string featureName,
           Form1.UpdateAction action, ref int updateCurrentIndex,
           ref bool haveUpdates, IListBox listBox,
           IError ierror, Context caller,
           params string[] statusNames
        )
        {
            Context context = new Context(caller, ref nameDoUpdateInteractionStatus);
            try
            {
                if (Form1.isQuitting)
                {
                    return false; // quit Thread and let the GUI exit
                }

                Form1.UpdateItem item = Form1.AddUpdateItem(1, featureName + ": create interaction status", System.Drawing.Color.Red, action, ref updateCurrentIndex, listBox);
                if (action == Form1.UpdateAction.Detect)
                {
                    bool needUpdate = false;
                    if (!Detect(statusNames, ref needUpdate, ierror, context))
                    {
                        return false;
                    }
                    // When every status already exists, the item is taken off the list and the
                    // step counts as successful without raising haveUpdates.
                    if (!needUpdate)
                    {
                        Form1.RemoveUpdateItem(item, listBox);
                        return true;
                    }
                    else
                    {
                        haveUpdates = true;
                    }
                }
                else if (action == Form1.UpdateAction.NoDetect)
                {
                    // In NoDetect mode the step is reported as pending without consulting the
                    // tenant's statuses.
                    haveUpdates = true;
                }

                // Detect and NoDetect modes never reach creation. Only Do mode with a valid item
                // calls Execute.
                if (action == Form1.UpdateAction.Do && item != null)
                {
                    haveUpdates = true;

                    if (!Execute(statusNames, item, listBox, ierror, context))
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                return ierror.ExceptionError(context, ex);
            }
        }
    }
}
