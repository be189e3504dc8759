/*
 * Defines a tenant database's stored T-SQL functions as static Function fields, each built from a
 * name, a flag, a return type, parameter declarations and a body. Several bodies call others by
 * name: fn_GetInteractionBody uses fn_GetInteractionType, fn_GetTypeID and
 * fn_GetInteractionEmailBody, and fn_GetRandomResponseByAgent uses fn_GetStatusID and
 * fn_SSRSEndDate. A called function must therefore exist in the database before its caller runs.
 * Lookups that find no row mostly return NULL, while a few turn a miss into an empty string, zero
 * or a fixed label.
 */
using System;

namespace SolriVan.Shared.iService.Database
{
    /// <summary>
    /// Stored functions of a tenant database, called by the tenant procedures and by reports.
    /// Database.Tenant.CreateObjects creates them before the procedures.
    /// </summary>
    public class Functions : SolriVan.Shared.Database.Functions
    {
        /// <summary>
        /// Returns the segment IDs an agent can reach: those assigned to the agent directly, those
        /// of every department the agent belongs to, and the direct children of any of these. Only
        /// one level of children is added. For an agent assigned segment 5, whose child is 7 and
        /// grandchild is 9, the result is 5 and 7 but not 9. UNION drops duplicates, so a segment
        /// reachable in two ways is listed once.
        /// </summary>
        public static Function<IntStringID> fn_ComputeAgentSegmentAccess = new Function<IntStringID>
            (
            "fn_ComputeAgentSegmentAccess",
            false,
            "TABLE",
            Parameters(
                            "@agentid int"
                        ),
            @"RETURN 
                    ( 
                    WITH ChildSegments 
                    AS ( 
                    SELECT ags.segmentID 
                    FROM AgentsSegments AS ags 
                    WHERE ags.contactID = @agentid 

                    UNION 

                    SELECT ds.segmentID 
                    FROM DepartmentsSegments ds 
                    INNER JOIN AgentsDepartments ad ON ds.departmentID = ad.departmentid 
                    WHERE ad.contactID = @agentid 
                    ) 

                    SELECT segmentID FROM ChildSegments 
                    UNION 
                    SELECT ID AS segmentID FROM Segments s 
                    WHERE s.parentSegmentID IN (SELECT segmentID FROM ChildSegments) 
                    )"
            );

        /// <summary>
        /// Returns the skill IDs an agent holds directly or through any department it belongs to,
        /// with duplicates removed by UNION. Unlike the segment version, there is no parent or
        /// child expansion.
        /// </summary>
        public static Function<IntStringID> fn_ComputeAgentSkillAccess = new Function<IntStringID>
            (
            "fn_ComputeAgentSkillAccess",
            false,
            "TABLE",
            Parameters(
                            "@agentid int"
                        ),
            @"RETURN 
                    ( 
                    SELECT ags.skillID 
                    FROM AgentsSkills AS ags 
                    WHERE ags.contactID = @agentid 

                    UNION 

                    SELECT ds.skillID 
                    FROM DepartmentsSkills ds 
                    INNER JOIN AgentsDepartments ad ON ds.departmentID = ad.departmentid 
                    WHERE ad.contactID = @agentid 
                    )"
            );

        /// <summary>
        /// Builds "Last, First" from ContactSearchRecords. Under the default null-concatenation
        /// rule, a null last or first name makes the whole string null, so COALESCE falls back to
        /// the email and then to '** UNDEFINED **'. A contact with no last name but with an email
        /// is labelled by the email. With no row for the ID, the result stays NULL.
        /// </summary>
        public static Function<string> fn_ContactLabel = new Function<string>
            (
            "fn_ContactLabel",
            false,
            "VARCHAR(256)",
            Parameters("@ContactID int"),
            @"BEGIN
                    DECLARE @Result VARCHAR(256);
                    SELECT 
                        @Result = COALESCE(ContactSearchRecords.LastName + 
                                        ', ' + ContactSearchRecords.FirstName,
                                        COALESCE(ContactSearchRecords.Email, '** UNDEFINED **'))
                    FROM
                        ContactSearchRecords
                    WHERE
                        ID = @ContactID
                    RETURN @Result
                    END"
            );

        /// <summary>
        /// Case properties are stored per thread, so the interaction is joined to rows whose
        /// threadID is its threadRootID. Every interaction in one thread therefore gets the same
        /// value. If no row matches, the result is NULL.
        /// </summary>
        public static Function<int, int> fn_GetCasePropertyValue = new Function<int, int>
            (
            "fn_GetCasePropertyValue",
            false,
            "nvarchar(450)",
            Parameters(
                                "@interactionID int",
                                "@propertyID int"
                            ),
            "BEGIN\r\n" +
                            "                      DECLARE @Result VARCHAR(900);\r\n" +
                            "\t\t\t  \r\n" +
                            "                      SELECT @Result = propertyValue \r\n" +
                            "\t\t\t\t\t  FROM InteractionsCasesProperties as ICP\r\n" +
                            "\t\t\t\t\t  INNER JOIN Interactions as I on I.threadRootID = ICP.threadID\r\n" +
                            "\t\t\t\t\t  WHERE ICP.propertyID = @propertyID and\r\n" +
                            "\t\t\t\t\t        I.ID = @interactionID  \r\n" +
                            "\r\n" +
                            "                      RETURN @Result\r\n" +
                            "                    END"
            );

