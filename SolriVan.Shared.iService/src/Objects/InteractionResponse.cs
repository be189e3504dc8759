using System;
using SolriVan;

using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Database;

using Sample;


namespace SolriVan.Shared.iService.Objects
{
	/// <summary>
	/// A InteractionResponse Object.
	/// </summary>
	public class InteractionResponse
	{
		//owner
		public InteractionComposition	composition;

		/// <summary>
		/// These hold the addresses and message ID of the reply that goes out. The composition that
		/// owns it is set once, in the constructor.
		/// </summary>
		public string smtpMessageID;

		public string fromAddress;
		public string destEmailAddress;
		public string CC;
		public string BCC;


        /// <summary>
        /// If member is true, this is sent as an auto response.
        /// </summary>
        public bool isAutoResponse;

        /// <summary>
        /// If isAutoResponse is true, this indicates a specific Auto Response the Agent selected.
        /// </summary>
        public string autoResponseID;

		/// <summary>
		/// True if the email that is composed was to the customer.
		/// </summary>
		public bool wasToCustomer;

		/// <summary>
		/// The owner is kept for the life of the reply and is never reassigned here.
		/// </summary>
		public InteractionResponse(InteractionComposition owner)
		{
			this.composition = owner;
		}
	}
}
