/*
 * Holds one mass-mailing criteria record, with its name, description, segment IDs and search
 * groups, and keeps it in step with the database. Refresh reads three result sets in order:
 * details, segment IDs, then flat field rows that it regroups into SearchGroup objects by group
 * number. Modify writes the details, clears every stored field and inserts each field again with
 * its group and position indices, so that a later Refresh rebuilds the same grouping. AddSegment
 * and RemoveSegment change the database before the cached set.
 */
using SolriVan.Shared.iService.Database;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Objects;
using static SolriVan.Shared.iService.Objects.Search;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Procedures = SolriVan.Shared.iService.Database.Procedures;

namespace SolriVan.Shared.iService.Objects
{
    public class MassMailingCriteria : CachedData
    {
        public MassMailing mailingLists;
        public string criteriaID;
        public string name;
        public string description;
        public Sample.StringSet segmentIDs = new Sample.StringSet();
        /// <summary>
        /// Each SearchGroup holds its fields in the order Modify saved them, by their position
        /// index.
        /// </summary>
        public List<SearchGroup> groups = new List<SearchGroup>();

        private static string nameRefresh = "MassMailingCriteria.Refresh";
        private static string nameModify = "MassMailingCriteria.Modify";
        private static string nameAddSegment = "MassMailingCriteria.AddSegment";
        private static string nameRemoveSegment = "MassMailingCriteria.RemoveSegment";

        public MassMailingCriteria(MassMailing owner)
        {
            mailingLists = owner;
        }

        public override bool Refresh(Connection connection, IError ierror, Context caller = null)
        {
            Context context = new Context(caller, ref nameRefresh, $"Mailing Criteria { Sample.Pointer.KeepNotNull(this.criteriaID) }");

            try
            {
                // Unlike the campaign's Refresh, this one does not refresh the owning MassMailing
                // first.
                using (Invocation invocation = Procedures.iServiceMassMailingCriteriaGetByID.Invoke(connection, CompareID.StringID(this), ierror, context))
                {
                    if (invocation == null)
                        return false;

                    if (!invocation.Read())
                        return ierror.InternalError(context, "No details returned for mailing list.");

                    // Column 0 must be a non-null name; column 1 is the description and may be
                    // null.
                    name = invocation.GetString(0);
                    description = invocation.GetNullableString(1);

                    if (!invocation.NextResult())
                        return ierror.InternalError(context, "No segment result set found.");

                    // A new set replaces the old one, so segments no longer stored drop out.
                    segmentIDs = new Sample.StringSet();
                    while (invocation.Read())
                        segmentIDs.Add(invocation.GetString(0));


                    if (!invocation.NextResult())
                        return ierror.InternalError(context, "No search group result set found.");

                    groups = new List<SearchGroup>();
                    // group and groupNumber track the group being filled. A new group starts only
                    // when a row's number differs from the row before it. For example, group
                    // numbers 0,0,1 give two groups with two fields and one field, while 0,1,0
                    // gives three groups.
                    SearchGroup group = null;
                    int groupNumber = 0;

                    while (invocation.Read())
                    {
                        string where = invocation.GetString(0), fieldID = invocation.GetString(1), is_like = invocation.GetString(2);
                        int groupNo = (int)invocation.GetValue(3);

                        // The group == null check lets the first row start a group even when its
                        // number is 0, which matches the initial groupNumber.
                        if (group == null || groupNumber != groupNo)
                        {
                            group = new SearchGroup();
                            groups.Add(group);
                            groupNumber = groupNo;
                        }

                        // Column 2 is stored as the field's searchString.
                        SearchParameterField parameter = new SearchParameterField();
                        parameter.where = where;
                        parameter.fieldID = fieldID;
                        parameter.searchString = is_like;

                        group.fields.Add(parameter);
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        public bool Modify(string name, string description, List<SearchGroup> groups, IError ierror, Context caller = null)
        {
            Context context = new Context(caller, ref nameModify);

            try
            {
                // The owner's listsByName entry for the current name is set to null before any
                // database call. It stays null even if a later step fails.
                mailingLists.listsByName[this.name] = null;

                if (!Procedures.iServiceMassMailingCriteriaModify.NoResult(context.connection, CompareID.StringID(this), name, description, ierror, context))
                    return false;

                // The name and description are cached as soon as the detail update succeeds, so a
                // later failure leaves the new name alongside the old groups.
                this.name = name;
                this.description = description;

                if (!Procedures.iServiceMassMailingCriteriaFieldClear.NoResult(context.connection, CompareID.StringID(this), ierror, context))
                    return false;

                // g and p become the stored group and position. For example, groups [[a,b],[c]]
                // are saved as a(0,0), b(0,1) and c(1,0), and Refresh regroups them by g. An empty
                // list clears every field.
                for (int g = 0, gMax = groups.Count; g < gMax; g++)
                {
                    SearchGroup group = groups[g];

                    for (int p = 0, pMax = group.fields.Count; p < pMax; p++)
                    {
                        SearchParameterField parameter = group.fields[p];

                        if (!Procedures.iServiceMassMailingCriteriaFieldAdd.NoResult(context.connection, CompareID.StringID(this), null, parameter.where.ToString(), parameter.fieldID, parameter.searchString, g, p, ierror, context))
                            return false;
                    }
                }

                // The caller's list itself is kept, not a copy, so changes the caller makes to it
                // later show in the cache.
                this.groups = groups;
                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        /// <summary>
        /// The segment is added to the cached set only after the stored procedure succeeds.
        /// </summary>
        public bool AddSegment(string segmentID, IError ierror, Context caller = null)
        {
            Context context = new Context(caller, ref nameAddSegment);

            try
            {
                if (!Procedures.iServiceMassMailingCriteriaSegmentsAdd.NoResult(context.connection, CompareID.StringID(this), CompareID.StringID(segmentID), ierror, context))
                    return false;

                segmentIDs.Add(segmentID);
                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        /// <summary>
        /// The segment leaves the cached set only after the stored procedure succeeds.
        /// </summary>
        public bool RemoveSegment(string segmentID, IError ierror, Context caller = null)
        {
            Context context = new Context(caller, ref nameRemoveSegment);

            try
            {
                if (!Procedures.iServiceMassMailingCriteriaSegmentsRemove.NoResult(context.connection, CompareID.StringID(this), CompareID.StringID(segmentID), ierror, context))
                    return false;

                segmentIDs.Remove(segmentID);
                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        /// <summary>
        /// Indexes criteria by criteriaID and by name.
        /// </summary>
        public class List : ByIDList<MassMailingCriteria>
        {
            public override string GetID(MassMailingCriteria obj)
            {
                return obj.criteriaID;
            }

            public override string GetName(MassMailingCriteria obj)
            {
                return obj.name;
            }
        }

        #region Stored procedure results.

        public class MassMailingCriteriaGetByIDResult
        {
            public string criteriaID;
            public string name;
            public string description;

            [XmlElement(IsNullable = false, ElementName = "segmentID")]
            public List<string> segmentIDs = new List<string>();

            /// <summary>
            /// Each group is serialized as its own repeated group element, although the field is
            /// named fields.
            /// </summary>
            [XmlElement(IsNullable = false, ElementName = "group")]
            public List<SearchGroup> fields = new List<SearchGroup>();
        }

        #endregion
    }
}
