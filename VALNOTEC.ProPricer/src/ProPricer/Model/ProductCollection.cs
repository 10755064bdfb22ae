using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model
{
	/// <summary>
	/// Stores a collection of <see cref="Product"/> objects.
	/// This class cannot be inherited.
	/// </summary>
	public sealed class ProductCollection : Core.EntityModels.UniqueNamedEntity<Library, ProductCollection, Product, ProductData, ProductDataBuffer, ProductEditContext>.BMCollection
	{
		#region Constructors

		/// <summary>
		/// Prevents a default instance of the <see cref="ProductCollection"/> class from being created.
		/// </summary>
		private ProductCollection()
		{
		}

		#endregion

		#region Interception

		/// <summary>
		/// Gets a reference to this collection's manager.
		/// </summary>
		internal ProductManager Manager
		{
			get { return (ProductManager)base.Manager; }
		}

		protected override void OnChanged(CoreCollectionChangedEventArgs e)
		{
			// Material libraries are notified first so they stay in step with product changes
			// before other listeners react; the null check skips this when the library has no
			// material libraries loaded.
			Parent.materialLibraries?.ProductCollectionChanged(e);
			base.OnChanged(e);
		}

		#endregion
	}
}
