/*
 * Serializable data for resource assignments and resource-group assignment definitions, split into
 * sections that are written only when the matching CoreDataFlags bit is set. Base content is
 * written first. Each type then writes its sections in a fixed order that its ReadContent repeats,
 * so the reader must hold the same flags the writer had or the stream falls out of step. Nested
 * parts such as Info, Spread and the rate override data receive the flags and decide for
 * themselves what to write. Derived definition types supply the derivative-resource section.
 */
using VALNOTEC.Core;
using System;
using System.Linq;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
	/// <summary>
	/// Flags come from the caller, not from this struct; Detail1 controls the discrete rates and
	/// Detail2 the escalations, always in that order.
	/// </summary>
	[Serializable]
	public struct StandardRateDefinitionOverrideData
	{
		[DataFlags(CoreDataFlags.Detail1)]
		internal DataContainer<DiscreteRateData> DiscreteRates;

		[DataFlags(CoreDataFlags.Detail2)]
		internal DataContainer<RateEscalationData> Escalations;

		internal void WriteContent(DataUnitWriter writer, CoreDataFlags dataFlags)
		{
			// This is a bitwise test, so a value carrying both bits writes both lists.
			if ((dataFlags & CoreDataFlags.Detail1) != 0)
			{
				writer.Write(DiscreteRates);
			}

			if ((dataFlags & CoreDataFlags.Detail2) != 0)
			{
				writer.Write(Escalations);
			}
		}

		internal void ReadContent(DataUnitReader reader, CoreDataFlags dataFlags)
		{
			if ((dataFlags & CoreDataFlags.Detail1) != 0)
			{
				reader.Read(out DiscreteRates);
			}

			if ((dataFlags & CoreDataFlags.Detail2) != 0)
			{
				reader.Read(out Escalations);
			}
		}
	}

	[Serializable]
	public class ResourceAssignmentBaseData : CoreEntityData
	{
		internal ResourceAssignmentInfoData Info;
		internal EntityId? ScheduledRateId;
		internal double? Discount;
		internal ResourceAmountType AmountType;
		internal SpreadData Spread;

		internal ResourceAssignmentBaseData()
		{
			// INTERNAL
		}

		#region Protected Methods

		protected override void WriteContent(DataUnitWriter writer)
		{
			base.WriteContent(writer);

			// Info and Spread receive the whole flag set and pick their own sections; the Master
			// fields sit between them in the stream.
			Info.WriteContent(writer, DataFlags);

			// Without Master, ScheduledRateId, Discount and AmountType are neither written nor
			// read, and they keep whatever values the object already has.
			if (dataFlags[CoreDataFlags.Master])
			{
				writer.Write(ScheduledRateId);
				writer.Write(Discount);
				DataUnitSerializer.Write(writer, AmountType);
			}

			Spread.WriteContent(writer, DataFlags);
		}

		protected override void ReadContent(DataUnitReader reader)
		{
			base.ReadContent(reader);

			Info.ReadContent(reader, DataFlags);

			if (dataFlags[CoreDataFlags.Master])
			{
				reader.Read(out ScheduledRateId);
				reader.Read(out Discount);
				DataUnitSerializer.Read(reader, out AmountType);
			}

			Spread.ReadContent(reader, DataFlags);
		}

		#endregion
	}

	/// <summary>
	/// Abstract base for group assignment definitions; subclasses supply the derivative-resource
	/// section through the two abstract methods.
	/// </summary>
	[Serializable]
	public abstract class ResourceGroupAssignmentDefinitionData : CoreEntityData
	{
		#region Public Nested Types

		[Serializable]
		public sealed class BaseFilterItem : CerTableElementData.BaseFilterItem
		{
			/// <summary>
			/// Both filter lists are written every time, whatever flags the entity carries.
			/// </summary>
			internal PrpResourceFieldDataContainer ResourceAssignmentFields;
			[DataFlags(CoreDataFlags.PrpResourceFields)]
			internal DataContainer<ResourceFieldFilterText> TextResourceAssignmentFields;

			internal BaseFilterItem()
			{
				// INTERNAL
			}

			#region Protected Methods

			protected override void WriteContent(DataUnitWriter writer)
			{
				base.WriteContent(writer);

				writer.Write(ResourceAssignmentFields);
				writer.Write(TextResourceAssignmentFields);
			}

			protected override void ReadContent(DataUnitReader reader)
			{
				base.ReadContent(reader);

				reader.Read(out ResourceAssignmentFields);
				reader.Read(out TextResourceAssignmentFields);
			}

			#endregion
		}

		/// <summary>
		/// A derived resource entry identified by Id; the explicit interface methods forward to the
		/// protected virtual ones, so subclasses can extend serialization.
		/// </summary>
		[Serializable]
		public class DerivativeResource : IDataUnit, IIdProvider
		{
			internal EntityId Id;
			internal ResourceAssignmentInfoData ResourceAssignmentInfo;
			internal DataContainer<ResourceFieldRuleData> ResourceFieldRules;
			internal DataContainer<ResourceFieldRuleData> ResourceAssignmentFieldRules;
			[DataColumnName("Multiple")]
			internal double DefaultFactor;
			internal EntityId? FactorId;

			internal DerivativeResource()
			{
				// INTERNAL
			}

			#region Protected Methods

			protected virtual void WriteContent(DataUnitWriter writer)
			{
				writer.Write(Id);
				// Info is always written with CoreDataFlags.All, regardless of the owning entity's
				// flags.
				ResourceAssignmentInfo.WriteContent(writer, CoreDataFlags.All);
				writer.Write(ResourceFieldRules);
				writer.Write(ResourceAssignmentFieldRules);
				writer.Write(DefaultFactor);
				writer.Write(FactorId);
			}

			protected virtual void ReadContent(DataUnitReader reader)
			{
				reader.Read(out Id);
				ResourceAssignmentInfo.ReadContent(reader, CoreDataFlags.All);
				reader.Read(out ResourceFieldRules);
				reader.Read(out ResourceAssignmentFieldRules);
				reader.Read(out DefaultFactor);
				reader.Read(out FactorId);
			}
			#endregion

			#region Explicit Interface Implementations

			void IDataUnit.WriteContent(DataUnitWriter writer)
			{
				WriteContent(writer);
			}

			void IDataUnit.ReadContent(DataUnitReader reader)
			{
				ReadContent(reader);
			}

			EntityId IIdProvider<EntityId>.Id
			{
				get { return Id; }
			}
			#endregion
		}

		#endregion

		#region Internal Constructors

		internal ResourceGroupAssignmentDefinitionData()
		{
		}

		#endregion

		#region Internal Fields

		internal EntityId ResourceGroupId;
		[DataColumnName("BaseValue")]
		internal string BaseLevel;
		internal EntityId? FactorId;
		/// <summary>
		/// CalcOrder is written and read with the master fields; its attributes mark it as
		/// auto-numbered and limited to read scope.
		/// </summary>
		[DataColumnName("CalcOrder")]
		[AutoNumber]
		[DataScope(DataScope.Read)]
		internal int CalculationOrder;
		[DataFlags(CoreDataFlags.Detail2)]
		internal DataContainer<BaseFilterItem> BaseFilterItems;

		#endregion

		#region Protected Methods

		/// <summary>
		/// The section order is Master, Detail2, then Detail1, not flag order; ReadContent keeps
		/// the same sequence.
		/// </summary>
		protected override void WriteContent(DataUnitWriter writer)
		{
			base.WriteContent(writer);

			if (dataFlags[CoreDataFlags.Master])
			{
				WriteMasterContent(writer);
			}

			if (dataFlags[CoreDataFlags.Detail2])
			{
				writer.Write(BaseFilterItems);
			}

			if (dataFlags[CoreDataFlags.Detail1])
			{
				WriteDerivativeResourceContent(writer);
			}
		}

		protected override void ReadContent(DataUnitReader reader)
		{
			base.ReadContent(reader);

			if (dataFlags[CoreDataFlags.Master])
			{
				ReadMasterContent(reader);
			}

			if (dataFlags[CoreDataFlags.Detail2])
			{
				reader.Read(out BaseFilterItems);
			}

			if (dataFlags[CoreDataFlags.Detail1])
			{
				ReadDerivativeResourceContent(reader);
			}
		}

		/// <summary>
		/// Overrides that add fields must keep the write and read sides in step, with the added
		/// fields in matching positions.
		/// </summary>
		protected virtual void WriteMasterContent(DataUnitWriter writer)
		{
			writer.Write(ResourceGroupId);
			writer.Write(BaseLevel);
			writer.Write(FactorId);
			writer.Write(CalculationOrder);
		}

		protected virtual void ReadMasterContent(DataUnitReader reader)
		{
			reader.Read(out ResourceGroupId);
			reader.Read(out BaseLevel);
			reader.Read(out FactorId);
			reader.Read(out CalculationOrder);
		}

		protected abstract void WriteDerivativeResourceContent(DataUnitWriter writer);

		protected abstract void ReadDerivativeResourceContent(DataUnitReader reader);

		#endregion
	}

	/// <summary>
	/// Pairs a security item with a permission set, stored in the columns Area and Rights.
	/// </summary>
	internal struct BasePermissionData : IDataUnit
	{
		[DataColumnName("Area")]
		internal SecurityItemId ItemId;
		[DataColumnName("Rights")]
		internal BasePermissionSet Permissions;

		void IDataUnit.WriteContent(DataUnitWriter writer)
		{
			DataUnitSerializer.Write(writer, ItemId);
			DataUnitSerializer.Write(writer, Permissions);
		}

		void IDataUnit.ReadContent(DataUnitReader reader)
		{
			DataUnitSerializer.Read(reader, out ItemId);
			DataUnitSerializer.Read(reader, out Permissions);
		}
	}
}
