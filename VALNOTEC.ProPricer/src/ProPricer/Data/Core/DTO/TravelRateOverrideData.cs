/*
 * Supplies the travel-rate override's own part of serialization through the Core hooks. The master
 * section writes the override flags and, only if their Description bit is set, the description.
 * The detail section holds the expense overrides.
 */
using System;

using VALNOTEC.Core.IO;

using DataFlags = VALNOTEC.ProPricer.Data.Core.CoreDataFlags;
using OverrideFlags = VALNOTEC.ProPricer.Data.TravelRateOverrideFlags;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
	[Serializable]
	public sealed class TravelRateOverrideData : CoreTravelRateData
	{
		internal OverrideFlags OverrideFlags;
		internal String Description;

		[DataFlags( DataFlags.Detail )]
		internal DataContainer<Expense> Expenses;

		internal TravelRateOverrideData() { }

		protected override void WriteContentCore( DataUnitWriter writer )
		{
			if (dataFlags[DataFlags.Master])
			{
				DataUnitSerializer.Write( writer, OverrideFlags );
				// The flags are written first, so the reader can test the same bit before reading
				// Description.
				if ((OverrideFlags & OverrideFlags.Description) != 0) writer.Write( Description );
			}

			if (dataFlags[DataFlags.Detail])
			{
				// Written only under the Detail flag, matching the attribute on Expenses.
				writer.Write( Expenses );
			}
		}

		protected override void ReadContentCore( DataUnitReader reader )
		{
			if (dataFlags[DataFlags.Master])
			{
				DataUnitSerializer.Read( reader, out OverrideFlags );
				if ((OverrideFlags & OverrideFlags.Description) != 0) reader.Read( out Description );
			}

			if (dataFlags[DataFlags.Detail])
			{
				reader.Read( out Expenses );
			}
		}

		/// <summary>
		/// An expense override: the expense id followed by three nullable rates, always in this
		/// order on both sides.
		/// </summary>
		[Serializable]
		internal struct Expense : IDataUnit
		{
			internal EntityId ExpenseId;

			internal Double? Rate;
			internal Double? Rate2;
			internal Double? Rate3;

			#region IDataUnit Members

			void IDataUnit.WriteContent( DataUnitWriter writer )
			{
				writer.Write( ExpenseId );

				writer.Write( Rate );
				writer.Write( Rate2 );
				writer.Write( Rate3 );
			}

			void IDataUnit.ReadContent( DataUnitReader reader )
			{
				reader.Read( out ExpenseId );

				reader.Read( out Rate );
				reader.Read( out Rate2 );
				reader.Read( out Rate3 );
			}

			#endregion
		}
	}
}
