/*
 * Brings the version setting up to a target number as one step of the update list. DoUpdateVersion
 * adds a list item. In Detect mode, Detect compares the caller's current version with the target
 * and the item is removed when no change is needed. In Do mode, Execute stores the new number as a
 * setting and updates the caller's currentVersion through its ref parameter.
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
using System.Data.SqlClient;

namespace SolriVan.iService.UpdateApp.Actions
{
    public class Version
    {
        static string nameExecute = null;
        static bool Execute(ref int currentVersion, int newVersion, Form1.UpdateItem item, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameExecute);
            try
            {
                // The version is stored as its decimal string, for example 6 becomes "6", under
                // the setting name taken from the database Version type. If the write fails, the
                // method returns false.
                if (!iServiceSettingsSet.NoResult(context.connection, SolriVan.Shared.iService.Database.Version.versionSettingName, newVersion.ToString(), ierror, context))
                {
                    return false;
                }
                // currentVersion changes only after the write succeeds. A failed write leaves the
                // caller's value as it was.
                currentVersion = newVersion;
                item.Complete(listBox, "done");
                return true;
            }
            catch (Exception ex)
            {
                return ierror.ExceptionError(context, ex);
            }
        }


        static string nameDetect = null;
        static bool Detect(int currentVersion, int newVersion, ref bool needUpdate, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameDetect);
            try
            {
                // Example: current 5 and new 6 set needUpdate to true. Current 6 or 7 with new 6
                // set it to false, so versions that are equal or higher count as up to date.
                if (currentVersion >= newVersion)
                {
                    needUpdate = false;
                }
                else
                {
                    needUpdate = true;
                }
                return true;
            }
            catch (Exception ex)
            {
                return ierror.ExceptionError(context, ex);
            }
        }

        static string nameDoUpdateVersion = null;
        public static bool DoUpdateVersion
        (
           ref int currentVersion, int newVersion,
           Form1.UpdateAction action, ref int updateCurrentIndex,
           ref bool haveUpdates, IListBox listBox,
           IError ierror, Context caller
        )
        {
            Context context = new Context(caller, ref nameDoUpdateVersion);
            try
            {
                if (Form1.isQuitting)
                {
                    return false; // quit Thread and let the GUI exit
                }

                // The label shows the target version, for example "Set version number: 6".
                Form1.UpdateItem item = Form1.AddUpdateItem(1, "Set version number: " + newVersion.ToString(), System.Drawing.Color.Red, action, ref updateCurrentIndex, listBox);
                if (action == Form1.UpdateAction.Detect)
                {
                    bool needUpdate = false;
                    if (!Detect(currentVersion, newVersion, ref needUpdate, ierror, context))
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

                // In Do mode the setting is written without comparing versions, and only when
                // AddUpdateItem returned an item, since Execute marks that item done.
                if (action == Form1.UpdateAction.Do && item != null)
                {
                    haveUpdates = true;

                    // Passing currentVersion by ref lets a successful write carry the new number
                    // back through this method to its caller.
                    if (!Execute(ref currentVersion, newVersion, item, listBox, ierror, context))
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
