/*
 * Models a library algorithm: a formula, an ordered collection of burden cost elements, COM
 * definitions, and six total-element references (TotalOverhead, TotalGA, TotalCost, TotalFee,
 * TotalCAS, TotalPrice). Data comes in through UpdateContent from an AlgorithmData record, split
 * into Master and Master1 sections by data flags. It goes out through PushContent, where each
 * total element is stored as its position in the burden cost element collection. Edits are
 * detected by comparing the original and current data buffers. Change validates a correspondence
 * between old and new elements, checks rate-modifier and project-mapping constraints, runs a
 * server command and reloads the content. CanSafeSwitch decides whether a consumer can move from
 * one algorithm to another by comparing element types position by position.
 */
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using static VALNOTEC.ProPricer.Data.Core.ServerCommand;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Operations;
using VALNOTEC.ProPricer.Model.Pricing;
using VALNOTEC.ProPricer.Model.Pricing.Core;
using System;
using System.Collections.Generic;

namespace VALNOTEC.ProPricer.Model
{
	[BODescriptorType(typeof(Algorithm.Descriptor))]
	[BMDefaultDataFlags(Algorithm.DataFlags.All)]
	[BOBaseModelType(typeof(BOBaseModel.Table))]
	public class Algorithm : Core.EntityModels.UniqueNamedEntity<Library, AlgorithmCollection, Algorithm, AlgorithmData, AlgorithmDataBuffer, BOEditContext<AlgorithmDataBuffer>>.BMObject, ICurrentTable, IAlgorithm, IFolderItem, ICopyProcessor<Algorithm, CopyOptions>, ICopyable<Algorithm>, IAccessTagTarget, IAccessTagNode
	{
		/// <summary>
		/// Rebuilt as a whole in UpdateContent when Master1 data arrives; the six total-element
		/// references in the data buffer point at members of this collection.
		/// </summary>
		internal BurdenCostElementCollection burdenCostElements;
		COMDefinitionCollection comDefinitions;

		public bool IsCurrent
		{
			get
			{
				// Current is tracked by the parent collection. Setting this to false clears the
				// current item only if this algorithm is current.
				return this == parentCollection.Current;
			}
			set
			{
				if (value || this == parentCollection.Current)
					parentCollection.SetCurrent(value ? this : null);
			}
		}

		ICurrentTableContainer ICurrentTable.Container => parentCollection;

		/// <summary>
		/// Clears the collection's current field directly, so the collection does not keep pointing
		/// at a disposed algorithm.
		/// </summary>
		protected sealed override void OnDispose()
		{
			if (parentCollection.current == this)
				parentCollection.current = null;
			base.OnDispose();
		}

		#region Object management

		private Algorithm()
		{
		}

		protected override void OnInitializeNew()
		{
			base.OnInitializeNew();
			BOStandardDataBuffer.InitializeNew(dataBuffer);
		}

		/// <summary>
		/// Standard fields are applied first, then the Master section (folder and original name),
		/// then the Master1 section (content). Each section is applied only when its flag is set on
		/// the source.
		/// </summary>
		protected override void UpdateContent(AlgorithmData source)
		{
			BOStandardDataBuffer.UpdateContent(dataBuffer, source);

			if (source.dataFlags[CoreDataFlags.Master])
			{
				// A source without a FolderId leaves the algorithm with no parent folder.
				dataBuffer.ParentFolder = source.FolderId.HasValue ? ParentLibrary.Folders.Resolve(source.FolderId.Value) : null;
				dataBuffer.OriginalName = source.OriginalName;
			}

			if (source.dataFlags[CoreDataFlags.Master1])
			{
				// The collection must be rebuilt before the GetElement calls below, because they
				// index into it by position.
				this.burdenCostElements = new BurdenCostElementCollection(this, source.BurdenCostElements);
				this.comDefinitions = new COMDefinitionCollection(this, source.COMDefinitions);
				// Which GetElement overload runs depends on the position field's type: a null
				// short? gives a null element, while a plain short always indexes into the
				// collection.
				this.dataBuffer.TotalOverheadElement = GetElement(source.TotalOverheadPosition);
				this.dataBuffer.TotalGAElement = GetElement(source.TotalGAPosition);
				this.dataBuffer.TotalCostElement = GetElement(source.TotalCostPosition);
				this.dataBuffer.TotalFeeElement = GetElement(source.TotalFeePosition);
				this.dataBuffer.TotalCASElement = GetElement(source.TotalCASPosition);
				this.dataBuffer.TotalPriceElement = GetElement(source.TotalPricePosition);
				// Dropping the cached calculator makes the next GetCalculator build a new one
				// against the reloaded elements and formula.
				this.calculator = null;
				// Only PP89-format sources have their formula converted; any other format is taken
				// unchanged.
				if (source.Format == AlgorithmFormatType.PP89)
				{
					this.dataBuffer.Formula = PP89FormulaConverter.Invoke(source);
				}
				else
					this.dataBuffer.Formula = source.Formula;
			}

			base.UpdateContent(source);
		}

