using System;

namespace SolriVan.iService.UpdateApp.Tenant {
	/// <summary>
	/// Schema steps that bring a tenant database from version 28 to 29. Each private method groups
	/// related changes under one list-box caption, and each returns false as soon as one of its
	/// actions fails.
	/// </summary>
	public class Version28 : VersionUtil {
		#region Variables

		/// <summary>
		/// These names are passed by ref into each Context, so every step is reported under its own
		/// method name.
		/// </summary>
		private static string nameSmtpOptimize		= nameof(SmtpOptimize);
		private static string nameCCLength			= nameof(CCLength);
		private static string nameLazyLoadOptimize	= nameof(LazyLoadOptimize);
		private static string nameReportsProcedures	= nameof(ReportsProcedures);
		private static string nameWebsitePlaceholders = nameof(WebsitePlaceholders);
		private static string nameContactDelete = nameof(ContactDelete);
		private static string nameOptimize = nameof(Optimize);
		private static string nameRegistrationForms = nameof(RegistrationForms);
		private static string nameRequiredProperties = nameof(RequiredProperties);
		private static string nameMailProcessor = nameof(MailProcessor);
		private static string nameFormModifyTime = nameof(FormModifyTime);

		#endregion

		private static string nameDoUpdates			= nameof(DoUpdates);

		/// <summary>
		/// Adds the refString column to SmtpOut as nvarchar(256). It then drops
		/// iServiceInteractionsResponsesSetMessage. RequiredProperties later asks to drop the same
		/// procedure again, under the same caption.
		/// </summary>
		private static bool SmtpOptimize(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, Sample.GUI.IListBox listBox, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller) {
			SolriVan.Shared.Context context = new SolriVan.Shared.Context(caller, ref nameSmtpOptimize);
			try {
				if (!Actions.TableColumn.DoUpdateTableColumn("Smtp Optimize", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new Actions.TableColumn.Column("SmtpOut", "refString", "[nvarchar](256)", true))) { return false; }

				if (!Actions.Procedures.DoUpdateStoredProceduresDelete("Smtp Optimize", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new [] { "iServiceInteractionsResponsesSetMessage" })) { return false; }

				return true;
			} catch (Exception ex) {
				return ierror.ExceptionError(context, ex);
			}
		}



		private static bool CCLength(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, Sample.GUI.IListBox listBox, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller) {
			SolriVan.Shared.Context context = new SolriVan.Shared.Context(caller, ref nameCCLength);
			try {
				// Changes CC and BCC from their earlier width to ntext, so there is no length
				// limit. The create procedure below declares @CC and @BCC as ntext to match; a
				// narrower parameter would cut values short before they reach the columns.
				if (!Actions.TableAlter.DoUpdateTableAlter("Unlimited CC Length", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
					new Actions.TableAlter.Column("InteractionsResponses", "CC", "ntext", null, true),
					new Actions.TableAlter.Column("InteractionsResponses", "BCC", "ntext", null, true))
				) { return false; }

				// This procedure is replaced after the column change. The INSERT lists
				// autoResponseID last, while the parameter list has it in the sixth position; both
				// bind by name, so the order differs without effect.
				if (!Actions.Procedures.DoUpdateStoredProcedures("Unlimited CC Length", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
					new Shared.Database.Procedures.Procedure<IntStringID, IntStringID, string, string, string, IntStringID, bool, bool, string>("iServiceInteractionsResponsesCreate", true, Parameters(new []{"@interactionID int","@smtpMessageID int","@destEmail nvarchar(256)","@CC ntext","@BCC ntext","@autoResponseID int","@isAutoResponse bit","@wasToCustomer bit","@fromAddress nvarchar(256)"}), "INSERT INTO InteractionsResponses(interactionID, smtpMessageID, destEmail, CC, BCC, isAutoResponse, wasToCustomer, fromAddress, autoResponseID) VALUES(@interactionID, @smtpMessageID, @destEmail, @CC, @BCC, @isAutoResponse, @wasToCustomer, @fromAddress, @autoResponseID)")
				)) { return false; }

				return true;
			} catch (Exception ex) {
				return ierror.ExceptionError(context, ex);
			}
		}