        /// <summary>
        /// Finds a contact property by definition name rather than ID and reads only the first
        /// value (valueIndex 0) of a multi-valued property. When nothing matches, it returns ''
        /// instead of NULL.
        /// </summary>
        public static Function<int, string> fn_GetContactPropertyValue = new Function<int, string>
            (
            "fn_GetContactPropertyValue",
            false,
            "nvarchar(450)",
            Parameters(
                                "@ContactID int",
                                "@Label nvarchar(128)"
                            ),
            "BEGIN\r\n" +
                            "                    DECLARE @Result VARCHAR(900);\r\n" +
                            "                    SELECT \r\n" +
                            @"                    @Result = CP.propertyValue
                    FROM
                    ContactsProperties as CP,
                    ContactPropertyDefinitions as CPD
                    WHERE
                    CP.contactID = @ContactID
                    and CP.propertyID = CPD.ID
                    and CPD.name = @Label
                    and CP.valueIndex = 0
                    IF @Result IS NULL
                        SELECT @Result = ''
                    RETURN @Result
                    END"
            );

        /// <summary>
        /// Takes a thread root ID and returns the resolvedByContactID of one interaction of type 3
        /// in that thread, or NULL if there is none. It uses the same filter as the two functions
        /// below, which read ID and timestamp instead.
        /// </summary>
        public static Function<string, char,  bool> fn_GetFirstResponseAgentID = new Function<string, char,  bool>
            (
            "fn_GetFirstResponseAgentID",
            false,
            "int",
            Parameters(new []{"@interaction int"}),
            "BEGIN\r\n                    DECLARE @ReturnVal Int\r\n                     SELECT TOP 1 @returnval = resolvedByContactID FROM Interactions  where threadRootID = @interaction and type = 3\r\n                     RETURN @ReturnVal\r\n                    END"
            );

        /// <summary>
        /// Same thread and type filter as fn_GetFirstResponseAgentID, but returns the matching
        /// interaction's ID, or NULL.
        /// </summary>
        public static Function<string, char,  bool> fn_GetFirstResponseInteractionID = new Function<string, char,  bool>
            (
            "fn_GetFirstResponseInteractionID",
            false,
            "int",
            Parameters(new []{"@interaction int"}),
            "BEGIN\r\n                    DECLARE @ReturnVal Int\r\n                     SELECT TOP 1 @returnval = ID FROM Interactions  where threadRootID = @interaction and type = 3\r\n                     RETURN @ReturnVal\r\n                    END"
            );

        /// <summary>
        /// Same thread and type filter as fn_GetFirstResponseAgentID, but returns the matching
        /// interaction's timestamp, or NULL.
        /// </summary>
        public static Function<string, char,  bool> fn_GetFirstResponseTimestamp = new Function<string, char,  bool>
            (
            "fn_GetFirstResponseTimestamp",
            false,
            "datetime",
            Parameters(new []{"@interaction int"}),
            "BEGIN\r\n                    DECLARE @ReturnVal datetime\r\n                     SELECT TOP 1 @returnval = timestamp FROM Interactions  where threadRootID = @interaction and type = 3\r\n                     RETURN @ReturnVal\r\n                    END"
            );

        public static Function<int, string> fn_GetInteractionAssignedTime = new Function<int, string>
            (
            "fn_GetInteractionAssignedTime",
            false,
            "datetime",
            Parameters("@interactionID int, @assignment varchar(5)"),
            @"BEGIN
	                    DECLARE @AssignedTime datetime
	                    SELECT TOP 1 @AssignedTime = timeStamp
	                    FROM InteractionsStatusAudit
	                    WHERE interactionID = @interactionID	AND
		                      statusID in (SELECT id FROM Status WHERE name in ('Queued','ChatInProgress')) AND
		                      assignedToContactID IS NOT NULL
	                    ORDER BY
		                    CASE WHEN @assignment = 'last' THEN timeStamp END DESC, 
		                    CASE WHEN 1=1 THEN timeStamp END  
	                    RETURN @AssignedTime
                    END"
            );

