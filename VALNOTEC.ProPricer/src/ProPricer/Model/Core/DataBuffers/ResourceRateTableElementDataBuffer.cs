/*
 * Base data for a rate table element: references to resource, resource class, burden pool,
 * currency and accounting calendar, plus a BTL position, rate type, optional effective date and
 * default resource fields. The default field collection is tied to the buffer's lifetime. It is
 * initialized with the library's resource field definitions, clone-initialized, and disposed
 * before the base.
 */
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
    public abstract class ResourceRateTableElementDataBuffer : BODataBuffer
    {
		#region instance fields

		#region Reference fields

		private Resource resource;
		private ResourceClass resourceClass;
		private BurdenPool burdenPool;
		private Currency currency;
		private AccountingCalendar calendar;

		#endregion

        internal short BTLPosition;
        internal RateType RateType;
        internal TimeFrame? EffectiveDate;
        internal ResourceFieldCollectionBuffer DefaultResourceFields;

		#endregion

		#region Constructors, Finalizer

        /// <summary>
        /// Internal rather than private, so derived element buffers such as the direct rate element
        /// can call it.
        /// </summary>
        internal ResourceRateTableElementDataBuffer() { }

		#endregion

		#region instance properties (internal)

		/// <summary>
		/// Each reference property writes through SetReferenceField rather than to its field
		/// directly.
		/// </summary>
		internal Resource Resource
		{
			get { return this.resource; }
			set { this.SetReferenceField(ref this.resource, value); }
		}

		internal ResourceClass ResourceClass
		{
			get { return this.resourceClass; }
			set { this.SetReferenceField(ref this.resourceClass, value); }
		}

		internal BurdenPool BurdenPool
		{
			get { return this.burdenPool; }
			set { this.SetReferenceField(ref this.burdenPool, value); }
		}

		internal Currency Currency
		{
			get { return this.currency; }
			set { this.SetReferenceField(ref this.currency, value); }
		}

		internal AccountingCalendar Calendar
		{
			get { return this.calendar; }
			set { this.SetReferenceField(ref this.calendar, value); }
		}

		#endregion

		#region instance methods (internal)

		internal override void Initialize(Model.General.BusinessObject owner)
		{
			base.Initialize(owner);
			// Reads the library through Owner instead of the owner argument. The base call runs
			// first, before Owner is read.
			this.DefaultResourceFields.Initialize(this, this.Owner.ComponentContext.Library.ResourceFieldDefinitions);
		}

		#endregion

		#region instance methods (protected)

		protected override void InitializeClone()
		{
			base.InitializeClone();
			this.DefaultResourceFields.InitializeClone(this);
		}

		#endregion

        #region instance methods (Dispose pattern)

        internal override void Dispose()
        {
            this.DefaultResourceFields.Dispose();
            base.Dispose();
        }

        #endregion
    }
}
