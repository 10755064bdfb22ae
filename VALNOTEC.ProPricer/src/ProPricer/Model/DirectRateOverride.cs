/*
 * Overrides the direct rate of one resource in its parent's direct rate table. It holds the
 * resource reference, an optional description override controlled by override flags, and a nested
 * RateDefinition of escalations and discrete rates. UpdateContent and PushContent move content to
 * and from DirectRateOverrideData. Master fields move only under the Master data flag, and the
 * rate details are passed to the RateDefinition. The edit context, commit, save, delete and
 * dispose hooks all forward to the RateDefinition, so its state follows the owning override's
 * edits. Copying exports this content into another override after checking that rate types and
 * currencies are compatible.
 */
namespace VALNOTEC.ProPricer.Model
{
	using VALNOTEC.Core;
	using VALNOTEC.Core.Collections;
	using VALNOTEC.ProPricer.Data;
	using VALNOTEC.ProPricer.Data.Core;
	using VALNOTEC.ProPricer.Data.Core.DTO;
	using VALNOTEC.ProPricer.General;
	using VALNOTEC.ProPricer.Model.Core;
	using VALNOTEC.ProPricer.Model.Core.DataBuffers;
	using VALNOTEC.ProPricer.Model.Core.EntityModels;
	using VALNOTEC.ProPricer.Model.General;
	using VALNOTEC.ProPricer.Model.Operations;
	using VALNOTEC.ProPricer.Model.Replication;
	using System;

	[BODescriptorType(typeof(DirectRateOverride.Descriptor))]
	[BOBaseModelType(typeof(BOBaseModel.RateOverride))]
	public sealed class DirectRateOverride : RateOverride<DirectRateOverrideCollection, DirectRateOverride, DirectRateOverrideData, DirectRateOverrideDataBuffer, BOEditContext<DirectRateOverrideDataBuffer>>.BMObject, IStandardRateOverrideContainer, IBusinessObject, ILibraryReferenceContainer, ICopyable<DirectRateOverride>, ICopyProcessor<DirectRateOverride, CopyOptions>
	{
		/// <summary>
		/// Assigned only through the private Resource setter, which runs during initialization, so
		/// it stays fixed afterwards; the parent collection indexes overrides by it.
		/// </summary>
		private Resource resource;
		/// <summary>
		/// Created in OnPreInitialize so it exists before OnInitializeNew or UpdateContent call
		/// into it.
		/// </summary>
		private RateDefinition rates;

		private DirectRateOverride()
		{
		}

		protected override string GetComponentTitle()
		{
			return Resource.GetNameOrDefault();
		}

		protected override void OnPreInitialize()
		{
			base.OnPreInitialize();

			rates = new RateDefinition(this);
		}

		protected override void OnInitializeNew()
		{
			// The initialization state must be an element of this parent's own direct rate table;
			// null or an element from another table throws InvalidOperationException.
			ICoreResourceRateTableElement initState = (ICoreResourceRateTableElement)editContext.InitializationState;
			if (initState == null || ((IResourceRateTableElement)initState).Parent != Parent.DirectRateTable)
				throw new InvalidOperationException();

			var resource = ((IResourceRateTableElement)initState).Resource;
			// A resource can have only one override in the collection; a second one for the same
			// resource throws DuplicateKeyException.
			if (parentCollection.FindInternal(resource) != null)
				throw new DuplicateKeyException();

			Resource = resource;

			base.OnInitializeNew();

			rates.InitializeNew();
		}

		protected override void UpdateContent(DirectRateOverrideData source)
		{
			// Master fields are read only when the source carries the Master flag, while the rate
			// details are always handed to rates along with the source's data flags.
			if (source.GetDataFlags(CoreDataFlags.Master))
			{
				dataBuffer.OverrideFlags = source.OverrideFlags;

				// The resource is resolved only while initializing; later updates keep the
				// existing reference, so an update never moves an override to another resource.
				if (StateIs(StateFlags.Initializing))
					Resource = Parent.Library.Resources.Resolve(source.ResourceId);

				// The description is kept only when the Description override flag is set;
				// otherwise the buffer holds null and ActualDescription falls back to the
				// resource.
				dataBuffer.Description = dataBuffer.GetOverrideFlags(DirectRateOverrideFlags.Description) ? (string)source.Description : null;
			}

			rates.UpdateContent(source.Rates, source.DataFlags);
		}

		protected override void PushContent(DirectRateOverrideData target)
		{
			if (target.GetDataFlags(CoreDataFlags.Master))
			{
				target.OverrideFlags = dataBuffer.OverrideFlags;

				target.ResourceId = Resource.Id;

				// When the description is not overridden, target.Description is left untouched.
				if (dataBuffer.GetOverrideFlags(DirectRateOverrideFlags.Description))
					target.Description = (NText)dataBuffer.Description;
			}

			rates.PushContent(ref target.Rates, target.DataFlags);
		}