		protected override void PushContent(AlgorithmData target)
		{
			// PushContent mirrors UpdateContent section by section, writing only the sections
			// whose flags are set on the target.
			BOStandardDataBuffer.PushContent(dataBuffer, target);

			if (target.dataFlags[CoreDataFlags.Master])
			{
				// With no parent folder, target.FolderId is left as it was rather than being
				// written.
				if (dataBuffer.ParentFolder != null)
					target.FolderId = dataBuffer.ParentFolder.Id;
				target.OriginalName = dataBuffer.OriginalName;
			}

			if (target.dataFlags[CoreDataFlags.Master1])
			{
				target.Formula = dataBuffer.Formula;
				// The format is always written as PP92, so a PP89 source converted on load is
				// pushed back in PP92 form.
				target.Format = AlgorithmFormatType.PP92;
				// Elements are appended in collection order, so the positions written below match
				// the indices that GetElement uses on reload.
				foreach (BurdenCostElement element in burdenCostElements)
					target.BurdenCostElements.Add(element.data);

				foreach (COMDefinition item in this.comDefinitions)
					target.COMDefinitions.Add(item.data);

				GetPosition(dataBuffer.TotalOverheadElement, out target.TotalOverheadPosition);
				GetPosition(dataBuffer.TotalGAElement, out target.TotalGAPosition);
				GetPosition(dataBuffer.TotalCostElement, out target.TotalCostPosition);
				GetPosition(dataBuffer.TotalFeeElement, out target.TotalFeePosition);
				GetPosition(dataBuffer.TotalCASElement, out target.TotalCASPosition);
				GetPosition(dataBuffer.TotalPriceElement, out target.TotalPricePosition);
			}

			base.PushContent(target);
		}

		BurdenCostElement GetElement(short? position) => position.HasValue ? burdenCostElements[position.Value] : null;

		BurdenCostElement GetElement(short position) => burdenCostElements[position];

		/// <summary>
		/// A null element yields a null position; for example, no TotalCAS element gives
		/// TotalCASPosition = null.
		/// </summary>
		static void GetPosition(BurdenCostElement element, out short? position) => position = (short?)element?.Position;

		/// <summary>
		/// The non-nullable overload dereferences the element, so it needs a non-null element.
		/// </summary>
		static void GetPosition(BurdenCostElement element, out short position) => position = (short)element.Position;

		/// <summary>
		/// Master is marked modified when the standard fields or the parent folder differ; Master1
		/// when the formula or any of the six total elements differ.
		/// </summary>
		protected override void UpdateModificationFlags()
		{
			editContext.SetModificationFlags(CoreDataFlags.Master, !MasterDataEquals(editContext.OriginalDataBuffer, dataBuffer));
			editContext.SetModificationFlags(CoreDataFlags.Master1, !ContentDataEquals(editContext.OriginalDataBuffer, dataBuffer));
			base.UpdateModificationFlags();
		}

		static bool MasterDataEquals(AlgorithmDataBuffer x, AlgorithmDataBuffer y)
		{
			return BOStandardDataBuffer.Equals(x, y) && x.ParentFolder == y.ParentFolder;
		}

		static bool ContentDataEquals(AlgorithmDataBuffer x, AlgorithmDataBuffer y)
		{
			return x.Formula == y.Formula && x.TotalCASElement == y.TotalCASElement && x.TotalCostElement == y.TotalCostElement && x.TotalFeeElement == y.TotalFeeElement && x.TotalGAElement == y.TotalGAElement && x.TotalOverheadElement == y.TotalOverheadElement && x.TotalPriceElement == y.TotalPriceElement;
		}
		#endregion

		#region Object validation

		/// <summary>
		/// Shared by every instance: a name is required and must be unique, and a TotalPrice
		/// element is required.
		/// </summary>
		static readonly BOValidationRule[] rules = new BOValidationRule[]
		{
			new BORequiredPropertyRule(NameProperty.GetDescriptor()),
			new BOUniqueNameRule(NameProperty.GetDescriptor()),
			new BORequiredPropertyRule(TotalPriceElementProperty.GetDescriptor())
		};

