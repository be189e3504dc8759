/*
 * Holds the static name fields that the wrapper methods pass by reference into their root Context,
 * plus the three visibility strings that TopicsGetByID reports and TopicsModify parses.
 */
namespace SolriVan.iService.WebService.Services.Topics
{
    /// <summary>
    /// Interface to the one.iService web service for topics.
    /// </summary>
    public partial class Topics
    {
        /// <summary>
        /// Constants names for database access controlled webservice operations.
        /// </summary>
        #pragma warning disable 1591
        private static string nameTopicsGetAll = null;
        private static string nameTopicsGetByID = null;
        private static string nameTopicsModify = null;
        private static string nameTopicsAdd = null;
        private static string nameTopicsGetPropertyDefinitionList = null;
        private static string nameTopicsGetAutoResponsesList = null;
        private static string nameTopicsGetAgentNotificationsList = null;
        private static string nameTopicsGetSkills = null;
        private static string nameTopicsGetServiceLevels = null;

        /// <summary>
        /// TopicsModify compares these case-insensitively, while TopicsGetByID always returns them
        /// in exactly this casing.
        /// </summary>
        private static readonly string visibilityDeleted = "Deleted";
        private static readonly string visibilityPublic = "Public";
        private static readonly string visibilityPrivate = "Private";
        #pragma warning restore 1591
    }
}