		private static bool LazyLoadOptimize(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, Sample.GUI.IListBox listBox, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller) {
			SolriVan.Shared.Context context = new SolriVan.Shared.Context(caller, ref nameLazyLoadOptimize);
			try {
				// Each GetByID procedure now returns several result sets from one call: first the
				// object's own row, then the IDs of its child rows, in the order the SELECTs are
				// written. Readers consume the sets by position, so the SELECTs must not be
				// reordered.
				if (!Actions.Procedures.DoUpdateStoredProcedures("Lazy object loading optimization", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
					new Shared.Database.Procedures.Procedure<IntStringID>("iServiceMailingListListsGetByID", false, Parameters(new []{"@listID int"}), "SELECT name, description, isShownMyAccount FROM MailingListLists WHERE ID = @listID\r\n                    SELECT segmentID FROM MailingListListsSegments WHERE listID = @listID"),
					new Shared.Database.Procedures.Procedure<IntStringID>("iServiceFiltersGetByID", false, Parameters(new []{"@filterID int"}), "SELECT description, expression, matchSubject, matchBody, matchTo, matchFrom, matchContactProperty, matchAttachments, runAllChildren, actionID, segmentID, isGroup FROM Filters WHERE ID = @filterID\r\n                    SELECT [childID] FROM FiltersGroups WHERE ownerFilterID = @filterID ORDER BY [order] ASC"),
					new Shared.Database.Procedures.Procedure("iServiceFiltersList", false, "SELECT ID, name, isGroup, segmentID FROM Filters"),
					new Shared.Database.Procedures.Procedure<IntStringID>("iServiceSegmentsGetByID", false, Parameters(new []{"@segmentID int"}), "SELECT parentSegmentID, description, isStandard, defaultServiceLevelID, queueAllSameContact, defaultMailbox, defaultAcknowledgeID, defaultContactCreationID, defaultAgentNotifyID, defaultArticleNotifyID FROM Segments WHERE ID = @segmentID\r\n                    SELECT ID FROM Segments WHERE parentSegmentID = @segmentID\r\n                    SELECT ID, name FROM Filters WHERE segmentID = @segmentID\r\n                    SELECT ID FROM Mailboxes WHERE segmentID = @segmentID\r\n                    SELECT ID, name FROM AutoResponses WHERE ownerSegmentID = @segmentID\r\n                    SELECT ID, parentID, name FROM Topics WHERE segmentID = @segmentID"),
					new Shared.Database.Procedures.Procedure("iServiceWebsitesGetAll", false, "SELECT ID, name FROM Websites\r\n                    SELECT websiteID, domain FROM WebsitesDomains"),
					new Shared.Database.Procedures.Procedure<IntStringID>("iServiceAutoResponsesGetByID", false, Parameters(new []{"@responseID int"}), "SELECT name, description, subject, bodyHtml, noReply, ownerSegmentID FROM AutoResponses WHERE ID = @responseID\r\n                    SELECT listName FROM AutoResponsesIncludeList WHERE responseID = @responseID"),
					new Shared.Database.Procedures.Procedure("iServiceAutoResponsesList", false, "SELECT ID, name, ownerSegmentID FROM AutoResponses"),
					new Shared.Database.Procedures.Procedure<IntStringID>("iServiceAlertsConditionsUnansweredGetByID", false, Parameters(new []{"@conditionID int"}), "SELECT minutes FROM AlertsConditionsUnanswered WHERE ID = @conditionID\r\n                    SELECT topicID FROM AlertsConditionsUnansweredTopics WHERE conditionUnansweredID = @conditionID"),
					new Shared.Database.Procedures.Procedure("iServiceTopicsList", false, "SELECT ID, name, parentID, isDeleted, isPublic, segmentID FROM Topics"),
					new Shared.Database.Procedures.Procedure<IntStringID>("iServiceTopicsGetByID", false, Parameters(new []{"@topicID int"}), "SELECT autoResponseID, filterID, isPublic, neverAutoResponse, agentNotifyID, neverAgentNotify, defaultServiceLevelID, segmentID FROM Topics WHERE ID = @topicID\r\n                    SELECT ID FROM Topics WHERE parentID = @topicID"),
					new Shared.Database.Procedures.Procedure("iServiceSegmentsList", false, "SELECT ID, name, parentSegmentID, isStandard FROM Segments")
				)) { return false; }

				// These per-relation lookup procedures are dropped only after the multi-result
				// replacements above exist. The same information is now returned as extra result
				// sets.
				if (!Actions.Procedures.DoUpdateStoredProceduresDelete("Lazy object loading optimization", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new [] { "iServiceWebsitesSegmentsGetForWebsite", "iServiceMailingListListsSegmentsGet", "iServiceSegmentsGetChildren", "iServiceFiltersGroupsGetChildren", "iServiceFiltersOwners", "iServiceSegmentsGetDefaultMailbox", "iServiceMailboxesOwners", "iServiceWebsitesDomainsGetForWebsite", "iServiceSegmentsGetDefaultAutoResponses", "iServiceAutoResponsesOwners", "iServiceAlertsConditionsUnansweredTopicsGet", "iServiceTopicsOwners" })) { return false; }

				return true;
			} catch (Exception ex) {
				return ierror.ExceptionError(context, ex);
			}
		}

