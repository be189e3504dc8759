/*
 * Defines a database schema as data. Each public static field builds one Build.Tables.Table from
 * four kinds of input: a table name, column definitions written as T-SQL fragments, table-level
 * constraint clauses, and ForeignKeyConstraint objects. Some fields also pass Index objects. A
 * foreign key names its target table and column as strings rather than pointing at another field,
 * so the fields never read each other and the order they are declared in does not matter to C#.
 * The string references do form cycles: Segments points at Mailboxes while Mailboxes points back
 * at Segments, and Contacts and Interactions point at themselves. As a result, no ordering of
 * CREATE TABLE statements alone can satisfy every key.
 */
using System;
using Build = SolriVan.Shared.Database.Build;
using ForeignKeyConstraint = SolriVan.Shared.Database.Build.Tables.Table.ForeignKeyConstraint;

namespace SolriVan.Shared.iService.Database{
	/// <summary>
	/// Inherits the Fields, Constraints, ForeignKeys, Indexes and Columns helpers from
	/// Build.Tables, and every initializer below calls them. Index is built in two shapes here: a
	/// bool with one column set and a name, or a key column set, a name and a second column set.
	/// Every foreign key given true as its fifth argument has a name starting with FKCD_. FilesText
	/// and InteractionsBodies each pass two extra strings after their indexes: the name of a text
	/// column, then the name of their primary key constraint. Renaming either column or constraint
	/// means changing that string too.
	/// </summary>
	public class Tables: Build.Tables{

		//**************************************************************************//
		// actions (NO DEPENDENCIES)
		//**************************************************************************//
		public static Build.Tables.Table actions = new Build.Tables.Table(
			"Actions",
			Fields
			(
				"[ID] [int] IDENTITY (1, 1) NOT NULL",
				"[steps] [ntext] NULL",
				"[magic] [int] NOT NULL UNIQUE NONCLUSTERED"
			),
			Constraints
			(
				"CONSTRAINT [PK_Actions] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"
			),
			ForeignKeys()
		);

		//**************************************************************************//
		// massMailing
		//**************************************************************************//
		public static Build.Tables.Table massMailing = new Build.Tables.Table(
			"MassMailing",
			Fields
			(
				"[ID] [int] IDENTITY (1, 1) NOT NULL",
				"[websiteID] [int] NULL",
				"[agentID] [int] NULL",
				"[articleID] [int] NULL",
				"[notificationID] [int] NULL",
				"[mailingID] [int] NULL",
				"[timeStamp] [datetime] NOT NULL",
				"[mailingListID] [int] NULL",
				"[mailingListName] [nvarchar] (256) NULL",
				"[criteriaName] [nvarchar] (256) NULL",
				"[campaignID] [int] NULL",
				"[campaignName] [nvarchar] (256) NULL",
				"[messageID] [int] NULL",
				"[messageName] [nvarchar] (256) NULL",
				"[mailboxID] [int] NULL",
				"[magic] [int] NOT NULL UNIQUE NONCLUSTERED"
			),
			Constraints
			(
				"CONSTRAINT [PK_MassMailing] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"
			),
			ForeignKeys
			(
				new ForeignKeyConstraint("FK_MassMailing_agentID", "agentID", "Contacts", "ID"),
				new ForeignKeyConstraint("FK_MassMailing_mailingListID", "mailingListID", "MailingListLists", "ID"),
				new ForeignKeyConstraint("FK_MassMailing_mailingID", "mailingID", "MassMailingMailings", "ID"),
				new ForeignKeyConstraint("FK_MassMailing_articleID", "articleID", "Interactions", "ID"),
				new ForeignKeyConstraint("FK_MassMailing_campaignID", "campaignID", "MassMailingCampaigns", "ID"),
				new ForeignKeyConstraint("FK_MassMailing_messageID", "messageID", "MassMailingMessages", "ID"),
				new ForeignKeyConstraint("FK_MassMailing_mailboxID", "mailboxID", "Mailboxes", "ID"),
				new ForeignKeyConstraint("FK_MassMailing_notificationID", "notificationID", "AutoResponses", "ID")
			),
			Indexes
			(
				new Build.Tables.Table.Index(Columns("messageID"), "NCI_MassMailing_messageID_timeStamp", Columns("timeStamp")),
				new Build.Tables.Table.Index(Columns("mailingListID"), "NCI_MassMailing_mailingListID_timeStamp", Columns("timeStamp")),
				new Build.Tables.Table.Index(Columns("mailingID"), "NCI_MassMailing_mailingID_timeStamp", Columns("timeStamp"))
			)
		);

		//**************************************************************************//
		// massMailingOut
		//**************************************************************************//
		public static Build.Tables.Table massMailingOut = new Build.Tables.Table(
			"MassMailingOut",
			Fields
			(
				"[ID] [int] IDENTITY (1, 1) NOT NULL",
				"[mailingID] [int] NOT NULL",
				"[contactID] [int] NOT NULL",
				"[interactionID] [int] NULL",
				"[isProcessed] [bit] NOT NULL DEFAULT (0)"
			),
			Constraints
			(
				"CONSTRAINT [PK_MassMailingOut] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"
			),
			ForeignKeys
			(
				new ForeignKeyConstraint("FK_MassMailingOut_mailingID", "mailingID", "MassMailing", "ID"),
				new ForeignKeyConstraint("FK_MassMailingOut_interactionID", "interactionID", "Interactions", "ID"),
				new ForeignKeyConstraint("FKCD_MassMailingOut_contactID", "contactID", "Contacts", "ID", true)
			)
		);

		//**************************************************************************//
		// massMailingLinks
		//**************************************************************************//
		public static Build.Tables.Table massMailingLinks = new Build.Tables.Table(
			"MassMailingLinks",
			Fields
			(
				"[ID] [int] IDENTITY (1, 1) NOT NULL",
				"[mailingID] [int] NULL",
				"[interactionID] [int] NULL",
				"[name] [nvarchar] (128) NOT NULL",
				"[destUrl] [nvarchar] (1024) NOT NULL",
				"[salt] [nvarchar] (128) NOT NULL",
				"[magic] [int] NOT NULL UNIQUE NONCLUSTERED"
			),
			Constraints
			(
				"CONSTRAINT [PK_MassMailingLinks] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"
			),
			ForeignKeys
			(
				new ForeignKeyConstraint("FK_MassMailingLinks_mailingID", "mailingID", "MassMailing", "ID"),
				new ForeignKeyConstraint("FK_MassMailingLinks_interactionID", "interactionID", "Interactions", "ID")
			),
			Indexes
			(
				new Build.Tables.Table.Index(Columns("interactionID"), "NCI_MassMailingLinks_interactionID_ID", Columns("ID"))
			)
		);

		//**************************************************************************//
		// massMailingClicks
		//**************************************************************************//
		public static Build.Tables.Table massMailingClicks = new Build.Tables.Table(
			"MassMailingClicks",
			Fields
			(
				"[linkID] [int] NOT NULL",
				"[contactID] [int] NOT NULL",
				"[value] [nvarchar] (256) NULL",
				"[timeStamp] [datetime] NOT NULL"
			),
			Constraints(),
			ForeignKeys
			(
				new ForeignKeyConstraint("FK_MassMailingClicks_linkID", "linkID", "MassMailingLinks", "ID"),
				new ForeignKeyConstraint("FKCD_MassMailingClicks_contactID", "contactID", "Contacts", "ID", true)
			)
		);

		//**************************************************************************//
		// mailingListLists
		//**************************************************************************//
		public static Build.Tables.Table mailingListLists = new Build.Tables.Table(
			"MailingListLists",
			Fields
			(
				"[ID] [int] IDENTITY (1, 1) NOT NULL",
				"[name] [nvarchar] (256) NOT NULL",
				"[description] [nvarchar] (1024) NULL",
				"[isShownMyAccount] [bit] NOT NULL CONSTRAINT [DF_MailingListLists_isShownMyAccount] DEFAULT (0)",
				"[magic] [int] NOT NULL UNIQUE NONCLUSTERED"
			),
			Constraints
			(
				"CONSTRAINT [PK_MailingListLists] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"
			),
			ForeignKeys()
		);

		//**************************************************************************//
		// mailingListListsSegments
		//**************************************************************************//
		public static Build.Tables.Table mailingListListsSegments = new Build.Tables.Table(
			"MailingListListsSegments",
			Fields
			(
				"[listID] [int] NOT NULL",
				"[segmentID] [int] NOT NULL"
			),
			Constraints
			(
				"CONSTRAINT [U_MailingListListsSegments_listIDSegmentID] UNIQUE NONCLUSTERED ([listID], [segmentID])"
			),
			ForeignKeys(
				new ForeignKeyConstraint("FK_MailingListListsSegments_listID", "listID", "MailingListLists", "ID"),
				new ForeignKeyConstraint("FK_MailingListListsSegments_segmentID", "segmentID", "Segments", "ID")
			)
		);

		//**************************************************************************//
		// massMailingCriteria
		//**************************************************************************//
		public static Build.Tables.Table massMailingCriteria = new Build.Tables.Table(
			"MassMailingCriteria",
			Fields
			(
				"[ID] [int] IDENTITY (1, 1) NOT NULL",
				"[name] [nvarchar] (256) NOT NULL",
				"[description] [nvarchar] (1024) NULL",
				"[magic] [int] NOT NULL UNIQUE NONCLUSTERED"
			),
			Constraints
			(
				"CONSTRAINT [PK_MassMailingCriteria] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"
			),
			ForeignKeys()
		);

		//**************************************************************************//
		// massMailingCriteriaSegments
		//**************************************************************************//
		public static Build.Tables.Table massMailingCriteriaSegments = new Build.Tables.Table(
			"MassMailingCriteriaSegments",
			Fields
			(
				"[criteriaID] [int] NOT NULL",
				"[segmentID] [int] NOT NULL"
			),
			Constraints
			(
				"CONSTRAINT [U_MassMailingCriteriaSegments_criteriaIDSegmentID] UNIQUE NONCLUSTERED ([criteriaID], [segmentID])"
			),
			ForeignKeys
			(
				new ForeignKeyConstraint("FK_MassMailingCriteriaSegments_criteriaID", "criteriaID", "MassMailingCriteria", "ID"),
				new ForeignKeyConstraint("FK_MassMailingCriteriaSegments_segmentID", "segmentID", "Segments", "ID")
			),
			Indexes
			(
				new Build.Tables.Table.Index(true, Columns("criteriaID"), "NCI_MassMailingCriteriaSegments_criteriaID")
			)
		);

		//**************************************************************************//
		// massMailingCriteriaField
		//**************************************************************************//
		public static Build.Tables.Table massMailingCriteriaField = new Build.Tables.Table(
			"MassMailingCriteriaField",
			Fields
			(
				"[criteriaID] [int] NULL",
				"[mailingID] [int] NULL",
				"[where] [nvarchar] (16) NOT NULL",
				"[fieldID] [nvarchar] (32) NOT NULL",
				"[searchString] [nvarchar] (128) NOT NULL",
				"[group] [int] NOT NULL",
				"[order] [int] NOT NULL"
			),
			Constraints
			(
			),
			ForeignKeys
			(
				new ForeignKeyConstraint("FK_MassMailingCriteriaField_criteriaID", "criteriaID", "MassMailingCriteria", "ID")
			),
			Indexes
			(
				new Build.Tables.Table.Index(true, Columns("criteriaID"), "NCI_MassMailingCriteriaField_criteriaID")
			)
		);

		//**************************************************************************//
		// massMailingMessages
		//**************************************************************************//
		public static Build.Tables.Table massMailingMessages = new Build.Tables.Table(
			"MassMailingMessages",
			Fields
			(
				"[ID] [int] IDENTITY (1, 1) NOT NULL",
				"[name] [nvarchar] (128) NOT NULL",
				"[description] [nvarchar] (1024) NULL",
				"[isSecure] [bit] NOT NULL CONSTRAINT [DF_MassMailingMessages_isSecure] DEFAULT (0)",
				"[subject] [nvarchar] (256) NOT NULL",
				"[addRefNum] [bit] NOT NULL CONSTRAINT [DF_MassMailingMessages_addRefNum] DEFAULT (0)",
				"[topicID] [int] NULL",
				"[body] [ntext] NOT NULL",
				"[bodyHtml] [ntext] NULL",
				"[magic] [int] NOT NULL UNIQUE NONCLUSTERED"
			),
			Constraints
			(
				"CONSTRAINT [PK_MassMailingMessages] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"
			),
			ForeignKeys
			(
				new ForeignKeyConstraint("FK_MassMailingMessages_topicID", "topicID", "Topics", "ID")
			)
		);