		protected override BOValidationRule[] GetValidationRules()
		{
			return rules;
		}
		#endregion

		#region Properties

		/// <summary>
		/// Content is an alias for Master1; All combines Master, AccessTags and Master1 and is the
		/// default set named in the class attributes.
		/// </summary>
		internal new sealed class DataFlags : BusinessEntity.DataFlags
		{
			internal const CoreDataFlags Content = CoreDataFlags.Master1;
			internal const CoreDataFlags AccessTags = CoreDataFlags.AccessTags;
			internal new const CoreDataFlags All = CoreDataFlags.Master | CoreDataFlags.AccessTags | CoreDataFlags.Master1;

			private DataFlags()
			{
			}
		}

		/// <summary>
		/// Maps each property id to its shared descriptor instance; any id not listed falls through
		/// to the base descriptor.
		/// </summary>
		sealed class Descriptor : BODescriptor
		{
			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				if (propertyId == PropertyIds.Name)
					return NameProperty.GetDescriptor();
				if (propertyId == PropertyIds.Description)
					return DescriptionProperty.GetDescriptor();
				if (propertyId == PropertyIds.ParentFolder)
					return ParentFolderProperty.GetDescriptor();
				if (propertyId == PropertyIds.Formula)
					return FormulaProperty.GetDescriptor();
				if (propertyId == PropertyIds.TotalOverhead)
					return TotalOverheadElementProperty.GetDescriptor();
				if (propertyId == PropertyIds.TotalGA)
					return TotalGAElementProperty.GetDescriptor();
				if (propertyId == PropertyIds.TotalCost)
					return TotalCostElementProperty.GetDescriptor();
				if (propertyId == PropertyIds.TotalFee)
					return TotalFeeElementProperty.GetDescriptor();
				if (propertyId == PropertyIds.TotalCAS)
					return TotalCASElementProperty.GetDescriptor();
				if (propertyId == PropertyIds.TotalPrice)
					return TotalPriceElementProperty.GetDescriptor();

				return base.GetPropertyDescriptor(propertyId);
			}
		}

		/// <summary>
		/// Each property descriptor is a singleton with a private constructor, reached only through
		/// GetDescriptor.
		/// </summary>
		public sealed class NameProperty : BONamePropertyDescriptor<Algorithm>
		{
			static readonly NameProperty sharedDescriptor = new NameProperty();

			public static NameProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			/// <summary>
			/// The private constructor leaves sharedDescriptor as the only instance.
			/// </summary>
			private NameProperty()
			{
			}

			protected override BOPropertyValue<string> CoreGetValue(Algorithm component)
			{
				return component.dataBuffer.Name;
			}

			/// <summary>
			/// Writes the buffer directly; checks such as required and unique-name come from the
			/// validation rules, not from here.
			/// </summary>
			protected override void CoreSetValue(Algorithm component, BOPropertyValue<string> value)
			{
				component.dataBuffer.Name = value.Value;
			}
		}

		/// <summary>
		/// Follows the same singleton pattern as NameProperty, backed by the buffer's Description.
		/// </summary>
		public sealed class DescriptionProperty : BODescriptionPropertyDescriptor<Algorithm>
		{
			static readonly DescriptionProperty sharedDescriptor = new DescriptionProperty();

			public static DescriptionProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private DescriptionProperty()
			{
			}

			protected override BOPropertyValue<string> CoreGetValue(Algorithm component)
			{
				return component.dataBuffer.Description;
			}

			protected override void CoreSetValue(Algorithm component, BOPropertyValue<string> value)
			{
				component.dataBuffer.Description = value.Value;
			}
		}

		public string Name
		{
			get => NameProperty.GetDescriptor().GetValue(this);
			set => NameProperty.GetDescriptor().SetValue(this, value);
		}

		public string Description
		{
			get => DescriptionProperty.GetDescriptor().GetValue(this);
			set => DescriptionProperty.GetDescriptor().SetValue(this, value);
		}

		public Folder ParentFolder
		{
			get => ParentFolderProperty.GetDescriptor().GetValue(this);
			set => ParentFolderProperty.GetDescriptor().SetValue(this, value);
		}

		FolderCategory IFolderItem.ParentFolderType => FolderCategory.Algorithm;

		/// <summary>
		/// Overrides only the getter and reports the value as required; in this class the formula
		/// reaches the buffer only through UpdateContent.
		/// </summary>
		public sealed class FormulaProperty : BOPlainTextPropertyDescriptor<Algorithm>
		{
			static readonly FormulaProperty sharedDescriptor = new FormulaProperty();

