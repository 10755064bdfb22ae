using System;
using System.Diagnostics;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Operations;

namespace VALNOTEC.ProPricer.Model
{
	/// <summary>
	/// Represents a cost detail related to a <see cref="MaterialCostSource"/> object. A cost detail defines the unit cost
	/// corresponding to a given source of supply for specific range of purchased quantities.
	/// </summary>
	[BODescriptorType(typeof(Descriptor))]
	public sealed class MaterialCostSourceDetail : Core.EntityModels.ChildEntity<IMaterialCostSource, MaterialCostSourceDetailCollection, MaterialCostSourceDetail, Data.Core.DTO.MaterialCostSourceData.CostDetail, MaterialCostSourceDetailDataBuffer, BOEditContext<MaterialCostSourceDetailDataBuffer>>.BMObject, ICurrencyProvider, ILibraryCurrencyChangeTarget
	{
		/// <summary>
		/// Private so that cost details are created only through the parent collection, which owns
		/// them and supplies the data buffer.
		/// </summary>
		private MaterialCostSourceDetail()
		{
		}

		#region Core data overrides

		/// <summary>
		/// Sets defaults for a detail added by the user; loaded details get their values from
		/// UpdateContent instead.
		/// </summary>
		protected override void OnInitializeNew()
		{
			base.OnInitializeNew();

			// Only the first detail of a collection starts at a quantity of 1; later details leave
			// FromQty unset so the required rule forces the user to enter one, avoiding a
			// duplicate start.
			if (parentCollection.Count == 0)
				dataBuffer.FromQty = 1.0;

			// New details start with a calculated upper bound, so ToQty is derived from the next
			// detail's FromQty until the user overrides it.
			dataBuffer.Override = false;
			dataBuffer.UnitCost = 0.0;
			dataBuffer.Comments = string.Empty;
		}

		protected override void UpdateContent(Data.Core.DTO.MaterialCostSourceData.CostDetail source)
		{
			dataBuffer.FromQty = source.FromQty;
			// A stored ToQty means the user entered it, so its presence restores the Override
			// flag; a null ToQty means it is calculated on demand.
			dataBuffer.Override = source.ToQty.HasValue;
			dataBuffer.ToQty = source.ToQty;
			dataBuffer.UnitCost = source.UnitCost;
			dataBuffer.Comments = source.Comments;
		}

		protected override void PushContent(ref Data.Core.DTO.MaterialCostSourceData.CostDetail target)
		{
			// FromQty is required, so Value assumes validation has passed before pushing; a null
			// FromQty would throw here.
			target.FromQty = dataBuffer.FromQty.Value;
			// Only an overridden ToQty is persisted; calculated bounds are dropped so they are
			// recomputed from neighbouring details after loading.
			target.ToQty = dataBuffer.Override ? dataBuffer.ToQty : null;
			target.UnitCost = dataBuffer.UnitCost;
			target.Comments = dataBuffer.Comments;
		}

		/// <summary>
		/// Compares every persisted field so that any edit, including toggling Override alone,
		/// counts as a change.
		/// </summary>
		protected override bool DataEquals(MaterialCostSourceDetailDataBuffer x, MaterialCostSourceDetailDataBuffer y)
		{
			return x.FromQty == y.FromQty &&
				x.Override == y.Override &&
				x.ToQty == y.ToQty &&
				x.UnitCost == y.UnitCost &&
				x.Comments == y.Comments;
		}

		protected override BOValidationRule[] GetValidationRules()
		{
			return rules;
		}

		#endregion

		#region Static Resources

		/// <summary>
		/// Shared by all instances; ToQty is only required while Override is set, so its rule also
		/// reruns whenever Override changes.
		/// </summary>
		private static readonly BOValidationRule[] rules = {
			new BORequiredPropertyRule(FromQtyProperty.GetDescriptor()),
			new BORequiredPropertyRule(ToQtyProperty.GetDescriptor()) { AdditionalDependency = propertyId => propertyId == OverrideProperty.GetDescriptor().Id },
			new QuantityRangeRule()
		};

