/*
 * Makes sure a set of named description codes exists for the tenant, as one step in the update
 * list. DoUpdateDescriptionCode is the entry point: it adds a list item, then, depending on the
 * action, uses Detect to decide whether the item stays, marks the step as pending, or calls
 * Execute to create what is missing. Detect and Execute both refresh the tenant's description
 * codes and then look up each name in codesByName, where a null result means the code is absent.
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
    public class DescriptionCode
    {
        static string nameExecute = null;
        static bool Execute(string[] codeNames, Form1.UpdateItem item, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameExecute);
            try
            {
                // The cached codes are refreshed before any lookup. If the refresh fails, nothing
                // is created and false goes back to the caller.
                if (!context.connection.CheckRefresh(false, ierror, context, context.tenant.descriptionCodes))
                {
                    return false;
                }

                for (int i = 0, len = codeNames.Length; i < len; i++)
                {
                    string codeName = codeNames[i];
                    // Only names whose lookup gives null are created. Codes that already exist are
                    // skipped, so running the step again creates nothing new.
                    if (context.tenant.descriptionCodes.codesByName[codeName] == null)
                    {
                        AuditDescriptionCodes.Code code = null;
                        if (!context.tenant.descriptionCodes.Create(codeName, ref code, ierror, context))
                        {
                            // A failed creation ends the loop at once. Codes already created for
                            // earlier names stay in place, and the item is not marked done.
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
        static bool Detect(string[] codeNames, ref bool needUpdate, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameDetect);
            try
            {
                if (!context.connection.CheckRefresh(false, ierror, context, context.tenant.descriptionCodes))
                {
                    return false;
                }

                // Returns at the first missing name. needUpdate is only ever set to true here, so
                // when every name exists it keeps the false value the caller passed in.
                foreach (string codeName in codeNames)
                {
                    if (context.tenant.descriptionCodes.codesByName[codeName] == null)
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


        static string nameDoUpdateDescriptionCode = null;
        public static bool DoUpdateDescriptionCode
        (
           string featureName,
           Form1.UpdateAction action, ref int updateCurrentIndex,
           ref bool haveUpdates, IListBox listBox,
           IError ierror, Context caller,
           params string[] codeNames
        )
        {
            Context context = new Context(caller, ref nameDoUpdateDescriptionCode);
            try
            {
                if (Form1.isQuitting)
                {
                    return false; // quit Thread and let the GUI exit
                }

                // The item is added before the action is examined. In Detect mode it is removed
                // again when no code is missing.
                Form1.UpdateItem item = Form1.AddUpdateItem(1, featureName + ": create description code", System.Drawing.Color.Red, action, ref updateCurrentIndex, listBox);
                if (action == Form1.UpdateAction.Detect)
                {
                    bool needUpdate = false;
                    if (!Detect(codeNames, ref needUpdate, ierror, context))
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
                        haveUpdates = true;
                    }
                }
                else if (action == Form1.UpdateAction.NoDetect)
                {
                    haveUpdates = true;
                }

                // Execute runs only in Do mode, and only when AddUpdateItem returned an item,
                // because Execute marks that item done.
                if (action == Form1.UpdateAction.Do && item != null)
                {
                    haveUpdates = true;

                    if (!Execute(codeNames, item, listBox, ierror, context))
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
