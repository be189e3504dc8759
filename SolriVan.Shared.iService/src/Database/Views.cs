/*
 * Declares the views built in a tenant database, each a static View that pairs a view name with
 * its defining SELECT text. Tenant.CreateObjects passes typeof(Views) to the view builder only
 * after tables, functions and procedures have been created, so these SELECTs can read
 * Interactions, Contacts, the audit tables and the rest. vw_InteractionActivitySummary selects
 * from vw_InteractionTypes twice and again in a subquery, so that view must already exist when the
 * summary view is created.
 */
namespace SolriVan.Shared.iService.Database
{
    /// <summary>
    /// The search views turn child rows into columns with correlated subqueries, giving NULL where
    /// a contact or interaction has no matching row. ContactSearchRecords takes one login name as
    /// Email and five contact properties chosen by fixed propertyID values, with TOP 1 keeping each
    /// to a single value. vw_InteractionTypes maps each interaction's type code to one of four
    /// category names, with any code not listed falling to 'Responses', and sets
    /// ExternalInteraction to 1 for a separate list of codes and 0 otherwise; iSAType is the
    /// InteractionTypes name for that code.
    /// </summary>
    public class Views
    {
        /// <summary>
        /// Holds no state; the views live in the static fields. vw_InteractionActivitySummary pairs
        /// an external interaction IH with the external reply IL whose responseToID points at it
        /// and whose ID is highest among such replies. assignedExternal and resolvedExternal run
        /// SELECT 1 - count(*) with a WHERE and no FROM: when the contact is NULL or listed in
        /// AgentsOptions the count is 1 and the column is 0, otherwise the column is 1.
        /// vw_ContactsAgentsList unions, without duplicates, contacts who modified another
        /// contact's audited properties or sessions, assignees and resolvers,
        /// DepartmentsSegmentsAudit modifiers and SmtpOut personalizationAgentID values.
        /// </summary>
        public Views()
        {
        }