		//**************************************************************************//
		// massMailingMailings
		//**************************************************************************//
		public static Build.Tables.Table massMailingMailings = new Build.Tables.Table(
			"MassMailingMailings",
			Fields
			(
				"[ID] [int] IDENTITY (1, 1) NOT NULL",
				"[name] [nvarchar] (128) NOT NULL",
				"[description] [nvarchar] (1024) NULL",
				"[listID] [int] NULL",
				"[messageID] [int] NULL",
				"[mailboxID] [int] NULL",
				"[magic] [int] NOT NULL UNIQUE NONCLUSTERED"
			),
			Constraints
			(
				"CONSTRAINT [PK_MassMailingMailings] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"
			),
			ForeignKeys
			(
				new ForeignKeyConstraint("FK_MassMailingMailings_listID", "listID", "MailingListLists", "ID"),
				new ForeignKeyConstraint("FK_MassMailingMailings_mailboxID", "mailboxID", "Mailboxes", "ID"),
				new ForeignKeyConstraint("FK_MassMailingMailings_messageID", "messageID", "MassMailingMessages", "ID")
			)
		);

		//**************************************************************************//
		// massMailingCampaigns
		//**************************************************************************//
		public static Build.Tables.Table massMailingCampaigns = new Build.Tables.Table(
			"MassMailingCampaigns",
			Fields
			(
				"[ID] [int] IDENTITY (1, 1) NOT NULL",
				"[name] [nvarchar] (128) NOT NULL",
				"[description] [nvarchar] (1024) NULL",
				"[isShownMyAccount] [bit] NOT NULL CONSTRAINT [DF_MassMailingCampaigns_isShownMyAccount] DEFAULT (0)",
				"[magic] [int] NOT NULL UNIQUE NONCLUSTERED"
			),
			Constraints
			(
				"CONSTRAINT [PK_MassMailingCampaigns] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"
			),
			ForeignKeys()
		);

		//**************************************************************************//
		// massMailingCampaignsSegments
		//**************************************************************************//
		public static Build.Tables.Table massMailingCampaignsSegments = new Build.Tables.Table(
			"MassMailingCampaignsSegments",
			Fields
			(
				"[campaignID] [int] NOT NULL",
				"[segmentID] [int] NOT NULL"
			),
			Constraints
			(
			),
			ForeignKeys
			(
				new ForeignKeyConstraint("FK_MassMailingCampaignsSegments_listID", "campaignID", "MassMailingCampaigns", "ID"),
				new ForeignKeyConstraint("FK_MassMailingCampaignsSegments_segmentID", "segmentID", "Segments", "ID")
			)
		);

		//**************************************************************************//
		// massMailingCampaignsEvents
		//**************************************************************************//
		public static Build.Tables.Table massMailingCampaignsEvents = new Build.Tables.Table(
			"MassMailingCampaignsEvents",
			Fields
			(
				"[ID] [int] IDENTITY (1, 1) NOT NULL",
				"[campaignID] [int] NOT NULL",
				"[dayOffset] [int] NOT NULL",
				"[messageID] [int] NOT NULL",
				"[mailboxID] [int] NOT NULL"
			),
			Constraints
			(
				"CONSTRAINT [PK_MassMailingCampaignsEvents] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"
			),
			ForeignKeys
			(
				new ForeignKeyConstraint("FK_MassMailingCampaignsEvents_campaignID", "campaignID", "MassMailingCampaigns", "ID"),
				new ForeignKeyConstraint("FK_MassMailingCampaignsEvents_messageID", "messageID", "MassMailingMessages", "ID"),
				new ForeignKeyConstraint("FK_MassMailingCampaignsEvents_mailboxID", "mailboxID", "Mailboxes", "ID")
			)
		);

		//**************************************************************************//
		// massMailingCampaignsStatus
		//**************************************************************************//
		public static Build.Tables.Table massMailingCampaignsStatus = new Build.Tables.Table(
			"MassMailingCampaignsStatus",
			Fields
			(
				"[campaignID] [int] NOT NULL",
				"[contactID] [int] NOT NULL",
				"[joinDate] [datetime] NOT NULL",
				"[dayOffset] [int] NULL"
			),
			Constraints(
			),
			ForeignKeys(
				new ForeignKeyConstraint("FK_MassMailingCampaignsStatus_campaignID", "campaignID", "MassMailingCampaigns", "ID"),
				new ForeignKeyConstraint("FKCD_MassMailingCampaignsStatus_contactID", "contactID", "Contacts", "ID", true)
			)
		);

		//**************************************************************************//
		// accessRights
		//**************************************************************************//
		public static Build.Tables.Table accessRights = new Build.Tables.Table(
			"AccessRights",
			Fields
			(
				"[ID] [int] IDENTITY (1, 1) NOT NULL",
				"[name] [nvarchar] (128) NOT NULL UNIQUE NONCLUSTERED"
			),
			Constraints
			(
				"CONSTRAINT [PK_AccessRights] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"
			),
			ForeignKeys()
		);

		//**************************************************************************//
		// additionalDetails
		//**************************************************************************//
		public static Build.Tables.Table additionalDetails = new Build.Tables.Table(
			"AdditionalDetails",
			Fields
			(
				"[ID] [int] IDENTITY (1, 1) NOT NULL",
				"[name] [nvarchar] (128) NOT NULL UNIQUE NONCLUSTERED"
			),
			Constraints
			(
				"CONSTRAINT [PK_AdditionalDetails] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"
			),
			ForeignKeys()
		);

		//**************************************************************************//
		// additionalDetailsValues
		//**************************************************************************//
		public static Build.Tables.Table additionalDetailsValues = new Build.Tables.Table(
			"AdditionalDetailsValues",
			Fields
			(
				"[additionalDetailID] [int] NOT NULL",
				"[value] [nvarchar] (128) NOT NULL"
			),
			Constraints(
				"CONSTRAINT [U_AdditionalDetailsValues_TypeValue] UNIQUE NONCLUSTERED ([additionalDetailID], [value])"
			),
			ForeignKeys
			(
				new ForeignKeyConstraint("FK_AdditionalDetailsValues_additionalDetailID", "additionalDetailID", "AdditionalDetails", "ID")
			)
		);

		//**************************************************************************//
		// agentsDepartments
		//**************************************************************************//
		public static Build.Tables.Table agentsDepartments = new Build.Tables.Table(
			"AgentsDepartments",
			Fields
			(
				"[contactID] [int] NOT NULL",
				"[departmentID] [int] NOT NULL"
			),
			Constraints
			(
				"CONSTRAINT [U_AgentsDepartments_contactIDSkillID] UNIQUE NONCLUSTERED ([contactID], [departmentID])"
			),
			ForeignKeys
			(
				new ForeignKeyConstraint("FKCD_AgentsDepartments_contactID", "contactID", "Contacts", "ID", true),
				new ForeignKeyConstraint("FK_AgentsDepartments_departmentID", "departmentID", "Departments", "ID")
			)
		);

		//**************************************************************************//
		// agentsOptions
		//**************************************************************************//
		public static Build.Tables.Table agentsOptions = new Build.Tables.Table(
			"AgentsOptions",
			Fields
			(
				"[contactID] [int] NOT NULL UNIQUE NONCLUSTERED",
				"[lastTimeQueued] [datetime] NULL",
				"[isAvailable] [bit] NOT NULL CONSTRAINT [DF_AgentsOptions_isAvailable] DEFAULT (0)",
				"[maxChats] [int] NOT NULL CONSTRAINT [DF_AgentsOptions_maxChats] DEFAULT (4)"
			),
			Constraints(
			),
			ForeignKeys
			(
				new ForeignKeyConstraint("FKCD_AgentsOptions_contactID", "contactID", "Contacts", "ID", true)
			)
		);

		//**************************************************************************//
		// agentsAvailabilityAudit
		//**************************************************************************//
		public static Build.Tables.Table agentsAvailabilityAudit = new Build.Tables.Table(
			"AgentsAvailabilityAudit",
			Fields
			(
				"[ID] [int] IDENTITY (1, 1) NOT NULL",
				"[modifyTime] [datetime] NOT NULL",
				"[modifierContactID] [int] NULL",
				"[contactID] [int] NOT NULL",
				"[isAvailable] [bit] NOT NULL"
			),
			Constraints
			(
				"CONSTRAINT [PK_AgentsAvailabilityAudit] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"
			),
			ForeignKeys
			(
				new ForeignKeyConstraint("FK_AgentsAvailabilityAudit_contactID", "contactID", "Contacts", "ID"),
				new ForeignKeyConstraint("FK_AgentsAvailabilityAudit_modifierContactID", "modifierContactID", "Contacts", "ID")
			)
		);

		//**************************************************************************//
		// agentSegments
		//**************************************************************************//
		public static Build.Tables.Table agentsSegments = new Build.Tables.Table(
			"AgentsSegments",
			Fields
			(
				"[contactID] [int] NOT NULL",
				"[segmentID] [int] NOT NULL"
			),
			Constraints(
				"CONSTRAINT [U_AgentsSegemnts_contactIDSegmentID] UNIQUE NONCLUSTERED ([contactID], [segmentID])"
			),
			ForeignKeys
			(
				new ForeignKeyConstraint("FKCD_AgentsSegments_contactID", "contactID", "Contacts", "ID", true),
				new ForeignKeyConstraint("FK_AgentsSegments_segmentID", "segmentID", "Segments", "ID")
			)
		);

		//**************************************************************************//
		// agentsSkills
		//**************************************************************************//
		public static Build.Tables.Table agentsSkills = new Build.Tables.Table(
			"AgentsSkills",
			Fields
			(
				"[contactID] [int] NOT NULL",
				"[skillID] [int] NOT NULL"
			),
			Constraints
			(
				"CONSTRAINT [U_AgentsSkills_contactIDSkillID] UNIQUE NONCLUSTERED ([contactID], [skillID])"
			),
			ForeignKeys
			(
				new ForeignKeyConstraint("FKCD_AgentsSkills_contactID", "contactID", "Contacts", "ID", true),
				new ForeignKeyConstraint("FK_AgentsSkills_skillID", "skillID", "Skills", "ID")
			)
		);

		//**************************************************************************//
		// alerts
		//**************************************************************************//
		public static Build.Tables.Table alerts = new Build.Tables.Table(
			"Alerts",
			Fields
			(
				"[ID] [int] IDENTITY (1, 1) NOT NULL",
				"[name] [nvarchar] (128) NOT NULL",
				"[enabled] [bit] NOT NULL DEFAULT (0)",
				"[lastSent] [datetime] NULL",
				"[frequencyMinutes] [int] NOT NULL DEFAULT (15)",
				"[isAndNotOr] [bit] NOT NULL DEFAULT (1)",
				"[actionID] [int] NULL"
			),
			Constraints
			(
				"CONSTRAINT [PK_Alerts] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"
			),
			ForeignKeys
			(
				new ForeignKeyConstraint("FK_Alerts_actionID", "actionID", "Actions", "ID")
			)
		);

		//**************************************************************************//
		// alertsConditions
		//**************************************************************************//
		public static Build.Tables.Table alertsConditions = new Build.Tables.Table(
			"AlertsConditions",
			Fields
			(
				"[ownerAlertID] [int] NOT NULL",
				"[order] [int] NOT NULL",
				"[conditionUnansweredID] [int] NULL"
			),
			Constraints(
				"CONSTRAINT [U_AlertsConditions_ownerAlertIDOrder] UNIQUE NONCLUSTERED ([ownerAlertID], [order])"
			),
			ForeignKeys(
				new ForeignKeyConstraint("FK_AlertsConditions_ownerAlertID", "ownerAlertID", "Alerts", "ID"),
				new ForeignKeyConstraint("FK_AlertsConditions_conditionUnansweredID", "conditionUnansweredID", "AlertsConditionsUnanswered", "ID")
			)
		);

		//**************************************************************************//
		// alertsConditionsUnanswered
		//**************************************************************************//
		public static Build.Tables.Table alertsConditionsUnanswered = new Build.Tables.Table(
			"AlertsConditionsUnanswered",
			Fields
			(
				"[ID] [int] IDENTITY (1, 1) NOT NULL",
				"[minutes] [int] NOT NULL"
			),
			Constraints
			(
				"CONSTRAINT [PK_AlertsConditionsUnanswered] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"
			),
			ForeignKeys()
		);

		//**************************************************************************//
		// alertsConditionsUnansweredTopic
		//**************************************************************************//
		public static Build.Tables.Table alertsConditionsUnansweredTopic = new Build.Tables.Table(
			"AlertsConditionsUnansweredTopics",
			Fields
			(
				"[conditionUnansweredID] [int] NOT NULL",
				"[topicID] [int] NOT NULL"
			),
			Constraints
			(
				"CONSTRAINT [U_AlertsConditionsUnansweredTopics_conditionUnansweredIDTopicID] UNIQUE NONCLUSTERED ([conditionUnansweredID], [topicID])"
			),
			ForeignKeys
			(
				new ForeignKeyConstraint("FK_AlertsConditionsUnansweredTopics_conditionUnansweredID", "conditionUnansweredID", "AlertsConditionsUnanswered", "ID"),
				new ForeignKeyConstraint("FK_AlertsConditionsUnansweredTopics_topicID", "topicID", "Topics", "ID")
			)
		);