		/// <summary>
		/// Defines the minimum quantity difference (1E-06) by setting its exponent value in base 10.
		/// </summary>
		private static readonly double MinQtyDiff = Math.Pow(10, -6);

		/// <summary>
		/// Provides the property descriptors of this class.
		/// </summary>
		private sealed class Descriptor : BODescriptor
		{
			#region Core override

			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				if (propertyId == PropertyIds.FromQty)
					return FromQtyProperty.GetDescriptor();
				else if (propertyId == PropertyIds.Override)
					return OverrideProperty.GetDescriptor();
				else if (propertyId == PropertyIds.ToQty)
					return ToQtyProperty.GetDescriptor();
				else if (propertyId == PropertyIds.UnitCost)
					return UnitCostProperty.GetDescriptor();
				else if (propertyId == PropertyIds.Comments)
					return CommentsProperty.GetDescriptor();
				else
					return base.GetPropertyDescriptor(propertyId);
			}

			#endregion
		}

		#endregion

		#region Rules

		public sealed class QuantityRangeRule : BOValidationRule
		{
			internal QuantityRangeRule()
			{
			}

			#region Core overrides

			/// <summary>
			/// Reruns the range check when either bound or the Override flag changes, since
			/// Override decides whether ToQty is calculated.
			/// </summary>
			protected override bool CoreIsDependentOf(BOPropertyId propertyId)
			{
				return propertyId.IsAnyOf(OverrideProperty.GetDescriptor().Id, FromQtyProperty.GetDescriptor().Id, ToQtyProperty.GetDescriptor().Id);
			}

			internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
			{
				var fromQtyProperty = FromQtyProperty.GetDescriptor();
				var toQtyProperty = ToQtyProperty.GetDescriptor();

				var instance = component as MaterialCostSourceDetail;
				var fromQty = fromQtyProperty.GetValue(instance);
				// A calculated ToQty is treated as open-ended here, because it is derived from the
				// other details and cannot overlap them by construction.
				var toQty = toQtyProperty.IsCalculable(instance) ? null : toQtyProperty.GetNullableValue(instance);

				// Verifies if the quantity ranges are valid.

				if (toQty.HasValue && fromQty > toQty.Value)
				{
					errorInfo.InvalidProperties.Add(toQtyProperty.Id, toQtyProperty.GetDescription(instance), toQty.Value);
					errorInfo.Message = ExceptionMessage.Format(BOExceptionMessage.StartEnd.Value, fromQtyProperty.GetDescription(instance), toQtyProperty.GetDescription(instance));
					return false;
				}

				// Verifies if the quantity range is intersecting with any other entry of the parent collection.
				var overlapsAnotherRange = false;

				// Compares against every sibling, giving quadratic cost over the collection; the
				// loop stops at the first overlap found.
				foreach (var costDetail in instance.ParentCollection.items)
				{
					if (costDetail != instance)
					{
						// A sibling with a calculated bound is only checked on its FromQty, as its
						// upper bound always ends just below the next FromQty.
						if (toQtyProperty.IsCalculable(costDetail))
							overlapsAnotherRange = (costDetail.FromQty == fromQty) || (toQty.HasValue && costDetail.FromQty == toQty.Value);
						else
						{
							var range = costDetail.Range;

							overlapsAnotherRange = range.Contains(fromQty) || (toQty.HasValue && range.Contains(toQty.Value));
						}

						// Catches a sibling lying wholly inside this range, which the checks on
						// this range's two ends alone would miss. Example: 1 to 100 contains a
						// sibling starting at 10.
						if (!overlapsAnotherRange && toQty.HasValue)
							overlapsAnotherRange = instance.Range.Contains(costDetail.FromQty);

						if (overlapsAnotherRange)
							break;
					}
				}

				if (overlapsAnotherRange)
				{
					// Both bounds are marked invalid because either one may be the value to
					// correct.
					errorInfo.InvalidProperties.Add(fromQtyProperty.Id, fromQtyProperty.GetDescription(instance), fromQty);

					if (toQty.HasValue)
						errorInfo.InvalidProperties.Add(toQtyProperty.Id, toQtyProperty.GetDescription(instance), toQty.Value);

					errorInfo.Message = BOExceptionMessage.OverlappedIntervals.Value;
				}

				return !overlapsAnotherRange;
			}

