using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using VALNOTEC.Core.Collections;
using VALNOTEC.Core.IO;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Data.Replication;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Replication
{
	/// <summary>
	/// Replicates the content of one library (Source) into another (Target) on behalf of a
	/// proposal: the entities chosen by the filters, and everything the proposal references, which
	/// ProposalReloInfo then maps from source to target ids.
	/// </summary>
	internal sealed class LibraryReplicator : IDisposable
	{
		private Proposal proposal;
		private Library source;
		private Library target;
		private bool includeFolders = true;
		private LibraryReplicationFilterSet filters;
		private LibraryReplicationDuplicateOptionSet duplicateOptions;
		private ParentFolderOverrideCallbackSet parentFolderOverrides;
		private LogFile logFile;
		private bool executing;

		/// <summary>
		/// Components opened during the run; they are closed again, in reverse order, when it ends.
		/// </summary>
		private DequeBuffer<ICoreComponent> openedComponents;

		public LibraryReplicator()
		{
			Filters = new LibraryReplicationFilterSet(false);
			DuplicateOptions = new LibraryReplicationDuplicateOptionSet();
			ParentFolderOverrides = new ParentFolderOverrideCallbackSet();
		}

		public Proposal Proposal
		{
			get { return proposal; }
			set { EnsureNotExecuting(); proposal = value; }
		}

		public Library Source
		{
			get { return source; }
			set { EnsureNotExecuting(); source = value; }
		}

		public Library Target
		{
			get { return target; }
			set { EnsureNotExecuting(); target = value; }
		}

		/// <summary>
		/// Whether the folders of replicated entities are replicated too; otherwise new entities are
		/// placed at the top level.
		/// </summary>
		public bool IncludeFolders
		{
			get { return includeFolders; }
			set { EnsureNotExecuting(); includeFolders = value; }
		}

		public LibraryReplicationFilterSet Filters
		{
			get { return filters; }
			set { SetOptionSet(ref filters, value); filters.Replicator = this; }
		}

		public LibraryReplicationDuplicateOptionSet DuplicateOptions
		{
			get { return duplicateOptions; }
			set { SetOptionSet(ref duplicateOptions, value); duplicateOptions.Replicator = this; }
		}

		public ParentFolderOverrideCallbackSet ParentFolderOverrides
		{
			get { return parentFolderOverrides; }
			set { SetOptionSet(ref parentFolderOverrides, value); parentFolderOverrides.Replicator = this; }
		}

		/// <summary>
		/// Optional log of what was replicated and how duplicates were handled.
		/// </summary>
		public LogFile LogFile
		{
			get { return logFile; }
			set { EnsureNotExecuting(); logFile = value; }
		}

		/// <summary>
		/// The relocation tables of the proposal's library references, set by Execute.
		/// </summary>
		public DequeBuffer<ReloTable> ProposalReloInfo { get; private set; }

		public ServiceProvider Services { get; private set; }

		internal LogWriter Log { get; private set; }

		private void SetOptionSet<T>(ref T field, T value) where T : class
		{
			EnsureNotExecuting();
			if (value == null)
				throw new ArgumentNullException(nameof(value));
			field = value;
		}

		public void EnsureNotExecuting()
		{
			if (executing)
				throw new InvalidOperationException();
		}

		public void Execute()
		{
			EnsureNotExecuting();
			if (proposal == null || source == null || target == null)
				throw new InvalidOperationException();

			executing = true;
			try
			{
				Log = new LogWriter(logFile);
				Services = new ServiceProvider(this);
				var services = Services.All;
				try
				{
					foreach (var service in services)
						service.Initialize();
					foreach (var service in services)
						service.Prepare();

					// The entities chosen by the filters, then everything the proposal refers to.
					foreach (var service in Services.GetChildServices<Library>())
						service.Execute(source, target, true, false);
					ProposalReloInfo = ProposalLibraryReferenceResolver.Execute(this);

					foreach (var service in services)
						service.Postprocess();

					foreach (var service in Services.GetChildServices<Library>())
						service.WriteLog(target);
				}
				finally
				{
					for (var i = services.Length - 1; i >= 0; i--)
						services[i].Cleanup();
					CloseComponents();
				}
			}
			finally
			{
				executing = false;
			}
		}

		/// <summary>
		/// Keeps a target component open, with its content loaded, until the run ends.
		/// </summary>
		public void OpenTarget(ICoreComponent component)
		{
			OpenComponent(component);
		}

		/// <summary>
		/// Keeps a source component that is being processed open until the run ends.
		/// </summary>
		public void EnsureIsProcessing(ICoreComponent component)
		{
			OpenComponent(component);
		}

		private void OpenComponent(ICoreComponent component)
		{
			if (component == null || openedComponents.Contains(component))
				return;
			component.Open();
			openedComponents.Add(component);
		}

		private void CloseComponents()
		{
			while (openedComponents.Count > 0)
				openedComponents.RemoveFromBack().Close();
		}

		public void Dispose()
		{
			if (executing)
				return;
			CloseComponents();
			Services = null;
			Log = null;
		}

		/// <summary>
		/// One replicator per library entity kind, plus the lookups and data preparation they
		/// share. The replicators are created for a single run.
		/// </summary>
		internal sealed class ServiceProvider
		{
			private readonly Dictionary<EntityId, double> exchangeRates = new Dictionary<EntityId, double>();

			internal ServiceProvider(LibraryReplicator replicator)
			{
				Replicator = replicator;

				// Every property of a service type gets its own instance; the declaration order is
				// the order in which the services run.
				var services = new List<LibraryReplicationService>();
				foreach (var property in typeof(ServiceProvider).GetProperties(BindingFlags.Instance | BindingFlags.Public))
				{
					if (!typeof(LibraryReplicationService).IsAssignableFrom(property.PropertyType))
						continue;
					var service = (LibraryReplicationService)Activator.CreateInstance(property.PropertyType, nonPublic: true);
					service.Services = this;
					property.SetValue(this, service);
					services.Add(service);
				}
				All = services.ToArray();
			}

			public LibraryReplicator Replicator { get; }

			internal LibraryReplicationService[] All { get; }

			public FolderReplicator Folder { get; private set; }
			public AccountingCalendarReplicator AccountingCalendar { get; private set; }
			public CurveReplicator Curve { get; private set; }
			public ResourceClassReplicator ResourceClass { get; private set; }
			public ResourceFieldDefinitionReplicator ResourceFieldDefinition { get; private set; }
			public ResourceFieldStandardValueReplicator ResourceFieldStandardValue { get; private set; }
			public WorkScheduleReplicator WorkSchedule { get; private set; }
			public RateBandReplicator RateBand { get; private set; }
			public BurdenPoolReplicator BurdenPool { get; private set; }
			public FactorReplicator Factor { get; private set; }
			public ResourceReplicator Resource { get; private set; }
			public ResourceGroupReplicator ResourceGroup { get; private set; }
			public ResourceSetReplicator ResourceSet { get; private set; }
			public TravelExpenseDefinitionReplicator TravelExpenseDefinition { get; private set; }
			public TravelReplicator Travel { get; private set; }
			public SmallBusinessCodeReplicator SmallBusinessCode { get; private set; }
			public BOETextTemplateReplicator BOETextTemplate { get; private set; }
			public SOWTextTemplateReplicator SOWTextTemplate { get; private set; }
			public MaterialSelectionReplicator MaterialSelection { get; private set; }
			public AlgorithmReplicator Algorithm { get; private set; }
			public AssetTableReplicator AssetTable { get; private set; }
			public ExchangeRateTableReplicator ExchangeRateTable { get; private set; }
			public ExchangeRateTableElementReplicator ExchangeRateTableElement { get; private set; }
			public EscalationRateTableReplicator EscalationRateTable { get; private set; }
			public EscalationRateTableElementReplicator EscalationRateTableElement { get; private set; }
			public CommonEscalationRateTableElementReplicator CommonEscalationRateTableElement { get; private set; }
			public BandRateTableReplicator BandRateTable { get; private set; }
			public BandRateTableElementReplicator BandRateTableElement { get; private set; }
			public BurdenRateTableReplicator BurdenRateTable { get; private set; }
			public BurdenRateTableElementReplicator BurdenRateTableElement { get; private set; }
			public DirectRateTableReplicator DirectRateTable { get; private set; }
			public DirectRateTableElementReplicator DirectRateTableElement { get; private set; }
			public CompositeRateTableReplicator CompositeRateTable { get; private set; }
			public CompositeRateTableElementReplicator CompositeRateTableElement { get; private set; }
			public TMRateTableReplicator TMRateTable { get; private set; }
			public TMRateTableElementReplicator TMRateTableElement { get; private set; }
			public FactorRateTableReplicator FactorRateTable { get; private set; }
			public FactorRateTableElementReplicator FactorRateTableElement { get; private set; }
			public ScheduledRateTableReplicator ScheduledRateTable { get; private set; }
			public ScheduledRateTableElementReplicator ScheduledRateTableElement { get; private set; }
			public TravelRateTableReplicator TravelRateTable { get; private set; }
			public TravelRateTableElementReplicator TravelRateTableElement { get; private set; }
			public WorkScheduleTableReplicator WorkScheduleTable { get; private set; }
			public WorkScheduleTableElementReplicator WorkScheduleTableElement { get; private set; }
			public CerTableReplicator CerTable { get; private set; }
			public CerTableElementReplicator CerTableElement { get; private set; }
			public ResourceSetTableReplicator ResourceSetTable { get; private set; }
			public ResourceSetTableElementReplicator ResourceSetTableElement { get; private set; }
			public TitleTableReplicator TitleTable { get; private set; }
			public TitleReplicator Title { get; private set; }
			public MaterialFieldDefinitionReplicator MaterialFieldDefinition { get; private set; }
			public MaterialFieldStandardValueReplicator MaterialFieldStandardValue { get; private set; }
			public MaterialCostSourceFieldDefinitionReplicator MaterialCostSourceFieldDefinition { get; private set; }
			public MaterialCostSourceFieldStandardValueReplicator MaterialCostSourceFieldStandardValue { get; private set; }
			public VendorFieldDefinitionReplicator VendorFieldDefinition { get; private set; }
			public VendorFieldStandardValueReplicator VendorFieldStandardValue { get; private set; }
			public MaterialLibraryReplicator MaterialLibrary { get; private set; }
			public ProductReplicator Product { get; private set; }
			public VendorReplicator Vendor { get; private set; }
			public AssemblyReplicator Assembly { get; private set; }
			public AssemblyElementReplicator AssemblyElement { get; private set; }
			public PartReplicator Part { get; private set; }
			public QuoteReplicator Quote { get; private set; }
			public QuoteNotesReplicator QuoteNotes { get; private set; }
			public PurchaseOrderReplicator PurchaseOrder { get; private set; }
			public PurchaseOrderNotesReplicator PurchaseOrderNotes { get; private set; }
			public OtherCostReplicator OtherCost { get; private set; }
			public OtherCostNotesReplicator OtherCostNotes { get; private set; }

			/// <summary>
			/// The services that replicate the items of a parent of the given type.
			/// </summary>
			internal IEnumerable<IChildLibraryReplicationService<TParent>> GetChildServices<TParent>()
			{
				return All.OfType<IChildLibraryReplicationService<TParent>>();
			}

			#region Resolution of entities of several kinds

			public IMaterial Resolve(IMaterial source)
			{
				switch (source)
				{
					case null: return null;
					case Model.Assembly assembly: return Assembly.Resolve(assembly);
					case Model.Part part: return Part.Resolve(part);
					default: throw new NotSupportedException();
				}
			}

			public EntityId ResolveId(IMaterial source) => Resolve(source).Id;

			public IMaterialCostSource Resolve(IMaterialCostSource source)
			{
				switch (source)
				{
					case null: return null;
					case Model.Quote quote: return Quote.Resolve(quote);
					case Model.PurchaseOrder purchaseOrder: return PurchaseOrder.Resolve(purchaseOrder);
					case Model.OtherCost otherCost: return OtherCost.Resolve(otherCost);
					default: throw new NotSupportedException();
				}
			}

			public EntityId ResolveId(IMaterialCostSource source) => Resolve(source).Id;

			public IResourceRateTable Resolve(IResourceRateTable source)
			{
				switch (source)
				{
					case null: return null;
					case Model.DirectRateTable table: return DirectRateTable.Resolve(table);
					case Model.CompositeRateTable table: return CompositeRateTable.Resolve(table);
					case Model.TMRateTable table: return TMRateTable.Resolve(table);
					default: throw new NotSupportedException();
				}
			}

			public EntityId ResolveId(IResourceRateTable source) => Resolve(source).Id;

			public IResourceRateTableElement Resolve(IResourceRateTableElement source)
			{
				switch (source)
				{
					case null: return null;
					case Model.DirectRateTableElement element: return DirectRateTableElement.Resolve(element);
					case Model.CompositeRateTableElement element: return CompositeRateTableElement.Resolve(element);
					case Model.TMRateTableElement element: return TMRateTableElement.Resolve(element);
					default: throw new NotSupportedException();
				}
			}

			public EntityId ResolveId(IResourceRateTableElement source) => Resolve(source).Id;

			public IResourceRateTableElement ResolveNew(IResourceRateTableElement source, bool promptForNewName, IBusinessObject newNameOriginator)
			{
				switch (source)
				{
					case Model.DirectRateTableElement element: return DirectRateTableElement.ResolveNew(element, promptForNewName, newNameOriginator);
					case Model.CompositeRateTableElement element: return CompositeRateTableElement.ResolveNew(element, promptForNewName, newNameOriginator);
					case Model.TMRateTableElement element: return TMRateTableElement.ResolveNew(element, promptForNewName, newNameOriginator);
					default: throw new NotSupportedException();
				}
			}

			/// <summary>
			/// The target folder of a replicated entity: the override's choice when there is one, an
			/// existing target's own folder, else the source's folder replicated into the target when
			/// folders are included.
			/// </summary>
			public EntityId? ResolveFolderId<TEntity>(TEntity target, TEntity source, ParentFolderOverrideCallback<TEntity> callback)
				where TEntity : class, IFolderItem
			{
				if (callback != null)
				{
					var folder = callback(target, source);
					if (folder.HasValue)
						return folder.Value?.Id;
				}
				if (!target.IsNew())
					return target.ParentFolder?.Id;
				if (!Replicator.IncludeFolders)
					return null;
				return Folder.Resolve(source.ParentFolder)?.Id;
			}

			#endregion

			#region Currencies

			/// <summary>
			/// Values in the source library's currency can't stay single-currency in a target whose
			/// currency differs.
			/// </summary>
			public bool IsMultiCurrencyRequired()
			{
				return Replicator.Source.Currency != Replicator.Target.Currency;
			}

			/// <summary>
			/// With multiple currencies the currency is kept, an implicit one made explicit as the
			/// source library's; otherwise it is cleared, the value being converted to the target's
			/// currency.
			/// </summary>
			public EntityId? ResolveCurrencyId(EntityId? currencyId, bool multiCurrency)
			{
				if (!multiCurrency)
					return null;
				return currencyId ?? Replicator.Source.Currency?.Id;
			}

			/// <summary>
			/// A cost rate without a currency of its own gets the source library's currency when the
			/// table is promoted to multiple currencies.
			/// </summary>
			public EntityId? ResolveRateTableElementCurrencyId(RateType rateType, EntityId? currencyId)
			{
				if (currencyId.HasValue || !rateType.IsCostRate() || !IsMultiCurrencyRequired())
					return currencyId;
				return Replicator.Source.Currency?.Id;
			}

			public double ApplyExchangeRate(bool multiCurrency, EntityId? currencyId, double value)
			{
				return multiCurrency ? value : value * GetExchangeRate(currencyId);
			}

			public double? ApplyExchangeRate(bool multiCurrency, EntityId? currencyId, double? value)
			{
				return value.HasValue ? ApplyExchangeRate(multiCurrency, currencyId, value.Value) : value;
			}

			/// <summary>
			/// The rate from the value's currency (the source library's when none) to the target
			/// library's currency. The proposal's rate is offered to the exchange rate callback, which
			/// is asked once per currency.
			/// </summary>
			private double GetExchangeRate(EntityId? currencyId)
			{
				var from = currencyId.HasValue ? Replicator.Target.SystemEntityManager.Currency.Resolve(currencyId.Value) : Replicator.Source.Currency;
				var to = Replicator.Target.Currency;
				if (from == null || to == null || from == to)
					return 1;
				if (exchangeRates.TryGetValue(from.Id, out var rate))
					return rate;
				rate = Replicator.Proposal.GetExchangeRate(from, to);
				var callback = Replicator.DuplicateOptions.CurrencyExchangeRate;
				if (callback != null)
					rate = callback(from, to, rate);
				exchangeRates.Add(from.Id, rate);
				return rate;
			}

			#endregion

			#region Data preparation

			/// <summary>
			/// Maps the library references every resource rate table element holds.
			/// </summary>
			public void PrepareDto(ResourceRateTableElementData dto, IResourceRateTableElement source)
			{
				dto.ResourceClassId = ResourceClass.ResolveId(dto.ResourceClassId);
				dto.BurdenPoolId = BurdenPool.ResolveId(dto.BurdenPoolId);
				dto.CalendarId = AccountingCalendar.ResolveId(dto.CalendarId);
				dto.CurrencyId = ResolveRateTableElementCurrencyId(dto.RateType, dto.CurrencyId);
				PrepareResourceFieldsDto(ref dto.DefaultResourceFields.Data);
			}

			/// <summary>
			/// Maps the base elements of composite rates through the given item id mapping.
			/// </summary>
			public void PrepareDto(ref CompositeRateDefinitionData dto, Func<EntityId, EntityId> resolveItemId)
			{
				for (var i = 0; i < dto.BaseElements.Count; i++)
				{
					ref var item = ref dto.BaseElements.Items[i];
					item.ItemId = resolveItemId(item.ItemId);
				}
			}

			public void PrepareDto(ref ResourceIdentityData dto)
			{
				dto.Id = Resource.ResolveId(dto.Id);
				PrepareResourceFieldsDto(ref dto.Fields.Data);
			}

			public void PrepareResourceFieldsDto(ref DataContainer<EntityId> values)
			{
				for (var i = 0; i < values.Count; i++)
					values.Items[i] = ResourceFieldStandardValue.ResolveId(values.Items[i]);
			}

			public void PrepareResourceFieldsFilterDto(ref DataContainer<EntityId> values, ref DataContainer<ResourceFieldFilterText> texts)
			{
				PrepareResourceFieldsDto(ref values);
				for (var i = 0; i < texts.Count; i++)
				{
					ref var text = ref texts.Items[i];
					text.FieldId = ResourceFieldDefinition.ResolveId(text.FieldId);
				}
			}

			public void PrepareResourceFieldsRuleDto(ref DataContainer<EntityId> values, ref DataContainer<ResourceFieldRuleData> rules)
			{
				PrepareResourceFieldsDto(ref values);
				for (var i = 0; i < rules.Count; i++)
				{
					ref var rule = ref rules.Items[i];
					rule.FieldId = ResourceFieldDefinition.ResolveId(rule.FieldId);
				}
			}

			public void PrepareMaterialFieldsDto(ref DataContainer<DataRecord<CustomFieldData>> fields)
			{
				PrepareCustomFieldsDto(ref fields, MaterialFieldDefinition.ResolveId, MaterialFieldStandardValue.ResolveId);
			}

			public void PrepareMaterialCostSourceFieldsDto(ref DataContainer<DataRecord<CustomFieldData>> fields)
			{
				PrepareCustomFieldsDto(ref fields, MaterialCostSourceFieldDefinition.ResolveId, MaterialCostSourceFieldStandardValue.ResolveId);
			}

			public void PrepareVendorFieldsDto(ref DataContainer<DataRecord<CustomFieldData>> fields)
			{
				PrepareCustomFieldsDto(ref fields, VendorFieldDefinition.ResolveId, VendorFieldStandardValue.ResolveId);
			}

			/// <summary>
			/// Each record is keyed by its field definition; a list value refers to a standard value.
			/// </summary>
			private static void PrepareCustomFieldsDto(ref DataContainer<DataRecord<CustomFieldData>> fields, Func<EntityId, EntityId> resolveDefinitionId, Func<EntityId?, EntityId?> resolveValueId)
			{
				for (var i = 0; i < fields.Count; i++)
				{
					ref var field = ref fields.Items[i];
					field.Id = resolveDefinitionId(field.Id);
					field.Data.ValueId = resolveValueId(field.Data.ValueId);
				}
			}

			#endregion
		}
	}
}
