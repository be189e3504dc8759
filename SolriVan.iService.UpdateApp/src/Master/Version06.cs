/*
 * Applies the version-6 schema step for tenant processing flags. DoUpdates decides from the stored
 * version whether the step applies and whether detection is needed, then calls
 * WebServerProcessing, which runs three update actions in a fixed order: add the flag columns to
 * Tenants, create the procedures that read and set them, and delete the older setter. The caller's
 * action, list index and haveUpdates flag are passed by ref through every action, so all of them
 * add to the same update list. Each action returning false stops the rest and makes the whole step
 * return false.
 */
using System;

using SolriVan.Shared;
using SolriVan.Shared.Database;
using static SolriVan.Shared.Database.Procedures;

using SolriVan.iService.UpdateApp.Actions;
using SolriVan.iService.UpdateApp.Tenant;
using Procedures = SolriVan.iService.UpdateApp.Actions.Procedures;

using StringID = System.Int32;

namespace SolriVan.iService.UpdateApp.Master
{
    /// <summary>
    /// Schema steps for version 6: tenant processing flags and the stored procedures that read and
    /// set them.
    /// </summary>
    public class Version06 : VersionUtil
    {
        /***********************************************************************/
        #region WebServerProcessing

        private static string nameWebServerProcessing = new Context().Subroutine("WebServerProcessing");

        /// <summary>
        /// Every action gets the same action value, so in Detect each one decides on its own
        /// whether its list item stays.
        /// </summary>
        private static bool WebServerProcessing(
            Form1.UpdateAction action,
            ref int updateCurrentIndex,
            ref bool haveUpdates,
            Sample.GUI.IListBox listBox,
            IError ierror,
            Context caller
        )
        {
            Context context = new Context(caller, ref nameWebServerProcessing);
            try
            {
                // The columns are added before the procedures are created, because the procedure
                // bodies reference processAgentInactivity and processInteractionPurge.
                if (!TableColumn.DoUpdateTableColumn("Web Server Processing", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context
                    , new TableColumn.Column("Tenants", "processAgentInactivity", "[bit]", false, "1", "1")
                    , new TableColumn.Column("Tenants", "processInteractionPurge", "[bit]", false, "0", "0")
                ))
                {
                    return false;
                }
                // The getter has no WHERE clause and returns ID and both flags for every tenant
                // row. Each setter updates a single tenant by ID; an ID that matches no row
                // changes nothing.
                if (!Procedures.DoUpdateStoredProcedures("Web Server Processing", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context
                    , new Procedure("iServiceTenantsProcessAgentInactivityGet", false
                        , "SELECT ID, processAgentInactivity, processInteractionPurge FROM Tenants"
                    )
                    , new Procedure<IntStringID, bool>("iServiceTenantsProcessAgentInactivitySet", true, Parameters(
                        "@tenantID int",
                        "@processAgentInactivity bit"
                        ),
                        "UPDATE Tenants SET processAgentInactivity = @processAgentInactivity WHERE ID = @tenantID"
                    )
                    , new Procedure<IntStringID, bool>("iServiceTenantsProcessInteractionPurgeSet", true, Parameters(
                        "@tenantID int",
                        "@processInteractionPurge bit"
                        ),
                        "UPDATE Tenants SET processInteractionPurge = @processInteractionPurge WHERE ID = @tenantID"
                    )
                ))
                {
                    return false;
                }
                // Deletes the older combined setter, which is now replaced by the two per-flag
                // setters above.
                if (!Procedures.DoUpdateStoredProceduresDelete("Web Server Processing", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context
                    , "iServiceTenantsProcessSet"
                ))
                {
                    return false;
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
        #region DoUpdate

        private static string nameDoUpdates = new Context().Subroutine("DoUpdates");

        /// <summary>
        /// The version is taken by ref but not changed here. Worked cases: version 5 with Detect
        /// runs as NoDetect, so all three items are listed as pending; version 6 with Detect keeps
        /// Detect, so real database checks decide which items stay; version 7 returns true without
        /// adding any item.
        /// </summary>
        public static bool DoUpdates(
            ref int version,
            Form1.UpdateAction action,
            ref int updateCurrentIndex,
            ref bool haveUpdates,
            Sample.GUI.IListBox listBox,
            IError ierror,
            Context caller
        )
        {
            Context context = new Context(caller, ref nameDoUpdates);
            try
            {
                // Databases already past version 6 skip this step entirely.
                if (version > 6)
                {
                    return true;
                }
                // Below version 6 the steps are known to be needed, so detection is bypassed and
                // they are reported as pending. Do is passed through unchanged.
                if (version < 6 && action == Form1.UpdateAction.Detect)
                {
                    action = Form1.UpdateAction.NoDetect;
                }
                // A false return here is passed on, so later version steps in the caller do not
                // run.
                if (!WebServerProcessing(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
                {
                    return false;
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