		//**************************************************************************//
		// autoResponses
		//**************************************************************************//
		public static Build.Tables.Table autoResponses = new Build.Tables.Table(
			"AutoResponses",
			Fields
			(
				"[ID] [int] IDENTITY (1, 1) NOT NULL",
				"[ownerSegmentID] [int] NOT NULL",
				"[name] [nvarchar] (128) NOT NULL",
				"[description] [nvarchar] (256) NULL",
				"[subject] [nvarchar] (256) NOT NULL",
				"[bodyHtml] [ntext] NULL",
				"[noReply] [bit] NOT NULL DEFAULT (0)"
			),
			Constraints
			(
				"CONSTRAINT [PK_AutoResponses] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]",
				"CONSTRAINT [U_AutoResponses_ownerSegmentIDName] UNIQUE NONCLUSTERED ([ownerSegmentID], [name])"
			),
			ForeignKeys
			(
				new ForeignKeyConstraint("FK_AutoResponses_ownerSegmentID", "ownerSegmentID", "Segments", "ID")
			)
		);

		//**************************************************************************//
		// autoResponsesIncludeList
		//**************************************************************************//
		public static Build.Tables.Table autoResponsesIncludeList = new Build.Tables.Table(
			"AutoResponsesIncludeList",
			Fields
			(
				"[responseID] [int] NOT NULL",
				"[listName] [nvarchar] (256) NOT NULL"
			),
			Constraints(
				"CONSTRAINT [U_AutoResponsesIncludeList_responseIDlistName] UNIQUE NONCLUSTERED ([responseID], [listName])"
			),
			ForeignKeys
			(
				new ForeignKeyConstraint("FK_AutoResponseIncludeList_responseID", "responseID", "AutoResponses", "ID")
			)
		);

		//**************************************************************************//
		// stockResponses
		//**************************************************************************//
		public static Build.Tables.Table stockResponses = new Build.Tables.Table(
			"StockResponses",
			Fields
			(
				"[ID] [int] IDENTITY (1, 1) NOT NULL",
				"[ownerSegmentID] [int] NULL",
				"[ownerContactID] [int] NULL",
				"[name] [nvarchar] (256) NOT NULL",
				"[description] [nvarchar] (256) NULL",
				"[bodyHtml] [ntext] NULL"
			),
			Constraints
			(
				"CONSTRAINT [PK_StockResponses] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"
			),
			ForeignKeys
			(
				new ForeignKeyConstraint("FK_StockResponses_ownerSegmentID", "ownerSegmentID", "Segments", "ID"),
				new ForeignKeyConstraint("FKCD_StockResponses_ownerContactID", "ownerContactID", "Contacts", "ID", true)
			)
		);

		//**************************************************************************//
		// configuration
		//**************************************************************************//
		public static Build.Tables.Table configuration = new Build.Tables.Table(
			"Configuration",
			Fields
			(
				"[name] [nvarchar] (256) NOT NULL",
				"[application] [nvarchar] (256) NOT NULL",
				"[websiteID] [int] NULL",
				"[json] [nvarchar] (max) NOT NULL"
			),
			Constraints
			(
				"CONSTRAINT [U_Configuration_nameApplicationWebsiteID] UNIQUE NONCLUSTERED ([name], [application], [websiteID])"
			),
			ForeignKeys
			(
				new ForeignKeyConstraint("FK_Configuration_websiteID", "websiteID", "Websites", "ID")
			)
		);

		//**************************************************************************//
		// contacts
		//**************************************************************************//
		public static Build.Tables.Table contacts = new Build.Tables.Table(
			"Contacts",
			Fields
			(
				"[ID] [int] IDENTITY (1, 1) NOT NULL",
				"[organizationID] [int] NULL",
				"[typeID] [int] NOT NULL"
			),
			Constraints
			(
				"CONSTRAINT [PK_Contacts] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"
			),
			ForeignKeys
			(
				new ForeignKeyConstraint("FK_Contacts_organizationID", "organizationID", "Contacts", "ID"),
				new ForeignKeyConstraint("FK_Contacts_typeID", "typeID", "ContactTypes", "ID")
			),
			Indexes
			(
				new Build.Tables.Table.Index(true, Columns("typeID"), "NCI_Contacts_typeID")
			)
		);

		//**************************************************************************//
		// contactsLogins
		//**************************************************************************//
		public static Build.Tables.Table contactsLogins = new Build.Tables.Table(
			"ContactsLogins",
			Fields
			(
				"[contactID] [int] NOT NULL",
				"[name] [varchar] (128) NOT NULL UNIQUE NONCLUSTERED",
				"[type] [nvarchar] (32) NULL",
				"[bounceMessageID] [int] NULL"
			),
			Constraints(
			),
			ForeignKeys
			(
				new ForeignKeyConstraint("FKCD_ContactsLogins_contactID", "contactID", "Contacts", "ID", true)
			),
			Indexes
			(
				new Build.Tables.Table.Index(true, Columns("contactID"), "NCI_ContactsLogins_contactID"),
				new Build.Tables.Table.Index(false, Columns("name"), "CI_ContactsLogins_name")
			)
		);

		//**************************************************************************//
		// ContactsPasswords
		//**************************************************************************//
		public static Build.Tables.Table contactsPassword = new Build.Tables.Table(
			"ContactsPassword",
			Fields
			(
				"[contactID] [int] NOT NULL UNIQUE NONCLUSTERED",
				"[saltGuid] [nvarchar] (128) NOT NULL",
				"[passwordHash] [varchar] (128) NOT NULL",
				"[resetGuid] [nvarchar] (128) NULL",
				"[resetTime] [datetime] NULL",
				"[resetIP] [nvarchar] (16) NULL"
			),
			Constraints(
			),
			ForeignKeys
			(
				new ForeignKeyConstraint("FKCD_ContactsPassword_contactID", "contactID", "Contacts", "ID", true)
			)
		);

		//**************************************************************************//
		// contactsProperties
		//**************************************************************************//
		public static Build.Tables.Table contactsProperties = new Build.Tables.Table(
			"ContactsProperties",
			Fields
			(
				"[contactID] [int] NOT NULL",
				"[propertyID] [int] NOT NULL",
				"[propertyValue] [nvarchar] (450) NULL",
				"[propertyDate] [datetime] NULL",
				"[propertyDatetime] [datetime2] NULL",
				"[propertyInt] [int] NULL",
				"[propertyNumber] [decimal](28,10) NULL",
				"[valueDescription] [nvarchar] (128) NULL",
				"[valueIndex] [int] NOT NULL"
			),
			Constraints(
			),
			ForeignKeys
			(
				new ForeignKeyConstraint("FKCD_ContactsProperties_contactID", "contactID", "Contacts", "ID", true),
				new ForeignKeyConstraint("FK_ContactsProperties_propertyID", "propertyID", "ContactPropertyDefinitions", "ID")
			),
			Indexes
			(
				new Build.Tables.Table.Index(false, Columns("contactID"), "CI_ContactsProperties_contactID"),
				new Build.Tables.Table.Index(true, Columns("propertyID"), "NCI_propertyID"),
				new Build.Tables.Table.Index(true, Columns("propertyValue"), "NCI_propertyValue")
			)
		);

		//**************************************************************************//
		// contactsPropertiesAudit
		//**************************************************************************//
		public static Build.Tables.Table contactsPropertiesAudit = new Build.Tables.Table(
			"ContactsPropertiesAudit",
			Fields
			(
				"[ID] [int] IDENTITY (1, 1) NOT NULL",
				"[timeStamp] [datetime] NOT NULL",
				"[modifierContactID] [int] NULL",
				"[contactID] [int] NOT NULL",
				"[propertyID] [int] NULL",
				"[specialField] [nvarchar] (32) NULL",
				"[created] [bit] NOT NULL",
				"[propertyValue] [nvarchar] (450) NULL",
				"[propertyDate] [datetime] NULL",
				"[propertyDatetime] [datetime2] NULL",
				"[propertyInt] [int] NULL",
				"[propertyNumber] [decimal](28,10) NULL",
				"[valueDescription] [nvarchar] (128) NULL",
				"[description] [nvarchar] (256) NULL"
			),
			Constraints(
				"CONSTRAINT [PK_ContactsPropertiesAudit] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"
			),
			ForeignKeys
			(
				new ForeignKeyConstraint("FK_ContactsPropertiesAudit_modifierContactID", "modifierContactID", "Contacts", "ID"),
				new ForeignKeyConstraint("FKCD_ContactsPropertiesAudit_contactID", "contactID", "Contacts", "ID", true),
				new ForeignKeyConstraint("FK_ContactsPropertiesAudit_propertyID", "propertyID", "ContactPropertyDefinitions", "ID")
			),
			Indexes
			(
				new Build.Tables.Table.Index(true, Columns("contactID"), "NCI_ContactsPropertiesAudit_contactID")
			)
		);

		//**************************************************************************//
		// ContactsSegments
		//**************************************************************************//
		public static Build.Tables.Table contactsSegments = new Build.Tables.Table(
			"ContactsSegments",
			Fields
			(
				"[contactID] [int] NOT NULL",
				"[segmentID] [int] NOT NULL"
			),
			Constraints("CONSTRAINT [U_ContactSegemnts_contactIDSegmentID] UNIQUE NONCLUSTERED ([contactID], [segmentID])"
			),
			ForeignKeys
			(
				new ForeignKeyConstraint("FKCD_ContactsSegments_contactID", "contactID", "Contacts", "ID", true),
				new ForeignKeyConstraint("FK_ContactsSegments_segmentID", "segmentID", "Segments", "ID")
			)
		);

		//**************************************************************************//
		// contactsSessions
		//**************************************************************************//
		public static Build.Tables.Table contactsSessions = new Build.Tables.Table(
			"ContactsSessions",
			Fields
			(
				"[contactID] [int] NOT NULL UNIQUE NONCLUSTERED",
				"[isActive] [bit] NOT NULL",
				"[lastActivity] [datetime] NOT NULL"
			),
			Constraints(),
			ForeignKeys(
				new ForeignKeyConstraint("FKCD_ContactsSessions_contactID", "contactID", "Contacts", "ID", true)
			),
			Indexes(
				new Build.Tables.Table.Index(false, Columns("contactID"), "CI_ContactsSessions_contactID")
			)
		);

		//**************************************************************************//
		// contactsSessionsAudit
		//**************************************************************************//
		public static Build.Tables.Table contactsSessionsAudit = new Build.Tables.Table(
			"ContactsSessionsAudit",
			Fields
			(
				"[ID] [int] IDENTITY(1, 1) NOT NULL",
				"[modifyTime] [datetime] NOT NULL",
				"[modifierContactID] [int] NULL",
				"[contactID] [int] NOT NULL",
				"[isActive] [int] NOT NULL",
				"[lastActivity] [datetime] NOT NULL"
			),
			Constraints(),
			ForeignKeys
			(
				new ForeignKeyConstraint("FKCD_ContactsSessionsAudit_contactID", "contactID", "Contacts", "ID", true),
				new ForeignKeyConstraint("FK_ContactsSessionsAudit_modifierContactID", "modifierContactID", "Contacts", "ID")
			)
		);

		//**************************************************************************//
		// contactPropertyDefinitions
		//**************************************************************************//
		public static Build.Tables.Table contactPropertyDefinitions = new Build.Tables.Table(
			"ContactPropertyDefinitions",
			Fields
			(
				"[ID] [int] IDENTITY (1, 1) NOT NULL",
				"[name] [nvarchar] (128) NOT NULL UNIQUE NONCLUSTERED",
				"[ownerSegmentID] [int] NOT NULL",
				"[valueAdditionalDetailID] [int] NULL",
				"[valueContactPropertyDefinitionID] [int] NULL",
				"[valueSpecialType] [nvarchar] (128) NULL",
				"[allowMultiple] [bit] NOT NULL DEFAULT (0)",
				"[hasDescriptions] [bit] NOT NULL DEFAULT (1)",
				"[descriptionAdditionalDetailID] [int] NULL",
				"[isMultiLine] [bit] NOT NULL DEFAULT (0)",
				"[isShared] [bit] NOT NULL DEFAULT (0)",
				"[isOwnerViewable] [bit] NOT NULL DEFAULT (0)",
				"[isOwnerEditable] [bit] NOT NULL DEFAULT (0)",
				"[isAgentSetting] [bit] NOT NULL DEFAULT (0)",
				"[tenantDefaultValue] [nvarchar] (450) NULL"
			),
			Constraints
			(
				"CONSTRAINT [PK_ContactPropertyDefinitions] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"
			),
			ForeignKeys
			(
				new ForeignKeyConstraint("FK_ContactPropertyDefinitions_valueAdditionalDetailID", "valueAdditionalDetailID", "AdditionalDetails", "ID"),
				new ForeignKeyConstraint("FK_ContactPropertyDefinitions_valueContactPropertyDefinitionID", "valueContactPropertyDefinitionID", "ContactPropertyDefinitions", "ID"),
				new ForeignKeyConstraint("FK_ContactPropertyDefinitions_descriptionAdditionalDetailID", "descriptionAdditionalDetailID", "AdditionalDetails", "ID"),
				new ForeignKeyConstraint("FK_ContactPropertyDefinitions_ownerSegmentID", "ownerSegmentID", "Segments", "ID")
			)
		);

