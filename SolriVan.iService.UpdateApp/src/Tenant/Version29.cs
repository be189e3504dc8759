/*
 * Brings a tenant database from schema version 29 to 30 through sixteen private update groups,
 * each of which builds its own Context from the caller's and hands table, column, index,
 * access-right, function and procedure definitions to the shared helpers. DoUpdates is the only
 * public member. It calls the groups in a fixed order and passes updateCurrentIndex and
 * haveUpdates to every call by reference, so all groups advance one shared counter and set one
 * shared flag. Each group returns false at its first failed step, which makes DoUpdates return
 * false at once. Only after all sixteen succeed does it ask Actions.Version.DoUpdateVersion to
 * move version to 30. The order matters: PropertyTypes and IndexOptimization work on the case
 * property tables that InteractionCases creates earlier in the chain.
 */
namespace SolriVan.iService.UpdateApp.Tenant
{
  using System;
  using Sample.GUI;
  using SolriVan.Shared;
  using static SolriVan.Shared.Database.Functions;
  using static SolriVan.Shared.Database.Procedures;
  using static SolriVan.Shared.iService.Objects.AccessRights;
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
    /// There are seventeen static name fields, one for each method below. Each method passes its
    /// own field by ref to the Context constructor, which can therefore read or assign it. Because
    /// the fields are static, each keeps its value across every run of the updater in the same
    /// process. No other code in this class reads or writes them.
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
    /// <summary>
    /// Belongs to DoUpdates. Its Context becomes the caller argument of every group method, so each
    /// group context is built from it.
    /// </summary>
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
      // Each group builds a Context from its caller and passes that new context, not caller, to
      // every helper and to the error handler. fn_GetCasePropertyValue below finds case values
      // through the interaction's threadRootID, so every interaction sharing a threadRootID reads
      // the same case value. An interaction whose threadRootID is NULL matches no row, and the
      // function returns NULL.
      var context = new SolriVan.Shared.Context(caller, ref nameReportsProcedures);
      // fn_GetInteractionPropertyValue returns NULL at once for 'Find Answer' and 'Unsent
      // Response' interactions. When both the interaction and its thread root are one of the four
      // listed types, it also reads the root's value for @Label at valueIndex 0. In every other
      // case it reads the interaction's own value, and COALESCE prefers that value. Example: if
      // the child has none and the root has 'Gold', the result is 'Gold'; a child value of
      // 'Silver' gives 'Silver'. For other types the root value stays NULL, so only the child
      // counts.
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
          Shared.iService.Database.Functions.fn_GetInteractionAssignedTime,
          Shared.iService.Database.Functions.fn_GetInteractionBody)) return false;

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


       // Reached only when both batches succeed. In sp_isa_ssrs_RandomAudit the comma lists become
       // numbered tables, and the WHILE loop counts @AgentCount down, taking the agent whose
       // rownum equals it. So agents '7,9' give two passes of up to @SampleSize rows each, picked
       // at random by ORDER BY NEWID(). An empty agent list skips the loop, and an empty topic
       // list leaves the inner join with no rows. With @ResponseLimit = 1, a body of 2048 bytes or
       // more (1024 characters for nvarchar) is cut to NVARCHAR(1024) and marked as trimmed.
       return true;
      }
      catch(Exception ex)
      {
        // Any exception from either batch, or from building the Function and Procedure arguments,
        // lands here. The method then returns whatever the error handler returns for this group's
        // context.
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
      // nameLoginTypes is passed by ref, the same pattern each group uses, so the constructor
      // works with this group's own static field.
      var context = new SolriVan.Shared.Context(caller, ref nameLoginTypes);
      try
      {
        // Adds ContactsLogins.type as nvarchar(32) and attaches a fill delegate. The delegate
        // receives its own item, list box, error handler and context from the helper that runs it,
        // and its bool result goes back to that helper.
        if(!TableColumn.DoUpdateTableColumn("Login Types", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,

          new Column("ContactsLogins", "type", "[nvarchar](32)", true, null, null, delegate(Form1.UpdateItem _item, Sample.GUI.IListBox _listBox, SolriVan.Shared.IError _ierror, SolriVan.Shared.Context _context)
          {
            try
            {
                          // The two UPDATEs run in this order, so a login with both isEmail = 1
                          // and isBounced = 1 ends as 'Bounced'. A login with neither flag set
                          // matches neither statement and keeps whatever type already holds.
                          const string sql = @"
UPDATE ContactsLogins SET type = 'Email' WHERE isEmail = 1
UPDATE ContactsLogins SET type = 'Bounced' WHERE isBounced = 1";
              // Both UPDATEs go out as one command text on the connection carried by the
              // delegate's own context, not the outer group's.
              return _context.connection.NonQueryCommand(sql, true, _ierror, _context);
            }
            catch(Exception ex)
            {
              // An exception inside the delegate is turned into the error handler's bool instead
              // of escaping into the column helper.
              return _ierror.ExceptionError(_context, ex);
            }
          })))
          return false;

        // Lists isEmail and isBounced with no type and no delegate. This step comes after the call
        // above because that call's SQL reads both columns, so they must still exist when it runs.
        if(!TableColumn.DoUpdateTableColumn("Login Types", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
          new Column("ContactsLogins", "isEmail", null),
          new Column("ContactsLogins", "isBounced", null)))
          return false;

        // Do updates to procedures
        if(!Procedures.DoUpdateStoredProcedures("Login Types", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,

                    Shared.iService.Database.Procedures.iServiceContactsLoginsGetNames,
                    Shared.iService.Database.Procedures.iServiceContactsLoginsAddName,
                    Shared.iService.Database.Procedures.iServiceContactsLoginsModify,
                    Shared.iService.Database.Procedures.iServiceContactsLoginsGetFromName,
                    Shared.iService.Database.Procedures.iService_SubContactSearchResults,
                    Shared.iService.Database.Procedures.iServiceContactsLoginsBouncedSearch))
         return false;

        // Three procedures are removed by name only, after the six shared definitions above have
        // been handed over. This is the group's last step, so its success needs all four helper
        // calls to return true.
        if(!Procedures.DoUpdateStoredProceduresDelete("Login Types", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
          "iServiceContactsLoginsAddNameBounced",
          "iServiceContactsLoginsModifyBounced",
          "iServiceContactsLoginData"))
          return false;


       return true;
      }
      catch(Exception ex)
      {
        // Only exceptions land here. A helper that returns false has already made the method
        // return false without involving the handler.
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
        // Covers eight tables. Each lists its magic column in the three-argument form that carries
        // no type and no delegate, the same form LoginTypes uses for isEmail and isBounced once
        // their values have been copied. The procedure batch that follows only runs if this step
        // returns true.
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

          Shared.iService.Database.Procedures.iServiceAlertsConditionsUnansweredAdd,
          Shared.iService.Database.Procedures.iServiceStockResponsesAdd,
          Shared.iService.Database.Procedures.iServiceContactsAdd,
          Shared.iService.Database.Procedures.iServiceFormsAdd,
          Shared.iService.Database.Procedures.iServiceSegmentsAdd,
          Shared.iService.Database.Procedures.iServiceTopicsAdd))
         return false;

       // Success needs the column step first and then the batch of six Add procedures, in that
       // order.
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
        // Adds timeInsert and timeProcessed to RawMessages as datetime2. It uses the same true,
        // null, null, null arguments as other plain additions in this class, so neither column
        // gets a fill delegate.
        if(!TableColumn.DoUpdateTableColumn("Raw message reprocessing", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
          new Column("RawMessages", "timeInsert", "[datetime2]", true, null, null, null),
          new Column("RawMessages", "timeProcessed", "[datetime2]", true, null, null, null)))
          return false;

        // Do updates to procedures
        if(!Procedures.DoUpdateStoredProcedures("Raw message reprocessing", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,

          Shared.iService.Database.Procedures.iServiceRawMessagesGetIDs,  
          Shared.iService.Database.Procedures.iServiceRawMessagesInsert, 
          Shared.iService.Database.Procedures.iServiceRawMessagesDataError))
         return false;

        // A separate batch with its own label for the forward-segment procedure. It runs only if
        // the three procedures above came back true.
        if(!Procedures.DoUpdateStoredProcedures("Raw message foward segment", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
          
            Shared.iService.Database.Procedures.iServiceRawMessagesForwardSegment))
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
        // Declares one index on Contacts.typeID, named NCI_Contacts_typeID, with its final flag
        // true, as in the second batch of IndexOptimization. It is handled before
        // iServiceContactTypesMemberCount is replaced.
        if(!Actions.Indexes.DoUpdateIndexes("Chat agent maximum", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
           new Index("Contacts", true, Columns("typeID"),
                 "NCI_Contacts_typeID", true) ))
          return false;

        // Do updates to procedures
        if(!Procedures.DoUpdateStoredProcedures("Chat agent maximum", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,

          Shared.iService.Database.Procedures.iServiceContactTypesMemberCount))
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
        // The right comes from the tenant on this group's context, so that context must already
        // carry tenant and accessRights when the group starts. A null in that chain throws
        // NullReferenceException and lands in the catch below.
        if(!AccessRight.DoUpdateAccessRight("Open ID", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
          context.tenant.accessRights.rightTabAdminOpenID))
          return false;

        // Do updates to procedures
        if(!Procedures.DoUpdateStoredProcedures("Open ID", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,

          Shared.iService.Database.Procedures.iServiceSettingsSet))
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

          Shared.iService.Database.Procedures.iServiceInteractionsSearchOwnerID,
          Shared.iService.Database.Procedures.iServiceContactPropertyDefinitionsDelete))
         return false;

        // Four ContactSummary procedures are removed by name, after the two shared replacements
        // above.
        if(!Procedures.DoUpdateStoredProceduresDelete("Contact summary", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
                    "iServiceContactSummaryGet",
          "iServiceContactSummaryClear",
          "iServiceContactSummaryAdd",
          "iServiceContactSummaryGroupAdd"))
          return false;


        // The ContactSummary table goes last, after every procedure named after it has been
        // removed. The argument before the table name is null here.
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

          Shared.iService.Database.Procedures.iServiceInteractionsSearchAttachmentName))
         return false;

       // The whole group is one procedure batch. Success means the helper returned true for
       // iServiceInteractionsSearchAttachmentName.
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
        // Creates InteractionsTags with a unique pair (interactionID, tag). Adding the same tag
        // twice to one interaction breaks the constraint, while one tag may sit on many
        // interactions. The foreign key requires each interactionID to exist in Interactions, and
        // NCI_InteractionsTags_interactionID indexes that column.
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

          Shared.iService.Database.Procedures.iServiceInteractionsTagsAdd))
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
        // FilesRawMessages.data is altered before dataGzip is added. Both column changes happen
        // before the raw message procedure definitions below are handed to the helper.
        if(!TableAlter.DoUpdateTableAlter("Raw message compression", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
          new TableAlter.Column("FilesRawMessages", "data", "ntext", null, true)))
          return false;

        // dataGzip is varbinary(max), a binary column beside the ntext data column rather than a
        // change to it.
        if(!TableColumn.DoUpdateTableColumn("Raw message compression", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
          new Column("FilesRawMessages", "dataGzip", "varbinary(max)", true, null, null, null)))
          return false;

        // Do updates to procedures
        if(!Procedures.DoUpdateStoredProcedures("Raw message compression", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,

          Shared.iService.Database.Procedures.iServiceFilesRawMessagesAdd,
          Shared.iService.Database.Procedures.iServiceRawMessagesRemoveForProcessing,
          Shared.iService.Database.Procedures.iServiceRawMessagesGetText ))
         return false;

        // Remove obsolete procedures
        if(!Procedures.DoUpdateStoredProceduresDelete("Raw message compression", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
          "iServiceFilesRawMessagesGet"))
         return false;

       // All four steps must return true: the alter, the new column, the three replacements and
       // the removal of iServiceFilesRawMessagesGet.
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
        // Adds purpose as nvarchar(32) to InteractionsPropertyDefinitions, with a delegate that
        // derives it from the two older flag columns.
        if(!TableColumn.DoUpdateTableColumn("Interaction Cases", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
          new Column("InteractionsPropertyDefinitions", "purpose", "[nvarchar](32)", true, null, null, delegate(Form1.UpdateItem _item, Sample.GUI.IListBox _listBox, SolriVan.Shared.IError _ierror, SolriVan.Shared.Context _context)
          {
            try
            {
                          // Later statements win. A definition with isQuestionNotAnswer = 1 and
                          // isFindAnswer = 1 gets 'Question' and then 'FindAnswer', ending as
                          // 'FindAnswer'. Rows where isQuestionNotAnswer is NULL and isFindAnswer
                          // is not 1 match none of the three statements and are left as they are.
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

        // Lists the two flag columns in the no-type, no-delegate form, after the copy, because the
        // delegate above reads both of them.
        if(!TableColumn.DoUpdateTableColumn("Interaction Cases", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
          new Column("InteractionsPropertyDefinitions", "isQuestionNotAnswer", null),
          new Column("InteractionsPropertyDefinitions", "isFindAnswer", null)))
          return false;

        // Creates two tables. InteractionsCasesProperties has threadID pointing at Interactions,
        // and the search and report SQL in this class matches it against an interaction's
        // threadRootID, so case values belong to a whole thread. It has no primary key, and its
        // CI_ index on threadID is the only index given false as the first argument. The audit
        // table has an identity ID as its clustered primary key, a created bit, and a nullable
        // modifierContactID pointing at Contacts.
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

        // Runs after the new tables exist. In the search procedures that follow, each one joins
        // two SearchProcedureBody blocks with CRLF. The first block matches InteractionsProperties
        // rows of the interaction itself. The second matches InteractionsCasesProperties rows
        // whose threadID equals the interaction's threadRootID, or its own ID when threadRootID is
        // NULL, so a thread root matches its own case values. Both blocks limit results to topics
        // whose segment is in #access and use LIKE, so @search may carry wildcards. The ID variant
        // adds @propertyID to both blocks.
        if(!Functions.DoUpdateStoredFunctions("Interaction Cases", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
          Shared.iService.Database.Functions.fn_InteractionServiceLevelMinutes))
          return false;

        // Do updates to procedures
        if(!Procedures.DoUpdateStoredProcedures("Interaction Cases", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,

           Shared.iService.Database.Procedures.iServiceInteractionsCasesIsOpen,

           Shared.iService.Database.Procedures.iServiceInteractionsCasesPropertiesRemove,

           Shared.iService.Database.Procedures.iServiceInteractionsPropertyDefinitionsAdd,

           Shared.iService.Database.Procedures.iServiceInteractionsPropertyDefinitionsGetByID,

           Shared.iService.Database.Procedures.iServiceInteractionsPropertyDefinitionsModify,
           Shared.iService.Database.Procedures.iServiceInteractionsPropertyDefinitionsDelete,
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

           Shared.iService.Database.Procedures.iServiceInteractionsSearchCanHandle,
           Shared.iService.Database.Procedures.iServiceInteractionsSearchCanGet,
           Shared.iService.Database.Procedures.iServiceInteractionsSearchCanApprove,
           Shared.iService.Database.Procedures.iServiceInteractionsSearchCompleteCanGet ))
          return false;


        // Added only after the procedure batch succeeds. Each constraint spans four columns, so a
        // value may repeat at different valueIndex positions but not twice at the same index for
        // the same owner and property. In the batch above,
        // iServiceInteractionsPropertiesFindOldest unions earlier IDs from both tables and returns
        // the lowest. For @interactionID 50 with matches 12 and 30 it returns 12, and with no
        // match it returns no row.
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
        // Adds propertyInt and propertyNumber to six property tables. decimal(28,10) keeps 10
        // digits after the point and 18 before, so magnitudes up to just under 10^18 fit. This
        // call must run before the next one, whose SQL writes propertyNumber in all six tables.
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

        // The delegate is attached to ContactsProperties.propertyMoney, the first entry, and the
        // other five propertyMoney entries have none. Because that one delegate copies all six
        // tables, every propertyMoney column must still be present when it runs.
        if(!TableColumn.DoUpdateTableColumn("Interaction Cases", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
          new Column("ContactsProperties", "propertyMoney", delegate(Form1.UpdateItem _item, Sample.GUI.IListBox _listBox, SolriVan.Shared.IError _ierror, SolriVan.Shared.Context _context)
          {
            try
            {
                          // Copies propertyMoney into propertyNumber for every row of all six
                          // tables with no WHERE clause, so existing propertyNumber values are
                          // overwritten, with NULL where propertyMoney is NULL. Both definition
                          // tables then switch valueSpecialType from 'money' to 'number', so no
                          // definition keeps the 'money' kind once its data has moved.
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
        // First of two index batches, with every entry's final flag false. It runs before the
        // audit ID columns and before the second batch. That batch lists
        // CI_InteractionsCasesProperties_threadID and
        // NCI_InteractionsPropertiesAudit_interactionID with flag true, on the same columns as
        // NCI_InteractionsCasesProperties_threadID and
        // CI_InteractionsPropertiesAudit_interactionID here.
        if(!Actions.Indexes.DoUpdateIndexes("Index optimizations", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
          new Index("ContactsProperties", true, Columns("contactID"), "NCI_contactID", false),
          new Index("InteractionsCasesProperties", true, Columns("threadID"),
                    "NCI_InteractionsCasesProperties_threadID", false),
          new Index("InteractionsProperties", true, Columns("interactionID"),
                    "NCI_InteractionsProperties_interactionID", false),
          new Index("InteractionsPropertiesAudit", true, Columns("interactionID"),
                    "CI_InteractionsPropertiesAudit_interactionID", false)))
          return false;

        // Adds an int IDENTITY ID column to each of the two audit tables, with false in the
        // argument that other additions set to true. The delegate on each column then passes the
        // table, the ID column and a PK_ name to CreateConstraintPrimary.
        if(!TableColumn.DoUpdateTableColumn("Index optimizations", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
          new Column("ContactsPropertiesAudit", "ID", "[int] IDENTITY", false, null, null, delegate(Form1.UpdateItem _item, Sample.GUI.IListBox _listBox, SolriVan.Shared.IError _ierror, SolriVan.Shared.Context _context)
          {
            try
            {
              // The constraint name is PK_ followed by the table name, here
              // PK_ContactsPropertiesAudit; the InteractionsPropertiesAudit delegate below follows
              // the same rule.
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

        // Most entries use the (table, bool, columns, name, flag) form. Four entries use (table,
        // columns, name, columns, flag) with a second column list, such as hash for FilesText and
        // timeStamp for the three MassMailing indexes. ContactsLogins gets both a CI_ and a U_
        // index on name, and only the U_ entry sets isUnique, through an object initializer.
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

        Shared.iService.Database.Procedures.iServiceMassMailingRecent,

          Shared.iService.Database.Procedures.iServiceMailingListListsCounts ))
         return false;

       // Reached after both index batches, the audit ID columns and the two mass mailing
       // procedures have all returned true.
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
        // InteractionsBodies stores one row per body: an identity ID as clustered key, the text in
        // nvarchar(max) data, and a type of up to 32 characters. sp_isa_ssrs_RandomAudit above
        // reads rows of type 'plain'. Only ID is keyed, so several rows may share an
        // interactionID. The two trailing arguments name the data column and the primary key
        // constraint.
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

        // Adds plainGzip and htmlGzip to SmtpOut as varbinary(max), with no fill delegate.
        if(!TableColumn.DoUpdateTableColumn("FilesText cleanup", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
           new Column("SmtpOut", "plainGzip", "[varbinary](max)", true, null, null, null),
           new Column("SmtpOut", "htmlGzip", "[varbinary](max)", true, null, null, null)))
          return false;

        // The four old procedures are removed by name before the cleanup procedure and the new
        // body procedures are defined.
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
          Shared.iService.Database.Procedures.iServiceInteractionsBodiesAdd,
          Shared.iService.Database.Procedures.iServiceInteractionsBodiesGet,
          Shared.iService.Database.Procedures.iServiceInteractionsBodiesModify, 
          Shared.iService.Database.Procedures.iServiceInteractionsBodiesDelete,
          Shared.iService.Database.Procedures.iServiceInteractionsGet,
          Shared.iService.Database.Procedures.iServiceInteractionsCompositionsCreate,
          Shared.iService.Database.Procedures.iServiceInteractionsCompositionsModify,
          Shared.iService.Database.Procedures.iServiceSmtpOutCreate,
          Shared.iService.Database.Procedures.iServiceSmtpOutNext))
         return false;

       // Reached only if the batch containing iServiceFilesTextCleanup succeeds. That procedure's
       // EXCEPT chain removes from the full FilesText ID list every ID still referenced in the six
       // listed columns, and the DELETE drops what remains. Example: with IDs 1, 2 and 3,
       // SmtpOut.bodyFileID 1 and InteractionsCompositions.noteFileID 3, only row 2 is deleted.
       // EXCEPT compares NULLs as equal, so NULL references simply drop out rather than emptying
       // the result the way NOT IN would.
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
        // This group is a single shared procedure definition, iServiceFormsDeleteEffects, and the
        // helper's result becomes the group's result.
        if(!Procedures.DoUpdateStoredProcedures("Form deletion", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,

          Shared.iService.Database.Procedures.iServiceFormsDeleteEffects))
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
        // Six shared admin procedures for contact types, departments, lists and skills go through
        // one batch, so a single false return from the helper fails the whole group.
        if(!Procedures.DoUpdateStoredProcedures("Admin delete functions", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,

          Shared.iService.Database.Procedures.iServiceContactTypesDelete,
          Shared.iService.Database.Procedures.iServiceContactTypesReassign,
          Shared.iService.Database.Procedures.iServiceDepartmentsDelete,
          Shared.iService.Database.Procedures.iServiceDepartmentsDeleteEffectAgents,
          Shared.iService.Database.Procedures.iServiceListsDelete,
          Shared.iService.Database.Procedures.iServiceSkillsDelete))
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
      // Every group below receives this context as its caller, so group contexts are built from it
      // rather than from the outer caller.
      var context = new SolriVan.Shared.Context(caller, ref nameDoUpdates);
      try
      {
        // A database already past 29 needs nothing from this class. For example, version 30
        // returns true at once, leaving version, updateCurrentIndex and haveUpdates unchanged.
        if(version > 29) return true;
        // For an older database, a Detect request becomes NoDetect for every group in this
        // version. So version 28 with Detect runs all groups as NoDetect, while 29 with Detect
        // runs them as Detect. Any other action passes through as given.
        if(version < 29 && action == Form1.UpdateAction.Detect)
          action = Form1.UpdateAction.NoDetect;

        // Groups run in this fixed order, and the first false return ends the method. In that case
        // version stays as it was, because DoUpdateVersion is never reached.
        if(!ReportsProcedures(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
          return false;

        if(!LoginTypes(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
          return false;

        // ScopeIdentity runs after LoginTypes; both use the no-type, no-delegate Column form on
        // different tables.
        if(!ScopeIdentity(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
          return false;

        if(!RawMessageReprocessing(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
          return false;

        if(!ChatAgentCount(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
          return false;

        if(!OpenID(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
          return false;

        // ContactSummary drops the ContactSummary table, so after it succeeds that table is gone
        // for every later group.
        if(!ContactSummary(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
          return false;

        if(!AttachmentNameSearch(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
          return false;

        if(!InteractionsTags(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
          return false;

        if(!RawMessageCompression(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
          return false;

        // Must precede PropertyTypes and IndexOptimization, which add columns and indexes to
        // InteractionsCasesProperties and its audit table, both created here.
        if(!InteractionCases(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
          return false;

        // PropertyTypes copies propertyMoney into propertyNumber, including on the two case
        // property tables that exist only because InteractionCases ran just before.
        if(!PropertyTypes(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
          return false;

        // IndexOptimization then reworks indexes on those same tables, including names
        // InteractionCases declared, and adds ID keys to two audit tables.
        if(!IndexOptimization(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
          return false;
        
        // FilesTextCleanup comes after IndexOptimization, whose second batch indexes the SmtpOut
        // and InteractionsEmailsBodiesDecoded file columns that the new cleanup procedure checks.
        if(!FilesTextCleanup(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
          return false;

        if(!FormDelete(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
          return false;

        // The last group. Once it succeeds, only the version step stands between the chain and
        // success.
        if(!AdminActions(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
          return false;

        // Update version number in database
        if(!Actions.Version.DoUpdateVersion(ref version, 30, action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
          return false;

        // True here means every group and the version step returned true. version then holds
        // whatever DoUpdateVersion wrote back by reference for target 30.
        return true;
      }
      catch(Exception ex)
      {
        // Group methods catch their own exceptions, so this catch mainly sees failures from the
        // version step or from this method's own checks, and returns the handler's answer.
        return ierror.ExceptionError(context, ex);
      }
    }
    #endregion DoUpdates
  }
}