        /// <summary>
        /// Picks a body source in order: the plain InteractionsBodies row, then the html row, then
        /// older FilesText storage. In older storage, 'Customer Email' and 'Private Email'
        /// interactions go through fn_GetInteractionEmailBody. Any other type reads the FilesText
        /// row that InteractionsCompositions.bodyFileID points to. Each IF tests that the data is
        /// non-null, so a row with null data falls through to the next source.
        /// </summary>
        public static Function<int> fn_GetInteractionBody = new Function<int>
            (
            "fn_GetInteractionBody",
            false,
            "VARCHAR(max)",
            Parameters("@interactionID int"),
            @"BEGIN
                    DECLARE @Result varchar(max)
                    IF (SELECT data FROM InteractionsBodies WHERE InteractionsBodies.interactionID = @interactionID and type = 'plain') IS NOT NULL
                    -- This interaction was generated after the FilesText deprecation and has a plain text body
                        SELECT @Result = data FROM InteractionsBodies WHERE InteractionsBodies.interactionID = @interactionID and type = 'plain'
                    ELSE IF (SELECT data FROM InteractionsBodies WHERE InteractionsBodies.interactionID = @interactionID and type = 'html') IS NOT NULL
                    -- This interaction was generated after the FilesText deprecation but plain text body doesn't exist, so falling back on to html
                        SELECT @Result = data FROM InteractionsBodies WHERE InteractionsBodies.interactionID = @interactionID and type = 'html'
                    ELSE
                    -- This interaction was generated before the FilesText deprecation
                    BEGIN
                      --This interaction arrived by email, so let's look at decoded emails to find the FilesText entry
                      IF dbo.fn_GetInteractionType(@interactionID) = dbo.fn_GetTypeID('Customer Email') 
                      OR 
                         dbo.fn_GetInteractionType(@interactionID) = dbo.fn_GetTypeID('Private Email')
                      SELECT @Result = dbo.fn_GetInteractionEmailBody(@interactionID)
                      --This interaction was created through the web interface, so let's look at InteractionsCompositions to find the FilesText entry
                      ELSE 
                      SELECT @Result = FT.data
                        FROM FilesText as FT
                        INNER JOIN InteractionsCompositions AS IC ON IC.bodyFileID = FT.ID
                        INNER JOIN Interactions AS I ON I.ID = IC.interactionID
                        WHERE I.ID = @interactionID
                    END
                    RETURN @Result
                    END"
            );

        public static Function<string> fn_GetInteractionEmailBody = new Function<string>
            (
            "fn_GetInteractionEmailBody",
            false,
            "VARCHAR(max)",
            Parameters(new []{"@label nvarchar(32)"}),
            "BEGIN\r\n                    DECLARE @Result varchar(max)\r\n                    SELECT @Result = COALESCE(\r\n                       (SELECT top 1 FT.data\r\n                          FROM   InteractionsEmailsBodiesDecoded AS IEBD\r\n                                   INNER JOIN\r\n                                   FilesText AS FT ON FT.ID = IEBD.fileID\r\n                        WHERE  IEBD.interactionID = @label AND IEBD.isPlain=1\r\n                        ),\r\n                       (SELECT top 1 FT.data\r\n                          FROM   InteractionsEmailsBodiesDecoded AS IEBD\r\n                                   INNER JOIN\r\n                                   FilesText AS FT ON FT.ID = IEBD.fileID\r\n                        WHERE  IEBD.interactionID = @label AND IEBD.isPlain=0\r\n                        ))\r\n                        RETURN @Result\r\n                    END"
            );

        /// <summary>
        /// Reads propertyDate rather than propertyValue, taking the first value (valueIndex 0) of
        /// the named interaction property. The result is NULL when the interaction has no such
        /// property.
        /// </summary>
        public static Function<int> fn_GetInteractionPropertyDateValue = new Function<int>
            (
            "fn_GetInteractionPropertyDateValue",
            false,
            "datetime",
            Parameters("@interactionID int", "@Label nvarchar(128)"),
            @"BEGIN
                    DECLARE @Result VARCHAR(256); 
                    SELECT 
                    @Result = IP.propertyDate 
                    FROM 
                    InteractionsProperties as IP, 
                    InteractionSPropertyDefinitions as IPD 
                    WHERE 
                    IP.interactionID = @interactionID 
                    and IP.propertyID = IPD.ID 
                    and IPD.name = @Label 
                    and IP.valueIndex = 0 
                    RETURN @Result
                    END"
            );

        /// <summary>
        /// Maps a property definition name to its ID in InteractionsPropertyDefinitions, or NULL if
        /// no definition has that name.
        /// </summary>
        public static Function<int> fn_GetInteractionPropertyID = new Function<int>
            (
            "fn_GetInteractionPropertyID",
            false,
            "int",
            Parameters("@label nvarchar(32)"),
            @"BEGIN
                    DECLARE @Result INT 
                    SELECT 
                    @Result = ID 
                    FROM 
                    InteractionsPropertyDefinitions 
                    WHERE 
                    Name = @label 
                    RETURN @Result
                    END"
            );

