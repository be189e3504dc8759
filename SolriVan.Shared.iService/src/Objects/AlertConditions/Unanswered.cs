/*
 * Implements an alert condition built from an age in minutes and a set of topic IDs. Load reads
 * both from two result sets, and GetInteractions turns them into one interaction search for
 * unresolved topics older than that age. CreateCondition and ModifyCondition write them back
 * through stored procedures. ageMinutes and topicIDs are the state all four methods share, and
 * each method returns false after reporting through ierror.
 */
using System;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Database;
using static SolriVan.Shared.iService.Database.Master;
using static SolriVan.Shared.iService.Database.Procedures;
using Sample;

namespace SolriVan.Shared.iService.Objects.AlertConditions
{
    public class Unanswered : Alert.ICondition
    {
        public Alert alert;
        public string conditionID;

        public int ageMinutes;

        private static string nameLoad = "AlertConditions.Unanswered.Load";
        private static string nameGetInteractions = "AlertConditions.Unanswered.GetInteractions";
        private static string nameCreateCondition = "AlertConditions.Unanswered.CreateCondition";
        private static string nameModifyCondition = "AlertConditions.Unanswered.ModifyCondition";
        public Sample.StringSet topicIDs = new Sample.StringSet();

        public Unanswered(Alert owner, string conditionID)
        {
            this.alert = owner; this.conditionID = conditionID;
        }

        public bool Load(IError ierror, Context caller)
        {
            Context nv = new Context(caller, ref nameLoad);

            try
            {
                // The procedure must return two result sets: first a row whose first column is
                // ageMinutes, then one row per topic ID.
                using (var inv = iServiceAlertsConditionsUnansweredGetByID.Invoke(nv.connection, CompareID.StringID(this), ierror, nv))
                {
                    if (inv == null) return false;
                    if (!inv.Read()) return ierror.InternalError(nv, "No fixed field records returned.");

                    this.ageMinutes = (int)inv.GetValue(0);

                    if (!inv.NextResult()) return ierror.InternalError(nv, "No topic list data.");

                    while (inv.Read()) topicIDs.Add(inv.GetString(0));
                }

                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(nv, e); }
        }

        public bool GetInteractions(InteractionSearch.Row.List interactions, IError ierror, Context caller)
        {
            Context nv = new Context(caller, ref nameGetInteractions);

            try
            {
                Tenant tenant = this.alert.alerts.tenant;
                // Cutoff time: with ageMinutes of 30 it is 30 minutes before Time.CurrentTime(),
                // and every topic part below is built with this cutoff.
                DateTime critical = Time.CurrentTime() - TimeSpan.FromMinutes((double)this.ageMinutes);

                InteractionSearch.SearchParam search = new InteractionSearch.SearchParam(InteractionSearch.SearchParam.SearchType.Full, (Contact)null);

                // One OrGroup receives one "unresolved-topic" part per topic, so the search holds
                // a single group covering all configured topics.
                var part = new InteractionSearch.SearchParam.OrGroup();
                search.andGroups.Add(part);
                // With no topics the method returns true before searching, leaving interactions
                // unchanged.
                if (topicIDs.Count < 1) return true;
                foreach (string topicID in topicIDs.Values) part.parts.Add(new InteractionSearch.SearchParam.Part("unresolved-topic", topicID, critical, false));

                InteractionSearch.SearchResults results = null;
                if (!tenant.interactions.searches.Search(search, ref results, ierror, nv)) return false;
                interactions.Add(results.rows);

                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(nv, e); }
        }

        public bool CreateCondition(IError ierror, Context caller)
        {
            Context nv = new Context(caller, ref nameCreateCondition);

            try
            {
                // The add procedure returns the new ID into conditionID first; topic rows are then
                // added one call per topic, and a failing call stops the loop with the earlier
                // rows already written.
                if (!iServiceAlertsConditionsUnansweredAdd.SingleResultString(nv.connection, this.ageMinutes, ref this.conditionID, ierror, nv)) return false;
                foreach (string topicID in this.topicIDs.Values) if (!iServiceAlertsConditionsUnansweredTopicsAdd.NoResult(nv.connection, CompareID.StringID(this), CompareID.StringID(topicID), ierror, nv)) return false;

                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(nv, e); }
        }

        public bool ModifyCondition(Alert.ICondition oldGeneric, IError ierror, Context caller)
        {
            Context nv = new Context(caller, ref nameModifyCondition);

            try
            {
                // The age is updated first. The topics are then reconciled by difference: topics
                // only in this instance are added, and topics only in old are removed, so
                // unchanged topics need no calls. Example: old {A,B} and new {B,C} adds C and
                // removes A.
                if (!iServiceAlertsConditionsUnansweredModify.NoResult(nv.connection, CompareID.StringID(this), this.ageMinutes, ierror, nv)) return false;

                var old = oldGeneric as Unanswered;

                foreach (string topicID in this.topicIDs.Values) if (!old.topicIDs.Has(topicID) && !iServiceAlertsConditionsUnansweredTopicsAdd.NoResult(nv.connection, CompareID.StringID(this), CompareID.StringID(topicID), ierror, nv)) return false;
                foreach (string topicID in old.topicIDs.Values) if (!this.topicIDs.Has(topicID) && !iServiceAlertsConditionsUnansweredTopicsRemove.NoResult(nv.connection, CompareID.StringID(this), CompareID.StringID(topicID), ierror, nv)) return false;

                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(nv, e); }
        }
    }
}
