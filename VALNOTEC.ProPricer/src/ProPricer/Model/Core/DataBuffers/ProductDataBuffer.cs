/*
 * Holds a product's data: its main assembly reference, an original name, access tags and the
 * parent folder.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;

using Model = VALNOTEC.ProPricer.Model;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	/// <summary>
	/// Represents the data underlying a <see cref="Product" />
	/// business object.
	/// </summary>
	/// <threadsafety instance="false" />
	public sealed class ProductDataBuffer : BOStandardDataBuffer, IFolderItemDataBuffer,
		VALNOTEC.ProPricer.Model.Core.DataBuffers.IAccessTagTargetDataBuffer
	{
		#region instance fields

		#region Reference fields

		internal Assembly mainAssembly;

		#endregion

		internal string OriginalName;
		internal AccessTagSet AccessTagSet;

		#endregion

		#region instance properties (public)

		/// <summary>
		/// A plain auto-property: unlike MainAssembly, it is not routed through SetReferenceField.
		/// </summary>
		public Folder ParentFolder { get; set; }

		#endregion

		#region instance properties (internal)

		internal Assembly MainAssembly
		{
			get { return this.mainAssembly; }
			set { this.SetReferenceField(ref this.mainAssembly, value); }
		}

		/// <summary>
		/// Returns the AccessTagSet field by reference, so callers going through the interface edit
		/// it in place.
		/// </summary>
		ref AccessTagSet VALNOTEC.ProPricer.Model.Core.DataBuffers.IAccessTagTargetDataBuffer.AccessTagSet
		{
			get { return ref this.AccessTagSet; }
		}

		#endregion

		#region Constructors, Finalizer

		private ProductDataBuffer() { }

		#endregion
	}
}