        public static Function<int, string> fn_GetInteractionPropertyValue = new Function<int, string>
            (
            "fn_GetInteractionPropertyValue",
            false,
            "nvarchar(450)",
            Parameters(
                                "@interactionID int",
                                "@Label nvarchar(128)"
                            ),
            @"BEGIN
                      DECLARE @rootID INT;
                      DECLARE @rootValue VARCHAR(900);
                      DECLARE @childValue VARCHAR(900);
                      DECLARE @Result VARCHAR(900);

                      IF (
                          (
                            SELECT type
                            FROM Interactions
                            WHERE ID = @interactionID
                            ) IN (
                            [dbo].[fn_GetTypeID]('Find Answer'),
                            [dbo].[fn_GetTypeID]('Unsent Response')
                            )
                          )
                        RETURN @Result

                      IF (
                          (
                            SELECT type
                            FROM Interactions
                            WHERE ID = @interactionID
                            ) IN (
                            [dbo].[fn_GetTypeID]('Ask a Question'),
                            [dbo].[fn_GetTypeID]('Customer Email'),
                            [dbo].[fn_GetTypeID]('Private Email'),
                            [dbo].[fn_GetTypeID]('Ticket')
                            )
                          )
                        AND (
                          (
                            SELECT ThreadRoot.type
                            FROM Interactions AS I
                            INNER JOIN Interactions AS ThreadRoot ON I.threadRootID = ThreadRoot.ID
                            WHERE I.ID = @interactionID
                            ) IN (
                            [dbo].[fn_GetTypeID]('Ask a Question'),
                            [dbo].[fn_GetTypeID]('Customer Email'),
                            [dbo].[fn_GetTypeID]('Private Email'),
                            [dbo].[fn_GetTypeID]('Ticket')
                            )
                          )
                      BEGIN
                        SET @rootID = (
                            SELECT threadRootID
                            FROM Interactions
                            WHERE ID = @interactionID
                            )

                        SELECT @rootValue = IP.propertyValue
                        FROM InteractionsProperties AS IP
                        INNER JOIN InteractionSPropertyDefinitions AS IPD ON IP.propertyID = IPD.ID
                        WHERE IP.interactionID = @rootID
                          AND IPD.NAME = @Label
                          AND IP.valueIndex = 0
                      END

                      SELECT @childValue = IP.propertyValue
                      FROM InteractionsProperties AS IP
                      INNER JOIN InteractionSPropertyDefinitions AS IPD ON IP.propertyID = IPD.ID
                      WHERE IP.interactionID = @interactionID
                        AND IPD.NAME = @Label
                        AND IP.valueIndex = 0

                      SELECT @Result = COALESCE(@childValue, @rootValue);

                      RETURN @Result
                    END"
            );

        /// <summary>
        /// Takes the subject from InteractionsEmails and falls back to InteractionsCompositions
        /// only when that is NULL, whether because no email row exists or because its subject is
        /// null. If neither source has a subject, the result is NULL.
        /// </summary>
        public static Function<int> fn_GetInteractionSubject = new Function<int>
            (
            "fn_GetInteractionSubject",
            false,
            "VARCHAR(256)",
            Parameters("@InteractionID int"),
            @"BEGIN
                    DECLARE @Result VARCHAR(256); 
                    SELECT 
                    @Result = Subject 
                    FROM 
                    InteractionsEmails 
                    WHERE 
                    interactionID = @InteractionID 

                    IF @Result is NULL 
                    BEGIN 
                    Select @Result = Subject 
                    FROM 
                    InteractionsCompositions 
                    WHERE 
                    interactionID = @InteractionID 
                    END 

                    RETURN @Result
                    END"
            );

        /// <summary>
        /// <p>Type ID (InteractionTypes) of an interaction, compared with fn_GetTypeID by
        /// fn_GetInteractionBody.</p>
        /// </summary>
        public static Function<int> fn_GetInteractionType = new Function<int>
            (
            "fn_GetInteractionType",
            false,
            "int",
            Parameters("@interactionID int"),
            @"BEGIN
                    DECLARE @ReturnVal INT
                    SELECT @ReturnVal = type FROM Interactions WHERE ID = @interactionID
                    RETURN @ReturnVal
                    END"
            );

        public static Function<int> fn_GetParentStatusID = new Function<int>
            (
            "fn_GetParentStatusID",
            false,
            "int",
            Parameters("@originalID int"),
            @"BEGIN
                    DECLARE @ReturnVal INT 
                    SELECT @ReturnVal = statusID from Interactions where ID = @originalID 
                    RETURN @ReturnVal
                    END"
            );

