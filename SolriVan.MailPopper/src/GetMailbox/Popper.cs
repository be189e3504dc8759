using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Net.Pop3;
using MailKit.Security;
using SolriVan.Shared;
using SolriVan.Shared.iService.MessageParse;

namespace SolriVan.MailPopper.GetMailbox
{
	/// <summary>
	/// One incoming mail server session, POP3 ("pop") or IMAP ("imap", the INBOX folder) through
	/// MailKit, or EWS ("ews", "ews-oauth", the Inbox) through MessageParse.Ews. Messages are
	/// addressed by index from 0 to Count - 1; deletions take effect when the session ends (POP3
	/// QUIT, IMAP CLOSE, EWS DeleteItem), so an interrupted session deletes nothing.
	/// </summary>
	public class Popper : IDisposable
	{
		public string protocol;
		public string server;
		public int port;
		public bool encrypt;
		public string userName;
		public string password;
		public string ewsAppID;
		public string ewsSecret;
		public string ewsTenantID;

		/// <summary>
		/// Number of messages on the server, set by Open.
		/// </summary>
		public int Count;

		private Pop3Client pop3;
		private ImapClient imap;
		private Ews ews;
		private List<string> ewsIDs;
		private List<string> ewsDeleted = new List<string>();

		public Popper(string protocol, string server, int port, bool encrypt, string userName, string password)
		{
			this.protocol = protocol;
			this.server = server;
			this.port = port;
			this.encrypt = encrypt;
			this.userName = userName;
			this.password = password;
		}

		public Popper(string protocol, string server, int port, bool encrypt, string userName, string ewsAppID, string ewsSecret, string ewsTenantID)
		{
			this.protocol = protocol;
			this.server = server;
			this.port = port;
			this.encrypt = encrypt;
			this.userName = userName;
			this.ewsAppID = ewsAppID;
			this.ewsSecret = ewsSecret;
			this.ewsTenantID = ewsTenantID;
		}

		static string nameOpen;
		/// <summary>
		/// Connects, signs in and counts the messages. A server that cannot be reached or refuses
		/// the login, and an unknown protocol, give a user error.
		/// </summary>
		public bool Open(IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameOpen);
			try
			{
				// With encryption, the usual TLS ports 995 and 993 take TLS from the start, any
				// other port STARTTLS.
				SecureSocketOptions options = !encrypt ? SecureSocketOptions.None
					: (port == 995 || port == 993) ? SecureSocketOptions.SslOnConnect
					: SecureSocketOptions.StartTls;
				MailService service;
				if (protocol.SameID("pop"))
					service = pop3 = new Pop3Client();
				else if (protocol.SameID("imap"))
					service = imap = new ImapClient();
				else if (protocol.SameID("ews") || protocol.SameID("ews-oauth"))
				{
					ews = new Ews(protocol, server, userName, password, ewsAppID, ewsSecret, ewsTenantID);
					try
					{
						ewsIDs = ews.FindInbox();
					}
					catch (WebException e)
					{
						return ierror.UserError(context, "Unable to connect to {0} server {1}", protocol, e.Message);
					}
					catch (System.Security.Authentication.AuthenticationException e)
					{
						return ierror.UserError(context, "Login failed for {0} on {1}: {2}", userName, ews.url, e.Message);
					}
					Count = ewsIDs.Count;
					return true;
				}
				else
					return ierror.UserError(context, "Incoming protocol not supported: {0}", protocol);

				try
				{
					service.Connect(server, port, options);
				}
				catch (Exception e)
				{
					return ierror.UserError(context, "Unable to connect to {0} server {1}:{2}: {3}", protocol, server, port, e.Message);
				}
				try
				{
					service.Authenticate(userName, password);
				}
				catch (Exception e)
				{
					return ierror.UserError(context, "Login failed for {0} on {1}: {2}", userName, server, e.Message);
				}

				if (pop3 != null)
				{
					Count = pop3.Count;
				}
				else
				{
					imap.Inbox.Open(FolderAccess.ReadWrite);
					Count = imap.Inbox.Count;
				}
				return true;
			}
			catch (Exception e) when (IsMailError(e))
			{
				return ierror.UserError(context, "Error reading mailbox {0} on {1}: {2}", userName, server, e.Message);
			}
			catch (Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}

