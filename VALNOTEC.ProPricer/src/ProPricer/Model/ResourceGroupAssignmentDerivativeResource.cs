/*
 * A business-model object for a derivative resource under a resource group assignment, adding a
 * time-phased spread to its generated base definition. Each data, change and reference override
 * calls the base first and then a SpreadInfo wrapper, so spread data is loaded, pushed, compared,
 * undone and resolved together with the rest of the buffer. SpreadInfo keeps no state of its own:
 * it reads and writes the owner's data buffer and edit context. Spread periods are invalidated on
 * change unless a spread edit is open, and the spread is applied before an edit commits.
 */
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using DO = VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Operations;
using VALNOTEC.ProPricer.Model.Replication;

namespace VALNOTEC.ProPricer.Model
{
	using BMObject = VALNOTEC.ProPricer.Model.ResourceGroupAssignmentDerivativeResource;
	using BMCollection = VALNOTEC.ProPricer.Model.ResourceGroupAssignmentDerivativeResourceCollection;
	using BOSpreadEditContext = Core.EditContexts.BOSpreadEditContext<Core.DataBuffers.ResourceGroupAssignmentDataBuffer.DerivativeResource>;

	[BODescriptorType(typeof(ResourceGroupAssignmentDerivativeResource.Descriptor))]
	public sealed class ResourceGroupAssignmentDerivativeResource :
		Core.EntityModels.ResourceGroupAssignmentDerivativeResourceDefinition<
			ResourceGroupAssignment, ResourceGroupAssignmentDerivativeResourceCollection, ResourceGroupAssignmentDerivativeResource,
			DO.ResourceGroupAssignmentData.DerivativeResource, ResourceGroupAssignmentDataBuffer.DerivativeResource, BOSpreadEditContext>.BMObject,
		ITaskInfoProvider, ISpreadContainer, IFlexShiftTarget, IFlexShiftTargetEx, INameProvider
	{
		/// <summary>
		/// The generated definition rules plus a period rule over the spread's start and end dates;
		/// `new` hides the base field, and GetValidationRules returns this array.
		/// </summary>
		private static new readonly BOValidationRule[] rules =
			ResourceGroupAssignmentDerivativeResourceDefinition.Rules.GetRules().Concat(
				new BOPeriodRule(SpreadInfo.StartDateProperty.GetDescriptor(), SpreadInfo.EndDateProperty.GetDescriptor())).ToArray();

		#region Construction

		private ResourceGroupAssignmentDerivativeResource()
		{
		}

		protected override void OnInitializeNew()
		{
			base.OnInitializeNew();
			// The spread is set up with the default spread method after the base has initialised
			// the new object.
			Spread.InitializeNew();
		}

		#endregion

		#region Data management

		protected override void UpdateContent(DO.ResourceGroupAssignmentData.DerivativeResource source)
		{
			base.UpdateContent(source);
			// Only the spread part of the DTO is loaded here, selected by the SpreadInfo data
			// flag.
			Spread.UpdateContent(source.Spread, CoreDataFlags.SpreadInfo);
		}

		protected override void PushContent(ref DO.ResourceGroupAssignmentData.DerivativeResource target)
		{
			base.PushContent(ref target);
			// Writes the spread back into the DTO's own Spread field by reference, mirroring
			// UpdateContent.
			Spread.PushContent(ref target.Spread, CoreDataFlags.SpreadInfo);
		}

		/// <summary>
		/// Two buffers are equal only if the base fields match and the spread master data match
		/// too.
		/// </summary>
		protected override bool DataEquals(ResourceGroupAssignmentDataBuffer.DerivativeResource x, ResourceGroupAssignmentDataBuffer.DerivativeResource y) =>
			base.DataEquals(x, y) && x.Spread.MasterDataEquals(y.Spread, true, true);

		#endregion

		#region Change management

		protected override void OnChanged()
		{
			// Periods are invalidated when no edit is running or when no spread edit context is
			// open; during a spread edit they are left as they are.
			if (!IsEditing() || editContext.SpreadEditContext == null)
				Spread.InvalidatePeriods();

			base.OnChanged();
		}

		protected override void OnEditCommiting()
		{
			// The spread is applied before the base commit, so the committed buffer holds the
			// applied spread values.
			Spread.ApplySpreadCore(false);
			base.OnEditCommiting();
		}

		protected override BOValidationRule[] GetValidationRules() => rules;

		#endregion

		#region Interaction

		#region FlexShift

		/// <summary>
		/// Flex shifting is refused when the committed spread method is discrete.
		/// </summary>
		bool IFlexShiftTargetEx.CanFlexShift(FlexShiftOperation operation) => !dataBuffer.Spread.Method.IsDiscrete();
		void IFlexShiftTarget.FlexShift(FlexShiftOperation operation) => Spread.FlexShift(operation);

		#endregion

		#endregion

		#region Matching & mirroring

		internal override void ResolveReferences(ProposalLibraryReferenceResolver resolver)
		{
			base.ResolveReferences(resolver);
			Spread.ResolveReferences(resolver);
		}

		#endregion

		#region Physical data model

		#region Models

		#region BMObject.Descriptor

		private sealed class Descriptor : Core.EntityModels.ResourceGroupAssignmentDerivativeResourceDefinition<ResourceGroupAssignment, ResourceGroupAssignmentDerivativeResourceCollection, ResourceGroupAssignmentDerivativeResource, DO.ResourceGroupAssignmentData.DerivativeResource, ResourceGroupAssignmentDataBuffer.DerivativeResource, BOSpreadEditContext>.BMObject.Descriptor
		{
			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				IBOPropertyDescriptor aProp;
				// Spread property ids are resolved by SpreadInfo first; any other id falls back to
				// the base descriptor.
				return (aProp = SpreadInfo.TryGetDescriptor(propertyId)) != null ? aProp : base.GetPropertyDescriptor(propertyId);
			}
		}