		private static bool ReportsProcedures(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, Sample.GUI.IListBox listBox, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller) {
			SolriVan.Shared.Context context = new SolriVan.Shared.Context(caller, ref nameReportsProcedures);
			try {
				// The index is captured before the table is added. The default-data step is tied
				// to this captured index, so it refers to the ReportOptions table creation rather
				// than to a later action.
				int update;
				update = updateCurrentIndex;
				if (!Actions.TableAdd.DoUpdateTableAdd("Reports", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
					new Shared.Database.Build.Tables.Table("ReportOptions", Shared.Database.Build.Tables.Fields(new []{"[name] [nvarchar] (128) NOT NULL","[values] [xml] NOT NULL"}), Shared.Database.Build.Tables.Constraints(new []{"CONSTRAINT [PK_ReportOptions] PRIMARY KEY CLUSTERED ([name])"}), Shared.Database.Build.Tables.ForeignKeys())
				)) { return false; }

				// SQL Server functions cannot call NEWID() directly. fn_GetRandomResponseByAgent
				// below reads a new id through this view instead, so the view has to exist before
				// that function is created.
				if (!Actions.Views.DoUpdateViews("Reports", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
					new Shared.Database.Build.Views.View("vw_getNewRandomID", "select newid() as new_id")
				)) { return false; }

				if (!Actions.TableAdd.DoUpdateTableDefaultData("Reports: set default data", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
					delegate(Form1.UpdateItem _item, Sample.GUI.IListBox _listBox, SolriVan.Shared.IError _ierror, SolriVan.Shared.Context _caller) {
						// One row is stored per report name; name is the primary key, so running
						// this insert a second time would fail on the key. The MaxMinutes
						// thresholds rise in steps: 120, 240, 360, 480, 960, 1440 and 1920
						// minutes, which is 2, 4, 6, 8, 16, 24 and 32 hours.
						string sql = "INSERT INTO [dbo].[ReportOptions] ([name], [values]) VALUES ('OperatingHours','<DefaultParameters><StartTime>09:00:00</StartTime><EndTime>17:00:00</EndTime><ExcludeWeekends>1</ExcludeWeekends><MaxMinutes1>120</MaxMinutes1><MaxMinutes2>240</MaxMinutes2><MaxMinutes3>360</MaxMinutes3><MaxMinutes4>480</MaxMinutes4><MaxMinutes5>960</MaxMinutes5><MaxMinutes6>1440</MaxMinutes6><MaxMinutes7>1920</MaxMinutes7></DefaultParameters>')";
						if (!context.connection.NonQueryCommand(sql, true, ierror, context)) { return false; }
						return true;
					}, update)
				) { return false; }

				// Each node is the table, key column, XML column, key value, parent path, element
				// and value. This makes sure every MaxMinutes element holds the same value the
				// default insert writes, including for rows that already existed before this step.
				if (!Actions.XMLData.DoUpdateXMLData("Reports", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
					new Actions.XMLData.Node("ReportOptions", "name", "values", "OperatingHours", "/DefaultParameters", "MaxMinutes1", "120"),
					new Actions.XMLData.Node("ReportOptions", "name", "values", "OperatingHours", "/DefaultParameters", "MaxMinutes2", "240"),
					new Actions.XMLData.Node("ReportOptions", "name", "values", "OperatingHours", "/DefaultParameters", "MaxMinutes3", "360"),
					new Actions.XMLData.Node("ReportOptions", "name", "values", "OperatingHours", "/DefaultParameters", "MaxMinutes4", "480"),
					new Actions.XMLData.Node("ReportOptions", "name", "values", "OperatingHours", "/DefaultParameters", "MaxMinutes5", "960"),
					new Actions.XMLData.Node("ReportOptions", "name", "values", "OperatingHours", "/DefaultParameters", "MaxMinutes6", "1440"),
					new Actions.XMLData.Node("ReportOptions", "name", "values", "OperatingHours", "/DefaultParameters", "MaxMinutes7", "1920")
				)) { return false; }

				// The functions below depend on vw_getNewRandomID and on the ReportOptions data
				// created above, so this step runs last in the method.
				if (!Actions.Functions.DoUpdateStoredFunctions("Reports", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
					new Shared.Database.Functions.Function<int>("fn_GetTopicTree", false, "TABLE", Parameters(new []{"@SegmentID int"}), "RETURN \r\n                    (\r\n\t                    WITH TopicList (ParentID, ID, TopicName, OrgLevel, SortKey) AS (\r\n\t                    SELECT\r\n\t\t                    a.parentID, a.ID, a.Name, 0, cast(LOWER(a.Name) AS VARBINARY(900))\r\n\t                    FROM\r\n\t\t                    Topics AS a\r\n\t                    WHERE\r\n\t\t                    a.parentID is NULL and a.SegmentID = @SegmentID and a.isDeleted = 0\r\n                    UNION ALL\r\n\t                    SELECT\r\n\t\t                    a.parentID, a.ID, a.Name, b.OrgLevel+1, CAST(b.SortKey + CAST(LOWER(a.Name) AS BINARY(30)) AS VARBINARY(900))\r\n\t                    FROM\r\n\t\t                    Topics AS a\r\n\t                    INNER JOIN\r\n\t\t                    TopicList b\r\n\t                    ON\r\n\t\t                    a.parentID = b.ID\r\n                        WHERE\r\n                            a.isDeleted = 0\r\n\r\n                    )\r\n                    SELECT TOP 2147483647\r\n\t                    ID, SPACE(OrgLevel * 6) + TopicName AS Topic\r\n                    FROM\r\n\t                    TopicList\r\n                    ORDER BY\r\n\t                    SortKey\r\n                    )"),
					new Shared.Database.Functions.Function<string>("fn_GetTypeID", false, "int", Parameters(new []{"@label nvarchar(32)"}), "BEGIN\r\n                    DECLARE @ReturnVal INT\r\n\t                    SELECT @ReturnVal = ID from InteractionTypes where Name = @label\r\n\t                    RETURN @ReturnVal\r\n                    END"),
					new Shared.Database.Functions.Function<string>("fn_GetInteractionEmailBody", false, "VARCHAR(max)", Parameters(new []{"@label nvarchar(32)"}), "BEGIN\r\n                    DECLARE @Result varchar(max)\r\n                    SELECT @Result = COALESCE(\r\n                       (SELECT top 1 FT.data\r\n                          FROM   InteractionsEmailsBodiesDecoded AS IEBD\r\n                                   INNER JOIN\r\n                                   FilesText AS FT ON FT.ID = IEBD.fileID\r\n                        WHERE  IEBD.interactionID = @label AND IEBD.isPlain=1\r\n                        ),\r\n                       (SELECT top 1 FT.data\r\n                          FROM   InteractionsEmailsBodiesDecoded AS IEBD\r\n                                   INNER JOIN\r\n                                   FilesText AS FT ON FT.ID = IEBD.fileID\r\n                        WHERE  IEBD.interactionID = @label AND IEBD.isPlain=0\r\n                        ))\r\n                        RETURN @Result\r\n                    END"),
					new Shared.Database.Functions.Function<int>("fn_GetThreadAgeWorkHours", false, "int", Parameters(new []{"@interaction INT","@Open TIME","@Close TIME","@ExcludeWeekendHours BIT","@Holiday1 DATE = '1900-01-01'","@Holiday2 DATE = '1900-01-01'","@Holiday3 DATE = '1900-01-01'","@Holiday4 DATE = '1900-01-01'","@Holiday5 DATE = '1900-01-01'","@Holiday6 DATE = '1900-01-01'"}), "BEGIN\r\n\t                    DECLARE @StartTime DATETIME\r\n\t                    DECLARE @TheDay DATETIME\r\n\t                    DECLARE @EndTime DATETIME\r\n\t                    DECLARE @WorkDay INT\r\n\t                    DECLARE @Result INT\r\n\t                    DECLARE @WeekDay INT\r\n\t                    DECLARE @StartDatePart DATE\r\n\t                    DECLARE @StartTimePart TIME\r\n\t                    DECLARE @EndDatePart DATE\r\n\t                    DECLARE @EndTimePart TIME\r\n\r\n\t                    SELECT @StartTime = TIMESTAMP\r\n\t                    FROM Interactions\r\n\t                    WHERE ID = @interaction\r\n\r\n\t                    SELECT TOP 1 @EndTime = TIMESTAMP\r\n\t                    FROM InteractionsStatusAudit\r\n\t                    WHERE StatusID IN (\r\n\t\t\t                    3\r\n\t\t\t                    ,4\r\n\t\t\t                    )\r\n\t\t                    AND interactionID = @interaction\r\n\t                    ORDER BY TIMESTAMP DESC\r\n\r\n\t                    SET @WorkDay = DATEDIFF(second, @Open, @Close)\r\n\t                    SET @StartDatePart = CAST(@StartTime AS DATE)\r\n\t                    SET @StartTimePart = CAST(@StartTime AS TIME)\r\n\t                    SET @EndDatePart = CAST(@EndTime AS DATE)\r\n\t                    SET @EndTimePart = CAST(@EndTime AS TIME)\r\n\r\n\t                    --If an interaction arrives after close time and midnight, timeshift arrival time to tomorrow's opening time\r\n\t                    IF @StartTimePart > @Close\r\n\t\t                    AND @StartTimePart <= '23:59:59'\r\n\t                    BEGIN\r\n\t\t                    SET @StartTimePart = @Open\r\n\t\t                    SET @StartDatePart = CAST(DateAdd(d, 1, @StartDatePart) AS DATE)\r\n\t                    END\r\n\r\n\t                    --If an interaction arrives before open time, timeshift arrival time to today's opening time\r\n\t                    IF @StartTimePart >= '00:00:00'\r\n\t\t                    AND @StartTimePart < @Open\r\n\t                    BEGIN\r\n\t\t                    SET @StartTimePart = @Open\r\n\t                    END\r\n\r\n\t                    --If an interaction is resolved after close time and midnight, timeshift resolve time to today's closing time\r\n\t                    IF @EndTimePart > @Close\r\n\t\t                    AND @EndTimePart <= '23:59:59'\r\n\t                    BEGIN\r\n\t\t                    SET @EndTimePart = @Close\r\n\t                    END\r\n\r\n\t                    --If an interaction is resolved before open time, timeshift resolve time to yesterday's closing time\r\n\t                    IF @EndTimePart >= '00:00:00'\r\n\t\t                    AND @EndTimePart < @Open\r\n\t                    BEGIN\r\n\t\t                    SET @EndTimePart = @Close\r\n\t\t                    SET @EndDatePart = CAST(DateAdd(d, - 1, @EndDatePart) AS DATE)\r\n\t                    END\r\n\r\n\t                    --If an interaction arrives on saturday or sunday, timeshift the arrival time to following monday's opening time\r\n\t                    IF ((DATEPART(dw, @StartDatePart) + @@DATEFIRST) % 7) IN (\r\n\t\t\t                    0\r\n\t\t\t                    ,1\r\n\t\t\t                    )\r\n\t\t                    AND (@ExcludeWeekendHours = 1)\r\n\t                    BEGIN\r\n\t\t                    SET @StartDatePart = CAST(DateAdd(d, 2 - ((DATEPART(dw, @StartDatePart) + @@DATEFIRST) % 7), @StartDatePart) AS DATE)\r\n\t\t                    SET @StartTimePart = @Open\r\n\t                    END\r\n\r\n\t                    --If an interaction is resolved on saturday or sunday, timeshift the resolved time to the following monday's opening time\r\n\t                    IF ((DATEPART(dw, @EndDatePart) + @@DATEFIRST) % 7) IN (\r\n\t\t\t                    0\r\n\t\t\t                    ,1\r\n\t\t\t                    )\r\n\t\t                    AND (@ExcludeWeekendHours = 1)\r\n\t                    BEGIN\r\n\t\t                    SET @EndDatePart = CAST(DateAdd(d, 2 - ((DATEPART(dw, @EndDatePart) + @@DATEFIRST) % 7), @EndDatePart) AS DATE)\r\n\t\t                    SET @EndTimePart = @Open\r\n\t                    END\r\n\r\n\t                    --If an interaction arrives on a specified holiday, timeshift the arrival to the next non-holiday's opening time\r\n\t                    WHILE @StartDatePart IN (\r\n\t\t\t                    @Holiday1\r\n\t\t\t                    ,@Holiday2\r\n\t\t\t                    ,@Holiday3\r\n\t\t\t                    ,@Holiday4\r\n\t\t\t                    ,@Holiday5\r\n\t\t\t                    ,@Holiday6\r\n\t\t\t                    )\r\n\t                    BEGIN\r\n\t\t                    SET @StartDatePart = DateAdd(d, 1, @StartDatePart)\r\n\t\t                    SET @StartTimePart = @Open\r\n\t                    END\r\n\r\n\t                    --If an interaction is resolved on a specified holiday, timeshift the resolved time to the next non-holiday's opening time\r\n\t                    WHILE @EndDatePart IN (\r\n\t\t\t                    @Holiday1\r\n\t\t\t                    ,@Holiday2\r\n\t\t\t                    ,@Holiday3\r\n\t\t\t                    ,@Holiday4\r\n\t\t\t                    ,@Holiday5\r\n\t\t\t                    ,@Holiday6\r\n\t\t\t                    )\r\n\t                    BEGIN\r\n\t\t                    SET @EndDatePart = DateAdd(d, 1, @EndDatePart)\r\n\t\t                    SET @EndTimePart = @Open\r\n\t                    END\r\n\r\n\t                    SET @Result = 0\r\n\r\n\t                    --Add a full day of wait time to running total for every full day that it is waiting resolution\r\n\t                    WHILE @StartDatePart <= @EndDatePart\r\n\t                    BEGIN\r\n\t\t                    IF @ExcludeWeekendHours = 1\r\n\t\t                    BEGIN\r\n\t\t\t                    IF ((DATEPART(dw, @StartDatePart) + @@DATEFIRST) % 7) NOT IN (\r\n\t\t\t\t\t                    0\r\n\t\t\t\t\t                    ,1\r\n\t\t\t\t\t                    ) AND @StartDatePart NOT IN (\r\n\t\t\t\t                    @Holiday1\r\n\t\t\t\t                    ,@Holiday2\r\n\t\t\t\t                    ,@Holiday3\r\n\t\t\t\t                    ,@Holiday4\r\n\t\t\t\t                    ,@Holiday5\r\n\t\t\t\t                    ,@Holiday6\r\n\t\t\t\t                    )\r\n\t\t\t                    BEGIN\r\n\t\t\t\t                    SET @Result = @Result + @WorkDay\r\n\t\t\t                    END\r\n\t\t                    END\r\n                            ELSE --If not excluding weekend hours\r\n                            BEGIN\r\n                                IF @StartDatePart NOT IN (\r\n                                        @Holiday1\r\n                                        ,@Holiday2\r\n                                        ,@Holiday3\r\n                                        ,@Holiday4\r\n                                        ,@Holiday5\r\n                                        ,@Holiday6\r\n                                        )\r\n                                BEGIN\r\n                                    SET @Result = @Result + @WorkDay\r\n                                END\r\n                            END\r\n\t\t                    SET @StartDatePart = CAST(DateAdd(d, 1, @StartDatePart) AS DATE)\r\n\t                    END\r\n\r\n\t                    SET @Result = @Result - DATEDIFF(second, @EndTimePart, @Close)\r\n\t                    SET @Result = @Result - DATEDIFF(second, @Open, @StartTimePart)\r\n\r\n\t                    RETURN @Result\r\n                    END"),
					new Shared.Database.Functions.Function<int, System.DateTime, System.DateTime>("fn_GetRandomResponseByAgent", false, "int", Parameters(new []{"@AgentID int","@StartDate datetime","@EndDate datetime"}), "BEGIN\r\n\t                    DECLARE @Result int;\r\n\t                    DECLARE @RandomID int;\r\n\t                    SELECT Top(1) @Result = ID, @RandomID = (select 1 from vw_getNewRandomID)\r\n\t\t                    FROM\r\n\t\t                    Interactions AS I\r\n\t                    WHERE\r\n\t\t                    ((I.type = 20 AND I.statusID = dbo.fn_GetStatusID('PublicNote')) OR (I.type IN (3,17) AND I.statusID IN (dbo.fn_GetStatusID('SentWaitingReply'),dbo.fn_GetStatusID('Sent')))) AND\r\n                            I.resolvedByContactID = @AgentID AND\r\n\t\t                    (I.resolvedTime between @StartDate AND dbo.fn_SSRSEndDate(@EndDate))\r\n\t\t                    order by (select new_id from vw_getNewRandomID)\r\n                    RETURN @Result\r\n                    END"),
					new Shared.Database.Functions.Function<string, char, bool>("fn_SSRSStringToTable", false, "@Table TABLE ( [Val] VARCHAR(4000) )", Parameters(new []{"@String VARCHAR(max)","@Delimeter char(1)","@TrimSpace bit"}), "BEGIN\r\n                        DECLARE @Val    VARCHAR(4000)\r\n                        WHILE LEN(@String) > 0\r\n                        BEGIN\r\n                            SET @Val    = LEFT(@String,\r\n                                 ISNULL(NULLIF(CHARINDEX(@Delimeter, @String) - 1, -1),\r\n                                 LEN(@String)))\r\n                            SET @String = SUBSTRING(@String,\r\n                                 ISNULL(NULLIF(CHARINDEX(@Delimeter, @String), 0),\r\n                                 LEN(@String)) + 1, LEN(@String))\r\n                      IF @TrimSpace = 1 Set @Val = LTRIM(RTRIM(@Val))\r\n                        INSERT INTO @Table ( [Val] )\r\n                            VALUES ( @Val )\r\n                        END\r\n                        RETURN\r\n                    END"),
					new Shared.Database.Functions.Function<string, char,  bool>("fn_GetFirstResponseTimestamp", false, "datetime", Parameters(new []{"@interaction int"}), "BEGIN\r\n                    DECLARE @ReturnVal datetime\r\n                     SELECT TOP 1 @returnval = timestamp FROM Interactions  where threadRootID = @interaction and type = 3\r\n                     RETURN @ReturnVal\r\n                    END"),
					new Shared.Database.Functions.Function<string, char,  bool>("fn_GetFirstResponseInteractionID", false, "int",  Parameters(new []{"@interaction int"}), "BEGIN\r\n                    DECLARE @ReturnVal Int\r\n                     SELECT TOP 1 @returnval = ID FROM Interactions  where threadRootID = @interaction and type = 3\r\n                     RETURN @ReturnVal\r\n                    END"),
					new Shared.Database.Functions.Function<string, char,  bool>("fn_GetFirstResponseAgentID", false, "int", Parameters(new []{"@interaction int"}), "BEGIN\r\n                    DECLARE @ReturnVal Int\r\n                     SELECT TOP 1 @returnval = resolvedByContactID FROM Interactions  where threadRootID = @interaction and type = 3\r\n                     RETURN @ReturnVal\r\n                    END")
				)) { return false; }

				return true;
			} catch (Exception ex) {
				return ierror.ExceptionError(context, ex);
			}
		}

