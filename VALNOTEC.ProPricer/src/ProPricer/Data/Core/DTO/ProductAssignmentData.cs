/*
 * Holds the product id of an assignment. It is serialized after the base content, and only when
 * the Master flag is set.
 */
using System;

using VALNOTEC.Core.IO;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
	[Serializable]
	public sealed class ProductAssignmentData : CoreEntityData
	{		
		internal EntityId ProductId;

		internal ProductAssignmentData() { }

		#region IDataUnit Members

		protected override void WriteContent( DataUnitWriter writer )
		{
			base.WriteContent( writer );

			// When Master is clear, ProductId is neither written nor read, so both sides must
			// agree on the flag.
			if (dataFlags[CoreDataFlags.Master])
			{
				writer.Write( ProductId );
			}
		}

		protected override void ReadContent( DataUnitReader reader )
		{
			base.ReadContent( reader );

			if (dataFlags[CoreDataFlags.Master])
			{
				reader.Read( out ProductId );
			}
		}

		#endregion
	}
}
