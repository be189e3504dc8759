namespace SolriVan.Shared.iService.MessageParse
{
	//
	// Switches set from the command line of the hosting program.
	//
	public static class RuntimeOptions
	{
		public static bool allowSMTPSend = true;	// false: mail is not handed to SMTP servers (debugging)
	}
}
