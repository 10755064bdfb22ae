/*
 * Holds the labor categories of a proposal, gives typed access to their manager and reports each
 * change to the proposal's resource info map before the base class handles it.
 */
using VALNOTEC.ProPricer.Data.Core.DTO;

using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model {
	/// <summary>
	/// Represents a collection of <see cref="LaborCategory"/> objects.
	/// </summary>
	public sealed class LaborCategoryCollection : UniqueNamedEntity<Proposal, LaborCategoryCollection, LaborCategory, LaborCategoryData, LaborCategoryDataBuffer, BOEditContext<LaborCategoryDataBuffer>>.BMCollection {
		#region Constructors

		private LaborCategoryCollection() {}
		#endregion

		#region Properties

		/// <summary>
		/// Casts the base manager, so the collection must have been created with a
		/// LaborCategoryManager.
		/// </summary>
		internal new LaborCategoryManager Manager {
			get { return (LaborCategoryManager)base.Manager; }
		}
		#endregion

		#region Methods

		/// <summary>
		/// The proposal's resource info map is notified, with this collection and the event args,
		/// before base.OnChanged runs.
		/// </summary>
		protected override void OnChanged(CoreCollectionChangedEventArgs e) {
			Parent.NotifyResourceInfoMap((this, e), (target, args) => target.OnChanged(args.Item1, args.Item2));
			base.OnChanged(e);
		}
		#endregion
	}
}
