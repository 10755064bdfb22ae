/*
 * Holds one table element, which links a single resource set through SetReferenceField.
 */
namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	public sealed class ResourceSetTableElementDataBuffer : BODataBuffer
	{
		#region Fields

		private ResourceSet resouceSet;
		#endregion

		#region Constructor

		private ResourceSetTableElementDataBuffer()
		{
		}

		#endregion

		#region Properties

		internal ResourceSet ResourceSet
		{
			get
			{
				return resouceSet;
			}

			set
			{
				SetReferenceField(ref resouceSet, value);
			}
		}

		#endregion
	}
}
