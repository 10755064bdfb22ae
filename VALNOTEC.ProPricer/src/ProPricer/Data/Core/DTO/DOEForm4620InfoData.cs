/*
 * Entity data for one form: an optional field id plus a list of indexed line items, each written
 * after the base entity content in a fixed order that ReadContent mirrors.
 */
using VALNOTEC.Core;
using System;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
	[Serializable]
	public sealed class DOEForm4620InfoData : CoreEntityData, IOptionalEntityData
	{
		internal EntityId? LineItemFieldId;
		[DataFlags(CoreDataFlags.Master)]
		internal DataContainer<LineItem> LineItems;

		#region Public Methods

		/// <summary>
		/// Only the field id decides whether the entity has content; line items alone do not count.
		/// </summary>
		public bool HasContent()
		{
			return LineItemFieldId.HasValue;
		}

		#endregion

		internal DOEForm4620InfoData()
		{
			// INTERNAL
		}

		#region Protected Methods

		protected override void WriteContent(DataUnitWriter writer)
		{
			base.WriteContent(writer);

			writer.Write(LineItemFieldId);
			writer.Write(LineItems);
		}

		protected override void ReadContent(DataUnitReader reader)
		{
			base.ReadContent(reader);

			reader.Read(out LineItemFieldId);
			reader.Read(out LineItems);
		}

		#endregion

		#region Nested Types

		[Serializable]
		public struct LineItem : IDataUnit
		{
			/// <summary>
			/// Stored under the column ItemIndex; within a line item, Index is written before
			/// ValueId.
			/// </summary>
			[DataColumnName("ItemIndex")]
			internal int Index;
			internal EntityId ValueId;

			void IDataUnit.WriteContent(DataUnitWriter writer)
			{
				writer.Write(Index);
				writer.Write(ValueId);
			}

			void IDataUnit.ReadContent(DataUnitReader reader)
			{
				reader.Read(out Index);
				reader.Read(out ValueId);
			}
		}

		#endregion
	}
}
