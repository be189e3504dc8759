/*
 * Holds per-load lists of interactions and mass mailing sends keyed by ID.
 */
using Sample;

namespace SolriVan.Shared.iService.Objects {
	public class LoadCache {
		public Interaction.List interactionsByID = new Interaction.List();
		public MassMailingSent.List sentByID = new MassMailingSent.List();
	}
}