        public static Function<int, System.DateTime, System.DateTime> fn_GetRandomResponseByAgent = new Function<int, System.DateTime, System.DateTime>
            (
            "fn_GetRandomResponseByAgent",
            false,
            "int",
            Parameters(new []{"@AgentID int","@StartDate datetime","@EndDate datetime"}),
            "BEGIN\r\n\t                    DECLARE @Result int;\r\n\t                    DECLARE @RandomID int;\r\n\t                    SELECT Top(1) @Result = ID, @RandomID = (select 1 from vw_getNewRandomID)\r\n\t\t                    FROM\r\n\t\t                    Interactions AS I\r\n\t                    WHERE\r\n\t\t                    ((I.type = 20 AND I.statusID = dbo.fn_GetStatusID('PublicNote')) OR (I.type IN (3,17) AND I.statusID IN (dbo.fn_GetStatusID('SentWaitingReply'),dbo.fn_GetStatusID('Sent')))) AND\r\n                            I.resolvedByContactID = @AgentID AND\r\n\t\t                    (I.resolvedTime between @StartDate AND dbo.fn_SSRSEndDate(@EndDate))\r\n\t\t                    order by (select new_id from vw_getNewRandomID)\r\n                    RETURN @Result\r\n                    END"
            );

        public static Function<int, string, string> fn_GetSpecificContactPropertyValue = new Function<int, string, string>
            (
            "fn_GetSpecificContactPropertyValue",
            false,
            "nvarchar(450)",
            Parameters(
                                "@ContactID int",
                                "@Detail nvarchar(128)",
                                "@Label nvarchar(128)"
                            ),
            @"BEGIN
                    DECLARE @Result VARCHAR(900);
                    SELECT
                    @Result = CP.propertyValue
                    FROM
                    ContactsProperties as CP,
                    ContactPropertyDefinitions as CPD
                    WHERE
                    CP.contactID = @ContactID
                    and CP.propertyID = CPD.ID
                    and CPD.name = @Label
                    and CP.valueDescription = @Detail
                    IF @Result IS NULL
                    SELECT @Result = ''
                    RETURN @Result
                    END"
            );

        /// <summary>
        /// <p>ID of the interaction status with the given name, as fn_GetTypeID does for types.</p>
        /// </summary>
        public static Function<string> fn_GetStatusID = new Function<string>
            (
            "fn_GetStatusID",
            false,
            "int",
            Parameters("@label nvarchar(32)"),
            @"BEGIN
                    DECLARE @ReturnVal INT
                    SELECT @ReturnVal = ID FROM Status WHERE name = @label
                    RETURN @ReturnVal
                    END"
            );

