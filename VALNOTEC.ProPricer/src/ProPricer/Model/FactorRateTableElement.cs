/*
 * Represents one row of a factor rate table: a referenced Factor, a timescale, an optional
 * effective date and a set of rates keyed by time frame. UpdateContent and PushContent move data
 * between the stored FactorRateTableElementData record and the in-memory data buffer, in two parts
 * selected by the master and detail data flags. Public properties read and write the buffer
 * through shared descriptor objects in the nested Properties classes. Rate descriptors are built
 * per period and convert that period to the element's timescale before touching the buffer.
 * RateCollection exposes the buffered rates as a read-only list whose version counter makes open
 * enumerators fail after a change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Operations;

namespace VALNOTEC.ProPricer.Model
{
	[BODescriptorType(typeof(Descriptor))]
	[BOBaseModelType(typeof(BOBaseModel.Element))]
	public sealed partial class FactorRateTableElement : BusinessEntity<FactorRateTable, FactorRateTableElementCollection, FactorRateTableElement, FactorRateTableElementData, FactorRateTableElementDataBuffer, BOEditContext<FactorRateTableElementDataBuffer>>.BMObject, ITimescaleProvider, IEffectiveDateProvider, IAccessTagNode, ICopyProcessor<FactorRateTableElement, CopyOptions>, ICopyable<FactorRateTableElement>
	{
		#region Constructors

		FactorRateTableElement()
		{
		}

		#endregion

		#region Delegates

		/// <summary>
		/// Rebuilds the parent collection's indexes first so the factor lookup sees pending edits,
		/// then fails as soon as any element other than this one is indexed under the same factor;
		/// a match on this element alone is valid.
		/// </summary>
		internal override bool ValidateUniqueKeyRule(BOUniqueKeyRule sender, ref BOValidationRuleError errorInfo)
		{
			// Refresh indexes.
			EditManager.UpdateIndexes(parentCollection);

			// If two elements both reference the same factor, this lookup returns both, and the
			// element being validated records the error against itself.
			foreach (FactorRateTableElement item in parentCollection.factorIndex.FindAll(dataBuffer.Factor))
			{
				if (item != this)
				{
					sender.SetErrorInfo(this, ref errorInfo);

					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Runs the base index updates first, then re-registers this element in the parent's factor
		/// index so the unique-key lookup above finds it under its current factor.
		/// </summary>
		internal override void UpdateIndexes()
		{
			base.UpdateIndexes();

			parentCollection.factorIndex.Update(this);
		}

		#endregion

		#region Overrides / Event Handlers

		protected override string GetComponentTitle()
		{
			return Factor.GetNameOrDefault();
		}

		/// <summary>
		/// New elements start as yearly, one of the three units the timescale descriptor accepts.
		/// </summary>
		protected override void OnInitializeNew()
		{
			base.OnInitializeNew();

			dataBuffer.Timescale = TimeUnit.Year;
		}

		/// <summary>
		/// Master content is applied before detail so that, when both flags are set, period dates
		/// are converted with the newly loaded timescale rather than the previous one.
		/// </summary>
		protected override void UpdateContent(FactorRateTableElementData source)
		{
			if (source.GetDataFlags(CoreDataFlags.Master))
			{
				// The factor id is resolved to an object through the parent library's factor list.
				dataBuffer.Factor = ParentLibrary.Factors.Resolve(source.FactorId);
				dataBuffer.Timescale = source.Timescale;
				// The effective date is always held at year granularity, whatever the element's
				// timescale.
				dataBuffer.EffectiveDate = source.EffectiveDate.ToTimeFrame(TimeUnit.Year);
			}

			if (source.GetDataFlags(CoreDataFlags.Detail))
			{
				// Detail loading replaces the whole rate set rather than merging into it.
				dataBuffer.Rates.Clear();
				dataBuffer.Rates.EnsureCapacity(source.Periods.Count);

				foreach (FactorRateTableElementData.Period period in source.Periods)
					dataBuffer.Rates.Add(period.Date.ToTimeFrame(dataBuffer.Timescale), period.Rate);

				// Tells any RateCollection already handed out that its contents were replaced.
				OnDetailDataChanged();
			}
		}

		/// <summary>
		/// Mirrors UpdateContent: only the parts whose flags are set on the target are written.
		/// </summary>
		protected override void PushContent(FactorRateTableElementData target)
		{
			if (target.GetDataFlags(CoreDataFlags.Master))
			{
				target.FactorId = dataBuffer.Factor.Id;
				target.Timescale = dataBuffer.Timescale;
				target.EffectiveDate = (DateTime?)dataBuffer.EffectiveDate;
			}

			if (target.GetDataFlags(CoreDataFlags.Detail))
			{
				// Periods are written one per buffered rate, in buffer order, each storing the
				// time frame's underlying Value with its rate.
				target.Periods = new DataContainer<FactorRateTableElementData.Period>(dataBuffer.Rates.Count);

				foreach (KeyValuePair<TimeFrame, double> pair in dataBuffer.Rates)
					target.Periods.Add(new FactorRateTableElementData.Period(pair.Key.Value, pair.Value));
			}
		}

		/// <summary>
		/// Compares the live buffer with the original snapshot and marks master and detail as
		/// modified independently of each other.
		/// </summary>
		protected override void UpdateModificationFlags()
		{
			editContext.SetModificationFlags(CoreDataFlags.Master, MasterDataEquals(dataBuffer, editContext.OriginalDataBuffer) == false);
			editContext.SetModificationFlags(CoreDataFlags.Detail, DetailDataEquals(dataBuffer, editContext.OriginalDataBuffer) == false);
		}

		static bool MasterDataEquals(FactorRateTableElementDataBuffer x, FactorRateTableElementDataBuffer y)
		{
			return x.Factor == y.Factor && x.Timescale == y.Timescale && x.EffectiveDate == y.EffectiveDate;
		}

		/// <summary>
		/// Two buffers match on detail only if both or neither have detail loaded; when neither
		/// does, the rates are not compared and count as equal.
		/// </summary>
		static bool DetailDataEquals(FactorRateTableElementDataBuffer x, FactorRateTableElementDataBuffer y)
		{
			return x.GetDataFlags(CoreDataFlags.Detail) == y.GetDataFlags(CoreDataFlags.Detail)
				&& (x.GetDataFlags(CoreDataFlags.Detail) == false || x.Rates.Equals(y.Rates));
		}

		/// <summary>
		/// The rates collection is created only on first access to Rates, so before that there is
		/// no listener to notify.
		/// </summary>
		void OnDetailDataChanged()
		{
			if (rates != null)
				rates.OnChanged();
		}

		/// <summary>
		/// Access tags are taken from the referenced factor; the result is null when there is no
		/// buffer or no factor.
		/// </summary>
		protected override BusinessObject GetAccessTagSetProvider()
		{
			return dataBuffer?.Factor;
		}

		#endregion

		#region Properties

		public Factor Factor
		{
			get { return Properties.FactorProperty.GetDescriptor().GetValue(this); }
			set { Properties.FactorProperty.GetDescriptor().SetValue(this, value); }
		}

		public TimeUnit Timescale
		{
			get { return Properties.TimescaleProperty.GetDescriptor().GetValue(this); }
			set { Properties.TimescaleProperty.GetDescriptor().SetValue(this, value); }
		}

		public TimeFrame? EffectiveDate
		{
			get { return Properties.EffectiveDateProperty.GetDescriptor().GetNullableValue(this); }
			set { Properties.EffectiveDateProperty.GetDescriptor().SetNullableValue(this, value); }
		}
		RateCollection rates;
		internal BOKeyIndex<Factor, FactorRateTableElement>.Handle factorIndexHandle;
		/// <summary>
		/// Created lazily inside the synchronization scope, so concurrent first reads get one
		/// shared instance; accessibility is checked on every read.
		/// </summary>
		public RateCollection Rates { get { using (this.OpenSynchronizationScope()) { EnsureIsAccessible(); if (rates == null) rates = new RateCollection(this); return rates; } } }

		#endregion

		#region CopyTo

		public void CopyTo(FactorRateTableElement target)
		{
			this.DoCopyTo(target, CopyOptions.Default);
		}

		public void CopyTo(FactorRateTableElement target, CopyOptions options)
		{
			this.DoCopyTo(target, options);
		}

		/// <summary>
		/// When options exclude content nothing is copied. The target's current factor is kept
		/// aside and restored after import, so the source's factor is taken only when the target
		/// had none.
		/// </summary>
		void ICopyProcessor<FactorRateTableElement, CopyOptions>.CopyTo(FactorRateTableElement target, CopyOptions options)
		{
			if (options.Content == false)
				return;

			this.EnsureSameComponentContext(target);

			Factor factor = target.dataBuffer.Factor;

			target.ImportContent(ExportContent(), CoreDataFlags.None);

			if (factor != null)
				target.dataBuffer.Factor = factor;
		}

		#endregion

		#region Validation

		/// <summary>
		/// One static rule array shared by every element: factor and timescale are required, and
		/// the factor must be unique within the collection.
		/// </summary>
		static readonly BOValidationRule[] rules =
		{
			new BORequiredPropertyRule(FactorRateTableElement.Properties.FactorProperty.GetDescriptor()),
			new BORequiredPropertyRule(FactorRateTableElement.Properties.TimescaleProperty.GetDescriptor()),
			new BOUniqueKeyRule<Factor>(FactorRateTableElement.Properties.FactorProperty.GetDescriptor())
		};

		protected override BOValidationRule[] GetValidationRules()
		{
			return rules;
		}

		#endregion

		#region Debugging

		/// <summary>
		/// Shows "(none)" when no factor is set so the debug display never fails on a null factor.
		/// </summary>
		protected override string CoreDebugDisplay()
		{
			var factor = dataBuffer.Factor != null ? dataBuffer.Factor.Name : "(none)";

			return "Factor: \"" + factor + "\" Timescale: " + dataBuffer.Timescale.ToString() + " " + DebugDisplay_State();
		}

		#endregion

		#region Nested Types

		/// <summary>
		/// Periods is another name for the detail flag, and All is master and detail together; the
		/// private constructor keeps the class from being instantiated.
		/// </summary>
		internal sealed class DataFlags : BusinessEntity.DataFlags
		{
			internal new const CoreDataFlags Periods = CoreDataFlags.Detail;

			internal new const CoreDataFlags All = Master | Detail;

			DataFlags()
			{
			}
		}

		/// <summary>
		/// Asks the server, by this element's id, whether the element is used in a way that blocks
		/// a timescale change; the answer is loaded as soon as the object is constructed.
		/// </summary>
		sealed class CanSetTimescaleUsageInfo : ServerObjectUsageInfo
		{
			public CanSetTimescaleUsageInfo(BusinessEntity target)
				: base(target, null)
			{
				LoadSynchronized();
			}

			internal override ServerCommand.ObjectUsageFunction GetCommand()
			{
				return new ServerCommand.FactorRateTableElement_CanSetTimescaleUsageInfo(Target.Id);
			}
		}

		/// <summary>
		/// Resolves property ids to descriptors: factor, timescale and effective date map to their
		/// shared descriptors, rate ids with or without a period go to RateProperty, and any other
		/// id falls back to the base descriptor.
		/// </summary>
		sealed class Descriptor : BODescriptor
		{
			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				if (propertyId == PropertyIds.Factor)
					return FactorRateTableElement.Properties.FactorProperty.GetDescriptor();

				if (propertyId == PropertyIds.Timescale)
					return FactorRateTableElement.Properties.TimescaleProperty.GetDescriptor();

				if (propertyId == PropertyIds.EffectiveDate)
					return FactorRateTableElement.Properties.EffectiveDateProperty.GetDescriptor();

				if (FactorRateTableElement.Properties.RateProperty.TryToGetDescriptor(propertyId, out IBOPropertyDescriptor rateProperty))
					return rateProperty;

				return base.GetPropertyDescriptor(propertyId);
			}
		}

		public new abstract class Properties : BusinessObject.Properties
		{
			protected Properties()
			{
			}

			/// <summary>
			/// Factor is always required, and a new value is only accepted after EnsureIsNotUsed,
			/// before the base value checks run.
			/// </summary>
			public new sealed class FactorProperty : BOReferencePropertyDescriptor<FactorRateTableElement, Factor>
			{
				static readonly FactorProperty sharedDescriptor = new FactorProperty();

				public static FactorProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				FactorProperty()
					: base(PropertyIds.Factor)
				{
				}

				protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
				{
					return true;
				}

				protected override BOPropertyValue<Factor> CoreGetValue(FactorRateTableElement component)
				{
					return component.dataBuffer.Factor;
				}

				protected override void EnsureValidValue(FactorRateTableElement component, BOPropertyValue<Factor> value)
				{
					component.EnsureIsNotUsed();

					base.EnsureValidValue(component, value);
				}

				protected override void CoreSetValue(FactorRateTableElement component, BOPropertyValue<Factor> value)
				{
					component.dataBuffer.Factor = value.Value;
				}
			}

			public new sealed class TimescaleProperty : BOEnumPropertyDescriptor<FactorRateTableElement, TimeUnit>
			{
				static TimescaleProperty sharedDescriptor = new TimescaleProperty();

				public static TimescaleProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				TimescaleProperty()
					: base(PropertyIds.Timescale)
				{
				}

				protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
				{
					return BOPropertyAttribute.Dynamic<bool>(false);
				}

				/// <summary>
				/// Rates are keyed by time frames in the current timescale, so the timescale
				/// becomes read-only once at least one rate exists.
				/// </summary>
				protected override bool CoreIsReadOnly(FactorRateTableElement component)
				{
					return component.dataBuffer.Rates.Count != 0;
				}

				protected override void EnsureValidValue(FactorRateTableElement component, BOPropertyValue<TimeUnit> value)
				{
					base.EnsureValidValue(component, value);

					// Only year, month and quarter are accepted; any other TimeUnit throws a
					// not-in-list error.
					if (value.Value != TimeUnit.Year && value.Value != TimeUnit.Month && value.Value != TimeUnit.Quarter)
						throw BOPropertyExceptions.InvalidValue(component, this, value, BOPropertyExceptionMessage.InvalidValue_NotInList);

					// Runs after the base and list checks, so the server is consulted only for
					// values that are otherwise valid.
					EnsureCanSetTimescale(component);
				}

				protected override BOPropertyValue<TimeUnit> CoreGetValue(FactorRateTableElement component)
				{
					return component.dataBuffer.Timescale;
				}

				protected override void CoreSetValue(FactorRateTableElement component, BOPropertyValue<TimeUnit> value)
				{
					component.dataBuffer.Timescale = value.Value;
				}

				static ObjectUsageInfo GetCanSetTimescaleInfo(FactorRateTableElement target)
				{
					return new CanSetTimescaleUsageInfo(target);
				}

				/// <summary>
				/// Unsaved elements can always change timescale; saved ones only when the server
				/// reports no usage. Each call builds a new usage info object, which loads on
				/// construction.
				/// </summary>
				internal static bool CanSetTimescale(FactorRateTableElement target)
				{
					return target.IsPersistent() == false || ObjectUsageInfo.AnyUsage(GetCanSetTimescaleInfo(target)) == false;
				}

				/// <summary>
				/// Unlike CanSetTimescale, this throws through EnsureNoUsage instead of returning
				/// false, and skips the server check for unsaved elements.
				/// </summary>
				internal static void EnsureCanSetTimescale(FactorRateTableElement target)
				{
					if (target.IsPersistent())
						ObjectUsageInfo.EnsureNoUsage(GetCanSetTimescaleInfo(target));
				}
			}

			public new sealed class EffectiveDateProperty : BOEffectiveDatePropertyDescriptor<FactorRateTableElement>
			{
				static readonly EffectiveDateProperty sharedDescriptor = new EffectiveDateProperty();

				public static EffectiveDateProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				EffectiveDateProperty()
					: base(null)
				{
				}

				protected override BOPropertyValue<TimeFrame> CoreGetValue(FactorRateTableElement component)
				{
					return component.dataBuffer.EffectiveDate.ToPropertyValue();
				}

				protected override void CoreSetValue(FactorRateTableElement component, BOPropertyValue<TimeFrame> value)
				{
					component.dataBuffer.EffectiveDate = value.ToNullable();
				}
			}

			/// <summary>
			/// One shared descriptor serves the unindexed rate id, while each period-indexed
			/// descriptor is built fresh on request; only indexed descriptors hold a value.
			/// </summary>
			public sealed class RateProperty : BOResourceGroupFactorPropertyDescriptor<FactorRateTableElement>
			{
				internal static readonly BOCorePropertyId BaseId = PropertyIds.Rate;

				static readonly RateProperty sharedDescriptor = new RateProperty(BaseId);

				public static RateProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				public static RateProperty GetDescriptor(TimeFrame period)
				{
					return new RateProperty(BaseId.Indexed(period));
				}

				// ** Methods

				internal static bool TryToGetDescriptor(BOPropertyId propertyId, out IBOPropertyDescriptor value)
				{
					// An id matches only when its base is the rate id: without an index it maps to
					// the shared descriptor, with a TimeFrame index to a new descriptor, and with
					// any other index type it does not match.
					if (propertyId.Base == BaseId)
					{
						if (propertyId.HasIndex == false)
						{
							value = GetDescriptor();

							return true;
						}

						if (propertyId.HasIndexOfType<TimeFrame>())
						{
							value = new RateProperty(propertyId);

							return true;
						}
					}

					value = null;

					return false;
				}

				RateProperty(BOPropertyId id)
					: base(id)
				{
				}

				// ** Properties

				public TimeFrame? Period => Id.HasIndex == false ? (TimeFrame?)null : Id.GetIndexOfType<TimeFrame>();

				// ** BOResourcePropertyDescriptor

				protected sealed override bool CoreSupportsValue()
				{
					return Id.HasIndex;
				}

				// ** BOPropertyDescriptor

				protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
				{
					return BOPropertyAttribute.Dynamic<bool>(false);
				}

				/// <summary>
				/// A period rate is undefined when the period cannot be converted to the element's
				/// timescale, or when the converted period lies outside the system period
				/// configured for that unit.
				/// </summary>
				protected override bool CoreIsUndefined(FactorRateTableElement component)
				{
					if (Id.HasIndex)
					{
						if (Period.Value.TryConvertTo(component.dataBuffer.Timescale, out TimeFrame period) == false)
							return true;

						return component.ParentWorkspace.SystemSettings.GetSystemPeriod(period.Unit).Includes(period) == false;
					}

					return false;
				}

				protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
				{
					return false;
				}

				/// <summary>
				/// The requested period is converted to the element's timescale before the lookup;
				/// a period with no stored rate returns EmptyValue rather than zero.
				/// </summary>
				protected override BOPropertyValue<double> CoreGetValue(FactorRateTableElement component)
				{
					TimeFrame period = this.Period.Value.ConvertTo(component.dataBuffer.Timescale);

					if (component.dataBuffer.Rates.TryGetValue(period, out double value) == false)
						return EmptyValue;

					return value;
				}

				protected override void CoreSetValue(FactorRateTableElement component, BOPropertyValue<double> value)
				{
					TimeFrame period = this.Period.Value.ConvertTo(component.dataBuffer.Timescale);

					// An empty value deletes the rate for that period; any other value adds it or
					// overwrites the existing one, and listeners are then notified.
					if (value.IsEmpty)
						component.dataBuffer.Rates.Remove(period);
					else
						component.dataBuffer.Rates[period] = value.Value;

					component.OnDetailDataChanged();
				}
			}
		}

		/// <summary>
		/// A read-only view of the element's buffered rates. Reads by position go straight to the
		/// buffer under the synchronization scope, while reads and writes by period go through the
		/// rate descriptor and so get its checks and conversion.
		/// </summary>
		[DebuggerDisplay("Count = {Count}")]
		public sealed class RateCollection : ICoreObservableCollection, IReadOnlyList<KeyValuePair<TimeFrame, double>>
		{
			FactorRateTableElement parent;
			/// <summary>
			/// Incremented on each change so that enumerators started earlier can detect it.
			/// </summary>
			int version;

			internal RateCollection(FactorRateTableElement parent)
			{
				this.parent = parent;
			}

			// ** Properties

			public FactorRateTableElement Parent
			{
				get { return parent; }
			}

			public int Count { get { using (Parent.OpenSynchronizationScope()) { parent.EnsureIsAccessible(); return parent.dataBuffer.Rates.Count; } } }

			public double? this[TimeFrame period]
			{
				get { return FactorRateTableElement.Properties.RateProperty.GetDescriptor(period).GetNullableValue(parent); }
				set { FactorRateTableElement.Properties.RateProperty.GetDescriptor(period).SetNullableValue(parent, value); }
			}

			public KeyValuePair<TimeFrame, double> this[int index] { get { using (Parent.OpenSynchronizationScope()) { parent.EnsureIsAccessible(); return parent.dataBuffer.Rates.GetAt(index); } } }

			// ** Methods


			public void Clear()
			{
				// Clearing an empty collection does nothing; only when rates were actually removed
				// are listeners notified and rate validation invalidated.
				using (Parent.OpenSynchronizationScope()) {
					parent.EnsureIsAccessible();

					if (parent.dataBuffer.Rates.Count != 0)
					{
						parent.dataBuffer.Rates.Clear();

						OnChanged();
						// Invalidates by the base rate id, which covers the per-period rate
						// properties together.
						parent.ValidationManager.Invalidate(Properties.RateProperty.BaseId);
					}
				}
			}

			// ** IObservableCollection

			public event CoreCollectionChangedEventHandler Changed;

			/// <summary>
			/// Bumps the version before raising Changed with a refresh event, so a handler that
			/// starts a new enumeration sees the new version.
			/// </summary>
			internal void OnChanged()
			{
				version++;

				if (Changed != null)
					Changed.SafeInvoke(this, CoreCollectionChangedEventArgs.Refresh);
			}

			// ** IEnumerator

			public IEnumerator<KeyValuePair<TimeFrame, double>> GetEnumerator()
			{
				// The scope is taken per item, not for the whole loop. The first step records the
				// buffer and version; any later step throws if either changed, for example after a
				// rate was set or the buffer replaced between yields.
				FactorRateTableElementDataBuffer targetDataBuffer = null;
				int targetVersion = -1;

				for (int index = 0; ; index++)
				{
					KeyValuePair<TimeFrame, double> item;

					using (Parent.OpenSynchronizationScope())
					{
						parent.EnsureIsAccessible();

						if (index == 0)
						{
							targetDataBuffer = parent.dataBuffer;
							targetVersion = version;
						}
						else if (targetVersion != version || targetDataBuffer != parent.dataBuffer)
						{
							throw new InvalidOperationException(AssertionMessage.InvalidEnumerator);
						}

						// Enumeration ends once the index reaches the count; an empty collection
						// yields nothing.
						if (index >= targetDataBuffer.Rates.Count)
							break;

						item = targetDataBuffer.Rates.GetAt(index);
					}

					// The item is yielded after the scope is left, so the caller's loop body runs
					// without the scope held.
					yield return item;
				}
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}
		}

		#endregion
	}
}