			#endregion
		}

		#endregion

		#region Properties

		#region FromQty

		/// <summary>
		/// Provides the necessary methods to manage "FromQty" properties.
		/// This class cannot be inherited.
		/// </summary>
		public sealed class FromQtyProperty : BODecimalPropertyDescriptor<MaterialCostSourceDetail>
		{
			#region Constructors

			/// <summary>
			/// Gets a unique instance of this class.
			/// </summary>
			/// <returns>The shared instance.</returns>
			[DebuggerStepThrough]
			public static FromQtyProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			/// <summary>
			/// Prevents a default instance of the <see cref="FromQtyProperty"/> class from being created.
			/// </summary>
			private FromQtyProperty()
				: base(PropertyIds.FromQty)
			{
			}

			#endregion

			#region Property values

			protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
			{
				return true;
			}

			protected override int? CoreGetPrecision(IComponentContext context)
			{
				return context.Workspace.SystemSettings.MaterialQtyPrecision;
			}

			protected override ValueRange<double> CoreGetRange(IComponentContext context)
			{
				// FromQty must be strictly greater than zero, with no upper limit.
				return Range(0.0, null, RangeBounds.Exclusive);
			}

			protected override BOPropertyValue<double> CoreGetValue(MaterialCostSourceDetail component)
			{
				return BOPropertyValue.ToPropertyValue(component.dataBuffer.FromQty);
			}

			protected override void CoreSetValue(MaterialCostSourceDetail component, BOPropertyValue<double> value)
			{
				component.dataBuffer.FromQty = value.Value;
			}

			#endregion

			#region Static resources

			/// <summary>
			/// Contains the instance of this class.
			/// </summary>
			private static readonly FromQtyProperty sharedDescriptor = new FromQtyProperty();

			#endregion
		}

		#endregion

		#region Override

		/// <summary>
		/// Provides the necessary methods to manage "Override" properties.
		/// This class cannot be inherited.
		/// </summary>
		public sealed class OverrideProperty : BOBooleanPropertyDescriptor<MaterialCostSourceDetail>
		{
			#region Constructors

			/// <summary>
			/// Gets a unique instance of this class.
			/// </summary>
			/// <returns>The shared instance.</returns>
			[DebuggerStepThrough]
			public static OverrideProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			/// <summary>
			/// Prevents a default instance of the <see cref="OverrideProperty"/> class from being created.
			/// </summary>
			private OverrideProperty()
				: base(PropertyIds.Override)
			{
			}

			#endregion

			#region Property values

			protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
			{
				// Read-only status is decided per instance, but the per-instance override always
				// allows editing.
				return BOPropertyAttribute.Dynamic<bool>(true);
			}

			protected override bool CoreIsReadOnly(MaterialCostSourceDetail component)
			{
				return false;
			}

			protected override BOPropertyValue<bool> CoreGetValue(MaterialCostSourceDetail component)
			{
				return component.dataBuffer.Override;
			}

			protected override void CoreSetValue(MaterialCostSourceDetail component, BOPropertyValue<bool> value)
			{
				component.dataBuffer.Override = value.Value;

				// Switching to an entered bound seeds ToQty with the currently calculated value so
				// the user starts from a consistent range; it is skipped while FromQty is unset
				// because CalcToQty needs it.
				if (value.Value == true && component.dataBuffer.FromQty != null)
				{
					// Recalculates the quantity range because "ToQty" is now editable and its calculation logic may have changed.
					component.dataBuffer.ToQty = component.CalcToQty();
				}
			}

			#endregion

			#region Static resources

			/// <summary>
			/// Contains the instance of this class.
			/// </summary>
			private static readonly OverrideProperty sharedDescriptor = new OverrideProperty();

