// Stand-in for the commercial MailBee mail library, which is not served.
// Only MailBee.Mime.EmailAddress, with the members the project calls; the address is parsed
// by System.Net.Mail.MailAddress.
using System;

namespace MailBee.Mime
{
	public class EmailAddress
	{
		private string email;
		private string displayName;

		/// <summary>
		/// Parses "Display Name &lt;user@host&gt;" or a bare address. A string that does not
		/// parse is kept whole as the address, with an empty display name.
		/// </summary>
		public EmailAddress(string address)
		{
			email = "";
			displayName = "";
			if (address == null) return;
			try
			{
				System.Net.Mail.MailAddress parsed = new System.Net.Mail.MailAddress(address.Trim());
				email = parsed.Address;
				displayName = parsed.DisplayName ?? "";
			}
			catch (FormatException)
			{
				email = address.Trim();
			}
		}

		/// <summary>The address part, never null.</summary>
		public string Email
		{
			get { return email; }
		}

		/// <summary>The display name, "" when there is none; never null.</summary>
		public string DisplayName
		{
			get { return displayName; }
		}
	}
}
