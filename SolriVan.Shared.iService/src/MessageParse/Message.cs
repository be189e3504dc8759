/*
 * Holds the result of parsing one message: the raw text, the sender, the subject, the plain and
 * HTML bodies, the attachments and the bounce details. The Body methods append to bodiesPlain,
 * bodiesHtml and attachments, and SetBody_ reads the body text out of rawMessage.
 */
namespace SolriVan.Shared.iService.MessageParse
{
	using System.Collections.Generic;
	using System.Net.Mail;

	public partial class Message
	{
		public class BounceInfo
		{
			public bool isBounce;
			public string bouncedAddress;
			public string subject;
			public string bouncedRefString;
		}

		public string rawMessage;
		public MailBee.Mime.EmailAddress from;
		public MailAddressCollection reCC = new MailAddressCollection();

		public string subject;
		public List<string> bodiesPlain = new List<string>();
		public List<string> bodiesHtml = new List<string>();
		public List<Attachment> attachments = new List<Attachment>();
		public BounceInfo bounce = new BounceInfo();
	}
}