			#endregion
		}

		#endregion

		#region ToQty

		/// <summary>
		/// Provides the necessary methods to manage "ToQty" properties.
		/// This class cannot be inherited.
		/// </summary>
		public sealed class ToQtyProperty : BODecimalPropertyDescriptor<MaterialCostSourceDetail>
		{
			#region Constructors

			/// <summary>
			/// Gets a unique instance of this class.
			/// </summary>
			/// <returns>The shared instance.</returns>
			[DebuggerStepThrough]
			public static ToQtyProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			/// <summary>
			/// Prevents a default instance of the <see cref="ToQtyProperty"/> class from being created.
			/// </summary>
			private ToQtyProperty()
				: base(PropertyIds.ToQty)
			{
			}

			#endregion

			#region Property values

			protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
			{
				return BOPropertyAttribute.Dynamic<bool>(false);
			}

			/// <summary>
			/// ToQty is only required when the user has chosen to enter it.
			/// </summary>
			protected override bool CoreIsRequired(MaterialCostSourceDetail component)
			{
				return component.dataBuffer.Override;
			}

			protected override BOPropertyAttribute<bool> CoreIsCalculable(IComponentContext context)
			{
				return BOPropertyAttribute.Dynamic<bool>(true);
			}

			protected override bool CoreIsCalculable(MaterialCostSourceDetail component)
			{
				return !component.dataBuffer.Override;
			}

			protected override int? CoreGetPrecision(IComponentContext context)
			{
				return context.Workspace.SystemSettings.MaterialQtyPrecision;
			}

			protected override ValueRange<double> CoreGetRange(IComponentContext context)
			{
				return Range(0.0, null, RangeBounds.Exclusive);
			}

			protected override BOPropertyValue<double> CoreGetValue(MaterialCostSourceDetail component)
			{
				// While not overridden, the stored ToQty is ignored and recomputed on every read,
				// so it follows changes to sibling details.
				return BOPropertyValue.ToPropertyValue((IsCalculable(component)) ? component.CalcToQty() : component.dataBuffer.ToQty);
			}

			protected override void CoreSetValue(MaterialCostSourceDetail component, BOPropertyValue<double> value)
			{
				component.dataBuffer.ToQty = BOPropertyValue.ToNullable(value);
			}

			#endregion

			#region Static resources

			/// <summary>
			/// Contains the instance of this class.
			/// </summary>
			private static readonly ToQtyProperty sharedDescriptor = new ToQtyProperty();

			#endregion
		}

		#endregion

		#region Unit cost

		/// <summary>
		/// Provides methods to manage the unit cost related to this object.
		/// </summary>
		public sealed class UnitCostProperty : BOUnitCostPropertyDescriptor<MaterialCostSourceDetail>
		{
			#region Constructors

			/// <summary>
			/// Gets a unique instance of this class.
			/// </summary>
			/// <returns>The shared instance.</returns>
			public static UnitCostProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			/// <summary>
			/// Prevents a default instance of the <see cref="UnitCostProperty"/> class from being created.
			/// </summary>
			private UnitCostProperty()
				: base(null)
			{
			}

			#endregion

			#region Property values

			protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
			{
				return true;
			}

			protected override BOPropertyValue<double> CoreGetValue(MaterialCostSourceDetail component)
			{
				return component.dataBuffer.UnitCost;
			}

			protected override void CoreSetValue(MaterialCostSourceDetail component, BOPropertyValue<double> value)
			{
				component.dataBuffer.UnitCost = value.Value;
			}

			#endregion

			#region Static resources

			/// <summary>
			/// Contains the instance of this class.
			/// </summary>
			private static readonly UnitCostProperty sharedDescriptor = new UnitCostProperty();

			#endregion
		}

		#endregion

		#region Comments

		/// <summary>
		/// Provides the necessary methods to manage "Comments" properties.
		/// This class cannot be inherited.
		/// </summary>
		public sealed class CommentsProperty : BOCommentsPropertyDescriptor<MaterialCostSourceDetail>
		{
			#region Constructors