		//**************************************************************************//
		// contactSummaryGroups
		//**************************************************************************//
		public static Build.Tables.Table contactSummaryGroups = new Build.Tables.Table(
			"ContactSummaryGroups",
			Fields
			(
				"[name] [nvarchar] (1024) NOT NULL UNIQUE NONCLUSTERED",
				"[label] [nvarchar] (1024) NULL",
				"[htmlBefore] [ntext] NULL",
				"[htmlAfter] [ntext] NULL"
			),
			Constraints(
			),
			ForeignKeys()
		);

		//**************************************************************************//
		// contactTypes
		//**************************************************************************//
		public static Build.Tables.Table contactTypes = new Build.Tables.Table(
			"ContactTypes",
			Fields
			(
				"[ID] [int] IDENTITY (1, 1) NOT NULL",
				"[typeName] [nvarchar] (128) NOT NULL UNIQUE NONCLUSTERED"
			),
			Constraints
			(
				"CONSTRAINT [PK_ContactTypes] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"
			),
			ForeignKeys()
		);

		//**************************************************************************//
		// contactWindowsNames
		//**************************************************************************//
		public static Build.Tables.Table contactWindowsNames = new Build.Tables.Table(
			"ContactWindowsNames",
			Fields
			(
				"[contactID] [int] NOT NULL UNIQUE NONCLUSTERED",
				"[windowsName] [varchar] (128) NOT NULL UNIQUE NONCLUSTERED"
			),
			Constraints
			(
			),
			ForeignKeys
			(
				new ForeignKeyConstraint("FKCD_ContactWindowsNames_contactID", "contactID", "Contacts", "ID", true)
			)
		);

		//**************************************************************************//
		// deletionAudit
		//**************************************************************************//
		public static Build.Tables.Table deletionAudit = new Build.Tables.Table(
			"DeletionAudit",
			Fields
			(
				"[ID] [int] IDENTITY(1, 1) NOT NULL",
				"[timeStamp] [datetime2] NOT NULL",
				"[modifierContactID] [int] NULL",
				"[objectID] [int] NOT NULL",
				"[objectType] [nvarchar] (32) NOT NULL",
				"[objectSegment] [nvarchar] (128) NULL",
				"[objectDescription] [nvarchar] (512) NULL",
				"[description] [nvarchar] (512) NULL"
			),
			Constraints(
				"CONSTRAINT [U_DeletionAudit_objectIDobjectType] UNIQUE NONCLUSTERED ([objectID], [objectType])"
			),
			ForeignKeys(
				new ForeignKeyConstraint("FK_DeletionAudit_modifierContactID", "modifierContactID", "Contacts", "ID")
			)
		);

		//**************************************************************************//
		// department
		//**************************************************************************//
		public static Build.Tables.Table departments = new Build.Tables.Table(
			"Departments",
			Fields
			(
				"[ID] [int] IDENTITY (1, 1) NOT NULL",
				"[name] [nvarchar] (128) NOT NULL UNIQUE NONCLUSTERED"
			),
			Constraints
			(
				"CONSTRAINT [PK_Departments] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"
			),
			ForeignKeys()
		);

		//**************************************************************************//
		// departmentsSegments
		//**************************************************************************//
		public static Build.Tables.Table departmentsSegments = new Build.Tables.Table(
			"DepartmentsSegments",
			Fields
			(
				"[departmentID] [int] NOT NULL",
				"[segmentID] [int] NOT NULL"
			),
			Constraints
			(
				"CONSTRAINT [U_DepartmentsSegments_departmentIDSegmentID] UNIQUE NONCLUSTERED ([departmentID], [segmentID])"
			),
			ForeignKeys
			(
				new ForeignKeyConstraint("FK_DepartmentsSegments_departmentID", "departmentID", "Departments", "ID"),
				new ForeignKeyConstraint("FK_DepartmentsSegments_segmentID", "segmentID", "Segments", "ID")
			)
		);

		//**************************************************************************//
		// departmentsSegmentsAudit
		//**************************************************************************//
		public static Build.Tables.Table departmentsSegmentsAudit = new Build.Tables.Table(
			"DepartmentsSegmentsAudit",
			Fields
			(
				"[timeStamp] [datetime] NOT NULL",
				"[modifierContactID] [int] NULL",
				"[departmentID] [int] NOT NULL",
				"[created] [bit] NOT NULL",
				"[segmentID] [int] NULL"
			),
			Constraints(
			),
			ForeignKeys(
				new ForeignKeyConstraint("FK_DepartmentsSegmentsAudit_modifierContactID", "modifierContactID", "Contacts", "ID"),
				new ForeignKeyConstraint("FK_DepartmentsSegmentsAudit_departmentID", "departmentID", "Departments", "ID"),
				new ForeignKeyConstraint("FK_DepartmentsSegmentsAudit_segmentID", "segmentID", "Segments", "ID")
			)
		);

		//**************************************************************************//
		// departmentSkills
		//**************************************************************************//
		public static Build.Tables.Table departmentsSkills = new Build.Tables.Table(
			"DepartmentsSkills",
			Fields
			(
				"[departmentID] [int] NOT NULL",
				"[skillID] [int] NOT NULL"
			),
			Constraints(
				"CONSTRAINT [U_DepartmentsSkills_departmentIDSkillID] UNIQUE NONCLUSTERED ([departmentID], [skillID])"
			),
			ForeignKeys
			(
				new ForeignKeyConstraint("FK_DepartmentsSkills_departmentID", "departmentID", "Departments", "ID"),
				new ForeignKeyConstraint("FK_DepartmentsSkills_skillID", "skillID", "Skills", "ID")
			)
		);

		//**************************************************************************//
		// files
		//**************************************************************************//
		public static Build.Tables.Table files = new Build.Tables.Table(
			"Files",
			Fields
			(
				"[ID] [int] IDENTITY (1, 1) NOT NULL",
				"[hash] [char] (32) NOT NULL UNIQUE NONCLUSTERED",
				"[data] [image] NOT NULL"
			),
			Constraints
			(
				"CONSTRAINT [PK_Files] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"
			),
			ForeignKeys()
		);

		//**************************************************************************//
		// filesText
		//**************************************************************************//
		public static Build.Tables.Table filesText = new Build.Tables.Table(
			"FilesText",
			Fields
			(
				"[ID] [int] IDENTITY (1, 1) NOT NULL",
				"[hash] [char] (32) NOT NULL UNIQUE NONCLUSTERED",
				"[data] [ntext] NOT NULL"
			),
			Constraints
			(
				"CONSTRAINT [PK_FilesText] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"
			),
			ForeignKeys(
			),
			Indexes(
				new Build.Tables.Table.Index(Columns("ID"), "NCI_FilesText_ID_hash", Columns("hash"))
			),
			"data",
			"PK_FilesText"
		);

		//**************************************************************************//
		// filesRawMessage
		//**************************************************************************//
		public static Build.Tables.Table filesRawMessages = new Build.Tables.Table(
			"FilesRawMessages",
			Fields
			(
				"[ID] [int] IDENTITY (1, 1) NOT NULL",
				"[hash] [char] (32) NOT NULL UNIQUE NONCLUSTERED",
				"[data] [ntext] NULL",
				"[dataGzip] [varbinary](max) NULL"
			),
			Constraints
			(
				"CONSTRAINT [PK_FilesRawMessages] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"
			),
			ForeignKeys()
		);

		//**************************************************************************//
		// filters
		//**************************************************************************//
		public static Build.Tables.Table filters = new Build.Tables.Table(
			"Filters",
			Fields
			(
				"[ID] [int] IDENTITY (1, 1) NOT NULL",
				"[segmentID] [int] NOT NULL",
				"[name] [nvarchar] (128) NOT NULL",
				"[description] [nvarchar] (1024) NULL",
				"[expression] [nvarchar] (1024) NULL",
				"[matchSubject] [bit] NOT NULL CONSTRAINT [DF_Filters_matchSubject] DEFAULT (0)",
				"[matchBody] [bit] NOT NULL CONSTRAINT [DF_Filters_matchBody] DEFAULT (0)",
				"[matchTo] [bit] NOT NULL CONSTRAINT [DF_Filters_matchTo] DEFAULT (0)",
				"[matchFrom] [bit] NOT NULL CONSTRAINT [DF_Filters_matchFrom] DEFAULT (0)",
				"[matchContactProperty] [bit] NOT NULL DEFAULT (0)",
				"[matchAttachments] [bit] NOT NULL DEFAULT (0)",
				"[actionID] [int] NULL",
				"[isGroup] [bit] NOT NULL CONSTRAINT [DF_Filters_isGroup] DEFAULT (0)",
				"[runAllChildren] [bit] NOT NULL CONSTRAINT [DF_Filters_runAllChildren] DEFAULT (0)"
			),
			Constraints
			(
				"CONSTRAINT [PK_Filters] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]",
				"CONSTRAINT [U_Filters_SegmentIDName] UNIQUE NONCLUSTERED ([segmentID], [name])"
			),
			ForeignKeys
			(
				new ForeignKeyConstraint("FK_Filters_segmentID", "segmentID", "Segments", "ID"),
				new ForeignKeyConstraint("FK_Filters_actionID", "actionID", "Actions", "ID")
			)
		);

		//**************************************************************************//
		// filtersGroups
		//**************************************************************************//
		public static Build.Tables.Table filtersGroups = new Build.Tables.Table(
			"FiltersGroups",
			Fields
			(
				"[ownerFilterID] [int] NOT NULL",
				"[childID] [int] NOT NULL",
				"[order] [int] NOT NULL"
			),
			Constraints
			(
				"CONSTRAINT [U_FiltersGroups_OwnerOrder] UNIQUE NONCLUSTERED ([ownerFilterID], [order])"
			),
			ForeignKeys
			(
				new ForeignKeyConstraint("FK_FiltersGroups_ownerFilterID", "ownerFilterID", "Filters", "ID"),
				new ForeignKeyConstraint("FK_FiltersGroups_childID", "childID", "Filters", "ID")
			)
		);

		//**************************************************************************//
		// forms
		//**************************************************************************//
		public static Build.Tables.Table forms = new Build.Tables.Table(
			"Forms",
			Fields
			(
				"[ID] [int] IDENTITY (1, 1) NOT NULL",
				"[name] [nvarchar] (128) NOT NULL",
				"[description] [nvarchar] (256) NULL",
				"[body] [ntext] NULL",
				"[isRegistration] [bit] NOT NULL DEFAULT (0)",
				"[isFullPage] [bit] NOT NULL DEFAULT (1)",
				"[successRedirectUrl] [nvarchar] (1024) NULL",
				"[modifierID] [int] NULL",
				"[modifyTime] [datetime] NULL"
			),
			Constraints
			(
				"CONSTRAINT [PK_Forms] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"
			),
			ForeignKeys()
		);

		//**************************************************************************//
		// formsActions
		//**************************************************************************//
		public static Build.Tables.Table formsActions = new Build.Tables.Table(
			"FormsActions",
			Fields
			(
				"[ID] [int] IDENTITY (1, 1) NOT NULL",
				"[formID] [int] NOT NULL",
				"[actionID] [int] NOT NULL",
				"[checkInputID] [nvarchar] (1024) NULL",
				"[checkValue] [nvarchar] (1024) NULL"
			),
			Constraints
			(
				"CONSTRAINT [PK_FormsActions] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"
			),
			ForeignKeys
			(
				new ForeignKeyConstraint("FK_FormsActions_formID", "formID", "Forms", "ID"),
				new ForeignKeyConstraint("FK_FormsActions_actionID", "actionID", "Actions", "ID")
			),
			Indexes
			(
				new Build.Tables.Table.Index(true, Columns("formID"), "NCI_FormsActions_formID"),
				new Build.Tables.Table.Index(true, Columns("actionID"), "NCI_FormsActions_actionID")
			)
		);

		//**************************************************************************//
		// interactionTypes
		//**************************************************************************//
		public static Build.Tables.Table interactionTypes = new Build.Tables.Table(
			"InteractionTypes",
			Fields
			(
				"[ID] [int] IDENTITY (1, 1) NOT NULL",
				"[name] [nvarchar] (128) NOT NULL UNIQUE NONCLUSTERED"
			),
			Constraints
			(
				"CONSTRAINT [PK_InteractionTypes] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"
			),
			ForeignKeys()
		);