		private static bool WebsitePlaceholders(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, Sample.GUI.IListBox listBox, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller) {
			SolriVan.Shared.Context context = new SolriVan.Shared.Context(caller, ref nameWebsitePlaceholders);
			try {
				if (!Actions.TableAdd.DoUpdateTableAdd("Website placeholders table", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
					new Shared.Database.Build.Tables.Table("WebsitesPlaceholders", Shared.Database.Build.Tables.Fields(new []{"[websiteID] [int] NOT NULL","[name] [nvarchar] (256) NOT NULL","[value] [nvarchar] (256) NOT NULL"}), Shared.Database.Build.Tables.Constraints(), Shared.Database.Build.Tables.ForeignKeys(new Shared.Database.Build.Tables.Table.ForeignKeyConstraint("FK_WebsitesPlaceholders_websiteID", "websiteID", "Websites", "ID")), Shared.Database.Build.Tables.Indexes(new Shared.Database.Build.Tables.Table.Index(true, Columns("websiteID"), "NCI_WebsitesPlaceholders_websiteID")))
				)) { return false; }

				// The new column step runs a delegate that copies each website's
				// registrationFormID into WebsitesPlaceholders under the name 'registration'.
				// Websites with a NULL form ID get no row. The id is stored as text in value.
				if (!Actions.TableColumn.DoUpdateTableColumn("Website placeholders table", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
					new Actions.TableColumn.Column("Websites", "registrationFormID", new Actions.TableColumn.Column.ProcessFunc( delegate(Form1.UpdateItem _item, Sample.GUI.IListBox _listBox, SolriVan.Shared.IError _ierror, SolriVan.Shared.Context _context) {
						try {
							string sql = "INSERT INTO WebsitesPlaceholders (websiteID, name, value) SELECT ID, 'registration', registrationFormID FROM Websites WHERE registrationFormID IS NOT NULL";
							return _context.connection.NonQueryCommand(sql, true, _ierror, _context);
						} catch (Exception ex) {
							return _ierror.ExceptionError(_context, ex);
						}
					} ))
				)) { return false; }

				// iServiceWebsitesGetByID gains a third result set with the website's
				// placeholders. iServiceWebsitesModify no longer sets registrationFormID, because
				// placeholders now hold that value.
				if (!Actions.Procedures.DoUpdateStoredProcedures("Website placeholders table", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
					new Shared.Database.Procedures.Procedure<IntStringID>("iServiceWebsitesGetByID", false, Parameters(new []{"@websiteID int"}), "SELECT name, style, passwordResetMailboxID, passwordResetAutoResponseID, alsoUseDefaultCSS, urlForwardExternal, urlFindAnswerArticle, spamPolicyUrl FROM Websites WHERE ID = @websiteID\r\n                    SELECT segmentID FROM WebsitesSegments WHERE websiteID = @websiteID\r\n                    SELECT name, value FROM WebsitesPlaceholders WHERE websiteID = @websiteID"),
					new Shared.Database.Procedures.Procedure<IntStringID, string, string>("iServiceWebsitesPlaceholdersAdd", true, Parameters(new []{"@websiteID int","@name nvarchar(256)","@value nvarchar(256)"}), "INSERT INTO WebsitesPlaceholders(websiteID, name, value) VALUES(@websiteID, @name, @value)"),
					new Shared.Database.Procedures.Procedure<IntStringID>("iServiceWebsitesDelete", true, Parameters(new []{"@websiteID int"}), "DELETE FROM WebsitesDomains WHERE websiteID = @websiteID\r\n                    DELETE FROM WebsitesSegments WHERE websiteID = @websiteID\r\n                    DELETE FROM WebsitesPlaceholders WHERE websiteID = @websiteID\r\n                    DELETE FROM Websites WHERE ID = @websiteID"),
					new Shared.Database.Procedures.Procedure<IntStringID>("iServiceWebsitesPlaceholdersRemove", true, Parameters(new []{"@websiteID int"}), "DELETE FROM WebsitesPlaceholders WHERE websiteID = @websiteID"),
					new Shared.Database.Procedures.Procedure<IntStringID>("iServiceFormsDelete", true, Parameters(new []{"@formID int"}), "UPDATE WebsitesPlaceholders SET value = '' WHERE value = cast(@formID AS NVARCHAR(256))\r\n                    DELETE FROM FormsActions WHERE formID = @formID\r\n                    DELETE FROM Forms WHERE ID = @formID\r\n                    EXEC iServiceActionsCleanup"),
					new Shared.Database.Procedures.Procedure<IntStringID, string, string, bool, IntStringID, IntStringID, string, string, string>("iServiceWebsitesModify", true, Parameters(new []{"@websiteID int","@name nvarchar(128)","@style nvarchar(1024)","@alsoUseDefaultCSS bit","@passwordResetMailboxID int","@passwordResetAutoResponseID int","@urlForwardExternal nvarchar(256)","@urlFindAnswerArticle nvarchar(256)","@spamPolicyUrl nvarchar(1024)"}), "UPDATE Websites SET name = @name, style = @style, passwordResetMailboxID = @passwordResetMailboxID, passwordResetAutoResponseID = @passwordResetAutoResponseID, alsoUseDefaultCSS = @alsoUseDefaultCSS, urlForwardExternal = @urlForwardExternal, urlFindAnswerArticle = @urlFindAnswerArticle, spamPolicyUrl = @spamPolicyUrl WHERE ID = @websiteID")
				)) { return false; }

				return true;
			} catch (Exception ex) {
				return ierror.ExceptionError(context, ex);
			}
		}