        public static Function<int> fn_GetThreadAgeWorkHours = new Function<int>
            (
            "fn_GetThreadAgeWorkHours",
            false,
            "int",
            Parameters(new []{"@interaction INT","@Open TIME","@Close TIME","@ExcludeWeekendHours BIT","@Holiday1 DATE = '1900-01-01'","@Holiday2 DATE = '1900-01-01'","@Holiday3 DATE = '1900-01-01'","@Holiday4 DATE = '1900-01-01'","@Holiday5 DATE = '1900-01-01'","@Holiday6 DATE = '1900-01-01'"}),
            "BEGIN\r\n\t                    DECLARE @StartTime DATETIME\r\n\t                    DECLARE @TheDay DATETIME\r\n\t                    DECLARE @EndTime DATETIME\r\n\t                    DECLARE @WorkDay INT\r\n\t                    DECLARE @Result INT\r\n\t                    DECLARE @WeekDay INT\r\n\t                    DECLARE @StartDatePart DATE\r\n\t                    DECLARE @StartTimePart TIME\r\n\t                    DECLARE @EndDatePart DATE\r\n\t                    DECLARE @EndTimePart TIME\r\n\r\n\t                    SELECT @StartTime = TIMESTAMP\r\n\t                    FROM Interactions\r\n\t                    WHERE ID = @interaction\r\n\r\n\t                    SELECT TOP 1 @EndTime = TIMESTAMP\r\n\t                    FROM InteractionsStatusAudit\r\n\t                    WHERE StatusID IN (\r\n\t\t\t                    3\r\n\t\t\t                    ,4\r\n\t\t\t                    )\r\n\t\t                    AND interactionID = @interaction\r\n\t                    ORDER BY TIMESTAMP DESC\r\n\r\n\t                    SET @WorkDay = DATEDIFF(second, @Open, @Close)\r\n\t                    SET @StartDatePart = CAST(@StartTime AS DATE)\r\n\t                    SET @StartTimePart = CAST(@StartTime AS TIME)\r\n\t                    SET @EndDatePart = CAST(@EndTime AS DATE)\r\n\t                    SET @EndTimePart = CAST(@EndTime AS TIME)\r\n\r\n\t                    --If an interaction arrives after close time and midnight, timeshift arrival time to tomorrow's opening time\r\n\t                    IF @StartTimePart > @Close\r\n\t\t                    AND @StartTimePart <= '23:59:59'\r\n\t                    BEGIN\r\n\t\t                    SET @StartTimePart = @Open\r\n\t\t                    SET @StartDatePart = CAST(DateAdd(d, 1, @StartDatePart) AS DATE)\r\n\t                    END\r\n\r\n\t                    --If an interaction arrives before open time, timeshift arrival time to today's opening time\r\n\t                    IF @StartTimePart >= '00:00:00'\r\n\t\t                    AND @StartTimePart < @Open\r\n\t                    BEGIN\r\n\t\t                    SET @StartTimePart = @Open\r\n\t                    END\r\n\r\n\t                    --If an interaction is resolved after close time and midnight, timeshift resolve time to today's closing time\r\n\t                    IF @EndTimePart > @Close\r\n\t\t                    AND @EndTimePart <= '23:59:59'\r\n\t                    BEGIN\r\n\t\t                    SET @EndTimePart = @Close\r\n\t                    END\r\n\r\n\t                    --If an interaction is resolved before open time, timeshift resolve time to yesterday's closing time\r\n\t                    IF @EndTimePart >= '00:00:00'\r\n\t\t                    AND @EndTimePart < @Open\r\n\t                    BEGIN\r\n\t\t                    SET @EndTimePart = @Close\r\n\t\t                    SET @EndDatePart = CAST(DateAdd(d, - 1, @EndDatePart) AS DATE)\r\n\t                    END\r\n\r\n\t                    --If an interaction arrives on saturday or sunday, timeshift the arrival time to following monday's opening time\r\n\t                    IF ((DATEPART(dw, @StartDatePart) + @@DATEFIRST) % 7) IN (\r\n\t\t\t                    0\r\n\t\t\t                    ,1\r\n\t\t\t                    )\r\n\t\t                    AND (@ExcludeWeekendHours = 1)\r\n\t                    BEGIN\r\n\t\t                    SET @StartDatePart = CAST(DateAdd(d, 2 - ((DATEPART(dw, @StartDatePart) + @@DATEFIRST) % 7), @StartDatePart) AS DATE)\r\n\t\t                    SET @StartTimePart = @Open\r\n\t                    END\r\n\r\n\t                    --If an interaction is resolved on saturday or sunday, timeshift the resolved time to the following monday's opening time\r\n\t                    IF ((DATEPART(dw, @EndDatePart) + @@DATEFIRST) % 7) IN (\r\n\t\t\t                    0\r\n\t\t\t                    ,1\r\n\t\t\t                    )\r\n\t\t                    AND (@ExcludeWeekendHours = 1)\r\n\t                    BEGIN\r\n\t\t                    SET @EndDatePart = CAST(DateAdd(d, 2 - ((DATEPART(dw, @EndDatePart) + @@DATEFIRST) % 7), @EndDatePart) AS DATE)\r\n\t\t                    SET @EndTimePart = @Open\r\n\t                    END\r\n\r\n\t                    --If an interaction arrives on a specified holiday, timeshift the arrival to the next non-holiday's opening time\r\n\t                    WHILE @StartDatePart IN (\r\n\t\t\t                    @Holiday1\r\n\t\t\t                    ,@Holiday2\r\n\t\t\t                    ,@Holiday3\r\n\t\t\t                    ,@Holiday4\r\n\t\t\t                    ,@Holiday5\r\n\t\t\t                    ,@Holiday6\r\n\t\t\t                    )\r\n\t                    BEGIN\r\n\t\t                    SET @StartDatePart = DateAdd(d, 1, @StartDatePart)\r\n\t\t                    SET @StartTimePart = @Open\r\n\t                    END\r\n\r\n\t                    --If an interaction is resolved on a specified holiday, timeshift the resolved time to the next non-holiday's opening time\r\n\t                    WHILE @EndDatePart IN (\r\n\t\t\t                    @Holiday1\r\n\t\t\t                    ,@Holiday2\r\n\t\t\t                    ,@Holiday3\r\n\t\t\t                    ,@Holiday4\r\n\t\t\t                    ,@Holiday5\r\n\t\t\t                    ,@Holiday6\r\n\t\t\t                    )\r\n\t                    BEGIN\r\n\t\t                    SET @EndDatePart = DateAdd(d, 1, @EndDatePart)\r\n\t\t                    SET @EndTimePart = @Open\r\n\t                    END\r\n\r\n\t                    SET @Result = 0\r\n\r\n\t                    --Add a full day of wait time to running total for every full day that it is waiting resolution\r\n\t                    WHILE @StartDatePart <= @EndDatePart\r\n\t                    BEGIN\r\n\t\t                    IF @ExcludeWeekendHours = 1\r\n\t\t                    BEGIN\r\n\t\t\t                    IF ((DATEPART(dw, @StartDatePart) + @@DATEFIRST) % 7) NOT IN (\r\n\t\t\t\t\t                    0\r\n\t\t\t\t\t                    ,1\r\n\t\t\t\t\t                    ) AND @StartDatePart NOT IN (\r\n\t\t\t\t                    @Holiday1\r\n\t\t\t\t                    ,@Holiday2\r\n\t\t\t\t                    ,@Holiday3\r\n\t\t\t\t                    ,@Holiday4\r\n\t\t\t\t                    ,@Holiday5\r\n\t\t\t\t                    ,@Holiday6\r\n\t\t\t\t                    )\r\n\t\t\t                    BEGIN\r\n\t\t\t\t                    SET @Result = @Result + @WorkDay\r\n\t\t\t                    END\r\n\t\t                    END\r\n                            ELSE --If not excluding weekend hours\r\n                            BEGIN\r\n                                IF @StartDatePart NOT IN (\r\n                                        @Holiday1\r\n                                        ,@Holiday2\r\n                                        ,@Holiday3\r\n                                        ,@Holiday4\r\n                                        ,@Holiday5\r\n                                        ,@Holiday6\r\n                                        )\r\n                                BEGIN\r\n                                    SET @Result = @Result + @WorkDay\r\n                                END\r\n                            END\r\n\t\t                    SET @StartDatePart = CAST(DateAdd(d, 1, @StartDatePart) AS DATE)\r\n\t                    END\r\n\r\n\t                    SET @Result = @Result - DATEDIFF(second, @EndTimePart, @Close)\r\n\t                    SET @Result = @Result - DATEDIFF(second, @Open, @StartTimePart)\r\n\r\n\t                    RETURN @Result\r\n                    END"
            );

