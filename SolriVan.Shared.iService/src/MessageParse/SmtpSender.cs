namespace SolriVan.Shared.iService.MessageParse
{
	using System;
	using System.IO;
	using System.Net;
	using System.Net.Mail;
	using System.Net.Mime;

	/// <summary>
	/// Hands out the SMTP sender for a tenant's mailbox, built from the mailbox's outgoing server
	/// settings (protocol "smtp", "smtpauth", "ews" or "ews-oauth").
	/// </summary>
	public class SmtpSenderFactory
	{
		private static string nameGetSmtpSender;
		/// <summary>
		/// Sets sender to a sender for the mailbox's outgoing server. An unknown mailbox is an
		/// internal error.
		/// </summary>
		public bool GetSmtpSender(string mailboxID, ref SmtpSender sender, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameGetSmtpSender);
			try
			{
				Objects.Mailbox mailbox = null;
				if (!context.tenant.mailboxes.LoadMailbox(mailboxID, ref mailbox, ierror, context)) return false;

				sender = new SmtpSender(mailbox.outProtocol, mailbox.outServer, mailbox.outPort, mailbox.outEncrypt, mailbox.outUsername, mailbox.outPassword, mailbox.ewsAppID, mailbox.ewsSecret, mailbox.ewsTenantID);
				return true;
			}
			catch (Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}
	}

	/// <summary>
	/// Sends messages through one SMTP server (System.Net.Mail), or through EWS for "ews" and
	/// "ews-oauth".
	/// </summary>
	public class SmtpSender
	{
		private string protocol;
		private string server;
		private int port;
		private bool encrypt;
		private string username;
		private string password;
		private string ewsAppID;
		private string ewsSecret;
		private string ewsTenantID;

		public SmtpSender(string protocol, string server, int port, bool encrypt, string username, string password, string ewsAppID, string ewsSecret, string ewsTenantID)
		{
			this.protocol = protocol;
			this.server = server;
			this.port = port;
			this.encrypt = encrypt;
			this.username = username;
			this.password = password;
			this.ewsAppID = ewsAppID;
			this.ewsSecret = ewsSecret;
			this.ewsTenantID = ewsTenantID;
		}

		/// <summary>
		/// One outgoing message, built by CreateMessage and sent by Send.
		/// </summary>
		public class Message
		{
			private MailMessage mailMessage;

			public Message(MailMessage mailMessage)
			{
				this.mailMessage = mailMessage;
			}

			private static string nameAddAttachment;
			/// <summary>
			/// Adds a file; one with a content ID is attached inline, so the HTML body can show it
			/// through "cid:".
			/// </summary>
			public bool AddAttachment(byte[] data, string fileName, string mimeType, string contentID, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameAddAttachment);
				try
				{
					System.Net.Mail.Attachment attachment = new System.Net.Mail.Attachment(new MemoryStream(data), fileName, string.IsNullOrEmpty(mimeType) ? MediaTypeNames.Application.Octet : mimeType);
					if (!string.IsNullOrEmpty(contentID))
					{
						attachment.ContentId = contentID;
						attachment.ContentDisposition.Inline = true;
					}
					mailMessage.Attachments.Add(attachment);
					return true;
				}
				catch (Exception e)
				{
					return ierror.ExceptionError(context, e);
				}
			}

			private static string nameSend;
			/// <summary>
			/// Sends the message; a no-send run (RuntimeOptions.allowSMTPSend false) hands nothing
			/// over. A failure of the SMTP or EWS server or the transport is not an error here: its
			/// text goes to errorMessage, and the caller decides whether to retry.
			/// </summary>
			public bool Send(SmtpSender sender, ref string errorMessage, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameSend);
				try
				{
					if (!RuntimeOptions.allowSMTPSend)
						return true;
					if (sender.protocol.SameID("ews") || sender.protocol.SameID("ews-oauth"))
					{
						MemoryStream mime = new MemoryStream();
						MimeKit.MimeMessage.CreateFromMailMessage(mailMessage).WriteTo(mime);
						try
						{
							new Ews(sender.protocol, sender.server, sender.username, sender.password, sender.ewsAppID, sender.ewsSecret, sender.ewsTenantID).Send(mime.ToArray());
						}
						catch (Exception e) when (e is WebException || e is System.Security.Authentication.AuthenticationException || e is Ews.EwsException)
						{
							errorMessage = e.Message;
						}
						return true;
					}
					using (SmtpClient client = new SmtpClient(sender.server))
					{
						if (sender.port > 0) client.Port = sender.port;
						client.EnableSsl = sender.encrypt;
						client.DeliveryMethod = SmtpDeliveryMethod.Network;
						if (!string.IsNullOrEmpty(sender.username))
							client.Credentials = new NetworkCredential(sender.username, sender.password);
						try
						{
							client.Send(mailMessage);
						}
						catch (SmtpException e)
						{
							errorMessage = e.Message;
						}
					}
					return true;
				}
				catch (Exception e)
				{
					return ierror.ExceptionError(context, e);
				}
			}
		}

		private static string nameCreateMessage;
		/// <summary>
		/// Builds a message; to, cc and bcc are comma-separated address lists. With both bodies the
		/// message is multipart/alternative. refString goes into the X-iService-Ref header, so a
		/// bounce can name the interaction it came from.
		/// </summary>
		public bool CreateMessage(string refString, string from, string to, string cc, string bcc, string subject, string body, string bodyHtml, out Message message, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameCreateMessage);
			message = null;
			try
			{
				MailMessage mailMessage = new MailMessage();
				mailMessage.From = new MailAddress(from);
				if (!string.IsNullOrEmpty(to)) mailMessage.To.Add(to);
				if (!string.IsNullOrEmpty(cc)) mailMessage.CC.Add(cc);
				if (!string.IsNullOrEmpty(bcc)) mailMessage.Bcc.Add(bcc);
				mailMessage.Subject = subject ?? "";
				mailMessage.SubjectEncoding = System.Text.Encoding.UTF8;
				mailMessage.BodyEncoding = System.Text.Encoding.UTF8;
				if (!string.IsNullOrEmpty(refString)) mailMessage.Headers.Add("X-iService-Ref", refString);

				if (string.IsNullOrEmpty(bodyHtml))
				{
					mailMessage.Body = body ?? "";
				}
				else if (string.IsNullOrEmpty(body))
				{
					mailMessage.Body = bodyHtml;
					mailMessage.IsBodyHtml = true;
				}
				else
				{
					mailMessage.Body = body;
					mailMessage.AlternateViews.Add(AlternateView.CreateAlternateViewFromString(bodyHtml, System.Text.Encoding.UTF8, MediaTypeNames.Text.Html));
				}

				message = new Message(mailMessage);
				return true;
			}
			catch (Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}
	}
}
