namespace SolriVan.iService.UpdateApp.Tenant
{
  using System;
  using Sample.GUI;
  using SolriVan.Shared;
  using SolriVan.Shared.Database.Functions;
  using SolriVan.Shared.Database.Procedures;
  using SolriVan.Shared.iService.Objects.AccessRights;
  using SolriVan.Shared.iService.Database.Objects;
  using SolriVan.iService.UpdateApp.Actions;
  using static SolriVan.Shared.Database.Build.Tables;
  using static SolriVan.iService.UpdateApp.Actions.Indexes;
  using static SolriVan.iService.UpdateApp.Actions.TableColumn;

  /// <summary>
  /// Provides the tenant database updates from version 29 to version 30.
  /// </summary>
  public class Version29 : VersionUtil
  {
    /// <summary>
    /// These fields are passed by ref to each Context constructor, one per update step. They start
    /// out null.
    /// </summary>
    private static string nameReportsProcedures;
    private static string nameLoginTypes;
    private static string nameScopeIdentity;
    private static string nameRawMessageReprocessing;
    private static string nameChatAgentCount;
    private static string nameOpenID;
    private static string nameContactSummary;
    private static string nameAttachmentNameSearch;
    private static string nameInteractionsTags;
    private static string nameRawMessageCompression;
    private static string nameInteractionCases;
    private static string namePropertyTypes;
    private static string nameIndexOptimization;
    private static string nameFilesTextCleanup;
    private static string nameFormDelete;
    private static string nameAdminActions;
    private static string nameDoUpdates;


