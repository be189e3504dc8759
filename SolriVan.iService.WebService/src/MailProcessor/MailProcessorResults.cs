/*
 * Plain result types for mail processor operations, each pairing counts of what was sent,
 * generated, read or processed with a list of error messages.
 */
using System.Collections.Generic;
using System.Web.Services;
using System.Xml.Serialization;
using FM.WebSync;
using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.iService.MailProcessor;
using SolriVan.Shared.iService.Objects;
using static SolriVan.Shared.iService.Objects.AccessRights;
using Sample;

namespace SolriVan.iService.WebService.Services.MailProcessor
{
	public class MailProcessorSmtpSendResult
	{
		public int numSent;
		public int numFailures;
		/// <summary>
		/// Each errors list starts empty, so a new result never holds a null list.
		/// </summary>
		public List<string> errors = new List<string>();
	}

	public class MailProcessorMassMailingResult
	{
		public int numGenerated;
		public List<string> errors = new List<string>();
	}

	public class MailProcessorCampaignsResult
	{
		public int numRecipients;
		public List<string> errors = new List<string>();
	}

	public class MailProcessorAlertsResult
	{
		public int alertsSentCount;
		public List<string> errors = new List<string>();
	}

	public class MailProcessorGetMailboxResult
	{
		public  int numRead;
		public List<string> errors = new List<string>();
	}

	/// <summary>
	/// Successes and failures are counted separately, and errors holds the messages rather than a
	/// count.
	/// </summary>
	public class MailProcessorProcessRawMailResult
	{
		public int successCount;
		public int failCount;
		public List<string> errors = new List<string>();
	}
} // end of namespace SolriVan.iService.WebService.Services.MailProcessor