			/// <summary>
			/// Gets a unique instance of this class.
			/// </summary>
			/// <returns>The shared instance.</returns>
			[DebuggerStepThrough]
			public static CommentsProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			/// <summary>
			/// Prevents a default instance of the <see cref="CommentsProperty"/> class from being created.
			/// </summary>
			private CommentsProperty()
			{
			}

			#endregion

			#region Property values

			protected override BOPropertyValue<string> CoreGetValue(MaterialCostSourceDetail component)
			{
				return component.dataBuffer.Comments;
			}

			protected override void CoreSetValue(MaterialCostSourceDetail component, BOPropertyValue<string> value)
			{
				component.dataBuffer.Comments = value.Value;
			}

			#endregion

			#region Static resources

			/// <summary>
			/// Contains the instance of this class.
			/// </summary>
			private static readonly CommentsProperty sharedDescriptor = new CommentsProperty();

			#endregion
		}

		#endregion

		#endregion

		#region Other members

		#region FromQty

		/// <summary>
		/// Gets or sets the minimum purchase quantity in which the unit cost applies.
		/// </summary>
		public double FromQty
		{
			get { return FromQtyProperty.GetDescriptor().GetValue(this); }
			set { FromQtyProperty.GetDescriptor().SetValue(this, value); }
		}

		#endregion

		#region Override

		/// <summary>
		/// Gets or sets whether the maximum purchase quantity is entered instead of calculated.
		/// </summary>
		public bool Override
		{
			get { return OverrideProperty.GetDescriptor().GetValue(this); }
			set { OverrideProperty.GetDescriptor().SetValue(this, value); }
		}

		#endregion

		#region ToQty

		/// <summary>
		/// Gets or sets the maximum purchase quantity in which the unit cost applies.
		/// </summary>
		public double? ToQty
		{
			get { return ToQtyProperty.GetDescriptor().GetNullableValue(this); }
			set { ToQtyProperty.GetDescriptor().SetNullableValue(this, value); }
		}

		#endregion

		#region Unit cost

		public double UnitCost
		{
			get { return UnitCostProperty.GetDescriptor().GetValue(this); }
			set { UnitCostProperty.GetDescriptor().SetValue(this, value); }
		}

		public Currency Currency
		{
			get { return ((ICurrencyProvider)Parent).Currency; }
		}

		public CurrencyAmount GetUnitCost()
		{
			using (var synchronizationScope = this.OpenSynchronizationScope())
			{
				EnsureIsAccessible();

				return new CurrencyAmount(UnitCost, Currency);
			}
		}

		#endregion

		#region Comments

		public string Comments
		{
			get { return CommentsProperty.GetDescriptor().GetValue(this); }
			set { CommentsProperty.GetDescriptor().SetValue(this, value); }
		}

		#endregion

		#region Range

		/// <summary>
		/// Gets the quantity interval between this and the next cost detail with a greater "FromQty".
		/// If there is no other cost detail with a greater quantity, then its upper bound is null.
		/// </summary>
		public ValueRange<double> Range
		{
			// An unbounded upper end arises when ToQty is null, which happens for the detail with
			// the highest FromQty when calculated.
			get { return new ValueRange<double>(FromQty, ToQty); }
		}


		/// <summary>
		/// Calculates the maximum purchase quantity in which the unit cost can by applied.
		/// </summary>
		/// <returns>The maximum quantity. If there no other interval above this, returns Null.</returns>
		private double? CalcToQty()
		{
			// Returns null for the highest detail, leaving its range open-ended.
			var nextFromQty = FindNextFromQty();

			if (nextFromQty == null)
				return nextFromQty;
			else
				return GetToQty(nextFromQty.Value);
		}