		//**************************************************************************//
		// interactions
		//**************************************************************************//
		public static Build.Tables.Table interactions = new Build.Tables.Table(
			"Interactions",
			Fields
			(
				"[ID] [int] IDENTITY (1, 1) NOT NULL",
				"[type] [int] NOT NULL",
				"[responseToID] [int] NULL",
				"[threadRootID] [int] NULL",
				"[customerContactID] [int] NULL",
				"[topicID] [int] NOT NULL",
				"[magic] [int] NOT NULL UNIQUE NONCLUSTERED",
				"[timeStamp] [datetime] NOT NULL",
				"[statusID] [int] NOT NULL",
				"[assignedToContactID] [int] NULL",
				"[resolvedByContactID] [int] NULL",
				"[approvedByContactID] [int] NULL",
				"[resolvedByInteractionID] [int] NULL",
				"[resolvedTime] [datetime] NULL",
				"[lastToModifyContactID] [int] NULL",
				"[priorityMinutes] [int] NOT NULL DEFAULT (0)"
			),
			Constraints
			(
				"CONSTRAINT [PK_Interactions] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"
			),
			ForeignKeys
			(
				new ForeignKeyConstraint("FK_Interactions_type", "type", "InteractionTypes", "ID"),
				new ForeignKeyConstraint("FK_Interactions_responseToID", "responseToID", "Interactions", "ID"),
				new ForeignKeyConstraint("FK_Interactions_threadRootID", "threadRootID", "Interactions", "ID"),
				new ForeignKeyConstraint("FK_Interactions_customerContactID", "customerContactID", "Contacts", "ID"),
				new ForeignKeyConstraint("FK_Interactions_topicID", "topicID", "Topics", "ID"),
				new ForeignKeyConstraint("FK_Interactions_statusID", "statusID", "Status", "ID"),
				new ForeignKeyConstraint("FK_Interactions_assignedToContactID", "assignedToContactID", "Contacts", "ID"),
				new ForeignKeyConstraint("FK_Interactions_resolvedByContactID", "resolvedByContactID", "Contacts", "ID"),
				new ForeignKeyConstraint("FK_Interactions_approvedByContactID", "approvedByContactID", "Contacts", "ID"),
				new ForeignKeyConstraint("FK_Interactions_resolvedByInteractionID", "resolvedByInteractionID", "Interactions", "ID"),
				new ForeignKeyConstraint("FK_Interactions_lastToModifyContactID", "lastToModifyContactID", "Contacts", "ID")
			),
			Indexes(
				new Build.Tables.Table.Index(true, Columns("threadRootID"), "NCI_Interactions_threadRootID"),
				new Build.Tables.Table.Index(true, Columns("resolvedByInteractionID"), "NCI_Interactions_resolvedByInteractionID"),
				new Build.Tables.Table.Index(true, Columns("statusID", "topicID", "timeStamp"), "NCI_Interactions_statusID_topicID_timeStamp"),
				new Build.Tables.Table.Index(true, Columns("responseToID"), "NCI_Interactions_responseToID"),
				new Build.Tables.Table.Index(true, Columns("customerContactID"), "NCI_Interactions_customerContactID"),
				new Build.Tables.Table.Index(true, Columns("topicID"), "NCI_Interactions_topicID"),
				new Build.Tables.Table.Index(true, Columns("threadRootID", "statusID"), "NCI_Interactions_threadRootID_statusID")
			)
		);

		//**************************************************************************//
		// interactionsBodies
		//**************************************************************************//
		public static Build.Tables.Table interactionsBodies = new Build.Tables.Table(
			"InteractionsBodies",
			Fields
			(
				"[ID] [int] IDENTITY (1, 1) NOT NULL",
				"[interactionID] [int] NOT NULL",
				"[data] [nvarchar](max) NOT NULL",
				"[type] [nvarchar](32) NOT NULL"
			),
			Constraints
			(
				"CONSTRAINT [PK_InteractionsBodies] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"
			),
			ForeignKeys
			(
				new ForeignKeyConstraint("FK_InteractionsBodies_interactionID", "interactionID", "Interactions", "ID")
			),
			Indexes
			(
				new Build.Tables.Table.Index(true, Columns("interactionID"), "NCI_InteractionsBodies_interactionID")
			),
			"data",
			"PK_InteractionsBodies"
		);

		//**************************************************************************//
		// interactionsFindAnswers
		//**************************************************************************//
		public static Build.Tables.Table interactionsFindAnswers = new Build.Tables.Table(
			"InteractionsFindAnswers",
			Fields
			(
				"[interactionID] [int] NOT NULL",
				"[viewCount] [int] NOT NULL DEFAULT (0)",
				"[ratingCount1] [int] NOT NULL DEFAULT (0)",
				"[ratingCount2] [int] NOT NULL DEFAULT (0)",
				"[ratingCount3] [int] NOT NULL DEFAULT (0)",
				"[ratingCount4] [int] NOT NULL DEFAULT (0)",
				"[ratingCount5] [int] NOT NULL DEFAULT (0)",
				"[isPublic] [bit] NOT NULL DEFAULT (0)",
				"[modifyTime] [datetime] NULL"
			),
			Constraints(),
			ForeignKeys
			(
				new ForeignKeyConstraint("FK_InteractionsFindAnswers_interactionID", "interactionID", "Interactions", "ID")
			),
			Indexes(
				new Build.Tables.Table.Index(true, Columns("interactionID"), "NCI_InteractionsFindAnswers_interactionID")
			)
		);

		//**************************************************************************//
		// interactionsFindAnswersFeedback
		//**************************************************************************//
		public static Build.Tables.Table interactionsFindAnswersFeedback = new Build.Tables.Table(
			"InteractionsFindAnswersFeedback",
			Fields
			(
				"[interactionID] [int] NOT NULL",
				"[timeStamp] [datetime] NOT NULL",
				"[rating] [int] NOT NULL",
				"[contactID] [int] NULL",
				"[sessionGuid] [nvarchar] (128) NULL",
				"[ipAddress] [nvarchar] (45) NOT NULL"
			),
			Constraints(),
			ForeignKeys
			(
				new ForeignKeyConstraint("FK_InteractionsFindAnswersFeedback_interactionID", "interactionID", "Interactions", "ID")
			),
			Indexes(
				new Build.Tables.Table.Index(false, Columns("interactionID"), "CI_InteractionsFindAnswersFeedback_interactionID")
			)
		);

		//**************************************************************************//
		// interactionsAttachments
		//**************************************************************************//
		public static Build.Tables.Table interactionsAttachments = new Build.Tables.Table(
			"InteractionsAttachments",
			Fields
			(
				"[ID] [int] IDENTITY (1, 1) NOT NULL",
				"[interactionID] [int] NOT NULL",
				"[name] [nvarchar] (256) NOT NULL",
				"[mimeType] [nvarchar] (128) NULL",
				"[fileName] [nvarchar] (256) NULL",
				"[contentID] [nvarchar] (128) NULL",
				"[fileID] [int] NULL",
				"[rawMessageFragmentID] [int] NULL"
			),
			Constraints
			(
				"CONSTRAINT [PK_InteractionsAttachments] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"
			),
			ForeignKeys
			(
				new ForeignKeyConstraint("FK_InteractionsAttachments_interactionID", "interactionID", "Interactions", "ID"),
				new ForeignKeyConstraint("FKCD_InteractionsAttachments_rawMessageFragmentID", "rawMessageFragmentID", "RawMessagesFragments", "ID", true),
				new ForeignKeyConstraint("FK_InteractionsAttachments_fileID", "fileID", "Files", "ID")
			),
			Indexes(
				new Build.Tables.Table.Index(true, Columns("interactionID"), "NCI_InteractionsAttachments_interactionID"),
				new Build.Tables.Table.Index(Columns("rawMessageFragmentID"), "NCI_InteractionsAttachments_rawMessageFragmentID_ID", Columns("ID"))
			)
		);

		//**************************************************************************//
		// interactionsAttachmentsPending
		//**************************************************************************//
		public static Build.Tables.Table interactionsAttachmentsPending = new Build.Tables.Table(
			"InteractionsAttachmentsPending",
			Fields
			(
				"[agentContactID] [int] NOT NULL",
				"[fileID] [int] NOT NULL",
				"[name] [nvarchar] (256) NOT NULL",
				"[mimeType] [nvarchar] (128) NULL"
			),
			Constraints(),
			ForeignKeys
			(
				new ForeignKeyConstraint("FKCD_InteractionsAttachmentsPending_agentContactID", "agentContactID", "Contacts", "ID", true),
				new ForeignKeyConstraint("FK_InteractionsAttachmentsPending_fileID", "fileID", "Files", "ID")
			)
		);

		//**************************************************************************//
		// interactionsCasesProperties
		//**************************************************************************//
		public static Build.Tables.Table interactionsCasesProperties = new Build.Tables.Table(
			"InteractionsCasesProperties",
			Fields
			(
				"[threadID] [int] NOT NULL",
				"[propertyID] [int] NOT NULL",
				"[propertyValue] [nvarchar] (450) NULL",
				"[propertyDate] [datetime] NULL",
				"[propertyDatetime] [datetime2] NULL",
				"[propertyInt] [int] NULL",
				"[propertyNumber] [decimal](28,10) NULL",
				"[valueDescription] [nvarchar] (128) NULL",
				"[valueIndex] [int] NOT NULL"
			),
			Constraints(
				"CONSTRAINT [U_InteractionsCasesProperties_threadID_propertyID_propertyValue_valueIndex] UNIQUE NONCLUSTERED ([threadID], [propertyID], [propertyValue], [valueIndex])"
			),
			ForeignKeys(
				new ForeignKeyConstraint("FK_InteractionsCasesProperties_threadID", "threadID", "Interactions", "ID"),
				new ForeignKeyConstraint("FK_InteractionsCasesProperties_propertyID", "propertyID", "InteractionsPropertyDefinitions", "ID")
			),
			Indexes(
				new Build.Tables.Table.Index(false, Columns("threadID"), "CI_InteractionsCasesProperties_threadID"),
				new Build.Tables.Table.Index(true, Columns("propertyID"), "NCI_InteractionsCasesProperties_propertyID"),
				new Build.Tables.Table.Index(true, Columns("propertyValue"), "NCI_InteractionsCasesProperties_propertyValue")
			)
		);

		//**************************************************************************//
		// interactionsCasesPropertiesAudit
		//**************************************************************************//
		public static Build.Tables.Table interactionsCasesPropertiesAudit = new Build.Tables.Table(
			"InteractionsCasesPropertiesAudit",
			Fields
			(
				"[ID] [int] IDENTITY (1, 1) NOT NULL",
				"[threadID] [int] NOT NULL",
				"[timeStamp] [datetime] NOT NULL",
				"[modifierContactID] [int] NULL",
				"[propertyID] [int] NULL",
				"[created] [bit] NOT NULL",
				"[propertyValue] [nvarchar] (450) NULL",
				"[propertyDate] [datetime] NULL",
				"[propertyDatetime] [datetime2] NULL",
				"[propertyInt] [int] NULL",
				"[propertyNumber] [decimal](28,10) NULL",
				"[valueDescription] [nvarchar] (128) NULL",
				"[description] [nvarchar] (256) NULL"
			),
			Constraints(
				"CONSTRAINT [PK_InteractionsCasesPropertiesAudit] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"
			),
			ForeignKeys
			(
				new ForeignKeyConstraint("FK_InteractionsCasesPropertiesAudit_modifierContactID", "modifierContactID", "Contacts", "ID"),
				new ForeignKeyConstraint("FK_InteractionsCasesPropertiesAudit_threadID", "threadID", "Interactions", "ID"),
				new ForeignKeyConstraint("FK_InteractionsCasesPropertiesAudit_propertyID", "propertyID", "InteractionsPropertyDefinitions", "ID")
			),
			Indexes(
				new Build.Tables.Table.Index(true, Columns("threadID"), "NCI_InteractionsCasesPropertiesAudit_threadID")
			)
		);

		//**************************************************************************//
		// interactionsChats
		//**************************************************************************//
		public static Build.Tables.Table interactionsChats = new Build.Tables.Table(
			"InteractionsChats",
			Fields
			(
				"[interactionID] [int] NOT NULL UNIQUE NONCLUSTERED",
				"[chatGuid] [nvarchar] (64) NULL",
				"[startTime] [datetime] NULL",
				"[keepAliveTime] [datetime] NULL"
			),
			Constraints
			(
			),
			ForeignKeys
			(
				new ForeignKeyConstraint("FKCD_InteractionsChats_interactionID", "interactionID", "Interactions", "ID", true)
			),
			Indexes(
				new Build.Tables.Table.Index(false, Columns("interactionID"), "CI_InteractionsChats_interactionID"),
				new Build.Tables.Table.Index(true, Columns("chatGuid"), "CI_InteractionsChats_chatGuid")
			)
		);

		//**************************************************************************//
		// interactionsChatsMessages
		//**************************************************************************//
		public static Build.Tables.Table interactionsChatsMessages = new Build.Tables.Table(
			"InteractionsChatsMessages",
			Fields
			(
				"[ID] [int] IDENTITY (1, 1) NOT NULL",
				"[interactionID] [int] NOT NULL",
				"[contactID] [int] NOT NULL",
				"[time] [datetime] NOT NULL",
				"[messageHtml] [ntext] NOT NULL"
			),
			Constraints(
				"CONSTRAINT [PK_InteractionsChatsMessages] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"
			),
			ForeignKeys(
				new ForeignKeyConstraint("FKCD_InteractionsChatsMessages_interactionID", "interactionID", "Interactions", "ID", true),
				new ForeignKeyConstraint("FK_InteractionsChatsMessages_contactID", "contactID", "Contacts", "ID")
			),
			Indexes(
				new Build.Tables.Table.Index(true, Columns("interactionID"), "CI_InteractionsChatsMessages_interactionID")
			)
		);