		/// <summary>
		/// The flags must match, and the descriptions are compared only when the description is
		/// overridden, so a stale description under a cleared flag does not count as a change.
		/// </summary>
		private static bool MasterDataEquals(DirectRateOverrideDataBuffer x, DirectRateOverrideDataBuffer y)
		{
			return x.OverrideFlags == y.OverrideFlags &&
				(!x.GetOverrideFlags(DirectRateOverrideFlags.Description) || x.Description == y.Description);
		}

		protected override void UpdateModificationFlags()
		{
			// Master is marked modified when the current buffer differs from the one captured when
			// the edit began; rates track their own modifications.
			editContext.SetModificationFlags(CoreDataFlags.Master, !MasterDataEquals(dataBuffer, editContext.OriginalDataBuffer));

			rates.UpdateModificationFlags();
		}

		protected override bool ContentCleared()
		{
			// Cleared means no override flags, no escalations and no discrete rates; for example,
			// an override holding only a description override is not cleared.
			return dataBuffer.OverrideFlags == DirectRateOverrideFlags.None && rates.Escalations.Count == 0 && rates.DiscreteRates.Count == 0;
		}

		protected override void OnEditCommited()
		{
			rates.OnEditCommited();
		}

		protected override void DeleteChildContent(IUndoContext undoContext)
		{
			rates.DeleteContent(undoContext);

			base.DeleteChildContent(undoContext);
		}

		protected override void DisposeChildContent()
		{
			rates.DisposeContent();

			base.DisposeChildContent();
		}

		protected override void InitializeEditContext()
		{
			rates.InitializeEditContext();

			base.InitializeEditContext();
		}

		protected override void DisposeEditContext(BOEditOperationResult editResult)
		{
			// rates is checked for null here, unlike in the other forwarding hooks.
			if (rates != null)
				rates.DisposeEditContext(editResult);

			base.DisposeEditContext(editResult);
		}

		protected override void OnSave(Transaction transaction)
		{
			rates.OnSave(transaction);

			base.OnSave(transaction);
		}

		protected override BOValidationRule[] GetValidationRules()
		{
			return rules;
		}

		/// <summary>
		/// One rule array is shared by all instances and taken from the standard rate override
		/// rules.
		/// </summary>
		private static readonly BOValidationRule[] rules = StandardRateOverrideDefinition.Rules.GetRules();

		public IResourceRateTableElement Source
		{
			get
			{
				// Yields null when the resource is null or the parent has no direct rate table.
				return ParentCollection.GetTableElement(resource);
			}
		}

		public Resource Resource
		{
			get
			{
				return resource;
			}
			private set
			{
				dataBuffer.SetReferenceField(ref this.resource, value);
			}
		}

		public string Description
		{
			get
			{
				// Goes through the shared descriptor, so a read returns null when not overridden,
				// and a write sets the override flag from whether the value has one.
				return Properties.DescriptionProperty.GetDescriptor().GetValue(this);
			}
			set
			{
				Properties.DescriptionProperty.GetDescriptor().SetValue(this, value);
			}
		}

		public string ActualDescription
		{
			get
			{
				using (this.OpenSynchronizationScope())
				{
					EnsureIsAccessible();

					// For example, with the Description flag off, this returns
					// Resource.Description even if the buffer still holds text.
					return dataBuffer.GetOverrideFlags(DirectRateOverrideFlags.Description) ? dataBuffer.Description : Resource.Description;
				}
			}
		}

		public RateType RateType
		{
			get
			{
				using (OpenAccessibleScope())
					return Parent.GetRateType(resource, null);
			}
		}

		public Currency Currency
		{
			get
			{
				using (OpenAccessibleScope())
					return Parent.GetRateCurrency(resource, null);
			}
		}

		public RateDefinition Rates
		{
			get
			{
				using (OpenAccessibleScope())
					return rates;
			}
		}

		public override TimeUnit Timescale
		{
			get
			{
				return InternalTimescale;
			}
		}

		Rate IRateProvider.GetRate(TimeFrame period)
		{
			return GetRate(period);
		}