        /// <summary>
		/// <p>Interaction records with their subjects and email addresses, used for searching.</p>
		/// </summary>
        public static SolriVan.Shared.Database.Build.Views.View interactionsSearchRecords = new SolriVan.Shared.Database.Build.Views.View(
        "InteractionsSearchRecords",
        @"SELECT 
                i.ID AS [ID],
                i.[timeStamp] AS [TimeStamp],
                i.statusID AS [StatusID],
                i.topicID AS [TopicID],
                (SELECT e.[subject] FROM InteractionsEmails e WHERE e.interactionID = i.ID) AS [SubjectEmail],
                (SELECT c.[subject] FROM InteractionsCompositions c WHERE c.interactionID = i.ID) AS [SubjectComposition],
                i.customerContactID AS [CustomerID],
                (SELECT e.[fromAddress] FROM InteractionsEmails e WHERE e.interactionID = i.ID) AS [CustomerEmail],
                (SELECT q.[fromEmail] FROM InteractionsQuestions q WHERE q.interactionID = i.ID) AS [TicketEmail],
                i.assignedToContactID AS [AssignedToID],
                i.resolvedByContactID AS [ResolvedByID],
                i.type AS [TypeID]
            FROM Interactions i"    
        );
        /// <summary>
		/// <p>Contact records with login email and basic properties, used for searching.</p>
		/// </summary>
        public static SolriVan.Shared.Database.Build.Views.View contactSearchRecords = new SolriVan.Shared.Database.Build.Views.View(
        "ContactSearchRecords",
        @"SELECT 
                c.ID, 
                (SELECT TOP 1 [name] FROM ContactsLogins l WHERE c.ID = l.contactID) AS [Email],
                (SELECT TOP 1 [propertyValue] FROM ContactsProperties p WHERE c.ID = p.contactID AND p.propertyID = 1) AS [FirstName], 
                (SELECT TOP 1 [propertyValue] FROM ContactsProperties p WHERE c.ID = p.contactID AND p.propertyID = 2) AS [MiddleInitial],
                (SELECT TOP 1 [propertyValue] FROM ContactsProperties p WHERE c.ID = p.contactID AND p.propertyID = 3) AS [LastName],
                (SELECT TOP 1 [propertyValue] FROM ContactsProperties p WHERE c.ID = p.contactID AND p.propertyID = 4) AS [Phone],
                (SELECT TOP 1 [propertyValue] FROM ContactsProperties p WHERE c.ID = p.contactID AND p.propertyID = 5) AS [Address]
            FROM Contacts c"
        );       
		/// <summary>
		/// <p>Get new random number that is used for IDs in all database tables.</p>
		/// </summary>
        public static SolriVan.Shared.Database.Build.Views.View vw_getNewRandomID = new SolriVan.Shared.Database.Build.Views.View(
        "vw_getNewRandomID",
        @"select newid() as new_id"
        );
		/// <summary>
		/// <p>Category of each interaction and whether it is an external one, derived from its type.</p>
		/// </summary>
        public static SolriVan.Shared.Database.Build.Views.View vw_InteractionTypes = new SolriVan.Shared.Database.Build.Views.View(
            "vw_InteractionTypes",
       $@"SELECT
		        Interactions.ID as interactionID,
		        interactionType = (
			        CASE
				        WHEN Interactions.type IN (11,15,16,17,19) THEN 'Compositions'
				        WHEN Interactions.type IN (5,18) THEN 'Questions'
				        WHEN Interactions.type IN (10) THEN 'FindAnswers'
				        ELSE 'Responses'
			        END
		        ),
		        (SELECT name FROM InteractionTypes WHERE InteractionTypes.ID = Interactions.type) AS iSAType,
		        ExternalInteraction = (
			        CASE
				        WHEN Interactions.type IN (1,3,5,8,11,16,17,18) THEN 1
				        ELSE 0
			        END
		        )
	        FROM
		        Interactions"
        );
		/// <summary>
		/// <p>Provides an additional information for the base interactions record.</p>
		/// </summary>
        public static SolriVan.Shared.Database.Build.Views.View vw_InteractionActivitySummary = new SolriVan.Shared.Database.Build.Views.View(
            "vw_InteractionActivitySummary",
       $@"SELECT
		        IH.ID AS interactionID,
		        IH.threadRootID AS threadRootID,
		        IL.ID AS latestID,
		        VH.iSAType AS iSAType,
		        VL.iSAType AS latestType,
		        IH.timestamp AS timeReceived,
		        IL.timestamp AS timeLatest,
		        IH.topicID AS topicID,
		        t.segmentID AS segmentID,
		        IH.statusID AS statusID,
		        IH.customerContactID AS customerContactID,
		        IH.assignedToContactID AS assignedToContactID,
		        IH.resolvedByContactID AS resolvedByContactID,
		        IH.lastToModifyContactID AS lastToModifyContactID,
		        (SELECT 1 - count(*) WHERE IH.assignedToContactID IN (SELECT contactID FROM AgentsOptions) OR IH.assignedToContactID IS NULL) AS assignedExternal,
		        (SELECT 1 - count(*) WHERE IH.resolvedByContactID IN (SELECT contactID FROM AgentsOptions) OR IH.resolvedByContactID IS NULL) AS resolvedExternal
	        FROM
		        Interactions AS IH,
                Topics AS t,
		        Interactions AS IL,
		        vw_InteractionTypes AS VH,
		        vw_InteractionTypes AS VL
	        WHERE
		        IH.ID = IL.responseToID AND
                t.ID = IH.topicID AND
		        IL.ID IN (SELECT TOP 1 A.ID FROM Interactions AS A where A.responseToID = IL.responseToID AND A.ID IN (SELECT v.interactionID FROM vw_InteractionTypes AS v where v.ExternalInteraction = 1) ORDER BY A.ID DESC) AND
		        VH.ExternalInteraction = 1 AND
		        VL.ExternalInteraction = 1 AND
		        VH.interactionID = IH.ID AND
		        VL.interactionID = IL.ID"
        );

		/// <summary>
		/// <p>IDs of contacts that have acted as agents.</p>
		/// </summary>
        public static SolriVan.Shared.Database.Build.Views.View vw_ContactsAgentsList = new SolriVan.Shared.Database.Build.Views.View(
            "vw_ContactsAgentsList",
       $@"SELECT DISTINCT modifierContactID AS contactID
                        FROM [dbo].[ContactsPropertiesAudit]
                        WHERE modifierContactID IS NOT NULL
                        AND   contactID != modifierContactID 
                    UNION 
                        SELECT DISTINCT modifierContactID  
                        FROM [dbo].[ContactsSessionsAudit]
                        WHERE modifierContactID IS NOT NULL
                        AND contactID != modifierContactID
                    UNION 
                        SELECT  DISTINCT ISA.assignedToContactID  
                        FROM [dbo].[InteractionsStatusAudit] AS ISA 
                        INNER JOIN dbo.Interactions AS I ON I.ID = ISA.ID
                        WHERE  ISA.assignedToContactID    IS NOT NULL 
                    UNION
                        SELECT DISTINCT modifierContactID 
                        FROM DepartmentsSegmentsAudit 
                    UNION
                        SELECT DISTINCT personalizationAgentID
                        FROM [dbo].[SmtpOut]
                        WHERE personalizationAgentID IS NOT NULL
                    UNION
                        SELECT distinct resolvedByContactID  
                        FROM [dbo].[Interactions]
                        WHERE resolvedByContactID IS NOT NULL
                    UNION
                        SELECT distinct assignedToContactID  
                        FROM [dbo].[Interactions]
                        WHERE assignedToContactID IS NOT NULL"
            );
    }
}