		//**************************************************************************//
		// interactionsCompositions
		//**************************************************************************//
		public static Build.Tables.Table interactionsCompositions = new Build.Tables.Table(
			"InteractionsCompositions",
			Fields(
				"[interactionID] [int] NOT NULL UNIQUE NONCLUSTERED",
				"[subject] [nvarchar](256) NOT NULL",
				"[bodyFileID] [int] NULL",
				"[bodyHtmlFileID] [int] NULL",
				"[noteFileID] [int] NULL"
			),
			Constraints(
			),
			ForeignKeys(
				new ForeignKeyConstraint("FK_InteractionsCompositions_interactionID", "interactionID", "Interactions", "ID"),
				new ForeignKeyConstraint("FK_InteractionsCompositions_bodyFileID", "bodyFileID", "FilesText", "ID"),
				new ForeignKeyConstraint("FK_InteractionsCompositions_bodyHtmlFileID", "bodyHtmlFileID", "FilesText", "ID"),
				new ForeignKeyConstraint("FK_InteractionsCompositions_noteFileID", "noteFileID", "FilesText", "ID")
			),
			Indexes(
				new Build.Tables.Table.Index(false, Columns("interactionID"), "CI_InteractionsCompositions_interactionID"),
				new Build.Tables.Table.Index(true, Columns("bodyFileID"), "NCI_InteractionsCompositions_bodyFileID"),
				new Build.Tables.Table.Index(true, Columns("bodyHtmlFileID"), "NCI_InteractionsCompositions_bodyHtmlFileID"),
				new Build.Tables.Table.Index(true, Columns("noteFileID"), "NCI_InteractionsCompositions_noteFileID")
			)
		);

		//**************************************************************************//
		// interactionsEmails
		//**************************************************************************//
		public static Build.Tables.Table interactionsEmails = new Build.Tables.Table(
			"InteractionsEmails",
			Fields
			(
				"[interactionID] [int] NOT NULL UNIQUE NONCLUSTERED",
				"[rawMessageID] [int] NOT NULL UNIQUE NONCLUSTERED",
				"[subject] [nvarchar] (1024) NOT NULL CONSTRAINT [DF_InteractionsEmails_subject] DEFAULT ''",
				"[fromAddress] [nvarchar](128) NOT NULL",
				"[reCC] [ntext] NULL"
			),
			Constraints(),
			ForeignKeys(
				new ForeignKeyConstraint("FKCD_InteractionsEmails_rawMessageID", "rawMessageID", "RawMessages", "ID", true),
				new ForeignKeyConstraint("FK_InteractionsEmails_interactionID", "interactionID", "Interactions", "ID")

			),
			Indexes(
				new Build.Tables.Table.Index(false, Columns("interactionID"), "CI_InteractionsEmails_interactionID"),
				new Build.Tables.Table.Index(Columns("rawMessageID"), "NCI_InteractionsEmails_rawMessageID_interactionID", Columns("interactionID"))
			)
		);

		//**************************************************************************//
		// interactionsEmailsBodiesDecoded
		//**************************************************************************//
		public static Build.Tables.Table interactionsEmailsBodiesDecoded = new Build.Tables.Table(
			"InteractionsEmailsBodiesDecoded",
			Fields
			(
				"[ID] [int] IDENTITY (1, 1) NOT NULL",
				"[interactionID] [int] NOT NULL",
				"[fileID] [int] NOT NULL",
				"[isPlain] [bit] NOT NULL"
			),
			Constraints
			(
				"CONSTRAINT [PK_InteractionsEmailsBodiesDecoded] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"
			),
			ForeignKeys(
				new ForeignKeyConstraint("FK_InteractionsEmailsBodiesDecoded_fileID", "fileID", "FilesText", "ID"),
				new ForeignKeyConstraint("FK_InteractionsEmailsBodiesDecoded_interactionID", "interactionID", "Interactions", "ID")
			),
			Indexes(
				new Build.Tables.Table.Index(true, Columns("fileID"), "NCI_InteractionsEmailsBodiesDecoded_fileID"),
				new Build.Tables.Table.Index(true, Columns("interactionID"), "NCI_InteractionsEmailsBodiesDecoded_interactionID")
			)
		);

		//**************************************************************************//
		// InteractionsForwardExternal
		//**************************************************************************//
		public static Build.Tables.Table interactionsForwardExternal = new Build.Tables.Table(
			"InteractionsForwardExternal",
			Fields
			(
				"[interactionID] [int] NOT NULL UNIQUE NONCLUSTERED",
				"[guid] [nvarchar] (128) NOT NULL UNIQUE NONCLUSTERED"
			),
			Constraints
			(
			),
			ForeignKeys
			(
				new ForeignKeyConstraint("FK_InteractionsForwardExternal_interactionID", "interactionID", "Interactions", "ID")
			),
			Indexes
			(
				new Build.Tables.Table.Index(false, Columns("interactionID"), "CI_InteractionsForwardExternal_interactionID")
			)
		);

		//**************************************************************************//
		// interactionsProperties
		//**************************************************************************//
		public static Build.Tables.Table interactionsProperties = new Build.Tables.Table(
			"InteractionsProperties",
			Fields
			(
				"[interactionID] [int] NOT NULL",
				"[propertyID] [int] NOT NULL",
				"[propertyValue] [nvarchar] (450) NULL",
				"[propertyDate] [datetime] NULL",
				"[propertyDatetime] [datetime2] NULL",
				"[propertyInt] [int] NULL",
				"[propertyNumber] [decimal](28,10) NULL",
				"[valueDescription] [nvarchar] (128) NULL",
				"[valueIndex] [int] NOT NULL"
			),
			Constraints
			(
				"CONSTRAINT [U_InteractionsProperties_interactionID_propertyID_propertyValue_valueIndex] UNIQUE ([interactionID], [propertyID], [propertyValue], [valueIndex])"
			),
			ForeignKeys
			(
				new ForeignKeyConstraint("FK_InteractionsProperties_interactionID", "interactionID", "Interactions", "ID"),
				new ForeignKeyConstraint("FK_InteractionsProperties_propertyID", "propertyID", "InteractionsPropertyDefinitions", "ID")
			),
			Indexes
			(
				new Build.Tables.Table.Index(false, Columns("interactionID"), "CI_InteractionsProperties_interactionID"),
				new Build.Tables.Table.Index(true, Columns("propertyID"), "NCI_InteractionsProperties_propertyID"),
				new Build.Tables.Table.Index(true, Columns("propertyValue"), "NCI_InteractionsProperties_propertyValue")
			)
		);

		//**************************************************************************//
		// interactionsPurgeAudit
		//**************************************************************************//
		public static Build.Tables.Table interactionsPurgeAudit = new Build.Tables.Table(
			"InteractionsPurgeAudit",
			Fields
			(
				"[ID] [int] IDENTITY (1, 1) NOT NULL",
				"[day] [datetime2] NOT NULL",
				"[time] [datetime2] NULL",
				"[count] [int] NOT NULL",
				"[interactionID] [int] NOT NULL"
			),
			Constraints
			(
				"CONSTRAINT [PK_InteractionsPurgeAudit] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"
			),
			ForeignKeys(),
			Indexes(
				new Build.Tables.Table.Index(true, Columns("day"), "NCI_InteractionsPurgeAudit_day")
			)
		);

		//**************************************************************************//
		// interactionsTags
		//**************************************************************************//
		public static Build.Tables.Table interactionsTags = new Build.Tables.Table(
			"InteractionsTags",
			Fields
			(
				"[interactionID] [int] NOT NULL",
				"[tag] [nvarchar] (128) NOT NULL"
			),
			Constraints
			(
				"CONSTRAINT [U_InteractionsTags_interactionIDTag] UNIQUE NONCLUSTERED ([interactionID], [tag])"
			),
			ForeignKeys
			(
				new ForeignKeyConstraint("FK_InteractionsTags_interactionID", "interactionID", "Interactions", "ID")
			),
			Indexes
			(
				new Build.Tables.Table.Index(true, Columns("interactionID"), "NCI_InteractionsTags_interactionID")
			)
		);

		//**************************************************************************//
		// interactionsPropertiesAudit
		//**************************************************************************//
		public static Build.Tables.Table interactionsPropertiesAudit = new Build.Tables.Table(
			"InteractionsPropertiesAudit",
			Fields
			(
				"[ID] [int] IDENTITY (1, 1) NOT NULL",
				"[timeStamp] [datetime] NOT NULL",
				"[modifierContactID] [int] NULL",
				"[interactionID] [int] NOT NULL",
				"[propertyID] [int] NULL",
				"[created] [bit] NOT NULL",
				"[propertyValue] [nvarchar] (450) NULL",
				"[propertyDate] [datetime] NULL",
				"[propertyDatetime] [datetime2] NULL",
				"[propertyInt] [int] NULL",
				"[propertyNumber] [decimal](28,10) NULL",
				"[valueDescription] [nvarchar] (128) NULL",
				"[description] [nvarchar] (256) NULL"
			),
			Constraints(
				"CONSTRAINT [PK_InteractionsPropertiesAudit] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"
			),
			ForeignKeys
			(
				new ForeignKeyConstraint("FK_InteractionsPropertiesAudit_modifierContactID", "modifierContactID", "Contacts", "ID"),
				new ForeignKeyConstraint("FK_InteractionsPropertiesAudit_interactionID", "interactionID", "Interactions", "ID"),
				new ForeignKeyConstraint("FK_InteractionsPropertiesAudit_propertyID", "propertyID", "InteractionsPropertyDefinitions", "ID")
			),
			Indexes(
				new Build.Tables.Table.Index(true, Columns("interactionID"), "NCI_InteractionsPropertiesAudit_interactionID")
			)
		);

		//**************************************************************************//
		// interactionsPropertyDefinitions
		//**************************************************************************//
		public static Build.Tables.Table interactionsPropertyDefinitions = new Build.Tables.Table(
			"InteractionsPropertyDefinitions",
			Fields
			(
				"[ID] [int] IDENTITY (1, 1) NOT NULL",
				"[name] [nvarchar] (128) NOT NULL UNIQUE NONCLUSTERED",
				"[ownerSegmentID] [int] NOT NULL",
				"[valueAdditionalDetailID] [int] NULL",
				"[valueContactPropertyDefinitionID] [int] NULL",
				"[valueSpecialType] [nvarchar] (128) NULL",
				"[descriptionAdditionalDetailID] [int] NULL",
				"[isMultiLine] [bit] NOT NULL DEFAULT (0)",
				"[isShared] [bit] NOT NULL DEFAULT (0)",
				"[isOwnerViewable] [bit] NOT NULL DEFAULT (0)",
				"[isOwnerEditable] [bit] NOT NULL DEFAULT (0)",
				"[purpose] [nvarchar] (32) NOT NULL",
				"[hasDescriptions] [bit] NOT NULL DEFAULT (0)",
				"[allowMultiple] [bit] NOT NULL DEFAULT (0)",
				"[isRequired] [bit] NOT NULL DEFAULT (0)"
			),
			Constraints
			(
				"CONSTRAINT [PK_InteractionsPropertyDefinitions] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"
			),
			ForeignKeys
			(
				new ForeignKeyConstraint("FK_InteractionsPropertyDefinitions_valueAdditionalDetailID", "valueAdditionalDetailID", "AdditionalDetails", "ID"),
				new ForeignKeyConstraint("FK_InteractionsPropertyDefinitions_valueContactPropertyDefinitionID", "valueContactPropertyDefinitionID", "ContactPropertyDefinitions", "ID"),
				new ForeignKeyConstraint("FK_InteractionsPropertyDefinitions_descriptionAdditionalDetailID", "descriptionAdditionalDetailID", "AdditionalDetails", "ID"),
				new ForeignKeyConstraint("FK_InteractionsPropertyDefinitions_ownerSegmentID", "ownerSegmentID", "Segments", "ID")
			)
		);

		//**************************************************************************//
		// interactionsQuestions
		//**************************************************************************//
		public static Build.Tables.Table interactionsQuestions = new Build.Tables.Table(
			"InteractionsQuestions",
			Fields
			(
				"[interactionID] [int] NOT NULL UNIQUE NONCLUSTERED",
				"[fromEmail] [nvarchar] (256) NOT NULL"
			),
			Constraints(),
			ForeignKeys
			(
				new ForeignKeyConstraint("FK_InteractionsQuestions_interactionID", "interactionID", "Interactions", "ID")
			)
		);