		public Rate GetRate(TimeFrame period)
		{
			using (this.OpenSynchronizationScope())
				return rates.GetRateInternal(period);
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		StandardRateOverrideDefinition IStandardRateOverrideProvider.StandardRates
		{
			get
			{
				return Rates;
			}
		}

		public void CopyTo(DirectRateOverride target)
		{
			this.DoCopyTo(target, CopyOptions.Default);
		}

		public void CopyTo(DirectRateOverride target, CopyOptions options)
		{
			this.DoCopyTo(target, options);
		}

		void ICopyProcessor<DirectRateOverride, CopyOptions>.CopyTo(DirectRateOverride target, CopyOptions options)
		{
			// Without options.Content nothing is copied at all.
			if (!options.Content)
				return;

			// Compatibility is checked before export, so an incompatible target receives no data.
			EnsureCanOverwrite(target);

			DirectRateOverrideData source = ExportContent();

			// The exported data is retargeted to the target's own resource id, so only the content
			// travels and the target keeps its resource.
			source.ResourceId = target.Resource.Id;

			target.ImportContent(source, CoreDataFlags.None);
		}

		private void EnsureCanOverwrite(DirectRateOverride target)
		{
			// The checks apply only when there are rates to copy. Cost and non-cost rate types
			// cannot be mixed, and two cost rates must share a currency; for example, a cost
			// override in one currency cannot be copied onto a cost override in another.
			if (Rates.Escalations.Count > 0 || Rates.DiscreteRates.Count > 0)
			{
				var selfRateIsCost = RateType.IsCostRate();
				if (selfRateIsCost != target.RateType.IsCostRate())
					throw new ProPricerException((string)BOExceptionMessage.CannotCopyDirectRateOverridesWithIncompatibleRateTypes);

				if (selfRateIsCost && Currency != target.Currency)
					throw new ProPricerException((string)BOExceptionMessage.CannotCopyDirectRateOverridesWithDifferentCurrency);
			}
		}

		internal TimeUnit InternalTimescale
		{
			get
			{
				// The timescale is that of the parent's direct rate table, not a value stored on
				// the override.
				return ((ITimescaleProvider)Parent.DirectRateTable).Timescale;
			}
		}

		internal int InternalRatePrecision
		{
			get
			{
				// Precision comes from the workspace's DirectRateDecimals system setting.
				return ParentWorkspace.SystemSettings.DirectRateDecimals;
			}
		}

		void ILibraryReferenceContainer.ResolveReferences(ProposalLibraryReferenceResolver resolver)
		{
			resolver.Resolve(resource);
		}

		/// <summary>
		/// Takes its timescale and precision from the owning override, so the rates follow the
		/// direct rate table's timescale and the workspace's decimal setting.
		/// </summary>
		public sealed class RateDefinition : StandardRateOverrideDefinition<DirectRateOverride>
		{
			internal RateDefinition(DirectRateOverride parent) : base(parent)
			{
			}

			internal override TimeUnit InternalTimescale
			{
				get
				{
					return Parent.InternalTimescale;
				}
			}

			internal override int? InternalRatePrecision
			{
				get
				{
					return Parent.InternalRatePrecision;
				}
			}
		}

		internal new sealed class DataFlags : BusinessEntity.DataFlags
		{
			/// <summary>
			/// Discrete rates map to Detail1 and escalations to Detail2; All adds Master to these
			/// two.
			/// </summary>
			internal const CoreDataFlags DiscreteRates = CoreDataFlags.Detail1;
			internal const CoreDataFlags Escalations = CoreDataFlags.Detail2;
			internal const CoreDataFlags All = CoreDataFlags.Master | CoreDataFlags.Detail1 | CoreDataFlags.Detail2;

			private DataFlags()
			{
			}
		}

		private sealed class Descriptor : BODescriptor
		{
			private Descriptor()
			{
			}

			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				// Description resolves to this class's own descriptor, other ids are looked up
				// among the standard rate override properties, and anything left falls to the base
				// descriptor.
				if (propertyId == PropertyIds.Description)
					return Properties.DescriptionProperty.GetDescriptor();

				IBOPropertyDescriptor propertyDescriptor;
				if ((propertyDescriptor = StandardRateOverrideDefinition.Properties.TryGetDescriptor(propertyId)) != null)
					return propertyDescriptor;

				return base.GetPropertyDescriptor(propertyId);
			}
		}

		public new sealed class Properties : BusinessObject.Properties
		{
			private Properties()
			{
			}

			public sealed class DescriptionProperty : BODescriptionPropertyDescriptor<DirectRateOverride> 
			{
				private static readonly DescriptionProperty sharedDescriptor = new DescriptionProperty();

				[System.Diagnostics.DebuggerStepThrough]
				public static DescriptionProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private DescriptionProperty()
				{
				}

				protected override BOPropertyValue<string> CoreGetValue(DirectRateOverride component)
				{
					// Returns null when the flag is off, even if the buffer still holds a
					// description.
					return component.dataBuffer.GetOverrideFlags(DirectRateOverrideFlags.Description) ? component.dataBuffer.Description : null;
				}

				protected override void CoreSetValue(DirectRateOverride component, BOPropertyValue<string> value)
				{
					component.dataBuffer.Description = value.Value;

					// The flag follows value.HasValue, so assigning a value with none clears the
					// override, and ActualDescription then reverts to the resource's description.
					component.dataBuffer.SetOverrideFlags(DirectRateOverrideFlags.Description, value.HasValue);
				}
			}
		}
	}
}