        /// <summary>
        /// Lists a segment's non-deleted topics as an indented tree. The recursive CTE starts at
        /// topics with no parent and adds children at OrgLevel + 1; a deleted topic hides its whole
        /// subtree. Each child's SortKey appends its lowercase name padded to 30 bytes to its
        /// parent's key, so sorting puts children under their parent and siblings in name order.
        /// Each level indents by six spaces. TOP 2147483647 is there because an inline function
        /// cannot have ORDER BY without TOP.
        /// </summary>
        public static Function<int> fn_GetTopicTree = new Function<int>
            (
            "fn_GetTopicTree",
            false,
            "TABLE",
            Parameters(new []{"@SegmentID int"}),
            "RETURN \r\n                    (\r\n\t                    WITH TopicList (ParentID, ID, TopicName, OrgLevel, SortKey) AS (\r\n\t                    SELECT\r\n\t\t                    a.parentID, a.ID, a.Name, 0, cast(LOWER(a.Name) AS VARBINARY(900))\r\n\t                    FROM\r\n\t\t                    Topics AS a\r\n\t                    WHERE\r\n\t\t                    a.parentID is NULL and a.SegmentID = @SegmentID and a.isDeleted = 0\r\n                    UNION ALL\r\n\t                    SELECT\r\n\t\t                    a.parentID, a.ID, a.Name, b.OrgLevel+1, CAST(b.SortKey + CAST(LOWER(a.Name) AS BINARY(30)) AS VARBINARY(900))\r\n\t                    FROM\r\n\t\t                    Topics AS a\r\n\t                    INNER JOIN\r\n\t\t                    TopicList b\r\n\t                    ON\r\n\t\t                    a.parentID = b.ID\r\n                        WHERE\r\n                            a.isDeleted = 0\r\n\r\n                    )\r\n                    SELECT TOP 2147483647\r\n\t                    ID, SPACE(OrgLevel * 6) + TopicName AS Topic\r\n                    FROM\r\n\t                    TopicList\r\n                    ORDER BY\r\n\t                    SortKey\r\n                    )"
            );

        /// <summary>
        /// Maps an interaction type name to its InteractionTypes ID, or NULL if unknown.
        /// fn_GetInteractionBody and fn_GetInteractionPropertyValue use it to compare types by
        /// name.
        /// </summary>
        public static Function<string> fn_GetTypeID = new Function<string>
            (
            "fn_GetTypeID",
            false,
            "int",
            Parameters(new []{"@label nvarchar(32)"}),
            "BEGIN\r\n                    DECLARE @ReturnVal INT\r\n\t                    SELECT @ReturnVal = ID from InteractionTypes where Name = @label\r\n\t                    RETURN @ReturnVal\r\n                    END"
            );

