/*
 * Works out which alert a form-template block refers to and loads it. GetAlert is called first to
 * set alertID, either from a Pid parameter on the match or from IDs stored on this block or its
 * parents. LoadAlert then fetches the alert once into alert. If GetAlert finds no ID, alert stays
 * null, and callers must allow for that.
 */
using SolriVan.Shared.Database;
using System;
using System.Text.RegularExpressions;

namespace SolriVan.Shared.iService.Objects.FormMaker
{
    public class AlertSource
    {
        public string group;
        public Block block;
        public string alertID;
        public Alert alert;
        public AlertSource(Block block, string group) { this.group = group; this.block = block; }
        private static string nameLoadAlert = "FormMaker.AlertSource.LoadAlert";

        /// <summary>
        /// Returns true without loading when alert is already set or alertID is null. The tenant's
        /// alert collection is refreshed before the lookup, and a found alert is refreshed after
        /// it; an ID that is not found leaves alert null.
        /// </summary>
        public bool LoadAlert(IError ierror, Context caller)
        {
            Context nv = new Context(caller, ref nameLoadAlert);

            try
            {
                if (alert != null) return true;

                string id = null;
                if (alertID != null) id = alertID;
                if (id == null) return true;

                if (!nv.connection.CheckRefresh(ierror, nv, nv.tenant.alerts)) return false;
                this.alert = nv.tenant.alerts.alertsByID.Get(id);

                if (alert != null) if (!nv.connection.CheckRefresh(ierror, nv, alert)) return false;

                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(nv, e); }
        }

        private static string nameGetAlert = "FormMaker.AlertSource.GetAlert";
        public bool GetAlert(Match match, IError ierror, Context caller)
        {
            Context nv = new Context(caller, ref nameGetAlert);

            try
            {
                // A non-empty Pid is resolved through ArticleList.ParameterString and must pass
                // IntStringID.Validate, or else it becomes an empty string.
                string id = match != null ? match.Groups["Pid"].Value : "";
                if (id.Length > 0)
                {
                    ArticleList.ParameterString(id, block, out id);
                    if (!IntStringID.Validate(id)) id = "";

                    var caller0 = block.GetLocal<Contact>("callingAgent");

                    var accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");

                    // alertID and the local are set only for an agent holding the admin alerts
                    // right, so nested blocks in this group see the ID only in that case.
                    if ((caller0 != null) && (caller0.agentInfo != null) && accessRights.Has(nv.tenant.accessRights.rightTabAdminAlerts.right))
                    {
                        this.alertID = id;
                        block.SetLocal<string>("pidAlertID" + this.group, id);
                    }
                    // Returns true even when the caller lacks the right, in which case alertID is
                    // left unset.
                    return true;
                }

                // Without a Pid, the nearest block wins: each level is checked for repeatAlertID
                // before pidAlertID plus group, and if neither is found up to the root, alertID
                // ends null.
                for (Block b = block; b != null; b = b.parent)
                {
                    this.alertID = b.locals.GetValue<string>("repeatAlertID");
                    if (this.alertID != null) return true;

                    this.alertID = b.locals.GetValue<string>("pidAlertID" + group);
                    if (this.alertID != null) return true;
                }

                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(nv, e); }
        }
    }
}
