/*
 * Mutable event payload describing one change to a collection: a reason plus the affected item,
 * with factory members for each reason.
 */
namespace VALNOTEC.ProPricer.Model.General
{
	[System.Diagnostics.DebuggerStepThrough]
	public struct CoreCollectionChangedEventArgs
	{
		public CoreCollectionChangeReason Reason;
		public object Item;

		public CoreCollectionChangedEventArgs(CoreCollectionChangeReason reason, object item)
		{
			Reason = reason;
			Item = item;
		}

		public static CoreCollectionChangedEventArgs ItemAdded(object item)
		{
			return new CoreCollectionChangedEventArgs(CoreCollectionChangeReason.ItemAdded, item);
		}

		public static CoreCollectionChangedEventArgs ItemRemoved(object item)
		{
			return new CoreCollectionChangedEventArgs(CoreCollectionChangeReason.ItemRemoved, item);
		}

		public static CoreCollectionChangedEventArgs ItemChanged(object item)
		{
			return new CoreCollectionChangedEventArgs(CoreCollectionChangeReason.ItemChanged, item);
		}

		/// <summary>
		/// Reset and Refresh concern the whole collection, so they carry no item and are properties
		/// that build a new value on each read.
		/// </summary>
		public static CoreCollectionChangedEventArgs Reset
		{
			get { return new CoreCollectionChangedEventArgs(CoreCollectionChangeReason.Reset, null); }
		}

		public static CoreCollectionChangedEventArgs Refresh
		{
			get { return new CoreCollectionChangedEventArgs(CoreCollectionChangeReason.Refresh, null); }
		}
	}
}
