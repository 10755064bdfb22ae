/*
 * Immutable event payload pairing a collection edit action with the business object it affects,
 * which defaults to null.
 */
namespace VALNOTEC.ProPricer.Model.General
{
	public struct BOCollectionEditEventArgs
	{
		#region Constructors

		internal BOCollectionEditEventArgs(BOCollectionEditAction action, BusinessObject item = null)
		{
			Action = action;
			Item = item;
		}

		#endregion


		#region Fields

		public readonly BOCollectionEditAction Action;
		public readonly BusinessObject Item;

		#endregion
	}
}