		private static bool ContactDelete(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, Sample.GUI.IListBox listBox, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller) {
			SolriVan.Shared.Context context = new SolriVan.Shared.Context(caller, ref nameContactDelete);
			try {
				// @contactRangeType must be 1, 2 or 3. Type 1 takes a single integer contact ID in
				// @contactRange. Type 2 takes a date, and contacts created before it are deleted.
				// Type 3 takes a property name, and contacts whose value for it equals
				// @contactPropertyValue are deleted. Agent contacts are always excluded.
				// Interaction deletion and contact deletion run in one transaction, which is
				// rolled back on error.
				if (!Actions.Procedures.DoUpdateStoredProcedures("Contact Delete", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
					new Shared.Database.Procedures.Procedure<int, string>("iServiceContactsDelete", false, Parameters(new []{"@contactRangeType int","@contactRange nvarchar(640)","@contactPropertyValue nvarchar(640)"}), "BEGIN\r\n                        SET NOCOUNT ON;\r\n                        SET XACT_ABORT ON; --Rollback on any errors or warnings, not including RAISEERRORs\r\n                        DECLARE @intMassDeleteClause nvarchar(640)\r\n                        DECLARE @contactDeleteStmt   nvarchar(640)\r\n                        DECLARE @contactCount        nvarchar(640)\r\n                        DECLARE @contactPropertyID\t int\r\n    \r\n\t\t\t\t\t\tIF @contactRangeType NOT IN (1,2,3)\r\n                            BEGIN;\r\n                                RAISERROR('@contactRangeType must be 1 (single contact), 2 (date), or 3 (contact property)', 18, 0);\r\n                                RETURN;\r\n                            END; --@contactRangeType NOT IN (1,2,3)\r\n    \r\n                        IF  @contactRangeType = 1       --single contact delete\r\n                            BEGIN\r\n\t\t\t\t\t\t\t\t\tBEGIN TRY\r\n\t\t\t\t\t\t\t\t\t\tSELECT CAST(@contactRange AS int)\r\n\t\t\t\t\t\t\t\t\tEND TRY\r\n\t\t\t\t\t\t\t\t\tBEGIN CATCH\r\n\t\t\t\t\t\t\t\t\t\tIF ERROR_NUMBER() = 245\r\n\t\t\t\t\t\t\t\t\t\t\tBEGIN\r\n\t\t\t\t\t\t\t\t\t\t\t\tRAISERROR('Range type specified as single contact, but contact is not an integer', 18, 0);\r\n\t\t\t\t\t\t\t\t\t\t\t\tRETURN\r\n\t\t\t\t\t\t\t\t\t\t\tEND \r\n\t\t\t\t\t\t\t\t\tEND CATCH    \r\n                                IF (SELECT CAST(@contactRange AS int)) IN (SELECT contactID FROM vw_ContactsAgentsList)\r\n                                    BEGIN;\r\n                                        RAISERROR('Cannot delete contact which has an agent record', 18, 0);\r\n                                        RETURN\r\n                \r\n                                    END;\r\n\r\n                                SET @intMassDeleteClause = 'customerContactID = ' + @contactRange \r\n                                SET @contactDeleteStmt = 'DELETE FROM [dbo].[Contacts] WHERE ID = ' + @contactRange\r\n                            END --@contactRangeType = 1\r\n                        IF  @contactRangeType IN (2,3)  --ranged contact deletes  \r\n                            BEGIN\r\n        \r\n                            CREATE TABLE #ContactDeleteList\t(contactID int PRIMARY KEY NOT NULL)\r\n                            SET @intMassDeleteClause = 'customerContactID IN (SELECT contactID FROM #ContactDeleteList)'\r\n                            SET @contactDeleteStmt = 'DELETE FROM [dbo].[Contacts] WHERE ID IN (SELECT contactID FROM #ContactDeleteList)'        \r\n                            IF @contactRangeType = 2  --delete by contact creation date \r\n                                BEGIN\r\n                                    BEGIN TRY\r\n                                        SELECT CAST(@contactRange AS date)\r\n                                    END TRY\r\n                                    BEGIN CATCH\r\n                                        IF ERROR_NUMBER() = 245\r\n                                            BEGIN\r\n                                                RAISERROR('Range type specified as date, but contact range is not a date', 18, 0);\r\n                                                GOTO Cleanup;\r\n                                            END\r\n                                    END CATCH         \r\n\r\n                                INSERT INTO #ContactDeleteList SELECT ID FROM [dbo].[Contacts]\r\n                                WHERE ID IN \r\n                                (\r\n                                  SELECT contactID FROM [dbo].[ContactsPropertiesAudit]\r\n                                  WHERE specialField = 'login'\r\n                                  AND\tcreated = 1\r\n                                  AND\ttimeStamp < @contactRange \r\n                                  AND   contactID NOT IN (SELECT contactID FROM [dbo].[vw_ContactsAgentsList])\r\n                                )\r\n            \r\n                                SET @contactCount = (SELECT CAST(COUNT(contactID) as nvarchar) FROM #ContactDeleteList)\r\n                                RAISERROR ('Deleting %s contacts from tenant..', 0, 1, @contactCount) WITH NOWAIT\r\n                                END -- @contactRangeType = 2\r\n        \r\n                            IF  @contactRangeType = 3  --delete by contact property \r\n                                BEGIN\r\n\t\t\t\t\t\t\t\tSELECT @contactPropertyID = ID FROM ContactPropertyDefinitions WHERE name = @contactRange\r\n                                        IF @contactPropertyID IS NULL\r\n                                            BEGIN\r\n                                                RAISERROR('Range type specified as contact property, but property %s not found', 18, 0, @contactRange);\r\n                                                GOTO Cleanup;\r\n\t\t\t\t\t\t\t\t\t\t\tEND\r\n   \r\n                                INSERT INTO #ContactDeleteList SELECT ID FROM [dbo].[Contacts]\r\n                                WHERE ID IN \r\n                                (\r\n                                  SELECT contactID FROM [dbo].[ContactsPropertiesAudit]\r\n                                  WHERE specialField = 'login'\r\n                                  AND\tcreated = 1\r\n                                  AND   contactID NOT IN (SELECT contactID FROM [dbo].[vw_ContactsAgentsList])\r\n                                )\r\n                                AND ID IN\r\n                                (\r\n\t\t\t\t\t\t\t\t  SELECT contactID FROM [dbo].[ContactsProperties]\r\n\t\t\t\t\t\t\t\t  WHERE propertyID = @contactPropertyID\r\n\t\t\t\t\t\t\t\t  AND propertyValue = @contactPropertyValue \r\n\t\t\t\t\t\t\t\t)\r\n\t\t\t\t\t\t\t\t\r\n                                SET @contactCount = (SELECT CAST(COUNT(contactID) as nvarchar) FROM #ContactDeleteList)\r\n                                RAISERROR ('Deleting %s contacts from tenant..', 0, 1, @contactCount) WITH NOWAIT\r\n                                END -- @contactRangeType = 3 \r\n                            \r\n\r\n                            END --@contactRangeType IN (2,3)\r\n\r\n                            BEGIN TRANSACTION --Start Delete Batch\r\n                            BEGIN TRY\r\n                                --used in the CATCH block to echo the error back\r\n                                DECLARE @ErrorMessage nvarchar(400), @ErrorNumber int, @ErrorSeverity int, @ErrorState int, @ErrorLine int\r\n\r\n                                --Delete customer's related interactions\r\n                                EXEC [dbo].[iServiceInteractionsMassDelete] @IntMassDeleteClause, 999999\r\n                \r\n                                --Delete customer contact. Cascades through multiple tables in schema with FK to ContactID\r\n                                EXEC (@contactDeleteStmt)\r\n            \r\n                                COMMIT TRANSACTION            --End Delete Batch\r\n                            END TRY\r\n        \r\n                            BEGIN CATCH\r\n\r\n                                --will echo back the complete original error message\r\n                                SELECT @ErrorMessage = N'Error %d, Line %d, Message: '+ERROR_MESSAGE(),@ErrorNumber = ERROR_NUMBER(),@ErrorSeverity = ERROR_SEVERITY(),@ErrorState = ERROR_STATE(),@ErrorLine = ERROR_LINE()\r\n            \r\n                                RAISERROR (@ErrorMessage, @ErrorSeverity, @ErrorState, @ErrorNumber,@ErrorLine)\r\n            \r\n                                ROLLBACK TRANSACTION;\r\n            \r\n                            END CATCH\r\n\r\n                            Cleanup:\r\n                            IF OBJECT_ID('tempdb..#ContactDeleteList') IS NOT NULL\r\n                                DROP TABLE #ContactDeleteList\r\n                    END")
				)) { return false; }

				return true;
			} catch (Exception ex) {
				return ierror.ExceptionError(context, ex);
			}
		}

