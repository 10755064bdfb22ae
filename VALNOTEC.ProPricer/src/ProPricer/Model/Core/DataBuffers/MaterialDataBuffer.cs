/*
 * Holds a material's data: part number, unit of measure, an optional unit cost with an override
 * switch, cost source, make-or-buy choice, and inventory, yield and destructive evaluation
 * quantities. It also keeps currency and escalation references, a resource identity, custom fields
 * and access tags. Resource identity and custom fields are set up in that order on Initialize and
 * InitializeClone, and on Dispose both are released before the base.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	/// <summary>
	/// Represents the data underlying an <see cref="Material" />
	/// business object.
	/// </summary>
	public sealed class MaterialDataBuffer : BOStandardDataBuffer, VALNOTEC.ProPricer.Model.Core.DataBuffers.IAccessTagTargetDataBuffer
	{
		#region instance fields

		#region Reference fields

		private Currency currency;
		private EscalationRateTableElement escalationRate;

		#endregion

		internal string PartNumber;
		internal string UnitOfMeasure;
		internal bool Override;
		internal double? UnitCost;
		internal string CostSource;
		internal string Comments;
		internal MakeBuy MakeBuy;
		internal double InventoryQty;
		internal double MfgYieldFactor;
		internal double DestructiveEvalQty;
		internal ResourceIdentityBuffer Resource;
		internal CustomFieldCollectionBuffer CustomFields;
		internal AccessTagSet AccessTagSet;

		#endregion

		#region instance properties (internal)

		internal Currency Currency
		{
			get { return this.currency; }
			set { this.SetReferenceField(ref this.currency, value); }
		}

		internal EscalationRateTableElement EscalationRate
		{
			get { return this.escalationRate; }
			set { this.SetReferenceField(ref this.escalationRate, value); }
		}

		/// <summary>
		/// An explicit interface member that returns a reference to the AccessTagSet field. Code
		/// holding the buffer as IAccessTagTargetDataBuffer can therefore change the tags in place
		/// rather than changing a copy.
		/// </summary>
		ref AccessTagSet VALNOTEC.ProPricer.Model.Core.DataBuffers.IAccessTagTargetDataBuffer.AccessTagSet
		{
			get { return ref this.AccessTagSet; }
		}

		#endregion

		#region Constructors, Finalizer

		private MaterialDataBuffer() { }

		#endregion

		#region instance methods (internal)

		internal override void Initialize(Model.General.BusinessObject owner)
		{
			base.Initialize(owner);
			this.Resource.Initialize(this);
			// Custom field definitions are read from the owner's library, which must be reachable
			// through its component context.
			this.CustomFields.Initialize(this, owner.ComponentContext.Library.MaterialFieldDefinitions);
		}

		#endregion

		#region instance methods (protected)

		protected override void InitializeClone()
		{
			base.InitializeClone();
			this.Resource.InitializeClone(this);
			this.CustomFields.InitializeClone(this);
		}

		#endregion

		#region instance methods (Dispose pattern)

		internal override void Dispose()
		{
			this.Resource.Dispose();
			this.CustomFields.Dispose();
			base.Dispose();
		}

		#endregion
	}
}