    /// <summary>
    /// Applies the report function and procedure updates
    /// </summary>
    /// <param name="action">Determines what type of update will be performed</param>
    /// <param name="updateCurrentIndex">Current update task number</param>
    /// <param name="haveUpdates">Determines if updated were applied by caller method</param>
    /// <param name="listBox">The GUI list-box to display update progress within</param>
    /// <param name="ierror">The error handler</param>
    /// <param name="caller">The calling context</param>
    /// <returns>true if the updates completed without error</returns>
    private static bool ReportsProcedures(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, Sample.GUI.IListBox listBox, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller)
    {
      // Each step builds its own Context from the caller's, keyed by its static name field. Errors
      // are then reported under that step.
      var context = new SolriVan.Shared.Context(caller, ref nameReportsProcedures);
      try
      {
        // Do updates to functions
        if(!Functions.DoUpdateStoredFunctions("Reports", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
          new Function<int, int>("fn_GetCasePropertyValue", false, "nvarchar(128)", Parameters("@interactionID int", "@propertyID int"),
             @"BEGIN
                      DECLARE @Result VARCHAR(256);
			  
                      SELECT @Result = propertyValue 
					  FROM InteractionsCasesProperties as ICP
					  INNER JOIN Interactions as I on I.threadRootID = ICP.threadID
					  WHERE ICP.propertyID = @propertyID and
					        I.ID = @interactionID  

                      RETURN @Result
                    END"),
          new Function<int, string>("fn_GetInteractionPropertyValue", false, "nvarchar(128)", Parameters("@interactionID int", "@Label nvarchar(128)"),
             @"BEGIN
                      DECLARE @rootID INT;
                      DECLARE @rootValue VARCHAR(256);
                      DECLARE @childValue VARCHAR(256);
                      DECLARE @Result VARCHAR(256);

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
                    END"),
          new Function<int, string>("fn_GetInteractionAssignedTime", false, "datetime", Parameters("@interactionID int, @assignment varchar(5)"),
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
                    END"),
          new Function<int>("fn_GetInteractionBody", false, "VARCHAR(max)", Parameters("@interactionID int"),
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
                    END"))) return false;

        // Do updates to procedures
        if(!Procedures.DoUpdateStoredProcedures("Reports", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,

         new Procedure<string, string, DateTime, DateTime, int, bool>("sp_isa_ssrs_RandomAudit", false, Parameters("@AgentList VARCHAR(MAX)", "@TopicList VARCHAR(MAX)", "@StartDate DATETIME", "@EndDate DATETIME", "@SampleSize INT", "@ResponseLimit BIT"),
            @"BEGIN
                        DECLARE @AgentID INT;
                        DECLARE @Result TABLE( Agent     VARCHAR(128),
                                               Segment   VARCHAR(128),
                                               Topic     VARCHAR(128),
                                               StartTime DATETIME,
                                               EndTime   DATETIME,
                                               Response  NVARCHAR(MAX));
                        DECLARE @AgentTable TABLE( rownum INT,
                                                   Agent  VARCHAR(128));
                        INSERT INTO @AgentTable --Make an agent temp table from the string array passed from ssrs
                                               ( Agent,
                                                 rownum
                                               )
                               SELECT *,
                                      ROW_NUMBER() OVER(ORDER BY Val)
                                 FROM dbo.fn_SSRSStringToTable( @AgentList,',',1 );

                        DECLARE @TopicTable TABLE( rownum INT,
                                                   topicID  INT);
                        INSERT INTO @TopicTable --Make an topic temp table from the string array passed from ssrs
                                               ( topicID,
                                                 rownum
                                               )
                               SELECT *,
                                      ROW_NUMBER() OVER(ORDER BY Val)
                                 FROM dbo.fn_SSRSStringToTable( @TopicList,',',1 );


                        DECLARE @AgentCount INT = ( SELECT COUNT(1)
                                                      FROM @AgentTable );
                        WHILE @AgentCount <> 0  --Loop over list of selected agents and build the list of samples
                    BEGIN
                        SET @AgentID = ( SELECT Agent
                                           FROM @AgentTable
                                           WHERE rownum = @AgentCount );
                        INSERT INTO @Result
                                           ( Agent,
                                             Segment,
                                             Topic,
                                             StartTime,
                                             EndTime,
                                             Response
                                           )
                               SELECT TOP ( @SampleSize ) dbo.fn_ContactLabel( @agentID ) AS Agent,
                                                          dbo.fn_SegmentLabel( T.segmentID ) AS Segment,
                                                          dbo.fn_TopicLabel( I.topicID ) AS Topic,
                                                          ( 
                                                            SELECT I2.timestamp       --Thread root's creation timestamp
                                                              FROM Interactions AS I2
                                                              WHERE I2.ID = I.threadRootID ) AS StartTime,
                                                          I.resolvedTime AS EndTime,      --Agent's response timestamp
                                                          Response = CASE             --Trim output if selected
                                                                     WHEN 
                                                                       DATALENGTH(
                                                                         COALESCE(
                                                                           (SELECT IB.data FROM InteractionsBodies AS IB WHERE IB.interactionID = I.ID AND IB.type = 'plain'),  -- Body retrieval method for versions 7.8.087 and up
                                                                           (SELECT F.data FROM Interactions AS I2 LEFT JOIN InteractionsCompositions AS IC ON IC.interactionID = I.ID LEFT JOIN FilesText as F ON F.ID = IC.BodyFileID WHERE I2.ID = I.ID) -- Body retrieval method for versions before 7.8.087
                                                                         )
                                                                       ) >= 2048
                                                                       AND @ResponseLimit = 1 
                                                                     THEN 
                                                                       CAST(
                                                                         COALESCE(
                                                                           (SELECT IB.data FROM InteractionsBodies AS IB WHERE IB.interactionID = I.ID AND IB.type = 'plain'),  -- Body retrieval method for versions 7.8.087 and up
                                                                           (SELECT F.data FROM Interactions AS I2 LEFT JOIN InteractionsCompositions AS IC ON IC.interactionID = I.ID LEFT JOIN FilesText as F ON F.ID = IC.BodyFileID WHERE I2.ID = I.ID) -- Body retrieval method for versions before 7.8.087
                                                                         ) AS NVARCHAR(1024)
                                                                       ) + N'---TRIMMED FOR REPORT OUTPUT---'
                                                                     ELSE 
                                                                       COALESCE(
                                                                         (SELECT IB.data FROM InteractionsBodies AS IB WHERE IB.interactionID = I.ID AND IB.type = 'plain'),  -- Body retrieval method for versions 7.8.087 and up
                                                                         (SELECT F.data FROM Interactions AS I2 LEFT JOIN InteractionsCompositions AS IC ON IC.interactionID = I.ID LEFT JOIN FilesText as F ON F.ID = IC.BodyFileID WHERE I2.ID = I.ID) -- Body retrieval method for versions before 7.8.087
                                                                       )
                                                                     END
                                 FROM Interactions AS I
                                      INNER JOIN Topics AS T ON I.topicID = T.ID
                                      INNER JOIN @TopicTable AS TT ON T.ID = TT.topicID --Limit by selected topics
                                 WHERE
                                      ( I.type = 20
                                    AND I.statusID = dbo.fn_GetStatusID( 'PublicNote' )
                                     OR I.type IN( 3,17 )
                                    AND I.statusID IN( dbo.fn_GetStatusID( 'SentWaitingReply' ),dbo.fn_GetStatusID( 'Sent' ))
                                      )
                                  AND I.resolvedByContactID = @agentID
                                  AND I.resolvedTime BETWEEN @StartDate AND dbo.fn_SSRSEndDate( @EndDate )
                                 ORDER BY NEWID();      --Get a random sampling
                               SET @AgentCount = @AgentCount - 1;
                    END;
                        SELECT *
                          FROM @Result;
                    END;")))
         return false;


       // Reached only when every function and procedure group above succeeded.
       return true;
      }
      catch(Exception ex)
      {
        // An exception becomes the error handler's result, so one failing step stops DoUpdates
        // before the version is raised.
        return ierror.ExceptionError(context, ex);
      }
    }

    /// <summary>
    /// Applies the contact login type updates
    /// </summary>
    /// <param name="action">Determines what type of update will be performed</param>
    /// <param name="updateCurrentIndex">Current update task number</param>
    /// <param name="haveUpdates">Determines if updated were applied by caller method</param>
    /// <param name="listBox">The GUI list-box to display update progress within</param>
    /// <param name="ierror">The error handler</param>
    /// <param name="caller">The calling context</param>
    /// <returns>true if the updates completed without error</returns>
    private static bool LoginTypes(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, Sample.GUI.IListBox listBox, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller)
    {
      var context = new SolriVan.Shared.Context(caller, ref nameLoginTypes);
      try
      {
        // The new type column is added before isEmail and isBounced are dropped below, because its
        // fill step reads those two flags. If the order were swapped, every existing login would
        // lose its kind.
        if(!TableColumn.DoUpdateTableColumn("Login Types", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,

          new Column("ContactsLogins", "type", "[nvarchar](32)", true, null, null, delegate(Form1.UpdateItem _item, Sample.GUI.IListBox _listBox, SolriVan.Shared.IError _ierror, SolriVan.Shared.Context _context)
          {
            try
            {
                          // A row with both flags set ends up as 'Bounced', because the second
                          // UPDATE runs after the first and overwrites it. A row with neither flag
                          // keeps a NULL type.
                          const string sql = @"
UPDATE ContactsLogins SET type = 'Email' WHERE isEmail = 1
UPDATE ContactsLogins SET type = 'Bounced' WHERE isBounced = 1";
              return _context.connection.NonQueryCommand(sql, true, _ierror, _context);
            }
            catch(Exception ex)
            {
              return _ierror.ExceptionError(_context, ex);
            }
          })))
          return false;

        // The old flag columns are dropped only after the fill step above has copied their meaning
        // into type. A failure above returns early, so these columns survive for a retry.
        if(!TableColumn.DoUpdateTableColumn("Login Types", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
          new Column("ContactsLogins", "isEmail", null),
          new Column("ContactsLogins", "isBounced", null)))
          return false;

        // Do updates to procedures
        if(!Procedures.DoUpdateStoredProcedures("Login Types", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,

                    new Procedure<IntStringID>("iServiceContactsLoginsGetNames", false, Parameters("@contactID int"),
             @"SELECT name, type, bounceMessageID FROM ContactsLogins WHERE contactID = @contactID"),
                    new Procedure<IntStringID, string, string, IntStringID>("iServiceContactsLoginsAddName", true, Parameters("@contactID int", "@email varchar(128)", "@type nvarchar(32)", "@bounceMessageID int"),
             @"INSERT INTO ContactsLogins(contactID, name, type, bounceMessageID) VALUES(@contactID, @email, @type, @bounceMessageID)"),
                    new Procedure<IntStringID, string, string, IntStringID>("iServiceContactsLoginsModify", true, Parameters("@contactID int", "@name varchar(128)", "@type nvarchar(32)", "@bounceMessageID int"),
             @"UPDATE ContactsLogins SET type = @type, bounceMessageID = @bounceMessageID WHERE contactID = @contactID AND name = @name"),
                    new Procedure<string>("iServiceContactsLoginsGetFromName", false, Parameters("@name varchar(128)"),
             @"SELECT contactID, type, bounceMessageID FROM ContactsLogins WHERE name = @name"),
                    new Procedure("iService_SubContactSearchResults", false,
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

                    DROP TABLE #ResultIDs"),
                    new Procedure<string, bool>("iServiceContactsLoginsBouncedSearch", false, Parameters("@search varchar(128)", "@combineResults bit"),
             SolriVan.Shared.iService.Database.Procedures.ContactSearchProcedureBody("DISTINCT l.contactID", "ContactsLogins l, ContactsSegments cs, #access a", "l.contactID", "l.contactID = cs.contactID AND cs.segmentID = a.segmentID AND l.type = 'Bounced' AND l.name LIKE @search"))))
         return false;

        // The old bounced-specific and login data procedures are dropped only after their
        // replacements above are in place. iServiceContactsLoginsAddName and
        // iServiceContactsLoginsModify now carry the type in a parameter instead.
        if(!Procedures.DoUpdateStoredProceduresDelete("Login Types", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
          "iServiceContactsLoginsAddNameBounced",
          "iServiceContactsLoginsModifyBounced",
          "iServiceContactsLoginData"))
          return false;


       return true;
      }
      catch(Exception ex)
      {
        return ierror.ExceptionError(context, ex);
      }
    }

    /// <summary>
    /// Removes the magic columns and returns new identities through SCOPE_IDENTITY
    /// </summary>
    /// <param name="action">Determines what type of update will be performed</param>
    /// <param name="updateCurrentIndex">Current update task number</param>
    /// <param name="haveUpdates">Determines if updated were applied by caller method</param>
    /// <param name="listBox">The GUI list-box to display update progress within</param>
    /// <param name="ierror">The error handler</param>
    /// <param name="caller">The calling context</param>
    /// <returns>true if the updates completed without error</returns>
    private static bool ScopeIdentity(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, Sample.GUI.IListBox listBox, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller)
    {
      var context = new SolriVan.Shared.Context(caller, ref nameScopeIdentity);
      try
      {
        // The magic column is dropped from these tables. The Add procedures below return the new
        // key through SCOPE_IDENTITY and no longer depend on it.
        if(!TableColumn.DoUpdateTableColumn("The magic is gone", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
          new Column("AlertsConditionsUnanswered", "magic", null),
          new Column("StockResponses", "magic", null),
          new Column("Contacts", "magic", null),
          new Column("Forms", "magic", null),
          new Column("InteractionsEmailsBodiesDecoded", "magic", null),
          new Column("SmtpOut", "magic", null),
          new Column("Segments", "magic", null),
          new Column("Topics", "magic", null)))
          return false;

        // Do updates to procedures
        if(!Procedures.DoUpdateStoredProcedures("The magic is gone", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,

          new Procedure<int>("iServiceAlertsConditionsUnansweredAdd", true, Parameters("@minutes int"),
             @"INSERT INTO AlertsConditionsUnanswered(minutes) VALUES(@minutes)
                      SELECT SCOPE_IDENTITY()"),
          new Procedure<IntStringID, IntStringID, string>("iServiceStockResponsesAdd", true, Parameters("@ownerSegmentID int", "@ownerContactID int", "@name nvarchar(128)"),
             @"INSERT INTO StockResponses(ownerSegmentID, ownerContactID, name) VALUES(@ownerSegmentID, @ownerContactID, @name)
                    SELECT SCOPE_IDENTITY()"),
          new Procedure<IntStringID>("iServiceContactsAdd", true, Parameters("@typeID int"),
                    @"INSERT INTO Contacts(organizationID, typeID) VALUES(NULL, @typeID)
                    SELECT SCOPE_IDENTITY()"),
          new Procedure<string>("iServiceFormsAdd", true, Parameters("@name nvarchar(256)"),
                    @"INSERT INTO Forms(name) VALUES(@name)
                    SELECT SCOPE_IDENTITY()"),
          new Procedure<string, IntStringID, string, bool>("iServiceSegmentsAdd", true, Parameters("@name nvarchar(128)", "@parentID int", "@description nvarchar(1024)", "@isStandard bit"),
                    @"INSERT INTO Segments(name, parentSegmentID, description, isStandard) VALUES(@name, @parentID, @description, @isStandard)
                    SELECT SCOPE_IDENTITY()"),
          new Procedure<IntStringID, string, IntStringID>("iServiceTopicsAdd", true, Parameters("@segmentID int", "@name nvarchar(128)", "@parentID int"),
                    @"INSERT INTO Topics(segmentID, parentID, name) VALUES(@segmentID, @parentID, @name)
                    SELECT SCOPE_IDENTITY()")))
         return false;

       return true;
      }
      catch(Exception ex)
      {
        return ierror.ExceptionError(context, ex);
      }
    }

    /// <summary>
    /// Applies the raw message reprocessing updates
    /// </summary>
    /// <param name="action">Determines what type of update will be performed</param>
    /// <param name="updateCurrentIndex">Current update task number</param>
    /// <param name="haveUpdates">Determines if updated were applied by caller method</param>
    /// <param name="listBox">The GUI list-box to display update progress within</param>
    /// <param name="ierror">The error handler</param>
    /// <param name="caller">The calling context</param>
    /// <returns>true if the updates completed without error</returns>
    private static bool RawMessageReprocessing(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, Sample.GUI.IListBox listBox, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller)
    {
      var context = new SolriVan.Shared.Context(caller, ref nameRawMessageReprocessing);
      try
      {
        // timeProcessed set with processed still 0 marks a message that was taken but not
        // finished. iServiceRawMessagesGetIDs returns such rows again once timeProcessed is older
        // than the cutoff.
        if(!TableColumn.DoUpdateTableColumn("Raw message reprocessing", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
          new Column("RawMessages", "timeInsert", "[datetime2]", true, null, null, null),
          new Column("RawMessages", "timeProcessed", "[datetime2]", true, null, null, null)))
          return false;

        // Do updates to procedures
        if(!Procedures.DoUpdateStoredProcedures("Raw message reprocessing", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,

          new Procedure<DateTime>("iServiceRawMessagesGetIDs", false, Parameters("@timeCutoff datetime2"),
                    @"SELECT ID FROM RawMessages WHERE removed = 0 OR (processed = 0 AND timeProcessed IS NOT NULL AND timeProcessed < @timeCutoff) ORDER BY ID DESC"),  
          new Procedure<IntStringID, IntStringID, DateTime>("iServiceRawMessagesInsert", true, Parameters("@textFileID int", "@mailboxID int", "@timeInsert datetime2"),
                    @"INSERT INTO RawMessages(textFileID, mailboxID, timeInsert) VALUES(@textFileID, @mailboxID, @timeInsert)
                    SELECT SCOPE_IDENTITY()"), 
          new Procedure<IntStringID, string>("iServiceRawMessagesDataError", true, Parameters("@ID int", "@message nvarchar(128)"),
                    @"UPDATE RawMessages SET dataErrorMessage = @message, timeProcessed = NULL WHERE ID = @ID")))
         return false;

        // The forward segment procedure is applied as its own group, so it gets its own label in
        // the progress list.
        if(!Procedures.DoUpdateStoredProcedures("Raw message foward segment", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
          
            new Procedure<IntStringID, IntStringID>("iServiceRawMessagesForwardSegment", true, Parameters("@ID int", "@mailboxID int"),
                    @"UPDATE RawMessages SET mailboxID = @mailboxID WHERE ID = @ID")))
                    return false;          

       return true;
      }
      catch(Exception ex)
      {
        return ierror.ExceptionError(context, ex);
      }
    }

    /// <summary>
    /// Applies the chat agent count updates
    /// </summary>
    /// <param name="action">Determines what type of update will be performed</param>
    /// <param name="updateCurrentIndex">Current update task number</param>
    /// <param name="haveUpdates">Determines if updated were applied by caller method</param>
    /// <param name="listBox">The GUI list-box to display update progress within</param>
    /// <param name="ierror">The error handler</param>
    /// <param name="caller">The calling context</param>
    /// <returns>true if the updates completed without error</returns>
    private static bool ChatAgentCount(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, Sample.GUI.IListBox listBox, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller)
    {
      var context = new SolriVan.Shared.Context(caller, ref nameChatAgentCount);
      try
      {
        // The index on Contacts.typeID serves iServiceContactTypesMemberCount, which groups
        // contacts by type. A type with no contacts does not appear in its result.
        if(!Actions.Indexes.DoUpdateIndexes("Chat agent maximum", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
           new Index("Contacts", true, Columns("typeID"),
                 "NCI_Contacts_typeID", true) ))
          return false;

        // Do updates to procedures
        if(!Procedures.DoUpdateStoredProcedures("Chat agent maximum", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,

          new Procedure("iServiceContactTypesMemberCount", false, 
                   @"SELECT t.ID, COUNT(t.ID) FROM ContactTypes t, Contacts c WHERE t.ID = c.typeID GROUP BY t.ID")))
         return false;

       return true;
      }
      catch(Exception ex)
      {
        return ierror.ExceptionError(context, ex);
      }
    }

    /// <summary>
    /// Applies the Open ID updates
    /// </summary>
    /// <param name="action">Determines what type of update will be performed</param>
    /// <param name="updateCurrentIndex">Current update task number</param>
    /// <param name="haveUpdates">Determines if updated were applied by caller method</param>
    /// <param name="listBox">The GUI list-box to display update progress within</param>
    /// <param name="ierror">The error handler</param>
    /// <param name="caller">The calling context</param>
    /// <returns>true if the updates completed without error</returns>
    private static bool OpenID(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, Sample.GUI.IListBox listBox, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller)
    {
      var context = new SolriVan.Shared.Context(caller, ref nameOpenID);
      try
      {
        // The Open ID tab right is registered before the settings procedure is replaced. In that
        // procedure a NULL value deletes the setting instead of storing NULL.
        if(!AccessRight.DoUpdateAccessRight("Open ID", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
          context.tenant.accessRights.rightTabAdminOpenID))
          return false;

        // Do updates to procedures
        if(!Procedures.DoUpdateStoredProcedures("Open ID", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,

          new Procedure<string, string>("iServiceSettingsSet", true, Parameters("@name nvarchar(256)", "@value nvarchar(1024)"),
                    @"IF @value IS NULL
                        DELETE FROM Settings WHERE name = @name
                    ELSE IF (SELECT COUNT(1) FROM Settings WHERE name = @name) > 0
                        UPDATE Settings SET value = @value WHERE name = @name
                    ELSE
                        INSERT INTO Settings(name, value) VALUES(@name, @value)")))
         return false;

       return true;
      }
      catch(Exception ex)
      {
        return ierror.ExceptionError(context, ex);
      }
    }

    /// <summary>
    /// Applies the contact summary updates
    /// </summary>
    /// <param name="action">Determines what type of update will be performed</param>
    /// <param name="updateCurrentIndex">Current update task number</param>
    /// <param name="haveUpdates">Determines if updated were applied by caller method</param>
    /// <param name="listBox">The GUI list-box to display update progress within</param>
    /// <param name="ierror">The error handler</param>
    /// <param name="caller">The calling context</param>
    /// <returns>true if the updates completed without error</returns>
    private static bool ContactSummary(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, Sample.GUI.IListBox listBox, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller)
    {
      var context = new SolriVan.Shared.Context(caller, ref nameContactSummary);
      try
      {
        // Do updates to procedures
        if(!Procedures.DoUpdateStoredProcedures("Contact summary", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,

          new Procedure<string, DateTime?, DateTime?, bool>("iServiceInteractionsSearchOwnerID", false, Parameters("@search nvarchar(128)", "@timeStart datetime", "@timeEnd datetime", "@combineResults bit"),
                    SolriVan.Shared.iService.Database.Procedures.SearchProcedureBody("DISTINCT i.ID", "Interactions i, Topics t, #access a", "i.ID", "i.timeStamp", "i.topicID = t.ID AND t.segmentID = a.segmentID AND i.customerContactID LIKE @search")),
          new Procedure<IntStringID>("iServiceContactPropertyDefinitionsDelete", true, Parameters("@propertyID int"),
                    @"DELETE FROM ContactPropertyDefinitions WHERE ID = @propertyID")))
         return false;

        // These deletions follow the new procedures, so a failure before this point leaves the old
        // summary procedures usable.
        if(!Procedures.DoUpdateStoredProceduresDelete("Contact summary", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
                    "iServiceContactSummaryGet",
          "iServiceContactSummaryClear",
          "iServiceContactSummaryAdd",
          "iServiceContactSummaryGroupAdd"))
          return false;


        // The ContactSummary table is dropped only after the procedures that used it were deleted
        // just above.
        if(!TableDrop.DoUpdateTableDrop("Contact summary", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, null, "ContactSummary"))
         return false;

       return true;
      }
      catch(Exception ex)
      {
        return ierror.ExceptionError(context, ex);
      }
    }

    /// <summary>
    /// Applies the attachment name search updates
    /// </summary>
    /// <param name="action">Determines what type of update will be performed</param>
    /// <param name="updateCurrentIndex">Current update task number</param>
    /// <param name="haveUpdates">Determines if updated were applied by caller method</param>
    /// <param name="listBox">The GUI list-box to display update progress within</param>
    /// <param name="ierror">The error handler</param>
    /// <param name="caller">The calling context</param>
    /// <returns>true if the updates completed without error</returns>
    private static bool AttachmentNameSearch(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, Sample.GUI.IListBox listBox, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller)
    {
      var context = new SolriVan.Shared.Context(caller, ref nameAttachmentNameSearch);
      try
      {
        // Do updates to procedures
        if(!Procedures.DoUpdateStoredProcedures("Attachment name search", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,

          new Procedure<string, DateTime?, DateTime?, bool>("iServiceInteractionsSearchAttachmentName", false, Parameters("@search nvarchar(128)", "@timeStart datetime", "@timeEnd datetime", "@combineResults bit"),
                    SolriVan.Shared.iService.Database.Procedures.SearchProcedureBody("DISTINCT at.interactionID", "InteractionsAttachments at, Interactions i, Topics t, #access a", "i.ID", "i.timeStamp", "at.interactionID = i.ID AND i.topicID = t.ID AND t.segmentID = a.segmentID AND (at.name LIKE @search OR at.fileName LIKE @search)"))))
         return false;

       return true;
      }
      catch(Exception ex)
      {
        return ierror.ExceptionError(context, ex);
      }
    }

    /// <summary>
    /// Applies the interaction tag updates
    /// </summary>
    /// <param name="action">Determines what type of update will be performed</param>
    /// <param name="updateCurrentIndex">Current update task number</param>
    /// <param name="haveUpdates">Determines if updated were applied by caller method</param>
    /// <param name="listBox">The GUI list-box to display update progress within</param>
    /// <param name="ierror">The error handler</param>
    /// <param name="caller">The calling context</param>
    /// <returns>true if the updates completed without error</returns>
    private static bool InteractionsTags(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, Sample.GUI.IListBox listBox, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller)
    {
      var context = new SolriVan.Shared.Context(caller, ref nameInteractionsTags);
      try
      {
        // The unique constraint on interactionID and tag matches the existence check in
        // iServiceInteractionsTagsAdd. Adding the same tag twice is a no-op rather than an error.
        if(!TableAdd.DoUpdateTableAdd("Interaction tags", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
         new Table("InteractionsTags", Fields(
                                     "[interactionID] [int] NOT NULL",
                                     "[tag] [nvarchar] (128) NOT NULL"),
                                   Constraints(
                                     @"CONSTRAINT [U_InteractionsTags_interactionIDTag] UNIQUE NONCLUSTERED ([interactionID], [tag])"),
                                   ForeignKeys(
                                     new Table.ForeignKeyConstraint("FK_InteractionsTags_interactionID", "interactionID", "Interactions", "ID")),
                                   SolriVan.Shared.Database.Build.Tables.Indexes(
                                     new Table.Index(true, Columns("interactionID"),
                                     "NCI_InteractionsTags_interactionID")))
        ))
          return false;

        // Do updates to procedures
        if(!Procedures.DoUpdateStoredProcedures("Interaction search data", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,

          new Procedure<IntStringID, string>("iServiceInteractionsTagsAdd", true, Parameters("@interactionID int", "@tag nvarchar(128)"), false,
                    @"IF (SELECT COUNT (1) FROM InteractionsTags WHERE (interactionID = @interactionID AND tag = @tag)) < 1
                    BEGIN
                        INSERT INTO InteractionsTags(interactionID, tag) VALUES(@interactionID, @tag)
                    END")))
         return false;

       return true;
      }
      catch(Exception ex)
      {
        return ierror.ExceptionError(context, ex);
      }
    }

    /// <summary>
    /// Applies the raw message compression updates
    /// </summary>
    /// <param name="action">Determines what type of update will be performed</param>
    /// <param name="updateCurrentIndex">Current update task number</param>
    /// <param name="haveUpdates">Determines if updated were applied by caller method</param>
    /// <param name="listBox">The GUI list-box to display update progress within</param>
    /// <param name="ierror">The error handler</param>
    /// <param name="caller">The calling context</param>
    /// <returns>true if the updates completed without error</returns>
    private static bool RawMessageCompression(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, Sample.GUI.IListBox listBox, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller)
    {
      var context = new SolriVan.Shared.Context(caller, ref nameRawMessageCompression);
      try
      {
        // The data column is changed before dataGzip is added and before the procedures that
        // insert only dataGzip. Inserts that leave data empty depend on this change to be
        // accepted.
        if(!TableAlter.DoUpdateTableAlter("Raw message compression", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
          new TableAlter.Column("FilesRawMessages", "data", "ntext", null, true)))
          return false;

        // New raw messages store their text compressed in dataGzip. Older rows keep data, which is
        // why the read procedures below return both columns.
        if(!TableColumn.DoUpdateTableColumn("Raw message compression", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
          new Column("FilesRawMessages", "dataGzip", "varbinary(max)", true, null, null, null)))
          return false;

        // Do updates to procedures
        if(!Procedures.DoUpdateStoredProcedures("Raw message compression", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,

          new Procedure<string, byte[]>("iServiceFilesRawMessagesAdd", true, Parameters("@hash char(32)", "@dataGzip varbinary(max)"),
                    @"INSERT INTO FilesRawMessages(hash, dataGzip) VALUES(@hash, @dataGzip)
                    SELECT ID FROM FilesRawMessages WHERE hash = @hash"),
          new Procedure<IntStringID, DateTime>("iServiceRawMessagesRemoveForProcessing", true, Parameters("@ID int", "@timeProcessed datetime2"),
                    @"SELECT f.data, f.dataGzip, r.mailboxID FROM RawMessages r, FilesRawMessages f WHERE r.ID = @ID AND r.textFileID = f.ID
                    UPDATE RawMessages SET removed = 1, timeProcessed = @timeProcessed WHERE ID = @ID"),
          new Procedure<IntStringID>("iServiceRawMessagesGetText", false, Parameters("@ID int"),
                    @"SELECT f.data, f.dataGzip FROM RawMessages r, FilesRawMessages f WHERE r.ID = @ID AND r.textFileID = f.ID") ))
         return false;

        // Remove obsolete procedures
        if(!Procedures.DoUpdateStoredProceduresDelete("Raw message compression", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
          "iServiceFilesRawMessagesGet"))
         return false;

       return true;
      }
      catch(Exception ex)
      {
        return ierror.ExceptionError(context, ex);
      }
    }

    /// <summary>
    /// Applies the interaction case updates
    /// </summary>
    /// <param name="action">Determines what type of update will be performed</param>
    /// <param name="updateCurrentIndex">Current update task number</param>
    /// <param name="haveUpdates">Determines if updated were applied by caller method</param>
    /// <param name="listBox">The GUI list-box to display update progress within</param>
    /// <param name="ierror">The error handler</param>
    /// <param name="caller">The calling context</param>
    /// <returns>true if the updates completed without error</returns>
    private static bool InteractionCases(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, Sample.GUI.IListBox listBox, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller)
    {
      var context = new SolriVan.Shared.Context(caller, ref nameInteractionCases);
      try
      {
        // Purpose is added and filled before isQuestionNotAnswer and isFindAnswer are dropped
        // below, because the fill reads both flags.
        if(!TableColumn.DoUpdateTableColumn("Interaction Cases", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
          new Column("InteractionsPropertyDefinitions", "purpose", "[nvarchar](32)", true, null, null, delegate(Form1.UpdateItem _item, Sample.GUI.IListBox _listBox, SolriVan.Shared.IError _ierror, SolriVan.Shared.Context _context)
          {
            try
            {
                          // The updates run in order, so a row with isFindAnswer = 1 ends as
                          // 'FindAnswer' even though the first two statements already set it. A
                          // row whose isQuestionNotAnswer is NULL and isFindAnswer is not 1 keeps
                          // a NULL purpose.
                          const string sql = @"
UPDATE InteractionsPropertyDefinitions SET purpose = 'Question' WHERE isQuestionNotAnswer = 1
UPDATE InteractionsPropertyDefinitions SET purpose = 'Answer' WHERE isQuestionNotAnswer = 0
UPDATE InteractionsPropertyDefinitions SET purpose = 'FindAnswer' WHERE isFindAnswer = 1";
              return _context.connection.NonQueryCommand(sql, true, _ierror, _context);
            }
            catch(Exception ex)
            {
              return _ierror.ExceptionError(_context, ex);
            }
          })))
          return false;

        // The flag columns are removed only once purpose holds their values. Procedures created
        // later in this method read and write purpose and never these flags.
        if(!TableColumn.DoUpdateTableColumn("Interaction Cases", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
          new Column("InteractionsPropertyDefinitions", "isQuestionNotAnswer", null),
          new Column("InteractionsPropertyDefinitions", "isFindAnswer", null)))
          return false;

        // InteractionsCasesProperties stores properties per thread, keyed by threadID, which
        // points at an Interactions row. The functions and procedures below join it through
        // Interactions.threadRootID, so it must exist before they are created.
        if(!TableAdd.DoUpdateTableAdd("Interaction Cases", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
           new Table("InteractionsCasesProperties", Fields(
                                       "[threadID] [int] NOT NULL",
                                       "[propertyID] [int] NOT NULL",
                                       "[propertyValue] [nvarchar] (128) NULL",
                                       "[propertyDate] [datetime] NULL",
                                       "[propertyInt] [int] NULL",
                                       "[propertyNumber] [decimal](28,10) NULL",
                                       "[valueDescription] [nvarchar] (128) NULL",
                                       "[valueIndex] [int] NOT NULL"),
                                     Constraints(),
                                     ForeignKeys(
                                       new Table.ForeignKeyConstraint("FK_InteractionsCasesProperties_threadID", "threadID", "Interactions", "ID"),
                                       new Table.ForeignKeyConstraint("FK_InteractionsCasesProperties_propertyID", "propertyID", "InteractionsPropertyDefinitions", "ID")),
                                     SolriVan.Shared.Database.Build.Tables.Indexes(
                                       new Table.Index(false, Columns("threadID"),
                                       "CI_InteractionsCasesProperties_threadID"),
                                       new Table.Index(true, Columns("propertyID"),
                                       "NCI_InteractionsCasesProperties_propertyID"),
                                       new Table.Index(true, Columns("propertyValue"),
                                       "NCI_InteractionsCasesProperties_propertyValue"))),
                                  
           new Table("InteractionsCasesPropertiesAudit", Fields(
                                       "[ID] [int] IDENTITY (1, 1) NOT NULL",
                                       "[threadID] [int] NOT NULL",
                                       "[timeStamp] [datetime] NOT NULL",
                                       "[modifierContactID] [int] NULL",
                                       "[propertyID] [int] NULL",										     
		                               "[created] [bit] NOT NULL",									    
                                       "[propertyValue] [nvarchar] (128) NULL",
                                       "[propertyDate] [datetime] NULL",
                                       "[valueDescription] [nvarchar] (128) NULL",
                                       "[description] [nvarchar] (256) NULL"),
                                     Constraints(
                                       @"CONSTRAINT [PK_InteractionsCasesPropertiesAudit] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"),
                                     ForeignKeys(
		                               new Table.ForeignKeyConstraint("FK_InteractionsCasesPropertiesAudit_modifierContactID", "modifierContactID", "Contacts", "ID"),
                                       new Table.ForeignKeyConstraint("FK_InteractionsCasesPropertiesAudit_threadID", "threadID", "Interactions", "ID"),
                                       new Table.ForeignKeyConstraint("FK_InteractionsCasesPropertiesAudit_propertyID", "propertyID", "InteractionsPropertyDefinitions", "ID")),
                                     SolriVan.Shared.Database.Build.Tables.Indexes(
				                       new Table.Index(true, Columns("threadID"),
                                       "NCI_InteractionsCasesPropertiesAudit_threadID")) ) ))
          return false;

        // The service level takes the smallest minutes found across the topic or segment default
        // and the contact, interaction and case property matches. Example: topic 240, contact 60,
        // case property 30 gives 30. When nothing matches, the result is 0 rather than NULL.
        if(!Functions.DoUpdateStoredFunctions("Interaction Cases", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
          new Function<int>("fn_InteractionServiceLevelMinutes", true, "int", Parameters("@ID int"),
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
                    END")))
          return false;

        // Do updates to procedures
        if(!Procedures.DoUpdateStoredProcedures("Interaction Cases", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,

           new Procedure<IntStringID, IntStringID, IntStringID, IntStringID>("iServiceInteractionsCasesIsOpen", false, Parameters("@threadID int", "@status1 int", "@status2 int", "@otherThanID int"),
                     @"SELECT COUNT(i.ID) FROM Interactions i WHERE i.threadRootID = @threadID AND (i.statusID = @status1 OR i.statusID = @status2) AND (i.ID <> @otherThanID OR @otherThanID IS NULL)"),

           new Procedure<IntStringID, IntStringID>("iServiceInteractionsCasesPropertiesRemove", true, Parameters("@threadID int", "@propertyID int"),
                     @"DELETE FROM InteractionsCasesProperties WHERE threadID = @threadID AND propertyID = @propertyID"),

           new Procedure<IntStringID, string, bool, bool, bool, bool>("iServiceInteractionsPropertyDefinitionsAdd", true, Parameters("@ownerSegmentID int", "@name nvarchar(128)", "@isMultiLine bit", "@isShared bit", "@allowMultiple bit", "@isRequired bit"),
                     @"INSERT INTO InteractionsPropertyDefinitions(valueSpecialType, ownerSegmentID, name, isMultiLine, isShared, allowMultiple, isRequired, purpose) VALUES('text', @ownerSegmentID, @name, @isMultiLine, @isShared, @allowMultiple, @isRequired, 'Thread')
                    SELECT ID FROM InteractionsPropertyDefinitions WHERE name = @name"),

           new Procedure<IntStringID>("iServiceInteractionsPropertyDefinitionsGetByID", false, Parameters("@propertyID int"),
                     @"SELECT valueAdditionalDetailID, valueContactPropertyDefinitionID, valueSpecialType, ownerSegmentID, isMultiLine, isShared, allowMultiple, descriptionAdditionalDetailID, isOwnerViewable, isOwnerEditable, purpose, hasDescriptions, isRequired FROM InteractionsPropertyDefinitions WHERE ID = @propertyID"),

           new Procedure<IntStringID, IntStringID, IntStringID, string, bool, bool, bool, IntStringID, bool, bool, string, bool, bool>("iServiceInteractionsPropertyDefinitionsModify", true, Parameters("@propertyID int", "@valueAdditionalDetailID int", "@valueContactPropertyDefinitionID int", "@valueSpecialType nvarchar(128)", "@isMultiLine bit", "@isShared bit", "@allowMultiple bit", "@descriptionAdditionalDetailID int", "@isOwnerViewable bit", "@isOwnerEditable bit", "@purpose nvarchar(32)", "@hasDescriptions bit", "@isRequired bit"),
                     @"UPDATE InteractionsPropertyDefinitions SET hasDescriptions = @hasDescriptions, purpose = @purpose, valueAdditionalDetailID = @valueAdditionalDetailID, valueContactPropertyDefinitionID = @valueContactPropertyDefinitionID, valueSpecialType = @valueSpecialType, isMultiLine = @isMultiLine, isShared = @isShared, allowMultiple = @allowMultiple, descriptionAdditionalDetailID = @descriptionAdditionalDetailID, isOwnerViewable = @isOwnerViewable, isOwnerEditable = @isOwnerEditable, isRequired = @isRequired WHERE ID = @propertyID"),
           new Procedure<IntStringID>("iServiceInteractionsPropertyDefinitionsDelete", false, Parameters("@propertyID int"),
                     @"EXEC iServiceActionsDelete NULL
                    DELETE FROM InteractionsPropertiesAudit WHERE propertyID = @propertyID
                    DELETE FROM InteractionsProperties WHERE propertyID = @propertyID
                    DELETE FROM InteractionsCasesPropertiesAudit WHERE propertyID = @propertyID
                    DELETE FROM InteractionsCasesProperties WHERE propertyID = @propertyID
                    DELETE FROM InteractionsPropertyDefinitions WHERE ID = @propertyID"),
           new Procedure<string, DateTime?, DateTime?, bool>("iServiceInteractionsPropertiesSearchAll", false, Parameters("@search nvarchar(128)", "@timeStart datetime", "@timeEnd datetime", "@combineResults bit"),
                     SolriVan.Shared.iService.Database.Procedures.SearchProcedureBody("DISTINCT i.ID", "InteractionsProperties ip, Interactions i, Topics t, #access a", "i.ID", "i.timeStamp", "i.topicID = t.ID AND t.segmentID = a.segmentID AND i.ID = ip.interactionID AND ip.propertyValue LIKE @search")+ "\r\n"+
                     SolriVan.Shared.iService.Database.Procedures.SearchProcedureBody("DISTINCT i.ID", "InteractionsCasesProperties cp, Interactions i, Topics t, #access a", "i.ID", "i.timeStamp", "i.topicID = t.ID AND t.segmentID = a.segmentID AND (i.threadRootID = cp.threadID OR (i.threadRootID IS NULL AND i.ID = cp.threadID)) AND cp.propertyValue LIKE @search")), 
           new Procedure<IntStringID, string, DateTime?, DateTime?, bool>("iServiceInteractionsPropertiesSearch", false, Parameters("@propertyID int", "@search nvarchar(128)", "@timeStart datetime", "@timeEnd datetime", "@combineResults bit"),
                     SolriVan.Shared.iService.Database.Procedures.SearchProcedureBody("DISTINCT i.ID", "InteractionsProperties ip, Interactions i, Topics t, #access a", "i.ID", "i.timeStamp", "i.topicID = t.ID AND t.segmentID = a.segmentID AND i.ID = ip.interactionID AND ip.propertyID = @propertyID AND ip.propertyValue LIKE @search") + "\r\n" +
                     SolriVan.Shared.iService.Database.Procedures.SearchProcedureBody("DISTINCT i.ID", "InteractionsCasesProperties cp, Interactions i, Topics t, #access a", "i.ID", "i.timeStamp", "i.topicID = t.ID AND t.segmentID = a.segmentID AND (i.threadRootID = cp.threadID OR (i.threadRootID IS NULL AND i.ID = cp.threadID)) AND cp.propertyID = @propertyID AND cp.propertyValue LIKE @search")),
           new Procedure<IntStringID, IntStringID, string>("iServiceInteractionsPropertiesFindOldest", false, Parameters("@interactionID int", "@propertyID int", "@value nvarchar(128)"),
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
                    ORDER BY interactionID ASC"),

           new Procedure<IntStringID, IntStringID, IntStringID>("iServiceInteractionsSearchCanHandle", false, Parameters("@agentID int", "@statusID0 int", "@statusID1 int"),
                     @"INSERT INTO #PartIDs (interactionID) SELECT i.ID FROM Interactions i, Topics t, #access a WHERE i.topicID = t.ID AND t.segmentID = a.segmentID AND (i.statusID = @statusID0 OR i.statusID = @statusID1) AND 
	                i.ID NOT IN (SELECT DISTINCT i.ID FROM Interactions i, Topics t, TopicsSkills ts WHERE (i.statusID = @statusID0 OR i.statusID = @statusID1) AND i.topicID = t.ID AND ts.ownerTopicID = t.ID AND (ts.skillID NOT IN (SELECT skillID FROM #haveskills))) AND 
	                i.ID NOT IN (SELECT DISTINCT i.ID FROM Interactions i, InteractionsProperties ip, InteractionsPropertyDefinitions d, Skills s WHERE (i.statusID = @statusID0 OR i.statusID = @statusID1) AND i.ID = ip.interactionID AND ip.propertyID = d.ID AND d.ID = s.propertyID AND ip.propertyValue = s.propertyValue AND (s.ID NOT IN (SELECT skillID FROM #haveskills))) AND 
	                i.ID NOT IN (SELECT DISTINCT i.ID FROM Interactions i, InteractionsCasesProperties icp, InteractionsPropertyDefinitions d, Skills s WHERE (i.statusID = @statusID0 OR i.statusID = @statusID1) AND i.threadRootID = icp.threadID AND icp.propertyID = d.ID AND d.ID = s.propertyID AND icp.propertyValue = s.propertyValue AND (s.ID NOT IN (SELECT skillID FROM #haveskills)))"),
           new Procedure<IntStringID>("iServiceInteractionsSearchCanGet", false, Parameters("@statusID int"),
                     @"INSERT INTO #PartIDs (interactionID) SELECT i.ID FROM Interactions i, Topics t, #access a WHERE i.topicID = t.ID AND t.segmentID = a.segmentID AND (i.statusID = @statusID) AND 
	                i.ID NOT IN (SELECT DISTINCT i.ID FROM Interactions i, Topics t, TopicsSkills ts WHERE (i.statusID = @statusID) AND i.topicID = t.ID AND ts.ownerTopicID = t.ID AND (ts.skillID NOT IN (SELECT skillID FROM #haveskills))) AND 
	                i.ID NOT IN (SELECT DISTINCT i.ID FROM Interactions i, InteractionsProperties ip, InteractionsPropertyDefinitions d, Skills s WHERE (i.statusID = @statusID) AND i.ID = ip.interactionID AND ip.propertyID = d.ID AND d.ID = s.propertyID AND ip.propertyValue = s.propertyValue AND (s.ID NOT IN (SELECT skillID FROM #haveskills))) AND 
	                i.ID NOT IN (SELECT DISTINCT i.ID FROM Interactions i, InteractionsCasesProperties icp, InteractionsPropertyDefinitions d, Skills s WHERE (i.statusID = @statusID) AND i.threadRootID = icp.threadID AND icp.propertyID = d.ID AND d.ID = s.propertyID AND icp.propertyValue = s.propertyValue AND (s.ID NOT IN (SELECT skillID FROM #haveskills)))"),
           new Procedure<IntStringID>("iServiceInteractionsSearchCanApprove", false, Parameters("@statusID int"),
                     @"INSERT INTO #PartIDs (interactionID) SELECT i.ID FROM Interactions i, Topics t, #access a WHERE i.topicID = t.ID AND t.segmentID = a.segmentID AND (i.statusID = @statusID) AND i.assignedToContactID IS NULL AND
	                i.ID NOT IN (SELECT DISTINCT i.ID FROM Interactions i, Topics t, TopicsSkills ts WHERE (i.statusID = @statusID) AND i.topicID = t.ID AND ts.ownerTopicID = t.ID AND (ts.skillID NOT IN (SELECT skillID FROM #haveskills))) AND 
	                i.ID NOT IN (SELECT DISTINCT i.ID FROM Interactions i, InteractionsProperties ip, InteractionsPropertyDefinitions d, Skills s WHERE (i.statusID = @statusID) AND i.ID = ip.interactionID AND ip.propertyID = d.ID AND d.ID = s.propertyID AND ip.propertyValue = s.propertyValue AND (s.ID NOT IN (SELECT skillID FROM #haveskills))) AND 
	                i.ID NOT IN (SELECT DISTINCT i.ID FROM Interactions i, InteractionsCasesProperties icp, InteractionsPropertyDefinitions d, Skills s WHERE (i.statusID = @statusID) AND i.threadRootID = icp.threadID AND icp.propertyID = d.ID AND d.ID = s.propertyID AND icp.propertyValue = s.propertyValue AND (s.ID NOT IN (SELECT skillID FROM #haveskills)))"),
           new Procedure<IntStringID, IntStringID>("iServiceInteractionsSearchCompleteCanGet", false, Parameters("@agentID int", "@statusID int"),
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
                    exec iService_SubInteractionSearchResultsCleanup") ))
          return false;


        // These unique constraints come last, after InteractionsCasesProperties has been created
        // above, because one of them is placed on that table. The key includes valueIndex, so the
        // same value may repeat on one property only at different indexes.
        if(!UniqueAdd.DoUpdateUniqueAdd("Duplicate property constraints", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
          new UniqueAdd.Constraint("InteractionsProperties", "U_InteractionsProperties_interactionID_propertyID_propertyValue_valueIndex", "[interactionID], [propertyID], [propertyValue], [valueIndex]"),
          new UniqueAdd.Constraint("InteractionsCasesProperties", "U_InteractionsCasesProperties_threadID_propertyID_propertyValue_valueIndex", "[threadID], [propertyID], [propertyValue], [valueIndex]")))
          return false;

       return true;
      }
      catch(Exception ex)
      {
        return ierror.ExceptionError(context, ex);
      }
    }

    /// <summary>
    /// Applies the property type updates
    /// </summary>
    /// <param name="action">Determines what type of update will be performed</param>
    /// <param name="updateCurrentIndex">Current update task number</param>
    /// <param name="haveUpdates">Determines if updated were applied by caller method</param>
    /// <param name="listBox">The GUI list-box to display update progress within</param>
    /// <param name="ierror">The error handler</param>
    /// <param name="caller">The calling context</param>
    /// <returns>true if the updates completed without error</returns>
    private static bool PropertyTypes(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, Sample.GUI.IListBox listBox, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller)
    {
      var context = new SolriVan.Shared.Context(caller, ref namePropertyTypes);
      try
      {
        // propertyInt and propertyNumber must exist on all six tables before the next group. That
        // group's fill step writes propertyNumber on every one of them.
        if(!TableColumn.DoUpdateTableColumn("Interaction Cases", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
          new Column("ContactsProperties", "propertyInt", "[int]", true, null, null, null),
          new Column("ContactsProperties", "propertyNumber", "[decimal](28,10)", true, null, null, null),
          new Column("ContactsPropertiesAudit", "propertyInt", "[int]", true, null, null, null),
          new Column("ContactsPropertiesAudit", "propertyNumber", "[decimal](28,10)", true, null, null, null),
          new Column("InteractionsCasesProperties", "propertyInt", "[int]", true, null, null, null),
          new Column("InteractionsCasesProperties", "propertyNumber", "[decimal](28,10)", true, null, null, null),
          new Column("InteractionsCasesPropertiesAudit", "propertyInt", "[int]", true, null, null, null),
          new Column("InteractionsCasesPropertiesAudit", "propertyNumber", "[decimal](28,10)", true, null, null, null),
          new Column("InteractionsProperties", "propertyInt", "[int]", true, null, null, null),
          new Column("InteractionsProperties", "propertyNumber", "[decimal](28,10)", true, null, null, null),
          new Column("InteractionsPropertiesAudit", "propertyInt", "[int]", true, null, null, null),
          new Column("InteractionsPropertiesAudit", "propertyNumber", "[decimal](28,10)", true, null, null, null)))
          return false;

        // The fill step hangs on the first column only, so it runs once before propertyMoney is
        // dropped from ContactsProperties. It copies the column for all six tables, which lets the
        // remaining five drops follow without losing data.
        if(!TableColumn.DoUpdateTableColumn("Interaction Cases", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
          new Column("ContactsProperties", "propertyMoney", delegate(Form1.UpdateItem _item, Sample.GUI.IListBox _listBox, SolriVan.Shared.IError _ierror, SolriVan.Shared.Context _context)
          {
            try
            {
                          // Definitions typed 'money' are moved to 'number' at the same time as
                          // their values are copied. This keeps stored values and their declared
                          // type consistent once propertyMoney is gone.
                          const string sql = @"
UPDATE ContactsProperties SET propertyNumber = propertyMoney
UPDATE ContactsPropertiesAudit SET propertyNumber = propertyMoney
UPDATE InteractionsCasesProperties SET propertyNumber = propertyMoney
UPDATE InteractionsCasesPropertiesAudit SET propertyNumber = propertyMoney
UPDATE InteractionsProperties SET propertyNumber = propertyMoney
UPDATE InteractionsPropertiesAudit SET propertyNumber = propertyMoney
UPDATE InteractionsPropertyDefinitions SET valueSpecialType = 'number' WHERE valueSpecialType = 'money'
UPDATE ContactPropertyDefinitions SET valueSpecialType = 'number' WHERE valueSpecialType = 'money'";
              return _context.connection.NonQueryCommand(sql, true, _ierror, _context);
            }
            catch(Exception ex)
            {
              return _ierror.ExceptionError(_context, ex);
            }
          }),
          new Column("ContactsPropertiesAudit", "propertyMoney", null),
          new Column("InteractionsCasesProperties", "propertyMoney", null),
          new Column("InteractionsCasesPropertiesAudit", "propertyMoney", null),
          new Column("InteractionsProperties", "propertyMoney", null),
          new Column("InteractionsPropertiesAudit", "propertyMoney", null)))
          return false;

       return true;
      }
      catch(Exception ex)
      {
        return ierror.ExceptionError(context, ex);
      }
    }

    /// <summary>
    /// Applies the index optimization updates
    /// </summary>
    /// <param name="action">Determines what type of update will be performed</param>
    /// <param name="updateCurrentIndex">Current update task number</param>
    /// <param name="haveUpdates">Determines if updated were applied by caller method</param>
    /// <param name="listBox">The GUI list-box to display update progress within</param>
    /// <param name="ierror">The error handler</param>
    /// <param name="caller">The calling context</param>
    /// <returns>true if the updates completed without error</returns>
    private static bool IndexOptimization(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, Sample.GUI.IListBox listBox, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller)
    {
      var context = new SolriVan.Shared.Context(caller, ref nameIndexOptimization);
      try
      {
        // This set runs before the ID columns and the index set below. The same table and column
        // pairs come back there under new names, some of them as clustered indexes.
        if(!Actions.Indexes.DoUpdateIndexes("Index optimizations", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
          new Index("ContactsProperties", true, Columns("contactID"), "NCI_contactID", false),
          new Index("InteractionsCasesProperties", true, Columns("threadID"),
                    "NCI_InteractionsCasesProperties_threadID", false),
          new Index("InteractionsProperties", true, Columns("interactionID"),
                    "NCI_InteractionsProperties_interactionID", false),
          new Index("InteractionsPropertiesAudit", true, Columns("interactionID"),
                    "CI_InteractionsPropertiesAudit_interactionID", false)))
          return false;

        // An IDENTITY ID column is added to both audit tables and then made the primary key.
        // Identity fills the existing rows, so the key can be created straight after the column is
        // added.
        if(!TableColumn.DoUpdateTableColumn("Index optimizations", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
          new Column("ContactsPropertiesAudit", "ID", "[int] IDENTITY", false, null, null, delegate(Form1.UpdateItem _item, Sample.GUI.IListBox _listBox, SolriVan.Shared.IError _ierror, SolriVan.Shared.Context _context)
          {
            try
            {
              return CreateConstraintPrimary("ContactsPropertiesAudit", "ID", "PK_ContactsPropertiesAudit", ierror, context);
            }
            catch(Exception ex)
            {
              return _ierror.ExceptionError(_context, ex);
            }
          }),
          new Column("InteractionsPropertiesAudit", "ID", "[int] IDENTITY", false, null, null, delegate(Form1.UpdateItem _item, Sample.GUI.IListBox _listBox, SolriVan.Shared.IError _ierror, SolriVan.Shared.Context _context)
          {
            try
            {
              return CreateConstraintPrimary("InteractionsPropertiesAudit", "ID", "PK_InteractionsPropertiesAudit", ierror, context);
            }
            catch(Exception ex)
            {
              return _ierror.ExceptionError(_context, ex);
            }
          })))
          return false;

        // The clustered indexes on ContactsLogins, ContactsProperties, InteractionsCasesProperties
        // and InteractionsProperties rely on the earlier index set having run first. A table holds
        // at most one clustered index.
        if(!Actions.Indexes.DoUpdateIndexes("Index optimizations", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
          new Index("FilesText", Columns("ID"), "NCI_FilesText_ID_hash", Columns("hash"), true),
          new Index("InteractionsEmailsBodiesDecoded", true, Columns("fileID"),
                    "NCI_InteractionsEmailsBodiesDecoded_fileID", true),
          new Index("SmtpOut", true, Columns("bodyFileID"),
                    "NCI_SmtpOut_bodyFileID", true),
          new Index("SmtpOut", true, Columns("bodyHtmlFileID"),
                    "NCI_SmtpOut_bodyHtmlFileID", true),
          new Index("ContactsLogins", false, Columns("name"),
                    "CI_ContactsLogins_name", true),
          new Index("ContactsLogins", true, Columns("name"),
                    "U_ContactsLogins_name", true){isUnique = true},
          new Index("ContactsProperties", false, Columns("contactID"),
                    "CI_ContactsProperties_contactID", true),
          new Index("ContactsPropertiesAudit", true, Columns("contactID"),
                    "NCI_ContactsPropertiesAudit_contactID", true),
          new Index("InteractionsCasesProperties", false, Columns("threadID"),
                    "CI_InteractionsCasesProperties_threadID", true),
          new Index("InteractionsCasesProperties", true, Columns("propertyID"),
                    "NCI_InteractionsCasesProperties_propertyID", true),
          new Index("InteractionsCasesProperties", true, Columns("propertyValue"),
                    "NCI_InteractionsCasesProperties_propertyValue", true),
          new Index("InteractionsCasesPropertiesAudit", true, Columns("threadID"),
                    "NCI_InteractionsCasesPropertiesAudit_threadID", true),
          new Index("InteractionsProperties", false, Columns("interactionID"),
                    "CI_InteractionsProperties_interactionID", true),
          new Index("InteractionsProperties", true, Columns("propertyID"),
                    "NCI_InteractionsProperties_propertyID", true),
          new Index("InteractionsProperties", true, Columns("propertyValue"),
                    "NCI_InteractionsProperties_propertyValue", true),
          new Index("InteractionsPropertiesAudit", true, Columns("interactionID"),
                    "NCI_InteractionsPropertiesAudit_interactionID", true),
          new Index("SmtpOut", Columns("isSent", "timeSent"),
                    "NCI_SmtpOut_isSent_timeSent_ID", Columns("ID"), true),
          new Index("MassMailing", Columns("messageID"),
                    "NCI_MassMailing_messageID_timeStamp", Columns("timeStamp"), true),
          new Index("MassMailing", Columns("mailingListID"),
                    "NCI_MassMailing_mailingListID_timeStamp", Columns("timeStamp"), true),
          new Index("MassMailing", Columns("mailingID"),
                    "NCI_MassMailing_mailingID_timeStamp", Columns("timeStamp"), true)))
          return false;

        // Do updates to procedures
        if(!Procedures.DoUpdateStoredProcedures("Mass mailing admin stats.", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,

        new Procedure("iServiceMassMailingRecent", true,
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
                    WHERE t1.mailingListID IS NOT NULL AND t2.mailingListID IS NULL"),

          new Procedure("iServiceMailingListListsCounts", true,
                    @"SELECT p.propertyValue, COUNT(p.contactID)
                    FROM ContactsProperties p, ContactPropertyDefinitions d
                    WHERE p.propertyID = d.ID AND d.name = 'Subscriptions' GROUP BY p.propertyValue
                    SELECT p.propertyValue, COUNT(p.contactID)
                    FROM ContactsProperties p, ContactPropertyDefinitions d
                    WHERE p.propertyID = d.ID AND d.name = 'SubscriptionsOptOut' GROUP BY p.propertyValue") ))
         return false;

       return true;
      }
      catch(Exception ex)
      {
        return ierror.ExceptionError(context, ex);
      }
    }

    /// <summary>
    /// Applies the FilesText cleanup updates
    /// </summary>
    /// <param name="action">Determines what type of update will be performed</param>
    /// <param name="updateCurrentIndex">Current update task number</param>
    /// <param name="haveUpdates">Determines if updated were applied by caller method</param>
    /// <param name="listBox">The GUI list-box to display update progress within</param>
    /// <param name="ierror">The error handler</param>
    /// <param name="caller">The calling context</param>
    /// <returns>true if the updates completed without error</returns>
    private static bool FilesTextCleanup(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, Sample.GUI.IListBox listBox, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller)
    {
      var context = new SolriVan.Shared.Context(caller, ref nameFilesTextCleanup);
      try
      {
        // InteractionsBodies holds interaction text directly. The body functions in
        // ReportsProcedures look here first and fall back to FilesText for older interactions.
        if(!TableAdd.DoUpdateTableAdd("FilesText cleanup", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
          new Table("InteractionsBodies", Fields(
                         "[ID] [int] IDENTITY (1, 1) NOT NULL",
                         "[interactionID] [int] NOT NULL",
                         "[data] [nvarchar](max) NOT NULL",
                         "[type] [nvarchar](32) NOT NULL"),
                       Constraints(
                         "CONSTRAINT [PK_InteractionsBodies] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"),
		               ForeignKeys(
                         new Table.ForeignKeyConstraint("FK_InteractionsBodies_interactionID", "interactionID", "Interactions", "ID")),
                       SolriVan.Shared.Database.Build.Tables.Indexes(
                         new Table.Index(true, Columns("interactionID"),
                         "NCI_InteractionsBodies_interactionID")),
                       "data", "PK_InteractionsBodies")))
          return false;

        // SmtpOut gains compressed plain and HTML bodies, which iServiceSmtpOutCreate and
        // iServiceSmtpOutNext below write and read.
        if(!TableColumn.DoUpdateTableColumn("FilesText cleanup", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
           new Column("SmtpOut", "plainGzip", "[varbinary](max)", true, null, null, null),
           new Column("SmtpOut", "htmlGzip", "[varbinary](max)", true, null, null, null)))
          return false;

        // The FilesText and decoded body add procedures are dropped before the new body and
        // SmtpOut procedures are created, so nothing new is written through the old path.
        if(!Procedures.DoUpdateStoredProceduresDelete("FilesText cleanup", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
          "iServiceInteractionsEmailsBodiesDecodedGetFile",
          "iServiceInteractionsEmailsBodiesDecodedAdd",
          "iServiceFilesTextAdd",
          "iServiceFilesTextFind"))
          return false;

        // Do updates to procedures
        if(!Procedures.DoUpdateStoredProcedures("FilesText cleanup", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,

          new Procedure("iServiceFilesTextCleanup", true,
                 @"SET NOCOUNT ON;
	                DELETE FROM FilesText where ID in
	                (
		                SELECT ID from FilesText 
			                EXCEPT SELECT bodyFileID FROM SmtpOut 
			                EXCEPT SELECT bodyHtmlFileID FROM SmtpOut 
			                EXCEPT SELECT bodyFileID FROM InteractionsCompositions 
			                EXCEPT SELECT bodyHtmlFileID FROM InteractionsCompositions
			                EXCEPT SELECT noteFileID FROM InteractionsCompositions
			                EXCEPT SELECT fileID FROM InteractionsEmailsBodiesDecoded
	                )"),
          new Procedure<IntStringID, string, string>("iServiceInteractionsBodiesAdd", true, Parameters("@interactionID int", "@data nvarchar(max)", "@type nvarchar(32)"),
                    @"INSERT INTO InteractionsBodies(interactionID, data, type) VALUES(@interactionID, @data, @type)
                    SELECT SCOPE_IDENTITY()"),
          new Procedure<IntStringID>("iServiceInteractionsBodiesGet", false, Parameters("@bodyID int"),
                    @"SELECT data FROM InteractionsBodies WHERE ID = @bodyID"),
          new Procedure<IntStringID, string>("iServiceInteractionsBodiesModify", true, Parameters("@bodyID int", "@data nvarchar(max)"),
                    @"UPDATE InteractionsBodies SET data = @data WHERE ID = @bodyID"), 
          new Procedure<IntStringID>("iServiceInteractionsBodiesDelete", true, Parameters("@bodyID int"),
                    @"DELETE FROM InteractionsBodies WHERE ID = @bodyID"),
          new Procedure<IntStringID>("iServiceInteractionsGet", false, Parameters("@ID int"),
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
                    SELECT tag from InteractionsTags WHERE interactionID = @ID"),
          new Procedure<IntStringID, string>("iServiceInteractionsCompositionsCreate", true, Parameters("@interactionID int", "@subject nvarchar(256)"),
                    @"INSERT INTO InteractionsCompositions(interactionID, subject) VALUES(@interactionID, @subject)"),
          new Procedure<IntStringID, string, bool>("iServiceInteractionsCompositionsModify", true, Parameters("@interactionID int", "@subject nvarchar(256)", "@bodies bit"),
                    @"UPDATE InteractionsCompositions SET subject = @subject WHERE interactionID = @interactionID
                    IF @bodies = 1 UPDATE InteractionsCompositions SET bodyFileID = NULL, bodyHtmlFileID = NULL, noteFileID = NULL WHERE interactionID = @interactionID"),
          new Procedure<IntStringID, string, string, string, string, string, byte[], byte[], IntStringID, IntStringID, IntStringID, IntStringID, DateTime, string>("iServiceSmtpOutCreate", true, Parameters("@mailboxID int", "@from ntext", "@to ntext", "@cc ntext", "@bcc ntext", "@subject nvarchar(256)", "@plainGzip varbinary(max)", "@htmlGzip varbinary(max)", "@interactionIDAttachments int", "@personalizationContactID int", "@personalizationAgentID int", "@personalizationMailingID int", "@timeIntend datetime", "@refString nvarchar(256)"),
                    @"INSERT INTO SmtpOut(mailboxID, [from], destEmail, CC, BCC, subject, plainGzip, htmlGzip, interactionIDAttachments, personalizationContactID, personalizationAgentID, personalizationMailingID, timeIntend, refString) VALUES(@mailboxID, @from, @to, @cc, @bcc, @subject, @plainGzip, @htmlGzip, @interactionIDAttachments, @personalizationContactID, @personalizationAgentID, @personalizationMailingID, @timeIntend, @refString)
                    SELECT SCOPE_IDENTITY()"),
          new Procedure<DateTime>("iServiceSmtpOutNext", true, Parameters("@now datetime"),
                    @"DECLARE @result int
                    SELECT TOP 1 @result = ID FROM SmtpOut WHERE isSent = 0 AND (timeSent IS NULL OR timeSent < @now) ORDER BY ID DESC
                    UPDATE SmtpOut SET isSent = 1, timeSent = @now WHERE ID = @result
                    SELECT ID, mailboxID, destEmail, [from], CC, BCC, subject, bodyFileID, bodyHtmlFileID, plainGzip, htmlGzip, interactionIDAttachments, personalizationContactID, personalizationAgentID, personalizationMailingID, refString FROM SmtpOut WHERE ID = @result")))
         return false;

       return true;
      }
      catch(Exception ex)
      {
        return ierror.ExceptionError(context, ex);
      }
    }

    /// <summary>
    /// Applies the form deletion updates
    /// </summary>
    /// <param name="action">Determines what type of update will be performed</param>
    /// <param name="updateCurrentIndex">Current update task number</param>
    /// <param name="haveUpdates">Determines if updated were applied by caller method</param>
    /// <param name="listBox">The GUI list-box to display update progress within</param>
    /// <param name="ierror">The error handler</param>
    /// <param name="caller">The calling context</param>
    /// <returns>true if the updates completed without error</returns>
    private static bool FormDelete(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, Sample.GUI.IListBox listBox, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller)
    {
      var context = new SolriVan.Shared.Context(caller, ref nameFormDelete);
      try
      {
        // The form deletion check matches forms by comparing placeholder values with the form ID
        // cast to text.
        if(!Procedures.DoUpdateStoredProcedures("Form deletion", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,

          new Procedure<IntStringID>("iServiceFormsDeleteEffects", false, Parameters("@formID int"),
                    @"SELECT websiteID FROM WebsitesPlaceholders WHERE [value] = CAST(@formID as [nvarchar](256))")))
                    return false;

       return true;
      }
      catch(Exception ex)
      {
        return ierror.ExceptionError(context, ex);
      }
    }

    /// <summary>
    /// Applies the admin delete procedure updates
    /// </summary>
    /// <param name="action">Determines what type of update will be performed</param>
    /// <param name="updateCurrentIndex">Current update task number</param>
    /// <param name="haveUpdates">Determines if updated were applied by caller method</param>
    /// <param name="listBox">The GUI list-box to display update progress within</param>
    /// <param name="ierror">The error handler</param>
    /// <param name="caller">The calling context</param>
    /// <returns>true if the updates completed without error</returns>
    private static bool AdminActions(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, Sample.GUI.IListBox listBox, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller)
    {
      var context = new SolriVan.Shared.Context(caller, ref nameAdminActions);
      try
      {
        // Each delete procedure clears child rows first and the parent row last, so foreign keys
        // do not block the final delete. iServiceListsDelete also falls definitions back to
        // 'text'.
        if(!Procedures.DoUpdateStoredProcedures("Admin delete functions", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,

          new Procedure<IntStringID>("iServiceContactTypesDelete", true, Parameters("@typeID int"),
                    @"DELETE FROM Permissions WHERE typeID = @typeID
                    DELETE FROM ContactTypes WHERE ID = @typeID"),
          new Procedure<IntStringID, IntStringID>("iServiceContactTypesReassign", true, Parameters("@typeID int", "@replaceID int"),
                    @"UPDATE Contacts SET typeID = @replaceID WHERE typeID = @typeID"),
          new Procedure<IntStringID>("iServiceDepartmentsDelete", false, Parameters("@departmentID int"),
                    @"DELETE FROM AgentsDepartments WHERE departmentID = @departmentID
                    DELETE FROM DepartmentsSegments WHERE departmentID = @departmentID
                    DELETE FROM DepartmentsSegmentsAudit WHERE departmentID = @departmentID
                    DELETE FROM DepartmentsSkills WHERE departmentID = @departmentID
                    DELETE FROM Departments WHERE ID = @departmentID"),
          new Procedure<IntStringID>("iServiceDepartmentsDeleteEffectAgents", false, Parameters("@departmentID int"),
                    @"SELECT contactID FROM AgentsDepartments WHERE departmentID = @departmentID"),
          new Procedure<IntStringID>("iServiceListsDelete", true, Parameters("@listID int"),
                    @"UPDATE InteractionsPropertyDefinitions SET descriptionAdditionalDetailID = NULL WHERE descriptionAdditionalDetailID = @listID
                    UPDATE InteractionsPropertyDefinitions SET valueAdditionalDetailID = NULL, valueSpecialType = 'text' WHERE valueAdditionalDetailID = @listID
                    UPDATE ContactPropertyDefinitions SET descriptionAdditionalDetailID = NULL WHERE descriptionAdditionalDetailID = @listID
                    UPDATE ContactPropertyDefinitions SET valueAdditionalDetailID = NULL, valueSpecialType = 'text' WHERE valueAdditionalDetailID = @listID
                    DELETE FROM AdditionalDetailsValues WHERE additionalDetailID = @listID
                    DELETE FROM AdditionalDetails WHERE ID = @listID"),
          new Procedure<IntStringID>("iServiceSkillsDelete", true, Parameters("@skillID int"),
                    @"DELETE FROM AgentsSkills WHERE skillID = @skillID
                    DELETE FROM DepartmentsSkills WHERE skillID = @skillID
                    DELETE FROM TopicsSkills WHERE skillID = @skillID
                    DELETE FROM Skills WHERE ID = @skillID")))
         return false;

       return true;
      }
      catch(Exception ex)
      {
        return ierror.ExceptionError(context, ex);
      }
    }
    #region DoUpdates

    /// <summary>
    /// The entrance point for performing updates
    /// </summary>
    /// <param name="version">The current version of iService - returns a new version indicating the final performed update</param>
    /// <param name="action">Determines what type of update will be performed</param>
    /// <param name="updateCurrentIndex">Current update task number</param>
    /// <param name="haveUpdates">Determines if updated were applied by caller method</param>
    /// <param name="listBox">The GUI list-box to display update progress within</param>
    /// <param name="ierror">The error handler</param>
    /// <param name="caller">The calling context</param>
    /// <returns>true if update completed without exception error</returns>
    public static bool DoUpdates(ref int version, Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, Sample.GUI.IListBox listBox, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller)
    {
      var context = new SolriVan.Shared.Context(caller, ref nameDoUpdates);
      try
      {
        // A database already past version 29 has had this step applied, so nothing here runs and
        // the version number is left unchanged.
        if(version > 29) return true;
        // When the database is older than 29, the earlier steps have just changed the schema in
        // this same run, so detection against the current schema is switched off. Every item below
        // is then applied with NoDetect instead of being skipped on a guess.
        if(version < 29 && action == Form1.UpdateAction.DetectAndDo)
          action = Form1.UpdateAction.NoDetect;

        // The steps run in a fixed order, and each one stops the chain on failure. The version is
        // set to 30 only after all of them succeed, so a failed run can be repeated from the
        // start.
        if(!ReportsProcedures(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
          return false;

        if(!LoginTypes(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
          return false;

        if(!ScopeIdentity(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
          return false;

        if(!RawMessageReprocessing(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
          return false;

        if(!ChatAgentCount(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
          return false;

        if(!OpenID(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
          return false;

        if(!ContactSummary(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
          return false;

        if(!AttachmentNameSearch(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
          return false;

        if(!InteractionsTags(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
          return false;

        if(!RawMessageCompression(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
          return false;

        // InteractionCases must run before PropertyTypes and IndexOptimization, because both touch
        // InteractionsCasesProperties, which is created here.
        if(!InteractionCases(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
          return false;

        // PropertyTypes runs after InteractionCases has created the case property tables whose
        // propertyMoney and new number columns it changes.
        if(!PropertyTypes(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
          return false;

        // IndexOptimization follows the steps that create the tables and columns it indexes.
        if(!IndexOptimization(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
          return false;
        
        // FilesTextCleanup follows IndexOptimization, which indexes the SmtpOut body file columns
        // still referenced by the FilesText cleanup.
        if(!FilesTextCleanup(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
          return false;

        if(!FormDelete(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
          return false;

        if(!AdminActions(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
          return false;

        // Update version number in database
        if(!Actions.Version.DoUpdateVersion(ref version, 30, action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
          return false;

        // Reached only after the version was written as 30.
        return true;
      }
      catch(Exception ex)
      {
        return ierror.ExceptionError(context, ex);
      }
    }
    #endregion DoUpdates
  }
}