		private static bool Optimize(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, Sample.GUI.IListBox listBox, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller) {
			SolriVan.Shared.Context context = new SolriVan.Shared.Context(caller, ref nameOptimize);
			try {
				// Adds a nonclustered index on MailboxesUserErrors.mailboxID and a clustered index
				// on ContactsSessions.contactID, both under the My Queue caption.
				if (!Actions.Indexes.DoUpdateIndexes("My Queue Optimizations", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
					new Actions.Indexes.Index("MailboxesUserErrors", true, Columns("mailboxID"), "NCI_MailboxesUserErrors_mailboxID", true),
					new Actions.Indexes.Index("ContactsSessions", false, Columns("contactID"), "CI_ContactsSessions_contactID", true)
				)) { return false; }

				if (!Actions.Procedures.DoUpdateStoredProcedures("My Queue Optimizations", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
					new Shared.Database.Procedures.Procedure<IntStringID>("iServiceStockResponsesGetByID", false, Parameters(new []{"@stockResponseID int"}), "SELECT bodyHtml, description FROM StockResponses WHERE ID = @stockResponseID"),
					new Shared.Database.Procedures.Procedure("iServiceStockResponsesList", false, "SELECT ID, name, ownerSegmentID, ownerContactID FROM StockResponses")
				)) { return false; }

				if (!Actions.Procedures.DoUpdateStoredProceduresDelete("My Queue Optimizations", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new [] { "iService_SubInteractionHistoryResults", "iService_SubInteractionHistoryFilterNotifies" })) { return false; }

				// A retry resets isSent to 0 and moves timeSent to the retry time. Each error is
				// logged as a row in SmtpOutFailure, and the procedure returns the running failure
				// count, which a caller can compare against a retry limit.
				if (!Actions.Procedures.DoUpdateStoredProcedures("SMTP Retry Cycle", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
					new Shared.Database.Procedures.Procedure<IntStringID, DateTime>("iServiceSmtpOutErrorRetry", true, Parameters(new []{"@smtpMessageID int","@retryTime datetime"}), "UPDATE SmtpOut SET timeSent = @retryTime, isSent = 0 WHERE ID = @smtpMessageID"),
					new Shared.Database.Procedures.Procedure<IntStringID, DateTime, string>("iServiceSmtpOutError", true, Parameters(new []{"@smtpMessageID int","@errorTime datetime","@reason nvarchar(256)"}), "INSERT INTO SmtpOutFailure(smtpMessageID, timeStamp, reason) VALUES(@smtpMessageID, @errorTime, @reason)\r\n                    SELECT COUNT(1) FROM SmtpOutFailure WHERE smtpMessageID = @smtpMessageID")
				)) { return false; }

				return true;
			} catch (Exception ex) {
				return ierror.ExceptionError(context, ex);
			}
		}

