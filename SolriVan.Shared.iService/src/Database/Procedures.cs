using System;

namespace SolriVan.Shared.iService.Database
{
    /// <summary>
    /// Stored procedures of a tenant database. Database.Tenant.CreateProcedures creates every
    /// procedure declared here, in this order, when a tenant is built; the update tool (005) uses
    /// the same declarations for the procedures whose latest definition it installs.
    /// </summary>
    public class Procedures : SolriVan.Shared.Database.Procedures
    {
        /// <summary>
        /// T-SQL body of one interaction search part. The caller has created #access, #AllIDs
        /// and #PartIDs on the connection; the procedure taking this body has the parameters
        /// @timeStart, @timeEnd and @combineResults. The IDs found by select/from/where, limited to
        /// @timeStart..@timeEnd on timeColumn where given, are added to #PartIDs; with
        /// @combineResults = 1 only IDs already in #AllIDs are kept. Several bodies may be joined
        /// into one procedure.
        /// </summary>
        public static string SearchProcedureBody(string select, string from, string idColumn, string timeColumn, string where)
        {
            // The caller's where text is wrapped in parentheses, so an OR inside it cannot escape
            // the time and combine conditions that follow. A NULL @timeStart or @timeEnd switches
            // that bound off: passing only @timeEnd keeps rows with timeColumn <= @timeEnd, and
            // passing neither keeps every row. idColumn is the bare column used in the #AllIDs
            // test, because select may carry DISTINCT or TOP and cannot be reused there.
            return "INSERT INTO #PartIDs (interactionID) SELECT " + select + " FROM " + from + " WHERE (" + where + ")" +
                " AND (@timeStart IS NULL OR " + timeColumn + " >= @timeStart) AND (@timeEnd IS NULL OR " + timeColumn + " <= @timeEnd)" +
                " AND (@combineResults = 0 OR " + idColumn + " IN (SELECT interactionID FROM #AllIDs))";
        }

        /// <summary>
        /// T-SQL body of one contact search part, as SearchProcedureBody but without a time
        /// range: the contact IDs found are added to #PartIDs, with @combineResults = 1 only those
        /// already in #AllIDs.
        /// </summary>
        public static string ContactSearchProcedureBody(string select, string from, string idColumn, string where)
        {
            // This has the same shape as SearchProcedureBody but writes the contactID column.
            // #PartIDs and #AllIDs must therefore have been created with contactID rather than
            // interactionID, which is what iService_SubContactSearchAnd expects.
            return "INSERT INTO #PartIDs (contactID) SELECT " + select + " FROM " + from + " WHERE (" + where + ")" +
                " AND (@combineResults = 0 OR " + idColumn + " IN (SELECT contactID FROM #AllIDs))";
        }

        /// <summary>
        /// The new ID is read back by name. If the name is already stored, the SELECT returns one
        /// row for each match, not just the new one.
        /// </summary>
        public static Procedure<string> iServiceAccessRightsAdd = new Procedure<string>
            (
            "iServiceAccessRightsAdd",
            true,
            Parameters("@name nvarchar(128)"),
            "INSERT INTO AccessRights(name) VALUES(@name)\r\nSELECT ID FROM AccessRights WHERE name = @name"
            );

        /// <summary>
        /// Returns every access right with its ID and name, in no set order.
        /// </summary>
        public static Procedure iServiceAccessRightsList = new Procedure
            (
            "iServiceAccessRightsList",
            false,
            "SELECT ID, name FROM AccessRights"
            );

        public static Procedure<int> iServiceActionsAdd = new Procedure<int>
            (
            "iServiceActionsAdd",
            true,
            Parameters("@magic int"),
            "INSERT INTO Actions(steps, magic) VALUES(NULL, @magic)\r\nSELECT ID FROM Actions WHERE magic = @magic"
            );

        /// <summary>
        /// Removes every action that no alert, filter or form action refers to.
        /// iServiceAlertsDelete and iServiceFormsDelete run this after removing their own rows, so
        /// the action they released goes too.
        /// </summary>
        public static Procedure iServiceActionsCleanup = new Procedure
            (
            "iServiceActionsCleanup",
            true,
            @"DELETE FROM Actions WHERE ID NOT IN (SELECT actionID FROM Alerts) AND 
                                              ID NOT IN (SELECT actionID FROM Filters) AND
                                              ID NOT IN (SELECT actionID FROM FormsActions)"
            );

        /// <summary>
        /// Deletes the action row without checking who refers to it. iServiceFiltersDelete clears
        /// Filters.actionID before calling this, so the filter no longer points at the action when
        /// it goes.
        /// </summary>
        public static Procedure<IntStringID> iServiceActionsDelete = new Procedure<IntStringID>
            (
            "iServiceActionsDelete",
            true,
            Parameters("@actionID int"),
            @"DELETE FROM Actions WHERE ID = @actionID"
            );

        /// <summary>
        /// Returns the steps text, or no row when the ID is unknown.
        /// </summary>
        public static Procedure<IntStringID> iServiceActionsGet = new Procedure<IntStringID>
            (
            "iServiceActionsGet",
            false,
            Parameters("@ID int"),
            @"SELECT steps FROM Actions WHERE ID = @ID"
            );

        /// <summary>
        /// Returns the IDs of all actions, including those not yet referenced by anything.
        /// </summary>
        public static Procedure iServiceActionsGetAll = new Procedure
            (
            "iServiceActionsGetAll",
            false,
            "SELECT ID FROM Actions"
            );

        public static Procedure<IntStringID, string> iServiceActionsModify = new Procedure<IntStringID, string>
            (
            "iServiceActionsModify",
            false,
            Parameters("@actionID int", "@steps ntext"),
            @"UPDATE Actions SET steps = @steps WHERE ID = @actionID"
            );

        /// <summary>
        /// The new ID is read back by name, so a repeated name returns one row per matching detail.
        /// </summary>
        public static Procedure<string> iServiceAdditionalDetailsAdd = new Procedure<string>
            (
            "iServiceAdditionalDetailsAdd",
            true,
            Parameters("@name nvarchar(128)"),
            "INSERT INTO AdditionalDetails(name) VALUES(@name)\r\nSELECT ID FROM AdditionalDetails WHERE name = @name"
            );

        /// <summary>
        /// Returns every additional detail list with its ID and name.
        /// </summary>
        public static Procedure iServiceAdditionalDetailsList = new Procedure
            (
            "iServiceAdditionalDetailsList",
            false,
            "SELECT ID, name FROM AdditionalDetails"
            );

        /// <summary>
        /// Only the name changes. Property definitions refer to the list by ID, so they keep
        /// working after a rename.
        /// </summary>
        public static Procedure<IntStringID, string> iServiceAdditionalDetailsRename = new Procedure<IntStringID, string>
            (
            "iServiceAdditionalDetailsRename",
            true,
            Parameters("@additionalDetailID int", "@name nvarchar(128)"),
            "UPDATE AdditionalDetails SET name = @name WHERE ID = @additionalDetailID"
            );

        /// <summary>
        /// Nothing here stops the same value being stored twice for one list.
        /// iServiceAdditionalDetailsValuesRemove then deletes all copies at once.
        /// </summary>
        public static Procedure<IntStringID, string> iServiceAdditionalDetailsValuesAdd = new Procedure<IntStringID, string>
            (
            "iServiceAdditionalDetailsValuesAdd",
            true,
            Parameters("@additionalDetailID int", "@value nvarchar(128)"),
            "INSERT INTO AdditionalDetailsValues(additionalDetailID, value) VALUES(@additionalDetailID, @value)"
            );

        /// <summary>
        /// Returns the values in no set order; callers needing a sorted list must sort themselves.
        /// </summary>
        public static Procedure<IntStringID> iServiceAdditionalDetailsValuesGetForType = new Procedure<IntStringID>
            (
            "iServiceAdditionalDetailsValuesGetForType",
            false,
            Parameters("@additionalDetailID int"),
            "SELECT value FROM AdditionalDetailsValues WHERE additionalDetailID = @additionalDetailID"
            );

        /// <summary>
        /// Removes every row with this exact value in the list, including duplicates.
        /// </summary>
        public static Procedure<IntStringID, string> iServiceAdditionalDetailsValuesRemove = new Procedure<IntStringID, string>
            (
            "iServiceAdditionalDetailsValuesRemove",
            true,
            Parameters("@additionalDetailID int", "@value nvarchar(128)"),
            "DELETE FROM AdditionalDetailsValues WHERE additionalDetailID = @additionalDetailID AND value = @value"
            );

        /// <summary>
        /// The IF NOT EXISTS makes a repeated call a no-op, so one agent and department pair is
        /// stored once.
        /// </summary>
        public static Procedure<IntStringID, IntStringID> iServiceAgentsDepartmentsAdd = new Procedure<IntStringID, IntStringID>
            (
            "iServiceAgentsDepartmentsAdd",
            true,
            Parameters("@contactID int", "@departmentID int"),
            "IF NOT EXISTS (SELECT 1 FROM AgentsDepartments WHERE contactID = @contactID AND departmentID = @departmentID)\r\n    INSERT INTO AgentsDepartments(contactID, departmentID) VALUES(@contactID, @departmentID)"
            );

        /// <summary>
        /// Returns the agents linked directly to the department.
        /// </summary>
        public static Procedure<IntStringID> iServiceAgentsDepartmentsFindAgents = new Procedure<IntStringID>
            (
            "iServiceAgentsDepartmentsFindAgents",
            false,
            Parameters("@departmentID int"),
            "SELECT contactID FROM AgentsDepartments WHERE departmentID = @departmentID"
            );

        /// <summary>
        /// Returns the departments of one agent.
        /// </summary>
        public static Procedure<IntStringID> iServiceAgentsDepartmentsGetForContact = new Procedure<IntStringID>
            (
            "iServiceAgentsDepartmentsGetForContact",
            false,
            Parameters("@contactID int"),
            "SELECT departmentID FROM AgentsDepartments WHERE contactID = @contactID"
            );

        /// <summary>
        /// Removing a pair that is not stored changes nothing.
        /// </summary>
        public static Procedure<IntStringID, IntStringID> iServiceAgentsDepartmentsRemove = new Procedure<IntStringID, IntStringID>
            (
            "iServiceAgentsDepartmentsRemove",
            true,
            Parameters("@contactID int", "@departmentID int"),
            "DELETE FROM AgentsDepartments WHERE contactID = @contactID AND departmentID = @departmentID"
            );

        /// <summary>
        /// The caller does not need to prepare anything: #allaccess and #allskills are created
        /// before the EXECs so that the two sub procedures can fill them, because a temp table made
        /// in this procedure is visible to the ones it calls. An agent is returned when it is
        /// available (isAvailable = 1), has access to the topic's segment, and holds every skill
        /// the topic requires. The inner query lists agents missing at least one needed skill, and
        /// the outer NOT IN drops them. For example, if the topic needs skills 3 and 7 and an agent
        /// holds only 3, that agent is left out. A topic with no skills leaves #needskills empty,
        /// so nobody is excluded for skills.
        /// </summary>
        public static Procedure<IntStringID> iServiceAgentsGetForChat = new Procedure<IntStringID>
            (
            "iServiceAgentsGetForChat",
            false,
            Parameters
                        (
                            "@topicID int"
                        ),
            @"CREATE TABLE #allaccess (agentID int, segmentID int )
                    CREATE TABLE #allskills (agentID int, skillID int )
                    EXEC iService_SubComputeAccessAll
                    EXEC iService_SubComputeSkillsAll
                    CREATE TABLE #needskills (skillID int )
                    INSERT INTO #needskills (skillID) SELECT ts.skillID FROM TopicsSkills ts WHERE ts.ownerTopicID = @topicID
                    SELECT DISTINCT ao.contactID FROM AgentsOptions ao, #allaccess aa, Topics t WHERE ao.isAvailable = 1 AND ao.contactID = aa.agentID AND aa.segmentID = t.segmentID AND t.ID = @topicID 
	                    AND ao.contactID NOT IN (SELECT ao.contactID FROM AgentsOptions ao, #needskills ns WHERE ns.skillID NOT IN (SELECT skillID FROM #allskills s WHERE s.agentID = ao.contactID))
                    DROP TABLE #needskills
                    DROP TABLE #allskills
                    DROP TABLE #allaccess"
            );

        /// <summary>
        /// This works like iServiceAgentsGetForChat but without the availability filter. Needed
        /// skills come from two places: the interaction's topic, and any skill whose propertyID and
        /// propertyValue match a property value stored on the interaction. #needskills can hold a
        /// skill twice when both sources name it, which does not change the NOT IN result.
        /// </summary>
        public static Procedure<IntStringID> iServiceAgentsGetForInteraction = new Procedure<IntStringID>
            (
            "iServiceAgentsGetForInteraction",
            false,
            Parameters("@interactionID int"),
            @"CREATE TABLE #allaccess (agentID int, segmentID int )
                    CREATE TABLE #allskills (agentID int, skillID int )
                    EXEC iService_SubComputeAccessAll
                    EXEC iService_SubComputeSkillsAll
                    CREATE TABLE #needskills (skillID int )
                    INSERT INTO #needskills (skillID) SELECT DISTINCT ts.skillID FROM Interactions i, Topics t, TopicsSkills ts WHERE i.ID = @interactionID AND i.topicID = t.ID AND t.ID = ts.ownerTopicID
                    INSERT INTO #needskills (skillID) SELECT DISTINCT s.ID FROM InteractionsProperties ip, InteractionsPropertyDefinitions d, Skills s WHERE ip.interactionID = @interactionID AND ip.propertyID = d.ID AND d.ID = s.propertyID AND ip.propertyValue = s.propertyValue
                    SELECT DISTINCT ao.contactID FROM AgentsOptions ao, #allaccess aa, Interactions i, Topics t WHERE i.ID = @interactionID AND i.topicID = t.ID AND ao.contactID = aa.agentID AND aa.segmentID = t.segmentID
                        AND ao.contactID NOT IN (SELECT ao.contactID FROM AgentsOptions ao, #needskills ns WHERE ns.skillID NOT IN (SELECT skillID FROM #allskills s WHERE s.agentID = ao.contactID))
                    DROP TABLE #needskills
                    DROP TABLE #allskills
                    DROP TABLE #allaccess"
            );

        public static Procedure<IntStringID> iServiceAgentsGetForSegment = new Procedure<IntStringID>
            (
            "iServiceAgentsGetForSegment",
            false,
            Parameters("@segmentID int"),
            @"CREATE TABLE #allaccess (agentID int, segmentID int )
                    EXEC iService_SubComputeAccessAll
                    SELECT DISTINCT ao.contactID FROM AgentsOptions ao, #allaccess aa WHERE ao.contactID = aa.agentID AND aa.segmentID = @segmentID
                    DROP TABLE #allaccess"
            );

        /// <summary>
        /// This is the same query as iServiceAgentsGetForChat without isAvailable = 1, so it also
        /// returns agents who are currently unavailable.
        /// </summary>
        public static Procedure<IntStringID> iServiceAgentsGetForTopic = new Procedure<IntStringID>
            (
            "iServiceAgentsGetForTopic",
            false,
            Parameters("@topicID int"),
            @"CREATE TABLE #allaccess (agentID int, segmentID int )
                    CREATE TABLE #allskills (agentID int, skillID int )
                    EXEC iService_SubComputeAccessAll
                    EXEC iService_SubComputeSkillsAll
                    CREATE TABLE #needskills (skillID int )
                    INSERT INTO #needskills (skillID) SELECT ts.skillID FROM TopicsSkills ts WHERE ts.ownerTopicID = @topicID
                    SELECT DISTINCT ao.contactID FROM AgentsOptions ao, #allaccess aa, Topics t WHERE ao.contactID = aa.agentID AND aa.segmentID = t.segmentID AND t.ID = @topicID 
	                    AND ao.contactID NOT IN (SELECT ao.contactID FROM AgentsOptions ao, #needskills ns WHERE ns.skillID NOT IN (SELECT skillID FROM #allskills s WHERE s.agentID = ao.contactID))
                    DROP TABLE #needskills
                    DROP TABLE #allskills
                    DROP TABLE #allaccess"
            );

        /// <summary>
        /// The default agent row has no queue time, is available, and has maxChats 0. When the
        /// contact already has options, the call leaves them untouched.
        /// </summary>
        public static Procedure<IntStringID> iServiceAgentsOptionsAdd = new Procedure<IntStringID>
            (
            "iServiceAgentsOptionsAdd",
            true,
            Parameters("@contactID int"),
            "IF NOT EXISTS (SELECT 1 FROM AgentsOptions WHERE contactID = @contactID)\r\n    INSERT INTO AgentsOptions(contactID, lastTimeQueued, isAvailable, maxChats) VALUES(@contactID, NULL, 1, 0)"
            );

        /// <summary>
        /// The LEFT JOIN returns a NULL windowsName for an agent without one. A contact that is not
        /// an agent returns no row.
        /// </summary>
        public static Procedure<IntStringID> iServiceAgentsOptionsGet = new Procedure<IntStringID>
            (
            "iServiceAgentsOptionsGet",
            false,
            Parameters(
                            "@contactID int"
                        ),
            @"SELECT wn.windowsName, ao.isAvailable FROM AgentsOptions ao LEFT JOIN ContactWindowsNames wn ON ao.contactID = wn.contactID
                        WHERE ao.contactID = @contactID"
            );

        public static Procedure<IntStringID, IntStringID> iServiceAgentsOptionsLastQueuedGet = new Procedure<IntStringID, IntStringID>
            (
            "iServiceAgentsOptionsLastQueuedGet",
            false,
            Parameters("@departmentID int", "@propertyID int"),
            @"SELECT ao.contactID, cp.propertyValue, ao.lastTimeQueued FROM AgentsOptions ao, AgentsDepartments d, ContactsProperties cp WHERE 
                    d.departmentID = @departmentID AND d.contactID = ao.contactID AND ao.contactID = cp.contactID AND cp.propertyID = @propertyID"
            );

        /// <summary>
        /// An unknown contact changes no row.
        /// </summary>
        public static Procedure<IntStringID, DateTime> iServiceAgentsOptionsLastQueuedSet = new Procedure<IntStringID, DateTime>
            (
            "iServiceAgentsOptionsLastQueuedSet",
            true,
            Parameters("@contactID int", "@lastTimeQueued datetime"),
            @"UPDATE AgentsOptions SET lastTimeQueued = @lastTimeQueued WHERE contactID = @contactID"
            );

        /// <summary>
        /// Lists every agent. The outer join keeps agents without a windows name, whose name comes
        /// back as NULL.
        /// </summary>
        public static Procedure iServiceAgentsOptionsList = new Procedure
            (
            "iServiceAgentsOptionsList",
            false,
            "SELECT ao.contactID, wn.windowsName FROM AgentsOptions ao LEFT OUTER JOIN ContactWindowsNames wn ON wn.contactID = ao.contactID"
            );

        public static Procedure<IntStringID, string> iServiceAgentsOptionsModify = new Procedure<IntStringID, string>
            (
            "iServiceAgentsOptionsModify",
            true,
            Parameters("@contactID int", "@windowsName varchar(128)"),
            "DELETE FROM ContactWindowsNames WHERE contactID = @contactID\r\nIF @windowsName IS NOT NULL\r\n    INSERT INTO ContactWindowsNames(contactID, windowsName) VALUES(@contactID, @windowsName)"
            );

        /// <summary>
        /// Link rows for the agent are deleted before the AgentsOptions row, so nothing left points
        /// at a missing agent row. The contact itself is kept; only its agent data goes.
        /// </summary>
        public static Procedure<IntStringID> iServiceAgentsOptionsRemove = new Procedure<IntStringID>
            (
            "iServiceAgentsOptionsRemove",
            true,
            Parameters("@contactID int"),
            "DELETE FROM ContactWindowsNames WHERE contactID = @contactID\r\nDELETE FROM AgentsSkills WHERE contactID = @contactID\r\nDELETE FROM AgentsSegments WHERE contactID = @contactID\r\nDELETE FROM AgentsDepartments WHERE contactID = @contactID\r\nDELETE FROM AgentsOptions WHERE contactID = @contactID"
            );

        /// <summary>
        /// The check runs before the UPDATE; once the update has run, the stored and new values
        /// would always match and no audit row could be written. An audit row is written only when
        /// the value actually changes. For a contact with no AgentsOptions row the subquery yields
        /// NULL, the comparison is not true, no audit row is written, and the UPDATE touches
        /// nothing.
        /// </summary>
        public static Procedure<IntStringID, bool, IntStringID, DateTime> iServiceAgentsOptionsSetAvailable = new Procedure<IntStringID, bool, IntStringID, DateTime>
            (
            "iServiceAgentsOptionsSetAvailable",
            true,
            Parameters
                        (
                            "@contactID int",
                            "@isAvailable bit",
                            "@modifierContactID int",
                            "@modifyTime datetime"
                        ),
            @"IF (SELECT isAvailable FROM AgentsOptions WHERE contactID = @contactID) <> @isAvailable
                    BEGIN
                        INSERT INTO AgentsAvailabilityAudit(modifyTime, modifierContactID, contactID, isAvailable) VALUES(@modifyTime, @modifierContactID, @contactID, @isAvailable)
                    END
                    UPDATE AgentsOptions SET isAvailable = @isAvailable WHERE contactID = @contactID"
            );

        /// <summary>
        /// A repeated call is a no-op, so each pair is stored once.
        /// </summary>
        public static Procedure<IntStringID, IntStringID> iServiceAgentsSegmentsAdd = new Procedure<IntStringID, IntStringID>
            (
            "iServiceAgentsSegmentsAdd",
            true,
            Parameters("@contactID int", "@segmentID int"),
            "IF NOT EXISTS (SELECT 1 FROM AgentsSegments WHERE contactID = @contactID AND segmentID = @segmentID)\r\n    INSERT INTO AgentsSegments(contactID, segmentID) VALUES(@contactID, @segmentID)"
            );

        /// <summary>
        /// Lists only the segments granted directly to the agent. Access computed through other
        /// links comes from fn_ComputeAgentSegmentAccess.
        /// </summary>
        public static Procedure<IntStringID> iServiceAgentsSegmentsGet = new Procedure<IntStringID>
            (
            "iServiceAgentsSegmentsGet",
            false,
            Parameters("@contactID int"),
            "SELECT segmentID FROM AgentsSegments WHERE contactID = @contactID"
            );

        /// <summary>
        /// Removing a pair that is not stored changes nothing.
        /// </summary>
        public static Procedure<IntStringID, IntStringID> iServiceAgentsSegmentsRemove = new Procedure<IntStringID, IntStringID>
            (
            "iServiceAgentsSegmentsRemove",
            true,
            Parameters("@contactID int", "@segmentID int"),
            "DELETE FROM AgentsSegments WHERE contactID = @contactID AND segmentID = @segmentID"
            );

        /// <summary>
        /// A repeated call is a no-op, so each skill is stored once per agent.
        /// </summary>
        public static Procedure<IntStringID, IntStringID> iServiceAgentsSkillsAdd = new Procedure<IntStringID, IntStringID>
            (
            "iServiceAgentsSkillsAdd",
            true,
            Parameters("@contactID int", "@skillID int"),
            "IF NOT EXISTS (SELECT 1 FROM AgentsSkills WHERE contactID = @contactID AND skillID = @skillID)\r\n    INSERT INTO AgentsSkills(contactID, skillID) VALUES(@contactID, @skillID)"
            );

        /// <summary>
        /// Lists only the skills granted directly to the agent. The full computed set comes from
        /// fn_ComputeAgentSkillAccess.
        /// </summary>
        public static Procedure<IntStringID> iServiceAgentsSkillsGetForContact = new Procedure<IntStringID>
            (
            "iServiceAgentsSkillsGetForContact",
            false,
            Parameters("@contactID int"),
            "SELECT skillID FROM AgentsSkills WHERE contactID = @contactID"
            );

        /// <summary>
        /// Removing a pair that is not stored changes nothing.
        /// </summary>
        public static Procedure<IntStringID, IntStringID> iServiceAgentsSkillsRemove = new Procedure<IntStringID, IntStringID>
            (
            "iServiceAgentsSkillsRemove",
            true,
            Parameters("@contactID int", "@skillID int"),
            "DELETE FROM AgentsSkills WHERE contactID = @contactID AND skillID = @skillID"
            );

        /// <summary>
        /// A new alert starts disabled, with a 60 minute frequency, isAndNotOr set, and no action.
        /// SCOPE_IDENTITY returns this row's ID even when another alert has the same name.
        /// </summary>
        public static Procedure<string> iServiceAlertsAdd = new Procedure<string>
            (
            "iServiceAlertsAdd",
            true,
            Parameters("@name nvarchar(128)"),
            "INSERT INTO Alerts(name, enabled, lastSent, frequencyMinutes, isAndNotOr, actionID) VALUES(@name, 0, NULL, 60, 1, NULL)\r\nSELECT SCOPE_IDENTITY()"
            );

        /// <summary>
        /// The condition IDs are saved in #List before the AlertsConditions rows go; after that
        /// delete the link from the alert to its conditions no longer exists. The topic rows are
        /// removed before the AlertsConditionsUnanswered rows they belong to.
        /// </summary>
        public static Procedure<IntStringID> iServiceAlertsConditionsClear = new Procedure<IntStringID>
            (
            "iServiceAlertsConditionsClear",
            true,
            Parameters(
                                "@alertID int"
                            ),
            "CREATE TABLE #List (unansweredID INT)\r\n" +
                            @"                    INSERT INTO #List (unansweredID) SELECT conditionUnansweredID FROM AlertsConditions WHERE ownerAlertID = @alertID
                    DELETE FROM AlertsConditions WHERE ownerAlertID = @alertID
                    DELETE FROM AlertsConditionsUnansweredTopics WHERE conditionUnansweredID IN (SELECT unansweredID FROM #List)
                    DELETE FROM AlertsConditionsUnanswered WHERE ID IN (SELECT unansweredID FROM #List)"
            );

        /// <summary>
        /// Conditions come back in their stored order. [order] is bracketed because ORDER is a
        /// reserved word.
        /// </summary>
        public static Procedure<IntStringID> iServiceAlertsConditionsGet = new Procedure<IntStringID>
            (
            "iServiceAlertsConditionsGet",
            false,
            Parameters("@alertID int"),
            "SELECT conditionUnansweredID FROM AlertsConditions WHERE ownerAlertID = @alertID ORDER BY [order] ASC"
            );

        /// <summary>
        /// This only inserts. To replace an alert's list, call iServiceAlertsConditionsClear first;
        /// otherwise the old rows stay and the order values can repeat.
        /// </summary>
        public static Procedure<IntStringID, int, IntStringID> iServiceAlertsConditionsSet = new Procedure<IntStringID, int, IntStringID>
            (
            "iServiceAlertsConditionsSet",
            true,
            Parameters("@alertID int", "@order int", "@conditionUnansweredID int"),
            "INSERT INTO AlertsConditions(ownerAlertID, [order], conditionUnansweredID) VALUES(@alertID, @order, @conditionUnansweredID)"
            );

        /// <summary>
        /// Returns the new condition ID through SCOPE_IDENTITY.
        /// </summary>
        public static Procedure<int> iServiceAlertsConditionsUnansweredAdd = new Procedure<int>
            (
            "iServiceAlertsConditionsUnansweredAdd",
            true,
            Parameters("@minutes int"),
            @"INSERT INTO AlertsConditionsUnanswered(minutes) VALUES(@minutes)
                      SELECT SCOPE_IDENTITY()"
            );

        /// <summary>
        /// Returns two result sets: the minutes row, then the topic IDs of the condition.
        /// </summary>
        public static Procedure<IntStringID> iServiceAlertsConditionsUnansweredGetByID = new Procedure<IntStringID>
            (
            "iServiceAlertsConditionsUnansweredGetByID",
            false,
            Parameters(new []{"@conditionID int"}),
            "SELECT minutes FROM AlertsConditionsUnanswered WHERE ID = @conditionID\r\n                    SELECT topicID FROM AlertsConditionsUnansweredTopics WHERE conditionUnansweredID = @conditionID"
            );

        /// <summary>
        /// Only the minutes change; the topic list is kept.
        /// </summary>
        public static Procedure<IntStringID, int> iServiceAlertsConditionsUnansweredModify = new Procedure<IntStringID, int>
            (
            "iServiceAlertsConditionsUnansweredModify",
            true,
            Parameters("@conditionID int", "@minutes int"),
            "UPDATE AlertsConditionsUnanswered SET minutes = @minutes WHERE ID = @conditionID"
            );

        /// <summary>
        /// A repeated call is a no-op, so each topic is stored once per condition.
        /// </summary>
        public static Procedure<IntStringID, IntStringID> iServiceAlertsConditionsUnansweredTopicsAdd = new Procedure<IntStringID, IntStringID>
            (
            "iServiceAlertsConditionsUnansweredTopicsAdd",
            true,
            Parameters("@conditionID int", "@topicID int"),
            "IF NOT EXISTS (SELECT 1 FROM AlertsConditionsUnansweredTopics WHERE conditionUnansweredID = @conditionID AND topicID = @topicID)\r\n    INSERT INTO AlertsConditionsUnansweredTopics(conditionUnansweredID, topicID) VALUES(@conditionID, @topicID)"
            );

        /// <summary>
        /// Removing a topic that is not listed changes nothing.
        /// </summary>
        public static Procedure<IntStringID, IntStringID> iServiceAlertsConditionsUnansweredTopicsRemove = new Procedure<IntStringID, IntStringID>
            (
            "iServiceAlertsConditionsUnansweredTopicsRemove",
            true,
            Parameters("@conditionID int", "@topicID int"),
            "DELETE FROM AlertsConditionsUnansweredTopics WHERE conditionUnansweredID = @conditionID AND topicID = @topicID"
            );

        /// <summary>
        /// The conditions are cleared first, because clearing reads them through the alert's rows.
        /// The alert row goes next. iServiceActionsCleanup runs last, once the alert no longer
        /// holds its actionID, so the action becomes unreferenced and can be removed.
        /// </summary>
        public static Procedure<IntStringID> iServiceAlertsDelete = new Procedure<IntStringID>
            (
            "iServiceAlertsDelete",
            false,
            Parameters(
                                "@alertID int"
                            ),
            @"EXEC iServiceAlertsConditionsClear @alertID
                    DELETE FROM Alerts WHERE ID = @alertID
                    EXEC iServiceActionsCleanup"
            );

        /// <summary>
        /// Returns every alert with its enabled flag; the details come from iServiceAlertsGetByID.
        /// </summary>
        public static Procedure iServiceAlertsGetAll = new Procedure
            (
            "iServiceAlertsGetAll",
            false,
            "SELECT ID, name, enabled FROM Alerts"
            );

        /// <summary>
        /// lastSent is NULL for an alert that has never fired.
        /// </summary>
        public static Procedure<IntStringID> iServiceAlertsGetByID = new Procedure<IntStringID>
            (
            "iServiceAlertsGetByID",
            false,
            Parameters("@alertID int"),
            "SELECT lastSent, frequencyMinutes, isAndNotOr, actionID, enabled FROM Alerts WHERE ID = @alertID"
            );

        /// <summary>
        /// The action and the conditions are set by their own procedures and are not changed here.
        /// </summary>
        public static Procedure<IntStringID, string, int, bool, bool> iServiceAlertsModify = new Procedure<IntStringID, string, int, bool, bool>
            (
            "iServiceAlertsModify",
            true,
            Parameters("@alertID int", "@name nvarchar(128)", "@frequencyMinutes int", "@isAndNotOr bit", "@enabled bit"),
            "UPDATE Alerts SET name = @name, frequencyMinutes = @frequencyMinutes, isAndNotOr = @isAndNotOr, enabled = @enabled WHERE ID = @alertID"
            );

        /// <summary>
        /// Records when the alert last fired. Together with frequencyMinutes, this is what decides
        /// the next run.
        /// </summary>
        public static Procedure<IntStringID, DateTime> iServiceAlertsSent = new Procedure<IntStringID, DateTime>
            (
            "iServiceAlertsSent",
            true,
            Parameters("@alertID int", "@lastSent datetime"),
            "UPDATE Alerts SET lastSent = @lastSent WHERE ID = @alertID"
            );

        /// <summary>
        /// The previous action is not deleted here. It stays until iServiceActionsCleanup finds
        /// nothing refers to it.
        /// </summary>
        public static Procedure<IntStringID, IntStringID> iServiceAlertsSetAction = new Procedure<IntStringID, IntStringID>
            (
            "iServiceAlertsSetAction",
            true,
            Parameters("@alertID int", "@actionID int"),
            "UPDATE Alerts SET actionID = @actionID WHERE ID = @alertID"
            );

        /// <summary>
        /// The new ID is read back by name, so a repeated name returns one row per match.
        /// </summary>
        public static Procedure<string> iServiceAuditDescriptionCodesAdd = new Procedure<string>
            (
            "iServiceAuditDescriptionCodesAdd",
            true,
            Parameters("@name nvarchar(128)"),
            @"INSERT INTO AuditDescriptionCodes(name) VALUES(@name)
                    SELECT ID FROM AuditDescriptionCodes WHERE name = @name"
            );

        /// <summary>
        /// Returns every audit description code with its ID.
        /// </summary>
        public static Procedure iServiceAuditDescriptionCodesList = new Procedure
            (
            "iServiceAuditDescriptionCodesList",
            false,
            @"SELECT ID, name FROM AuditDescriptionCodes"
            );

        /// <summary>
        /// A new response starts with an empty subject and body. It is found again by name within
        /// its owner segment, so the same name in two segments does not mix them up.
        /// </summary>
        public static Procedure<IntStringID, string> iServiceAutoResponsesAdd = new Procedure<IntStringID, string>
            (
            "iServiceAutoResponsesAdd",
            true,
            Parameters("@ownerSegmentID int", "@name nvarchar(128)"),
            @"INSERT INTO AutoResponses(ownerSegmentID, name, subject, bodyHtml) VALUES(@ownerSegmentID, @name, '', '')
                      SELECT ID FROM AutoResponses WHERE name = @name AND ownerSegmentID = @ownerSegmentID"
            );

        /// <summary>
        /// Every column that can name this response is set to NULL, and the include list rows are
        /// deleted, before the AutoResponses row itself goes. Any new column that stores an auto
        /// response ID needs its own line here, or it will keep the ID of a deleted response.
        /// </summary>
        public static Procedure<IntStringID> iServiceAutoResponsesDelete = new Procedure<IntStringID>
            (
            "iServiceAutoResponsesDelete",
            true,
            Parameters("@responseID int"),
            "UPDATE Topics SET autoResponseID = NULL WHERE autoResponseID = @responseID\r\nUPDATE Segments SET defaultAcknowledgeID = NULL WHERE defaultAcknowledgeID = @responseID\r\nUPDATE Segments SET defaultContactCreationID = NULL WHERE defaultContactCreationID = @responseID\r\nUPDATE Segments SET defaultAgentNotifyID = NULL WHERE defaultAgentNotifyID = @responseID\r\nUPDATE Segments SET defaultArticleNotifyID = NULL WHERE defaultArticleNotifyID = @responseID\r\nUPDATE Websites SET passwordResetAutoResponseID = NULL WHERE passwordResetAutoResponseID = @responseID\r\nUPDATE InteractionsResponses SET autoResponseID = NULL WHERE autoResponseID = @responseID\r\nUPDATE MassMailing SET notificationID = NULL WHERE notificationID = @responseID\r\nDELETE FROM AutoResponsesIncludeList WHERE responseID = @responseID\r\nDELETE FROM AutoResponses WHERE ID = @responseID"
            );

        /// <summary>
        /// Lists the segments whose four default response columns name this response. These are the
        /// same columns iServiceAutoResponsesDelete clears, so a caller can show what a delete will
        /// change before running it.
        /// </summary>
        public static Procedure<IntStringID> iServiceAutoResponsesDeleteEffectSegments = new Procedure<IntStringID>
            (
            "iServiceAutoResponsesDeleteEffectSegments",
            false,
            Parameters("@responseID int"),
            "SELECT ID FROM Segments WHERE defaultAcknowledgeID = @responseID OR defaultContactCreationID = @responseID OR defaultAgentNotifyID = @responseID OR defaultArticleNotifyID = @responseID"
            );

        /// <summary>
        /// Lists topics that use the response as their auto response or as their agent
        /// notification.
        /// </summary>
        public static Procedure<IntStringID> iServiceAutoResponsesDeleteEffectTopics = new Procedure<IntStringID>
            (
            "iServiceAutoResponsesDeleteEffectTopics",
            false,
            Parameters("@responseID int"),
            "SELECT ID FROM Topics WHERE autoResponseID = @responseID OR agentNotifyID = @responseID"
            );

        /// <summary>
        /// Lists the websites whose password reset mail uses this response.
        /// </summary>
        public static Procedure<IntStringID> iServiceAutoResponsesDeleteEffectWebsites = new Procedure<IntStringID>
            (
            "iServiceAutoResponsesDeleteEffectWebsites",
            false,
            Parameters("@responseID int"),
            "SELECT ID FROM Websites WHERE passwordResetAutoResponseID = @responseID"
            );

        /// <summary>
        /// Returns two result sets: the response row, then its include list names.
        /// </summary>
        public static Procedure<IntStringID> iServiceAutoResponsesGetByID = new Procedure<IntStringID>
            (
            "iServiceAutoResponsesGetByID",
            false,
            Parameters(new []{"@responseID int"}),
            "SELECT name, description, subject, bodyHtml, noReply, ownerSegmentID FROM AutoResponses WHERE ID = @responseID\r\n                    SELECT listName FROM AutoResponsesIncludeList WHERE responseID = @responseID"
            );

        /// <summary>
        /// Nothing here stops the same list name being added twice. The remove procedure deletes
        /// all copies together.
        /// </summary>
        public static Procedure<IntStringID, string> iServiceAutoResponsesIncludeListAdd = new Procedure<IntStringID, string>
            (
            "iServiceAutoResponsesIncludeListAdd",
            true,
            Parameters("@responseID int", "@listName nvarchar(256)"),
            "INSERT INTO AutoResponsesIncludeList(responseID, listName) VALUES(@responseID, @listName)"
            );

        /// <summary>
        /// Removes every row with this list name for the response.
        /// </summary>
        public static Procedure<IntStringID, string> iServiceAutoResponsesIncludeListRemove = new Procedure<IntStringID, string>
            (
            "iServiceAutoResponsesIncludeListRemove",
            true,
            Parameters("@responseID int", "@listName nvarchar(256)"),
            "DELETE FROM AutoResponsesIncludeList WHERE responseID = @responseID AND listName = @listName"
            );

        /// <summary>
        /// Lists every response with its owner segment.
        /// </summary>
        public static Procedure iServiceAutoResponsesList = new Procedure
            (
            "iServiceAutoResponsesList",
            false,
            "SELECT ID, name, ownerSegmentID FROM AutoResponses"
            );

        /// <summary>
        /// The name is not changed here; iServiceAutoResponsesRename does that. The body is
        /// replaced in full.
        /// </summary>
        public static Procedure<IntStringID, string, string, string, bool> iServiceAutoResponsesModify = new Procedure<IntStringID, string, string, string, bool>
            (
            "iServiceAutoResponsesModify",
            true,
            Parameters("@responseID int", "@description nvarchar(256)", "@subject nvarchar(256)", "@bodyHtml ntext", "@noReply bit"),
            "UPDATE AutoResponses SET description = @description, bodyHtml = @bodyHtml, subject = @subject, noReply = @noReply WHERE ID = @responseID"
            );

        /// <summary>
        /// Only the name changes; references by ID are unaffected.
        /// </summary>
        public static Procedure<IntStringID, string> iServiceAutoResponsesRename = new Procedure<IntStringID, string>
            (
            "iServiceAutoResponsesRename",
            true,
            Parameters("@responseID int", "@name nvarchar(128)"),
            "UPDATE AutoResponses SET name = @name WHERE ID = @responseID"
            );

        /// <summary>
        /// Replaces only the body and leaves subject and flags as they are.
        /// </summary>
        public static Procedure<IntStringID, string> iServiceAutoResponsesSetBody = new Procedure<IntStringID, string>
            (
            "iServiceAutoResponsesSetBody",
            true,
            Parameters("@responseID int", "@bodyHtml ntext"),
            "UPDATE AutoResponses SET bodyHtml = @bodyHtml WHERE ID = @responseID"
            );

        /// <summary>
        /// Returns the matching rows for every website, including the website-independent row whose
        /// websiteID is NULL.
        /// </summary>
        public static Procedure<string, string> iServiceConfigurationForName = new Procedure<string, string>
            (
            "iServiceConfigurationForName",
            false,
            Parameters(
                     "@name nvarchar(256)",
                                  "@application nvarchar(256)"
                             ),
            @"SELECT name, websiteID, json FROM Configuration WHERE name = @name AND application = @application"
            );

        /// <summary>
        /// Returns both the website's own rows and the rows with a NULL websiteID. Which of the two
        /// wins is left to the caller.
        /// </summary>
        public static Procedure<IntStringID, string> iServiceConfigurationForWebsite = new Procedure<IntStringID, string>
            (
            "iServiceConfigurationForWebsite",
            false,
            Parameters(
                                  "@websiteID int",
                                  "@application nvarchar(256)"
                             ),
            @"SELECT name, websiteID, json FROM Configuration WHERE (websiteID = @websiteID OR websiteID IS NULL) AND application = @application"
            );

        /// <summary>
        /// Both the website-independent row and the website's own row can come back, so the caller
        /// has to choose between them.
        /// </summary>
        public static Procedure<string, IntStringID, string> iServiceConfigurationGet = new Procedure<string, IntStringID, string>
            (
            "iServiceConfigurationGet",
            false,
            Parameters(
                     "@name nvarchar(256)",
                                 "@websiteID int",
                                 "@application nvarchar(256)"
                             ),
            @"SELECT name, websiteID, json FROM Configuration WHERE @name = name AND (websiteID IS NULL OR websiteID = @websiteID) AND application = @application"
            );

        public static Procedure<string, IntStringID, string, string> iServiceConfigurationSave = new Procedure<string, IntStringID, string, string>
            (
            "iServiceConfigurationSave",
            false,
            Parameters(
                         "@name nvarchar(256)",
                                 "@websiteID int",
                                  "@application nvarchar(256)",
                                  "@json nvarchar(max)"
                             ),
            "IF (SELECT COUNT(1) FROM Configuration WHERE @name = name AND @application = application AND (websiteID IS NULL AND @websiteID IS NULL OR websiteID = @websiteID)) > 0\r\n" +
                             @"                        UPDATE Configuration SET json = @json WHERE name = @name AND application = @application AND (websiteID IS NULL AND @websiteID IS NULL OR websiteID = @websiteID)
                    ELSE
                        INSERT INTO Configuration(name, websiteID, application, json) VALUES(@name, @websiteID, @application, @json)"
            );

        /// <summary>
        /// New definitions are plain text and are not viewable or editable by the owner, nor an
        /// agent setting; iServiceContactPropertyDefinitionsModify changes that later. The ID is
        /// read back by name across all segments, so a name that is already used returns more than
        /// one row.
        /// </summary>
        public static Procedure<IntStringID, string, bool, bool, bool, bool> iServiceContactPropertyDefinitionsAdd = new Procedure<IntStringID, string, bool, bool, bool, bool>
            (
            "iServiceContactPropertyDefinitionsAdd",
            true,
            Parameters("@ownerSegmentID int", "@name nvarchar(128)", "@isMultiLine bit", "@isShared bit", "@allowMultiple bit", "@hasDescriptions bit"),
            "INSERT INTO ContactPropertyDefinitions(name, ownerSegmentID, valueSpecialType, allowMultiple, hasDescriptions, isMultiLine, isShared, isOwnerViewable, isOwnerEditable, isAgentSetting) VALUES(@name, @ownerSegmentID, 'text', @allowMultiple, @hasDescriptions, @isMultiLine, @isShared, 0, 0, 0)\r\nSELECT ID FROM ContactPropertyDefinitions WHERE name = @name"
            );

        /// <summary>
        /// Deletes only the definition row. Stored values and definitions that refer to it are
        /// dealt with by iServiceContactPropertyDefinitionsDeleteValues and the DeleteEffect
        /// procedures.
        /// </summary>
        public static Procedure<IntStringID> iServiceContactPropertyDefinitionsDelete = new Procedure<IntStringID>
            (
            "iServiceContactPropertyDefinitionsDelete",
            true,
            Parameters("@propertyID int"),
            @"DELETE FROM ContactPropertyDefinitions WHERE ID = @propertyID"
            );

        /// <summary>
        /// Lists contact property definitions whose values are drawn from this one. Each of them is
        /// affected when this definition is deleted.
        /// </summary>
        public static Procedure<IntStringID> iServiceContactPropertyDefinitionsDeleteEffectContactProperties = new Procedure<IntStringID>
            (
            "iServiceContactPropertyDefinitionsDeleteEffectContactProperties",
            false,
            Parameters("@propertyID int"),
            "SELECT ID FROM ContactPropertyDefinitions WHERE valueContactPropertyDefinitionID = @propertyID"
            );

        /// <summary>
        /// Lists interaction property definitions whose values are drawn from this contact
        /// property.
        /// </summary>
        public static Procedure<IntStringID> iServiceContactPropertyDefinitionsDeleteEffectInteractionProperties = new Procedure<IntStringID>
            (
            "iServiceContactPropertyDefinitionsDeleteEffectInteractionProperties",
            false,
            Parameters("@propertyID int"),
            "SELECT ID FROM InteractionsPropertyDefinitions WHERE valueContactPropertyDefinitionID = @propertyID"
            );

        /// <summary>
        /// Counts the stored values, so a caller can warn before deleting values in bulk.
        /// </summary>
        public static Procedure<IntStringID> iServiceContactPropertyDefinitionsDeleteEffectValueCount = new Procedure<IntStringID>
            (
            "iServiceContactPropertyDefinitionsDeleteEffectValueCount",
            false,
            Parameters("@propertyID int"),
            "SELECT COUNT(1) FROM ContactsProperties WHERE propertyID = @propertyID"
            );

        /// <summary>
        /// Removes every contact's values for the property.
        /// </summary>
        public static Procedure<IntStringID> iServiceContactPropertyDefinitionsDeleteValues = new Procedure<IntStringID>
            (
            "iServiceContactPropertyDefinitionsDeleteValues",
            true,
            Parameters("@propertyID int"),
            "DELETE FROM ContactsProperties WHERE propertyID = @propertyID"
            );

        /// <summary>
        /// Returns one row with every setting of the definition, or no row when the ID is unknown.
        /// </summary>
        public static Procedure<IntStringID> iServiceContactPropertyDefinitionsGetByID = new Procedure<IntStringID>
            (
            "iServiceContactPropertyDefinitionsGetByID",
            false,
            Parameters
                        (
                            "@propertyID int"
                        ),
            "SELECT valueAdditionalDetailID, valueContactPropertyDefinitionID, valueSpecialType, ownerSegmentID, isMultiLine, isShared, allowMultiple, hasDescriptions, descriptionAdditionalDetailID, isOwnerViewable, isOwnerEditable, isAgentSetting, tenantDefaultValue, name FROM ContactPropertyDefinitions WHERE ID = @propertyID"
            );

        /// <summary>
        /// Lists every contact property definition with its ID and name.
        /// </summary>
        public static Procedure iServiceContactPropertyDefinitionsList = new Procedure
            (
            "iServiceContactPropertyDefinitionsList",
            false,
            "SELECT ID, name FROM ContactPropertyDefinitions"
            );

        /// <summary>
        /// Every listed column is overwritten, so a caller changing one setting must pass the
        /// current values of all the others. The name is changed only by
        /// iServiceContactPropertyDefinitionsRename.
        /// </summary>
        public static Procedure<IntStringID, IntStringID, IntStringID, string, bool, bool, bool, bool, IntStringID, bool, bool, bool, string> iServiceContactPropertyDefinitionsModify = new Procedure<IntStringID, IntStringID, IntStringID, string, bool, bool, bool, bool, IntStringID, bool, bool, bool, string>
            (
            "iServiceContactPropertyDefinitionsModify",
            true,
            Parameters(
                                "@propertyID int",
                                "@valueAdditionalDetailID int",
                                "@valueContactPropertyDefinitionID int",
                                "@valueSpecialType nvarchar(128)",
                                "@isMultiLine bit",
                                "@isShared bit",
                                "@allowMultiple bit",
                                "@hasDescriptions bit",
                                "@descriptionAdditionalDetailID int",
                                "@isOwnerViewable bit",
                                "@isOwnerEditable bit",
                                "@isAgentSetting bit",
                                "@tenantDefaultValue nvarchar(450)"
                            ),
            @"UPDATE ContactPropertyDefinitions SET isAgentSetting = @isAgentSetting, valueAdditionalDetailID = @valueAdditionalDetailID, valueContactPropertyDefinitionID = @valueContactPropertyDefinitionID, valueSpecialType = @valueSpecialType, isMultiLine = @isMultiLine, isShared = @isShared, allowMultiple = @allowMultiple, hasDescriptions = @hasDescriptions, descriptionAdditionalDetailID = @descriptionAdditionalDetailID, isOwnerViewable = @isOwnerViewable, isOwnerEditable = @isOwnerEditable, tenantDefaultValue = @tenantDefaultValue WHERE ID = @propertyID"
            );

        /// <summary>
        /// Values refer to the definition by ID, so renaming does not touch them. Searches that
        /// look a property up by name, such as 'First Name', stop finding it after a rename.
        /// </summary>
        public static Procedure<IntStringID, string> iServiceContactPropertyDefinitionsRename = new Procedure<IntStringID, string>
            (
            "iServiceContactPropertyDefinitionsRename",
            true,
            Parameters("@propertyID int", "@name nvarchar(128)"),
            "UPDATE ContactPropertyDefinitions SET name = @name WHERE ID = @propertyID"
            );

        /// <summary>
        /// The new ID is read back by typeName, so a repeated name returns one row per match.
        /// </summary>
        public static Procedure<string> iServiceContactTypesAdd = new Procedure<string>
            (
            "iServiceContactTypesAdd",
            true,
            Parameters("@typeName nvarchar(128)"),
            "INSERT INTO ContactTypes(typeName) VALUES(@typeName)\r\nSELECT ID FROM ContactTypes WHERE typeName = @typeName"
            );

        /// <summary>
        /// Permissions are removed before the type. Contacts that still have this typeID are not
        /// changed here; iServiceContactTypesReassign moves them first.
        /// </summary>
        public static Procedure<IntStringID> iServiceContactTypesDelete = new Procedure<IntStringID>
            (
            "iServiceContactTypesDelete",
            true,
            Parameters("@typeID int"),
            @"DELETE FROM Permissions WHERE typeID = @typeID
                    DELETE FROM ContactTypes WHERE ID = @typeID"
            );

        /// <summary>
        /// Returns two result sets: the type name, then the IDs of the rights granted to it.
        /// </summary>
        public static Procedure<IntStringID> iServiceContactTypesGetID = new Procedure<IntStringID>
            (
            "iServiceContactTypesGetID",
            true,
            Parameters(
                            "@typeID int"
                        ),
            @"SELECT typeName FROM ContactTypes WHERE ID = @typeID
                    SELECT rightID FROM Permissions WHERE typeID = @typeID"
            );

        /// <summary>
        /// Lists every contact type with its name.
        /// </summary>
        public static Procedure iServiceContactTypesList = new Procedure
            (
            "iServiceContactTypesList",
            false,
            "SELECT ID, typeName FROM ContactTypes"
            );

        /// <summary>
        /// The inner join leaves out types with no contacts, so a missing type means a count of
        /// zero.
        /// </summary>
        public static Procedure iServiceContactTypesMemberCount = new Procedure
            (
            "iServiceContactTypesMemberCount",
            false,
            @"SELECT t.ID, COUNT(t.ID) FROM ContactTypes t, Contacts c WHERE t.ID = c.typeID GROUP BY t.ID"
            );

        public static Procedure<IntStringID, IntStringID> iServiceContactTypesReassign = new Procedure<IntStringID, IntStringID>
            (
            "iServiceContactTypesReassign",
            true,
            Parameters("@typeID int", "@replaceID int"),
            @"UPDATE Contacts SET typeID = @replaceID WHERE typeID = @typeID"
            );

        /// <summary>
        /// Only the name changes; contacts refer to the type by ID.
        /// </summary>
        public static Procedure<IntStringID, string> iServiceContactTypesRename = new Procedure<IntStringID, string>
            (
            "iServiceContactTypesRename",
            true,
            Parameters("@typeID int", "@name nvarchar(128)"),
            "UPDATE ContactTypes SET typeName = @name WHERE ID = @typeID"
            );

        /// <summary>
        /// A new contact starts with no organization. SCOPE_IDENTITY returns its ID.
        /// </summary>
        public static Procedure<IntStringID> iServiceContactsAdd = new Procedure<IntStringID>
            (
            "iServiceContactsAdd",
            true,
            Parameters("@typeID int"),
            @"INSERT INTO Contacts(organizationID, typeID) VALUES(NULL, @typeID)
                    SELECT SCOPE_IDENTITY()"
            );

        /// <summary>
        /// Returns the ID only when the contact exists; an empty result means it does not.
        /// </summary>
        public static Procedure<IntStringID> iServiceContactsFind = new Procedure<IntStringID>
            (
            "iServiceContactsFind",
            false,
            Parameters("@contactID int"),
            "SELECT ID FROM Contacts WHERE ID = @contactID"
            );

        /// <summary>
        /// Returns no row for an unknown contact.
        /// </summary>
        public static Procedure<IntStringID> iServiceContactsGetType = new Procedure<IntStringID>
            (
            "iServiceContactsGetType",
            false,
            Parameters("@contactID int"),
            "SELECT typeID FROM Contacts WHERE ID = @contactID"
            );

        public static Procedure<IntStringID, string, string, IntStringID> iServiceContactsLoginsAddName = new Procedure<IntStringID, string, string, IntStringID>
            (
            "iServiceContactsLoginsAddName",
            true,
            Parameters("@contactID int", "@email varchar(128)", "@type nvarchar(32)", "@bounceMessageID int"),
            @"INSERT INTO ContactsLogins(contactID, name, type, bounceMessageID) VALUES(@contactID, @email, @type, @bounceMessageID)"
            );

        /// <summary>
        /// This is one contact search part. It keeps only logins of type 'Bounced' whose contact
        /// belongs to a segment listed in #access. LIKE is used as given, so the caller supplies
        /// any % wildcards.
        /// </summary>
        public static Procedure<string, bool> iServiceContactsLoginsBouncedSearch = new Procedure<string, bool>
            (
            "iServiceContactsLoginsBouncedSearch",
            false,
            Parameters("@search varchar(128)", "@combineResults bit"),
            SolriVan.Shared.iService.Database.Procedures.ContactSearchProcedureBody("DISTINCT l.contactID", "ContactsLogins l, ContactsSegments cs, #access a", "l.contactID", "l.contactID = cs.contactID AND cs.segmentID = a.segmentID AND l.type = 'Bounced' AND l.name LIKE @search")
            );

        /// <summary>
        /// A login name can belong to more than one contact, and each match comes back as its own
        /// row.
        /// </summary>
        public static Procedure<string> iServiceContactsLoginsGetFromName = new Procedure<string>
            (
            "iServiceContactsLoginsGetFromName",
            false,
            Parameters("@name varchar(128)"),
            @"SELECT contactID, type, bounceMessageID FROM ContactsLogins WHERE name = @name"
            );

        /// <summary>
        /// Returns every login of the contact with its type.
        /// </summary>
        public static Procedure<IntStringID> iServiceContactsLoginsGetNames = new Procedure<IntStringID>
            (
            "iServiceContactsLoginsGetNames",
            false,
            Parameters("@contactID int"),
            @"SELECT name, type, bounceMessageID FROM ContactsLogins WHERE contactID = @contactID"
            );

        /// <summary>
        /// The contact and name pair picks the row and is never changed here; only the type and the
        /// bounce link are updated.
        /// </summary>
        public static Procedure<IntStringID, string, string, IntStringID> iServiceContactsLoginsModify = new Procedure<IntStringID, string, string, IntStringID>
            (
            "iServiceContactsLoginsModify",
            true,
            Parameters("@contactID int", "@name varchar(128)", "@type nvarchar(32)", "@bounceMessageID int"),
            @"UPDATE ContactsLogins SET type = @type, bounceMessageID = @bounceMessageID WHERE contactID = @contactID AND name = @name"
            );

        /// <summary>
        /// Removes the name from every contact that has it, not from one contact only.
        /// </summary>
        public static Procedure<string> iServiceContactsLoginsRemove = new Procedure<string>
            (
            "iServiceContactsLoginsRemove",
            true,
            Parameters("@name varchar(128)"),
            "DELETE FROM ContactsLogins WHERE name = @name"
            );

        /// <summary>
        /// Search part over login names, limited to contacts in segments listed in #access. The
        /// pattern is used with LIKE as given.
        /// </summary>
        public static Procedure<string, bool> iServiceContactsLoginsSearch = new Procedure<string, bool>
            (
            "iServiceContactsLoginsSearch",
            false,
            Parameters("@search varchar(128)", "@combineResults bit"),
            ContactSearchProcedureBody("DISTINCT l.contactID", "ContactsLogins l, ContactsSegments cs, #access a", "l.contactID", "l.contactID = cs.contactID AND cs.segmentID = a.segmentID AND l.name LIKE @search")
            );

        public static Procedure<IntStringID, IntStringID, IntStringID> iServiceContactsModify = new Procedure<IntStringID, IntStringID, IntStringID>
            (
            "iServiceContactsModify",
            true,
            Parameters("@contactID int", "@organizationID int", "@typeID int"),
            "UPDATE Contacts SET organizationID = @organizationID, typeID = @typeID WHERE ID = @contactID"
            );

        /// <summary>
        /// Returns no row for a contact without a stored password.
        /// </summary>
        public static Procedure<IntStringID> iServiceContactsPasswordGet = new Procedure<IntStringID>
            (
            "iServiceContactsPasswordGet",
            false,
            Parameters("@contactID int"),
            "SELECT saltGuid, passwordHash FROM ContactsPassword WHERE contactID = @contactID"
            );

        /// <summary>
        /// The reset columns are NULL when no reset is pending.
        /// </summary>
        public static Procedure<IntStringID> iServiceContactsPasswordResetCheck = new Procedure<IntStringID>
            (
            "iServiceContactsPasswordResetCheck",
            false,
            Parameters("@contactID int"),
            "SELECT resetGuid, resetTime, resetIP FROM ContactsPassword WHERE contactID = @contactID"
            );

        /// <summary>
        /// Finds the contact for a reset guid. Once iServiceContactsPasswordSet clears the guid,
        /// the same guid stops matching.
        /// </summary>
        public static Procedure<string> iServiceContactsPasswordResetConfirm = new Procedure<string>
            (
            "iServiceContactsPasswordResetConfirm",
            false,
            Parameters("@resetGuid nvarchar(128)"),
            "SELECT contactID, resetTime, resetIP FROM ContactsPassword WHERE resetGuid = @resetGuid"
            );

        /// <summary>
        /// For a contact that already has a row, only the reset columns change; the stored salt and
        /// hash stay, so starting a reset never replaces the password. The given salt and hash are
        /// stored only when the contact has no row yet.
        /// </summary>
        public static Procedure<IntStringID, string, string, string, DateTime, string> iServiceContactsPasswordResetStart = new Procedure<IntStringID, string, string, string, DateTime, string>
            (
            "iServiceContactsPasswordResetStart",
            true,
            Parameters("@contactID int", "@saltGuid nvarchar(128)", "@passwordHash varchar(128)", "@resetGuid nvarchar(128)", "@resetTime datetime", "@resetIP nvarchar(16)"),
            "IF EXISTS (SELECT 1 FROM ContactsPassword WHERE contactID = @contactID)\r\n    UPDATE ContactsPassword SET resetGuid = @resetGuid, resetTime = @resetTime, resetIP = @resetIP WHERE contactID = @contactID\r\nELSE\r\n    INSERT INTO ContactsPassword(contactID, saltGuid, passwordHash, resetGuid, resetTime, resetIP) VALUES(@contactID, @saltGuid, @passwordHash, @resetGuid, @resetTime, @resetIP)"
            );

        /// <summary>
        /// Setting a password also clears resetGuid, resetTime and resetIP, so a pending reset link
        /// stops working once the password is changed.
        /// </summary>
        public static Procedure<IntStringID, string, string> iServiceContactsPasswordSet = new Procedure<IntStringID, string, string>
            (
            "iServiceContactsPasswordSet",
            true,
            Parameters("@contactID int", "@saltGuid nvarchar(128)", "@passwordHash varchar(128)"),
            "IF EXISTS (SELECT 1 FROM ContactsPassword WHERE contactID = @contactID)\r\n    UPDATE ContactsPassword SET saltGuid = @saltGuid, passwordHash = @passwordHash, resetGuid = NULL, resetTime = NULL, resetIP = NULL WHERE contactID = @contactID\r\nELSE\r\n    INSERT INTO ContactsPassword(contactID, saltGuid, passwordHash) VALUES(@contactID, @saltGuid, @passwordHash)"
            );

        /// <summary>
        /// One row is stored per value. valueIndex keeps the order of a multi-value property, and
        /// iServiceContactsPropertiesGetForContact sorts by propertyID and then valueIndex. The
        /// text value is always stored, and the typed columns hold the same value when it has that
        /// type; otherwise they are NULL.
        /// </summary>
        public static Procedure<IntStringID, IntStringID, string, DateTime?, DateTime?, int?, decimal?, string, int> iServiceContactsPropertiesAdd = new Procedure<IntStringID, IntStringID, string, DateTime?, DateTime?, int?, decimal?, string, int>
            (
            "iServiceContactsPropertiesAdd",
            true,
            Parameters(
                                "@contactID int",
                                "@propertyID int",
                                "@value nvarchar(450)",
                                "@propertyDate datetime",
                                "@propertyDatetime datetime2",
                                "@propertyInt int",
                                "@propertyNumber decimal(28,10)",
                                "@description nvarchar(128)",
                                "@valueIndex int"
                            ),
            @"INSERT INTO ContactsProperties(contactID, propertyID, propertyValue, propertyDate, propertyDatetime, propertyInt, propertyNumber, valueDescription, valueIndex) VALUES(@contactID, @propertyID, @value, @propertyDate, @propertyDatetime, @propertyInt, @propertyNumber, @description, @valueIndex)"
            );

        /// <summary>
        /// The audit row copies the value in all its typed forms. created tells whether the value
        /// was added or removed, and specialField names a non-property field when one is audited.
        /// </summary>
        public static Procedure<DateTime, IntStringID, IntStringID, IntStringID, string, string, DateTime?, DateTime?, int?, decimal?, string, bool, string> iServiceContactsPropertiesAuditAdd = new Procedure<DateTime, IntStringID, IntStringID, IntStringID, string, string, DateTime?, DateTime?, int?, decimal?, string, bool, string>
            (
            "iServiceContactsPropertiesAuditAdd",
            true,
            Parameters(
                                "@timeStamp datetime",
                                "@modifierContactID int",
                                "@contactID int",
                                "@propertyID int",
                                "@specialField nvarchar(32)",
                                "@propertyValue nvarchar(450)",
                                "@propertyDate datetime",
                                "@propertyDatetime datetime2",
                                "@propertyInt int",
                                "@propertyNumber decimal(28,10)",
                                "@valueDescription nvarchar(128)",
                                "@created bit",
                                "@description nvarchar(256)"
                            ),
            @"INSERT INTO ContactsPropertiesAudit(timeStamp, modifierContactID, contactID, propertyID, specialField, created, propertyValue, propertyDate, propertyDatetime, propertyInt, propertyNumber, valueDescription, description) VALUES(@timeStamp, @modifierContactID, @contactID, @propertyID, @specialField, @created, @propertyValue, @propertyDate, @propertyDatetime, @propertyInt, @propertyNumber, @valueDescription, @description)"
            );

        /// <summary>
        /// Values come back grouped by property and in valueIndex order within each property.
        /// </summary>
        public static Procedure<IntStringID> iServiceContactsPropertiesGetForContact = new Procedure<IntStringID>
            (
            "iServiceContactsPropertiesGetForContact",
            false,
            Parameters(
                                 "@contactID int"
                            ),
            @"SELECT propertyID, propertyValue, propertyDate, propertyDatetime, propertyInt, propertyNumber, valueDescription FROM ContactsProperties WHERE contactID = @contactID ORDER BY propertyID, valueIndex"
            );

        /// <summary>
        /// The result also includes contacts that have no value at all for the property, since only
        /// a matching value excludes a contact. Contacts are limited to segments in #access.
        /// </summary>
        public static Procedure<IntStringID, string, bool> iServiceContactsPropertiesNotSearch = new Procedure<IntStringID, string, bool>
            (
            "iServiceContactsPropertiesNotSearch",
            false,
            Parameters(
                                "@propertyID int",
                                "@search nvarchar(450)",
                                "@combineResults bit"
                            ),
            ContactSearchProcedureBody(
                                "DISTINCT c.ID",
                                "Contacts c, ContactsSegments cs, #access a",
                                "c.ID",
                                "c.ID = cs.contactID AND cs.segmentID = a.segmentID AND c.ID NOT IN (SELECT cp.contactID FROM ContactsProperties cp WHERE cp.propertyID = @propertyID AND cp.propertyValue LIKE @search)"
                            )
            );

        /// <summary>
        /// Removes all values of the property for the contact. Rewriting a multi-value list means
        /// calling this and then adding each value with its index.
        /// </summary>
        public static Procedure<IntStringID, IntStringID> iServiceContactsPropertiesRemove = new Procedure<IntStringID, IntStringID>
            (
            "iServiceContactsPropertiesRemove",
            true,
            Parameters("@contactID int", "@propertyID int"),
            "DELETE FROM ContactsProperties WHERE contactID = @contactID AND propertyID = @propertyID"
            );

        /// <summary>
        /// Search part matching one property's values with LIKE, limited to contacts in segments
        /// listed in #access.
        /// </summary>
        public static Procedure<IntStringID, string, bool> iServiceContactsPropertiesSearch = new Procedure<IntStringID, string, bool>
            (
            "iServiceContactsPropertiesSearch",
            false,
            Parameters(
                                "@propertyID int",
                                "@search nvarchar(450)",
                                "@combineResults bit"
                            ),
            ContactSearchProcedureBody(
                                "DISTINCT cp.contactID",
                                "ContactsProperties cp, ContactsSegments cs, #access a",
                                "cp.contactID",
                                "cp.contactID = cs.contactID AND cs.segmentID = a.segmentID AND cp.propertyID = @propertyID AND cp.propertyValue LIKE @search"
                            )
            );

        /// <summary>
        /// Like iServiceContactsPropertiesSearch, but over every property of the contact.
        /// </summary>
        public static Procedure<string, bool> iServiceContactsPropertiesSearchAll = new Procedure<string, bool>
            (
            "iServiceContactsPropertiesSearchAll",
            false,
            Parameters(
                                "@search nvarchar(450)",
                                "@combineResults bit"
                            ),
            ContactSearchProcedureBody(
                                "DISTINCT cp.contactID",
                                "ContactsProperties cp, ContactsSegments cs, #access a",
                                "cp.contactID",
                                "cp.contactID = cs.contactID AND cs.segmentID = a.segmentID AND cp.propertyValue LIKE @search"
                            )
            );

        public static Procedure<IntStringID, DateTime, int, bool> iServiceContactsSearchCampaign = new Procedure<IntStringID, DateTime, int, bool>
            (
            "iServiceContactsSearchCampaign",
            false,
            Parameters("@campaignID int", "@joinDate datetime", "@dayOffset int", "@combineResults bit"),
            ContactSearchProcedureBody("DISTINCT cs.contactID", "MassMailingCampaignsStatus cs", "cs.contactID", "cs.campaignID = @campaignID AND cs.joinDate <= @joinDate AND (cs.dayOffset IS NULL OR cs.dayOffset < @dayOffset)")
            );

        /// <summary>
        /// The ID is cast to text so that LIKE can match part of it; for example, '12%' matches 12,
        /// 120 and 1234. Contacts are limited to segments in #access.
        /// </summary>
        public static Procedure<string, bool> iServiceContactsSearchID = new Procedure<string, bool>
            (
            "iServiceContactsSearchID",
            false,
            Parameters("@search nvarchar(128)", "@combineResults bit"),
            ContactSearchProcedureBody("DISTINCT c.ID", "Contacts c, ContactsSegments cs, #access a", "c.ID", "c.ID = cs.contactID AND cs.segmentID = a.segmentID AND CAST(c.ID AS nvarchar(16)) LIKE @search")
            );

        /// <summary>
        /// There is no segment join and no #access, so this also finds contacts that belong to no
        /// segment.
        /// </summary>
        public static Procedure<string, bool> iServiceContactsSearchIDAll = new Procedure<string, bool>
            (
            "iServiceContactsSearchIDAll",
            false,
            Parameters("@search nvarchar(128)", "@combineResults bit"),
            ContactSearchProcedureBody("DISTINCT c.ID", "Contacts c", "c.ID", "CAST(c.ID AS nvarchar(16)) LIKE @search")
            );

        /// <summary>
        /// A repeated call is a no-op, so each pair is stored once.
        /// </summary>
        public static Procedure<IntStringID, IntStringID> iServiceContactsSegmentsAdd = new Procedure<IntStringID, IntStringID>
            (
            "iServiceContactsSegmentsAdd",
            true,
            Parameters("@contactID int", "@segmentID int"),
            "IF NOT EXISTS (SELECT 1 FROM ContactsSegments WHERE contactID = @contactID AND segmentID = @segmentID)\r\n    INSERT INTO ContactsSegments(contactID, segmentID) VALUES(@contactID, @segmentID)"
            );

        /// <summary>
        /// Returns the segments the contact belongs to.
        /// </summary>
        public static Procedure<IntStringID> iServiceContactsSegmentsGet = new Procedure<IntStringID>
            (
            "iServiceContactsSegmentsGet",
            false,
            Parameters("@contactID int"),
            "SELECT segmentID FROM ContactsSegments WHERE contactID = @contactID"
            );

        /// <summary>
        /// Removing a pair that is not stored changes nothing.
        /// </summary>
        public static Procedure<IntStringID, IntStringID> iServiceContactsSegmentsRemove = new Procedure<IntStringID, IntStringID>
            (
            "iServiceContactsSegmentsRemove",
            true,
            Parameters("@contactID int", "@segmentID int"),
            "DELETE FROM ContactsSegments WHERE contactID = @contactID AND segmentID = @segmentID"
            );

        /// <summary>
        /// Matches contacts by the name of a segment they belong to, and only for segments in
        /// #access.
        /// </summary>
        public static Procedure<string, bool> iServiceContactsSegmentsSearch = new Procedure<string, bool>
            (
            "iServiceContactsSegmentsSearch",
            false,
            Parameters("@search nvarchar(128)", "@combineResults bit"),
            ContactSearchProcedureBody("DISTINCT cs.contactID", "ContactsSegments cs, Segments s, #access a", "cs.contactID", "cs.segmentID = s.ID AND cs.segmentID = a.segmentID AND s.name LIKE @search")
            );

        /// <summary>
        /// Returns no row for a contact that has never pinged.
        /// </summary>
        public static Procedure<IntStringID> iServiceContactsSessionsIsActive = new Procedure<IntStringID>
            (
            "iServiceContactsSessionsIsActive",
            false,
            Parameters("@contactID int"),
            "SELECT isActive, lastActivity FROM ContactsSessions WHERE contactID = @contactID"
            );

        /// <summary>
        /// Only an active session is changed, and only then is an audit row written. A second
        /// logout does nothing.
        /// </summary>
        public static Procedure<IntStringID, DateTime, IntStringID> iServiceContactsSessionsLogout = new Procedure<IntStringID, DateTime, IntStringID>
            (
            "iServiceContactsSessionsLogout",
            true,
            Parameters("@contactID int", "@time datetime", "@modifierContactID int"),
            "IF EXISTS (SELECT 1 FROM ContactsSessions WHERE contactID = @contactID AND isActive = 1)\r\nBEGIN\r\n    UPDATE ContactsSessions SET isActive = 0, lastActivity = @time WHERE contactID = @contactID\r\n    INSERT INTO ContactsSessionsAudit(modifyTime, modifierContactID, contactID, isActive, lastActivity) VALUES(@time, @modifierContactID, @contactID, 0, @time)\r\nEND"
            );

        /// <summary>
        /// There are three cases. A contact with no row gets an active row and an audit entry. An
        /// inactive one is made active and audited. An active one only has lastActivity moved, so
        /// routine pings add no audit rows. The final SELECT wraps a subquery so it always returns
        /// exactly one row: NULL when the contact has no session, otherwise one of its guids. TOP 1
        /// without ORDER BY picks any one of them when there are several.
        /// </summary>
        public static Procedure<IntStringID, DateTime, IntStringID> iServiceContactsSessionsPing = new Procedure<IntStringID, DateTime, IntStringID>
            (
            "iServiceContactsSessionsPing",
            true,
            Parameters("@contactID int", "@time datetime", "@modifierContactID int"),
            "IF NOT EXISTS (SELECT 1 FROM ContactsSessions WHERE contactID = @contactID)\r\nBEGIN\r\n    INSERT INTO ContactsSessions(contactID, isActive, lastActivity) VALUES(@contactID, 1, @time)\r\n    INSERT INTO ContactsSessionsAudit(modifyTime, modifierContactID, contactID, isActive, lastActivity) VALUES(@time, @modifierContactID, @contactID, 1, @time)\r\nEND\r\nELSE IF EXISTS (SELECT 1 FROM ContactsSessions WHERE contactID = @contactID AND isActive = 0)\r\nBEGIN\r\n    UPDATE ContactsSessions SET isActive = 1, lastActivity = @time WHERE contactID = @contactID\r\n    INSERT INTO ContactsSessionsAudit(modifyTime, modifierContactID, contactID, isActive, lastActivity) VALUES(@time, @modifierContactID, @contactID, 1, @time)\r\nEND\r\nELSE\r\n    UPDATE ContactsSessions SET lastActivity = @time WHERE contactID = @contactID\r\nSELECT (SELECT TOP 1 guid FROM Sessions WHERE contactID = @contactID)"
            );

        /// <summary>
        /// The segment and description are stored as text, so the audit row stays readable after
        /// the object is gone.
        /// </summary>
        public static Procedure<DateTime, IntStringID, IntStringID, string, string, string, string> iServiceDeletionAuditAdd = new Procedure<DateTime, IntStringID, IntStringID, string, string, string, string>
            (
            "iServiceDeletionAuditAdd",
            true,
            Parameters(
                                "@timeStamp datetime2",
                                "@modifierContactID int",
                                "@objectID int",
                                "@objectType nvarchar(32)",
                                "@objectSegment nvarchar(128)",
                                "@objectDescription nvarchar(512)",
                                "@description nvarchar(512)"
                            ),
            @"INSERT INTO DeletionAudit(timeStamp, modifierContactID, objectID, objectType, objectSegment, objectDescription, description) VALUES(@timeStamp, @modifierContactID, @objectID, @objectType, @objectSegment, @objectDescription, @description)"
            );

        /// <summary>
        /// The new ID is read back by name, so a repeated name returns one row per match.
        /// </summary>
        public static Procedure<string> iServiceDepartmentsAdd = new Procedure<string>
            (
            "iServiceDepartmentsAdd",
            true,
            Parameters("@name nvarchar(128)"),
            "INSERT INTO Departments(name) VALUES(@name)\r\nSELECT ID FROM Departments WHERE name = @name"
            );

        /// <summary>
        /// The link and audit rows for the department are deleted before the Departments row.
        /// </summary>
        public static Procedure<IntStringID> iServiceDepartmentsDelete = new Procedure<IntStringID>
            (
            "iServiceDepartmentsDelete",
            false,
            Parameters("@departmentID int"),
            @"DELETE FROM AgentsDepartments WHERE departmentID = @departmentID
                    DELETE FROM DepartmentsSegments WHERE departmentID = @departmentID
                    DELETE FROM DepartmentsSegmentsAudit WHERE departmentID = @departmentID
                    DELETE FROM DepartmentsSkills WHERE departmentID = @departmentID
                    DELETE FROM Departments WHERE ID = @departmentID"
            );

        /// <summary>
        /// Lists the agents a department delete will unlink, so the caller can report them
        /// beforehand.
        /// </summary>
        public static Procedure<IntStringID> iServiceDepartmentsDeleteEffectAgents = new Procedure<IntStringID>
            (
            "iServiceDepartmentsDeleteEffectAgents",
            false,
            Parameters("@departmentID int"),
            @"SELECT contactID FROM AgentsDepartments WHERE departmentID = @departmentID"
            );

        /// <summary>
        /// Lists every department with its name.
        /// </summary>
        public static Procedure iServiceDepartmentsGetAll = new Procedure
            (
            "iServiceDepartmentsGetAll",
            false,
            "SELECT ID, name FROM Departments"
            );

        /// <summary>
        /// Returns three result sets: the name, the skill IDs, and the segment IDs.
        /// </summary>
        public static Procedure<IntStringID> iServiceDepartmentsGetByID = new Procedure<IntStringID>
            (
            "iServiceDepartmentsGetByID",
            true,
            Parameters
                        (
                            "@departmentID int"
                        ),
            @"SELECT name FROM Departments WHERE ID = @departmentID
                    SELECT skillID FROM DepartmentsSkills WHERE departmentID = @departmentID
                    SELECT segmentID FROM DepartmentsSegments WHERE departmentID = @departmentID"
            );

        /// <summary>
        /// Only the name changes.
        /// </summary>
        public static Procedure<IntStringID, string> iServiceDepartmentsModify = new Procedure<IntStringID, string>
            (
            "iServiceDepartmentsModify",
            true,
            Parameters("@departmentID int", "@name nvarchar(128)"),
            "UPDATE Departments SET name = @name WHERE ID = @departmentID"
            );

        /// <summary>
        /// A repeated call is a no-op, so each pair is stored once.
        /// </summary>
        public static Procedure<IntStringID, IntStringID> iServiceDepartmentsSegmentsAdd = new Procedure<IntStringID, IntStringID>
            (
            "iServiceDepartmentsSegmentsAdd",
            true,
            Parameters("@departmentID int", "@segmentID int"),
            "IF NOT EXISTS (SELECT 1 FROM DepartmentsSegments WHERE departmentID = @departmentID AND segmentID = @segmentID)\r\n    INSERT INTO DepartmentsSegments(departmentID, segmentID) VALUES(@departmentID, @segmentID)"
            );

        /// <summary>
        /// Records who linked or unlinked a segment and when. created tells which of the two
        /// happened.
        /// </summary>
        public static Procedure<DateTime, IntStringID, IntStringID, bool, IntStringID> iServiceDepartmentsSegmentsAuditAdd = new Procedure<DateTime, IntStringID, IntStringID, bool, IntStringID>
            (
            "iServiceDepartmentsSegmentsAuditAdd",
            true,
            Parameters("@timeStamp datetime", "@modifierContactID int", "@departmentID int", "@created bit", "@segmentID int"),
            "INSERT INTO DepartmentsSegmentsAudit(timeStamp, modifierContactID, departmentID, created, segmentID) VALUES(@timeStamp, @modifierContactID, @departmentID, @created, @segmentID)"
            );

        /// <summary>
        /// Removing a pair that is not stored changes nothing.
        /// </summary>
        public static Procedure<IntStringID, IntStringID> iServiceDepartmentsSegmentsRemove = new Procedure<IntStringID, IntStringID>
            (
            "iServiceDepartmentsSegmentsRemove",
            true,
            Parameters("@departmentID int", "@segmentID int"),
            "DELETE FROM DepartmentsSegments WHERE departmentID = @departmentID AND segmentID = @segmentID"
            );

        /// <summary>
        /// A repeated call is a no-op, so each pair is stored once.
        /// </summary>
        public static Procedure<IntStringID, IntStringID> iServiceDepartmentsSkillsAdd = new Procedure<IntStringID, IntStringID>
            (
            "iServiceDepartmentsSkillsAdd",
            true,
            Parameters("@departmentID int", "@skillID int"),
            "IF NOT EXISTS (SELECT 1 FROM DepartmentsSkills WHERE departmentID = @departmentID AND skillID = @skillID)\r\n    INSERT INTO DepartmentsSkills(departmentID, skillID) VALUES(@departmentID, @skillID)"
            );

        /// <summary>
        /// Removing a pair that is not stored changes nothing.
        /// </summary>
        public static Procedure<IntStringID, IntStringID> iServiceDepartmentsSkillsRemove = new Procedure<IntStringID, IntStringID>
            (
            "iServiceDepartmentsSkillsRemove",
            true,
            Parameters("@departmentID int", "@skillID int"),
            "DELETE FROM DepartmentsSkills WHERE departmentID = @departmentID AND skillID = @skillID"
            );

        /// <summary>
        /// The new ID is read back by hash, so a hash that is already stored returns the earlier
        /// row as well. iServiceFilesFind lets a caller check for an existing row and reuse it
        /// before adding.
        /// </summary>
        public static Procedure<string, byte[]> iServiceFilesAdd = new Procedure<string, byte[]>
            (
            "iServiceFilesAdd",
            true,
            Parameters("@hash char(32)", "@data image"),
            "INSERT INTO Files(hash, data) VALUES(@hash, @data)\r\nSELECT ID FROM Files WHERE hash = @hash"
            );

        /// <summary>
        /// Deletes the file data by ID. Attachments still pointing at it are not changed here.
        /// </summary>
        public static Procedure<IntStringID> iServiceFilesDelete = new Procedure<IntStringID>
            (
            "iServiceFilesDelete",
            false,
            Parameters(
                                "@fileID int"
                            ),
            @"DELETE FROM Files WHERE ID = @fileID"
            );

        /// <summary>
        /// Returns every file with this hash. An empty result means the content has not been stored
        /// yet.
        /// </summary>
        public static Procedure<string> iServiceFilesFind = new Procedure<string>
            (
            "iServiceFilesFind",
            false,
            Parameters("@hash char(32)"),
            "SELECT ID FROM Files WHERE hash = @hash"
            );

        /// <summary>
        /// The fileID IS NOT NULL filter is needed. Attachments taken from raw message fragments
        /// have a NULL fileID, and NOT IN against a list that holds a NULL matches no row at all,
        /// which would report no orphans. Only references from InteractionsAttachments count here.
        /// </summary>
        public static Procedure iServiceFilesFindOrphans = new Procedure
            (
            "iServiceFilesFindOrphans",
            false,
            @"SELECT ID FROM Files WHERE ID NOT IN (SELECT fileID FROM InteractionsAttachments WHERE fileID IS NOT NULL)"
            );

        /// <summary>
        /// Returns no row for an unknown ID.
        /// </summary>
        public static Procedure<IntStringID> iServiceFilesGet = new Procedure<IntStringID>
            (
            "iServiceFilesGet",
            false,
            Parameters("@fileID int"),
            "SELECT data FROM Files WHERE ID = @fileID"
            );

        /// <summary>
        /// The new ID is read back by hash, so an earlier message with the same hash comes back
        /// too.
        /// </summary>
        public static Procedure<string, byte[]> iServiceFilesRawMessagesAdd = new Procedure<string, byte[]>
            (
            "iServiceFilesRawMessagesAdd",
            true,
            Parameters("@hash char(32)", "@dataGzip varbinary(max)"),
            @"INSERT INTO FilesRawMessages(hash, dataGzip) VALUES(@hash, @dataGzip)
                    SELECT ID FROM FilesRawMessages WHERE hash = @hash"
            );

        /// <summary>
        /// An empty result means no raw message with this hash is stored.
        /// </summary>
        public static Procedure<string> iServiceFilesRawMessagesFind = new Procedure<string>
            (
            "iServiceFilesRawMessagesFind",
            false,
            Parameters("@hash char(32)"),
            @"SELECT ID FROM FilesRawMessages WHERE hash = @hash"
            );

        /// <summary>
        /// Reads from FilesText, which is the text store the search procedures run FREETEXT over;
        /// it is not Files.
        /// </summary>
        public static Procedure<IntStringID> iServiceFilesTextGet = new Procedure<IntStringID>
            (
            "iServiceFilesTextGet",
            false,
            Parameters("@fileID int"),
            "SELECT data FROM FilesText WHERE ID = @fileID"
            );

        /// <summary>
        /// A new filter matches nothing, does not run all children, and has no action until it is
        /// modified. SCOPE_IDENTITY returns its ID.
        /// </summary>
        public static Procedure<IntStringID, string, bool> iServiceFiltersAdd = new Procedure<IntStringID, string, bool>
            (
            "iServiceFiltersAdd",
            true,
            Parameters("@segmentID int", "@name nvarchar(128)", "@isGroup bit"),
            "INSERT INTO Filters(segmentID, name, matchSubject, matchBody, matchTo, matchFrom, matchContactProperty, matchAttachments, isGroup, runAllChildren) VALUES(@segmentID, @name, 0, 0, 0, 0, 0, 0, @isGroup, 0)\r\nSELECT SCOPE_IDENTITY()"
            );

        /// <summary>
        /// An unknown ID does nothing. The filter's actionID is read and then cleared before
        /// iServiceActionsDelete runs, so the filter no longer refers to the action when it goes.
        /// Next the filter is removed from any group it belongs to, and mailboxes and topics stop
        /// using it. Its own child links are removed last, before the Filters row itself. Child
        /// filters are only unlinked, never deleted.
        /// </summary>
        public static Procedure<IntStringID> iServiceFiltersDelete = new Procedure<IntStringID>
            (
            "iServiceFiltersDelete",
            true,
            Parameters("@filterID int"),
            @"IF (SELECT COUNT (1) FROM Filters WHERE ID = @filterID) > 0
                    BEGIN
				        DECLARE @actionID int
                        SELECT @actionID = actionID FROM Filters WHERE ID = @filterID
                        UPDATE Filters SET actionID = null WHERE ID = @filterID
                        EXEC iServiceActionsDelete @actionID
				        DELETE FROM FiltersGroups WHERE childID = @filterID
				        UPDATE Mailboxes SET filterID = null WHERE filterID = @filterID
				        UPDATE Topics SET filterID = null WHERE filterID = @filterID
                        DELETE FROM FiltersGroups WHERE ownerFilterID = @filterID
                        DELETE FROM Filters WHERE ID = @filterID
                    END"
            );

        /// <summary>
        /// Returns three result sets: the topics and mailboxes that use the filter, and the group
        /// filters that hold it as a child. These are the places iServiceFiltersDelete will change.
        /// </summary>
        public static Procedure<IntStringID> iServiceFiltersDeleteEffects = new Procedure<IntStringID>
            (
            "iServiceFiltersDeleteEffects",
            false,
            Parameters("@filterID int"),
            @"SELECT t.ID, t.name, t.segmentID FROM Topics t WHERE t.filterID = @filterID
                    SELECT m.ID, m.displayName, m.segmentID FROM Mailboxes m WHERE m.filterID = @filterID
                    SELECT f.ID, f.name, f.segmentID FROM Filters f WHERE f.ID IN (SELECT DISTINCT g.ownerFilterID FROM FiltersGroups g WHERE g.childID = @filterID)"
            );

        /// <summary>
        /// Returns two result sets: the filter row, then its child filter IDs in their stored
        /// order.
        /// </summary>
        public static Procedure<IntStringID> iServiceFiltersGetByID = new Procedure<IntStringID>
            (
            "iServiceFiltersGetByID",
            false,
            Parameters(new []{"@filterID int"}),
            "SELECT description, expression, matchSubject, matchBody, matchTo, matchFrom, matchContactProperty, matchAttachments, runAllChildren, actionID, segmentID, isGroup FROM Filters WHERE ID = @filterID\r\n                    SELECT [childID] FROM FiltersGroups WHERE ownerFilterID = @filterID ORDER BY [order] ASC"
            );

        /// <summary>
        /// The caller supplies the order. Nothing here checks that it is unique within the owner or
        /// that the child is not the owner itself.
        /// </summary>
        public static Procedure<IntStringID, IntStringID, int> iServiceFiltersGroupsAdd = new Procedure<IntStringID, IntStringID, int>
            (
            "iServiceFiltersGroupsAdd",
            true,
            Parameters("@ownerFilterID int", "@childID int", "@order int"),
            "INSERT INTO FiltersGroups(ownerFilterID, childID, [order]) VALUES(@ownerFilterID, @childID, @order)"
            );

        /// <summary>
        /// Removes every child of the owner. To rebuild a group, call this and then add the
        /// children again with iServiceFiltersGroupsAdd in order.
        /// </summary>
        public static Procedure<IntStringID> iServiceFiltersGroupsRemove = new Procedure<IntStringID>
            (
            "iServiceFiltersGroupsRemove",
            true,
            Parameters("@ownerFilterID int"),
            "DELETE FROM FiltersGroups WHERE ownerFilterID = @ownerFilterID"
            );

        /// <summary>
        /// Lists every filter with its group flag and segment.
        /// </summary>
        public static Procedure iServiceFiltersList = new Procedure
            (
            "iServiceFiltersList",
            false,
            "SELECT ID, name, isGroup, segmentID FROM Filters"
            );

        /// <summary>
        /// The name, segment, group flag and action are not changed here; every other listed field
        /// is overwritten.
        /// </summary>
        public static Procedure<IntStringID, string, string, bool, bool, bool, bool, bool, bool, bool> iServiceFiltersModify = new Procedure<IntStringID, string, string, bool, bool, bool, bool, bool, bool, bool>
            (
            "iServiceFiltersModify",
            true,
            Parameters("@filterID int", "@description nvarchar(1024)", "@expression nvarchar(1024)", "@matchSubject bit", "@matchBody bit", "@matchTo bit", "@matchFrom bit", "@matchContactProperty bit", "@matchAttachments bit", "@runAllChildren bit"),
            "UPDATE Filters SET description = @description, expression = @expression, matchSubject = @matchSubject, matchBody = @matchBody, matchTo = @matchTo, matchFrom = @matchFrom, matchContactProperty = @matchContactProperty, matchAttachments = @matchAttachments, runAllChildren = @runAllChildren WHERE ID = @filterID"
            );

        /// <summary>
        /// Only the name changes.
        /// </summary>
        public static Procedure<IntStringID, string> iServiceFiltersRename = new Procedure<IntStringID, string>
            (
            "iServiceFiltersRename",
            true,
            Parameters("@filterID int", "@name nvarchar(128)"),
            "UPDATE Filters SET name = @name WHERE ID = @filterID"
            );

        /// <summary>
        /// The previous action is not deleted here. iServiceActionsCleanup removes it once nothing
        /// refers to it.
        /// </summary>
        public static Procedure<IntStringID, IntStringID> iServiceFiltersSetAction = new Procedure<IntStringID, IntStringID>
            (
            "iServiceFiltersSetAction",
            true,
            Parameters("@filterID int", "@actionID int"),
            "UPDATE Filters SET actionID = @actionID WHERE ID = @filterID"
            );

        /// <summary>
        /// The public and private article counts per topic go into two temp tables first. The final
        /// SELECT joins them with LEFT OUTER JOIN, so topics without articles are still listed,
        /// with NULL counts. The temp tables are dropped when the procedure ends.
        /// </summary>
        public static Procedure iServiceFindAnswersCounts = new Procedure
            (
            "iServiceFindAnswersCounts",
            false,
            @"SELECT t.ID AS topicID, COUNT(i.ID) AS articleCount INTO #PublicCount FROM Topics t, Interactions i, InteractionsFindAnswers f, Segments s WHERE t.ID = i.topicID AND i.ID = f.interactionID AND t.segmentID = s.ID AND f.isPublic = 1 GROUP BY t.ID
                    SELECT t.ID AS topicID, COUNT(i.ID) AS articleCount INTO #PrivateCount FROM Topics t, Interactions i, InteractionsFindAnswers f, Segments s WHERE t.ID = i.topicID AND i.ID = f.interactionID AND t.segmentID = s.ID AND f.isPublic = 0 GROUP BY t.ID
                    SELECT t.segmentID, t.ID, t.parentID, t.name, t.isPublic, t.isDeleted, pu.articleCount, pr.articleCount FROM Topics t LEFT OUTER JOIN #PublicCount pu ON t.ID = pu.topicID LEFT OUTER JOIN #PrivateCount pr ON t.ID = pr.topicID ORDER BY t.segmentID"
            );

        /// <summary>
        /// Form actions are read back in ID order, so the insert order is the order the actions run
        /// in.
        /// </summary>
        public static Procedure<IntStringID, IntStringID, string, string> iServiceFormsActionAdd = new Procedure<IntStringID, IntStringID, string, string>
            (
            "iServiceFormsActionAdd",
            true,
            Parameters("@formID int", "@actionID int", "@checkInputID nvarchar(1024)", "@checkValue nvarchar(1024)"),
            @"INSERT INTO FormsActions(formID, actionID, checkInputID, checkValue) VALUES(@formID, @actionID, @checkInputID, @checkValue)"
            );

        /// <summary>
        /// Removes every action link of the form. The Actions rows themselves stay until
        /// iServiceActionsCleanup.
        /// </summary>
        public static Procedure<IntStringID> iServiceFormsActionClear = new Procedure<IntStringID>
            (
            "iServiceFormsActionClear",
            true,
            Parameters("@formID int"),
            @"DELETE FROM FormsActions WHERE formID = @formID"
            );

        /// <summary>
        /// Returns the new form ID through SCOPE_IDENTITY.
        /// </summary>
        public static Procedure<string> iServiceFormsAdd = new Procedure<string>
            (
            "iServiceFormsAdd",
            true,
            Parameters("@name nvarchar(256)"),
            @"INSERT INTO Forms(name) VALUES(@name)
                    SELECT SCOPE_IDENTITY()"
            );

        /// <summary>
        /// Website placeholders store the form ID as text, so they are matched through a cast and
        /// blanked first. FormsActions rows are deleted before iServiceActionsCleanup runs;
        /// otherwise those actions would still be referenced and would survive the cleanup.
        /// </summary>
        public static Procedure<IntStringID> iServiceFormsDelete = new Procedure<IntStringID>
            (
            "iServiceFormsDelete",
            true,
            Parameters(new []{"@formID int"}),
            "UPDATE WebsitesPlaceholders SET value = '' WHERE value = cast(@formID AS NVARCHAR(256))\r\n                    DELETE FROM FormsActions WHERE formID = @formID\r\n                    DELETE FROM Forms WHERE ID = @formID\r\n                    EXEC iServiceActionsCleanup"
            );

        /// <summary>
        /// Uses the same text comparison as iServiceFormsDelete. The websites listed are those
        /// whose placeholder will be blanked.
        /// </summary>
        public static Procedure<IntStringID> iServiceFormsDeleteEffects = new Procedure<IntStringID>
            (
            "iServiceFormsDeleteEffects",
            false,
            Parameters("@formID int"),
            @"SELECT websiteID FROM WebsitesPlaceholders WHERE [value] = CAST(@formID as [nvarchar](256))"
            );

        /// <summary>
        /// Returns two result sets: the form row, then its actions in ID order.
        /// </summary>
        public static Procedure<IntStringID> iServiceFormsGetByID = new Procedure<IntStringID>
            (
            "iServiceFormsGetByID",
            false,
            Parameters(new []{"@formID int"}),
            "SELECT name, description, body, isRegistration, isFullPage, successRedirectUrl, modifierID, modifyTime FROM Forms WHERE ID = @formID\r\n                    SELECT actionID, checkInputID, checkValue FROM FormsActions WHERE formID = @formID ORDER BY ID ASC"
            );

        /// <summary>
        /// Lists every form with the last modifier and modify time.
        /// </summary>
        public static Procedure iServiceFormsList = new Procedure
            (
            "iServiceFormsList",
            false,
            "SELECT ID, name, description, modifierID, modifyTime FROM Forms"
            );

        public static Procedure<IntStringID, string, string, string, bool, bool, string, IntStringID, DateTime?> iServiceFormsModify = new Procedure<IntStringID, string, string, string, bool, bool, string, IntStringID, DateTime?>
            (
            "iServiceFormsModify",
            true,
            Parameters(new []{"@formID int","@name nvarchar(256)","@description nvarchar(1024)","@body ntext","@isRegistration bit","@isFullPage bit","@successRedirectUrl nvarchar(1024)","@modifierID int","@modifyTime datetime"}),
            "UPDATE Forms SET name = @name, description = @description, body = @body, isRegistration = @isRegistration, isFullPage = @isFullPage, successRedirectUrl = @successRedirectUrl, modifierID = @modifierID, modifyTime = @modifyTime WHERE ID = @formID"
            );

        public static Procedure<IntStringID, IntStringID, IntStringID> iServiceInteractionSuperviseCounts = new Procedure<IntStringID, IntStringID, IntStringID>
            (
            "iServiceInteractionSuperviseCounts",
            false,
            Parameters(
                            "@statusID1 int",
                            "@statusID2 int",
                            "@statusID3 int"
                            ),
            @"SELECT i.topicID as topicID, COUNT(i.ID) as Number INTO #OpenCounts FROM Interactions i WHERE (i.statusID = @statusID1 OR i.statusID = @statusID2) GROUP BY i.topicID
                    SELECT * FROM #OpenCounts
                    SELECT i.topicID as topicID, COUNT(i.ID) as Number INTO #PendingCounts FROM Interactions i WHERE (i.statusID = @statusID3) GROUP BY i.topicID
                    SELECT * FROM #PendingCounts"
            );

        /// <summary>
        /// The new ID is read back by name, so a repeated name returns one row per match.
        /// </summary>
        public static Procedure<string> iServiceInteractionTypesAdd = new Procedure<string>
            (
            "iServiceInteractionTypesAdd",
            true,
            Parameters("@name nvarchar(128)"),
            @"INSERT INTO InteractionTypes(name) VALUES(@name)
                    SELECT ID FROM InteractionTypes WHERE name = @name"
            );

        /// <summary>
        /// Lists every interaction type with its ID and name.
        /// </summary>
        public static Procedure iServiceInteractionTypesList = new Procedure
            (
            "iServiceInteractionTypesList",
            false,
            "SELECT ID, name FROM InteractionTypes"
            );

        public static Procedure<IntStringID, string, string, string, IntStringID> iServiceInteractionsAttachmentsAddFromFile = new Procedure<IntStringID, string, string, string, IntStringID>
            (
            "iServiceInteractionsAttachmentsAddFromFile",
            true,
            Parameters("@interactionID int", "@fileName nvarchar(256)", "@contentID nvarchar(128)", "@mimeType nvarchar(128)", "@fileID int"),
            @"INSERT INTO InteractionsAttachments(interactionID, name, mimeType, fileName, contentID, fileID) VALUES(@interactionID, @fileName, @mimeType, @fileName, @contentID, @fileID)
                    SELECT ID FROM InteractionsAttachments WHERE fileID = @fileID AND interactionID = @interactionID AND name = @fileName"
            );

        /// <summary>
        /// The attachment has no file of its own. Its data lives in the raw message fragment, so
        /// fileID stays NULL, which iServiceFilesFindOrphans allows for.
        /// </summary>
        public static Procedure<IntStringID, string, string, string, string, IntStringID> iServiceInteractionsAttachmentsAddFromFragment = new Procedure<IntStringID, string, string, string, string, IntStringID>
            (
            "iServiceInteractionsAttachmentsAddFromFragment",
            true,
            Parameters("@interactionID int", "@name nvarchar(256)", "@fileName nvarchar(256)", "@contentID nvarchar(128)", "@mimeType nvarchar(128)", "@rawMessageFragmentID int"),
            "INSERT INTO InteractionsAttachments(interactionID, name, mimeType, fileName, contentID, fileID, rawMessageFragmentID) VALUES(@interactionID, @name, @mimeType, @fileName, @contentID, NULL, @rawMessageFragmentID)\r\nSELECT SCOPE_IDENTITY()"
            );

        /// <summary>
        /// Exactly one of fileID and rawMessageFragmentID is normally set; the other comes back
        /// NULL.
        /// </summary>
        public static Procedure<IntStringID> iServiceInteractionsAttachmentsGet = new Procedure<IntStringID>
            (
            "iServiceInteractionsAttachmentsGet",
            false,
            Parameters("@attachmentID int"),
            "SELECT name, mimeType, fileName, contentID, fileID, rawMessageFragmentID FROM InteractionsAttachments WHERE ID = @attachmentID"
            );

        /// <summary>
        /// Holds an agent's uploaded file until it is attached to an interaction.
        /// </summary>
        public static Procedure<IntStringID, IntStringID, string, string> iServiceInteractionsAttachmentsPendingAdd = new Procedure<IntStringID, IntStringID, string, string>
            (
            "iServiceInteractionsAttachmentsPendingAdd",
            true,
            Parameters("@agentContactID int", "@fileID int", "@name nvarchar(256)", "@mimeType nvarchar(128)"),
            "INSERT INTO InteractionsAttachmentsPending(agentContactID, fileID, name, mimeType) VALUES(@agentContactID, @fileID, @name, @mimeType)"
            );

        /// <summary>
        /// Both IDs must match, so one interaction's call cannot remove another interaction's
        /// attachment.
        /// </summary>
        public static Procedure<IntStringID, IntStringID> iServiceInteractionsAttachmentsRemove = new Procedure<IntStringID, IntStringID>
            (
            "iServiceInteractionsAttachmentsRemove",
            true,
            Parameters("@interactionID int", "@attachmentID int"),
            "DELETE FROM InteractionsAttachments WHERE interactionID = @interactionID AND ID = @attachmentID"
            );

        /// <summary>
        /// The search procedures read bodies of type 'plain', 'html' and 'note', so a body stored
        /// under another type is not found by iServiceInteractionsSearchBody or
        /// iServiceInteractionsSearchNote.
        /// </summary>
        public static Procedure<IntStringID, string, string> iServiceInteractionsBodiesAdd = new Procedure<IntStringID, string, string>
            (
            "iServiceInteractionsBodiesAdd",
            true,
            Parameters("@interactionID int", "@data nvarchar(max)", "@type nvarchar(32)"),
            @"INSERT INTO InteractionsBodies(interactionID, data, type) VALUES(@interactionID, @data, @type)
                    SELECT SCOPE_IDENTITY()"
            );

        /// <summary>
        /// Deletes one body by its own ID.
        /// </summary>
        public static Procedure<IntStringID> iServiceInteractionsBodiesDelete = new Procedure<IntStringID>
            (
            "iServiceInteractionsBodiesDelete",
            true,
            Parameters("@bodyID int"),
            @"DELETE FROM InteractionsBodies WHERE ID = @bodyID"
            );

        /// <summary>
        /// Returns no row for an unknown ID.
        /// </summary>
        public static Procedure<IntStringID> iServiceInteractionsBodiesGet = new Procedure<IntStringID>
            (
            "iServiceInteractionsBodiesGet",
            false,
            Parameters("@bodyID int"),
            @"SELECT data FROM InteractionsBodies WHERE ID = @bodyID"
            );

        /// <summary>
        /// Replaces the whole body text.
        /// </summary>
        public static Procedure<IntStringID, string> iServiceInteractionsBodiesModify = new Procedure<IntStringID, string>
            (
            "iServiceInteractionsBodiesModify",
            true,
            Parameters("@bodyID int", "@data nvarchar(max)"),
            @"UPDATE InteractionsBodies SET data = @data WHERE ID = @bodyID"
            );

        /// <summary>
        /// Case properties belong to a thread and are keyed by the thread root's ID. Values come
        /// back in property and valueIndex order.
        /// </summary>
        public static Procedure<IntStringID> iServiceInteractionsCasesGet = new Procedure<IntStringID>
            (
            "iServiceInteractionsCasesGet",
            false,
            Parameters(
                                "@threadID int"
                            ),
            @"SELECT p.propertyID, p.propertyValue, p.propertyDate, p.propertyDatetime, p.propertyInt, p.propertyNumber, p.valueDescription FROM InteractionsCasesProperties p WHERE p.threadID = @threadID ORDER BY p.propertyID, p.valueIndex"
            );

        public static Procedure<IntStringID, IntStringID, IntStringID, IntStringID> iServiceInteractionsCasesIsOpen = new Procedure<IntStringID, IntStringID, IntStringID, IntStringID>
            (
            "iServiceInteractionsCasesIsOpen",
            false,
            Parameters("@threadID int", "@status1 int", "@status2 int", "@otherThanID int"),
            @"SELECT COUNT(i.ID) FROM Interactions i WHERE i.threadRootID = @threadID AND (i.statusID = @status1 OR i.statusID = @status2) AND (i.ID <> @otherThanID OR @otherThanID IS NULL)"
            );

        /// <summary>
        /// One row is stored per value, as with contact properties, with valueIndex keeping the
        /// order of multiple values.
        /// </summary>
        public static Procedure<IntStringID, IntStringID, string, DateTime?, DateTime?, int?, decimal?, string, int> iServiceInteractionsCasesPropertiesAdd = new Procedure<IntStringID, IntStringID, string, DateTime?, DateTime?, int?, decimal?, string, int>
            (
            "iServiceInteractionsCasesPropertiesAdd",
            true,
            Parameters(
                                "@threadID int",
                                "@propertyID int",
                                "@value nvarchar(450)",
                                "@propertyDate datetime",
                                "@propertyDatetime datetime2",
                                "@propertyInt int",
                                "@propertyNumber decimal(28,10)",
                                "@description nvarchar(128)",
                                "@valueIndex int"
                            ),
            @"INSERT INTO InteractionsCasesProperties(threadID, propertyID, propertyValue, propertyDate, propertyDatetime, propertyInt, propertyNumber, valueDescription, valueIndex) VALUES(@threadID, @propertyID, @value, @propertyDate, @propertyDatetime, @propertyInt, @propertyNumber, @description, @valueIndex)"
            );

        /// <summary>
        /// This is the audit row for a case property change. It is deleted together with the thread
        /// in iServiceInteractionsDelete.
        /// </summary>
        public static Procedure<DateTime, IntStringID, IntStringID, IntStringID, string, DateTime?, DateTime?, int?, decimal?, string, bool, string> iServiceInteractionsCasesPropertiesAuditAdd = new Procedure<DateTime, IntStringID, IntStringID, IntStringID, string, DateTime?, DateTime?, int?, decimal?, string, bool, string>
            (
            "iServiceInteractionsCasesPropertiesAuditAdd",
            true,
            Parameters(
                                "@timeStamp datetime",
                                "@modifierContactID int",
                                "@threadID int",
                                "@propertyID int",
                                "@propertyValue nvarchar(450)",
                                "@propertyDate datetime",
                                "@propertyDatetime datetime2",
                                "@propertyInt int",
                                "@propertyNumber decimal(28,10)",
                                "@valueDescription nvarchar(128)",
                                "@created bit",
                                "@description nvarchar(256)"
                            ),
            @"INSERT INTO InteractionsCasesPropertiesAudit(timeStamp, modifierContactID, threadID, propertyID, created, propertyValue, propertyDate, propertyDatetime, propertyInt, propertyNumber, valueDescription, description) VALUES(@timeStamp, @modifierContactID, @threadID, @propertyID, @created, @propertyValue, @propertyDate, @propertyDatetime, @propertyInt, @propertyNumber, @valueDescription, @description)"
            );

        /// <summary>
        /// Removes every value of the property for the thread.
        /// </summary>
        public static Procedure<IntStringID, IntStringID> iServiceInteractionsCasesPropertiesRemove = new Procedure<IntStringID, IntStringID>
            (
            "iServiceInteractionsCasesPropertiesRemove",
            true,
            Parameters("@threadID int", "@propertyID int"),
            @"DELETE FROM InteractionsCasesProperties WHERE threadID = @threadID AND propertyID = @propertyID"
            );

        /// <summary>
        /// startTime stays NULL until the chat is answered. Search results report it for that
        /// reason.
        /// </summary>
        public static Procedure<IntStringID, DateTime> iServiceInteractionsChatsAnswer = new Procedure<IntStringID, DateTime>
            (
            "iServiceInteractionsChatsAnswer",
            true,
            Parameters
                        (
                            "@interactionID int",
                            "@time datetime"
                        ),
            @"UPDATE InteractionsChats SET startTime = @time WHERE interactionID = @interactionID"
            );

        /// <summary>
        /// Links a chat guid to its interaction. startTime and keepAliveTime start empty.
        /// </summary>
        public static Procedure<IntStringID, string> iServiceInteractionsChatsCreate = new Procedure<IntStringID, string>
            (
            "iServiceInteractionsChatsCreate",
            true,
            Parameters
                        (
                            "@interactionID int",
                            "@chatGuid nvarchar(64)"
                        ),
            @"INSERT INTO InteractionsChats(interactionID, chatGuid) VALUES(@interactionID, @chatGuid)"
            );

        /// <summary>
        /// Returns no row for an unknown guid.
        /// </summary>
        public static Procedure<string> iServiceInteractionsChatsFind = new Procedure<string>
            (
            "iServiceInteractionsChatsFind",
            false,
            Parameters
                        (
                            "@chatGuid nvarchar(64)"
                        ),
            @"SELECT interactionID FROM InteractionsChats WHERE chatGuid = @chatGuid"
            );

        public static Procedure<IntStringID, IntStringID, DateTime> iServiceInteractionsChatsGetOld = new Procedure<IntStringID, IntStringID, DateTime>
            (
            "iServiceInteractionsChatsGetOld",
            false,
            Parameters(
                            "@status1 int",
                            "@status2 int",
                            "@oldTime datetime"
                        ),
            "SELECT c.interactionID FROM Interactions i, InteractionsChats c WHERE i.ID = c.interactionID AND (i.statusID = @status1 OR i.statusID = @status2) AND (c.keepAliveTime < @oldTime OR c.keepAliveTime IS NULL)"
            );

        /// <summary>
        /// Records the latest keep-alive, which iServiceInteractionsChatsGetOld compares with its
        /// cutoff.
        /// </summary>
        public static Procedure<IntStringID, DateTime> iServiceInteractionsChatsKeepAlive = new Procedure<IntStringID, DateTime>
            (
            "iServiceInteractionsChatsKeepAlive",
            false,
            Parameters
                        (
                            "@interactionID int",
                            "@keepAliveTime datetime"
                        ),
            @"UPDATE InteractionsChats SET keepAliveTime = @keepAliveTime WHERE interactionID = @interactionID"
            );

        /// <summary>
        /// Messages are read back ordered by ID, so the insert order is the display order.
        /// </summary>
        public static Procedure<IntStringID, IntStringID, DateTime, string> iServiceInteractionsChatsMessage = new Procedure<IntStringID, IntStringID, DateTime, string>
            (
            "iServiceInteractionsChatsMessage",
            false,
            Parameters
                        (
                            "@interactionID int",
                            "@contactID int",
                            "@time datetime",
                            "@messageHtml ntext"
                        ),
            @"INSERT INTO InteractionsChatsMessages(interactionID, contactID, time, messageHtml) VALUES(@interactionID, @contactID, @time, @messageHtml)"
            );

        /// <summary>
        /// A composition starts with only a subject. The body files are set elsewhere.
        /// </summary>
        public static Procedure<IntStringID, string> iServiceInteractionsCompositionsCreate = new Procedure<IntStringID, string>
            (
            "iServiceInteractionsCompositionsCreate",
            true,
            Parameters("@interactionID int", "@subject nvarchar(256)"),
            @"INSERT INTO InteractionsCompositions(interactionID, subject) VALUES(@interactionID, @subject)"
            );

        public static Procedure<IntStringID, IntStringID> iServiceInteractionsCompositionsFindUnsent = new Procedure<IntStringID, IntStringID>
            (
            "iServiceInteractionsCompositionsFindUnsent",
            false,
            Parameters("@interactionID int", "@statusID int"),
            "SELECT ID FROM Interactions WHERE responseToID = @interactionID AND statusID = @statusID"
            );

        public static Procedure<IntStringID, string, bool> iServiceInteractionsCompositionsModify = new Procedure<IntStringID, string, bool>
            (
            "iServiceInteractionsCompositionsModify",
            true,
            Parameters("@interactionID int", "@subject nvarchar(256)", "@bodies bit"),
            @"UPDATE InteractionsCompositions SET subject = @subject WHERE interactionID = @interactionID
                    IF @bodies = 1 UPDATE InteractionsCompositions SET bodyFileID = NULL, bodyHtmlFileID = NULL, noteFileID = NULL WHERE interactionID = @interactionID"
            );

        public static Procedure<IntStringID, IntStringID, int, DateTime, IntStringID, IntStringID, IntStringID, IntStringID, string, IntStringID> iServiceInteractionsCreate = new Procedure<IntStringID, IntStringID, int, DateTime, IntStringID, IntStringID, IntStringID, IntStringID, string, IntStringID>
            (
            "iServiceInteractionsCreate",
            true,
            Parameters(
                                "@customerContactID int",
                                "@topicID int",
                                "@magic int",
                                "@timeStamp datetime",
                                "@statusID int",
                                "@typeID int",
                                "@assignedToContactID int",
                                "@modifierContactID int",
                                "@description nvarchar(512)",
                                "@descriptionCode int"
                            ),
            true,
            @"INSERT INTO Interactions(type, customerContactID, topicID, magic, timeStamp, statusID, assignedToContactID, lastToModifyContactID) VALUES(@typeID, @customerContactID, @topicID, @magic, @timeStamp, @statusID, @assignedToContactID, @modifierContactID)
                    DECLARE @interactionID int
                    SELECT @interactionID = ID FROM Interactions WHERE magic = @magic
                    INSERT INTO InteractionsStatusAudit(interactionID, timeStamp, modifierContactID, assignedToContactID, statusID, topicID, description, descriptionCode) VALUES(@interactionID, @timeStamp, @modifierContactID, @assignedToContactID, @statusID, @topicID, @description, @descriptionCode)
                    SELECT @interactionID"
            );

        public static Procedure<IntStringID> iServiceInteractionsDelete = new Procedure<IntStringID>
            (
            "iServiceInteractionsDelete",
            true,
            Parameters(
                            "@ID int"
                            ),
            @" --Disown dependency in any child interactions
                    DECLARE @parentOfDeleted int
                    SELECT @parentOfDeleted = responseToID FROM Interactions WHERE ID = @ID
                    UPDATE Interactions SET responseToID = @parentOfDeleted WHERE responseToID = @ID
                    DECLARE @rootOfDeleted int
                    SELECT @rootOfDeleted = threadRootID FROM Interactions WHERE ID = @ID
                    UPDATE Interactions SET threadRootID = @rootOfDeleted WHERE threadRootID = @ID
                    IF (SELECT COUNT (1) FROM Interactions WHERE (responseToID = @ID OR threadRootID = @ID) AND ID <> @ID) > 0
                    BEGIN
                        DECLARE @newParent int
                        SELECT TOP 1 @newParent = ID FROM Interactions WHERE (threadRootID = @ID OR responseToID = @ID) AND ID <> @ID ORDER BY ID
                        UPDATE Interactions SET responseToID = @newParent WHERE responseToID = @ID
                        UPDATE Interactions SET threadRootID = @newParent WHERE threadRootID = @ID
                        DELETE FROM InteractionsCasesProperties WHERE threadID = @newParent
                        DELETE FROM InteractionsCasesPropertiesAudit WHERE threadID = @newParent
                        UPDATE InteractionsCasesProperties SET threadID = @newParent WHERE threadID = @ID
                        UPDATE InteractionsCasesPropertiesAudit SET threadID = @newParent WHERE threadID = @ID
                    END

                    --RawMessages,RawMessagesFragments,FilesRawMessages deleted through db CASCADE of FilesRawMessage
                    DELETE FRM FROM FilesRawMessages AS FRM
                                INNER JOIN RawMessages AS RM ON FRM.ID=RM.textFileID
                                INNER JOIN InteractionsEmails AS IE ON RM.ID=IE.rawMessageID
                            WHERE IE.interactionID = @ID
                                       
                    --Delete the other references to Interaction
                    DELETE FROM InteractionsFindAnswers WHERE interactionID = @ID
                    DELETE FROM InteractionsFindAnswersFeedback WHERE interactionID = @ID
                    DELETE FROM InteractionsAttachments WHERE interactionID = @ID
                    DELETE FROM SmtpOut WHERE ID IN (SELECT smtpMessageID FROM InteractionsResponses WHERE interactionID = @ID)
                    DELETE FROM InteractionsCompositions WHERE interactionID = @ID
                    DELETE FROM InteractionsEmails WHERE interactionID = @ID
                    DELETE FROM InteractionsEmailsBodiesDecoded WHERE interactionID = @ID
                    DELETE FROM InteractionsBodies WHERE interactionID = @ID
                    DELETE FROM InteractionsForwardExternal WHERE interactionID = @ID
                    DELETE FROM InteractionsProperties WHERE interactionID = @ID
                    DELETE FROM InteractionsPropertiesAudit WHERE interactionID = @ID
                    DELETE FROM InteractionsCasesProperties WHERE threadID = @ID
                    DELETE FROM InteractionsCasesPropertiesAudit WHERE threadID = @ID
                    DELETE FROM InteractionsQuestions WHERE interactionID = @ID
                    DELETE FROM InteractionsResponses WHERE interactionID = @ID
                    DELETE FROM InteractionsStatusAudit WHERE interactionID = @ID
                    DELETE FROM InteractionsChats WHERE interactionID = @ID
                    DELETE FROM InteractionsTags WHERE interactionID = @ID
                    DELETE FROM MassMailingClicks WHERE linkID IN (SELECT ID FROM MassMailingLinks WHERE interactionID = @ID)
                    DELETE FROM MassMailingLinks WHERE interactionID = @ID
                    UPDATE MassMailing SET articleID = null WHERE articleID = @ID
                    UPDATE MassMailingOut SET interactionID = null WHERE interactionID = @ID
                    UPDATE SmtpOut SET interactionIDAttachments = NULL WHERE interactionIDAttachments = @ID
                    UPDATE Interactions SET resolvedByInteractionID = NULL WHERE resolvedByInteractionID = @ID
                    DELETE FROM Interactions WHERE ID = @ID"
            );

        /// <summary>
        /// reCC holds the reply CC list as text. fromAddress is the sender the mail arrived from.
        /// </summary>
        public static Procedure<IntStringID, IntStringID, string, string, string> iServiceInteractionsEmailsCreate = new Procedure<IntStringID, IntStringID, string, string, string>
            (
            "iServiceInteractionsEmailsCreate",
            true,
            Parameters("@interactionID int", "@rawMessageID int", "@subject nvarchar(1024)", "@fromAddress nvarchar(128)", "@reCC ntext"),
            @"INSERT INTO InteractionsEmails(interactionID, rawMessageID, subject, fromAddress, reCC) VALUES(@interactionID, @rawMessageID, @subject, @fromAddress, @reCC)"
            );

        /// <summary>
        /// Returns the interaction created from a raw message, or no row if none was created.
        /// </summary>
        public static Procedure<IntStringID> iServiceInteractionsEmailsFind = new Procedure<IntStringID>
            (
            "iServiceInteractionsEmailsFind",
            false,
            Parameters("@rawMessageID int"),
            "SELECT interactionID FROM InteractionsEmails WHERE rawMessageID = @rawMessageID"
            );

        /// <summary>
        /// Changes only the stored subject; the raw message keeps the original.
        /// </summary>
        public static Procedure<IntStringID, string> iServiceInteractionsEmailsModifySubject = new Procedure<IntStringID, string>
            (
            "iServiceInteractionsEmailsModifySubject",
            true,
            Parameters("@interactionID int", "@subject nvarchar(1024)"),
            "UPDATE InteractionsEmails SET subject = @subject WHERE interactionID = @interactionID"
            );

        /// <summary>
        /// Returns the ID only when the interaction exists.
        /// </summary>
        public static Procedure<IntStringID> iServiceInteractionsFind = new Procedure<IntStringID>
            (
            "iServiceInteractionsFind",
            false,
            Parameters("@interactionID int"),
            "SELECT ID FROM Interactions WHERE ID = @interactionID"
            );

        /// <summary>
        /// The rating counters and viewCount are not given here, so they take the table's defaults;
        /// the increments in Sumit and View start from those values.
        /// </summary>
        public static Procedure<IntStringID, bool> iServiceInteractionsFindAnswersCreate = new Procedure<IntStringID, bool>
            (
            "iServiceInteractionsFindAnswersCreate",
            true,
            Parameters("@interactionID int", "@isPublic bit"),
            "INSERT INTO InteractionsFindAnswers(interactionID, isPublic) VALUES(@interactionID, @isPublic)"
            );

        public static Procedure<IntStringID, IntStringID, string, string> iServiceInteractionsFindAnswersFeedbackGet = new Procedure<IntStringID, IntStringID, string, string>
            (
            "iServiceInteractionsFindAnswersFeedbackGet",
            false,
            Parameters("@interactionID int", "@contactID int", "@sessionGuid nvarchar(128)", "@ipAddress nvarchar(45)"),
            "IF @contactID IS NULL\r\n    SELECT COUNT(1), MAX(timeStamp) FROM InteractionsFindAnswersFeedback WHERE interactionID = @interactionID AND ipAddress = @ipAddress HAVING COUNT(1) > 0\r\nSELECT TOP 1 rating FROM InteractionsFindAnswersFeedback WHERE interactionID = @interactionID AND sessionGuid = @sessionGuid ORDER BY timeStamp DESC\r\nSELECT TOP 1 rating FROM InteractionsFindAnswersFeedback WHERE interactionID = @interactionID AND contactID = @contactID ORDER BY timeStamp DESC"
            );

        public static Procedure<IntStringID, DateTime, int, IntStringID, string, string> iServiceInteractionsFindAnswersFeedbackSumit = new Procedure<IntStringID, DateTime, int, IntStringID, string, string>
            (
            "iServiceInteractionsFindAnswersFeedbackSumit",
            true,
            Parameters("@interactionID int", "@timeStamp datetime", "@rating int", "@contactID int", "@sessionGuid nvarchar(128)", "@ipAddress nvarchar(45)"),
            "INSERT INTO InteractionsFindAnswersFeedback(interactionID, timeStamp, rating, contactID, sessionGuid, ipAddress) VALUES(@interactionID, @timeStamp, @rating, @contactID, @sessionGuid, @ipAddress)\r\nUPDATE InteractionsFindAnswers SET ratingCount1 = ratingCount1 + CASE WHEN @rating = 1 THEN 1 ELSE 0 END, ratingCount2 = ratingCount2 + CASE WHEN @rating = 2 THEN 1 ELSE 0 END, ratingCount3 = ratingCount3 + CASE WHEN @rating = 3 THEN 1 ELSE 0 END, ratingCount4 = ratingCount4 + CASE WHEN @rating = 4 THEN 1 ELSE 0 END, ratingCount5 = ratingCount5 + CASE WHEN @rating = 5 THEN 1 ELSE 0 END WHERE interactionID = @interactionID\r\nSELECT ratingCount1, ratingCount2, ratingCount3, ratingCount4, ratingCount5 FROM InteractionsFindAnswers WHERE interactionID = @interactionID"
            );

        /// <summary>
        /// Changes visibility and the modify time only.
        /// </summary>
        public static Procedure<IntStringID, bool, DateTime> iServiceInteractionsFindAnswersModify = new Procedure<IntStringID, bool, DateTime>
            (
            "iServiceInteractionsFindAnswersModify",
            true,
            Parameters
                        (
                            "@interactionID int",
                            "@isPublic bit",
                            "@modifyTime datetime"
                        ),
            @"UPDATE InteractionsFindAnswers SET isPublic = @isPublic, modifyTime = @modifyTime WHERE interactionID = @interactionID"
            );

        /// <summary>
        /// The count is raised before it is read, so the value returned includes this view.
        /// </summary>
        public static Procedure<IntStringID> iServiceInteractionsFindAnswersView = new Procedure<IntStringID>
            (
            "iServiceInteractionsFindAnswersView",
            true,
            Parameters("@interactionID int"),
            "UPDATE InteractionsFindAnswers SET viewCount = viewCount + 1 WHERE interactionID = @interactionID\r\nSELECT viewCount FROM InteractionsFindAnswers WHERE interactionID = @interactionID"
            );

        /// <summary>
        /// Returns every interaction with this magic; an empty result means none was created.
        /// </summary>
        public static Procedure<IntStringID> iServiceInteractionsFindMagic = new Procedure<IntStringID>
            (
            "iServiceInteractionsFindMagic",
            false,
            Parameters("@magic int"),
            "SELECT ID FROM Interactions WHERE magic = @magic"
            );

        public static Procedure<IntStringID, string> iServiceInteractionsForwardExternalCreate = new Procedure<IntStringID, string>
            (
            "iServiceInteractionsForwardExternalCreate",
            true,
            Parameters(
                                "@interactionID int",
                                "@guid nvarchar(128)"
                            ),
            @"DECLARE @old nvarchar(128)
                    SELECT TOP 1 @old = guid FROM InteractionsForwardExternal WHERE interactionID = @interactionID
                    IF @old IS NOT NULL SELECT @old
                    ELSE BEGIN
                        INSERT INTO InteractionsForwardExternal(interactionID, guid) VALUES(@interactionID, @guid)
                        SELECT @guid
                    END"
            );

        /// <summary>
        /// Returns no row for an unknown guid.
        /// </summary>
        public static Procedure<string> iServiceInteractionsForwardExternalFind = new Procedure<string>
            (
            "iServiceInteractionsForwardExternalFind",
            false,
            Parameters("@guid nvarchar(128)"),
            "SELECT interactionID FROM InteractionsForwardExternal WHERE guid = @guid"
            );

        /// <summary>
        /// Returns no row when the interaction has never been forwarded.
        /// </summary>
        public static Procedure<IntStringID> iServiceInteractionsForwardExternalGet = new Procedure<IntStringID>
            (
            "iServiceInteractionsForwardExternalGet",
            false,
            Parameters("@interactionID int"),
            "SELECT guid FROM InteractionsForwardExternal WHERE interactionID = @interactionID"
            );

        /// <summary>
        /// Returns thirteen result sets in a fixed order, and callers read them by position. A new
        /// set must go at the end, or every reader after the insertion point shifts. The TOP 1
        /// audit row ordered by time ascending gives the creator.
        /// </summary>
        public static Procedure<IntStringID> iServiceInteractionsGet = new Procedure<IntStringID>
            (
            "iServiceInteractionsGet",
            false,
            Parameters("@ID int"),
            @"SELECT responseToID, threadRootID, customerContactID, topicID, timeStamp, statusID, type, assignedToContactID, resolvedByContactID, resolvedTime, approvedByContactID, lastToModifyContactID FROM Interactions WHERE ID = @ID
                    SELECT ID, type FROM InteractionsBodies WHERE interactionID = @ID
                    SELECT rawMessageID, subject, fromAddress, reCC FROM InteractionsEmails WHERE interactionID = @ID
                    SELECT fileID, isPlain FROM InteractionsEmailsBodiesDecoded WHERE interactionID = @ID
                    SELECT subject, bodyFileID, bodyHtmlFileID, noteFileID FROM InteractionsCompositions WHERE interactionID = @ID
                    SELECT destEmail, CC, BCC, autoResponseID, isAutoResponse, wasToCustomer, fromAddress, smtpMessageID FROM InteractionsResponses WHERE interactionID = @ID
                    SELECT fromEmail FROM InteractionsQuestions WHERE interactionID = @ID
                    SELECT f.viewCount, f.ratingCount1, f.ratingCount2, f.ratingCount3, f.ratingCount4, f.ratingCount5, f.isPublic, modifyTime FROM InteractionsFindAnswers f WHERE f.interactionID = @ID
                    SELECT TOP 1 modifierContactID FROM InteractionsStatusAudit WHERE interactionID = @ID ORDER BY timeStamp ASC
                    SELECT startTime, chatGuid, keepAliveTime FROM InteractionsChats where interactionID = @ID
                    SELECT contactID, time, messageHtml FROM InteractionsChatsMessages WHERE interactionID = @ID ORDER BY ID
                    SELECT ID FROM InteractionsAttachments WHERE interactionID = @ID
                    SELECT tag from InteractionsTags WHERE interactionID = @ID"
            );

        public static Procedure<IntStringID> iServiceInteractionsGetOfStatus = new Procedure<IntStringID>
            (
            "iServiceInteractionsGetOfStatus",
            false,
            Parameters("@statusID int"),
            "SELECT ID, customerContactID FROM Interactions WHERE statusID = @statusID"
            );

        /// <summary>
        /// The loop gathers every descendant, not just direct replies. Each pass adds replies to
        /// anything already in #AllIDs and stops when the count no longer grows. For example, with
        /// 11 replying to 10 and 12 replying to 11, the first pass adds 11, the second adds 12, and
        /// the third adds nothing and stops. The NOT IN stops a reply cycle from being added again
        /// and looping forever. The starting interaction is removed afterwards, so only its
        /// descendants are returned. Case properties are matched through the row's own ID or its
        /// thread root.
        /// </summary>
        public static Procedure<IntStringID> iServiceInteractionsHistoryChildren = new Procedure<IntStringID>
            (
            "iServiceInteractionsHistoryChildren",
            false,
            Parameters(
                                "@interactionID int"
                            ),
            @"CREATE TABLE #access ( [segmentID] [int] )
                    CREATE TABLE #AllIDs ( [interactionID] [int] )

                    INSERT INTO #AllIDs(interactionID) VALUES(@interactionID)
                    DECLARE @count int
                    WHILE 1 = 1 BEGIN
                        SET @count = (SELECT COUNT(1) FROM #AllIDs)
                        INSERT INTO #AllIDs (interactionID) SELECT i.ID FROM Interactions i WHERE i.responseToID IN (SELECT interactionID FROM #AllIDs) AND i.ID NOT IN (SELECT interactionID FROM #AllIDs)
                        IF @count = (SELECT COUNT(1) FROM #AllIDs) BREAK
                    END
                    DELETE FROM #AllIDs WHERE interactionID = @interactionID

                    SELECT i.ID, i.responseToID, i.threadRootID, i.statusID, i.customerContactID, i.timeStamp, i.type, i.resolvedTime
                        FROM Interactions i, #AllIDs a WHERE i.ID = a.interactionID
                    SELECT r.interactionID, t.tag FROM #AllIDs r, InteractionsTags t WHERE r.interactionID = t.interactionID
                    SELECT a.interactionID, c.subject FROM InteractionsCompositions c, #AllIDs a WHERE c.interactionID = a.interactionID
                    SELECT a.interactionID, e.subject FROM InteractionsEmails e, #AllIDs a WHERE e.interactionID = a.interactionID

                    --interaction property data
                    SELECT a.interactionID, p.propertyID, p.propertyValue, p.propertyDate, p.propertyDatetime, p.propertyInt, p.propertyNumber, p.valueDescription FROM #AllIDs a, InteractionsProperties p WHERE a.interactionID = p.interactionID ORDER BY p.interactionID, p.propertyID, p.valueIndex
                    SELECT a.interactionID, p.propertyID, p.propertyValue, p.propertyDate, p.propertyDatetime, p.propertyInt, p.propertyNumber, p.valueDescription FROM #AllIDs a, Interactions i, InteractionsCasesProperties p WHERE a.interactionID = i.ID AND (i.ID = p.threadID OR i.threadRootID = p.threadID) ORDER BY p.threadID, p.propertyID, p.valueIndex

                    DROP TABLE #AllIDs
                    DROP TABLE #access"
            );

        /// <summary>
        /// Only interactions in segments the agent can access are considered. The set starts with
        /// the contact's thread roots (ID = threadRootID) plus the contact's interactions that
        /// reply to another contact's interaction. Rows are then kept only where
        /// dbo.fn_ThreadRootForOwner returns the row's own ID. The result sets share the layout of
        /// the MyAccount procedures.
        /// </summary>
        public static Procedure<IntStringID, IntStringID> iServiceInteractionsHistoryThreads = new Procedure<IntStringID, IntStringID>
            (
            "iServiceInteractionsHistoryThreads",
            false,
            Parameters(
                                "@agentID int",
                                "@contactID int"
                            ),
            @"CREATE TABLE #access ( [segmentID] [int] )
                    CREATE TABLE #AllIDs ( [interactionID] [int] )

                    INSERT INTO #access (segmentID) SELECT segmentID FROM dbo.fn_ComputeAgentSegmentAccess(@agentID)

                    INSERT INTO #AllIDs (interactionID) SELECT i.ID FROM Interactions i, Topics t, #access a WHERE i.topicID = t.ID AND t.segmentID = a.segmentID AND i.customerContactID = @contactID AND i.ID = i.threadRootID
                    INSERT INTO #AllIDs (interactionID) SELECT i.ID FROM Interactions i, Interactions r, Topics t, #access a WHERE i.ID <> i.responseToID AND i.responseToID = r.ID AND i.topicID = t.ID AND t.segmentID = a.segmentID AND i.customerContactID = @contactID AND i.customerContactID <> r.customerContactID
                    DELETE FROM #AllIDs WHERE dbo.fn_ThreadRootForOwner(interactionID) <> interactionID

                    SELECT i.ID, i.responseToID, i.threadRootID, i.statusID, i.customerContactID, i.timeStamp, i.type, i.resolvedTime
                        FROM Interactions i, #AllIDs a WHERE i.ID = a.interactionID
                    SELECT r.interactionID, t.tag FROM #AllIDs r, InteractionsTags t WHERE r.interactionID = t.interactionID
                    SELECT a.interactionID, c.subject FROM InteractionsCompositions c, #AllIDs a WHERE c.interactionID = a.interactionID
                    SELECT a.interactionID, e.subject FROM InteractionsEmails e, #AllIDs a WHERE e.interactionID = a.interactionID

                    --interaction property data
                    SELECT a.interactionID, p.propertyID, p.propertyValue, p.propertyDate, p.propertyDatetime, p.propertyInt, p.propertyNumber, p.valueDescription FROM #AllIDs a, InteractionsProperties p WHERE a.interactionID = p.interactionID ORDER BY p.interactionID, p.propertyID, p.valueIndex
                    SELECT a.interactionID, p.propertyID, p.propertyValue, p.propertyDate, p.propertyDatetime, p.propertyInt, p.propertyNumber, p.valueDescription FROM #AllIDs a, Interactions i, InteractionsCasesProperties p WHERE a.interactionID = i.ID AND (i.ID = p.threadID OR i.threadRootID = p.threadID) ORDER BY p.threadID, p.propertyID, p.valueIndex

                    DROP TABLE #AllIDs
                    DROP TABLE #access"
            );

        /// <summary>
        /// #access is empty when the INSERT runs, so its NOT IN is always true and #access receives
        /// the contact's own segments. iService_SubMyAccountFilter then narrows #AllIDs, and the
        /// SELECTs read it after that filter.
        /// </summary>
        public static Procedure<IntStringID, IntStringID, IntStringID, IntStringID, IntStringID> iServiceInteractionsMyAccountAll = new Procedure<IntStringID, IntStringID, IntStringID, IntStringID, IntStringID>
            (
            "iServiceInteractionsMyAccountAll",
            false,
            Parameters(
                                "@contactID int",
                                "@statusSent int",
                                "@statusSentWaiting int",
                                "@statusPublicNote int",
                                "@statusPrivateNote int"
                            ),
            @"CREATE TABLE #access ( [segmentID] [int] )
                    CREATE TABLE #AllIDs ( [interactionID] [int] )

                    INSERT INTO #access (segmentID) SELECT s.segmentID FROM ContactsSegments s WHERE s.contactID = @contactID AND (s.segmentID NOT IN (SELECT segmentID FROM #access))

                    INSERT INTO #AllIDs (interactionID) SELECT i.ID FROM Interactions i, Topics t, #access a WHERE i.topicID = t.ID AND t.segmentID = a.segmentID AND i.customerContactID = @contactID
                    EXEC iService_SubMyAccountFilter @statusSent, @statusSentWaiting, @statusPublicNote, @statusPrivateNote

                    SELECT i.ID, i.responseToID, i.threadRootID, i.statusID, i.customerContactID, i.timeStamp, i.type, i.resolvedTime
                        FROM Interactions i, #AllIDs a WHERE i.ID = a.interactionID
                    SELECT r.interactionID, t.tag FROM #AllIDs r, InteractionsTags t WHERE r.interactionID = t.interactionID
                    SELECT a.interactionID, c.subject FROM InteractionsCompositions c, #AllIDs a WHERE c.interactionID = a.interactionID
                    SELECT a.interactionID, e.subject FROM InteractionsEmails e, #AllIDs a WHERE e.interactionID = a.interactionID

                    --interaction property data
                    SELECT a.interactionID, p.propertyID, p.propertyValue, p.propertyDate, p.propertyDatetime, p.propertyInt, p.propertyNumber, p.valueDescription FROM #AllIDs a, InteractionsProperties p WHERE a.interactionID = p.interactionID ORDER BY p.interactionID, p.propertyID, p.valueIndex
                    SELECT a.interactionID, p.propertyID, p.propertyValue, p.propertyDate, p.propertyDatetime, p.propertyInt, p.propertyNumber, p.valueDescription FROM #AllIDs a, Interactions i, InteractionsCasesProperties p WHERE a.interactionID = i.ID AND (i.ID = p.threadID OR i.threadRootID = p.threadID) ORDER BY p.threadID, p.propertyID, p.valueIndex

                    DROP TABLE #AllIDs
                    DROP TABLE #access"
            );

        /// <summary>
        /// This is the HistoryChildren walk limited to replies by the same customer. A reply from
        /// another contact ends that branch even when the walk could otherwise go deeper. The
        /// starting interaction is removed before filtering, so only descendants are returned.
        /// </summary>
        public static Procedure<IntStringID, IntStringID, IntStringID, IntStringID, IntStringID> iServiceInteractionsMyAccountChildren = new Procedure<IntStringID, IntStringID, IntStringID, IntStringID, IntStringID>
            (
            "iServiceInteractionsMyAccountChildren",
            false,
            Parameters(
                                "@interactionID int",
                                "@statusSent int",
                                "@statusSentWaiting int",
                                "@statusPublicNote int",
                                "@statusPrivateNote int"
                            ),
            @"CREATE TABLE #access ( [segmentID] [int] )
                    CREATE TABLE #AllIDs ( [interactionID] [int] )

                    INSERT INTO #AllIDs(interactionID) VALUES(@interactionID)
                    DECLARE @count int
                    DECLARE @contactID int
                    SELECT @contactID = customerContactID FROM Interactions WHERE ID = @interactionID
                    WHILE 1 = 1 BEGIN
                        SET @count = (SELECT COUNT(1) FROM #AllIDs)
                        INSERT INTO #AllIDs (interactionID) SELECT i.ID FROM Interactions i WHERE i.customerContactID = @contactID AND i.responseToID IN (SELECT interactionID FROM #AllIDs) AND i.ID NOT IN (SELECT interactionID FROM #AllIDs)
                        IF @count = (SELECT COUNT(1) FROM #AllIDs) BREAK
                    END
                    DELETE FROM #AllIDs WHERE interactionID = @interactionID
                    EXEC iService_SubMyAccountFilter @statusSent, @statusSentWaiting, @statusPublicNote, @statusPrivateNote

                    SELECT i.ID, i.responseToID, i.threadRootID, i.statusID, i.customerContactID, i.timeStamp, i.type, i.resolvedTime
                        FROM Interactions i, #AllIDs a WHERE i.ID = a.interactionID
                    SELECT r.interactionID, t.tag FROM #AllIDs r, InteractionsTags t WHERE r.interactionID = t.interactionID
                    SELECT a.interactionID, c.subject FROM InteractionsCompositions c, #AllIDs a WHERE c.interactionID = a.interactionID
                    SELECT a.interactionID, e.subject FROM InteractionsEmails e, #AllIDs a WHERE e.interactionID = a.interactionID

                    --interaction property data
                    SELECT a.interactionID, p.propertyID, p.propertyValue, p.propertyDate, p.propertyDatetime, p.propertyInt, p.propertyNumber, p.valueDescription FROM #AllIDs a, InteractionsProperties p WHERE a.interactionID = p.interactionID ORDER BY p.interactionID, p.propertyID, p.valueIndex
                    SELECT a.interactionID, p.propertyID, p.propertyValue, p.propertyDate, p.propertyDatetime, p.propertyInt, p.propertyNumber, p.valueDescription FROM #AllIDs a, Interactions i, InteractionsCasesProperties p WHERE a.interactionID = i.ID AND (i.ID = p.threadID OR i.threadRootID = p.threadID) ORDER BY p.threadID, p.propertyID, p.valueIndex

                    DROP TABLE #AllIDs
                    DROP TABLE #access"
            );

        /// <summary>
        /// Thread selection matches iServiceInteractionsHistoryThreads, but access comes from the
        /// contact's own segments rather than from an agent. iService_SubMyAccountFilter is then
        /// applied before the result sets are read.
        /// </summary>
        public static Procedure<IntStringID, IntStringID, IntStringID, IntStringID, IntStringID> iServiceInteractionsMyAccountThreads = new Procedure<IntStringID, IntStringID, IntStringID, IntStringID, IntStringID>
            (
            "iServiceInteractionsMyAccountThreads",
            false,
            Parameters(
                                "@contactID int",
                                "@statusSent int",
                                "@statusSentWaiting int",
                                "@statusPublicNote int",
                                "@statusPrivateNote int"
                            ),
            @"CREATE TABLE #access ( [segmentID] [int] )
                    CREATE TABLE #AllIDs ( [interactionID] [int] )

                    INSERT INTO #access (segmentID) SELECT s.segmentID FROM ContactsSegments s WHERE s.contactID = @contactID AND (s.segmentID NOT IN (SELECT segmentID FROM #access))

                    INSERT INTO #AllIDs (interactionID) SELECT i.ID FROM Interactions i, Topics t, #access a WHERE i.topicID = t.ID AND t.segmentID = a.segmentID AND i.customerContactID = @contactID AND i.ID = i.threadRootID
                    INSERT INTO #AllIDs (interactionID) SELECT i.ID FROM Interactions i, Interactions r, Topics t, #access a WHERE i.ID <> i.responseToID AND i.responseToID = r.ID AND i.topicID = t.ID AND t.segmentID = a.segmentID AND i.customerContactID = @contactID AND i.customerContactID <> r.customerContactID
                    DELETE FROM #AllIDs WHERE dbo.fn_ThreadRootForOwner(interactionID) <> interactionID
                    EXEC iService_SubMyAccountFilter @statusSent, @statusSentWaiting, @statusPublicNote, @statusPrivateNote

                    SELECT i.ID, i.responseToID, i.threadRootID, i.statusID, i.customerContactID, i.timeStamp, i.type, i.resolvedTime
                        FROM Interactions i, #AllIDs a WHERE i.ID = a.interactionID
                    SELECT r.interactionID, t.tag FROM #AllIDs r, InteractionsTags t WHERE r.interactionID = t.interactionID
                    SELECT a.interactionID, c.subject FROM InteractionsCompositions c, #AllIDs a WHERE c.interactionID = a.interactionID
                    SELECT a.interactionID, e.subject FROM InteractionsEmails e, #AllIDs a WHERE e.interactionID = a.interactionID

                    --interaction property data
                    SELECT a.interactionID, p.propertyID, p.propertyValue, p.propertyDate, p.propertyDatetime, p.propertyInt, p.propertyNumber, p.valueDescription FROM #AllIDs a, InteractionsProperties p WHERE a.interactionID = p.interactionID ORDER BY p.interactionID, p.propertyID, p.valueIndex
                    SELECT a.interactionID, p.propertyID, p.propertyValue, p.propertyDate, p.propertyDatetime, p.propertyInt, p.propertyNumber, p.valueDescription FROM #AllIDs a, Interactions i, InteractionsCasesProperties p WHERE a.interactionID = i.ID AND (i.ID = p.threadID OR i.threadRootID = p.threadID) ORDER BY p.threadID, p.propertyID, p.valueIndex

                    DROP TABLE #AllIDs
                    DROP TABLE #access"
            );

        /// <summary>
        /// One row is stored per value, with valueIndex keeping the order of multiple values.
        /// </summary>
        public static Procedure<IntStringID, IntStringID, string, DateTime?, DateTime?, int?, decimal?, string, int> iServiceInteractionsPropertiesAdd = new Procedure<IntStringID, IntStringID, string, DateTime?, DateTime?, int?, decimal?, string, int>
            (
            "iServiceInteractionsPropertiesAdd",
            true,
            Parameters(
                                "@interactionID int",
                                "@propertyID int",
                                "@value nvarchar(450)",
                                "@propertyDate datetime",
                                "@propertyDatetime datetime2",
                                "@propertyInt int",
                                "@propertyNumber decimal(28,10)",
                                "@description nvarchar(128)",
                                "@valueIndex int"
                            ),
            @"INSERT INTO InteractionsProperties(interactionID, propertyID, propertyValue, propertyDate, propertyDatetime, propertyInt, propertyNumber, valueDescription, valueIndex) VALUES(@interactionID, @propertyID, @value, @propertyDate, @propertyDatetime, @propertyInt, @propertyNumber, @description, @valueIndex)"
            );

        /// <summary>
        /// The audit row holds the value in all its typed forms and whether it was created or
        /// removed.
        /// </summary>
        public static Procedure<DateTime, IntStringID, IntStringID, IntStringID, string, DateTime?, DateTime?, int?, decimal?, string, bool, string> iServiceInteractionsPropertiesAuditAdd = new Procedure<DateTime, IntStringID, IntStringID, IntStringID, string, DateTime?, DateTime?, int?, decimal?, string, bool, string>
            (
            "iServiceInteractionsPropertiesAuditAdd",
            true,
            Parameters(
                                "@timeStamp datetime",
                                "@modifierContactID int",
                                "@interactionID int",
                                "@propertyID int",
                                "@propertyValue nvarchar(450)",
                                "@propertyDate datetime",
                                "@propertyDatetime datetime2",
                                "@propertyInt int",
                                "@propertyNumber decimal(28,10)",
                                "@valueDescription nvarchar(128)",
                                "@created bit",
                                "@description nvarchar(256)"
                            ),
            @"INSERT INTO InteractionsPropertiesAudit(timeStamp, modifierContactID, interactionID, propertyID, created, propertyValue, propertyDate, propertyDatetime, propertyInt, propertyNumber, valueDescription, description) VALUES(@timeStamp, @modifierContactID, @interactionID, @propertyID, @created, @propertyValue, @propertyDate, @propertyDatetime, @propertyInt, @propertyNumber, @valueDescription, @description)"
            );

        public static Procedure<IntStringID, IntStringID, string> iServiceInteractionsPropertiesFindOldest = new Procedure<IntStringID, IntStringID, string>
            (
            "iServiceInteractionsPropertiesFindOldest",
            false,
            Parameters(
                                "@interactionID int",
                                "@propertyID int",
                                "@value nvarchar(450)"
                            ),
            @";WITH properties (interactionID) AS
                    (
                    SELECT ip.interactionID
                    FROM InteractionsProperties as ip
                    WHERE ip.interactionID < @interactionID
                    AND ip.propertyID = @propertyID
                    AND ip.propertyValue = @value
                    UNION ALL
                    SELECT icp.threadID
                    FROM InteractionsCasesProperties as icp
                    WHERE icp.threadID < @interactionID
                    AND icp.propertyID = @propertyID
                    AND icp.propertyValue = @value
                    )--properties
                    SELECT TOP 1 interactionID from properties
                    ORDER BY interactionID ASC"
            );

        /// <summary>
        /// Values come back grouped by property and in valueIndex order.
        /// </summary>
        public static Procedure<IntStringID> iServiceInteractionsPropertiesGetForInteraction = new Procedure<IntStringID>
            (
            "iServiceInteractionsPropertiesGetForInteraction",
            false,
            Parameters(
                                 "@interactionID int"
                            ),
            @"SELECT propertyID, propertyValue, propertyDate, propertyDatetime, propertyInt, propertyNumber, valueDescription FROM InteractionsProperties WHERE interactionID = @interactionID ORDER BY propertyID, valueIndex"
            );

        /// <summary>
        /// Removes every value of the property for the interaction.
        /// </summary>
        public static Procedure<IntStringID, IntStringID> iServiceInteractionsPropertiesRemove = new Procedure<IntStringID, IntStringID>
            (
            "iServiceInteractionsPropertiesRemove",
            true,
            Parameters("@interactionID int", "@propertyID int"),
            "DELETE FROM InteractionsProperties WHERE interactionID = @interactionID AND propertyID = @propertyID"
            );

        /// <summary>
        /// There are two parts. The first matches the interaction's own properties. The second
        /// matches case properties of its thread, joined through threadRootID, or through the
        /// interaction's own ID when it has no root. An interaction found by both parts is added to
        /// #PartIDs twice, and the DISTINCT in iService_SubInteractionSearchAnd removes the copy.
        /// </summary>
        public static Procedure<IntStringID, string, DateTime?, DateTime?, bool> iServiceInteractionsPropertiesSearch = new Procedure<IntStringID, string, DateTime?, DateTime?, bool>
            (
            "iServiceInteractionsPropertiesSearch",
            false,
            Parameters(
                                "@propertyID int",
                                "@search nvarchar(450)",
                                "@timeStart datetime",
                                "@timeEnd datetime",
                                "@combineResults bit"
                            ),
            SearchProcedureBody(
                                "DISTINCT i.ID",
                                "InteractionsProperties ip, Interactions i, Topics t, #access a",
                                "i.ID",
                                "i.timeStamp",
                                "i.topicID = t.ID AND t.segmentID = a.segmentID AND i.ID = ip.interactionID AND ip.propertyID = @propertyID AND ip.propertyValue LIKE @search"
                            ) + "\r\n" +
                            SearchProcedureBody(
                                "DISTINCT i.ID",
                                "InteractionsCasesProperties cp, Interactions i, Topics t, #access a",
                                "i.ID",
                                "i.timeStamp",
                                "i.topicID = t.ID AND t.segmentID = a.segmentID AND (i.threadRootID = cp.threadID OR (i.threadRootID IS NULL AND i.ID = cp.threadID)) AND cp.propertyID = @propertyID AND cp.propertyValue LIKE @search"
                            )
            );

        /// <summary>
        /// Like iServiceInteractionsPropertiesSearch, but over every property rather than one.
        /// </summary>
        public static Procedure<string, DateTime?, DateTime?, bool> iServiceInteractionsPropertiesSearchAll = new Procedure<string, DateTime?, DateTime?, bool>
            (
            "iServiceInteractionsPropertiesSearchAll",
            false,
            Parameters(
                                "@search nvarchar(450)",
                                "@timeStart datetime",
                                "@timeEnd datetime",
                                "@combineResults bit"
                            ),
            SearchProcedureBody(
                                "DISTINCT i.ID",
                                "InteractionsProperties ip, Interactions i, Topics t, #access a",
                                "i.ID",
                                "i.timeStamp",
                                "i.topicID = t.ID AND t.segmentID = a.segmentID AND i.ID = ip.interactionID AND ip.propertyValue LIKE @search"
                            ) + "\r\n" +
                            SearchProcedureBody(
                                "DISTINCT i.ID",
                                "InteractionsCasesProperties cp, Interactions i, Topics t, #access a",
                                "i.ID",
                                "i.timeStamp",
                                "i.topicID = t.ID AND t.segmentID = a.segmentID AND (i.threadRootID = cp.threadID OR (i.threadRootID IS NULL AND i.ID = cp.threadID)) AND cp.propertyValue LIKE @search"
                            )
            );

        /// <summary>
        /// New definitions are plain text with the 'Thread' purpose. The ID is read back by name,
        /// so a name that is already used returns more than one row.
        /// </summary>
        public static Procedure<IntStringID, string, bool, bool, bool, bool> iServiceInteractionsPropertyDefinitionsAdd = new Procedure<IntStringID, string, bool, bool, bool, bool>
            (
            "iServiceInteractionsPropertyDefinitionsAdd",
            true,
            Parameters("@ownerSegmentID int", "@name nvarchar(128)", "@isMultiLine bit", "@isShared bit", "@allowMultiple bit", "@isRequired bit"),
            @"INSERT INTO InteractionsPropertyDefinitions(valueSpecialType, ownerSegmentID, name, isMultiLine, isShared, allowMultiple, isRequired, purpose) VALUES('text', @ownerSegmentID, @name, @isMultiLine, @isShared, @allowMultiple, @isRequired, 'Thread')
                    SELECT ID FROM InteractionsPropertyDefinitions WHERE name = @name"
            );

        /// <summary>
        /// Audit rows are removed before the values they describe, and case values go the same way,
        /// before the definition itself. Skills and topic links that use the property are not
        /// removed here; iServiceInteractionsPropertyDefinitionsDeleteEffects lists them.
        /// </summary>
        public static Procedure<IntStringID> iServiceInteractionsPropertyDefinitionsDelete = new Procedure<IntStringID>
            (
            "iServiceInteractionsPropertyDefinitionsDelete",
            false,
            Parameters("@propertyID int"),
            @"EXEC iServiceActionsDelete NULL
                    DELETE FROM InteractionsPropertiesAudit WHERE propertyID = @propertyID
                    DELETE FROM InteractionsProperties WHERE propertyID = @propertyID
                    DELETE FROM InteractionsCasesPropertiesAudit WHERE propertyID = @propertyID
                    DELETE FROM InteractionsCasesProperties WHERE propertyID = @propertyID
                    DELETE FROM InteractionsPropertyDefinitions WHERE ID = @propertyID"
            );

        /// <summary>
        /// Returns three result sets: the value count, the skills tied to the property, and the
        /// topics that show it.
        /// </summary>
        public static Procedure<IntStringID> iServiceInteractionsPropertyDefinitionsDeleteEffects = new Procedure<IntStringID>
            (
            "iServiceInteractionsPropertyDefinitionsDeleteEffects",
            false,
            Parameters("@propertyID int"),
            @"SELECT COUNT(1) FROM InteractionsProperties WHERE propertyID = @propertyID
                    SELECT ID FROM Skills WHERE propertyID = @propertyID
                    SELECT ownerTopicID FROM TopicsProperties WHERE interactionPropertyDefinitionID = @propertyID"
            );

        /// <summary>
        /// Returns one row with every setting, or no row for an unknown ID.
        /// </summary>
        public static Procedure<IntStringID> iServiceInteractionsPropertyDefinitionsGetByID = new Procedure<IntStringID>
            (
            "iServiceInteractionsPropertyDefinitionsGetByID",
            false,
            Parameters("@propertyID int"),
            @"SELECT valueAdditionalDetailID, valueContactPropertyDefinitionID, valueSpecialType, ownerSegmentID, isMultiLine, isShared, allowMultiple, descriptionAdditionalDetailID, isOwnerViewable, isOwnerEditable, purpose, hasDescriptions, isRequired FROM InteractionsPropertyDefinitions WHERE ID = @propertyID"
            );

        /// <summary>
        /// Lists every interaction property definition with its ID and name.
        /// </summary>
        public static Procedure iServiceInteractionsPropertyDefinitionsList = new Procedure
            (
            "iServiceInteractionsPropertyDefinitionsList",
            false,
            "SELECT ID, name FROM InteractionsPropertyDefinitions"
            );

        /// <summary>
        /// Every listed field is overwritten; the name changes only through
        /// iServiceInteractionsPropertyDefinitionsRename.
        /// </summary>
        public static Procedure<IntStringID, IntStringID, IntStringID, string, bool, bool, bool, IntStringID, bool, bool, string, bool, bool> iServiceInteractionsPropertyDefinitionsModify = new Procedure<IntStringID, IntStringID, IntStringID, string, bool, bool, bool, IntStringID, bool, bool, string, bool, bool>
            (
            "iServiceInteractionsPropertyDefinitionsModify",
            true,
            Parameters("@propertyID int", "@valueAdditionalDetailID int", "@valueContactPropertyDefinitionID int", "@valueSpecialType nvarchar(128)", "@isMultiLine bit", "@isShared bit", "@allowMultiple bit", "@descriptionAdditionalDetailID int", "@isOwnerViewable bit", "@isOwnerEditable bit", "@purpose nvarchar(32)", "@hasDescriptions bit", "@isRequired bit"),
            @"UPDATE InteractionsPropertyDefinitions SET hasDescriptions = @hasDescriptions, purpose = @purpose, valueAdditionalDetailID = @valueAdditionalDetailID, valueContactPropertyDefinitionID = @valueContactPropertyDefinitionID, valueSpecialType = @valueSpecialType, isMultiLine = @isMultiLine, isShared = @isShared, allowMultiple = @allowMultiple, descriptionAdditionalDetailID = @descriptionAdditionalDetailID, isOwnerViewable = @isOwnerViewable, isOwnerEditable = @isOwnerEditable, isRequired = @isRequired WHERE ID = @propertyID"
            );

        /// <summary>
        /// Values refer to the definition by ID, so they are unaffected.
        /// </summary>
        public static Procedure<IntStringID, string> iServiceInteractionsPropertyDefinitionsRename = new Procedure<IntStringID, string>
            (
            "iServiceInteractionsPropertyDefinitionsRename",
            true,
            Parameters("@propertyID int", "@name nvarchar(128)"),
            "UPDATE InteractionsPropertyDefinitions SET name = @name WHERE ID = @propertyID"
            );

        /// <summary>
        /// The day row has a NULL time, so the DELETE, which only takes rows with a time, leaves it
        /// and removes that day's minute rows. A finished day is left with one summary row.
        /// </summary>
        public static Procedure<DateTime, int, IntStringID> iServiceInteractionsPurgeAuditDay = new Procedure<DateTime, int, IntStringID>
            (
            "iServiceInteractionsPurgeAuditDay",
            true,
            Parameters(
                                "@day datetime2",
                                "@count int",
                                "@interactionID int"
                            ),
            @"INSERT INTO InteractionsPurgeAudit(day, count, interactionID) VALUES(@day, @count, @interactionID)
                    DELETE FROM InteractionsPurgeAudit WHERE day = @day AND time IS NOT NULL"
            );

        /// <summary>
        /// Minute rows carry a time. They stay until iServiceInteractionsPurgeAuditDay folds their
        /// day into a summary row.
        /// </summary>
        public static Procedure<DateTime, DateTime, int, IntStringID> iServiceInteractionsPurgeAuditMinute = new Procedure<DateTime, DateTime, int, IntStringID>
            (
            "iServiceInteractionsPurgeAuditMinute",
            true,
            Parameters(
                                "@day datetime2",
                                "@time datetime2",
                                "@count int",
                                "@interactionID int"
                            ),
            @"INSERT INTO InteractionsPurgeAudit(day, time, count, interactionID) VALUES(@day, @time, @count, @interactionID)"
            );

        public static Procedure<DateTime> iServiceInteractionsPurgeAuditOld = new Procedure<DateTime>
            (
            "iServiceInteractionsPurgeAuditOld",
            false,
            Parameters(
                                "@day datetime2"
                            ),
            @"SELECT day, count, interactionID FROM InteractionsPurgeAudit WHERE day <> @day AND time IS NOT NULL"
            );

        /// <summary>
        /// Stores the address a question came from. Search results show it as fromEmail.
        /// </summary>
        public static Procedure<IntStringID, string> iServiceInteractionsQuestionsCreate = new Procedure<IntStringID, string>
            (
            "iServiceInteractionsQuestionsCreate",
            true,
            Parameters("@interactionID int", "@fromEmail nvarchar(256)"),
            "INSERT INTO InteractionsQuestions(interactionID, fromEmail) VALUES(@interactionID, @fromEmail)"
            );

        /// <summary>
        /// isAutoResponse and autoResponseID are what iServiceInteractionsResponsesFindRecent
        /// counts. wasToCustomer is what iService_SubMyAccountFilter reads.
        /// </summary>
        public static Procedure<IntStringID, IntStringID, string, string, string, IntStringID, bool, bool, string> iServiceInteractionsResponsesCreate = new Procedure<IntStringID, IntStringID, string, string, string, IntStringID, bool, bool, string>
            (
            "iServiceInteractionsResponsesCreate",
            true,
            Parameters(new []{"@interactionID int","@smtpMessageID int","@destEmail nvarchar(256)","@CC ntext","@BCC ntext","@autoResponseID int","@isAutoResponse bit","@wasToCustomer bit","@fromAddress nvarchar(256)"}),
            "INSERT INTO InteractionsResponses(interactionID, smtpMessageID, destEmail, CC, BCC, isAutoResponse, wasToCustomer, fromAddress, autoResponseID) VALUES(@interactionID, @smtpMessageID, @destEmail, @CC, @BCC, @isAutoResponse, @wasToCustomer, @fromAddress, @autoResponseID)"
            );

        public static Procedure<IntStringID, DateTime, string, IntStringID> iServiceInteractionsResponsesFindRecent = new Procedure<IntStringID, DateTime, string, IntStringID>
            (
            "iServiceInteractionsResponsesFindRecent",
            false,
            Parameters("@customerContactID int", "@time datetime", "@fromAddress nvarchar(256)", "@autoResponseID int"),
            "SELECT COUNT(1) FROM InteractionsResponses r, Interactions i WHERE r.interactionID = i.ID AND i.customerContactID = @customerContactID AND i.timeStamp >= @time AND r.fromAddress = @fromAddress AND r.autoResponseID = @autoResponseID AND r.isAutoResponse = 1"
            );

        /// <summary>
        /// Search part for interactions assigned to the agent, limited to segments in #access and
        /// to the time range on timeStamp.
        /// </summary>
        public static Procedure<IntStringID, DateTime?, DateTime?, bool> iServiceInteractionsSearchAssigned = new Procedure<IntStringID, DateTime?, DateTime?, bool>
            (
            "iServiceInteractionsSearchAssigned",
            false,
            Parameters("@agentID int", "@timeStart datetime", "@timeEnd datetime", "@combineResults bit"),
            SearchProcedureBody("DISTINCT i.ID", "Interactions i, Topics t, #access a", "i.ID", "i.timeStamp", "i.topicID = t.ID AND t.segmentID = a.segmentID AND i.assignedToContactID = @agentID")
            );

        /// <summary>
        /// The select uses at.interactionID while the combine test uses i.ID; the join makes the
        /// two equal. The name and the file name are both searched.
        /// </summary>
        public static Procedure<string, DateTime?, DateTime?, bool> iServiceInteractionsSearchAttachmentName = new Procedure<string, DateTime?, DateTime?, bool>
            (
            "iServiceInteractionsSearchAttachmentName",
            false,
            Parameters("@search nvarchar(128)", "@timeStart datetime", "@timeEnd datetime", "@combineResults bit"),
            SolriVan.Shared.iService.Database.Procedures.SearchProcedureBody("DISTINCT at.interactionID", "InteractionsAttachments at, Interactions i, Topics t, #access a", "i.ID", "i.timeStamp", "at.interactionID = i.ID AND i.topicID = t.ID AND t.segmentID = a.segmentID AND (at.name LIKE @search OR at.fileName LIKE @search)")
            );

        /// <summary>
        /// FREETEXT needs a full-text index on the searched columns. Each of the three parts skips
        /// IDs already in #PartIDs, so a later part does not add what an earlier part found, and
        /// each part is capped at 2500 rows. TOP without ORDER BY means which 2500 are kept is not
        /// defined.
        /// </summary>
        public static Procedure<string, DateTime?, DateTime?, bool> iServiceInteractionsSearchBody = new Procedure<string, DateTime?, DateTime?, bool>
            (
            "iServiceInteractionsSearchBody",
            false,
            Parameters(
                                "@search nvarchar(128)",
                                "@timeStart datetime",
                                "@timeEnd datetime",
                                "@combineResults bit"
                            ),
            SearchProcedureBody(
                                    "DISTINCT TOP 2500 b.interactionID",
                                    "InteractionsBodies b, Interactions i, Topics t, #access a",
                                    "i.ID",
                                    "i.timeStamp",
                                    "b.interactionID = i.ID AND i.topicID = t.ID AND t.segmentID = a.segmentID AND (b.type = 'plain' OR b.type = 'html') AND FREETEXT(b.data, @search) AND i.ID NOT IN (SELECT interactionID from #PartIDs)"
                                ) + "\r\n" +
                                SearchProcedureBody(
                                    "DISTINCT TOP 2500 c.interactionID",
                                    "InteractionsCompositions c, Interactions i, Topics t, #access a, FilesText f",
                                    "i.ID",
                                    "i.timeStamp",
                                    "c.interactionID = i.ID AND i.topicID = t.ID AND t.segmentID = a.segmentID AND (c.bodyFileID = f.ID OR c.bodyHtmlFileID = f.ID) AND FREETEXT(f.data, @search) AND c.interactionID NOT IN (SELECT interactionID from #PartIDs)"
                                ) + "\r\n" +
                                SearchProcedureBody(
                                    "DISTINCT TOP 2500 e.interactionID",
                                    "InteractionsEmailsBodiesDecoded e, Interactions i, Topics t, #access a, FilesText f",
                                    "i.ID",
                                    "i.timeStamp",
                                    "e.interactionID = i.ID AND i.topicID = t.ID AND t.segmentID = a.segmentID AND e.fileID = f.ID AND FREETEXT(f.data, @search) AND e.interactionID NOT IN (SELECT interactionID from #PartIDs)"
                                )
            );

        public static Procedure<IntStringID> iServiceInteractionsSearchCanApprove = new Procedure<IntStringID>
            (
            "iServiceInteractionsSearchCanApprove",
            false,
            Parameters("@statusID int"),
            @"INSERT INTO #PartIDs (interactionID) SELECT i.ID FROM Interactions i, Topics t, #access a WHERE i.topicID = t.ID AND t.segmentID = a.segmentID AND (i.statusID = @statusID) AND i.assignedToContactID IS NULL AND
	                i.ID NOT IN (SELECT DISTINCT i.ID FROM Interactions i, Topics t, TopicsSkills ts WHERE (i.statusID = @statusID) AND i.topicID = t.ID AND ts.ownerTopicID = t.ID AND (ts.skillID NOT IN (SELECT skillID FROM #haveskills))) AND 
	                i.ID NOT IN (SELECT DISTINCT i.ID FROM Interactions i, InteractionsProperties ip, InteractionsPropertyDefinitions d, Skills s WHERE (i.statusID = @statusID) AND i.ID = ip.interactionID AND ip.propertyID = d.ID AND d.ID = s.propertyID AND ip.propertyValue = s.propertyValue AND (s.ID NOT IN (SELECT skillID FROM #haveskills))) AND 
	                i.ID NOT IN (SELECT DISTINCT i.ID FROM Interactions i, InteractionsCasesProperties icp, InteractionsPropertyDefinitions d, Skills s WHERE (i.statusID = @statusID) AND i.threadRootID = icp.threadID AND icp.propertyID = d.ID AND d.ID = s.propertyID AND icp.propertyValue = s.propertyValue AND (s.ID NOT IN (SELECT skillID FROM #haveskills)))"
            );

        /// <summary>
        /// The same skill test as iServiceInteractionsSearchCanApprove, but assigned interactions
        /// are kept too.
        /// </summary>
        public static Procedure<IntStringID> iServiceInteractionsSearchCanGet = new Procedure<IntStringID>
            (
            "iServiceInteractionsSearchCanGet",
            false,
            Parameters("@statusID int"),
            @"INSERT INTO #PartIDs (interactionID) SELECT i.ID FROM Interactions i, Topics t, #access a WHERE i.topicID = t.ID AND t.segmentID = a.segmentID AND (i.statusID = @statusID) AND 
	                i.ID NOT IN (SELECT DISTINCT i.ID FROM Interactions i, Topics t, TopicsSkills ts WHERE (i.statusID = @statusID) AND i.topicID = t.ID AND ts.ownerTopicID = t.ID AND (ts.skillID NOT IN (SELECT skillID FROM #haveskills))) AND 
	                i.ID NOT IN (SELECT DISTINCT i.ID FROM Interactions i, InteractionsProperties ip, InteractionsPropertyDefinitions d, Skills s WHERE (i.statusID = @statusID) AND i.ID = ip.interactionID AND ip.propertyID = d.ID AND d.ID = s.propertyID AND ip.propertyValue = s.propertyValue AND (s.ID NOT IN (SELECT skillID FROM #haveskills))) AND 
	                i.ID NOT IN (SELECT DISTINCT i.ID FROM Interactions i, InteractionsCasesProperties icp, InteractionsPropertyDefinitions d, Skills s WHERE (i.statusID = @statusID) AND i.threadRootID = icp.threadID AND icp.propertyID = d.ID AND d.ID = s.propertyID AND icp.propertyValue = s.propertyValue AND (s.ID NOT IN (SELECT skillID FROM #haveskills)))"
            );

        /// <summary>
        /// The same skill test as iServiceInteractionsSearchCanGet, over two statuses.
        /// </summary>
        public static Procedure<IntStringID, IntStringID, IntStringID> iServiceInteractionsSearchCanHandle = new Procedure<IntStringID, IntStringID, IntStringID>
            (
            "iServiceInteractionsSearchCanHandle",
            false,
            Parameters("@agentID int", "@statusID0 int", "@statusID1 int"),
            @"INSERT INTO #PartIDs (interactionID) SELECT i.ID FROM Interactions i, Topics t, #access a WHERE i.topicID = t.ID AND t.segmentID = a.segmentID AND (i.statusID = @statusID0 OR i.statusID = @statusID1) AND 
	                i.ID NOT IN (SELECT DISTINCT i.ID FROM Interactions i, Topics t, TopicsSkills ts WHERE (i.statusID = @statusID0 OR i.statusID = @statusID1) AND i.topicID = t.ID AND ts.ownerTopicID = t.ID AND (ts.skillID NOT IN (SELECT skillID FROM #haveskills))) AND 
	                i.ID NOT IN (SELECT DISTINCT i.ID FROM Interactions i, InteractionsProperties ip, InteractionsPropertyDefinitions d, Skills s WHERE (i.statusID = @statusID0 OR i.statusID = @statusID1) AND i.ID = ip.interactionID AND ip.propertyID = d.ID AND d.ID = s.propertyID AND ip.propertyValue = s.propertyValue AND (s.ID NOT IN (SELECT skillID FROM #haveskills))) AND 
	                i.ID NOT IN (SELECT DISTINCT i.ID FROM Interactions i, InteractionsCasesProperties icp, InteractionsPropertyDefinitions d, Skills s WHERE (i.statusID = @statusID0 OR i.statusID = @statusID1) AND i.threadRootID = icp.threadID AND icp.propertyID = d.ID AND d.ID = s.propertyID AND icp.propertyValue = s.propertyValue AND (s.ID NOT IN (SELECT skillID FROM #haveskills)))"
            );

        /// <summary>
        /// The procedure creates and fills its own temp tables, so it needs nothing from the
        /// caller. It returns only the count of unassigned interactions the agent could take. The
        /// cleanup call at the end drops all four tables, including #haveskills.
        /// </summary>
        public static Procedure<IntStringID, IntStringID> iServiceInteractionsSearchCompleteCanGet = new Procedure<IntStringID, IntStringID>
            (
            "iServiceInteractionsSearchCompleteCanGet",
            false,
            Parameters("@agentID int", "@statusID int"),
            @"CREATE TABLE #access ( [segmentID] [int] )
                    CREATE TABLE #AllIDs ( [interactionID] [int] )
                    CREATE TABLE #PartIDs ( [interactionID] [int] )
                    CREATE TABLE #haveskills ( [skillID] [int] )

                    ----- copied from iService_SubComputeAccess
                    INSERT INTO #access (segmentID) 
                    SELECT segmentID FROM dbo.fn_ComputeAgentSegmentAccess(@agentID)

                    ----- copied from iService_SubComputeSkills
                    INSERT INTO #haveskills ([skillID]) 
                    SELECT skillid FROM dbo.fn_ComputeAgentSkillAccess(@agentID)

                    ------ copied from/modified iServiceInteractionsSearchCanGet
                    INSERT INTO #AllIDs (interactionID) SELECT i.ID FROM Interactions i, Topics t, #access a WHERE i.topicID = t.ID AND t.segmentID = a.segmentID AND (i.statusID = @statusID) AND i.assignedToContactID IS NULL AND
	                    i.ID NOT IN (SELECT DISTINCT i.ID FROM Interactions i, Topics t, TopicsSkills ts WHERE (i.statusID = @statusID) AND i.topicID = t.ID AND ts.ownerTopicID = t.ID AND (ts.skillID NOT IN (SELECT skillID FROM #haveskills))) AND 
	                    i.ID NOT IN (SELECT DISTINCT i.ID FROM Interactions i, InteractionsProperties ip, InteractionsPropertyDefinitions d, Skills s WHERE (i.statusID = @statusID) AND i.ID = ip.interactionID AND ip.propertyID = d.ID AND d.ID = s.propertyID AND ip.propertyValue = s.propertyValue AND (s.ID NOT IN (SELECT skillID FROM #haveskills))) AND 
	                    i.ID NOT IN (SELECT DISTINCT i.ID FROM Interactions i, InteractionsCasesProperties icp, InteractionsPropertyDefinitions d, Skills s WHERE (i.statusID = @statusID) AND i.threadRootID = icp.threadID AND icp.propertyID = d.ID AND d.ID = s.propertyID AND icp.propertyValue = s.propertyValue AND (s.ID NOT IN (SELECT skillID FROM #haveskills)))

                    -----copied from/modified iService_SubInteractionSearchAnd
                    SELECT COUNT(1) FROM #AllIDs

                    ----- copied from iService_SubInteractionSearchResults
                    exec iService_SubInteractionSearchResultsCleanup"
            );

        /// <summary>
        /// This is a self-contained search. #AllIDs holds every interaction assigned to the agent,
        /// whatever its status or segment; #access is filled but does not limit it. The count comes
        /// first, followed by the same result sets as iService_SubInteractionSearchResults, capped
        /// at the 2500 highest IDs.
        /// </summary>
        public static Procedure<IntStringID> iServiceInteractionsSearchCompleteInbox = new Procedure<IntStringID>
            (
            "iServiceInteractionsSearchCompleteInbox",
            false,
            Parameters(
                                "@agentID int"
                            ),
            @"CREATE TABLE #access ( [segmentID] [int] )
                    CREATE TABLE #AllIDs ( [interactionID] [int] )
                    CREATE TABLE #PartIDs ( [interactionID] [int] )
                    CREATE TABLE #haveskills ( [skillID] [int] )

                    ----- copied from iService_SubComputeAccess
                    INSERT INTO #access (segmentID) 
                    SELECT segmentID FROM dbo.fn_ComputeAgentSegmentAccess(@agentID)

                    ----- copied from/modified iServiceInteractionsSearchInbox
                    INSERT INTO #AllIDs (interactionID) SELECT DISTINCT i.ID FROM Interactions i WHERE i.assignedToContactID = @agentID

                    -----copied from/modified iService_SubInteractionSearchAnd
                    SELECT COUNT(1) FROM #AllIDs

                    ----- copied from iService_SubInteractionSearchResults
                    CREATE TABLE #ResultIDs ( [interactionID] [int] )
                    INSERT INTO #ResultIDs (interactionID) SELECT DISTINCT TOP 2500 i.interactionID FROM #AllIDs i ORDER BY i.interactionID DESC

                    SELECT r.interactionID, i.timeStamp, i.statusID, i.topicID, i.type, i.customerContactID, i.assignedToContactID, i.resolvedByContactID, i.resolvedTime, t.segmentID, i.threadRootID FROM #ResultIDs r, Interactions i, Topics t WHERE r.interactionID = i.ID AND i.topicID = t.ID
                    SELECT r.interactionID, t.tag FROM #ResultIDs r, InteractionsTags t WHERE r.interactionID = t.interactionID
                    SELECT r.interactionID, e.subject, e.fromAddress FROM #ResultIDs r, InteractionsEmails e WHERE r.interactionID = e.interactionID
                    SELECT r.interactionID, c.subject FROM #ResultIDs r, InteractionsCompositions c WHERE r.interactionID = c.interactionID
                    SELECT r.interactionID, q.fromEmail FROM #ResultIDs r, InteractionsQuestions q WHERE r.interactionID = q.interactionID

                    CREATE TABLE #ContactIDs ( [contactID] [int] )
                    INSERT INTO #ContactIDs (contactID) SELECT DISTINCT i.customerContactID FROM #ResultIDs r, Interactions i WHERE i.ID = r.interactionID
                    INSERT INTO #ContactIDs (contactID) SELECT DISTINCT i.resolvedByContactID FROM #ResultIDs r, Interactions i WHERE i.ID = r.interactionID AND i.resolvedByContactID NOT IN (SELECT contactID FROM #ContactIDs)
                    INSERT INTO #ContactIDs (contactID) SELECT DISTINCT i.assignedToContactID FROM #ResultIDs r, Interactions i WHERE i.ID = r.interactionID AND i.assignedToContactID NOT IN (SELECT contactID FROM #ContactIDs)
                    CREATE TABLE #ReturnIDs ( [contactID] [int] )
                    INSERT INTO #ReturnIDs (contactID) SELECT DISTINCT contactID FROM #ContactIDs
                    SELECT i.contactID, l.name, l.type FROM #ReturnIDs i, ContactsLogins l WHERE i.contactID = l.contactID
                    SELECT i.contactID, p.propertyValue FROM #ReturnIDs i, ContactsProperties p, ContactPropertyDefinitions d WHERE i.contactID = p.contactID AND p.propertyID = d.ID AND d.name = 'First Name'
                    SELECT i.contactID, p.propertyValue FROM #ReturnIDs i, ContactsProperties p, ContactPropertyDefinitions d WHERE i.contactID = p.contactID AND p.propertyID = d.ID AND d.name = 'Last Name'
                    DROP TABLE #ReturnIDs
                    DROP TABLE #ContactIDs

                    CREATE TABLE #TopicIDs ( [topicID] [int] )
                    INSERT INTO #TopicIDs (topicID) SELECT DISTINCT i.topicID FROM #ResultIDs r, Interactions i WHERE i.ID = r.interactionID
                    SELECT t.ID, t.name FROM #TopicIDs i, Topics t WHERE t.ID = i.topicID
                    DROP TABLE #TopicIDs

                    --find answers data.
                    SELECT a.interactionID, a.viewCount, a.ratingCount1, a.ratingCount2, a.ratingCount3, a.ratingCount4, a.ratingCount5, a.isPublic FROM #ResultIDs i, InteractionsFindAnswers a WHERE i.interactionID = a.interactionID

                    --forward external data
                    SELECT e.interactionID FROM #ResultIDs i, InteractionsForwardExternal e WHERE i.interactionID = e.interactionID

                    --chat data
                    SELECT c.interactionID, c.startTime FROM #ResultIDs i, InteractionsChats c WHERE i.interactionID = c.interactionID

                    --interaction property data
                    SELECT r.interactionID, p.propertyID, p.propertyValue, p.propertyDate, p.propertyDatetime, p.propertyInt, p.propertyNumber, p.valueDescription FROM #ResultIDs r, InteractionsProperties p WHERE r.interactionID = p.interactionID ORDER BY p.interactionID, p.propertyID, p.valueIndex
                    SELECT r.interactionID, p.propertyID, p.propertyValue, p.propertyDate, p.propertyDatetime, p.propertyInt, p.propertyNumber, p.valueDescription FROM #ResultIDs r, Interactions i, InteractionsCasesProperties p WHERE r.interactionID = i.ID AND (i.ID = p.threadID OR i.threadRootID = p.threadID) ORDER BY p.threadID, p.propertyID, p.valueIndex

                    DROP TABLE #ResultIDs
                    exec iService_SubInteractionSearchResultsCleanup"
            );

        /// <summary>
        /// This is a self-contained search over the two statuses in the agent's accessible
        /// segments. The count set that the other complete searches return is not included here, so
        /// readers must start at the result rows.
        /// </summary>
        public static Procedure<IntStringID, IntStringID, IntStringID> iServiceInteractionsSearchCompleteManageMessage = new Procedure<IntStringID, IntStringID, IntStringID>
            (
            "iServiceInteractionsSearchCompleteManageMessage",
            false,
            Parameters(
                                "@agentID int",
                                "@statusID1 int",
                                "@statusID2 int"
                            ),
            @"CREATE TABLE #access ( [segmentID] [int] )
                    CREATE TABLE #AllIDs ( [interactionID] [int] )
                    CREATE TABLE #PartIDs ( [interactionID] [int] )
                    CREATE TABLE #haveskills ( [skillID] [int] )

                    ----- copied from iService_SubComputeAccess
                    INSERT INTO #access (segmentID) 
                    SELECT segmentID FROM dbo.fn_ComputeAgentSegmentAccess(@agentID)

                    ----- copied from/modified iServiceInteractionsSearchStatus
                    INSERT INTO #AllIDs (interactionID) SELECT i.ID FROM Interactions i, Topics t, #access a WHERE i.topicID = t.ID AND t.segmentID = a.segmentID AND i.statusID = @statusID1
                    INSERT INTO #AllIDs (interactionID) SELECT i.ID FROM Interactions i, Topics t, #access a WHERE i.topicID = t.ID AND t.segmentID = a.segmentID AND i.statusID = @statusID2

                    ----- copied from iService_SubInteractionSearchResults
                    CREATE TABLE #ResultIDs ( [interactionID] [int] )
                    INSERT INTO #ResultIDs (interactionID) SELECT DISTINCT TOP 2500 i.interactionID FROM #AllIDs i ORDER BY i.interactionID DESC

                    SELECT r.interactionID, i.timeStamp, i.statusID, i.topicID, i.type, i.customerContactID, i.assignedToContactID, i.resolvedByContactID, i.resolvedTime, t.segmentID, i.threadRootID FROM #ResultIDs r, Interactions i, Topics t WHERE r.interactionID = i.ID AND i.topicID = t.ID
                    SELECT r.interactionID, t.tag FROM #ResultIDs r, InteractionsTags t WHERE r.interactionID = t.interactionID
                    SELECT r.interactionID, e.subject, e.fromAddress FROM #ResultIDs r, InteractionsEmails e WHERE r.interactionID = e.interactionID
                    SELECT r.interactionID, c.subject FROM #ResultIDs r, InteractionsCompositions c WHERE r.interactionID = c.interactionID
                    SELECT r.interactionID, q.fromEmail FROM #ResultIDs r, InteractionsQuestions q WHERE r.interactionID = q.interactionID

                    CREATE TABLE #ContactIDs ( [contactID] [int] )
                    INSERT INTO #ContactIDs (contactID) SELECT DISTINCT i.customerContactID FROM #ResultIDs r, Interactions i WHERE i.ID = r.interactionID
                    INSERT INTO #ContactIDs (contactID) SELECT DISTINCT i.resolvedByContactID FROM #ResultIDs r, Interactions i WHERE i.ID = r.interactionID AND i.resolvedByContactID NOT IN (SELECT contactID FROM #ContactIDs)
                    INSERT INTO #ContactIDs (contactID) SELECT DISTINCT i.assignedToContactID FROM #ResultIDs r, Interactions i WHERE i.ID = r.interactionID AND i.assignedToContactID NOT IN (SELECT contactID FROM #ContactIDs)
                    CREATE TABLE #ReturnIDs ( [contactID] [int] )
                    INSERT INTO #ReturnIDs (contactID) SELECT DISTINCT contactID FROM #ContactIDs
                    SELECT i.contactID, l.name, l.type FROM #ReturnIDs i, ContactsLogins l WHERE i.contactID = l.contactID
                    SELECT i.contactID, p.propertyValue FROM #ReturnIDs i, ContactsProperties p, ContactPropertyDefinitions d WHERE i.contactID = p.contactID AND p.propertyID = d.ID AND d.name = 'First Name'
                    SELECT i.contactID, p.propertyValue FROM #ReturnIDs i, ContactsProperties p, ContactPropertyDefinitions d WHERE i.contactID = p.contactID AND p.propertyID = d.ID AND d.name = 'Last Name'
                    DROP TABLE #ReturnIDs
                    DROP TABLE #ContactIDs

                    CREATE TABLE #TopicIDs ( [topicID] [int] )
                    INSERT INTO #TopicIDs (topicID) SELECT DISTINCT i.topicID FROM #ResultIDs r, Interactions i WHERE i.ID = r.interactionID
                    SELECT t.ID, t.name FROM #TopicIDs i, Topics t WHERE t.ID = i.topicID
                    DROP TABLE #TopicIDs

                    --find answers data.
                    SELECT a.interactionID, a.viewCount, a.ratingCount1, a.ratingCount2, a.ratingCount3, a.ratingCount4, a.ratingCount5, a.isPublic FROM #ResultIDs i, InteractionsFindAnswers a WHERE i.interactionID = a.interactionID

                    --forward external data
                    SELECT e.interactionID FROM #ResultIDs i, InteractionsForwardExternal e WHERE i.interactionID = e.interactionID

                    --chat data
                    SELECT c.interactionID, c.startTime FROM #ResultIDs i, InteractionsChats c WHERE i.interactionID = c.interactionID

                    --interaction property data
                    SELECT r.interactionID, p.propertyID, p.propertyValue, p.propertyDate, p.propertyDatetime, p.propertyInt, p.propertyNumber, p.valueDescription FROM #ResultIDs r, InteractionsProperties p WHERE r.interactionID = p.interactionID ORDER BY p.interactionID, p.propertyID, p.valueIndex
                    SELECT r.interactionID, p.propertyID, p.propertyValue, p.propertyDate, p.propertyDatetime, p.propertyInt, p.propertyNumber, p.valueDescription FROM #ResultIDs r, Interactions i, InteractionsCasesProperties p WHERE r.interactionID = i.ID AND (i.ID = p.threadID OR i.threadRootID = p.threadID) ORDER BY p.threadID, p.propertyID, p.valueIndex

                    DROP TABLE #ResultIDs
                    exec iService_SubInteractionSearchResultsCleanup"
            );

        /// <summary>
        /// The same as iServiceInteractionsSearchCompleteManageMessage with a third status. Each
        /// status has its own INSERT, and the DISTINCT in #ResultIDs removes any overlap.
        /// </summary>
        public static Procedure<IntStringID, IntStringID, IntStringID, IntStringID> iServiceInteractionsSearchCompleteManageMessage8 = new Procedure<IntStringID, IntStringID, IntStringID, IntStringID>
            (
            "iServiceInteractionsSearchCompleteManageMessage8",
            false,
            Parameters(
                                "@agentID int",
                                "@statusID1 int",
                                "@statusID2 int",
                                "@statusID3 int"
                            ),
            @"CREATE TABLE #access ( [segmentID] [int] )
                    CREATE TABLE #AllIDs ( [interactionID] [int] )
                    CREATE TABLE #PartIDs ( [interactionID] [int] )
                    CREATE TABLE #haveskills ( [skillID] [int] )

                    ----- copied from iService_SubComputeAccess
                    INSERT INTO #access (segmentID) 
                    SELECT segmentID FROM dbo.fn_ComputeAgentSegmentAccess(@agentID)

                    ----- copied from/modified iServiceInteractionsSearchStatus
                    INSERT INTO #AllIDs (interactionID) SELECT i.ID FROM Interactions i, Topics t, #access a WHERE i.topicID = t.ID AND t.segmentID = a.segmentID AND i.statusID = @statusID1
                    INSERT INTO #AllIDs (interactionID) SELECT i.ID FROM Interactions i, Topics t, #access a WHERE i.topicID = t.ID AND t.segmentID = a.segmentID AND i.statusID = @statusID2
                    INSERT INTO #AllIDs (interactionID) SELECT i.ID FROM Interactions i, Topics t, #access a WHERE i.topicID = t.ID AND t.segmentID = a.segmentID AND i.statusID = @statusID3

                    ----- copied from iService_SubInteractionSearchResults
                    CREATE TABLE #ResultIDs ( [interactionID] [int] )
                    INSERT INTO #ResultIDs (interactionID) SELECT DISTINCT TOP 2500 i.interactionID FROM #AllIDs i ORDER BY i.interactionID DESC

                    SELECT r.interactionID, i.timeStamp, i.statusID, i.topicID, i.type, i.customerContactID, i.assignedToContactID, i.resolvedByContactID, i.resolvedTime, t.segmentID, i.threadRootID FROM #ResultIDs r, Interactions i, Topics t WHERE r.interactionID = i.ID AND i.topicID = t.ID
                    SELECT r.interactionID, t.tag FROM #ResultIDs r, InteractionsTags t WHERE r.interactionID = t.interactionID
                    SELECT r.interactionID, e.subject, e.fromAddress FROM #ResultIDs r, InteractionsEmails e WHERE r.interactionID = e.interactionID
                    SELECT r.interactionID, c.subject FROM #ResultIDs r, InteractionsCompositions c WHERE r.interactionID = c.interactionID
                    SELECT r.interactionID, q.fromEmail FROM #ResultIDs r, InteractionsQuestions q WHERE r.interactionID = q.interactionID

                    CREATE TABLE #ContactIDs ( [contactID] [int] )
                    INSERT INTO #ContactIDs (contactID) SELECT DISTINCT i.customerContactID FROM #ResultIDs r, Interactions i WHERE i.ID = r.interactionID
                    INSERT INTO #ContactIDs (contactID) SELECT DISTINCT i.resolvedByContactID FROM #ResultIDs r, Interactions i WHERE i.ID = r.interactionID AND i.resolvedByContactID NOT IN (SELECT contactID FROM #ContactIDs)
                    INSERT INTO #ContactIDs (contactID) SELECT DISTINCT i.assignedToContactID FROM #ResultIDs r, Interactions i WHERE i.ID = r.interactionID AND i.assignedToContactID NOT IN (SELECT contactID FROM #ContactIDs)
                    CREATE TABLE #ReturnIDs ( [contactID] [int] )
                    INSERT INTO #ReturnIDs (contactID) SELECT DISTINCT contactID FROM #ContactIDs
                    SELECT i.contactID, l.name, l.type FROM #ReturnIDs i, ContactsLogins l WHERE i.contactID = l.contactID
                    SELECT i.contactID, p.propertyValue FROM #ReturnIDs i, ContactsProperties p, ContactPropertyDefinitions d WHERE i.contactID = p.contactID AND p.propertyID = d.ID AND d.name = 'First Name'
                    SELECT i.contactID, p.propertyValue FROM #ReturnIDs i, ContactsProperties p, ContactPropertyDefinitions d WHERE i.contactID = p.contactID AND p.propertyID = d.ID AND d.name = 'Last Name'
                    DROP TABLE #ReturnIDs
                    DROP TABLE #ContactIDs

                    CREATE TABLE #TopicIDs ( [topicID] [int] )
                    INSERT INTO #TopicIDs (topicID) SELECT DISTINCT i.topicID FROM #ResultIDs r, Interactions i WHERE i.ID = r.interactionID
                    SELECT t.ID, t.name FROM #TopicIDs i, Topics t WHERE t.ID = i.topicID
                    DROP TABLE #TopicIDs

                    --find answers data.
                    SELECT a.interactionID, a.viewCount, a.ratingCount1, a.ratingCount2, a.ratingCount3, a.ratingCount4, a.ratingCount5, a.isPublic FROM #ResultIDs i, InteractionsFindAnswers a WHERE i.interactionID = a.interactionID

                    --forward external data
                    SELECT e.interactionID FROM #ResultIDs i, InteractionsForwardExternal e WHERE i.interactionID = e.interactionID

                    --chat data
                    SELECT c.interactionID, c.startTime FROM #ResultIDs i, InteractionsChats c WHERE i.interactionID = c.interactionID

                    --interaction property data
                    SELECT r.interactionID, p.propertyID, p.propertyValue, p.propertyDate, p.propertyDatetime, p.propertyInt, p.propertyNumber, p.valueDescription FROM #ResultIDs r, InteractionsProperties p WHERE r.interactionID = p.interactionID ORDER BY p.interactionID, p.propertyID, p.valueIndex
                    SELECT r.interactionID, p.propertyID, p.propertyValue, p.propertyDate, p.propertyDatetime, p.propertyInt, p.propertyNumber, p.valueDescription FROM #ResultIDs r, Interactions i, InteractionsCasesProperties p WHERE r.interactionID = i.ID AND (i.ID = p.threadID OR i.threadRootID = p.threadID) ORDER BY p.threadID, p.propertyID, p.valueIndex

                    DROP TABLE #ResultIDs
                    exec iService_SubInteractionSearchResultsCleanup"
            );

        /// <summary>
        /// The filter is owner login AND (type 1 OR type 2). The owner matches are moved into
        /// #AllIDs first. Both type inserts then join #AllIDs, so each is limited to owner matches,
        /// and together they form the OR. For example, if the owner matches 1, 2 and 3, type 1
        /// matches 1 and type 2 matches 3, the result is 1 and 3.
        /// </summary>
        public static Procedure<IntStringID, string, string, string> iServiceInteractionsSearchCompleteOwnersNotes = new Procedure<IntStringID, string, string, string>
            (
            "iServiceInteractionsSearchCompleteOwnersNotes",
            false,
            Parameters(
                                "@agentID int",
                                "@ownerLogin nvarchar(128)",
                                "@typeName1 nvarchar(128)",
                                "@typeName2 nvarchar(128)"
                            ),
            @"CREATE TABLE #access ( [segmentID] [int] )
                    CREATE TABLE #AllIDs ( [interactionID] [int] )
                    CREATE TABLE #PartIDs ( [interactionID] [int] )

                    --copied from iService_SubComputeAccess
                    INSERT INTO #access (segmentID) 
                    SELECT segmentID FROM dbo.fn_ComputeAgentSegmentAccess(@agentID)

                    --copied from iServiceInteractionsSearchOwnerLogin
                    INSERT INTO #PartIDs (interactionID) SELECT DISTINCT i.ID FROM Interactions i, Topics t, #access a, ContactsLogins l WHERE i.topicID = t.ID AND t.segmentID = a.segmentID AND i.customerContactID = l.contactID AND l.name LIKE @ownerLogin

                    --copied from iService_SubInteractionSearchAnd
                    INSERT INTO #AllIDs (interactionID) SELECT interactionID FROM #PartIDs
                    DELETE FROM #PartIDs

                    --copied from iServiceInteractionsSearchType
                    INSERT INTO #PartIDs (interactionID) SELECT i.ID FROM #AllIDs _, Interactions i, Topics t, #access a, InteractionTypes it WHERE _.interactionID = i.ID AND i.topicID = t.ID AND t.segmentID = a.segmentID AND i.type = it.ID AND it.name = @typeName1

                    --copied from iServiceInteractionsSearchType
                    INSERT INTO #PartIDs (interactionID) SELECT i.ID FROM #AllIDs _, Interactions i, Topics t, #access a, InteractionTypes it WHERE _.interactionID = i.ID AND i.topicID = t.ID AND t.segmentID = a.segmentID AND i.type = it.ID AND it.name = @typeName2

                    --copied from iService_SubInteractionSearchAnd
                    DELETE FROM #AllIDs
                    INSERT INTO #AllIDs (interactionID) SELECT interactionID FROM #PartIDs
                    DELETE FROM #PartIDs

                    --copied from iService_SubInteractionSearchResults
                    CREATE TABLE #ResultIDs ( [interactionID] [int] )
                    INSERT INTO #ResultIDs (interactionID) SELECT DISTINCT TOP 2500 i.interactionID FROM #AllIDs i ORDER BY i.interactionID DESC

                    SELECT r.interactionID, i.timeStamp, i.statusID, i.topicID, i.type, i.customerContactID, i.assignedToContactID, i.resolvedByContactID, i.resolvedTime, t.segmentID, i.threadRootID FROM #ResultIDs r, Interactions i, Topics t WHERE r.interactionID = i.ID AND i.topicID = t.ID
                    SELECT r.interactionID, t.tag FROM #ResultIDs r, InteractionsTags t WHERE r.interactionID = t.interactionID
                    SELECT r.interactionID, e.subject, e.fromAddress FROM #ResultIDs r, InteractionsEmails e WHERE r.interactionID = e.interactionID
                    SELECT r.interactionID, c.subject FROM #ResultIDs r, InteractionsCompositions c WHERE r.interactionID = c.interactionID
                    SELECT r.interactionID, q.fromEmail FROM #ResultIDs r, InteractionsQuestions q WHERE r.interactionID = q.interactionID

                    CREATE TABLE #ContactIDs ( [contactID] [int] )
                    INSERT INTO #ContactIDs (contactID) SELECT DISTINCT i.customerContactID FROM #ResultIDs r, Interactions i WHERE i.ID = r.interactionID
                    INSERT INTO #ContactIDs (contactID) SELECT DISTINCT i.resolvedByContactID FROM #ResultIDs r, Interactions i WHERE i.ID = r.interactionID AND i.resolvedByContactID NOT IN (SELECT contactID FROM #ContactIDs)
                    INSERT INTO #ContactIDs (contactID) SELECT DISTINCT i.assignedToContactID FROM #ResultIDs r, Interactions i WHERE i.ID = r.interactionID AND i.assignedToContactID NOT IN (SELECT contactID FROM #ContactIDs)
                    CREATE TABLE #ReturnIDs ( [contactID] [int] )
                    INSERT INTO #ReturnIDs (contactID) SELECT DISTINCT contactID FROM #ContactIDs
                    SELECT i.contactID, l.name, l.type FROM #ReturnIDs i, ContactsLogins l WHERE i.contactID = l.contactID
                    SELECT i.contactID, p.propertyValue FROM #ReturnIDs i, ContactsProperties p, ContactPropertyDefinitions d WHERE i.contactID = p.contactID AND p.propertyID = d.ID AND d.name = 'First Name'
                    SELECT i.contactID, p.propertyValue FROM #ReturnIDs i, ContactsProperties p, ContactPropertyDefinitions d WHERE i.contactID = p.contactID AND p.propertyID = d.ID AND d.name = 'Last Name'
                    DROP TABLE #ReturnIDs
                    DROP TABLE #ContactIDs

                    CREATE TABLE #TopicIDs ( [topicID] [int] )
                    INSERT INTO #TopicIDs (topicID) SELECT DISTINCT i.topicID FROM #ResultIDs r, Interactions i WHERE i.ID = r.interactionID
                    SELECT t.ID, t.name FROM #TopicIDs i, Topics t WHERE t.ID = i.topicID
                    DROP TABLE #TopicIDs

                    --find answers data.
                    SELECT a.interactionID, a.viewCount, a.ratingCount1, a.ratingCount2, a.ratingCount3, a.ratingCount4, a.ratingCount5, a.isPublic FROM #ResultIDs i, InteractionsFindAnswers a WHERE i.interactionID = a.interactionID

                    --forward external data
                    SELECT e.interactionID FROM #ResultIDs i, InteractionsForwardExternal e WHERE i.interactionID = e.interactionID

                    --chat data
                    SELECT c.interactionID, c.startTime FROM #ResultIDs i, InteractionsChats c WHERE i.interactionID = c.interactionID

                    --interaction property data
                    SELECT r.interactionID, p.propertyID, p.propertyValue, p.propertyDate, p.propertyDatetime, p.propertyInt, p.propertyNumber, p.valueDescription FROM #ResultIDs r, InteractionsProperties p WHERE r.interactionID = p.interactionID ORDER BY p.interactionID, p.propertyID, p.valueIndex
                    SELECT r.interactionID, p.propertyID, p.propertyValue, p.propertyDate, p.propertyDatetime, p.propertyInt, p.propertyNumber, p.valueDescription FROM #ResultIDs r, Interactions i, InteractionsCasesProperties p WHERE r.interactionID = i.ID AND (i.ID = p.threadID OR i.threadRootID = p.threadID) ORDER BY p.threadID, p.propertyID, p.valueIndex

                    DROP TABLE #ResultIDs
                    exec iService_SubInteractionSearchResultsCleanup"
            );

        /// <summary>
        /// The same steps as iServiceInteractionsSearchCompleteOwnersNotes, followed by an AND on
        /// one property value using LIKE. #PartIDs is not emptied after the last step, since the
        /// cleanup call drops it.
        /// </summary>
        public static Procedure<IntStringID, string, string, string, IntStringID, string> iServiceInteractionsSearchCompleteOwnersNotesRead = new Procedure<IntStringID, string, string, string, IntStringID, string>
            (
            "iServiceInteractionsSearchCompleteOwnersNotesRead",
            false,
            Parameters(
                                "@agentID int",
                                "@ownerLogin nvarchar(128)",
                                "@typeName1 nvarchar(128)",
                                "@typeName2 nvarchar(128)",
                                "@propertyID int",
                                "@propertyValue nvarchar(450)"
                            ),
            @"CREATE TABLE #access ( [segmentID] [int] )
                    CREATE TABLE #AllIDs ( [interactionID] [int] )
                    CREATE TABLE #PartIDs ( [interactionID] [int] )

                    --copied from iService_SubComputeAccess
                    INSERT INTO #access (segmentID) 
                    SELECT segmentID FROM dbo.fn_ComputeAgentSegmentAccess(@agentID)

                    --copied from iServiceInteractionsSearchOwnerLogin
                    INSERT INTO #PartIDs (interactionID) SELECT DISTINCT i.ID FROM Interactions i, Topics t, #access a, ContactsLogins l WHERE i.topicID = t.ID AND t.segmentID = a.segmentID AND i.customerContactID = l.contactID AND l.name LIKE @ownerLogin

                    --copied from iService_SubInteractionSearchAnd
                    INSERT INTO #AllIDs (interactionID) SELECT interactionID FROM #PartIDs
                    DELETE FROM #PartIDs

                    --copied from iServiceInteractionsSearchType
                    INSERT INTO #PartIDs (interactionID) SELECT i.ID FROM #AllIDs _, Interactions i, Topics t, #access a, InteractionTypes it WHERE _.interactionID = i.ID AND i.topicID = t.ID AND t.segmentID = a.segmentID AND i.type = it.ID AND it.name = @typeName1

                    --copied from iServiceInteractionsSearchType
                    INSERT INTO #PartIDs (interactionID) SELECT i.ID FROM #AllIDs _, Interactions i, Topics t, #access a, InteractionTypes it WHERE _.interactionID = i.ID AND i.topicID = t.ID AND t.segmentID = a.segmentID AND i.type = it.ID AND it.name = @typeName2

                    --copied from iService_SubInteractionSearchAnd
                    DELETE FROM #AllIDs
                    INSERT INTO #AllIDs (interactionID) SELECT interactionID FROM #PartIDs
                    DELETE FROM #PartIDs

                    --copied from iServiceInteractionsPropertiesSearch
                    INSERT INTO #PartIDs (interactionID) SELECT DISTINCT ip.interactionID FROM #AllIDs _, InteractionsProperties ip, Interactions i, Topics t, #access a WHERE _.interactionID = i.ID AND ip.interactionID = i.ID AND i.topicID = t.ID AND t.segmentID = a.segmentID AND ip.propertyID = @propertyID AND ip.propertyValue LIKE @propertyValue

                    --copied from iService_SubInteractionSearchAnd
                    DELETE FROM #AllIDs
                    INSERT INTO #AllIDs (interactionID) SELECT interactionID FROM #PartIDs

                    --copied from iService_SubInteractionSearchResults
                    CREATE TABLE #ResultIDs ( [interactionID] [int] )
                    INSERT INTO #ResultIDs (interactionID) SELECT DISTINCT TOP 2500 i.interactionID FROM #AllIDs i ORDER BY i.interactionID DESC

                    SELECT r.interactionID, i.timeStamp, i.statusID, i.topicID, i.type, i.customerContactID, i.assignedToContactID, i.resolvedByContactID, i.resolvedTime, t.segmentID, i.threadRootID FROM #ResultIDs r, Interactions i, Topics t WHERE r.interactionID = i.ID AND i.topicID = t.ID
                    SELECT r.interactionID, t.tag FROM #ResultIDs r, InteractionsTags t WHERE r.interactionID = t.interactionID
                    SELECT r.interactionID, e.subject, e.fromAddress FROM #ResultIDs r, InteractionsEmails e WHERE r.interactionID = e.interactionID
                    SELECT r.interactionID, c.subject FROM #ResultIDs r, InteractionsCompositions c WHERE r.interactionID = c.interactionID
                    SELECT r.interactionID, q.fromEmail FROM #ResultIDs r, InteractionsQuestions q WHERE r.interactionID = q.interactionID

                    CREATE TABLE #ContactIDs ( [contactID] [int] )
                    INSERT INTO #ContactIDs (contactID) SELECT DISTINCT i.customerContactID FROM #ResultIDs r, Interactions i WHERE i.ID = r.interactionID
                    INSERT INTO #ContactIDs (contactID) SELECT DISTINCT i.resolvedByContactID FROM #ResultIDs r, Interactions i WHERE i.ID = r.interactionID AND i.resolvedByContactID NOT IN (SELECT contactID FROM #ContactIDs)
                    INSERT INTO #ContactIDs (contactID) SELECT DISTINCT i.assignedToContactID FROM #ResultIDs r, Interactions i WHERE i.ID = r.interactionID AND i.assignedToContactID NOT IN (SELECT contactID FROM #ContactIDs)
                    CREATE TABLE #ReturnIDs ( [contactID] [int] )
                    INSERT INTO #ReturnIDs (contactID) SELECT DISTINCT contactID FROM #ContactIDs
                    SELECT i.contactID, l.name, l.type FROM #ReturnIDs i, ContactsLogins l WHERE i.contactID = l.contactID
                    SELECT i.contactID, p.propertyValue FROM #ReturnIDs i, ContactsProperties p, ContactPropertyDefinitions d WHERE i.contactID = p.contactID AND p.propertyID = d.ID AND d.name = 'First Name'
                    SELECT i.contactID, p.propertyValue FROM #ReturnIDs i, ContactsProperties p, ContactPropertyDefinitions d WHERE i.contactID = p.contactID AND p.propertyID = d.ID AND d.name = 'Last Name'
                    DROP TABLE #ReturnIDs
                    DROP TABLE #ContactIDs

                    CREATE TABLE #TopicIDs ( [topicID] [int] )
                    INSERT INTO #TopicIDs (topicID) SELECT DISTINCT i.topicID FROM #ResultIDs r, Interactions i WHERE i.ID = r.interactionID
                    SELECT t.ID, t.name FROM #TopicIDs i, Topics t WHERE t.ID = i.topicID
                    DROP TABLE #TopicIDs

                    --find answers data.
                    SELECT a.interactionID, a.viewCount, a.ratingCount1, a.ratingCount2, a.ratingCount3, a.ratingCount4, a.ratingCount5, a.isPublic FROM #ResultIDs i, InteractionsFindAnswers a WHERE i.interactionID = a.interactionID

                    --forward external data
                    SELECT e.interactionID FROM #ResultIDs i, InteractionsForwardExternal e WHERE i.interactionID = e.interactionID

                    --chat data
                    SELECT c.interactionID, c.startTime FROM #ResultIDs i, InteractionsChats c WHERE i.interactionID = c.interactionID

                    --interaction property data
                    SELECT r.interactionID, p.propertyID, p.propertyValue, p.propertyDate, p.propertyDatetime, p.propertyInt, p.propertyNumber, p.valueDescription FROM #ResultIDs r, InteractionsProperties p WHERE r.interactionID = p.interactionID ORDER BY p.interactionID, p.propertyID, p.valueIndex
                    SELECT r.interactionID, p.propertyID, p.propertyValue, p.propertyDate, p.propertyDatetime, p.propertyInt, p.propertyNumber, p.valueDescription FROM #ResultIDs r, Interactions i, InteractionsCasesProperties p WHERE r.interactionID = i.ID AND (i.ID = p.threadID OR i.threadRootID = p.threadID) ORDER BY p.threadID, p.propertyID, p.valueIndex

                    DROP TABLE #ResultIDs
                    exec iService_SubInteractionSearchResultsCleanup"
            );

        /// <summary>
        /// Search part for a customer's interactions that are in either of two statuses.
        /// </summary>
        public static Procedure<IntStringID, IntStringID, IntStringID, DateTime?, DateTime?, bool> iServiceInteractionsSearchCustomerIDOfStatus = new Procedure<IntStringID, IntStringID, IntStringID, DateTime?, DateTime?, bool>
            (
            "iServiceInteractionsSearchCustomerIDOfStatus",
            false,
            Parameters("@customerContactID int", "@statusUnassignedID int", "@statusQueuedID int", "@timeStart datetime", "@timeEnd datetime", "@combineResults bit"),
            SearchProcedureBody("DISTINCT i.ID", "Interactions i, Topics t, #access a", "i.ID", "i.timeStamp", "i.topicID = t.ID AND t.segmentID = a.segmentID AND i.customerContactID = @customerContactID AND (i.statusID = @statusUnassignedID OR i.statusID = @statusQueuedID)")
            );

        /// <summary>
        /// Finds the topic's articles, that is, interactions with an InteractionsFindAnswers row,
        /// excluding private notes.
        /// </summary>
        public static Procedure<IntStringID, IntStringID, DateTime?, DateTime?, bool> iServiceInteractionsSearchFindAnswersTopic = new Procedure<IntStringID, IntStringID, DateTime?, DateTime?, bool>
            (
            "iServiceInteractionsSearchFindAnswersTopic",
            false,
            Parameters("@topicID int", "@statusPrivateNoteID int", "@timeStart datetime", "@timeEnd datetime", "@combineResults bit"),
            SearchProcedureBody("DISTINCT i.ID", "Interactions i, Topics t, #access a, InteractionsFindAnswers f", "i.ID", "i.timeStamp", "i.topicID = t.ID AND t.segmentID = a.segmentID AND i.ID = f.interactionID AND i.topicID = @topicID AND i.statusID <> @statusPrivateNoteID")
            );

        /// <summary>
        /// The ID is cast to text so that LIKE can match part of it, as in
        /// iServiceContactsSearchID.
        /// </summary>
        public static Procedure<string, DateTime?, DateTime?, bool> iServiceInteractionsSearchID = new Procedure<string, DateTime?, DateTime?, bool>
            (
            "iServiceInteractionsSearchID",
            false,
            Parameters("@search nvarchar(128)", "@timeStart datetime", "@timeEnd datetime", "@combineResults bit"),
            SearchProcedureBody("DISTINCT i.ID", "Interactions i, Topics t, #access a", "i.ID", "i.timeStamp", "i.topicID = t.ID AND t.segmentID = a.segmentID AND CAST(i.ID AS nvarchar(16)) LIKE @search")
            );

        /// <summary>
        /// There is no #access join, so the agent's assigned interactions are found in every
        /// segment.
        /// </summary>
        public static Procedure<IntStringID, IntStringID, DateTime?, DateTime?, bool> iServiceInteractionsSearchInbox = new Procedure<IntStringID, IntStringID, DateTime?, DateTime?, bool>
            (
            "iServiceInteractionsSearchInbox",
            false,
            Parameters
                        (
                            "@agentID int",
                            "@statusID int",
                            "@timeStart datetime",
                            "@timeEnd datetime",
                            "@combineResults bit"
                        ),
            SearchProcedureBody("DISTINCT i.ID", "Interactions i", "i.ID", "i.timeStamp", "i.assignedToContactID = @agentID AND i.statusID = @statusID")
            );

        /// <summary>
        /// Searches note bodies and composition note files. As in iServiceInteractionsSearchBody,
        /// each part skips IDs already found and is capped at 2500 rows.
        /// </summary>
        public static Procedure<string, DateTime?, DateTime?, bool> iServiceInteractionsSearchNote = new Procedure<string, DateTime?, DateTime?, bool>
            (
            "iServiceInteractionsSearchNote",
            false,
            Parameters(
                                "@search nvarchar(128)",
                                "@timeStart datetime",
                                "@timeEnd datetime",
                                "@combineResults bit"
                            ),
            SearchProcedureBody(
                                    "DISTINCT TOP 2500 b.interactionID",
                                    "InteractionsBodies b, Interactions i, Topics t, #access a",
                                    "i.ID",
                                    "i.timeStamp",
                                    "b.interactionID = i.ID AND i.topicID = t.ID AND t.segmentID = a.segmentID AND b.type = 'note' AND FREETEXT(b.data, @search) AND i.ID NOT IN (SELECT interactionID from #PartIDs)"
                                ) + "\r\n" +
                                SearchProcedureBody(
                                    "DISTINCT TOP 2500 c.interactionID",
                                    "InteractionsCompositions c, Interactions i, Topics t, #access a, FilesText f",
                                    "i.ID",
                                    "i.timeStamp",
                                    "c.interactionID = i.ID AND i.topicID = t.ID AND t.segmentID = a.segmentID AND c.noteFileID = f.ID AND FREETEXT(f.data, @search) AND c.interactionID NOT IN (SELECT interactionID from #PartIDs)"
                                )
            );

        /// <summary>
        /// The customerContactID column is compared with LIKE, so the ID is matched as text.
        /// </summary>
        public static Procedure<string, DateTime?, DateTime?, bool> iServiceInteractionsSearchOwnerID = new Procedure<string, DateTime?, DateTime?, bool>
            (
            "iServiceInteractionsSearchOwnerID",
            false,
            Parameters("@search nvarchar(128)", "@timeStart datetime", "@timeEnd datetime", "@combineResults bit"),
            SolriVan.Shared.iService.Database.Procedures.SearchProcedureBody("DISTINCT i.ID", "Interactions i, Topics t, #access a", "i.ID", "i.timeStamp", "i.topicID = t.ID AND t.segmentID = a.segmentID AND i.customerContactID LIKE @search")
            );

        /// <summary>
        /// Finds interactions whose customer has a login matching the pattern.
        /// </summary>
        public static Procedure<string, DateTime?, DateTime?, bool> iServiceInteractionsSearchOwnerLogin = new Procedure<string, DateTime?, DateTime?, bool>
            (
            "iServiceInteractionsSearchOwnerLogin",
            false,
            Parameters("@search nvarchar(128)", "@timeStart datetime", "@timeEnd datetime", "@combineResults bit"),
            SearchProcedureBody("DISTINCT i.ID", "Interactions i, Topics t, #access a, ContactsLogins l", "i.ID", "i.timeStamp", 
                    "i.topicID = t.ID AND t.segmentID = a.segmentID AND i.customerContactID = l.contactID AND l.name LIKE @search")
            );

        public static Procedure<DateTime, IntStringID> iServiceInteractionsSearchPurge = new Procedure<DateTime, IntStringID>
            (
            "iServiceInteractionsSearchPurge",
            false,
            Parameters(
                            "@timeCutoff datetime",
                                "@typeExclude int"
                            ),
            @"SELECT i.ID, i.timeStamp FROM Interactions i WHERE i.timeStamp < @timeCutoff AND i.type <> @typeExclude"
            );

        /// <summary>
        /// Finds interactions that are not articles, meaning those with no InteractionsFindAnswers
        /// row.
        /// </summary>
        public static Procedure<DateTime?, DateTime?, bool> iServiceInteractionsSearchQuestionsAnswers = new Procedure<DateTime?, DateTime?, bool>
            (
            "iServiceInteractionsSearchQuestionsAnswers",
            false,
            Parameters("@timeStart datetime", "@timeEnd datetime", "@combineResults bit"),
            SearchProcedureBody("DISTINCT i.ID", "Interactions i, Topics t, #access a", "i.ID", "i.timeStamp", "i.topicID = t.ID AND t.segmentID = a.segmentID AND i.ID NOT IN (SELECT interactionID FROM InteractionsFindAnswers)")
            );

        /// <summary>
        /// The time range applies to resolvedTime, not timeStamp. Interactions that are not
        /// resolved have a NULL resolvedTime and fail any bound that is given.
        /// </summary>
        public static Procedure<IntStringID, DateTime?, DateTime?, bool> iServiceInteractionsSearchResolved = new Procedure<IntStringID, DateTime?, DateTime?, bool>
            (
            "iServiceInteractionsSearchResolved",
            false,
            Parameters("@agentID int", "@timeStart datetime", "@timeEnd datetime", "@combineResults bit"),
            SearchProcedureBody("DISTINCT i.ID", "Interactions i, Topics t, #access a", "i.ID", "i.resolvedTime", "i.topicID = t.ID AND t.segmentID = a.segmentID AND i.resolvedByContactID = @agentID")
            );

        /// <summary>
        /// Matches the segment name of the interaction's topic with LIKE.
        /// </summary>
        public static Procedure<string, DateTime?, DateTime?, bool> iServiceInteractionsSearchSegment = new Procedure<string, DateTime?, DateTime?, bool>
            (
            "iServiceInteractionsSearchSegment",
            false,
            Parameters("@search nvarchar(128)", "@timeStart datetime", "@timeEnd datetime", "@combineResults bit"),
            SearchProcedureBody("DISTINCT i.ID", "Interactions i, Topics t, #access a, Segments s", "i.ID", "i.timeStamp", "i.topicID = t.ID AND t.segmentID = a.segmentID AND t.segmentID = s.ID AND s.name LIKE @search")
            );

        /// <summary>
        /// Search part for one status in accessible segments.
        /// </summary>
        public static Procedure<IntStringID, DateTime?, DateTime?, bool> iServiceInteractionsSearchStatus = new Procedure<IntStringID, DateTime?, DateTime?, bool>
            (
            "iServiceInteractionsSearchStatus",
            false,
            Parameters("@statusID int", "@timeStart datetime", "@timeEnd datetime", "@combineResults bit"),
            SearchProcedureBody("DISTINCT i.ID", "Interactions i, Topics t, #access a", "i.ID", "i.timeStamp", "i.topicID = t.ID AND t.segmentID = a.segmentID AND i.statusID = @statusID")
            );

        /// <summary>
        /// Only email subjects are searched; composition subjects are not.
        /// </summary>
        public static Procedure<string, DateTime?, DateTime?, bool> iServiceInteractionsSearchSubject = new Procedure<string, DateTime?, DateTime?, bool>
            (
            "iServiceInteractionsSearchSubject",
            false,
            Parameters("@search nvarchar(128)", "@timeStart datetime", "@timeEnd datetime", "@combineResults bit"),
            SearchProcedureBody("DISTINCT i.ID", "Interactions i, Topics t, #access a, InteractionsEmails e", "i.ID", "i.timeStamp", "i.topicID = t.ID AND t.segmentID = a.segmentID AND i.ID = e.interactionID AND e.subject LIKE @search")
            );

        /// <summary>
        /// Search part for one topic in accessible segments.
        /// </summary>
        public static Procedure<IntStringID, DateTime?, DateTime?, bool> iServiceInteractionsSearchTopic = new Procedure<IntStringID, DateTime?, DateTime?, bool>
            (
            "iServiceInteractionsSearchTopic",
            false,
            Parameters("@topicID int", "@timeStart datetime", "@timeEnd datetime", "@combineResults bit"),
            SearchProcedureBody("DISTINCT i.ID", "Interactions i, Topics t, #access a", "i.ID", "i.timeStamp", "i.topicID = t.ID AND t.segmentID = a.segmentID AND i.topicID = @topicID")
            );

        /// <summary>
        /// Each found interaction is replaced by its thread root, or by itself when it has none.
        /// Running iService_SubInteractionSearchAnd afterwards makes the roots the new #AllIDs.
        /// </summary>
        public static Procedure iServiceInteractionsSearchTransformToThreads = new Procedure
            (
            "iServiceInteractionsSearchTransformToThreads",
            true,
            "INSERT INTO #PartIDs (interactionID) SELECT DISTINCT ISNULL(i.threadRootID, i.ID) FROM Interactions i, #AllIDs a WHERE i.ID = a.interactionID"
            );

        /// <summary>
        /// The select has no DISTINCT; any repeated ID is removed later by the DISTINCT in
        /// iService_SubInteractionSearchAnd.
        /// </summary>
        public static Procedure<string, DateTime?, DateTime?, bool> iServiceInteractionsSearchType = new Procedure<string, DateTime?, DateTime?, bool>
            (
            "iServiceInteractionsSearchType",
            false,
            Parameters
                        (
                            "@typeName nvarchar(64)",
                            "@timeStart datetime",
                            "@timeEnd datetime",
                            "@combineResults bit"
                        ),
            SearchProcedureBody("i.ID", "Interactions i, Topics t, #access a, InteractionTypes it", "i.ID", "i.timeStamp", "i.topicID = t.ID AND t.segmentID = a.segmentID AND i.type = it.ID AND it.name = @typeName")
            );

        /// <summary>
        /// Finds interactions in either of two statuses across accessible segments.
        /// </summary>
        public static Procedure<IntStringID, IntStringID, DateTime?, DateTime?, bool> iServiceInteractionsSearchUnansweredAll = new Procedure<IntStringID, IntStringID, DateTime?, DateTime?, bool>
            (
            "iServiceInteractionsSearchUnansweredAll",
            false,
            Parameters("@statusUnassignedID int", "@statusQueuedID int", "@timeStart datetime", "@timeEnd datetime", "@combineResults bit"),
            SearchProcedureBody("DISTINCT i.ID", "Interactions i, Topics t, #access a", "i.ID", "i.timeStamp", "i.topicID = t.ID AND t.segmentID = a.segmentID AND (i.statusID = @statusUnassignedID OR i.statusID = @statusQueuedID)")
            );

        /// <summary>
        /// The same as iServiceInteractionsSearchUnansweredAll, limited to one topic.
        /// </summary>
        public static Procedure<IntStringID, IntStringID, IntStringID, DateTime?, DateTime?, bool> iServiceInteractionsSearchUnansweredTopic = new Procedure<IntStringID, IntStringID, IntStringID, DateTime?, DateTime?, bool>
            (
            "iServiceInteractionsSearchUnansweredTopic",
            false,
            Parameters("@topicID int", "@statusUnassignedID int", "@statusQueuedID int", "@timeStart datetime", "@timeEnd datetime", "@combineResults bit"),
            SearchProcedureBody("DISTINCT i.ID", "Interactions i, Topics t, #access a", "i.ID", "i.timeStamp", "i.topicID = t.ID AND t.segmentID = a.segmentID AND i.topicID = @topicID AND (i.statusID = @statusUnassignedID OR i.statusID = @statusQueuedID)")
            );

        public static Procedure<IntStringID, IntStringID, IntStringID> iServiceInteractionsSetParent = new Procedure<IntStringID, IntStringID, IntStringID>
            (
            "iServiceInteractionsSetParent",
            true,
            Parameters("@interactionID int", "@parentInteractionID int", "@threadRootID int"),
            "UPDATE Interactions SET responseToID = @parentInteractionID, threadRootID = @threadRootID WHERE ID = @interactionID\r\nUPDATE Interactions SET threadRootID = @threadRootID WHERE threadRootID = @interactionID"
            );

        /// <summary>
        /// An audit row is written only when topic, status or assignee differs from the stored
        /// value. A change of type alone is not audited. The assignee comparison also treats two
        /// NULLs as equal, so leaving an interaction unassigned does not count as a change. The
        /// check must run before the UPDATE, since afterwards the values always match.
        /// </summary>
        public static Procedure<IntStringID, IntStringID, IntStringID, IntStringID, IntStringID, DateTime, IntStringID, string, IntStringID> iServiceInteractionsSetStatus = new Procedure<IntStringID, IntStringID, IntStringID, IntStringID, IntStringID, DateTime, IntStringID, string, IntStringID>
            (
            "iServiceInteractionsSetStatus",
            true,
            Parameters(
                                "@interactionID int",
                                "@topicID int",
                                "@statusID int",
                                "@typeID int",
                                "@assignedToContactID int",
                                "@timeStamp datetime",
                                "@modifierContactID int",
                                "@description nvarchar(512)",
                                "@descriptionCode int"
                            ),
            @"IF (SELECT COUNT(1) FROM Interactions i WHERE i.ID = @interactionID AND i.topicID = @topicID AND (i.assignedToContactID = @assignedToContactID OR (i.assignedToContactID IS NULL AND @assignedToContactID IS NULL)) AND i.statusID = @statusID) = 0
                    BEGIN
                        INSERT INTO InteractionsStatusAudit(interactionID, timeStamp, modifierContactID, topicID, assignedToContactID, statusID, description, descriptionCode) VALUES(@interactionID, @timeStamp, @modifierContactID, @topicID, @assignedToContactID, @statusID, @description, @descriptionCode)
                    END
                    UPDATE Interactions SET topicID = @topicID, statusID = @statusID, type = @typeID, assignedToContactID = @assignedToContactID, lastToModifyContactID = @modifierContactID WHERE ID = @interactionID"
            );

        /// <summary>
        /// Without BEGIN and END the IF governs only the INSERT, and the UPDATE always runs.
        /// Besides the status fields, the modifier is recorded as the approver.
        /// </summary>
        public static Procedure<IntStringID, IntStringID, IntStringID, IntStringID, IntStringID, DateTime, IntStringID, IntStringID, string, IntStringID> iServiceInteractionsSetStatusApproved = new Procedure<IntStringID, IntStringID, IntStringID, IntStringID, IntStringID, DateTime, IntStringID, IntStringID, string, IntStringID>
            (
            "iServiceInteractionsSetStatusApproved",
            true,
            Parameters(
                                "@interactionID int",
                                "@topicID int",
                                "@statusID int",
                                "@typeID int",
                                "@assignedToContactID int",
                                "@timeStamp datetime",
                                "@modifierContactID int",
                                "@resolvedByInteractionID int",
                                "@description nvarchar(512)",
                                "@descriptionCode int"
                            ),
            @"IF (SELECT COUNT(1) FROM Interactions i WHERE ID = @interactionID AND topicID = @topicID AND (i.assignedToContactID = @assignedToContactID OR (i.assignedToContactID IS NULL AND @assignedToContactID IS NULL)) AND statusID = @statusID) = 0
                        INSERT INTO InteractionsStatusAudit(interactionID, timeStamp, modifierContactID, topicID, assignedToContactID, statusID, description, descriptionCode) VALUES(@interactionID, @timeStamp, @modifierContactID, @topicID, @assignedToContactID, @statusID, @description, @descriptionCode)
                    UPDATE Interactions SET approvedByContactID = @modifierContactID, resolvedByInteractionID = @resolvedByInteractionID, topicID = @topicID, statusID = @statusID, type = @typeID, assignedToContactID = @assignedToContactID, lastToModifyContactID = @modifierContactID WHERE ID = @interactionID"
            );

        public static Procedure<IntStringID, IntStringID, IntStringID, IntStringID, IntStringID, DateTime, IntStringID, IntStringID, string, IntStringID> iServiceInteractionsSetStatusResolved = new Procedure<IntStringID, IntStringID, IntStringID, IntStringID, IntStringID, DateTime, IntStringID, IntStringID, string, IntStringID>
            (
            "iServiceInteractionsSetStatusResolved",
            true,
            Parameters(
                                "@interactionID int",
                                "@topicID int",
                                "@statusID int",
                                "@typeID int",
                                "@assignedToContactID int",
                                "@timeStamp datetime",
                                "@modifierContactID int",
                                "@resolvedByInteractionID int",
                                "@description nvarchar(512)",
                                "@descriptionCode int"
                            ),
            @"IF (SELECT COUNT(1) FROM Interactions i WHERE ID = @interactionID AND topicID = @topicID AND (i.assignedToContactID = @assignedToContactID OR (i.assignedToContactID IS NULL AND @assignedToContactID IS NULL)) AND statusID = @statusID) = 0
                        INSERT INTO InteractionsStatusAudit(interactionID, timeStamp, modifierContactID, topicID, assignedToContactID, statusID, description, descriptionCode) VALUES(@interactionID, @timeStamp, @modifierContactID, @topicID, @assignedToContactID, @statusID, @description, @descriptionCode)
                    UPDATE Interactions SET resolvedTime = @timeStamp, resolvedByContactID = @modifierContactID, resolvedByInteractionID = @resolvedByInteractionID, topicID = @topicID, statusID = @statusID, type = @typeID, assignedToContactID = @assignedToContactID, lastToModifyContactID = @modifierContactID WHERE ID = @interactionID"
            );

        /// <summary>
        /// Audit rows come back by time, with ID breaking ties between rows written in the same
        /// instant.
        /// </summary>
        public static Procedure<IntStringID> iServiceInteractionsStatusGet = new Procedure<IntStringID>
            (
            "iServiceInteractionsStatusGet",
            false,
            Parameters("@interactionID int"),
            "SELECT timeStamp, modifierContactID, topicID, assignedToContactID, statusID, description FROM InteractionsStatusAudit WHERE interactionID = @interactionID ORDER BY timeStamp ASC, ID ASC"
            );

        /// <summary>
        /// A tag that is already present is not added again.
        /// </summary>
        public static Procedure<IntStringID, string> iServiceInteractionsTagsAdd = new Procedure<IntStringID, string>
            (
            "iServiceInteractionsTagsAdd",
            true,
            Parameters("@interactionID int", "@tag nvarchar(128)"),
            false,
            @"IF (SELECT COUNT (1) FROM InteractionsTags WHERE (interactionID = @interactionID AND tag = @tag)) < 1
                    BEGIN
                        INSERT INTO InteractionsTags(interactionID, tag) VALUES(@interactionID, @tag)
                    END"
            );

        /// <summary>
        /// Property definitions that took their values from this list fall back to 'text', and
        /// those using it for descriptions lose that link. Both happen before the list's values and
        /// the list itself are deleted.
        /// </summary>
        public static Procedure<IntStringID> iServiceListsDelete = new Procedure<IntStringID>
            (
            "iServiceListsDelete",
            true,
            Parameters("@listID int"),
            @"UPDATE InteractionsPropertyDefinitions SET descriptionAdditionalDetailID = NULL WHERE descriptionAdditionalDetailID = @listID
                    UPDATE InteractionsPropertyDefinitions SET valueAdditionalDetailID = NULL, valueSpecialType = 'text' WHERE valueAdditionalDetailID = @listID
                    UPDATE ContactPropertyDefinitions SET descriptionAdditionalDetailID = NULL WHERE descriptionAdditionalDetailID = @listID
                    UPDATE ContactPropertyDefinitions SET valueAdditionalDetailID = NULL, valueSpecialType = 'text' WHERE valueAdditionalDetailID = @listID
                    DELETE FROM AdditionalDetailsValues WHERE additionalDetailID = @listID
                    DELETE FROM AdditionalDetails WHERE ID = @listID"
            );

        /// <summary>
        /// New mailboxes use pop in and smtp out with empty out credentials;
        /// iServiceMailboxesModify sets the rest.
        /// </summary>
        public static Procedure<IntStringID, string, int, string, string, string, int> iServiceMailboxesAdd = new Procedure<IntStringID, string, int, string, string, string, int>
            (
            "iServiceMailboxesAdd",
            true,
            Parameters(
                                "@segmentID int",
                                "@inServer nvarchar(1024)",
                                "@inPort int",
                                "@inUsername nvarchar(128)",
                                "@inPassword nvarchar(128)",
                                "@outServer nvarchar(1024)",
                                "@outPort int"
                            ),
            @"INSERT INTO Mailboxes(segmentID, inProtocol, inServer, inPort, inUsername, inPassword, outProtocol, outServer, outPort, outUsername, outPassword) VALUES(@segmentID, 'pop', @inServer, @inPort, @inUsername, @inPassword, 'smtp', @outServer, @outPort, '', '')
                    SELECT SCOPE_IDENTITY()"
            );

        /// <summary>
        /// Only the enabled flag changes.
        /// </summary>
        public static Procedure<IntStringID, bool> iServiceMailboxesEnable = new Procedure<IntStringID, bool>
            (
            "iServiceMailboxesEnable",
            true,
            Parameters("@mailboxID int", "@enabled bit"),
            "UPDATE Mailboxes SET enabled = @enabled WHERE ID = @mailboxID"
            );

        /// <summary>
        /// Returns two result sets: the mailbox row, then the number of stored user errors.
        /// </summary>
        public static Procedure<IntStringID> iServiceMailboxesGetByID = new Procedure<IntStringID>
            (
            "iServiceMailboxesGetByID",
            false,
            Parameters(
                                "@mailboxID int"
                            ),
            @"SELECT segmentID, enabled, displayName, replyTo, topicID, filterID, inProtocol, inServer, inPort, inEncrypt, inUsername, inPassword, outProtocol, outServer, outPort, outEncrypt, outUsername, outPassword, ewsAppID, ewsSecret, ewsTenantID FROM Mailboxes WHERE ID = @mailboxID
                    SELECT COUNT(1) FROM MailboxesUserErrors WHERE mailboxID = @mailboxID"
            );

        /// <summary>
        /// Lists every mailbox with its segment and address fields.
        /// </summary>
        public static Procedure iServiceMailboxesList = new Procedure
            (
            "iServiceMailboxesList",
            false,
            @"SELECT ID, inUsername, inServer, displayName, replyTo, segmentID FROM Mailboxes"
            );

        /// <summary>
        /// Every connection field is overwritten, so a caller changing one must pass the current
        /// values of all the others.
        /// </summary>
        public static Procedure<IntStringID, string, string, IntStringID, IntStringID, string, string, int, bool, string, string, string, string, int, bool, string, string, string, string, string> iServiceMailboxesModify = new Procedure<IntStringID, string, string, IntStringID, IntStringID, string, string, int, bool, string, string, string, string, int, bool, string, string, string, string, string>
            (
            "iServiceMailboxesModify",
            true,
            Parameters(
                                "@mailboxID int",
                                "@displayName nvarchar(128)",
                                "@replyTo nvarchar(128)",
                                "@topicID int",
                                "@filterID int",
                                "@inProtocol nvarchar(32)",
                                "@inServer nvarchar(1024)",
                                "@inPort int",
                                "@inEncrypt bit",
                                "@inUsername nvarchar(128)",
                                "@inPassword nvarchar(128)",
                                "@outProtocol nvarchar(32)",
                                "@outServer nvarchar(1024)",
                                "@outPort int",
                                "@outEncrypt bit",
                                "@outUsername nvarchar(128)",
                                "@outPassword nvarchar(128)",
                                "@ewsAppID nvarchar(128)",
                                "@ewsSecret nvarchar(128)",
                                "@ewsTenantID nvarchar(128)"
                            ),
            @"UPDATE Mailboxes SET displayName = @displayName, replyTo = @replyTo, topicID = @topicID, filterID = @filterID, inProtocol = @inProtocol, inServer = @inServer, inPort = @inPort, inEncrypt = @inEncrypt, inUsername = @inUsername, inPassword = @inPassword, outProtocol = @outProtocol, outServer = @outServer, outPort = @outPort, outEncrypt = @outEncrypt, outUsername = @outUsername, outPassword = @outPassword, ewsAppID = @ewsAppID, ewsSecret = @ewsSecret, ewsTenantID = @ewsTenantID WHERE ID = @mailboxID"
            );

        /// <summary>
        /// Picks the lowest-ID enabled mailbox with no timeLastMailPop.
        /// iServiceMailboxesSmtpSetTime stamps it, which takes it out of this queue, and
        /// iServiceMailboxesPopReset puts back the mailboxes stamped before its time.
        /// </summary>
        public static Procedure iServiceMailboxesPopNext = new Procedure
            (
            "iServiceMailboxesPopNext",
            false,
            "SELECT TOP 1 ID FROM Mailboxes WHERE enabled = 1 AND timeLastMailPop IS NULL ORDER BY ID ASC"
            );

        public static Procedure<DateTime> iServiceMailboxesPopReset = new Procedure<DateTime>
            (
            "iServiceMailboxesPopReset",
            true,
            Parameters("@time datetime"),
            "UPDATE Mailboxes SET timeLastMailPop = NULL WHERE timeLastMailPop < @time"
            );

        /// <summary>
        /// Stamping timeLastMailPop keeps the mailbox out of iServiceMailboxesPopNext until the
        /// next reset.
        /// </summary>
        public static Procedure<IntStringID, DateTime> iServiceMailboxesSmtpSetTime = new Procedure<IntStringID, DateTime>
            (
            "iServiceMailboxesSmtpSetTime",
            true,
            Parameters("@mailboxID int", "@time datetime"),
            "UPDATE Mailboxes SET timeLastMailPop = @time WHERE ID = @mailboxID"
            );

        /// <summary>
        /// Errors are kept until iServiceMailboxesUserErrorsClear runs.
        /// </summary>
        public static Procedure<IntStringID, DateTime, string> iServiceMailboxesUserErrorsAdd = new Procedure<IntStringID, DateTime, string>
            (
            "iServiceMailboxesUserErrorsAdd",
            true,
            Parameters("@mailboxID int", "@timeStamp datetime", "@message ntext"),
            "INSERT INTO MailboxesUserErrors(message, timeStamp, mailboxID) VALUES(@message, @timeStamp, @mailboxID)"
            );

        /// <summary>
        /// Removes every stored error of the mailbox.
        /// </summary>
        public static Procedure<IntStringID> iServiceMailboxesUserErrorsClear = new Procedure<IntStringID>
            (
            "iServiceMailboxesUserErrorsClear",
            true,
            Parameters("@mailboxID int"),
            "DELETE FROM MailboxesUserErrors WHERE mailboxID = @mailboxID"
            );

        /// <summary>
        /// Returns at most the 100 newest errors, newest first.
        /// </summary>
        public static Procedure<IntStringID> iServiceMailboxesUserErrorsGet = new Procedure<IntStringID>
            (
            "iServiceMailboxesUserErrorsGet",
            false,
            Parameters("@mailboxID int"),
            @"SELECT TOP 100 timeStamp, message FROM MailboxesUserErrors WHERE mailboxID = @mailboxID ORDER BY timeStamp DESC"
            );

        /// <summary>
        /// New lists are not shown in My Account. The ID is read back by magic, so the magic must
        /// be unique among lists.
        /// </summary>
        public static Procedure<string, int> iServiceMailingListListsAdd = new Procedure<string, int>
            (
            "iServiceMailingListListsAdd",
            true,
            Parameters("@name nvarchar(256)", "@magic int"),
            "INSERT INTO MailingListLists(name, isShownMyAccount, magic) VALUES(@name, 0, @magic)\r\nSELECT ID FROM MailingListLists WHERE magic = @magic"
            );

        /// <summary>
        /// Returns two result sets of counts grouped by property value. The first comes from the
        /// property named 'Subscriptions' and the second from 'SubscriptionsOptOut'. Lists are
        /// counted by the text stored as the value; a list with no members does not appear.
        /// </summary>
        public static Procedure iServiceMailingListListsCounts = new Procedure
            (
            "iServiceMailingListListsCounts",
            true,
            @"SELECT p.propertyValue, COUNT(p.contactID)
                    FROM ContactsProperties p, ContactPropertyDefinitions d
                    WHERE p.propertyID = d.ID AND d.name = 'Subscriptions' GROUP BY p.propertyValue
                    SELECT p.propertyValue, COUNT(p.contactID)
                    FROM ContactsProperties p, ContactPropertyDefinitions d
                    WHERE p.propertyID = d.ID AND d.name = 'SubscriptionsOptOut' GROUP BY p.propertyValue"
            );

        /// <summary>
        /// Mailings and sent mass mailings drop the list reference, and the segment links are
        /// removed, all before the list row is deleted.
        /// </summary>
        public static Procedure<IntStringID> iServiceMailingListListsDelete = new Procedure<IntStringID>
            (
            "iServiceMailingListListsDelete",
            true,
            Parameters("@listID int"),
            "UPDATE MassMailingMailings SET listID = NULL WHERE listID = @listID\r\nUPDATE MassMailing SET mailingListID = NULL WHERE mailingListID = @listID\r\nDELETE FROM MailingListListsSegments WHERE listID = @listID\r\nDELETE FROM MailingListLists WHERE ID = @listID"
            );

        /// <summary>
        /// Lists the mailings that use the list, which the delete will leave without one.
        /// </summary>
        public static Procedure<IntStringID> iServiceMailingListListsDeleteEffects = new Procedure<IntStringID>
            (
            "iServiceMailingListListsDeleteEffects",
            false,
            Parameters("@listID int"),
            "SELECT ID FROM MassMailingMailings WHERE listID = @listID"
            );

        /// <summary>
        /// Returns two result sets: the list row, then its segment IDs.
        /// </summary>
        public static Procedure<IntStringID> iServiceMailingListListsGetByID = new Procedure<IntStringID>
            (
            "iServiceMailingListListsGetByID",
            false,
            Parameters(new []{"@listID int"}),
            "SELECT name, description, isShownMyAccount FROM MailingListLists WHERE ID = @listID\r\n                    SELECT segmentID FROM MailingListListsSegments WHERE listID = @listID"
            );

        /// <summary>
        /// Lists every mailing list with its My Account flag.
        /// </summary>
        public static Procedure iServiceMailingListListsList = new Procedure
            (
            "iServiceMailingListListsList",
            false,
            "SELECT ID, name, isShownMyAccount FROM MailingListLists"
            );

        /// <summary>
        /// Every field is overwritten.
        /// </summary>
        public static Procedure<IntStringID, string, string, bool> iServiceMailingListListsModify = new Procedure<IntStringID, string, string, bool>
            (
            "iServiceMailingListListsModify",
            true,
            Parameters("@listID int", "@name nvarchar(256)", "@description nvarchar(1024)", "@isShownMyAccount bit"),
            "UPDATE MailingListLists SET name = @name, description = @description, isShownMyAccount = @isShownMyAccount WHERE ID = @listID"
            );

        /// <summary>
        /// A repeated call is a no-op, so each pair is stored once.
        /// </summary>
        public static Procedure<IntStringID, IntStringID> iServiceMailingListListsSegmentsAdd = new Procedure<IntStringID, IntStringID>
            (
            "iServiceMailingListListsSegmentsAdd",
            true,
            Parameters("@listID int", "@segmentID int"),
            "IF NOT EXISTS (SELECT 1 FROM MailingListListsSegments WHERE listID = @listID AND segmentID = @segmentID)\r\n    INSERT INTO MailingListListsSegments(listID, segmentID) VALUES(@listID, @segmentID)"
            );

        /// <summary>
        /// Removing a pair that is not stored changes nothing.
        /// </summary>
        public static Procedure<IntStringID, IntStringID> iServiceMailingListListsSegmentsRemove = new Procedure<IntStringID, IntStringID>
            (
            "iServiceMailingListListsSegmentsRemove",
            true,
            Parameters("@listID int", "@segmentID int"),
            "DELETE FROM MailingListListsSegments WHERE listID = @listID AND segmentID = @segmentID"
            );

        /// <summary>
        /// Events are read back by dayOffset and then by ID, so two events on the same day keep
        /// their insert order.
        /// </summary>
        public static Procedure<IntStringID, int, IntStringID, IntStringID> iServiceMassMailingCampaignEventsAdd = new Procedure<IntStringID, int, IntStringID, IntStringID>
            (
            "iServiceMassMailingCampaignEventsAdd",
            true,
            Parameters("@campaignID int", "@dayOffset int", "@messageID int", "@mailboxID int"),
            "INSERT INTO MassMailingCampaignsEvents(campaignID, dayOffset, messageID, mailboxID) VALUES(@campaignID, @dayOffset, @messageID, @mailboxID)"
            );

        /// <summary>
        /// Removes every event of the campaign. To rebuild the list, call this and then add the
        /// events again.
        /// </summary>
        public static Procedure<IntStringID> iServiceMassMailingCampaignEventsClear = new Procedure<IntStringID>
            (
            "iServiceMassMailingCampaignEventsClear",
            true,
            Parameters("@campaignID int"),
            "DELETE FROM MassMailingCampaignsEvents WHERE campaignID = @campaignID"
            );

        /// <summary>
        /// New campaigns are not shown in My Account. The ID is read back by magic, so the magic
        /// must be unique.
        /// </summary>
        public static Procedure<string, int> iServiceMassMailingCampaignsAdd = new Procedure<string, int>
            (
            "iServiceMassMailingCampaignsAdd",
            true,
            Parameters("@name nvarchar(128)", "@magic int"),
            "INSERT INTO MassMailingCampaigns(name, isShownMyAccount, magic) VALUES(@name, 0, @magic)\r\nSELECT ID FROM MassMailingCampaigns WHERE magic = @magic"
            );

        /// <summary>
        /// Sent mass mailings drop the campaign reference. Member status, events and segment links
        /// are deleted before the campaign row.
        /// </summary>
        public static Procedure<IntStringID> iServiceMassMailingCampaignsDelete = new Procedure<IntStringID>
            (
            "iServiceMassMailingCampaignsDelete",
            true,
            Parameters("@campaignID int"),
            "UPDATE MassMailing SET campaignID = NULL WHERE campaignID = @campaignID\r\nDELETE FROM MassMailingCampaignsStatus WHERE campaignID = @campaignID\r\nDELETE FROM MassMailingCampaignsEvents WHERE campaignID = @campaignID\r\nDELETE FROM MassMailingCampaignsSegments WHERE campaignID = @campaignID\r\nDELETE FROM MassMailingCampaigns WHERE ID = @campaignID"
            );

        /// <summary>
        /// Returns three result sets: the campaign row, its events by day and ID, and its segment
        /// IDs.
        /// </summary>
        public static Procedure<IntStringID> iServiceMassMailingCampaignsGetByID = new Procedure<IntStringID>
            (
            "iServiceMassMailingCampaignsGetByID",
            false,
            Parameters("@campaignID int"),
            "SELECT description, isShownMyAccount FROM MassMailingCampaigns WHERE ID = @campaignID\r\nSELECT dayOffset, messageID, mailboxID FROM MassMailingCampaignsEvents WHERE campaignID = @campaignID ORDER BY dayOffset ASC, ID ASC\r\nSELECT segmentID FROM MassMailingCampaignsSegments WHERE campaignID = @campaignID"
            );

        /// <summary>
        /// Lists every campaign with its My Account flag.
        /// </summary>
        public static Procedure iServiceMassMailingCampaignsList = new Procedure
            (
            "iServiceMassMailingCampaignsList",
            false,
            "SELECT ID, name, isShownMyAccount FROM MassMailingCampaigns"
            );

        /// <summary>
        /// Every field is overwritten.
        /// </summary>
        public static Procedure<IntStringID, string, string, bool> iServiceMassMailingCampaignsModify = new Procedure<IntStringID, string, string, bool>
            (
            "iServiceMassMailingCampaignsModify",
            true,
            Parameters("@campaignID int", "@name nvarchar(128)", "@description nvarchar(1024)", "@isShownMyAccount bit"),
            "UPDATE MassMailingCampaigns SET name = @name, description = @description, isShownMyAccount = @isShownMyAccount WHERE ID = @campaignID"
            );

        /// <summary>
        /// A repeated call is a no-op, so each pair is stored once.
        /// </summary>
        public static Procedure<IntStringID, IntStringID> iServiceMassMailingCampaignsSegmentsAdd = new Procedure<IntStringID, IntStringID>
            (
            "iServiceMassMailingCampaignsSegmentsAdd",
            true,
            Parameters("@campaignID int", "@segmentID int"),
            "IF NOT EXISTS (SELECT 1 FROM MassMailingCampaignsSegments WHERE campaignID = @campaignID AND segmentID = @segmentID)\r\n    INSERT INTO MassMailingCampaignsSegments(campaignID, segmentID) VALUES(@campaignID, @segmentID)"
            );

        /// <summary>
        /// Removing a pair that is not stored changes nothing.
        /// </summary>
        public static Procedure<IntStringID, IntStringID> iServiceMassMailingCampaignsSegmentsRemove = new Procedure<IntStringID, IntStringID>
            (
            "iServiceMassMailingCampaignsSegmentsRemove",
            true,
            Parameters("@campaignID int", "@segmentID int"),
            "DELETE FROM MassMailingCampaignsSegments WHERE campaignID = @campaignID AND segmentID = @segmentID"
            );

        /// <summary>
        /// A NULL dayOffset means no event has been sent to the member yet. Joining again leaves
        /// the existing row as it is, so rejoining does not restart the campaign.
        /// </summary>
        public static Procedure<IntStringID, IntStringID, DateTime> iServiceMassMailingCampaignsStatusJoin = new Procedure<IntStringID, IntStringID, DateTime>
            (
            "iServiceMassMailingCampaignsStatusJoin",
            true,
            Parameters("@campaignID int", "@contactID int", "@joinDate datetime"),
            "IF NOT EXISTS (SELECT 1 FROM MassMailingCampaignsStatus WHERE campaignID = @campaignID AND contactID = @contactID)\r\n    INSERT INTO MassMailingCampaignsStatus(campaignID, contactID, joinDate, dayOffset) VALUES(@campaignID, @contactID, @joinDate, NULL)"
            );

        /// <summary>
        /// Takes the contact out of the campaign, along with its progress.
        /// </summary>
        public static Procedure<IntStringID, IntStringID> iServiceMassMailingCampaignsStatusRemove = new Procedure<IntStringID, IntStringID>
            (
            "iServiceMassMailingCampaignsStatusRemove",
            true,
            Parameters("@campaignID int", "@contactID int"),
            "DELETE FROM MassMailingCampaignsStatus WHERE campaignID = @campaignID AND contactID = @contactID"
            );

        public static Procedure<IntStringID, DateTime, int> iServiceMassMailingCampaignsStatusUpdate = new Procedure<IntStringID, DateTime, int>
            (
            "iServiceMassMailingCampaignsStatusUpdate",
            true,
            Parameters("@campaignID int", "@joinDate datetime", "@dayOffset int"),
            "UPDATE MassMailingCampaignsStatus SET dayOffset = @dayOffset WHERE campaignID = @campaignID AND joinDate <= @joinDate AND (dayOffset IS NULL OR dayOffset < @dayOffset)"
            );

        /// <summary>
        /// One row is stored per click, so repeated clicks are counted separately.
        /// </summary>
        public static Procedure<IntStringID, IntStringID, string, DateTime> iServiceMassMailingClicksAdd = new Procedure<IntStringID, IntStringID, string, DateTime>
            (
            "iServiceMassMailingClicksAdd",
            true,
            Parameters("@linkID int", "@contactID int", "@value nvarchar(256)", "@timeStamp datetime"),
            "INSERT INTO MassMailingClicks(linkID, contactID, value, timeStamp) VALUES(@linkID, @contactID, @value, @timeStamp)"
            );

        /// <summary>
        /// Records an article notification send. The ID is read back by magic, so the magic must be
        /// unique in MassMailing.
        /// </summary>
        public static Procedure<IntStringID, IntStringID, IntStringID, IntStringID, int, string, DateTime> iServiceMassMailingCreateArticleUpdate = new Procedure<IntStringID, IntStringID, IntStringID, IntStringID, int, string, DateTime>
            (
            "iServiceMassMailingCreateArticleUpdate",
            true,
            Parameters
                        (
                            "@websiteID int",
                            "@agentID int",
                            "@articleID int",
                            "@notificationID int",
                            "@magic int",
                            "@mailingListName nvarchar(256)",
                            "@timeStamp datetime"
                        ),
            @"INSERT INTO MassMailing(websiteID, agentID, articleID, notificationID, magic, mailingListName, timeStamp) VALUES(@websiteID, @agentID, @articleID, @notificationID, @magic, @mailingListName, @timeStamp)
                    SELECT ID FROM MassMailing WHERE magic = @magic"
            );

        /// <summary>
        /// Records a campaign event send. The names are copied, so the record stays readable after
        /// the message or campaign is renamed or deleted.
        /// </summary>
        public static Procedure<IntStringID, IntStringID, IntStringID, IntStringID, string, string, int, DateTime> iServiceMassMailingCreateCampaign = new Procedure<IntStringID, IntStringID, IntStringID, IntStringID, string, string, int, DateTime>
            (
            "iServiceMassMailingCreateCampaign",
            true,
            Parameters
                        (
                            "@websiteID int",
                            "@messageID int",
                            "@mailboxID int",
                            "@campaignID int",
                            "@messageName nvarchar(256)",
                            "@campaignName nvarchar(256)",
                            "@magic int",
                            "@timeStamp datetime"
                        ),
            @"INSERT INTO MassMailing(websiteID, messageID, mailboxID, campaignID, messageName, campaignName, magic, timeStamp) VALUES(@websiteID, @messageID, @mailboxID, @campaignID, @messageName, @campaignName, @magic, @timeStamp)
                    SELECT ID FROM MassMailing WHERE magic = @magic"
            );

        /// <summary>
        /// Records a mailing send with its list, message and criteria names copied at the time of
        /// sending.
        /// </summary>
        public static Procedure<IntStringID, IntStringID, IntStringID, int, IntStringID, string, string, string, DateTime> iServiceMassMailingCreateMailing = new Procedure<IntStringID, IntStringID, IntStringID, int, IntStringID, string, string, string, DateTime>
            (
            "iServiceMassMailingCreateMailing",
            true,
            Parameters
                        (
                            "@websiteID int",
                            "@agentID int",
                            "@mailingID int",
                            "@magic int",
                            "@mailingListID int",
                            "@mailingListName nvarchar(256)",
                            "@messageName nvarchar(256)",
                            "@criteriaName nvarchar(256)",
                            "@timeStamp datetime"
                        ),
            @"INSERT INTO MassMailing(websiteID, agentID, mailingID, magic, mailingListID, mailingListName, messageName, criteriaName, timeStamp) VALUES(@websiteID, @agentID, @mailingID, @magic, @mailingListID, @mailingListName, @messageName, @criteriaName, @timeStamp)
                    SELECT ID FROM MassMailing WHERE magic = @magic"
            );

        /// <summary>
        /// The ID is read back by magic, so the magic must be unique among criteria.
        /// </summary>
        public static Procedure<string, int> iServiceMassMailingCriteriaAdd = new Procedure<string, int>
            (
            "iServiceMassMailingCriteriaAdd",
            true,
            Parameters("@name nvarchar(256)", "@magic int"),
            "INSERT INTO MassMailingCriteria(name, magic) VALUES(@name, @magic)\r\nSELECT ID FROM MassMailingCriteria WHERE magic = @magic"
            );

        /// <summary>
        /// Field rows and segment links are deleted before the criteria row.
        /// </summary>
        public static Procedure<IntStringID> iServiceMassMailingCriteriaDelete = new Procedure<IntStringID>
            (
            "iServiceMassMailingCriteriaDelete",
            true,
            Parameters("@criteriaID int"),
            "DELETE FROM MassMailingCriteriaField WHERE criteriaID = @criteriaID\r\nDELETE FROM MassMailingCriteriaSegments WHERE criteriaID = @criteriaID\r\nDELETE FROM MassMailingCriteria WHERE ID = @criteriaID"
            );

        /// <summary>
        /// [where], [group] and [order] are bracketed because they are reserved words. Fields are
        /// read back by group and then by order.
        /// </summary>
        public static Procedure<IntStringID, IntStringID, string, string, string, int, int> iServiceMassMailingCriteriaFieldAdd = new Procedure<IntStringID, IntStringID, string, string, string, int, int>
            (
            "iServiceMassMailingCriteriaFieldAdd",
            true,
            Parameters("@criteriaID int", "@mailingID int", "@where nvarchar(16)", "@fieldID nvarchar(32)", "@searchString nvarchar(128)", "@group int", "@order int"),
            "INSERT INTO MassMailingCriteriaField(criteriaID, mailingID, [where], fieldID, searchString, [group], [order]) VALUES(@criteriaID, @mailingID, @where, @fieldID, @searchString, @group, @order)"
            );

        /// <summary>
        /// Removes every field of the criteria. To rebuild them, call this and then add the fields
        /// again.
        /// </summary>
        public static Procedure<IntStringID> iServiceMassMailingCriteriaFieldClear = new Procedure<IntStringID>
            (
            "iServiceMassMailingCriteriaFieldClear",
            true,
            Parameters("@criteriaID int"),
            "DELETE FROM MassMailingCriteriaField WHERE criteriaID = @criteriaID"
            );

        /// <summary>
        /// Returns three result sets: the criteria row, its segments, and its fields by group and
        /// order.
        /// </summary>
        public static Procedure<IntStringID> iServiceMassMailingCriteriaGetByID = new Procedure<IntStringID>
            (
            "iServiceMassMailingCriteriaGetByID",
            false,
            Parameters("@criteriaID int"),
            "SELECT name, description FROM MassMailingCriteria WHERE ID = @criteriaID\r\nSELECT segmentID FROM MassMailingCriteriaSegments WHERE criteriaID = @criteriaID\r\nSELECT [where], fieldID, searchString, [group] FROM MassMailingCriteriaField WHERE criteriaID = @criteriaID ORDER BY [group] ASC, [order] ASC"
            );

        /// <summary>
        /// Lists every criteria with its ID and name.
        /// </summary>
        public static Procedure iServiceMassMailingCriteriaList = new Procedure
            (
            "iServiceMassMailingCriteriaList",
            false,
            "SELECT ID, name FROM MassMailingCriteria"
            );

        /// <summary>
        /// Only the name and description change.
        /// </summary>
        public static Procedure<IntStringID, string, string> iServiceMassMailingCriteriaModify = new Procedure<IntStringID, string, string>
            (
            "iServiceMassMailingCriteriaModify",
            true,
            Parameters("@criteriaID int", "@name nvarchar(256)", "@description nvarchar(1024)"),
            "UPDATE MassMailingCriteria SET name = @name, description = @description WHERE ID = @criteriaID"
            );

        /// <summary>
        /// A repeated call is a no-op, so each pair is stored once.
        /// </summary>
        public static Procedure<IntStringID, IntStringID> iServiceMassMailingCriteriaSegmentsAdd = new Procedure<IntStringID, IntStringID>
            (
            "iServiceMassMailingCriteriaSegmentsAdd",
            true,
            Parameters("@criteriaID int", "@segmentID int"),
            "IF NOT EXISTS (SELECT 1 FROM MassMailingCriteriaSegments WHERE criteriaID = @criteriaID AND segmentID = @segmentID)\r\n    INSERT INTO MassMailingCriteriaSegments(criteriaID, segmentID) VALUES(@criteriaID, @segmentID)"
            );

        /// <summary>
        /// Removing a pair that is not stored changes nothing.
        /// </summary>
        public static Procedure<IntStringID, IntStringID> iServiceMassMailingCriteriaSegmentsRemove = new Procedure<IntStringID, IntStringID>
            (
            "iServiceMassMailingCriteriaSegmentsRemove",
            true,
            Parameters("@criteriaID int", "@segmentID int"),
            "DELETE FROM MassMailingCriteriaSegments WHERE criteriaID = @criteriaID AND segmentID = @segmentID"
            );

        /// <summary>
        /// Only the columns for the kind of send are filled; the others come back NULL.
        /// </summary>
        public static Procedure<IntStringID> iServiceMassMailingGet = new Procedure<IntStringID>
            (
            "iServiceMassMailingGet",
            false,
            Parameters
                        (
                            "@mailingID int"
                        ),
            @"SELECT agentID, articleID, notificationID, mailingID, mailingListID, messageID, mailboxID, campaignID, websiteID FROM MassMailing WHERE ID = @mailingID"
            );

        /// <summary>
        /// The ID is read back by magic, so the magic must be unique among links. salt is stored
        /// with the link and returned by the find procedures.
        /// </summary>
        public static Procedure<IntStringID, IntStringID, string, string, string, int> iServiceMassMailingLinksAdd = new Procedure<IntStringID, IntStringID, string, string, string, int>
            (
            "iServiceMassMailingLinksAdd",
            true,
            Parameters("@mailingID int", "@interactionID int", "@name nvarchar(128)", "@destUrl nvarchar(1024)", "@salt nvarchar(128)", "@magic int"),
            "INSERT INTO MassMailingLinks(mailingID, interactionID, name, destUrl, salt, magic) VALUES(@mailingID, @interactionID, @name, @destUrl, @salt, @magic)\r\nSELECT ID FROM MassMailingLinks WHERE magic = @magic"
            );

        /// <summary>
        /// Returns no row for an unknown link.
        /// </summary>
        public static Procedure<IntStringID> iServiceMassMailingLinksFind = new Procedure<IntStringID>
            (
            "iServiceMassMailingLinksFind",
            false,
            Parameters("@linkID int"),
            "SELECT mailingID, interactionID, name, destUrl, salt FROM MassMailingLinks WHERE ID = @linkID"
            );

        /// <summary>
        /// Both IDs are matched with NULL treated as equal to NULL, so links of a mailing with no
        /// interaction, or of an interaction with no mailing, are found as well.
        /// </summary>
        public static Procedure<IntStringID, IntStringID> iServiceMassMailingLinksGet = new Procedure<IntStringID, IntStringID>
            (
            "iServiceMassMailingLinksGet",
            false,
            Parameters("@mailingID int", "@interactionID int"),
            "SELECT ID, name, destUrl, salt FROM MassMailingLinks WHERE (mailingID = @mailingID OR (mailingID IS NULL AND @mailingID IS NULL)) AND (interactionID = @interactionID OR (interactionID IS NULL AND @interactionID IS NULL))"
            );

        /// <summary>
        /// The ID is read back by magic, so the magic must be unique among mailings.
        /// </summary>
        public static Procedure<string, int> iServiceMassMailingMailingsAdd = new Procedure<string, int>
            (
            "iServiceMassMailingMailingsAdd",
            true,
            Parameters("@name nvarchar(128)", "@magic int"),
            "INSERT INTO MassMailingMailings(name, magic) VALUES(@name, @magic)\r\nSELECT ID FROM MassMailingMailings WHERE magic = @magic"
            );

        /// <summary>
        /// Criteria fields tied to the mailing are deleted, and sent mass mailings drop the
        /// reference, before the mailing row goes.
        /// </summary>
        public static Procedure<IntStringID> iServiceMassMailingMailingsDelete = new Procedure<IntStringID>
            (
            "iServiceMassMailingMailingsDelete",
            true,
            Parameters("@mailingID int"),
            "DELETE FROM MassMailingCriteriaField WHERE mailingID = @mailingID\r\nUPDATE MassMailing SET mailingID = NULL WHERE mailingID = @mailingID\r\nDELETE FROM MassMailingMailings WHERE ID = @mailingID"
            );

        /// <summary>
        /// Returns no row for an unknown ID.
        /// </summary>
        public static Procedure<IntStringID> iServiceMassMailingMailingsGetByID = new Procedure<IntStringID>
            (
            "iServiceMassMailingMailingsGetByID",
            false,
            Parameters("@mailingID int"),
            "SELECT description, listID, messageID, mailboxID FROM MassMailingMailings WHERE ID = @mailingID"
            );

        /// <summary>
        /// Lists every mailing with its ID and name.
        /// </summary>
        public static Procedure iServiceMassMailingMailingsList = new Procedure
            (
            "iServiceMassMailingMailingsList",
            false,
            "SELECT ID, name FROM MassMailingMailings"
            );

        /// <summary>
        /// Every field is overwritten, and a NULL clears a link.
        /// </summary>
        public static Procedure<IntStringID, string, string, IntStringID, IntStringID, IntStringID> iServiceMassMailingMailingsModify = new Procedure<IntStringID, string, string, IntStringID, IntStringID, IntStringID>
            (
            "iServiceMassMailingMailingsModify",
            true,
            Parameters("@mailingID int", "@name nvarchar(128)", "@description nvarchar(1024)", "@listID int", "@messageID int", "@mailboxID int"),
            "UPDATE MassMailingMailings SET name = @name, description = @description, listID = @listID, messageID = @messageID, mailboxID = @mailboxID WHERE ID = @mailingID"
            );

        /// <summary>
        /// New messages are neither secure nor numbered. The ID is read back by magic, so the magic
        /// must be unique.
        /// </summary>
        public static Procedure<string, string, string, int> iServiceMassMailingMessagesAdd = new Procedure<string, string, string, int>
            (
            "iServiceMassMailingMessagesAdd",
            true,
            Parameters("@name nvarchar(128)", "@subject nvarchar(256)", "@body ntext", "@magic int"),
            "INSERT INTO MassMailingMessages(name, isSecure, subject, addRefNum, body, magic) VALUES(@name, 0, @subject, 0, @body, @magic)\r\nSELECT ID FROM MassMailingMessages WHERE magic = @magic"
            );

        /// <summary>
        /// Mailings and sent mass mailings drop the message reference before it is deleted.
        /// Campaign events that use it are not changed here.
        /// </summary>
        public static Procedure<IntStringID> iServiceMassMailingMessagesDelete = new Procedure<IntStringID>
            (
            "iServiceMassMailingMessagesDelete",
            true,
            Parameters("@messageID int"),
            "UPDATE MassMailingMailings SET messageID = NULL WHERE messageID = @messageID\r\nUPDATE MassMailing SET messageID = NULL WHERE messageID = @messageID\r\nDELETE FROM MassMailingMessages WHERE ID = @messageID"
            );

        /// <summary>
        /// Returns two result sets: the mailings that use the message, and the campaigns whose
        /// events send it.
        /// </summary>
        public static Procedure<IntStringID> iServiceMassMailingMessagesDeleteEffects = new Procedure<IntStringID>
            (
            "iServiceMassMailingMessagesDeleteEffects",
            false,
            Parameters("@messageID int"),
            "SELECT ID FROM MassMailingMailings WHERE messageID = @messageID\r\nSELECT DISTINCT campaignID FROM MassMailingCampaignsEvents WHERE messageID = @messageID"
            );

        /// <summary>
        /// Returns no row for an unknown ID.
        /// </summary>
        public static Procedure<IntStringID> iServiceMassMailingMessagesGetByID = new Procedure<IntStringID>
            (
            "iServiceMassMailingMessagesGetByID",
            false,
            Parameters("@messageID int"),
            "SELECT description, isSecure, subject, addRefNum, body, bodyHtml, topicID FROM MassMailingMessages WHERE ID = @messageID"
            );

        /// <summary>
        /// Lists every message with its secure flag.
        /// </summary>
        public static Procedure iServiceMassMailingMessagesList = new Procedure
            (
            "iServiceMassMailingMessagesList",
            false,
            "SELECT ID, name, isSecure FROM MassMailingMessages"
            );

        /// <summary>
        /// Every field is overwritten.
        /// </summary>
        public static Procedure<IntStringID, string, string, bool, string, bool, string, string, IntStringID> iServiceMassMailingMessagesModify = new Procedure<IntStringID, string, string, bool, string, bool, string, string, IntStringID>
            (
            "iServiceMassMailingMessagesModify",
            true,
            Parameters("@messageID int", "@name nvarchar(128)", "@description nvarchar(1024)", "@isSecure bit", "@subject nvarchar(256)", "@addRefNum bit", "@body ntext", "@bodyHtml ntext", "@topicID int"),
            "UPDATE MassMailingMessages SET name = @name, description = @description, isSecure = @isSecure, subject = @subject, addRefNum = @addRefNum, body = @body, bodyHtml = @bodyHtml, topicID = @topicID WHERE ID = @messageID"
            );

        public static Procedure iServiceMassMailingOutNext = new Procedure
            (
            "iServiceMassMailingOutNext",
            false,
            "DECLARE @outID int\r\nSELECT TOP 1 @outID = ID FROM MassMailingOut WHERE isProcessed = 0 ORDER BY ID ASC\r\nUPDATE MassMailingOut SET isProcessed = 1 WHERE ID = @outID\r\nSELECT ID, mailingID, contactID FROM MassMailingOut WHERE ID = @outID"
            );

        /// <summary>
        /// Links the created interaction to the queued send.
        /// </summary>
        public static Procedure<IntStringID, IntStringID> iServiceMassMailingOutProcessed = new Procedure<IntStringID, IntStringID>
            (
            "iServiceMassMailingOutProcessed",
            true,
            Parameters("@outID int", "@interactionID int"),
            "UPDATE MassMailingOut SET isProcessed = 1, interactionID = @interactionID WHERE ID = @outID"
            );

        /// <summary>
        /// Each set keeps, for every ID, the row that has no later row for the same ID, which is
        /// the latest send. Two rows sharing the latest timeStamp both come back. There are three
        /// sets: by message, by mailing and by list.
        /// </summary>
        public static Procedure iServiceMassMailingRecent = new Procedure
            (
            "iServiceMassMailingRecent",
            true,
            @"SELECT t1.messageID, t1.timeStamp
                    FROM MassMailing AS t1
                    LEFT OUTER JOIN MassMailing AS t2
                      ON t1.messageID = t2.messageID AND t1.timeStamp < t2.timeStamp
                    WHERE t1.messageID IS NOT NULL AND t2.messageID IS NULL
                    SELECT t1.mailingID, t1.timeStamp
                    FROM MassMailing AS t1
                    LEFT OUTER JOIN MassMailing AS t2
                      ON t1.mailingID = t2.mailingID AND t1.timeStamp < t2.timeStamp
                    WHERE t1.mailingID IS NOT NULL AND t2.mailingID IS NULL
                    SELECT t1.mailingListID, t1.timeStamp
                    FROM MassMailing AS t1
                    LEFT OUTER JOIN MassMailing AS t2
                      ON t1.mailingListID = t2.mailingListID AND t1.timeStamp < t2.timeStamp
                    WHERE t1.mailingListID IS NOT NULL AND t2.mailingListID IS NULL"
            );

        /// <summary>
        /// A repeated call is a no-op, so each right is granted once per type.
        /// </summary>
        public static Procedure<IntStringID, IntStringID> iServicePermissionsGrant = new Procedure<IntStringID, IntStringID>
            (
            "iServicePermissionsGrant",
            true,
            Parameters("@typeID int", "@rightID int"),
            "IF NOT EXISTS (SELECT 1 FROM Permissions WHERE typeID = @typeID AND rightID = @rightID)\r\n    INSERT INTO Permissions(typeID, rightID) VALUES(@typeID, @rightID)"
            );

        /// <summary>
        /// Removing a right that is not granted changes nothing.
        /// </summary>
        public static Procedure<IntStringID, IntStringID> iServicePermissionsRemove = new Procedure<IntStringID, IntStringID>
            (
            "iServicePermissionsRemove",
            true,
            Parameters("@typeID int", "@rightID int"),
            "DELETE FROM Permissions WHERE typeID = @typeID AND rightID = @rightID"
            );

        /// <summary>
        /// Storing the error clears timeProcessed.
        /// </summary>
        public static Procedure<IntStringID, string> iServiceRawMessagesDataError = new Procedure<IntStringID, string>
            (
            "iServiceRawMessagesDataError",
            true,
            Parameters("@ID int", "@message nvarchar(128)"),
            @"UPDATE RawMessages SET dataErrorMessage = @message, timeProcessed = NULL WHERE ID = @ID"
            );

        public static Procedure<string, IntStringID> iServiceRawMessagesForwardSegment = new Procedure<string, IntStringID>
            (
            "iServiceRawMessagesForwardSegment",
            true,
            Parameters("@ID int", "@mailboxID int"),
            @"UPDATE RawMessages SET mailboxID = @mailboxID WHERE ID = @ID"
            );

        /// <summary>
        /// The start and end offsets mark the fragment inside the raw message data, along with its
        /// transfer encoding and charset. Returns the new ID through SCOPE_IDENTITY.
        /// </summary>
        public static Procedure<IntStringID, int, int, string, string, bool> iServiceRawMessagesFragmentsAdd = new Procedure<IntStringID, int, int, string, string, bool>
            (
            "iServiceRawMessagesFragmentsAdd",
            true,
            Parameters("@rawMessageID int", "@rawDataStart int", "@rawDataEnd int", "@encoding varchar(18)", "@charset varchar(64)", "@isAttachment bit"),
            "INSERT INTO RawMessagesFragments(rawMessageID, rawDataStart, rawDataEnd, encoding, charset, isAttachment) VALUES(@rawMessageID, @rawDataStart, @rawDataEnd, @encoding, @charset, @isAttachment)\r\nSELECT SCOPE_IDENTITY()"
            );

        public static Procedure<string> iServiceRawMessagesFragmentsGet = new Procedure<string>
            (
            "iServiceRawMessagesFragmentsGet",
            false,
            Parameters("@fragmentID int"),
            "SELECT rawDataStart, rawDataEnd, encoding, charset, isAttachment, rawMessageID FROM RawMessagesFragments WHERE ID = @fragmentID"
            );

        public static Procedure<DateTime> iServiceRawMessagesGetIDs = new Procedure<DateTime>
            (
            "iServiceRawMessagesGetIDs",
            false,
            Parameters("@timeCutoff datetime2"),
            @"SELECT ID FROM RawMessages WHERE removed = 0 OR (processed = 0 AND timeProcessed IS NOT NULL AND timeProcessed < @timeCutoff) ORDER BY ID DESC"
            );

        /// <summary>
        /// Returns no row for an unknown message.
        /// </summary>
        public static Procedure<IntStringID> iServiceRawMessagesGetMailboxID = new Procedure<IntStringID>
            (
            "iServiceRawMessagesGetMailboxID",
            false,
            Parameters("@rawMessageID int"),
            "SELECT mailboxID FROM RawMessages WHERE ID = @rawMessageID"
            );

        /// <summary>
        /// The data comes back as data or as dataGzip, and the reader checks which of the two is
        /// set.
        /// </summary>
        public static Procedure<IntStringID> iServiceRawMessagesGetText = new Procedure<IntStringID>
            (
            "iServiceRawMessagesGetText",
            false,
            Parameters("@ID int"),
            @"SELECT f.data, f.dataGzip FROM RawMessages r, FilesRawMessages f WHERE r.ID = @ID AND r.textFileID = f.ID"
            );

        /// <summary>
        /// The message starts as not removed and not processed, so iServiceRawMessagesGetIDs lists
        /// it.
        /// </summary>
        public static Procedure<IntStringID, IntStringID, DateTime> iServiceRawMessagesInsert = new Procedure<IntStringID, IntStringID, DateTime>
            (
            "iServiceRawMessagesInsert",
            true,
            Parameters("@textFileID int", "@mailboxID int", "@timeInsert datetime2"),
            @"INSERT INTO RawMessages(textFileID, mailboxID, timeInsert) VALUES(@textFileID, @mailboxID, @timeInsert)
                    SELECT SCOPE_IDENTITY()"
            );

        /// <summary>
        /// timeProcessed is taken from the server clock.
        /// </summary>
        public static Procedure<IntStringID> iServiceRawMessagesProcessed = new Procedure<IntStringID>
            (
            "iServiceRawMessagesProcessed",
            true,
            Parameters("@rawMessageID int"),
            "UPDATE RawMessages SET processed = 1, timeProcessed = SYSDATETIME() WHERE ID = @rawMessageID"
            );

        public static Procedure<string, DateTime> iServiceRawMessagesRemoveForProcessing = new Procedure<string, DateTime>
            (
            "iServiceRawMessagesRemoveForProcessing",
            true,
            Parameters("@ID int", "@timeProcessed datetime2"),
            @"SELECT f.data, f.dataGzip, r.mailboxID FROM RawMessages r, FilesRawMessages f WHERE r.ID = @ID AND r.textFileID = f.ID
                    UPDATE RawMessages SET removed = 1, timeProcessed = @timeProcessed WHERE ID = @ID"
            );

        /// <summary>
        /// Returns the new segment ID through SCOPE_IDENTITY.
        /// </summary>
        public static Procedure<string, string, string, bool> iServiceSegmentsAdd = new Procedure<string, string, string, bool>
            (
            "iServiceSegmentsAdd",
            true,
            Parameters("@name nvarchar(128)", "@parentID int", "@description nvarchar(1024)", "@isStandard bit"),
            @"INSERT INTO Segments(name, parentSegmentID, description, isStandard) VALUES(@name, @parentID, @description, @isStandard)
                    SELECT SCOPE_IDENTITY()"
            );

        /// <summary>
        /// Returns six result sets in this order: the segment row, child segments, filters,
        /// mailboxes, auto responses and topics.
        /// </summary>
        public static Procedure<IntStringID> iServiceSegmentsGetByID = new Procedure<IntStringID>
            (
            "iServiceSegmentsGetByID",
            false,
            Parameters(new []{"@segmentID int"}),
            "SELECT parentSegmentID, description, isStandard, defaultServiceLevelID, queueAllSameContact, defaultMailbox, defaultAcknowledgeID, defaultContactCreationID, defaultAgentNotifyID, defaultArticleNotifyID FROM Segments WHERE ID = @segmentID\r\n                    SELECT ID FROM Segments WHERE parentSegmentID = @segmentID\r\n                    SELECT ID, name FROM Filters WHERE segmentID = @segmentID\r\n                    SELECT ID FROM Mailboxes WHERE segmentID = @segmentID\r\n                    SELECT ID, name FROM AutoResponses WHERE ownerSegmentID = @segmentID\r\n                    SELECT ID, parentID, name FROM Topics WHERE segmentID = @segmentID"
            );

        /// <summary>
        /// Lists every segment with its parent and standard flag.
        /// </summary>
        public static Procedure iServiceSegmentsList = new Procedure
            (
            "iServiceSegmentsList",
            false,
            "SELECT ID, name, parentSegmentID, isStandard FROM Segments"
            );

        /// <summary>
        /// The default response and mailbox columns are not changed here; they have their own
        /// setters.
        /// </summary>
        public static Procedure<IntStringID, string, string, string, bool, string, bool> iServiceSegmentsModify = new Procedure<IntStringID, string, string, string, bool, string, bool>
            (
            "iServiceSegmentsModify",
            true,
            Parameters(
                            "@segmentID int",
                            "@name nvarchar(128)",
                            "@parentID int",
                            "@description nvarchar(1024)",
                            "@isStandard bit",
                            "@defaultServiceLevelID int",
                            "@queueAllSameContact bit"
                        ),
            "UPDATE Segments SET name = @name, parentSegmentID = @parentID, description = @description, isStandard = @isStandard, defaultServiceLevelID = @defaultServiceLevelID, queueAllSameContact = @queueAllSameContact WHERE ID = @segmentID"
            );

        /// <summary>
        /// Sets the default acknowledge response. iServiceAutoResponsesDelete clears it when that
        /// response is deleted.
        /// </summary>
        public static Procedure<IntStringID, string> iServiceSegmentsSetAcknowledge = new Procedure<IntStringID, string>
            (
            "iServiceSegmentsSetAcknowledge",
            true,
            Parameters("@segmentID int", "@ID int"),
            "UPDATE Segments SET defaultAcknowledgeID = @ID WHERE ID = @segmentID"
            );

        /// <summary>
        /// Sets the default agent notification response.
        /// </summary>
        public static Procedure<IntStringID, string> iServiceSegmentsSetAgentNotify = new Procedure<IntStringID, string>
            (
            "iServiceSegmentsSetAgentNotify",
            true,
            Parameters("@segmentID int", "@ID int"),
            "UPDATE Segments SET defaultAgentNotifyID = @ID WHERE ID = @segmentID"
            );

        /// <summary>
        /// Sets the default article notification response.
        /// </summary>
        public static Procedure<IntStringID, string> iServiceSegmentsSetArticleNotify = new Procedure<IntStringID, string>
            (
            "iServiceSegmentsSetArticleNotify",
            true,
            Parameters("@segmentID int", "@ID int"),
            "UPDATE Segments SET defaultArticleNotifyID = @ID WHERE ID = @segmentID"
            );

        /// <summary>
        /// Sets the default contact creation response.
        /// </summary>
        public static Procedure<IntStringID, string> iServiceSegmentsSetContactCreation = new Procedure<IntStringID, string>
            (
            "iServiceSegmentsSetContactCreation",
            true,
            Parameters("@segmentID int", "@ID int"),
            "UPDATE Segments SET defaultContactCreationID = @ID WHERE ID = @segmentID"
            );

        /// <summary>
        /// Sets the default mailbox of the segment.
        /// </summary>
        public static Procedure<IntStringID, string> iServiceSegmentsSetMailbox = new Procedure<IntStringID, string>
            (
            "iServiceSegmentsSetMailbox",
            true,
            Parameters("@segmentID int", "@ID int"),
            "UPDATE Segments SET defaultMailbox = @ID WHERE ID = @segmentID"
            );

        /// <summary>
        /// A new level has a default of 1440 minutes, which is one day, until
        /// iServiceServiceLevelsModify changes it.
        /// </summary>
        public static Procedure<string> iServiceServiceLevelsAdd = new Procedure<string>
            (
            "iServiceServiceLevelsAdd",
            true,
            Parameters("@name nvarchar(128)"),
            "INSERT INTO ServiceLevels(name, minutes) VALUES(@name, 1440)\r\nSELECT ID FROM ServiceLevels WHERE name = @name"
            );

        /// <summary>
        /// Segments and topics drop the level before it is deleted.
        /// </summary>
        public static Procedure<IntStringID> iServiceServiceLevelsDelete = new Procedure<IntStringID>
            (
            "iServiceServiceLevelsDelete",
            true,
            Parameters("@serviceLevelID int"),
            "UPDATE Segments SET defaultServiceLevelID = NULL WHERE defaultServiceLevelID = @serviceLevelID\r\nUPDATE Topics SET defaultServiceLevelID = NULL WHERE defaultServiceLevelID = @serviceLevelID\r\nDELETE FROM ServiceLevels WHERE ID = @serviceLevelID"
            );

        /// <summary>
        /// Returns two result sets: the topics and the segments that use the level by default.
        /// </summary>
        public static Procedure<IntStringID> iServiceServiceLevelsDeleteEffects = new Procedure<IntStringID>
            (
            "iServiceServiceLevelsDeleteEffects",
            false,
            Parameters("@serviceLevelID int"),
            "SELECT ID FROM Topics WHERE defaultServiceLevelID = @serviceLevelID\r\nSELECT ID FROM Segments WHERE defaultServiceLevelID = @serviceLevelID"
            );

        /// <summary>
        /// The property columns are NULL for a level that applies only as a topic or segment
        /// default.
        /// </summary>
        public static Procedure<IntStringID> iServiceServiceLevelsGetByID = new Procedure<IntStringID>
            (
            "iServiceServiceLevelsGetByID",
            false,
            Parameters("@serviceLevelID int"),
            "SELECT interactionPropertyID, interactionPropertyValue, contactPropertyID, contactPropertyValue, minutes FROM ServiceLevels WHERE ID = @serviceLevelID"
            );

        /// <summary>
        /// Lists every service level with its ID and name.
        /// </summary>
        public static Procedure iServiceServiceLevelsList = new Procedure
            (
            "iServiceServiceLevelsList",
            false,
            "SELECT ID, name FROM ServiceLevels"
            );

        /// <summary>
        /// Every field is overwritten, and a NULL property ID stops the level from matching by
        /// property.
        /// </summary>
        public static Procedure<IntStringID, string, IntStringID, string, IntStringID, string, int> iServiceServiceLevelsModify = new Procedure<IntStringID, string, IntStringID, string, IntStringID, string, int>
            (
            "iServiceServiceLevelsModify",
            true,
            Parameters(
                                "@serviceLevelID int",
                                "@name nvarchar(128)",
                                "@interactionPropertyID int",
                                "@interactionPropertyValue nvarchar(450)",
                                "@contactPropertyID int",
                                "@contactPropertyValue nvarchar(450)",
                                "@minutes int"
                            ),
            @"UPDATE ServiceLevels SET name = @name, interactionPropertyID = @interactionPropertyID, interactionPropertyValue = @interactionPropertyValue, contactPropertyID = @contactPropertyID, contactPropertyValue = @contactPropertyValue, minutes = @minutes WHERE ID = @serviceLevelID"
            );

        /// <summary>
        /// priorityMinutes becomes the smallest minutes among every level that applies: the topic
        /// default, the segment default, and any level whose interaction or contact property value
        /// matches. It is 0 when none applies. For example, a topic level of 1440, a segment level
        /// of 480 and a matching property level of 60 give 60.
        /// iService_SubInteractionSearchResultsPriorityIds orders by timeStamp plus these minutes.
        /// The four Update procedures below repeat this formula, so a change here must be made in
        /// all of them.
        /// </summary>
        public static Procedure<IntStringID> iServiceServiceLevelsUpdate = new Procedure<IntStringID>
            (
            "iServiceServiceLevelsUpdate",
            true,
            Parameters("@statusID int"),
            "UPDATE i SET priorityMinutes = ISNULL((SELECT MIN(sl.minutes) FROM ServiceLevels sl WHERE sl.ID = t.defaultServiceLevelID OR sl.ID = s.defaultServiceLevelID OR (sl.interactionPropertyID IS NOT NULL AND EXISTS (SELECT 1 FROM InteractionsProperties ip WHERE ip.interactionID = i.ID AND ip.propertyID = sl.interactionPropertyID AND ip.propertyValue = sl.interactionPropertyValue)) OR (sl.contactPropertyID IS NOT NULL AND EXISTS (SELECT 1 FROM ContactsProperties cp WHERE cp.contactID = i.customerContactID AND cp.propertyID = sl.contactPropertyID AND cp.propertyValue = sl.contactPropertyValue))), 0) FROM Interactions i INNER JOIN Topics t ON i.topicID = t.ID INNER JOIN Segments s ON t.segmentID = s.ID WHERE i.statusID = @statusID"
            );

        /// <summary>
        /// Only rows whose stored value differs from the function's result are written.
        /// </summary>
        public static Procedure<IntStringID, IntStringID> iServiceServiceLevelsUpdateCase = new Procedure<IntStringID, IntStringID>
            (
            "iServiceServiceLevelsUpdateCase",
            true,
            Parameters(
                                "@threadID int",
                                "@statusID int"
                            ),
            @"UPDATE Interactions SET priorityMinutes = [dbo].fn_InteractionServiceLevelMinutes(ID) WHERE threadRootID = @threadID AND statusID = @statusID AND priorityMinutes <> [dbo].fn_InteractionServiceLevelMinutes(ID)"
            );

        /// <summary>
        /// The same formula as iServiceServiceLevelsUpdate, for one contact's interactions; run it
        /// after that contact's properties change.
        /// </summary>
        public static Procedure<IntStringID, IntStringID> iServiceServiceLevelsUpdateContactProperties = new Procedure<IntStringID, IntStringID>
            (
            "iServiceServiceLevelsUpdateContactProperties",
            true,
            Parameters("@contactID int", "@statusID int"),
            "UPDATE i SET priorityMinutes = ISNULL((SELECT MIN(sl.minutes) FROM ServiceLevels sl WHERE sl.ID = t.defaultServiceLevelID OR sl.ID = s.defaultServiceLevelID OR (sl.interactionPropertyID IS NOT NULL AND EXISTS (SELECT 1 FROM InteractionsProperties ip WHERE ip.interactionID = i.ID AND ip.propertyID = sl.interactionPropertyID AND ip.propertyValue = sl.interactionPropertyValue)) OR (sl.contactPropertyID IS NOT NULL AND EXISTS (SELECT 1 FROM ContactsProperties cp WHERE cp.contactID = i.customerContactID AND cp.propertyID = sl.contactPropertyID AND cp.propertyValue = sl.contactPropertyValue))), 0) FROM Interactions i INNER JOIN Topics t ON i.topicID = t.ID INNER JOIN Segments s ON t.segmentID = s.ID WHERE i.customerContactID = @contactID AND i.statusID = @statusID"
            );

        /// <summary>
        /// The same formula as iServiceServiceLevelsUpdate, for one interaction.
        /// </summary>
        public static Procedure<IntStringID, IntStringID> iServiceServiceLevelsUpdateInteraction = new Procedure<IntStringID, IntStringID>
            (
            "iServiceServiceLevelsUpdateInteraction",
            true,
            Parameters("@interactionID int", "@statusID int"),
            "UPDATE i SET priorityMinutes = ISNULL((SELECT MIN(sl.minutes) FROM ServiceLevels sl WHERE sl.ID = t.defaultServiceLevelID OR sl.ID = s.defaultServiceLevelID OR (sl.interactionPropertyID IS NOT NULL AND EXISTS (SELECT 1 FROM InteractionsProperties ip WHERE ip.interactionID = i.ID AND ip.propertyID = sl.interactionPropertyID AND ip.propertyValue = sl.interactionPropertyValue)) OR (sl.contactPropertyID IS NOT NULL AND EXISTS (SELECT 1 FROM ContactsProperties cp WHERE cp.contactID = i.customerContactID AND cp.propertyID = sl.contactPropertyID AND cp.propertyValue = sl.contactPropertyValue))), 0) FROM Interactions i INNER JOIN Topics t ON i.topicID = t.ID INNER JOIN Segments s ON t.segmentID = s.ID WHERE i.ID = @interactionID AND i.statusID = @statusID"
            );

        /// <summary>
        /// The same formula as iServiceServiceLevelsUpdate, for one segment's interactions.
        /// </summary>
        public static Procedure<IntStringID, IntStringID> iServiceServiceLevelsUpdateSegment = new Procedure<IntStringID, IntStringID>
            (
            "iServiceServiceLevelsUpdateSegment",
            true,
            Parameters("@segmentID int", "@statusID int"),
            "UPDATE i SET priorityMinutes = ISNULL((SELECT MIN(sl.minutes) FROM ServiceLevels sl WHERE sl.ID = t.defaultServiceLevelID OR sl.ID = s.defaultServiceLevelID OR (sl.interactionPropertyID IS NOT NULL AND EXISTS (SELECT 1 FROM InteractionsProperties ip WHERE ip.interactionID = i.ID AND ip.propertyID = sl.interactionPropertyID AND ip.propertyValue = sl.interactionPropertyValue)) OR (sl.contactPropertyID IS NOT NULL AND EXISTS (SELECT 1 FROM ContactsProperties cp WHERE cp.contactID = i.customerContactID AND cp.propertyID = sl.contactPropertyID AND cp.propertyValue = sl.contactPropertyValue))), 0) FROM Interactions i INNER JOIN Topics t ON i.topicID = t.ID INNER JOIN Segments s ON t.segmentID = s.ID WHERE t.segmentID = @segmentID AND i.statusID = @statusID"
            );

        /// <summary>
        /// The same formula as iServiceServiceLevelsUpdate, for one topic's interactions.
        /// </summary>
        public static Procedure<IntStringID, IntStringID> iServiceServiceLevelsUpdateTopic = new Procedure<IntStringID, IntStringID>
            (
            "iServiceServiceLevelsUpdateTopic",
            true,
            Parameters("@topicID int", "@statusID int"),
            "UPDATE i SET priorityMinutes = ISNULL((SELECT MIN(sl.minutes) FROM ServiceLevels sl WHERE sl.ID = t.defaultServiceLevelID OR sl.ID = s.defaultServiceLevelID OR (sl.interactionPropertyID IS NOT NULL AND EXISTS (SELECT 1 FROM InteractionsProperties ip WHERE ip.interactionID = i.ID AND ip.propertyID = sl.interactionPropertyID AND ip.propertyValue = sl.interactionPropertyValue)) OR (sl.contactPropertyID IS NOT NULL AND EXISTS (SELECT 1 FROM ContactsProperties cp WHERE cp.contactID = i.customerContactID AND cp.propertyID = sl.contactPropertyID AND cp.propertyValue = sl.contactPropertyValue))), 0) FROM Interactions i INNER JOIN Topics t ON i.topicID = t.ID INNER JOIN Segments s ON t.segmentID = s.ID WHERE i.topicID = @topicID AND i.statusID = @statusID"
            );

        /// <summary>
        /// Nothing here stops a contact from having several sessions. iServiceContactsSessionsPing
        /// then returns any one of them.
        /// </summary>
        public static Procedure<string, IntStringID, string> iServiceSessionsAdd = new Procedure<string, IntStringID, string>
            (
            "iServiceSessionsAdd",
            true,
            Parameters("@guid nvarchar(128)", "@contactID int", "@ipAddress nvarchar(45)"),
            "INSERT INTO Sessions(guid, contactID, ipAddress) VALUES(@guid, @contactID, @ipAddress)"
            );

        /// <summary>
        /// Returns every guid of the contact from that address.
        /// </summary>
        public static Procedure<IntStringID, string> iServiceSessionsFind = new Procedure<IntStringID, string>
            (
            "iServiceSessionsFind",
            false,
            Parameters("@contactID int", "@ipAddress nvarchar(45)"),
            "SELECT guid FROM Sessions WHERE contactID = @contactID AND ipAddress = @ipAddress"
            );

        /// <summary>
        /// Returns no row for an unknown guid.
        /// </summary>
        public static Procedure<string> iServiceSessionsGet = new Procedure<string>
            (
            "iServiceSessionsGet",
            false,
            Parameters("@guid nvarchar(128)"),
            "SELECT contactID, ipAddress FROM Sessions WHERE guid = @guid"
            );

        /// <summary>
        /// Deletes every session of the contact.
        /// </summary>
        public static Procedure<IntStringID> iServiceSessionsInvalidate = new Procedure<IntStringID>
            (
            "iServiceSessionsInvalidate",
            true,
            Parameters("@contactID int"),
            "DELETE FROM Sessions WHERE contactID = @contactID"
            );

        /// <summary>
        /// Returns no row when the setting is not stored.
        /// </summary>
        public static Procedure<string> iServiceSettingsGet = new Procedure<string>
            (
            "iServiceSettingsGet",
            false,
            Parameters("@name nvarchar(256)"),
            "SELECT value FROM Settings WHERE name = @name"
            );

        public static Procedure<string, string> iServiceSettingsSet = new Procedure<string, string>
            (
            "iServiceSettingsSet",
            true,
            Parameters("@name nvarchar(256)", "@value nvarchar(1024)"),
            @"IF @value IS NULL
                        DELETE FROM Settings WHERE name = @name
                    ELSE IF (SELECT COUNT(1) FROM Settings WHERE name = @name) > 0
                        UPDATE Settings SET value = @value WHERE name = @name
                    ELSE
                        INSERT INTO Settings(name, value) VALUES(@name, @value)"
            );

        /// <summary>
        /// The ID is read back by name, so a repeated name returns one row per match.
        /// </summary>
        public static Procedure<string> iServiceSkillsAdd = new Procedure<string>
            (
            "iServiceSkillsAdd",
            true,
            Parameters("@name nvarchar(128)"),
            "INSERT INTO Skills(name) VALUES(@name)\r\nSELECT ID FROM Skills WHERE name = @name"
            );

        /// <summary>
        /// Agent, department and topic links are deleted before the skill row.
        /// </summary>
        public static Procedure<IntStringID> iServiceSkillsDelete = new Procedure<IntStringID>
            (
            "iServiceSkillsDelete",
            true,
            Parameters("@skillID int"),
            @"DELETE FROM AgentsSkills WHERE skillID = @skillID
                    DELETE FROM DepartmentsSkills WHERE skillID = @skillID
                    DELETE FROM TopicsSkills WHERE skillID = @skillID
                    DELETE FROM Skills WHERE ID = @skillID"
            );

        /// <summary>
        /// Lists the agents a skill delete will change.
        /// </summary>
        public static Procedure<IntStringID> iServiceSkillsDeleteEffectAgents = new Procedure<IntStringID>
            (
            "iServiceSkillsDeleteEffectAgents",
            false,
            Parameters("@skillID int"),
            "SELECT contactID FROM AgentsSkills WHERE skillID = @skillID"
            );

        /// <summary>
        /// Lists the departments a skill delete will change.
        /// </summary>
        public static Procedure<IntStringID> iServiceSkillsDeleteEffectDepartments = new Procedure<IntStringID>
            (
            "iServiceSkillsDeleteEffectDepartments",
            false,
            Parameters("@skillID int"),
            "SELECT departmentID FROM DepartmentsSkills WHERE skillID = @skillID"
            );

        /// <summary>
        /// Lists the topics a skill delete will change.
        /// </summary>
        public static Procedure<IntStringID> iServiceSkillsDeleteEffectTopics = new Procedure<IntStringID>
            (
            "iServiceSkillsDeleteEffectTopics",
            false,
            Parameters("@skillID int"),
            "SELECT ownerTopicID FROM TopicsSkills WHERE skillID = @skillID"
            );

        /// <summary>
        /// A skill tied to a property applies to interactions that hold that exact value. The agent
        /// matching procedures compare it with InteractionsProperties and
        /// InteractionsCasesProperties.
        /// </summary>
        public static Procedure<IntStringID> iServiceSkillsGetByID = new Procedure<IntStringID>
            (
            "iServiceSkillsGetByID",
            false,
            Parameters("@skillID int"),
            "SELECT propertyID, propertyValue FROM Skills WHERE ID = @skillID"
            );

        /// <summary>
        /// Lists every skill with its ID and name.
        /// </summary>
        public static Procedure iServiceSkillsList = new Procedure
            (
            "iServiceSkillsList",
            false,
            "SELECT ID, name FROM Skills"
            );

        public static Procedure<IntStringID, string, IntStringID, string> iServiceSkillsModify = new Procedure<IntStringID, string, IntStringID, string>
            (
            "iServiceSkillsModify",
            true,
            Parameters(
                                "@skillID int",
                                "@name nvarchar(128)",
                                "@propertyID int",
                                "@propertyValue nvarchar(450)"
                            ),
            @"UPDATE Skills SET name = @name, propertyID = @propertyID, propertyValue = @propertyValue WHERE ID = @skillID"
            );

        /// <summary>
        /// Returns the new message ID through SCOPE_IDENTITY. The personalization IDs may each be
        /// NULL.
        /// </summary>
        public static Procedure<IntStringID, string, string, string, string, string, byte[], byte[], IntStringID, IntStringID, IntStringID, IntStringID, DateTime, string> iServiceSmtpOutCreate = new Procedure<IntStringID, string, string, string, string, string, byte[], byte[], IntStringID, IntStringID, IntStringID, IntStringID, DateTime, string>
            (
            "iServiceSmtpOutCreate",
            true,
            Parameters("@mailboxID int", "@from ntext", "@to ntext", "@cc ntext", "@bcc ntext", "@subject nvarchar(256)", "@plainGzip varbinary(max)", "@htmlGzip varbinary(max)", "@interactionIDAttachments int", "@personalizationContactID int", "@personalizationAgentID int", "@personalizationMailingID int", "@timeIntend datetime", "@refString nvarchar(256)"),
            @"INSERT INTO SmtpOut(mailboxID, [from], destEmail, CC, BCC, subject, plainGzip, htmlGzip, interactionIDAttachments, personalizationContactID, personalizationAgentID, personalizationMailingID, timeIntend, refString) VALUES(@mailboxID, @from, @to, @cc, @bcc, @subject, @plainGzip, @htmlGzip, @interactionIDAttachments, @personalizationContactID, @personalizationAgentID, @personalizationMailingID, @timeIntend, @refString)
                    SELECT SCOPE_IDENTITY()"
            );

        public static Procedure<IntStringID, int, DateTime> iServiceSmtpOutDelay = new Procedure<IntStringID, int, DateTime>
            (
            "iServiceSmtpOutDelay",
            true,
            Parameters("@messageID int", "@minutes int", "@now datetime"),
            @"DECLARE @result datetime
                    SELECT @result = timeSent FROM SmtpOut WHERE ID = @messageID
                    IF @result IS NULL
                        SET @result = @now
                    SET @result = DATEADD(mi, @minutes, @result)
                    UPDATE SmtpOut SET timeSent = @result WHERE ID = @messageID
                    SELECT @result"
            );

        /// <summary>
        /// Returns the number of failures including this one, so the caller can stop retrying after
        /// a limit.
        /// </summary>
        public static Procedure<IntStringID, DateTime, string> iServiceSmtpOutError = new Procedure<IntStringID, DateTime, string>
            (
            "iServiceSmtpOutError",
            true,
            Parameters(new []{"@smtpMessageID int","@errorTime datetime","@reason nvarchar(256)"}),
            "INSERT INTO SmtpOutFailure(smtpMessageID, timeStamp, reason) VALUES(@smtpMessageID, @errorTime, @reason)\r\n                    SELECT COUNT(1) FROM SmtpOutFailure WHERE smtpMessageID = @smtpMessageID"
            );

        public static Procedure<IntStringID, DateTime> iServiceSmtpOutErrorRetry = new Procedure<IntStringID, DateTime>
            (
            "iServiceSmtpOutErrorRetry",
            true,
            Parameters(new []{"@smtpMessageID int","@retryTime datetime"}),
            "UPDATE SmtpOut SET timeSent = @retryTime, isSent = 0 WHERE ID = @smtpMessageID"
            );

        /// <summary>
        /// Returns the ID only when the message exists.
        /// </summary>
        public static Procedure<IntStringID> iServiceSmtpOutFind = new Procedure<IntStringID>
            (
            "iServiceSmtpOutFind",
            false,
            Parameters("@smtpMessageID int"),
            "SELECT ID FROM SmtpOut WHERE ID = @smtpMessageID"
            );

        public static Procedure<DateTime> iServiceSmtpOutNext = new Procedure<DateTime>
            (
            "iServiceSmtpOutNext",
            true,
            Parameters("@now datetime"),
            @"DECLARE @result int
                    SELECT TOP 1 @result = ID FROM SmtpOut WHERE isSent = 0 AND (timeSent IS NULL OR timeSent < @now) ORDER BY ID DESC
                    UPDATE SmtpOut SET isSent = 1, timeSent = @now WHERE ID = @result
                    SELECT ID, mailboxID, destEmail, [from], CC, BCC, subject, bodyFileID, bodyHtmlFileID, plainGzip, htmlGzip, interactionIDAttachments, personalizationContactID, personalizationAgentID, personalizationMailingID, refString FROM SmtpOut WHERE ID = @result"
            );

        /// <summary>
        /// Lists unsent messages by intended time and then by ID. The ID columns come back as text,
        /// with an empty string for NULL, and the failure count so far is included.
        /// </summary>
        public static Procedure iServiceSmtpOutPending = new Procedure
            (
            "iServiceSmtpOutPending",
            false,
            "SELECT o.ID, o.timeSent, CAST(o.destEmail AS nvarchar(max)), o.subject, ISNULL(CAST(o.interactionIDAttachments AS nvarchar(16)), ''), ISNULL(CAST(o.personalizationContactID AS nvarchar(16)), ''), (SELECT COUNT(1) FROM SmtpOutFailure f WHERE f.smtpMessageID = o.ID), o.timeIntend FROM SmtpOut o WHERE o.isSent = 0 ORDER BY o.timeIntend ASC, o.ID ASC"
            );

        public static Procedure<IntStringID, DateTime> iServiceSmtpOutSent = new Procedure<IntStringID, DateTime>
            (
            "iServiceSmtpOutSent",
            true,
            Parameters("@smtpMessageID int", "@timeSent datetime"),
            "UPDATE SmtpOut SET isSent = 1, timeSent = @timeSent WHERE ID = @smtpMessageID"
            );

        /// <summary>
        /// The ID is read back by name, so a repeated name returns one row per match.
        /// </summary>
        public static Procedure<string> iServiceStatusAdd = new Procedure<string>
            (
            "iServiceStatusAdd",
            true,
            Parameters("@name nvarchar(32)"),
            "INSERT INTO Status(name) VALUES(@name)\r\nSELECT ID FROM Status WHERE name = @name"
            );

        /// <summary>
        /// Lists every status with its ID.
        /// </summary>
        public static Procedure iServiceStatusGet = new Procedure
            (
            "iServiceStatusGet",
            false,
            "SELECT ID, name FROM Status"
            );

        /// <summary>
        /// The owner segment and owner contact may each be NULL. Returns the new ID through
        /// SCOPE_IDENTITY.
        /// </summary>
        public static Procedure<IntStringID, IntStringID, string> iServiceStockResponsesAdd = new Procedure<IntStringID, IntStringID, string>
            (
            "iServiceStockResponsesAdd",
            true,
            Parameters("@ownerSegmentID int", "@ownerContactID int", "@name nvarchar(128)"),
            @"INSERT INTO StockResponses(ownerSegmentID, ownerContactID, name) VALUES(@ownerSegmentID, @ownerContactID, @name)
                    SELECT SCOPE_IDENTITY()"
            );

        /// <summary>
        /// Deletes the response by ID.
        /// </summary>
        public static Procedure<IntStringID> iServiceStockResponsesDelete = new Procedure<IntStringID>
            (
            "iServiceStockResponsesDelete",
            true,
            Parameters("@stockResponseID int"),
            "DELETE FROM StockResponses WHERE ID = @stockResponseID"
            );

        /// <summary>
        /// Returns no row for an unknown ID.
        /// </summary>
        public static Procedure<IntStringID> iServiceStockResponsesGetByID = new Procedure<IntStringID>
            (
            "iServiceStockResponsesGetByID",
            false,
            Parameters(new []{"@stockResponseID int"}),
            "SELECT bodyHtml, description FROM StockResponses WHERE ID = @stockResponseID"
            );

        /// <summary>
        /// Lists every stock response with its owners.
        /// </summary>
        public static Procedure iServiceStockResponsesList = new Procedure
            (
            "iServiceStockResponsesList",
            false,
            "SELECT ID, name, ownerSegmentID, ownerContactID FROM StockResponses"
            );

        /// <summary>
        /// The body, name and description are all overwritten.
        /// </summary>
        public static Procedure<IntStringID, string, string, string> iServiceStockResponsesModify = new Procedure<IntStringID, string, string, string>
            (
            "iServiceStockResponsesModify",
            true,
            Parameters
                        (
                            "@stockResponseID int",
                            "@name nvarchar(128)",
                            "@bodyHtml ntext",
                            "@description nvarchar(256)"
                        ),
            "UPDATE StockResponses SET bodyHtml = @bodyHtml, name = @name, description = @description WHERE ID = @stockResponseID"
            );

        /// <summary>
        /// Replaces only the body.
        /// </summary>
        public static Procedure<IntStringID, string> iServiceStockResponsesSetBody = new Procedure<IntStringID, string>
            (
            "iServiceStockResponsesSetBody",
            true,
            Parameters("@responseID int", "@bodyHtml ntext"),
            "UPDATE StockResponses SET bodyHtml = @bodyHtml WHERE ID = @responseID"
            );

        public static Procedure<IntStringID, string, IntStringID> iServiceTopicsAdd = new Procedure<IntStringID, string, IntStringID>
            (
            "iServiceTopicsAdd",
            true,
            Parameters("@segmentID int", "@name nvarchar(128)", "@parentID int"),
            @"INSERT INTO Topics(segmentID, parentID, name) VALUES(@segmentID, @parentID, @name)
                    SELECT SCOPE_IDENTITY()"
            );

        /// <summary>
        /// Returns two result sets: the topic row, then its child topic IDs.
        /// </summary>
        public static Procedure<IntStringID> iServiceTopicsGetByID = new Procedure<IntStringID>
            (
            "iServiceTopicsGetByID",
            false,
            Parameters(new []{"@topicID int"}),
            "SELECT autoResponseID, filterID, isPublic, neverAutoResponse, agentNotifyID, neverAgentNotify, defaultServiceLevelID, segmentID FROM Topics WHERE ID = @topicID\r\n                    SELECT ID FROM Topics WHERE parentID = @topicID"
            );

        /// <summary>
        /// Lists every topic, including those flagged deleted.
        /// </summary>
        public static Procedure iServiceTopicsList = new Procedure
            (
            "iServiceTopicsList",
            false,
            "SELECT ID, name, parentID, isDeleted, isPublic, segmentID FROM Topics"
            );

        /// <summary>
        /// Every field except segment and parent is overwritten. isDeleted hides the topic without
        /// removing its row.
        /// </summary>
        public static Procedure<IntStringID, string, IntStringID, bool, IntStringID, bool, IntStringID, bool, bool, IntStringID> iServiceTopicsModify = new Procedure<IntStringID, string, IntStringID, bool, IntStringID, bool, IntStringID, bool, bool, IntStringID>
            (
            "iServiceTopicsModify",
            true,
            Parameters("@topicID int", "@name nvarchar(128)", "@autoResponseID int", "@neverAutoResponse bit", "@agentNotifyID int", "@neverAgentNotify bit", "@filterID int", "@isDeleted bit", "@isPublic bit", "@defaultServiceLevelID int"),
            "UPDATE Topics SET name = @name, autoResponseID = @autoResponseID, neverAutoResponse = @neverAutoResponse, agentNotifyID = @agentNotifyID, neverAgentNotify = @neverAgentNotify, filterID = @filterID, isDeleted = @isDeleted, isPublic = @isPublic, defaultServiceLevelID = @defaultServiceLevelID WHERE ID = @topicID"
            );

        /// <summary>
        /// A repeated call is a no-op, so each pair is stored once.
        /// </summary>
        public static Procedure<IntStringID, IntStringID> iServiceTopicsPropertiesAdd = new Procedure<IntStringID, IntStringID>
            (
            "iServiceTopicsPropertiesAdd",
            true,
            Parameters("@topicID int", "@propertyID int"),
            "IF NOT EXISTS (SELECT 1 FROM TopicsProperties WHERE ownerTopicID = @topicID AND interactionPropertyDefinitionID = @propertyID)\r\n    INSERT INTO TopicsProperties(ownerTopicID, interactionPropertyDefinitionID) VALUES(@topicID, @propertyID)"
            );

        /// <summary>
        /// Returns the interaction property definitions the topic shows.
        /// </summary>
        public static Procedure<IntStringID> iServiceTopicsPropertiesGet = new Procedure<IntStringID>
            (
            "iServiceTopicsPropertiesGet",
            false,
            Parameters("@topicID int"),
            "SELECT interactionPropertyDefinitionID FROM TopicsProperties WHERE ownerTopicID = @topicID"
            );

        /// <summary>
        /// Removing a pair that is not stored changes nothing.
        /// </summary>
        public static Procedure<IntStringID, IntStringID> iServiceTopicsPropertiesRemove = new Procedure<IntStringID, IntStringID>
            (
            "iServiceTopicsPropertiesRemove",
            true,
            Parameters("@topicID int", "@propertyID int"),
            "DELETE FROM TopicsProperties WHERE ownerTopicID = @topicID AND interactionPropertyDefinitionID = @propertyID"
            );

        /// <summary>
        /// Nothing here checks that the new parent is not the topic itself or one of its children.
        /// </summary>
        public static Procedure<IntStringID, IntStringID> iServiceTopicsSetParent = new Procedure<IntStringID, IntStringID>
            (
            "iServiceTopicsSetParent",
            true,
            Parameters("@topicID int", "@parentID int"),
            "UPDATE Topics SET parentID = @parentID WHERE ID = @topicID"
            );

        /// <summary>
        /// A repeated call is a no-op. The skill becomes required for the topic's interactions in
        /// the agent matching procedures.
        /// </summary>
        public static Procedure<IntStringID, IntStringID> iServiceTopicsSkillsAdd = new Procedure<IntStringID, IntStringID>
            (
            "iServiceTopicsSkillsAdd",
            true,
            Parameters("@topicID int", "@skillID int"),
            "IF NOT EXISTS (SELECT 1 FROM TopicsSkills WHERE ownerTopicID = @topicID AND skillID = @skillID)\r\n    INSERT INTO TopicsSkills(ownerTopicID, skillID) VALUES(@topicID, @skillID)"
            );

        /// <summary>
        /// Returns the skills the topic requires.
        /// </summary>
        public static Procedure<IntStringID> iServiceTopicsSkillsGet = new Procedure<IntStringID>
            (
            "iServiceTopicsSkillsGet",
            false,
            Parameters("@topicID int"),
            "SELECT skillID FROM TopicsSkills WHERE ownerTopicID = @topicID"
            );

        /// <summary>
        /// Removing a pair that is not stored changes nothing.
        /// </summary>
        public static Procedure<IntStringID, IntStringID> iServiceTopicsSkillsRemove = new Procedure<IntStringID, IntStringID>
            (
            "iServiceTopicsSkillsRemove",
            true,
            Parameters("@topicID int", "@skillID int"),
            "DELETE FROM TopicsSkills WHERE ownerTopicID = @topicID AND skillID = @skillID"
            );

        /// <summary>
        /// New websites also use the default CSS. The ID is read back by name, so a repeated name
        /// returns one row per match.
        /// </summary>
        public static Procedure<string> iServiceWebsitesAdd = new Procedure<string>
            (
            "iServiceWebsitesAdd",
            true,
            Parameters("@name nvarchar(128)"),
            "INSERT INTO Websites(name, alsoUseDefaultCSS) VALUES(@name, 1)\r\nSELECT ID FROM Websites WHERE name = @name"
            );

        /// <summary>
        /// Domains, segment links and placeholders are deleted before the website row.
        /// </summary>
        public static Procedure<IntStringID> iServiceWebsitesDelete = new Procedure<IntStringID>
            (
            "iServiceWebsitesDelete",
            true,
            Parameters(new []{"@websiteID int"}),
            "DELETE FROM WebsitesDomains WHERE websiteID = @websiteID\r\n                    DELETE FROM WebsitesSegments WHERE websiteID = @websiteID\r\n                    DELETE FROM WebsitesPlaceholders WHERE websiteID = @websiteID\r\n                    DELETE FROM Websites WHERE ID = @websiteID"
            );

        /// <summary>
        /// Nothing here stops the same domain being added twice.
        /// </summary>
        public static Procedure<IntStringID, string> iServiceWebsitesDomainsAdd = new Procedure<IntStringID, string>
            (
            "iServiceWebsitesDomainsAdd",
            true,
            Parameters("@websiteID int", "@domain nvarchar(256)"),
            "INSERT INTO WebsitesDomains(websiteID, domain) VALUES(@websiteID, @domain)"
            );

        /// <summary>
        /// Removes every row with this domain for the website.
        /// </summary>
        public static Procedure<IntStringID, string> iServiceWebsitesDomainsRemove = new Procedure<IntStringID, string>
            (
            "iServiceWebsitesDomainsRemove",
            true,
            Parameters("@websiteID int", "@domain nvarchar(256)"),
            "DELETE FROM WebsitesDomains WHERE websiteID = @websiteID AND domain = @domain"
            );

        /// <summary>
        /// Returns two result sets: the websites, then all their domains.
        /// </summary>
        public static Procedure iServiceWebsitesGetAll = new Procedure
            (
            "iServiceWebsitesGetAll",
            false,
            "SELECT ID, name FROM Websites\r\n                    SELECT websiteID, domain FROM WebsitesDomains"
            );

        /// <summary>
        /// Returns three result sets: the website row, its segments, and its placeholders.
        /// </summary>
        public static Procedure<IntStringID> iServiceWebsitesGetByID = new Procedure<IntStringID>
            (
            "iServiceWebsitesGetByID",
            false,
            Parameters(new []{"@websiteID int"}),
            "SELECT name, style, passwordResetMailboxID, passwordResetAutoResponseID, alsoUseDefaultCSS, urlForwardExternal, urlFindAnswerArticle, spamPolicyUrl FROM Websites WHERE ID = @websiteID\r\n                    SELECT segmentID FROM WebsitesSegments WHERE websiteID = @websiteID\r\n                    SELECT name, value FROM WebsitesPlaceholders WHERE websiteID = @websiteID"
            );

        /// <summary>
        /// Every field is overwritten.
        /// </summary>
        public static Procedure<IntStringID, string, string, bool, IntStringID, IntStringID, string, string, string> iServiceWebsitesModify = new Procedure<IntStringID, string, string, bool, IntStringID, IntStringID, string, string, string>
            (
            "iServiceWebsitesModify",
            true,
            Parameters(new []{"@websiteID int","@name nvarchar(128)","@style nvarchar(1024)","@alsoUseDefaultCSS bit","@passwordResetMailboxID int","@passwordResetAutoResponseID int","@urlForwardExternal nvarchar(256)","@urlFindAnswerArticle nvarchar(256)","@spamPolicyUrl nvarchar(1024)"}),
            "UPDATE Websites SET name = @name, style = @style, passwordResetMailboxID = @passwordResetMailboxID, passwordResetAutoResponseID = @passwordResetAutoResponseID, alsoUseDefaultCSS = @alsoUseDefaultCSS, urlForwardExternal = @urlForwardExternal, urlFindAnswerArticle = @urlFindAnswerArticle, spamPolicyUrl = @spamPolicyUrl WHERE ID = @websiteID"
            );

        /// <summary>
        /// Placeholders are inserted one by one with no duplicate check.
        /// iServiceWebsitesPlaceholdersRemove clears them all before a rebuild.
        /// </summary>
        public static Procedure<IntStringID, string, string> iServiceWebsitesPlaceholdersAdd = new Procedure<IntStringID, string, string>
            (
            "iServiceWebsitesPlaceholdersAdd",
            true,
            Parameters(new []{"@websiteID int","@name nvarchar(256)","@value nvarchar(256)"}),
            "INSERT INTO WebsitesPlaceholders(websiteID, name, value) VALUES(@websiteID, @name, @value)"
            );

        /// <summary>
        /// Removes every placeholder of the website.
        /// </summary>
        public static Procedure<IntStringID> iServiceWebsitesPlaceholdersRemove = new Procedure<IntStringID>
            (
            "iServiceWebsitesPlaceholdersRemove",
            true,
            Parameters(new []{"@websiteID int"}),
            "DELETE FROM WebsitesPlaceholders WHERE websiteID = @websiteID"
            );

        public static Procedure<IntStringID, IntStringID> iServiceWebsitesSegmentsAdd = new Procedure<IntStringID, IntStringID>
            (
            "iServiceWebsitesSegmentsAdd",
            true,
            Parameters("@websiteID int", "@segmentID int"),
            "IF NOT EXISTS (SELECT 1 FROM WebsitesSegments WHERE websiteID = @websiteID AND segmentID = @segmentID)\r\n    INSERT INTO WebsitesSegments(websiteID, segmentID) VALUES(@websiteID, @segmentID)"
            );

        public static Procedure<IntStringID, IntStringID> iServiceWebsitesSegmentsRemove = new Procedure<IntStringID, IntStringID>
            (
            "iServiceWebsitesSegmentsRemove",
            true,
            Parameters("@websiteID int", "@segmentID int"),
            "DELETE FROM WebsitesSegments WHERE websiteID = @websiteID AND segmentID = @segmentID"
            );

        /// <summary>
        /// The caller must already have created #access with a segmentID column.
        /// </summary>
        public static Procedure<IntStringID> iService_SubComputeAccess = new Procedure<IntStringID>
            (
            "iService_SubComputeAccess",
            false,
            Parameters(
                            "@agentID int"
                        ),
            @"INSERT INTO #access (segmentID) 
                    SELECT segmentID FROM dbo.fn_ComputeAgentSegmentAccess(@agentID)"
            );

        /// <summary>
        /// The caller creates #allaccess first. CROSS APPLY gives one row per agent and segment,
        /// and leaves out agents for whom the function returns nothing.
        /// </summary>
        public static Procedure iService_SubComputeAccessAll = new Procedure
            (
            "iService_SubComputeAccessAll",
            true,
            "INSERT INTO #allaccess (agentID, segmentID) SELECT ao.contactID, a.segmentID FROM AgentsOptions ao CROSS APPLY dbo.fn_ComputeAgentSegmentAccess(ao.contactID) a"
            );

        /// <summary>
        /// Fills #access with the website's segments rather than an agent's. The caller creates
        /// #access first.
        /// </summary>
        public static Procedure<IntStringID> iService_SubComputeAccessWebsite = new Procedure<IntStringID>
            (
            "iService_SubComputeAccessWebsite",
            true,
            Parameters("@websiteID int"),
            "INSERT INTO #access (segmentID) SELECT segmentID FROM WebsitesSegments WHERE websiteID = @websiteID"
            );

        /// <summary>
        /// The caller must already have created #haveskills. The CanApprove, CanGet and CanHandle
        /// parts read it.
        /// </summary>
        public static Procedure<IntStringID> iService_SubComputeSkills = new Procedure<IntStringID>
            (
            "iService_SubComputeSkills",
            true,
            Parameters(
                            "@agentID int"
                        ),
            @"INSERT INTO #haveskills ([skillID]) 
                    SELECT skillid FROM dbo.fn_ComputeAgentSkillAccess(@agentID)"
            );

        /// <summary>
        /// The caller creates #allskills first. This fills it with one row per agent and skill.
        /// </summary>
        public static Procedure iService_SubComputeSkillsAll = new Procedure
            (
            "iService_SubComputeSkillsAll",
            true,
            "INSERT INTO #allskills (agentID, skillID) SELECT ao.contactID, s.skillID FROM AgentsOptions ao CROSS APPLY dbo.fn_ComputeAgentSkillAccess(ao.contactID) s"
            );

        public static Procedure iService_SubContactSearchAnd = new Procedure
            (
            "iService_SubContactSearchAnd",
            true,
            "DELETE FROM #AllIDs\r\nINSERT INTO #AllIDs (contactID) SELECT DISTINCT contactID FROM #PartIDs\r\nDELETE FROM #PartIDs\r\nSELECT COUNT(1) FROM #AllIDs"
            );

        /// <summary>
        /// Keeps at most the 1000 highest contact IDs. The sets that follow come in a fixed order,
        /// one per property name, and a contact without that property is simply absent from that
        /// set. #AllIDs and #PartIDs are left for iService_SubContactSearchResultsClear.
        /// </summary>
        public static Procedure iService_SubContactSearchResults = new Procedure
            (
            "iService_SubContactSearchResults",
            false,
            @"CREATE TABLE #ResultIDs ( [contactID] [int] )
                    INSERT INTO #ResultIDs (contactID) SELECT TOP 1000 contactID FROM #AllIDs ORDER BY contactID DESC

                    SELECT i.contactID FROM #ResultIDs i
                    SELECT i.contactID, l.name, l.type FROM #ResultIDs i, ContactsLogins l WHERE i.contactID = l.contactID
                    SELECT i.contactID, p.propertyValue FROM #ResultIDs i, ContactsProperties p, ContactPropertyDefinitions d WHERE i.contactID = p.contactID AND p.propertyID = d.ID AND d.name = 'First Name'
                    SELECT i.contactID, p.propertyValue FROM #ResultIDs i, ContactsProperties p, ContactPropertyDefinitions d WHERE i.contactID = p.contactID AND p.propertyID = d.ID AND d.name = 'Middle Initial'
                    SELECT i.contactID, p.propertyValue FROM #ResultIDs i, ContactsProperties p, ContactPropertyDefinitions d WHERE i.contactID = p.contactID AND p.propertyID = d.ID AND d.name = 'Last Name'
                    SELECT i.contactID, p.valueDescription, p.propertyValue FROM #ResultIDs i, ContactsProperties p, ContactPropertyDefinitions d WHERE i.contactID = p.contactID AND p.propertyID = d.ID AND d.name = 'Phone'
                    SELECT i.contactID, p.propertyValue FROM #ResultIDs i, ContactsProperties p, ContactPropertyDefinitions d WHERE i.contactID = p.contactID AND p.propertyID = d.ID AND d.name = 'Company'
                    SELECT i.contactID, p.propertyValue FROM #ResultIDs i, ContactsProperties p, ContactPropertyDefinitions d WHERE i.contactID = p.contactID AND p.propertyID = d.ID AND d.name = 'Address1'
                    SELECT i.contactID, p.propertyValue FROM #ResultIDs i, ContactsProperties p, ContactPropertyDefinitions d WHERE i.contactID = p.contactID AND p.propertyID = d.ID AND d.name = 'Address2'
                    SELECT i.contactID, p.propertyValue FROM #ResultIDs i, ContactsProperties p, ContactPropertyDefinitions d WHERE i.contactID = p.contactID AND p.propertyID = d.ID AND d.name = 'City'
                    SELECT i.contactID, p.propertyValue FROM #ResultIDs i, ContactsProperties p, ContactPropertyDefinitions d WHERE i.contactID = p.contactID AND p.propertyID = d.ID AND d.name = 'State'
                    SELECT i.contactID, p.propertyValue FROM #ResultIDs i, ContactsProperties p, ContactPropertyDefinitions d WHERE i.contactID = p.contactID AND p.propertyID = d.ID AND d.name = 'Postal Code'
                    SELECT i.contactID, p.propertyValue FROM #ResultIDs i, ContactsProperties p, ContactPropertyDefinitions d WHERE i.contactID = p.contactID AND p.propertyID = d.ID AND d.name = 'Country'

                    DROP TABLE #ResultIDs"
            );

        /// <summary>
        /// Drops the contact search tables. After this no further part or result call can run on
        /// the search.
        /// </summary>
        public static Procedure iService_SubContactSearchResultsClear = new Procedure
            (
            "iService_SubContactSearchResultsClear",
            true,
            "DROP TABLE #access\r\nDROP TABLE #AllIDs\r\nDROP TABLE #PartIDs"
            );

        /// <summary>
        /// Queues one unprocessed MassMailingOut row per distinct contact found.
        /// iServiceMassMailingOutNext then takes them one at a time.
        /// </summary>
        public static Procedure<IntStringID> iService_SubContactSearchResultsToMailing = new Procedure<IntStringID>
            (
            "iService_SubContactSearchResultsToMailing",
            true,
            Parameters("@mailingID int"),
            "INSERT INTO MassMailingOut(mailingID, contactID, interactionID, isProcessed) SELECT DISTINCT @mailingID, contactID, NULL, 0 FROM #AllIDs"
            );

        public static Procedure iService_SubInteractionSearchAnd = new Procedure
            (
            "iService_SubInteractionSearchAnd",
            true,
            "DELETE FROM #AllIDs\r\nINSERT INTO #AllIDs (interactionID) SELECT DISTINCT interactionID FROM #PartIDs\r\nDELETE FROM #PartIDs\r\nSELECT COUNT(1) FROM #AllIDs"
            );

        /// <summary>
        /// Keeps the 2500 highest interaction IDs. The result sets then follow in a fixed order
        /// that callers read by position. The contacts that are named come from the customer,
        /// resolver and assignee columns. The cleanup call at the end drops the shared tables, so
        /// results must be the last step of a search.
        /// </summary>
        public static Procedure iService_SubInteractionSearchResults = new Procedure
            (
            "iService_SubInteractionSearchResults",
            false,
            @"CREATE TABLE #ResultIDs ( [interactionID] [int] )
                    INSERT INTO #ResultIDs (interactionID) SELECT DISTINCT TOP 2500 i.interactionID FROM #AllIDs i ORDER BY i.interactionID DESC

                    SELECT r.interactionID, i.timeStamp, i.statusID, i.topicID, i.type, i.customerContactID, i.assignedToContactID, i.resolvedByContactID, i.resolvedTime, t.segmentID, i.threadRootID FROM #ResultIDs r, Interactions i, Topics t WHERE r.interactionID = i.ID AND i.topicID = t.ID
                    SELECT r.interactionID, t.tag FROM #ResultIDs r, InteractionsTags t WHERE r.interactionID = t.interactionID
                    SELECT r.interactionID, e.subject, e.fromAddress FROM #ResultIDs r, InteractionsEmails e WHERE r.interactionID = e.interactionID
                    SELECT r.interactionID, c.subject FROM #ResultIDs r, InteractionsCompositions c WHERE r.interactionID = c.interactionID
                    SELECT r.interactionID, q.fromEmail FROM #ResultIDs r, InteractionsQuestions q WHERE r.interactionID = q.interactionID

                    CREATE TABLE #ContactIDs ( [contactID] [int] )
                    INSERT INTO #ContactIDs (contactID) SELECT DISTINCT i.customerContactID FROM #ResultIDs r, Interactions i WHERE i.ID = r.interactionID
                    INSERT INTO #ContactIDs (contactID) SELECT DISTINCT i.resolvedByContactID FROM #ResultIDs r, Interactions i WHERE i.ID = r.interactionID AND i.resolvedByContactID NOT IN (SELECT contactID FROM #ContactIDs)
                    INSERT INTO #ContactIDs (contactID) SELECT DISTINCT i.assignedToContactID FROM #ResultIDs r, Interactions i WHERE i.ID = r.interactionID AND i.assignedToContactID NOT IN (SELECT contactID FROM #ContactIDs)
                    CREATE TABLE #ReturnIDs ( [contactID] [int] )
                    INSERT INTO #ReturnIDs (contactID) SELECT DISTINCT contactID FROM #ContactIDs
                    SELECT i.contactID, l.name, l.type FROM #ReturnIDs i, ContactsLogins l WHERE i.contactID = l.contactID
                    SELECT i.contactID, p.propertyValue FROM #ReturnIDs i, ContactsProperties p, ContactPropertyDefinitions d WHERE i.contactID = p.contactID AND p.propertyID = d.ID AND d.name = 'First Name'
                    SELECT i.contactID, p.propertyValue FROM #ReturnIDs i, ContactsProperties p, ContactPropertyDefinitions d WHERE i.contactID = p.contactID AND p.propertyID = d.ID AND d.name = 'Last Name'
                    DROP TABLE #ReturnIDs
                    DROP TABLE #ContactIDs

                    CREATE TABLE #TopicIDs ( [topicID] [int] )
                    INSERT INTO #TopicIDs (topicID) SELECT DISTINCT i.topicID FROM #ResultIDs r, Interactions i WHERE i.ID = r.interactionID
                    SELECT t.ID, t.name FROM #TopicIDs i, Topics t WHERE t.ID = i.topicID
                    DROP TABLE #TopicIDs

                    --find answers data.
                    SELECT a.interactionID, a.viewCount, a.ratingCount1, a.ratingCount2, a.ratingCount3, a.ratingCount4, a.ratingCount5, a.isPublic FROM #ResultIDs i, InteractionsFindAnswers a WHERE i.interactionID = a.interactionID

                    --forward external data
                    SELECT e.interactionID FROM #ResultIDs i, InteractionsForwardExternal e WHERE i.interactionID = e.interactionID

                    --chat data
                    SELECT c.interactionID, c.startTime FROM #ResultIDs i, InteractionsChats c WHERE i.interactionID = c.interactionID

                    --interaction property data
                    SELECT r.interactionID, p.propertyID, p.propertyValue, p.propertyDate, p.propertyDatetime, p.propertyInt, p.propertyNumber, p.valueDescription FROM #ResultIDs r, InteractionsProperties p WHERE r.interactionID = p.interactionID ORDER BY p.interactionID, p.propertyID, p.valueIndex
                    SELECT r.interactionID, p.propertyID, p.propertyValue, p.propertyDate, p.propertyDatetime, p.propertyInt, p.propertyNumber, p.valueDescription FROM #ResultIDs r, Interactions i, InteractionsCasesProperties p WHERE r.interactionID = i.ID AND (i.ID = p.threadID OR i.threadRootID = p.threadID) ORDER BY p.threadID, p.propertyID, p.valueIndex

                    DROP TABLE #ResultIDs
                    exec iService_SubInteractionSearchResultsCleanup"
            );

        /// <summary>
        /// #haveskills is created only by skill-based searches, so it is dropped only when it
        /// exists. The other three tables are present in every interaction search.
        /// </summary>
        public static Procedure iService_SubInteractionSearchResultsCleanup = new Procedure
            (
            "iService_SubInteractionSearchResultsCleanup",
            true,
            "DROP TABLE #access\r\nDROP TABLE #AllIDs\r\nDROP TABLE #PartIDs\r\nIF OBJECT_ID('tempdb..#haveskills') IS NOT NULL\r\n    DROP TABLE #haveskills"
            );

        /// <summary>
        /// Orders the found interactions by their due time, timeStamp plus priorityMinutes. For
        /// example, one stamped at 09:00 with 60 minutes comes before one stamped at 08:30 with
        /// 120. The cleanup at the end drops the search tables.
        /// </summary>
        public static Procedure iService_SubInteractionSearchResultsPriorityIds = new Procedure
            (
            "iService_SubInteractionSearchResultsPriorityIds",
            false,
            @"SELECT a.interactionID FROM #AllIDs a, Interactions i WHERE a.interactionID = i.ID ORDER BY DATEADD(mi, [priorityMinutes], [timeStamp]) ASC
                    exec iService_SubInteractionSearchResultsCleanup"
            );

        /// <summary>
        /// Keeps the interactions a customer may see: emails that are not private notes, responses
        /// sent to the customer, questions, chats, and compositions in sent, sent-waiting or public
        /// note status that have no response marked as not sent to the customer. #AllIDs is
        /// replaced by the distinct kept IDs.
        /// </summary>
        public static Procedure<IntStringID, IntStringID, IntStringID, IntStringID> iService_SubMyAccountFilter = new Procedure<IntStringID, IntStringID, IntStringID, IntStringID>
            (
            "iService_SubMyAccountFilter",
            false,
            Parameters
            (
                "@statusSent int",
                "@statusSentWaiting int",
                "@statusPublicNote int",
                "@statusPrivateNote int"
            ),
            @"CREATE TABLE #FilterIDs ( [interactionID] [int] )
                    INSERT INTO #FilterIDs (interactionID) SELECT DISTINCT z.interactionID FROM #AllIDs z, InteractionsEmails e, Interactions i WHERE z.interactionID = e.interactionID AND e.interactionID = i.ID AND i.statusID <> @statusPrivateNote
                    INSERT INTO #FilterIDs (interactionID) SELECT DISTINCT z.interactionID FROM #AllIDs z, InteractionsResponses r WHERE z.interactionID = r.interactionID AND r.wasToCustomer = 1
                    INSERT INTO #FilterIDs (interactionID) SELECT DISTINCT z.interactionID FROM #AllIDs z, InteractionsQuestions q WHERE z.interactionID = q.interactionID
                    INSERT INTO #FilterIDs (interactionID) SELECT DISTINCT z.interactionID FROM #AllIDs z, InteractionsChats c WHERE z.interactionID = c.interactionID
                    INSERT INTO #FilterIDs (interactionID) SELECT DISTINCT z.interactionID FROM #AllIDs z, InteractionsCompositions c, Interactions i WHERE i.ID = z.interactionID AND i.ID = c.interactionID AND (i.statusID = @statusSent OR i.statusID = @statusSentWaiting OR i.statusID = @statusPublicNote) AND z.interactionID NOT IN (SELECT z.interactionID FROM #AllIDs z, InteractionsResponses r WHERE z.interactionID = r.interactionID AND r.wasToCustomer = 0)
                    DELETE FROM #AllIDs
                    INSERT INTO #AllIDs (interactionID) SELECT DISTINCT interactionID FROM #FilterIDs
                    DROP TABLE #FilterIDs"
            );
    }
}