			public static FormulaProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private FormulaProperty() : base(PropertyIds.Formula)
			{
			}

			protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
			{
				return true;
			}

			protected override BOPropertyValue<string> CoreGetValue(Algorithm component)
			{
				return component.dataBuffer.Formula;
			}
		}

		/// <summary>
		/// Read-only; the formula changes only when content is loaded or an algorithm change is
		/// applied.
		/// </summary>
		public string Formula => FormulaProperty.GetDescriptor().GetValue(this);

		/// <summary>
		/// The six total-element descriptors are identical except for their property id and the
		/// buffer field they read.
		/// </summary>
		public sealed class TotalOverheadElementProperty : BOTotalBurdenCostElementPropertyDescriptor
		{
			static readonly TotalOverheadElementProperty sharedDescriptor = new TotalOverheadElementProperty();

			public static TotalOverheadElementProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private TotalOverheadElementProperty() : base(PropertyIds.TotalOverhead)
			{
			}

			protected override BOPropertyValue<BurdenCostElement> CoreGetValue(Algorithm component)
			{
				return component.dataBuffer.TotalOverheadElement;
			}
		}

		public sealed class TotalGAElementProperty : BOTotalBurdenCostElementPropertyDescriptor
		{
			static readonly TotalGAElementProperty sharedDescriptor = new TotalGAElementProperty();

			public static TotalGAElementProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private TotalGAElementProperty() : base(PropertyIds.TotalGA)
			{
			}

			protected override BOPropertyValue<BurdenCostElement> CoreGetValue(Algorithm component)
			{
				return component.dataBuffer.TotalGAElement;
			}
		}

		public sealed class TotalCostElementProperty : BOTotalBurdenCostElementPropertyDescriptor
		{
			static readonly TotalCostElementProperty sharedDescriptor = new TotalCostElementProperty();

			public static TotalCostElementProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private TotalCostElementProperty() : base(PropertyIds.TotalCost)
			{
			}

			protected override BOPropertyValue<BurdenCostElement> CoreGetValue(Algorithm component)
			{
				return component.dataBuffer.TotalCostElement;
			}
		}

		public sealed class TotalFeeElementProperty : BOTotalBurdenCostElementPropertyDescriptor
		{
			static readonly TotalFeeElementProperty sharedDescriptor = new TotalFeeElementProperty();

			public static TotalFeeElementProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private TotalFeeElementProperty() : base(PropertyIds.TotalFee)
			{
			}

			protected override BOPropertyValue<BurdenCostElement> CoreGetValue(Algorithm component)
			{
				return component.dataBuffer.TotalFeeElement;
			}
		}

		public sealed class TotalCASElementProperty : BOTotalBurdenCostElementPropertyDescriptor
		{
			static readonly TotalCASElementProperty sharedDescriptor = new TotalCASElementProperty();

			public static TotalCASElementProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private TotalCASElementProperty() : base(PropertyIds.TotalCAS)
			{
			}

			protected override BOPropertyValue<BurdenCostElement> CoreGetValue(Algorithm component)
			{
				return component.dataBuffer.TotalCASElement;
			}
		}

		public sealed class TotalPriceElementProperty : BOTotalBurdenCostElementPropertyDescriptor
		{
			static readonly TotalPriceElementProperty sharedDescriptor = new TotalPriceElementProperty();

			public static TotalPriceElementProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private TotalPriceElementProperty() : base(PropertyIds.TotalPrice)
			{
			}

			protected override BOPropertyValue<BurdenCostElement> CoreGetValue(Algorithm component)
			{
				return component.dataBuffer.TotalPriceElement;
			}
		}

		/// <summary>
		/// The total-element getters check accessibility and then read the buffer directly, without
		/// going through their descriptors.
		/// </summary>
		public BurdenCostElement TotalOverheadElement
		{
			get
			{
				EnsureIsAccessible();
				return dataBuffer.TotalOverheadElement;
			}
		}

		public BurdenCostElement TotalGAElement
		{
			get
			{
				EnsureIsAccessible();
				return dataBuffer.TotalGAElement;
			}
		}

		public BurdenCostElement TotalCostElement
		{
			get
			{
				EnsureIsAccessible();
				return dataBuffer.TotalCostElement;
			}
		}

		public BurdenCostElement TotalFeeElement
		{
			get
			{
				EnsureIsAccessible();
				return dataBuffer.TotalFeeElement;
			}
		}

