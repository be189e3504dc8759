namespace SolriVan.Shared.iService.MessageParse
{
	using System;
	using System.Net.Mail;
	using Sample;

	//
	// A whole raw mail: its headers, bodies and attachments into a Message, and the delivery
	// report of a bounce into Message.bounce.
	//
	public class MessageParse
	{
		/// <summary>
		/// Parses rawMessage into a new message. Mail that can not be parsed (malformed headers or
		/// parts, a From that is no address) is a user error, which leaves the message partly
		/// filled. A mail without From gets a null from.
		/// </summary>
		public static bool ProcessMessage_(string rawMessage, StringSet myAddresses, ref Message message, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameProcessMessage);

			try
			{
				message = new Message();
				message.rawMessage = rawMessage;
				message.subject = "";

				BodyPart allParts = new BodyPart(0, rawMessage.Length);
				if (!allParts.Parse_(rawMessage, ierror, context))
					return false;
				if (ierror.HaveUserError())
					return true;

				// Header values arrive decoded (RFC 2047) by Headers.
				string from = allParts.headers.FindWholeKeyValue("From");
				if (from != null)
				{
					MailAddressCollection fromAddresses = new MailAddressCollection();
					try
					{
						fromAddresses.Add(from.Trim());
					}
					catch (FormatException)
					{
						return ierror.UserError(context, "Unable to read the sender's address: {0}", from.Trim());
					}
					if (fromAddresses.Count > 0)
						message.from = new MailBee.Mime.EmailAddress(fromAddresses[0].ToString());
				}

				message.subject = SolriVan.String.NotNull(allParts.headers.FindWholeKeyValue("Subject")).Trim();

				// The other recipients, for the CC line of a reply: To and Cc without our own
				// addresses and the sender. A recipient list that does not parse only loses
				// its copies.
				foreach (string key in new string[] { "To", "Cc" })
				{
					string recipients = allParts.headers.FindWholeKeyValue(key);
					if (SolriVan.Compare.Empty(recipients))
						continue;
					MailAddressCollection list = new MailAddressCollection();
					try
					{
						list.Add(recipients.Trim());
					}
					catch (FormatException)
					{
						continue;
					}
					foreach (MailAddress address in list)
					{
						if (myAddresses.Has(address.Address))
							continue;
						if (message.from != null && SolriVan.Compare.Comp(address.Address, message.from.Email))
							continue;
						bool have = false;
						foreach (MailAddress added in message.reCC)
							have = have || SolriVan.Compare.Comp(added.Address, address.Address);
						if (!have)
							message.reCC.Add(address);
					}
				}

				if (!Body.Parse_(message, allParts, rawMessage, ierror, context))
					return false;

				return true;
			}
			catch (Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}

		/// <summary>
		/// Fills message.bounce from a delivery status report (RFC 3464) among the parts of a
		/// parsed message: the first recipient whose Action is "failed", and the Subject and
		/// X-iService-Ref of the returned message or headers. A report about one of our own
		/// addresses, or one that does not parse, leaves the message as it is.
		/// </summary>
		public static bool CheckBounceMessage(string rawMessage, Message message, StringSet myAddresses, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameCheckBounceMessage);

			try
			{
				string bouncedAddress = null;
				Headers returnedHeaders = null;
				UserErrorTrap trap = new UserErrorTrap(ierror);

				foreach (Attachment attachment in message.attachments)
				{
					string text = null;
					if (SolriVan.Compare.Comp(attachment.mimeType, "message/delivery-status") && bouncedAddress == null)
					{
						if (!attachment.fragment.GetTextData(rawMessage, ref text, ierror, context))
							return false;

						// Per-message fields, then one block of fields per recipient.
						int position = 0;
						while (position < text.Length && bouncedAddress == null)
						{
							Headers fields = new Headers();
							if (!Headers.ParseHeaders(text, ref position, fields, trap, context))
								return false;
							if (trap.userErrorMessage != null)
								return true;

							if (!SolriVan.Compare.Comp(SolriVan.String.NotNull(fields.FindWholeKeyValue("Action")).Trim(), "failed"))
								continue;
							string recipient = fields.FindWholeKeyValue("Final-Recipient") ?? fields.FindWholeKeyValue("Original-Recipient");
							if (recipient == null)
								continue;
							// "rfc822; user@example.com"
							bouncedAddress = recipient.Substring(recipient.IndexOf(';') + 1).Trim().Trim('<', '>');
						}
					}
					else if ((SolriVan.Compare.Comp(attachment.mimeType, "message/rfc822") || SolriVan.Compare.Comp(attachment.mimeType, "text/rfc822-headers")) && returnedHeaders == null)
					{
						if (!attachment.fragment.GetTextData(rawMessage, ref text, ierror, context))
							return false;

						int position = 0;
						returnedHeaders = new Headers();
						if (!Headers.ParseHeaders(text, ref position, returnedHeaders, trap, context))
							return false;
						if (trap.userErrorMessage != null)
							return true;
					}
				}

				if (SolriVan.Compare.Empty(bouncedAddress) || myAddresses.Has(bouncedAddress))
					return true;

				message.bounce.isBounce = true;
				message.bounce.bouncedAddress = bouncedAddress;
				message.bounce.subject = "";
				if (returnedHeaders != null)
				{
					message.bounce.subject = SolriVan.String.NotNull(returnedHeaders.FindWholeKeyValue("Subject")).Trim();
					string refString = returnedHeaders.FindWholeKeyValue("X-iService-Ref");
					if (refString != null)
						message.bounce.bouncedRefString = refString.Trim();
				}

				return true;
			}
			catch (Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}

		static string nameProcessMessage;
		static string nameCheckBounceMessage;
	}
}