		static string nameGetMessageText;
		/// <summary>
		/// The whole message as sent by the server (RFC 822 text), read as UTF-8. A message that is
		/// not UTF-8, such as one with an 8bit body in another charset, has its 8bit parts written
		/// quoted-printable or base64 first, so their bytes come through the reading.
		/// </summary>
		public bool GetMessageText(int index, ref string messageText, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameGetMessageText);
			try
			{
				MemoryStream mime = new MemoryStream();
				if (ews != null)
					mime = new MemoryStream(ews.GetMime(ewsIDs[index]));
				else
					using (Stream stream = pop3 != null ? pop3.GetStream(index) : imap.Inbox.GetStream(index))
						stream.CopyTo(mime);
				try
				{
					messageText = new UTF8Encoding(false, true).GetString(mime.ToArray());
				}
				catch (DecoderFallbackException)
				{
					mime.Position = 0;
					MimeKit.MimeMessage message = MimeKit.MimeMessage.Load(mime);
					message.Prepare(MimeKit.EncodingConstraint.SevenBit);
					mime = new MemoryStream();
					message.WriteTo(new MimeKit.FormatOptions { NewLineFormat = MimeKit.NewLineFormat.Dos }, mime);
					messageText = Encoding.UTF8.GetString(mime.ToArray());
				}
				return true;
			}
			catch (Exception e) when (IsMailError(e))
			{
				return ierror.UserError(context, "Error reading message {0} from {1} on {2}: {3}", index + 1, userName, server, e.Message);
			}
			catch (Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}

		static string nameDeleteMessage;
		/// <summary>
		/// Marks the message for deletion; the server removes it when the session ends.
		/// </summary>
		public bool DeleteMessage(int index, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameDeleteMessage);
			try
			{
				if (ews != null)
					ewsDeleted.Add(ewsIDs[index]);
				else if (pop3 != null)
					pop3.DeleteMessage(index);
				else
					imap.Inbox.AddFlags(index, MessageFlags.Deleted, true);
				return true;
			}
			catch (Exception e) when (IsMailError(e))
			{
				return ierror.UserError(context, "Error deleting message {0} from {1} on {2}: {3}", index + 1, userName, server, e.Message);
			}
			catch (Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}

		/// <summary>
		/// Failures of the server or the network, which the mailbox's owner has to mend.
		/// </summary>
		private static bool IsMailError(Exception e)
		{
			return e is IOException || e is SocketException || e is ProtocolException || e is CommandException
				|| e is AuthenticationException || e is SslHandshakeException || e is System.Security.Authentication.AuthenticationException
				|| e is ServiceNotConnectedException || e is ServiceNotAuthenticatedException || e is TimeoutException
				|| e is WebException || e is Ews.EwsException;
		}

		/// <summary>
		/// Ends the session: QUIT (POP3), CLOSE (IMAP) or DeleteItem (EWS) removes the messages
		/// marked for deletion.
		/// </summary>
		public void Dispose()
		{
			try
			{
				if (pop3 != null && pop3.IsConnected)
					pop3.Disconnect(true);
				if (imap != null && imap.IsConnected)
				{
					if (imap.Inbox.IsOpen)
						imap.Inbox.Close(true);
					imap.Disconnect(true);
				}
				if (ewsDeleted.Count > 0)
					ews.Delete(ewsDeleted);
			}
			catch
			{
			}
			finally
			{
				if (pop3 != null)
					pop3.Dispose();
				if (imap != null)
					imap.Dispose();
			}
		}
	}
}