		public BurdenCostElement TotalCASElement
		{
			get
			{
				EnsureIsAccessible();
				return dataBuffer.TotalCASElement;
			}
		}

		public BurdenCostElement TotalPriceElement
		{
			get
			{
				EnsureIsAccessible();
				return dataBuffer.TotalPriceElement;
			}
		}

		/// <summary>
		/// Returns the collection instance from the last Master1 load; a later load swaps in a new
		/// instance.
		/// </summary>
		public BurdenCostElementCollection BurdenCostElements
		{
			get
			{
				EnsureIsAccessible();
				return burdenCostElements;
			}
		}

		public COMDefinitionCollection COMDefinitions
		{
			get
			{
				EnsureIsAccessible();
				return comDefinitions;
			}
		}

		/// <summary>
		/// These interface members return the collection fields without the EnsureIsAccessible
		/// check; the interface totals below go through the public getters, which do check.
		/// </summary>
		IBurdenCostElementCollection<IBurdenCostElement> IAlgorithm.BurdenCostElements => burdenCostElements;
		ICOMDefinitionCollection<ICOMDefinition> IAlgorithm.COMDefinitions => comDefinitions;

		IBurdenCostElement IAlgorithm.TotalOverheadElement => TotalOverheadElement;
		IBurdenCostElement IAlgorithm.TotalGAElement => TotalGAElement;
		IBurdenCostElement IAlgorithm.TotalCostElement => TotalCostElement;
		IBurdenCostElement IAlgorithm.TotalFeeElement => TotalFeeElement;
		IBurdenCostElement IAlgorithm.TotalCASElement => TotalCASElement;
		IBurdenCostElement IAlgorithm.TotalPriceElement => TotalPriceElement;

		#endregion

		/// <summary>
		/// The rate-table overloads below ignore rate modifiers but not cost level; the
		/// work-schedule overload ignores cost level but not rate modifiers.
		/// </summary>
		public bool CanSafeSwitchTo(Algorithm other, bool ignoreCostLevel = false, bool ignoreRateModifier = false)
		{
			return CanSafeSwitch(this, other, ignoreCostLevel, ignoreRateModifier);
		}

		internal bool CanSafeSwitchTo(Algorithm other, BurdenRateTable forTable)
		{
			return CanSafeSwitch(this, other, false, true, forBurdenRateTable: forTable);
		}

		internal bool CanSafeSwitchTo(Algorithm other, IResourceRateTable forTable)
		{
			return CanSafeSwitch(this, other, false, true, forDirectRateTable: forTable);
		}

		internal bool CanSafeSwitchTo(Algorithm other, WorkScheduleTable forTable)
		{
			return CanSafeSwitch(this, other, true, false, forWorkScheduleTable: forTable);
		}

		/// <summary>
		/// An identical pair or a null source always passes, and a null target always fails.
		/// Otherwise both must have the same element count and each pair of types at the same index
		/// must be compatible; for example, 3 elements against 4 returns false before any type is
		/// compared.
		/// </summary>
		static bool CanSafeSwitch(Algorithm from, Algorithm to, bool ignoreCostLevel = false, bool ignoreRateModifier = false, BurdenRateTable forBurdenRateTable = null, IResourceRateTable forDirectRateTable = null, WorkScheduleTable forWorkScheduleTable = null)
		{
			if (from == to)
				return true;

			if (from == null)
				return true;

			if (to == null)
				return false;

			BurdenCostElementCollection fromElements = from.BurdenCostElements;
			BurdenCostElementCollection toElements = to.BurdenCostElements;

			if (fromElements.Count != toElements.Count)
				return false;

			for (int i = 0; i < toElements.Count; i++)
			{
				if (!fromElements[i].Type.CanSafeSwitchTo(toElements[i].Type, ignoreCostLevel, ignoreRateModifier))
					return false;
			}

			// The project check runs only when a burden or direct rate table is given, and is
			// skipped (returning true) when the algorithm is not used through a proposal that
			// belongs to a project item.
			if (forBurdenRateTable != null || forDirectRateTable != null)
			{
				Proposal proposal = from.Parent.ParentProposal;

				if (proposal == null)
					return true;

				ProjectItem item = proposal.ParentProjectItem;

				if (item == null)
					return true;

				// Opening the proposal within a scope makes its algorithm and tables readable for
				// the comparisons below; the scope is disposed when the block ends.
				using (var scope = new OpenScope())
				{
					scope.Open(proposal);

					if (from != proposal.Algorithm)
						return true;

					// The burden table counts as in use if it is either the proposal's own burden
					// table or the one referenced by its direct rate table.
					if (forBurdenRateTable != null && forBurdenRateTable != proposal.BurdenRateTable && forBurdenRateTable != proposal.DirectRateTable.BurdenRateTable)
						return true;

					// The direct table counts as in use if it is the proposal's direct table or a
					// base of it.
					if (forDirectRateTable != null && forDirectRateTable != proposal.DirectRateTable && !forDirectRateTable.IsBaseOf(proposal.DirectRateTable))
						return true;

					if (forWorkScheduleTable != null && forWorkScheduleTable != proposal.WorkScheduleTable)
						return true;

					Project project = scope.Open(item.Parent);

					// Mapped positions index into the target's elements; for example, a mapping
					// {0, 2} requires toElements[0] and toElements[2] to be printable.
					foreach (ProjectCostElement element in project.CostElements.items)
					{
						if (element.DataBuffer.Mappings.TryGetValue(item, out var mapping))
						{
							foreach (int position in mapping)
							{
								if (!toElements[position].IsPrintable)
									return false;
							}
						}
					}
				}
			}

			return true;
		}

