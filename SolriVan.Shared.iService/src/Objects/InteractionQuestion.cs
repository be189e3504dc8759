/*
 * Stores a question's sender email and keeps a link back to the InteractionComposition that owns
 * it.
 */
using System;
using SolriVan;

using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Database;

using Sample;


namespace SolriVan.Shared.iService.Objects
{
	/// <summary>
	/// A InteractionQuestion Object.
	/// </summary>
	public class InteractionQuestion
	{
		//owner
		public InteractionComposition	interaction;

		public string fromEmail;

		public InteractionQuestion(InteractionComposition owner)
		{
			// The owner is stored as given, with no null check.
			this.interaction = owner;
		}
	}
}
