/*
 * Holds one source of material cost. It keeps vendor, escalation rate and currency references, an
 * optional date range, lead time, a minimum buy quantity, comments, an escalation base date,
 * custom fields and a de-escalation switch. Reference fields are set through SetReferenceField.
 * The custom field collection follows the buffer through Initialize, InitializeClone and Dispose.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	/// <summary>
	/// Represents the data underlying a <see cref="MaterialCostSource" />
	/// business object.
	/// </summary>
	public sealed class MaterialCostSourceDataBuffer : BONameDataBuffer
	{
		#region instance fields

		#region Reference fields

		private Vendor vendor;
		private EscalationRateTableElement escalationRate;
		private Currency currency;

		#endregion

		internal string Revision;
		/// <summary>
		/// FromDate and ToDate are nullable, so either end of the range may be unset.
		/// </summary>
		internal TimeFrame? FromDate;
		internal TimeFrame? ToDate;
		internal int LeadTime;
		internal double? MinBuyQty;
		internal string Comments;
		internal TimeFrame? EscalationBaseDate;
		internal CustomFieldCollectionBuffer CustomFields;
		internal bool EnableDeEscalation;

		#endregion

		#region instance properties (internal)

		internal Vendor Vendor
		{
			get { return this.vendor; }
			set { this.SetReferenceField(ref this.vendor, value); }
		}

		internal EscalationRateTableElement EscalationRate
		{
			get { return this.escalationRate; }
			set { this.SetReferenceField(ref this.escalationRate, value); }
		}

		internal Currency Currency
		{
			get { return this.currency; }
			set { this.SetReferenceField(ref this.currency, value); }
		}

		#endregion

		#region Constructors, Finalizer

		private MaterialCostSourceDataBuffer() { }

		#endregion

		#region instance methods (internal)

		internal override void Initialize(Model.General.BusinessObject owner)
		{
			base.Initialize(owner);
			// Field definitions are read from the owner's component context library, so the owner
			// must already have a context with a library when this runs. The base call comes
			// first.
			this.CustomFields.Initialize(this, owner.ComponentContext.Library.MaterialCostSourceFieldDefinitions);
		}

		#endregion

		#region instance methods (protected)

		protected override void InitializeClone()
		{
			base.InitializeClone();
			this.CustomFields.InitializeClone(this);
		}

		#endregion

		#region instance methods (Dispose pattern)

		internal override void Dispose()
		{
			this.CustomFields.Dispose();
			base.Dispose();
		}

		#endregion
	}
}