		#region Object usage

		protected override ObjectUsageInfo GetUsageInfoCore()
		{
			return new UsageInfo(this);
		}

		/// <summary>
		/// Works out whether anything references the algorithm and which burden rate tables and
		/// work schedule tables name it as their algorithm.
		/// </summary>
		sealed class UsageInfo : ObjectUsageInfo
		{
			public UsageInfo(Algorithm target) : base(target, null)
			{
				using (Workspace.SynchronizationScope scope = target.OpenSynchronizationScope())
				{
					// Both table collections are loaded before HasActiveReferences, so their
					// references to this algorithm are counted.
					target.Parent.BurdenRateTables.EnsureIsLoaded();
					target.Parent.WorkScheduleTables.EnsureIsLoaded();
					IsUsed = target.HasActiveReferences();
				}
			}

			/// <summary>
			/// Builds one area per table type and fills its rows with the name and description of
			/// each table whose Algorithm is the target. An area's container is created only when
			/// the first matching table is found.
			/// </summary>
			protected override DequeBuffer<ObjectUsageAreaInfo> GetInfoCore()
			{
				Algorithm target = (Algorithm)Target;
				ObjectUsageAreaInfo areaInfo = new ObjectUsageAreaInfo() { Type = CoreComponentType.BurdenRateTable };
				StringField[] info = null;

				foreach (BurdenRateTable item in target.Parent.BurdenRateTables.items)
				{
					if (item.Algorithm == target)
					{
						if (areaInfo.LocationInfo == null)
						{
							// The row array is created together with the container and reused for
							// every following row of that area.
							Initialize(ref areaInfo);
							info = new StringField[] { new StringField(), new StringField() };
						}

						info[0].Value = item.Name;
						info[1].Value = item.Description;
						areaInfo.LocationInfo.AddItem(info);
					}
				}

				DequeBuffer<ObjectUsageAreaInfo> areaInfoList = null;

				if (areaInfo.LocationInfo != null)
				{
					areaInfoList.Add(areaInfo);
				}

				// A fresh area is started for work schedule tables, so the first match creates a
				// new container and a new row array.
				areaInfo = new ObjectUsageAreaInfo() { Type = CoreComponentType.WorkScheduleTable };

				foreach (WorkScheduleTable item in target.Parent.WorkScheduleTables.items)
				{
					if (item.Algorithm == target)
					{
						if (areaInfo.LocationInfo == null)
						{
							Initialize(ref areaInfo);
							info = new StringField[] { new StringField(), new StringField() };
						}

						info[0].Value = item.Name;
						info[1].Value = item.Description;
						areaInfo.LocationInfo.AddItem(info);
					}
				}

				if (areaInfo.LocationInfo != null)
				{
					areaInfoList.Add(areaInfo);
				}

				return areaInfoList;
			}

			/// <summary>
			/// Types the container's two columns from the first two location properties of the area
			/// type, matching the two-field rows added above.
			/// </summary>
			static void Initialize(ref ObjectUsageAreaInfo info)
			{
				ObjectUsageLocationPropertySet set = ObjectUsageLocationDescriptor.GetProperties(info.Type);
				info.LocationInfo = new GenericDataContainer(new Type[] { set[0].DataType, set[1].DataType });
			}
		}
		#endregion

		/// <summary>
		/// Built lazily by GetCalculator and discarded by UpdateContent whenever content is
		/// reloaded.
		/// </summary>
		PricingCalculator calculator;