		#endregion

		#region SpreadInfo

		/// <summary>
		/// Spread wrapper measured in units; the rate type comes from the owner, and distribution
		/// and loading methods are turned off.
		/// </summary>
		private sealed class SpreadInfo : General.ResourceSpreadInfo
		{
			internal SpreadInfo(ResourceGroupAssignmentDerivativeResource owner) : base(owner, ResourceAmountType.Units)
			{
			}

			public new ResourceGroupAssignmentDerivativeResource Owner => (ResourceGroupAssignmentDerivativeResource)owner;

			protected override RateType GetRateType() => Owner.InternalRateType;

			internal override void InitializeNew() => InitializeNew(default(SpreadMethod), null);

			/// <summary>
			/// The spread edit context is stored on the owner's edit context, so it outlives each
			/// short-lived wrapper.
			/// </summary>
			internal override SpreadEditContext EditContext
			{
				get { return Owner.EditContext.SpreadEditContext; }
				set { Owner.EditContext.SpreadEditContext = value; }
			}

			internal override SpreadBuffer Original => Owner.dataBuffer.Spread;

			public override bool SupportsDistribution() => false;
			protected override bool SupportsLoadingMethods() => false;

			protected override void UndoCore()
			{
				// Undo restores the spread by copying it from the edit context's original buffer
				// into the current buffer.
				Copy(Owner.editContext.OriginalDataBuffer.Spread, Owner.dataBuffer.Spread);
			}

			protected override void SetCurveReference(ref Curve target, Curve value)
			{
				// Curve references are set through the owner's data buffer rather than assigned
				// directly.
				Owner.DataBuffer.SetReferenceField(ref target, value);
			}
		}

		#endregion

		#endregion

		#region Properties

		#region Trivial

		/// <summary>
		/// The task is the parent's parent.
		/// </summary>
		public Task ParentTask => Parent.Parent;
		Task ITaskInfoProvider.Task => ParentTask;

		public IPeriodProvider ConstrainingPeriodSource => Parent.ConstrainingPeriodSource;
		public TimePeriod ConstrainingPeriod => Parent.ConstrainingPeriod;
		public TimePeriod TimescaledConstrainingPeriod => Parent.TimescaledConstrainingPeriod;
		public TimeUnit Timescale => Parent.Timescale;

		#endregion

		#region Spread

		/// <summary>
		/// Each access creates a new wrapper; because its state lives in the owner, every wrapper
		/// sees the same current data.
		/// </summary>
		public General.ResourceSpreadInfo Spread => new SpreadInfo(this);
		General.SpreadInfo ISpreadContainer.Spread => Spread;

		#endregion

		#region Resource

		string INameProvider.Name => Resource.GetNameOrDefault();

		#endregion

		#endregion

		#endregion
	}
}