		private static bool RegistrationForms(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, Sample.GUI.IListBox listBox, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller) {
			SolriVan.Shared.Context context = new SolriVan.Shared.Context(caller, ref nameRegistrationForms);
			try {
				// This matches $button ... $ markers together with any of their -submit, -cancel,
				// -ok, -link, -id '...' and -text '...' options, in any order. Quoted values
				// cannot contain a single quote.
				string pattern = "[$]button( +((?<submit>-submit)|(?<cancel>-cancel)|(?<ok>-ok)|(?<link>-link)|(-id *'(?<id>[^']+)')|(-text *('(?<text>[^']+)'))))*[$]";
				// Every match is replaced with an empty string, so button markers are removed from
				// the stored text.
				if (!Actions.VariableAlter.DoUpdateVariables("Registration forms", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new Actions.VariableAlter.Variable(pattern, delegate(System.Text.RegularExpressions.Match match) {
					return "";
				} ))) { return false; }

				return true;
			} catch (Exception ex) {
				return ierror.ExceptionError(context, ex);
			}
		}

		private static bool RequiredProperties(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, Sample.GUI.IListBox listBox, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller) {
			SolriVan.Shared.Context context = new SolriVan.Shared.Context(caller, ref nameRequiredProperties);
			try {
				// The new column is a non-null bit. 0 is given both as the default and as the
				// value for existing rows, so properties that are already defined stay not
				// required.
				if (!Actions.TableColumn.DoUpdateTableColumn("Required Properties", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
					new Actions.TableColumn.Column("InteractionsPropertyDefinitions", "isRequired", "[bit]", false, "0", "0")
				)) { return false; }

				// The procedure reads the new row back by name, so names are expected to be
				// unique. If two definitions share a name, the procedure returns more than one ID.
				if (!Actions.Procedures.DoUpdateStoredProcedures("Required Properties", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
					new Shared.Database.Procedures.Procedure<IntStringID, string, bool, bool, bool, bool>("iServiceInteractionsPropertyDefinitionsAdd", true, Parameters(new []{"@ownerSegmentID int","@name nvarchar(128)","@isMultiLine bit","@isShared bit","@allowMultiple bit","@isRequired bit"}), "INSERT INTO InteractionsPropertyDefinitions(valueSpecialType, ownerSegmentID, name, isMultiLine, isShared, allowMultiple, isRequired) VALUES('text', @ownerSegmentID, @name, @isMultiLine, @isShared, @allowMultiple, @isRequired)\r\n                    SELECT ID FROM InteractionsPropertyDefinitions WHERE name = @name")
				)) { return false; }

				if (!Actions.Procedures.DoUpdateStoredProceduresDelete("Smtp Optimize", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new [] { "iServiceInteractionsResponsesSetMessage" })) { return false; }

				return true;
			} catch (Exception ex) {
				return ierror.ExceptionError(context, ex);
			}
		}