		internal PricingCalculator GetCalculator()
		{
			if (calculator == null)
				calculator = new PricingCalculator((IAlgorithm)this);
			return calculator;
		}

		#region Change Operations

		/// <summary>
		/// Requires an accessible, editable object that is not already editing, with no active
		/// transaction and valid options; constraint failures from EnsureCanChange throw before
		/// anything is sent to the server.
		/// </summary>
		public AlgorithmChangeAffected Change(AlgorithmChangeOptions options)
		{
			using (Workspace.SynchronizationScope scope = this.OpenSynchronizationScope())
			{
				EnsureIsAccessible();
				EnsureStateCondition(!StateIs(StateFlags.Editing));
				EnsureCanEdit();

				if (DataManager.ActiveTransaction != null)
					throw new InvalidOperationException();

				if (!ValidOptions(options))
					throw new InvalidOperationException();

				EnsureCanChange(options);

				AlgorithmChangeInfo info = new AlgorithmChangeInfo(this, options);

				AlgorithmChangeResult result;

				// The Editing flag covers only the server call and is cleared in finally, so a
				// failed command does not leave the object stuck in the editing state.
				SetStateFlags(StateFlags.Editing, true);

				try
				{
					result = DataManager.ExecuteServerCommand(new ChangeAlgorithm(Parent.Id, info));
				}
				finally
				{
					SetStateFlags(StateFlags.Editing, false);
				}

				// Content is reloaded and listeners are notified only after the server command
				// succeeds; an exception skips this and the result.
				OnChanged(info);

				return new AlgorithmChangeAffected(
					GetEntities(result.burdenRateTableIds, LibraryEntityManager.BurdenRateTable),
					GetEntities(result.directRateTableIds, LibraryEntityManager.ResourceRateTable.DirectRateTable),
					GetEntities(result.compositeRateTableIds, LibraryEntityManager.ResourceRateTable.CompositeRateTable),
					GetEntities(result.tmRateTableIds, LibraryEntityManager.ResourceRateTable.TMRateTable),
					GetEntities(result.workScheduleTableIds, LibraryEntityManager.WorkScheduleTable),
					GetEntities(result.proposalIds, SystemEntityManager.Proposal));
			}
		}

		/// <summary>
		/// Reloads content from the change info, which rebuilds the element collections and resets
		/// the calculator. It then raises the change event, whose context gathers other changed
		/// objects; those get ContentChanged after this algorithm does.
		/// </summary>
		internal void OnChanged(AlgorithmChangeInfo info)
		{
			UpdateContent(info.Algorithm.Data);

			AlgorithmChangedContext context = new AlgorithmChangedContext(info);
			OnAlgorithmChanged(this, context);
			ContentChanged();

			foreach (CoreObject item in context.changedObjects)
				item.ContentChanged();
		}

		/// <summary>
		/// Ids that no longer resolve are skipped, so the list can be shorter than idSet.
		/// </summary>
		static List<T> GetEntities<T>(DequeBuffer<EntityId> idSet, Core.Managers.BOManager<T> manager) where T : class, ICoreObject, IIdProvider
		{
			List<T> list = new List<T>(idSet.Count);

			foreach (EntityId id in idSet)
			{
				T entity = manager.TryResolveInternal(id);
				if (entity != null)
					list.Add(entity);
			}

			return list;
		}

		/// <summary>
		/// The correspondence needs one entry per current element, and no entry may reach past the
		/// new element list. For example, with 3 current and 4 new elements, map {0,1,3} passes and
		/// {0,1,4} fails.
		/// </summary>
		bool ValidOptions(AlgorithmChangeOptions options)
		{
			return options.Info != null &&
				options.Correspondence != null &&
				options.Correspondence.Count == this.BurdenCostElements.Count &&
				!(bool)Algorithms.Find(options.Correspondence.Map, item => item >= options.Info.Elements.Count);
		}

