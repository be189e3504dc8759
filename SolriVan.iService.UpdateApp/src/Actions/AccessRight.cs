/*
 * Creates named system access rights for the current tenant when they are missing, and grants each
 * newly created right to the contact types listed for it. DoUpdateAccessRight is the entry point
 * and picks the path by update action. Detect decides whether the list item is needed at all, and
 * Execute applies the change. Both first refresh the tenant's cached access rights through the
 * connection, then look names up in rightsByName. Every method reports failure by returning false,
 * and exceptions become a return value through ierror.ExceptionError.
 */
using System;
using System.Data.SqlClient;

using System.Drawing;
using System.IO;


using Sample.GUI;

using StringID = System.Int32;

using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.Database.Build;
using static SolriVan.Shared.Database.Procedures;
using SolriVan.Shared.iService.Objects;
using static SolriVan.Shared.iService.Objects.AccessRights;

namespace SolriVan.iService.UpdateApp.Actions
{
    public class AccessRight
    {
        /***********************************************************************/
        #region DoUpdateAccessRight

        private static string nameExecute = new SolriVan.Shared.Context().Subroutine("Execute");
        /// <summary>
        /// The subroutine names for the Context objects are built once, when the class is
        /// initialized, not on each call.
        /// </summary>
        private static string nameDetect = new SolriVan.Shared.Context().Subroutine("Detect");
        private static string nameDoUpdateAccessRight = new SolriVan.Shared.Context().Subroutine("DoUpdateAccessRight");

        private static bool Execute(SystemRight[] rights, Form1.UpdateItem item, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameExecute);
            try
            {
                // Refreshes the cached access rights before rightsByName is read, so the name
                // checks below see current data. If the refresh fails, nothing is created.
                if (!context.connection.CheckRefresh(false, ierror, context, context.tenant.accessRights))
                {
                    return false;
                }
                for (int iRight = 0, nRights = rights.Length; iRight < nRights; iRight++)
                {
                    SystemRight systemRight = rights[iRight];
                    // Only rights whose name is absent are handled. A right that already exists is
                    // skipped whole, grants included, so a second run grants nothing again.
                    if (context.tenant.accessRights.rightsByName[systemRight.name] == null)
                    {
                        // Create fills systemRight.right, and its rightID is then used for every
                        // grant in the loop below.
                        if (!context.tenant.accessRights.Create(systemRight.name, ref systemRight.right, ierror, context))
                        {
                            return false;
                        }
                        foreach (string userTypeName in systemRight.userTypeNames)
                        {
                            ContactType userType = null;
                            if (!context.tenant.contactTypes.LookForContactTypeName(userTypeName, ref userType, ierror, context))
                            {
                                return false;
                            }
                            // A user type name with no matching contact type is skipped rather
                            // than treated as an error. Example: userTypeNames "a" and "b" where
                            // only "a" exists grants the new right to "a" alone.
                            if (userType == null)
                            {
                                continue;
                            }
                            if (!userType.GrantRight(systemRight.right.rightID, ierror, context))
                            {
                                return false;
                            }
                        }
                    }
                }
                // The item is marked done only after every right was handled. Any failure returns
                // earlier and leaves the item without this status.
                item.Complete(listBox, "done");
                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        private static bool Detect(SystemRight[] rights, ref bool needUpdate, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameDetect);
            try
            {
                if (!context.connection.CheckRefresh(false, ierror, context, context.tenant.accessRights))
                {
                    return false;
                }
                foreach (SystemRight systemRight in rights)
                {
                    string name = systemRight.name;
                    // Stops at the first missing name, because one missing right is enough to need
                    // the update. The remaining rights are not checked.
                    if (context.tenant.accessRights.rightsByName[name] == null)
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

        public static bool DoUpdateAccessRight(
            string featureName,
            Form1.UpdateAction action,
            ref int updateCurrentIndex,
            ref bool haveUpdates,
            IListBox listBox,
            IError ierror,
            Context caller,
            params SystemRight[] rights
        )
        {
            Context context = new Context(caller, ref nameDoUpdateAccessRight);
            try
            {
                // Returns false at once when the form is closing, before any list item is added.
                if (Form1.isQuitting)
                {
                    return false;
                }
                // The item is added for every action. In Detect mode it is removed again if no
                // right is missing.
                Form1.UpdateItem item = Form1.AddUpdateItem(1, featureName + ": create access rights", Color.Red, action, ref updateCurrentIndex, listBox);
                if (action == Form1.UpdateAction.Detect)
                {
                    bool needUpdate = false;
                    if (!Detect(rights, ref needUpdate, ierror, context))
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
                // Execute runs only for Do and only when AddUpdateItem returned an item.
                // haveUpdates is set before Execute, so it stays true even if Execute then fails.
                if (action == Form1.UpdateAction.Do && item != null)
                {
                    haveUpdates = true;
                    if (!Execute(rights, item, listBox, ierror, context))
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