		//**************************************************************************//
		// interactionsResponses
		//**************************************************************************//
		public static Build.Tables.Table interactionsResponses = new Build.Tables.Table(
			"InteractionsResponses",
			Fields
			(
				"[interactionID] [int] NOT NULL UNIQUE NONCLUSTERED",
				"[smtpMessageID] [int] NULL",
				"[isAutoResponse] [bit] NOT NULL",
				"[autoResponseID] [int] NULL",
				"[wasToCustomer] [bit] NOT NULL",
				"[fromAddress] [nvarchar] (256) NOT NULL",
				"[destEmail] [nvarchar] (256) NULL",
				"[CC] [ntext] NULL",
				"[BCC] [ntext] NULL"
			),
			Constraints(),
			ForeignKeys
			(
				new ForeignKeyConstraint("FK_InteractionsResponses_interactionID", "interactionID", "Interactions", "ID"),
				new ForeignKeyConstraint("FKCD_InteractionsResponses_smtpMessageID", "smtpMessageID", "SmtpOut", "ID", true),
				new ForeignKeyConstraint("FK_InteractionsResponses_autoResponseID", "autoResponseID", "AutoResponses", "ID")
			),
			Indexes(
				new Build.Tables.Table.Index(true, Columns("smtpMessageID"), "NCI_InteractionsResponses_smtpMessageID")
			)
		);

		//**************************************************************************//
		// smtpOut
		//**************************************************************************//
		public static Build.Tables.Table smtpOut = new Build.Tables.Table(
			"SmtpOut",
			Fields
			(
				"[ID] [int] IDENTITY (1, 1) NOT NULL",
				"[isSent] [bit] NOT NULL DEFAULT (0)",
				"[timeIntend] [datetime] NULL",
				"[timeSent] [datetime] NULL",
				"[mailboxID] [int] NOT NULL",
				"[from] [ntext] NOT NULL",
				"[destEmail] [ntext] NOT NULL",
				"[CC] [ntext] NULL",
				"[BCC] [ntext] NULL",
				"[subject] [nvarchar](256) NOT NULL",
				"[bodyFileID] [int] NULL",
				"[bodyHtmlFileID] [int] NULL",
				"[plainGzip] [varbinary](max) NULL",
				"[htmlGzip] [varbinary](max) NULL",
				"[refString] [nvarchar](256) NULL",
				"[interactionIDAttachments] [int] NULL",
				"[personalizationContactID] [int] NULL",
				"[personalizationAgentID] [int] NULL",
				"[personalizationMailingID] [int] NULL"
			),
			Constraints(
				"CONSTRAINT [PK_SmtpOut] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"
			),
			ForeignKeys(
				new ForeignKeyConstraint("FK_SmtpOut_mailboxID", "mailboxID", "Mailboxes", "ID"),
				new ForeignKeyConstraint("FK_SmtpOut_bodyFileID", "bodyFileID", "FilesText", "ID"),
				new ForeignKeyConstraint("FK_SmtpOut_bodyHtmlFileID", "bodyHtmlFileID", "FilesText", "ID"),
				new ForeignKeyConstraint("FKCD_SmtpOut_personalizationContactID", "personalizationContactID", "Contacts", "ID", true),
				new ForeignKeyConstraint("FK_SmtpOut_personalizationAgentID", "personalizationAgentID", "Contacts", "ID"),
				new ForeignKeyConstraint("FK_SmtpOut_personalizationMailingID", "personalizationMailingID", "MassMailing", "ID"),
				new ForeignKeyConstraint("FK_SmtpOut_interactionIDAttachments", "interactionIDAttachments", "Interactions", "ID")
			),
			Indexes(
				new Build.Tables.Table.Index(true, Columns("bodyFileID"), "NCI_SmtpOut_bodyFileID"),
				new Build.Tables.Table.Index(true, Columns("bodyHtmlFileID"), "NCI_SmtpOut_bodyHtmlFileID"),
				new Build.Tables.Table.Index(true, Columns("interactionIDAttachments"), "NCI_SmtpOut_interactionIDAttachments"),
				new Build.Tables.Table.Index(true, Columns("mailboxID"), "NCI_SmtpOut_mailboxID"),
				new Build.Tables.Table.Index(Columns("isSent", "timeSent"), "NCI_SmtpOut_isSent_timeSent_ID", Columns("ID"))
			)
		);

		//**************************************************************************//
		// SmtpOutFailure
		//**************************************************************************//
		public static Build.Tables.Table smtpOutFailure = new Build.Tables.Table(
			"SmtpOutFailure",
			Fields
			(
				"[smtpMessageID] [int] NOT NULL",
				"[timeStamp] [datetime] NOT NULL",
				"[reason] [nvarchar] (256) NULL"
			),
			Constraints(),
			ForeignKeys
			(
				new ForeignKeyConstraint("FKCD_SmtpOutFailure_smtpMessageID", "smtpMessageID", "SmtpOut", "ID", true)
			),
			Indexes(
				new Build.Tables.Table.Index(true, Columns("smtpMessageID"), "NCI_SmtpOutFailure_smtpMessageID")
			)
		);

		//**************************************************************************//
		// auditDescriptionCodes
		//**************************************************************************//
		public static Build.Tables.Table auditDescriptionCodes = new Build.Tables.Table(
			"AuditDescriptionCodes",
			Fields
			(
				"[ID] [int] IDENTITY(1, 1) NOT NULL",
				"[name] [nvarchar] (256) NOT NULL UNIQUE NONCLUSTERED"
			),
			Constraints(
				"CONSTRAINT [PK_AuditDescriptionCodes] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"
			),
			ForeignKeys(),
			Indexes()
		);

		//**************************************************************************//
		// interactionsStatusAudit
		//**************************************************************************//
		public static Build.Tables.Table interactionsStatusAudit = new Build.Tables.Table(
			"InteractionsStatusAudit",
			Fields
			(
				"[ID] [int] IDENTITY(1, 1) NOT NULL",
				"[interactionID] [int] NOT NULL",
				"[timeStamp] [datetime] NOT NULL",
				"[modifierContactID] [int] NULL",
				"[topicID] [int] NULL",
				"[assignedToContactID] [int] NULL",
				"[statusID] [int] NULL",
				"[description] [nvarchar] (512) NULL",
				"[descriptionCode] [int] NULL"
			),
			Constraints(),
			ForeignKeys(
				new ForeignKeyConstraint("FK_InteractionsStatusAudit_interactionID", "interactionID", "Interactions", "ID"),
				new ForeignKeyConstraint("FK_InteractionsStatusAudit_topicID", "topicID", "Topics", "ID"),
				new ForeignKeyConstraint("FK_InteractionsStatusAudit_assignedToContactID", "assignedToContactID", "Contacts", "ID"),
				new ForeignKeyConstraint("FK_InteractionsStatusAudit_modifierContactID", "modifierContactID", "Contacts", "ID"),
				new ForeignKeyConstraint("FK_InteractionsStatusAudit_descriptionCode", "descriptionCode", "AuditDescriptionCodes", "ID"),
				new ForeignKeyConstraint("FK_InteractionsStatusAudit_statusID", "statusID", "Status", "ID")
			),
			Indexes(
				new Build.Tables.Table.Index(false, Columns("interactionID", "statusID"), "CI_InteractionsStatusAudit_interactionID_statusID"),
				new Build.Tables.Table.Index(true, Columns("descriptionCode"), "NCI_InteractionsStatusAudit_descriptionCode"),
				new Build.Tables.Table.Index(true, Columns("topicID"), "NCI_InteractionsStatusAudit_topicID")
			)
		);

		//**************************************************************************//
		// mailboxes
		//**************************************************************************//
		public static Build.Tables.Table mailboxes = new Build.Tables.Table(
			"Mailboxes",
			Fields
			(
				"[ID] [int] IDENTITY (1, 1) NOT NULL",
				"[segmentID] [int] NOT NULL",
				"[enabled] [bit] NOT NULL CONSTRAINT [DF_Mailboxes_enabled] DEFAULT (0)",
				"[displayName] [varchar] (128) NULL",
				"[replyTo] [varchar] (128) NULL",
				"[topicID] [int] NULL",
				"[filterID] [int] NULL",
				"[timeLastMailPop] [datetime] NULL",
				"[inProtocol] [nvarchar](32) NOT NULL CONSTRAINT [DF_Mailboxes_inProtocol] DEFAULT('pop')",
				"[inServer] [varchar] (1024) NOT NULL",
				"[inPort] [int] NOT NULL",
				"[inEncrypt] [bit] NOT NULL CONSTRAINT [DF_Mailboxes_inEncrypt] DEFAULT (1)",
				"[inUsername] [varchar] (128) NOT NULL",
				"[inPassword] [varchar] (128) NOT NULL",
				"[outProtocol] [nvarchar](32) NOT NULL CONSTRAINT [DF_Mailboxes_outProtocol] DEFAULT('smtp')",
				"[outServer] [varchar] (1024) NOT NULL",
				"[outPort] [int] NULL",
				"[outEncrypt] [bit] NOT NULL CONSTRAINT [DF_Mailboxes_outEncrypt] DEFAULT (1)",
				"[outUsername] [varchar] (128) NULL",
				"[outPassword] [varchar] (128) NULL",
				"[ewsAppID] [varchar] (128) NULL",
				"[ewsSecret] [varchar] (128) NULL",
				"[ewsTenantID] [varchar] (128) NULL"
			),
			Constraints(
				"CONSTRAINT [PK_Mailboxes] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]",
				"CONSTRAINT [U_Mailboxes_inServerinUsername] UNIQUE NONCLUSTERED ([inServer], [inUsername])"
			),
			ForeignKeys(
				new ForeignKeyConstraint("FK_Mailboxes_segmentID", "segmentID", "Segments", "ID"),
				new ForeignKeyConstraint("FK_Mailboxes_filterID", "filterID", "Filters", "ID"),
				new ForeignKeyConstraint("FK_Mailboxes_topicID", "topicID", "Topics", "ID")
			)
		);

		//**************************************************************************//
		// mailboxesUserErrors
		//**************************************************************************//
		public static Build.Tables.Table mailboxesUserErrors = new Build.Tables.Table(
			"MailboxesUserErrors",
			Fields(
				"[message] [ntext] NOT NULL",
				"[timeStamp] [datetime] NOT NULL",
				"[mailboxID] [int] NOT NULL"
			),
			Constraints(
			),
			ForeignKeys(
				new ForeignKeyConstraint("FK_MailboxesUserErrors_mailboxID", "mailboxID", "Mailboxes", "ID")
			),
			Indexes
			(
				new Build.Tables.Table.Index(true, Columns("timeStamp"), "NCI_MailboxesUserErrors_timeStamp"),
				new Build.Tables.Table.Index(true, Columns("mailboxID"), "NCI_MailboxesUserErrors_mailboxID")
			)
		);

		//**************************************************************************//
		// permissions
		//**************************************************************************//
		public static Build.Tables.Table permissions = new Build.Tables.Table(
			"Permissions",
			Fields
			(
				"[typeID] [int] NOT NULL",
				"[rightID] [int] NOT NULL"
			),
			Constraints
			(
				"CONSTRAINT [U_Permissions_TypeRight] UNIQUE NONCLUSTERED ([typeID], [rightID])"
			),
			ForeignKeys
			(
				new ForeignKeyConstraint("FK_Permissions_typeID", "typeID", "ContactTypes", "ID"),
				new ForeignKeyConstraint("FK_Permissions_rightID", "rightID", "AccessRights", "ID")
			)
		);

		//**************************************************************************//
		// rawMessages
		//**************************************************************************//
		public static Build.Tables.Table rawMessages = new Build.Tables.Table(
			"RawMessages",
			Fields
			(
				"[ID] [int] IDENTITY (1, 1) NOT NULL",
				"[timeInsert] [datetime2] NULL",
				"[mailboxID] [int] NOT NULL",
				"[textFileID] [int] NOT NULL UNIQUE NONCLUSTERED",
				"[removed] [bit] NOT NULL CONSTRAINT [DF_RawMessages_removed] DEFAULT (0)",
				"[timeProcessed] [datetime2] NULL",
				"[processed] [bit] NOT NULL CONSTRAINT [DF_RawMessages_processed] DEFAULT (0)",
				"[dataErrorMessage] [nvarchar] (128) NULL"
			),
			Constraints
			(
				"CONSTRAINT [PK_RawMessages] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"
			),
			ForeignKeys(
				new ForeignKeyConstraint("FK_RawMessages_mailboxID", "mailboxID", "Mailboxes", "ID"),
				new ForeignKeyConstraint("FKCD_RawMessages_filesRawMessageID", "textFileID", "FilesRawMessages", "ID", true)
			),
			Indexes(
				new Build.Tables.Table.Index(true, Columns("timeProcessed"), "NCI_RawMessages_timeProcessed")
			)
		);

		//**************************************************************************//
		// rawMessagesFragments
		//**************************************************************************//
		public static Build.Tables.Table rawMessagesFragments = new Build.Tables.Table(
			"RawMessagesFragments",
			Fields
			(
				"[ID] [int] IDENTITY (1, 1) NOT NULL",
				"[rawMessageID] [int] NOT NULL",
				"[rawDataStart] [int] NOT NULL",
				"[rawDataEnd] [int] NOT NULL",
				"[encoding] [varchar] (18) NULL",
				"[charset] [varchar] (64) NULL",
				"[isAttachment] [bit] NOT NULL CONSTRAINT [DF_RawMessagesFragment_disposition] DEFAULT (0)"
			),
			Constraints
			(
				"CONSTRAINT [PK_RawMessagesFragments] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]",
				"CONSTRAINT [U_RawMessagesFragments_rawMessageID_rawDataStart] UNIQUE NONCLUSTERED ([rawMessageID], [rawDataStart])"
			),
			ForeignKeys(
				new ForeignKeyConstraint("FKCD_RawMessagesFragments_rawMessageID", "rawMessageID", "RawMessages", "ID", true)
			)
		);