		/// <summary>
		/// The rate-modifier check always runs; the project-mapping check runs only when this
		/// algorithm is the algorithm of a proposal under a project item.
		/// </summary>
		void EnsureCanChange(AlgorithmChangeOptions options)
		{
			if (!CanChangeRateModifiers(options))
				throw new BOException(this, BOPropertyExceptionMessage.CannotChangeAlgorithm_RateModifiersConflict);

			Proposal proposal = this.Parent.ParentProposal;
			if (proposal == null)
				return;

			ProjectItem item = proposal.ParentProjectItem;
			if (item == null)
				return;

			using (var scope = new OpenScope())
			{
				scope.Open(proposal);

				if (this != proposal.Algorithm)
					return;

				Project project = scope.Open(item.Parent);

				// Every position a project cost element maps for this item must stay valid under
				// the new correspondence.
				foreach (ProjectCostElement element in project.CostElements.items)
				{
					if (element.DataBuffer.Mappings.TryGetValue(item, out var mapping))
					{
						foreach (int position in mapping)
						{
							if (!IsValidProjectCostElementMapping(position, options))
								throw new BOException(this, BOPropertyExceptionMessage.CannotChangeAlgorithm_UsedInProject);
						}
					}
				}
			}
		}

		/// <summary>
		/// Checks locally that each current rate modifier maps to a distinct rate modifier in the
		/// new element list; flags marks new positions already taken. Without a conflict it returns
		/// true without asking the server.
		/// </summary>
		bool CanChangeRateModifiers(AlgorithmChangeOptions options)
		{
			System.Collections.BitArray flags = new System.Collections.BitArray(options.Info.Elements.Count);
			bool conflict = false;

			for (int i = 0; i < this.burdenCostElements.Count; i++)
			{
				if (this.burdenCostElements[i].Type.IsRateModifier())
				{
					int newPosition = options.Correspondence[i];
					// For example, if current elements 1 and 2 are both rate modifiers mapped to
					// new position 5, element 2 finds flags[5] already set and a conflict is
					// recorded.
					if (flags[newPosition] || !options.Info.Elements[newPosition].Type.IsRateModifier())
					{
						conflict = true;
						break;
					}
					flags[newPosition] = true;
				}
			}

			if (conflict)
			{
				// Works on a copy so the caller's correspondence map is not changed.
				int[] correspondences = new int[options.Correspondence.Map.Length];
				options.Correspondence.Map.CopyTo(correspondences, 0);

				for (int i = 0; i < correspondences.Length; i++)
				{
					if (this.burdenCostElements[i].Type.IsRateModifier())
					{
						// Rate modifiers mapped to a non-rate-modifier are sent as -1; the server
						// then decides whether the change is allowed.
						if (!options.Info.Elements[correspondences[i]].Type.IsRateModifier())
							correspondences[i] = -1;
					}
				}

				return DataManager.ExecuteServerCommand(new CanChangeAlgorithmRateModifiers(id, correspondences)).Value;
			}

			return true;
		}

		/// <summary>
		/// A mapped position must keep its own index and land on a printable new element. For
		/// example, position 2 mapped to 3 fails, and position 2 mapped to 2 passes only if new
		/// element 2 is printable.
		/// </summary>
		static bool IsValidProjectCostElementMapping(int position, AlgorithmChangeOptions options)
		{
			if (position != options.Correspondence.Map[position])
				return false;

			if (!options.Info.Data.BurdenCostElements[position].Printable)
				return false;

			return true;
		}
		#endregion

		#region Copy/Import operations

		public void CopyTo(Algorithm target)
		{
			this.DoCopyTo(target, CopyOptions.Default);
		}

		public void CopyTo(Algorithm target, CopyOptions options)
		{
			this.DoCopyTo(target, options);
		}

		/// <summary>
		/// Does nothing unless content copying is requested, and only accepts a new target; the
		/// exported content is imported with no extra data flags.
		/// </summary>
		void ICopyProcessor<Algorithm, CopyOptions>.CopyTo(Algorithm target, CopyOptions options)
		{
			if (!options.Content)
				return;

			if (!target.IsNew())
				throw new NotSupportedException();

			target.ImportContent(ExportContent(), CoreDataFlags.None);
		}
		#endregion

		#region Access tags

		/// <summary>
		/// Allowed only on a new object; imports the info's data including the AccessTags section.
		/// </summary>
		public void ApplyInfo(AlgorithmInfo info)
		{
			using (Workspace.SynchronizationScope scope = this.OpenSynchronizationScope())
			{
				EnsureStateCondition(IsNew());
				ImportContent(info.Data, CoreDataFlags.AccessTags);
			}
		}

		public AccessTagSet AccessTags
		{
			get
			{
				return this.CoreGetAccessTags();
			}
		}

		/// <summary>
		/// Passes the set to the shared access-tag handling; reading goes through CoreGetAccessTags
		/// in the same way.
		/// </summary>
		public void SetAccessTags(SetBuffer<AccessTag> accessTags)
		{
			this.CoreSetAccessTags(accessTags);
		}
		#endregion
	}
}
