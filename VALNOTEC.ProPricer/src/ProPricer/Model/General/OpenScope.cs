/*
 * Opens trackable components, recording each one the buffer accepts. Closes them from the back of
 * the buffer when the scope is closed or disposed.
 */
using VALNOTEC.Core.Collections;

namespace VALNOTEC.ProPricer.Model.General
{
	public struct OpenScope : System.IDisposable
	{
		#region Fields

		private SetBuffer<ITrackableComponent> items;

		#endregion


		#region Specific Methods

		public T Open<T>(T item) where T : class, ITrackableComponent
		{
			if (item == null)
				throw new System.ArgumentNullException("item");

			if (items.Comparer == null)
				items = new SetBuffer<ITrackableComponent>(0);

			int index;
			if (items.Put(item, out index))
			{
				try
				{
					item.Open();
				}
				catch
				{
					// A component whose Open failed is dropped from the buffer, so Close will not
					// close it.
					items.RemoveAt(index);
					throw;
				}
			}
			return item;
		}

		public void Close()
		{
			while (items.Count != 0)
				items.RemoveFromBack().Close();
		}

		#endregion


		void System.IDisposable.Dispose()
		{
			Close();
		}
	}
}
