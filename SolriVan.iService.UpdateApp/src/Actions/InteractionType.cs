/*
 * Makes sure a set of named interaction types exists for the tenant. DoUpdateInteractionType
 * places an item on the update list, and the action then decides whether Detect checks for missing
 * types, the step is simply flagged, or Execute creates the missing types. Both helpers refresh
 * the tenant's interaction types before looking up names in typesByName, where null marks a
 * missing type. Each method signals failure with false and hands exceptions to ierror.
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
    public class InteractionType
    {
        static string nameExecute = null;
        static bool Execute(string[] typeNames, Form1.UpdateItem item, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameExecute);
            try
            {
                // Lookups below rely on this refresh. If it fails, the method returns false before
                // touching any type.
                if (!context.connection.CheckRefresh(false, ierror, context, context.tenant.interactionTypes))
                {
                    return false;
                }

                for (int i = 0, len = typeNames.Length; i < len; i++)
                {
                    string typeName = typeNames[i];
                    // Existing types are left alone, so only names with no entry in typesByName
                    // are created.
                    if (context.tenant.interactionTypes.typesByName[typeName] == null)
                    {
                        InteractionTypes.Type type = null;
                        if (!context.tenant.interactionTypes.Create(typeName, ref type, ierror, context))
                        {
                            // Stops at the first failed creation. Types made for earlier names are
                            // not undone, and the item stays incomplete.
                            return false;
                        }
                    }
                }

                item.Complete(listBox, "done");
                return true;
            }
            catch (Exception ex)
            {
                return ierror.ExceptionError(context, ex);
            }
        }


        static string nameDetect = null;
        static bool Detect(string[] typeNames, ref bool needUpdate, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameDetect);
            try
            {
                if (!context.connection.CheckRefresh(false, ierror, context, context.tenant.interactionTypes))
                {
                    return false;
                }

                foreach (string typeName in typeNames)
                {
                    // One missing type is enough to keep the step, so the scan returns immediately
                    // and the remaining names are not checked.
                    if (context.tenant.interactionTypes.typesByName[typeName] == null)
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

        static string nameDoUpdateInteractionType = null;
        public static bool DoUpdateInteractionType
        (
           string featureName,
           Form1.UpdateAction action, ref int updateCurrentIndex,
           ref bool haveUpdates, IListBox listBox,
           IError ierror, Context caller,
           params string[] typeNames
        )
        {
            Context context = new Context(caller, ref nameDoUpdateInteractionType);
            try
            {
                if (Form1.isQuitting)
                {
                    return false; // quit Thread and let the GUI exit
                }

                // Added for every action. Detect mode removes it again when all types already
                // exist.
                Form1.UpdateItem item = Form1.AddUpdateItem(1, featureName + ": create interaction type", System.Drawing.Color.Red, action, ref updateCurrentIndex, listBox);
                if (action == Form1.UpdateAction.Detect)
                {
                    bool needUpdate = false;
                    if (!Detect(typeNames, ref needUpdate, ierror, context))
                    {
                        return false;
                    }
                    if (!needUpdate)
                    {
                        Form1.RemoveUpdateItem(item, listBox);
                        return true;
                    }
                    else
                    {
                        // Example: for typeNames {"Call", "Email"} where "Email" is missing,
                        // Detect sets needUpdate, the item stays and haveUpdates becomes true.
                        haveUpdates = true;
                    }
                }
                else if (action == Form1.UpdateAction.NoDetect)
                {
                    haveUpdates = true;
                }

                // Creation happens only in Do mode, and only when an item was returned, because
                // Execute completes it.
                if (action == Form1.UpdateAction.Do && item != null)
                {
                    haveUpdates = true;

                    if (!Execute(typeNames, item, listBox, ierror, context))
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