		//**************************************************************************//
		// reportOptions
		//**************************************************************************//
		public static Build.Tables.Table reportOptions = new Build.Tables.Table(
			"ReportOptions",
			Fields(
				"[name] [nvarchar] (128) NOT NULL",
				"[values] [xml] NOT NULL"
			),
			Constraints(
				"CONSTRAINT [PK_ReportOptions] PRIMARY KEY CLUSTERED ([name])"
			),
			ForeignKeys()
		);

		//**************************************************************************//
		// segments
		//**************************************************************************//
		public static Build.Tables.Table segments = new Build.Tables.Table(
			"Segments",
			Fields
			(
				"[ID] [int] IDENTITY (1, 1) NOT NULL",
				"[name] [nvarchar] (128) NOT NULL UNIQUE NONCLUSTERED",
				"[parentSegmentID] [int] NULL",
				"[description] [nvarchar] (1024) NULL",
				"[isStandard] [bit] NOT NULL",
				"[queueAllSameContact] [bit] NOT NULL CONSTRAINT [DF_Segments_queueAllSameContact] DEFAULT (0)",
				"[defaultAcknowledgeID] [int] NULL",
				"[defaultContactCreationID] [int] NULL",
				"[defaultAgentNotifyID] [int] NULL",
				"[defaultArticleNotifyID] [int] NULL",
				"[defaultMailbox] [int] NULL",
				"[defaultServiceLevelID] [int] NULL"
			),
			Constraints
			(
				"CONSTRAINT [PK_Segments] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"
			),
			ForeignKeys
			(
				new ForeignKeyConstraint("FK_Segments_parentSegmentID", "parentSegmentID", "Segments", "ID"),
				new ForeignKeyConstraint("FK_Segments_defaultMailbox", "defaultMailbox", "Mailboxes", "ID"),
				new ForeignKeyConstraint("FK_Segments_defaultAcknowledgeID", "defaultAcknowledgeID", "AutoResponses", "ID"),
				new ForeignKeyConstraint("FK_Segments_defaultAgentNotifyID", "defaultAgentNotifyID", "AutoResponses", "ID"),
				new ForeignKeyConstraint("FK_Segments_defaultArticleNotifyID", "defaultArticleNotifyID", "AutoResponses", "ID"),
				new ForeignKeyConstraint("FK_Segments_defaultContactCreationID", "defaultContactCreationID", "AutoResponses", "ID"),
				new ForeignKeyConstraint("FK_Segments_defaultServiceLevelID", "defaultServiceLevelID", "ServiceLevels", "ID")
			)
		);

		//**************************************************************************//
		// serviceLevels
		//**************************************************************************//
		public static Build.Tables.Table serviceLevels = new Build.Tables.Table(
			"ServiceLevels",
			Fields
			(
				"[ID] [int] IDENTITY (1, 1) NOT NULL",
				"[name] [nvarchar] (128) NOT NULL UNIQUE NONCLUSTERED",
				"[minutes] [int] NOT NULL",
				"[interactionPropertyID] [int] NULL",
				"[interactionPropertyValue] [nvarchar] (450) NULL",
				"[contactPropertyID] [int] NULL",
				"[contactPropertyValue] [nvarchar] (450) NULL"
			),
			Constraints
			(
				"CONSTRAINT [PK_ServiceLevels] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"
			),
			ForeignKeys
			(
				new ForeignKeyConstraint("FK_ServiceLevels_interactionPropertyID", "interactionPropertyID", "InteractionsPropertyDefinitions", "ID"),
				new ForeignKeyConstraint("FK_ServiceLevels_contactPropertyID", "contactPropertyID", "ContactPropertyDefinitions", "ID")
			)
		);

		//**************************************************************************//
		// sessions
		//**************************************************************************//
		public static Build.Tables.Table sessions = new Build.Tables.Table(
			"Sessions",
			Fields
			(
				"[guid] [nvarchar] (128) NOT NULL UNIQUE NONCLUSTERED",
				"[contactID] [int] NOT NULL",
				"[ipAddress] [nvarchar] (45) NOT NULL"
			),
			Constraints(),
			ForeignKeys(
				new ForeignKeyConstraint("FKCD_Sessions_contactID", "contactID", "Contacts", "ID", true)
			)
		);

		//**************************************************************************//
		// settings
		//**************************************************************************//
		public static Build.Tables.Table settings = new Build.Tables.Table(
			"Settings",
			Fields(
				"[name] [nvarchar](256) NOT NULL UNIQUE NONCLUSTERED",
				"[value] [nvarchar](1024) NOT NULL"
			),
			Constraints(
			),
			ForeignKeys()
		);

		//**************************************************************************//
		// skills
		//**************************************************************************//
		public static Build.Tables.Table skills = new Build.Tables.Table(
			"Skills",
			Fields(
				"[ID] [int] IDENTITY (1, 1) NOT NULL",
				"[name] [nvarchar] (128) NOT NULL UNIQUE NONCLUSTERED",
				"[propertyID] [int] NULL",
				"[propertyValue] [nvarchar] (450) NULL"
			),
			Constraints
			(
				"CONSTRAINT [PK_Skills] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"
			),
			ForeignKeys
			(
				new ForeignKeyConstraint("FK_Skills_propertyID", "propertyID", "InteractionsPropertyDefinitions", "ID")
			)
		);

		//**************************************************************************//
		// status
		//**************************************************************************//
		public static Build.Tables.Table status = new Build.Tables.Table(
			"Status",
			Fields
			(
				"[ID] [int] IDENTITY (1, 1) NOT NULL",
				"[name] [nvarchar] (32) NOT NULL UNIQUE NONCLUSTERED"
			),
			Constraints
			(
				"CONSTRAINT [PK_Status] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"
			),
			ForeignKeys()
		);

		//**************************************************************************//
		// topics
		//**************************************************************************//
		public static Build.Tables.Table topics = new Build.Tables.Table(
			"Topics",
			Fields(
				"[ID] [int] IDENTITY (1, 1) NOT NULL",
				"[segmentID] [int] NOT NULL",
				"[name] [nvarchar] (128) NOT NULL",
				"[parentID] [int] NULL",
				"[autoResponseID] [int] NULL",
				"[neverAutoResponse] [bit] NOT NULL CONSTRAINT [DF_Topics_neverAutoResponse] DEFAULT (0)",
				"[agentNotifyID] [int] NULL",
				"[neverAgentNotify] [bit] NOT NULL CONSTRAINT [DF_Topics_neverAgentNotify] DEFAULT (0)",
				"[filterID] [int] NULL",
				"[defaultServiceLevelID] [int] NULL",
				"[isDeleted] [bit] NOT NULL CONSTRAINT [DF_Topics_isDeleted] DEFAULT (0)",
				"[isPublic] [bit] NOT NULL CONSTRAINT [DF_Topics_isPublic] DEFAULT (0)"
			),
			Constraints(
				"CONSTRAINT [PK_Topics] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"
			),
			ForeignKeys(
				new ForeignKeyConstraint("FK_Topics_segmentID", "segmentID", "Segments", "ID"),
				new ForeignKeyConstraint("FK_Topics_parentID", "parentID", "Topics", "ID"),
				new ForeignKeyConstraint("FK_Topics_autoResponseID", "autoResponseID", "AutoResponses", "ID"),
				new ForeignKeyConstraint("FK_Topics_agentNotifyID", "agentNotifyID", "AutoResponses", "ID"),
				new ForeignKeyConstraint("FK_Topics_defaultServiceLevelID", "defaultServiceLevelID", "ServiceLevels", "ID")
			),
			Indexes(
				new Build.Tables.Table.Index(true, Columns("isDeleted", "ID", "segmentID"), "NCI_Topics_isDeleted_ID_segmentID")
			)
		);

		//**************************************************************************//
		// topicsProperties
		//**************************************************************************//
		public static Build.Tables.Table topicsProperties = new Build.Tables.Table(
			"TopicsProperties",
			Fields
			(
				"[ownerTopicID] [int] NOT NULL",
				"[interactionPropertyDefinitionID] [int] NOT NULL"
			),
			Constraints(
				"CONSTRAINT [U_TopicsDetails_ownerTopicIDInteractionPropertyDefinitionID] UNIQUE NONCLUSTERED ([ownerTopicID], [interactionPropertyDefinitionID])"
			),
			ForeignKeys(
				new ForeignKeyConstraint("FK_TopicsDetails_ownerTopicID", "ownerTopicID", "Topics", "ID"),
				new ForeignKeyConstraint("FK_TopicsDetails_interactionPropertyDefinitionID", "interactionPropertyDefinitionID", "InteractionsPropertyDefinitions", "ID")
			)
		);

		//**************************************************************************//
		// topicsSkills
		//**************************************************************************//
		public static Build.Tables.Table topicsSkills = new Build.Tables.Table(
			"TopicsSkills",
			Fields
			(
				"[ownerTopicID] [int] NOT NULL",
				"[skillID] [int] NOT NULL"
			),
			Constraints(
				"CONSTRAINT [U_TopicsSkills_ownerTopicIDSkillID] UNIQUE NONCLUSTERED ([ownerTopicID], [skillID])"
			),
			ForeignKeys(
				new ForeignKeyConstraint("FK_TopicsSkills_ownerTopicID", "ownerTopicID", "Topics", "ID"),
				new ForeignKeyConstraint("FK_TopicsSkills_skillID", "skillID", "Skills", "ID")
			)
		);

		//**************************************************************************//
		// websites
		//**************************************************************************//
		public static Build.Tables.Table websites = new Build.Tables.Table(
			"Websites",
			Fields
			(
				"[ID] [int] IDENTITY (1, 1) NOT NULL",
				"[name] [nvarchar] (128) NOT NULL UNIQUE NONCLUSTERED",
				"[style] [nvarchar] (1024) NULL",
				"[spamPolicyUrl] [nvarchar] (1024) NULL",
				"[alsoUseDefaultCSS] [bit] CONSTRAINT [DF_Websites_alsoUseDefaultCSS] DEFAULT 0 NOT NULL",
				"[passwordResetMailboxID] [int] NULL",
				"[passwordResetAutoResponseID] [int] NULL",
				"[urlForwardExternal] [nvarchar] (256) NULL",
				"[urlFindAnswerArticle] [nvarchar] (256) NULL"
			),
			Constraints
			(
				"CONSTRAINT [PK_Websites] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"
			),
			ForeignKeys(
				new ForeignKeyConstraint("FK_Websites_passwordResetMailboxID", "passwordResetMailboxID", "Mailboxes", "ID"),
				new ForeignKeyConstraint("FK_Websites_passwordResetAutoResponseID", "passwordResetAutoResponseID", "AutoResponses", "ID")
			)
		);

		//**************************************************************************//
		// websitesDomains
		//**************************************************************************//
		public static Build.Tables.Table websitesDomains = new Build.Tables.Table(
			"WebsitesDomains",
			Fields(
				"[websiteID] [int] NOT NULL",
				"[domain] [nvarchar] (256) NOT NULL UNIQUE NONCLUSTERED"
			),
			Constraints(
			),
			ForeignKeys(
				new ForeignKeyConstraint("FK_WebsitesDomains_websiteID", "websiteID", "Websites", "ID")
			)
		);

		//**************************************************************************//
		// websitesPlaceholders
		//**************************************************************************//
		public static Build.Tables.Table websitesPlaceholders = new Build.Tables.Table(
			"WebsitesPlaceholders",
			Fields(
				"[websiteID] [int] NOT NULL",
				"[name] [nvarchar] (256) NOT NULL",
				"[value] [nvarchar] (256) NOT NULL"
			),
			Constraints(
			),
			ForeignKeys(
				new ForeignKeyConstraint("FK_WebsitesPlaceholders_websiteID", "websiteID", "Websites", "ID")
			),
			Indexes(
				new Build.Tables.Table.Index(true, Columns("websiteID"), "NCI_WebsitesPlaceholders_websiteID")
			)
		);

		//**************************************************************************//
		// websitesSegments
		//**************************************************************************//
		public static Build.Tables.Table websitesSegments = new Build.Tables.Table(
			"WebsitesSegments",
			Fields(
				"[websiteID] [int] NOT NULL",
				"[segmentID] [int] NOT NULL"
			),
			Constraints(
				"CONSTRAINT [U_WebsitesSegemtns_websiteIDSegmentID] UNIQUE NONCLUSTERED ([websiteID], [segmentID])"
			),
			ForeignKeys(
				new ForeignKeyConstraint("FK_WebsitesSegments_websiteID", "websiteID", "Websites", "ID"),
				new ForeignKeyConstraint("FK_WebsitesSegments_segmentID", "segmentID", "Segments", "ID")
			)
		);

	}
}