		private static bool MailProcessor(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, Sample.GUI.IListBox listBox, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller) {
			SolriVan.Shared.Context context = new SolriVan.Shared.Context(caller, ref nameMailProcessor);
			try {
				// Grants the admin monitor tab rights, first the basic one and then the one that
				// covers all items.
				if (!Actions.AccessRight.DoUpdateAccessRight("Mail Processor", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
					context.tenant.accessRights.rightTabAdminMonitor,
					context.tenant.accessRights.rightTabAdminMonitorAll
				)) { return false; }

				return true;
			} catch (Exception ex) {
				return ierror.ExceptionError(context, ex);
			}
		}

		private static bool FormModifyTime(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, Sample.GUI.IListBox listBox, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller) {
			SolriVan.Shared.Context context = new SolriVan.Shared.Context(caller, ref nameFormModifyTime);
			try {
				// Both columns allow NULL, so forms that already exist have no modifier and no
				// modify time until they are next saved through iServiceFormsModify.
				if (!Actions.TableColumn.DoUpdateTableColumn("Form modify time", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
					new Actions.TableColumn.Column("Forms", "modifierID", "[int]", true),
					new Actions.TableColumn.Column("Forms", "modifyTime", "[datetime]", true)
				)) { return false; }
				if (!Actions.Procedures.DoUpdateStoredProcedures("Form modify time", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
					new Shared.Database.Procedures.Procedure("iServiceFormsList", false, "SELECT ID, name, description, modifierID, modifyTime FROM Forms"),
					new Shared.Database.Procedures.Procedure<IntStringID>("iServiceFormsGetByID", false, Parameters(new []{"@formID int"}), "SELECT name, description, body, isRegistration, isFullPage, successRedirectUrl, modifierID, modifyTime FROM Forms WHERE ID = @formID\r\n                    SELECT actionID, checkInputID, checkValue FROM FormsActions WHERE formID = @formID ORDER BY ID ASC"),
					new Shared.Database.Procedures.Procedure<IntStringID, string, string, string, bool, bool, string, IntStringID, DateTime>("iServiceFormsModify", true, Parameters(new []{"@formID int","@name nvarchar(256)","@description nvarchar(1024)","@body ntext","@isRegistration bit","@isFullPage bit","@successRedirectUrl nvarchar(1024)","@modifierID int","@modifyTime datetime"}), "UPDATE Forms SET name = @name, description = @description, body = @body, isRegistration = @isRegistration, isFullPage = @isFullPage, successRedirectUrl = @successRedirectUrl, modifierID = @modifierID, modifyTime = @modifyTime WHERE ID = @formID")
				)) { return false; }

				return true;
			} catch (Exception ex) {
				return ierror.ExceptionError(context, ex);
			}
		}

		/// <summary>
		/// Entry point for the step from version 28 to 29. The version is passed by ref so that
		/// DoUpdateVersion can move it forward for the next step in the chain. Returns false on the
		/// first failing step, or when an exception is reported through ierror.
		/// </summary>
		public static bool DoUpdates(ref int version, Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, Sample.GUI.IListBox listBox, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller) {
			SolriVan.Shared.Context context = new SolriVan.Shared.Context(caller, ref nameDoUpdates);
			try {
				// Versions above 28 have already been through this upgrade, so the whole step is
				// skipped and the version is left as it is.
				if (version > 28) { return true; }
				// An older tenant passes through every earlier version's steps first. Here an
				// actual DoUpdates run is switched to NoDetect, so these steps are applied without
				// first being detected against the current schema. A detect-only run, or a run
				// that starts at exactly 28, keeps its action unchanged.
				if (version < 28 && action == Form1.UpdateAction.DoUpdates) { action = Form1.UpdateAction.NoDetect; }

				// The order of these calls is kept as written. Each call moves updateCurrentIndex
				// along and may set haveUpdates. The first step that returns false stops the
				// chain, and the version is then not advanced.
				if (!SmtpOptimize(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context)) { return false; }
				if (!CCLength(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context)) { return false; }
				if (!LazyLoadOptimize(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context)) { return false; }
				if (!ReportsProcedures(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context)) { return false; }
				if (!WebsitePlaceholders(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context)) { return false; }
				if (!ContactDelete(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context)) { return false; }
				if (!Optimize(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context)) { return false; }
				if (!RegistrationForms(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context)) { return false; }
				if (!RequiredProperties(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context)) { return false; }
				if (!MailProcessor(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context)) { return false; }
				if (!FormModifyTime(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context)) { return false; }

				// The version is recorded as 29 only after every step above has succeeded. A
				// failure leaves it at 28, so the next run repeats the whole set of steps.
				if (!Actions.Version.DoUpdateVersion(ref version, 29, action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context)) { return false; }

				return true;
			} catch (Exception ex) {
				return ierror.ExceptionError(context, ex);
			}
		}
	}
}