		/// <summary>
		/// Finds the "FromQty" of the cost detail with the smallest quantity value, but still greater that this.
		/// </summary>
		/// <returns>Found value.</returns>
		private double? FindNextFromQty()
		{
			double? lowestFromQty = null;

			foreach (var costDetail in parentCollection.items)
			{
				// Siblings with an equal FromQty are skipped, so duplicates do not bound each
				// other; the range rule reports them as overlaps. Details without a FromQty are
				// skipped.
				if (costDetail != this && dataBuffer.FromQty.HasValue && costDetail.dataBuffer.FromQty.HasValue && dataBuffer.FromQty.Value < costDetail.dataBuffer.FromQty.Value)
				{
					if (lowestFromQty == null || lowestFromQty.Value > costDetail.dataBuffer.FromQty.Value)
						lowestFromQty = costDetail.dataBuffer.FromQty.Value;
				}
			}

			return lowestFromQty;
		}

		/// <summary>
		/// Calculates the "ToQty" based on the difference between this and the next "FromQty".
		/// </summary>
		/// <param name="nextFromQty">The next "FromQty".</param>
		/// <returns>Calculated value.</returns>
		private double GetToQty(double nextFromQty)
		{
			// Takes the sytem's material quantity precision value to be used in the calculation.
			var materialQtyPrecision = this.ParentWorkspace.SystemSettings.MaterialQtyPrecision;
			// Only used to stop the loop once precision has grown past six digits.
			double currentFromQty = this.dataBuffer.FromQty.Value;
			// Calculates the minimum difference between the next "FromQty" and this new "ToQty".
			var minDecPlacesDiff = nextFromQty - MinQtyDiff;

			// Truncates the number of decimal places the material qty has according to its precision to be the result.
			double truncatedMinDecPlacesDiff;
			// Scales both values so that truncation keeps the system's number of decimal places.
			// Example: precision 2, next FromQty 10 gives truncated 999.999999 = 999, so ToQty =
			// 9.99.
			var powSystemPrecision = Math.Pow(10, materialQtyPrecision);

			// When truncation at the current precision cannot tell the next FromQty from a value
			// just below it, one more decimal place is added until they differ.
			while (Math.Truncate(powSystemPrecision * nextFromQty) == (truncatedMinDecPlacesDiff = Math.Truncate(powSystemPrecision * minDecPlacesDiff)))
			{
				// Past six digits the 1E-06 offset is no longer resolvable; the loop then ends
				// once this FromQty, shifted one place per step, has no decimals left.
				if (materialQtyPrecision++ >= 6)
				{
					// Shifts the current "FromQty" one decimal place and stops once it no longer has any decimal values.
					currentFromQty *= 10;

					if (currentFromQty == Math.Truncate(currentFromQty))
						break;
				}

				powSystemPrecision *= 10;
			}

			// Dividing by the same power of ten restores the scale, giving the largest value at
			// that precision that stays below the next FromQty.
			return truncatedMinDecPlacesDiff / powSystemPrecision;
		}

		#endregion

		#region Converted unit cost

		/// <summary>
		/// Gets the cost detail's unit cost, escalated based on the provided time difference.
		/// </summary>
		/// <param name="period">Time difference.</param>
		/// <returns>The escalated unit cost.</returns>
		public UnitCostInfo GetEscalatedUnitCost(TimeFrame period)
		{
			using (var synchronizationScope = this.OpenSynchronizationScope())
			{
				EnsureIsAccessible();

				// Escalation is delegated to the parent source, which owns the period rules and
				// currency; the raw stored unit cost is passed.
				return Parent.GetEscalatedUnitCost(period, this.dataBuffer.UnitCost);
			}
		}

		#endregion

		#region ILibraryCurrencyChangeTarget

		bool ILibraryCurrencyChangeTarget.NeedsChange()
		{
			// A zero cost converts to zero in any currency, so it is skipped.
			return dataBuffer.UnitCost != 0.0;
		}

		void ILibraryCurrencyChangeTarget.Change(LibraryCurrencyChangeOperation operation)
		{
			// Rounding to 14 places removes floating-point noise from the multiplication while
			// keeping more digits than any displayed precision.
			this.dataBuffer.UnitCost = PPMath.Round(dataBuffer.UnitCost * operation.GetExchangeRate(), 14);
		}

		#endregion

		#endregion
	}
}