        /// <summary>
        /// Starts from the topic's default service level and falls back to the default of the
        /// topic's segment. Three matches against ServiceLevels rows can then lower it: the
        /// customer contact's property values, the interaction's own property values and the
        /// thread's case property values. Each takes its smallest minutes. The result is the lowest
        /// value found, or 0 when nothing matches. A topic default of 240 with one matching contact
        /// rule of 60 gives 60.
        /// </summary>
        public static Function<int> fn_InteractionServiceLevelMinutes = new Function<int>
            (
            "fn_InteractionServiceLevelMinutes",
            true,
            "int",
            Parameters("@ID int"),
            @"BEGIN
                    declare @result int
	                select @result = s.[minutes] from ServiceLevels s, Interactions i, Topics t where i.ID = @ID and i.topicID = t.ID and t.defaultServiceLevelID = s.ID
	                if @result is null
	                begin
		                select @result = s.[minutes] from ServiceLevels s, Interactions i, Topics t, Segments g where i.ID = @ID and i.topicID = t.ID and t.segmentID = g.ID and g.defaultServiceLevelID = s.ID	
	                end
	                declare @contact int
	                select top 1 @contact = s.[minutes] from ServiceLevels s, Interactions i, ContactsProperties p, ContactPropertyDefinitions d where i.ID = @ID and i.customerContactID = p.contactID and p.propertyID = d.ID and s.contactPropertyID = d.ID and s.contactPropertyValue = p.propertyValue order by s.[minutes] asc
	                if @contact is not null and (@result is null or @contact < @result)
	                begin
		                set @result = @contact
	                end
	                declare @interaction int
	                select top 1 @interaction = s.[minutes] from ServiceLevels s, InteractionsProperties p, InteractionsPropertyDefinitions d where p.interactionID = @ID and p.propertyID = s.interactionPropertyID and p.propertyValue = s.interactionPropertyValue order by s.[minutes] asc
	                if @interaction is not null and (@result is null or @interaction < @result)
	                begin
		                set @result = @interaction
	                end
	                declare @caseproperty int
	                select top 1 @caseproperty = s.[minutes] from ServiceLevels s, Interactions i, InteractionsCasesProperties p, InteractionsPropertyDefinitions d where @ID = i.ID and i.threadRootID = p.threadID and p.propertyID = s.interactionPropertyID and p.propertyValue = s.interactionPropertyValue order by s.[minutes] asc
	                if @caseproperty is not null and (@result is null or @caseproperty < @result)
	                begin
		                set @result = @caseproperty
	                end
	                if @result is null
	                begin
		                set @result = 0
	                end
	                return @result
                    END"
            );

        /// <summary>
        /// <p>End of a report's date range: a report passes the last day as a date (midnight), so
        /// the range runs to the last moment of that day, 23:59:59.997.</p>
        /// </summary>
        public static Function<System.DateTime> fn_SSRSEndDate = new Function<System.DateTime>
            (
            "fn_SSRSEndDate",
            false,
            "datetime",
            Parameters("@EndDate datetime"),
            @"BEGIN
                    RETURN DATEADD(ms, -3, DATEADD(day, DATEDIFF(day, 0, @EndDate) + 1, 0))
                    END"
            );

        public static Function<string, char, bool> fn_SSRSStringToTable = new Function<string, char, bool>
            (
            "fn_SSRSStringToTable",
            false,
            "@Table TABLE ( [Val] VARCHAR(4000) )",
            Parameters(new []{"@String VARCHAR(max)","@Delimeter char(1)","@TrimSpace bit"}),
            "BEGIN\r\n                        DECLARE @Val    VARCHAR(4000)\r\n                        WHILE LEN(@String) > 0\r\n                        BEGIN\r\n                            SET @Val    = LEFT(@String,\r\n                                 ISNULL(NULLIF(CHARINDEX(@Delimeter, @String) - 1, -1),\r\n                                 LEN(@String)))\r\n                            SET @String = SUBSTRING(@String,\r\n                                 ISNULL(NULLIF(CHARINDEX(@Delimeter, @String), 0),\r\n                                 LEN(@String)) + 1, LEN(@String))\r\n                      IF @TrimSpace = 1 Set @Val = LTRIM(RTRIM(@Val))\r\n                        INSERT INTO @Table ( [Val] )\r\n                            VALUES ( @Val )\r\n                        END\r\n                        RETURN\r\n                    END"
            );

        /// <summary>
        /// Walks up the responseToID chain and returns the highest ancestor whose customerContactID
        /// equals the starting interaction's. Ancestors with other owners are passed over without
        /// stopping the walk, which ends at a row with no parent or one pointing to itself. For
        /// chain 10→7→4 with owners A, B, A, the result is 4; if 4 were owned by B, it would be 10.
        /// A null owner never matches, so the start ID comes back.
        /// </summary>
        public static Function<int> fn_ThreadRootForOwner = new Function<int>
            (
            "fn_ThreadRootForOwner",
            false,
            "int",
            Parameters("@ID int"),
            @"BEGIN
                    DECLARE @resultID int
                    DECLARE @owner int
                    DECLARE @parentID int
                    DECLARE @parentOwner int
                    SELECT @resultID = @ID
                    SELECT @owner = customerContactID FROM Interactions WHERE ID = @ID
                    SELECT @parentID = responseToID FROM Interactions WHERE ID = @ID
                    WHILE @parentID <> @ID AND @parentID IS NOT NULL
                    BEGIN
                        SELECT @parentOwner = customerContactID FROM Interactions WHERE ID = @parentID
                        IF @parentOwner = @owner
                            SELECT @resultID = @parentID
                        SELECT @ID = @parentID
                        SELECT @parentID = responseToID FROM Interactions WHERE ID = @ID
                    END
                    RETURN @resultID
                    END"
            );
    }
}
