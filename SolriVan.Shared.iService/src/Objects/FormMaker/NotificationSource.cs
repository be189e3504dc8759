/*
 * Works out which auto response a form-template block refers to and loads it, following the same
 * pattern AlertSource uses for alerts. GetNotification sets notificationID from a Pid parameter or
 * from IDs stored on the block chain. LoadNotification then looks up the auto response, and
 * AdminAutoResponse.Value calls the two in that order.
 */
using SolriVan.Shared.Database;
using System;
using System.Text.RegularExpressions;

namespace SolriVan.Shared.iService.Objects.FormMaker
{
    public class NotificationSource
    {
        public string group;
        public Block block;
        public string notificationID;
        public AutoResponse notification;
        public NotificationSource(Block block, string group) { this.group = group; this.block = block; }
        private static string nameLoadNotification = "FormMaker.NotificationSource.LoadNotification";

        /// <summary>
        /// Skips the lookup when notification is already set or notificationID is null; otherwise
        /// LookForAutoResponse writes its result into notification through ref.
        /// </summary>
        public bool LoadNotification(IError ierror, Context caller)
        {
            Context nv = new Context(caller, ref nameLoadNotification);

            try
            {
                if (notification != null) return true;

                string id = null;
                if (notificationID != null) id = notificationID;
                if (id == null) return true;

                if (!nv.tenant.autoResponses.LookForAutoResponse(id, ref this.notification, ierror, nv)) return false;

                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(nv, e); }
        }

        private static string nameGetNotification = "FormMaker.NotificationSource.GetNotification";
        public bool GetNotification(Match match, IError ierror, Context caller)
        {
            Context nv = new Context(caller, ref nameGetNotification);

            try
            {
                string id = match != null ? match.Groups["Pid"].Value : "";
                if (id.Length > 0)
                {
                    ArticleList.ParameterString(id, block, out id);
                    if (!IntStringID.Validate(id)) id = "";

                    var caller0 = block.GetLocal<Contact>("callingAgent");

                    var accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
                    // The Pid path needs a calling contact with agent info and the admin segments
                    // right; otherwise notificationID stays null and nothing is stored on the
                    // block.
                    if ((caller0 != null) && (caller0.agentInfo != null) && accessRights.Has(nv.tenant.accessRights.rightTabAdminSegments.right))
                    {
                        this.notificationID = id;
                        // Stored under pidNotificationID plus group, so nested blocks using the
                        // same group find it in the walk below.
                        block.SetLocal<string>("pidNotificationID" + this.group, id);
                    }
                    return true;
                }

                // Walks from this block to the root. At each level it checks repeatNotificationID,
                // which AdminAutoResponse.Repeat sets, before the group's pid key.
                for (Block b = block; b != null; b = b.parent)
                {
                    this.notificationID = b.locals.GetValue<string>("repeatNotificationID");
                    if (this.notificationID != null) return true;

                    this.notificationID = b.locals.GetValue<string>("pidNotificationID" + group);
                    if (this.notificationID != null) return true;
                }

                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(nv, e); }
        }
    }
}
