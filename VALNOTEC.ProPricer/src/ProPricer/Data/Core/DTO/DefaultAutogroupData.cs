/*
 * A small serializable pair of a resource group id and a byte of flags, written and read in that
 * order.
 */
using System;

using VALNOTEC.Core.IO;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
	[Serializable]
	public struct DefaultAutogroupData : IDataUnit
	{
		internal EntityId ResourceGroupId;
		/// <summary>
		/// Stored under the column name InitialPosition, although the field is named Flags.
		/// </summary>
		[DataColumnName( "InitialPosition" )]
		internal Byte Flags;

		#region IDataUnit Members

		void IDataUnit.WriteContent( DataUnitWriter writer )
		{
			writer.Write( ResourceGroupId );
			writer.Write( Flags );
		}

		void IDataUnit.ReadContent( DataUnitReader reader )
		{
			reader.Read( out ResourceGroupId );
			reader.Read( out Flags );
		}

		#endregion
	}
}
