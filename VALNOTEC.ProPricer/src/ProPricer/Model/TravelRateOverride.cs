/*
 * Holds one travel item's rate override inside a travel rate table: an optional description, flat
 * rates per expense (up to three rate types each), and timescaled escalations and discrete rates.
 * UpdateContent loads stored TravelRateOverrideData into the data buffer and the expense objects,
 * and PushContent writes them back, each part gated by a data flag: Master for travel and
 * description, Detail for flat expense rates, Detail2 for escalations, Detail1 for discrete rates.
 * ExpenseCollection creates an Expense per library expense definition on demand, and each Expense
 * owns an ExpenseRateDefinition per supported rate type. Edit, save, delete and dispose steps run
 * on the expense collection's accessible rate definitions before the base class handles the
 * override. Copying exports content, remaps expense ids to the target library, drops rental car
 * rate types the target proposal disables, and imports the result.
 */
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Configuration;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Operations;
using VALNOTEC.ProPricer.Model.Replication;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace VALNOTEC.ProPricer.Model
{
	[BODescriptorType(typeof(Descriptor))]
	[BOBaseModelType(typeof(BOBaseModel.RateOverride))]
	public sealed class TravelRateOverride : Core.EntityModels.RateOverride<TravelRateOverrideCollection, TravelRateOverride, TravelRateOverrideData, TravelRateOverrideDataBuffer, BOEditContext<TravelRateOverrideDataBuffer>>.BMObject, ICopyProcessor<TravelRateOverride, CopyOptions>, ICopyable<TravelRateOverride>, ILibraryReferenceContainer
	{
		/// <summary>
		/// Gives the raw detail flags their meaning here: Detail carries flat expense rates,
		/// Detail2 escalations, Detail1 discrete rates; the rest of the file tests the
		/// CoreDataFlags values directly.
		/// </summary>
		internal sealed class DataFlags : BusinessEntity.DataFlags
		{
			internal const CoreDataFlags Expenses = CoreDataFlags.Detail;
			internal const CoreDataFlags Escalations = CoreDataFlags.Detail2;
			internal const CoreDataFlags DiscreteRates = CoreDataFlags.Detail1;
			/// <summary>
			/// Master plus all three detail groups, i.e. a full load or save of the override.
			/// </summary>
			internal const CoreDataFlags All = Master | Expenses | DiscreteRates | Escalations;

			private DataFlags()
			{
			}
		}

		public sealed class Properties : BusinessObject.Properties
		{
			private Properties()
			{
			}

			/// <summary>
			/// The description only counts as present while the Description override flag is set,
			/// so the flag and the text move together.
			/// </summary>
			public sealed class DescriptionProperty : BODescriptionPropertyDescriptor<TravelRateOverride>
			{
				private DescriptionProperty()
				{
				}

				[DebuggerStepThrough]
				public static DescriptionProperty GetDescriptor() => sharedDescriptor;

				/// <summary>
				/// Returns null while the override flag is clear, even if the buffer still holds
				/// older text.
				/// </summary>
				protected override BOPropertyValue<string> CoreGetValue(TravelRateOverride component) => component.dataBuffer.GetOverrideFlags(TravelRateOverrideFlags.Description) ? component.dataBuffer.Description : null;

				protected override void CoreSetValue(TravelRateOverride component, BOPropertyValue<string> value)
				{
					var db = component.dataBuffer;
					// The flag follows HasValue, so clearing the value turns the override off and
					// ActualDescription falls back to the travel's own description.
					db.Description = value.Value;
					db.SetOverrideFlags(TravelRateOverrideFlags.Description, value.HasValue);
				}

				private static readonly DescriptionProperty sharedDescriptor = new DescriptionProperty();
			}
		}

		private sealed class Descriptor : BODescriptor
		{
			private Descriptor()
			{
			}

			/// <summary>
			/// Indexed expense rate ids (Rate, Rate2, Rate3) are matched first; any other id goes
			/// to the base descriptor.
			/// </summary>
			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				IBOPropertyDescriptor result;
				if (Expense.TryGetPropertyDescriptor(propertyId, out result))
					return result;
				return base.GetPropertyDescriptor(propertyId);
			}
		}

		public abstract class Rules
		{
			/// <summary>
			/// No validation rules; GetRules hands out this same shared empty array on every call.
			/// </summary>
			static readonly BOValidationRule[] rules = new BOValidationRule[]
			{
			};

			internal Rules()
			{
			}

			internal static BOValidationRule[] GetRules()
			{
				return rules;
			}
		}

		/// <summary>
		/// A view over the library's expense definitions: Count and indexing follow Definitions,
		/// while Expense objects are built on first access and cached in itemMap.
		/// </summary>
		[DebuggerDisplay("Count = {Count}")]
		public sealed class ExpenseCollection : ICountProvider, IReadOnlyList<Expense>
		{
			/// <summary>
			/// Keyed by definition through Expense.DefinitionMapper, so each definition has at most
			/// one Expense.
			/// </summary>
			private KeyedSetBuffer<TravelExpenseDefinition, Expense> itemMap = new KeyedSetBuffer<TravelExpenseDefinition, Expense>(Expense.DefinitionMapper);

			internal ExpenseCollection(TravelRateOverride parent)
			{
				Parent = parent;
			}

			public TravelRateOverride Parent { get; }

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public TravelExpenseDefinitionCollection Definitions => Parent.GetLibrary().TravelExpenseDefinitions;

			/// <summary>
			/// The index is a position in the library definitions; the Expense is created if it
			/// does not exist yet.
			/// </summary>
			public Expense this[int index] => GetItem(Definitions[index]);

			public int Count
			{
				get
				{
					using (Parent.OpenAccessibleScope())
						return Definitions.Count;
				}
			}

			public IEnumerator<Expense> GetEnumerator()
			{
				// Yields one Expense per definition, creating any that are missing; each GetItem
				// call opens its own accessible scope.
				foreach (var definition in Definitions.Items())
					yield return GetItem(definition);
			}

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

			private Expense GetItem(TravelExpenseDefinition definition)
			{
				using (Parent.OpenAccessibleScope())
					return GetItemCore(definition);
			}

			/// <summary>
			/// Opens no scope; UpdateRateContent calls it directly while filling rate data.
			/// </summary>
			private Expense GetItemCore(TravelExpenseDefinition definition)
			{
				if (!itemMap.TryGetItem(definition, out var item))
					itemMap.Add(item = new Expense(this, definition));
				return item;
			}

			/// <summary>
			/// Each part loads only when its flag is present in the source, so a partial load
			/// leaves the other parts as they were.
			/// </summary>
			internal void UpdateContent(TravelRateOverrideData source)
			{
				if (source.dataFlags[CoreDataFlags.Detail])
					Parent.dataBuffer.UpdateExpenseContent(source);

				if (source.dataFlags[CoreDataFlags.Detail2])
					UpdateRateContent(from e in source.Escalations select (e.Key, e.Data), (target, content) => target.escalations.UpdateContent(content));

				if (source.dataFlags[CoreDataFlags.Detail1])
					UpdateRateContent(from e in source.DiscreteRates select (e.Key, e.Data), (target, content) => target.discreteRates.UpdateContent(content));
			}

			/// <summary>
			/// Groups the source rows by expense id, then by rate type, and hands each group to the
			/// matching rate definition. Example: rows (E1, Rate), (E1, Rate), (E1, Rate2) give
			/// E1's Rates two items and its Rates2 one. Every cached accessible rate definition not
			/// named in the source then receives the empty container, so data absent from the
			/// source is cleared rather than kept.
			/// </summary>
			private void UpdateRateContent<TRateData>(IEnumerable<(CoreTravelRateData.RateKey Key, TRateData Data)> sourceSet, Action<ExpenseRateDefinition, DataContainer<TRateData>> updateTarget) where TRateData: IDataUnit
			{
				var defs = Definitions;
				var container = new DataContainer<TRateData>();
				var receivedSet = new SetBuffer<ExpenseRateDefinition>();

				foreach (var itemSet in from e in sourceSet group e by e.Key.ExpenseId)
				{
					var definition = defs.Resolve(itemSet.Key);
					// Creates the Expense if needed, so the final loop below sees every definition
					// that received rows.
					var item = GetItemCore(definition);
					foreach (var rateSet in from t in itemSet group t by t.Key.RateType)
					{
						foreach (var t in rateSet)
							container.Add(t.Data);

						var rateDef = item.GetRateDefinition(rateSet.Key);
						updateTarget(rateDef, container);
						// One container is reused; emptying it keeps rows from leaking into the
						// next rate type and leaves it empty for the final loop.
						container.Items.Clear();

						receivedSet.Add(rateDef);
					}
				}

				foreach (var rateDef in GetRateDefinitions())
					if (!receivedSet.Contains(rateDef))
						updateTarget(rateDef, container);
			}

			/// <summary>
			/// Flat expense rates go through the data buffer; rate detail is gathered from every
			/// cached accessible rate definition and stored as rows keyed by expense id and rate
			/// type.
			/// </summary>
			internal void PushContent(TravelRateOverrideData target)
			{
				if (target.dataFlags[CoreDataFlags.Detail])
					Parent.dataBuffer.PushExpenseContent(target);

				if (target.dataFlags[CoreDataFlags.Detail1 | CoreDataFlags.Detail2])
				{
					foreach (var defn in GetRateDefinitions())
					{
						// A fresh value per definition so rows from the previous definition are
						// not carried over.
						var t = default(StandardRateDefinitionOverrideData);
						defn.PushContent(ref t, (CoreDataFlags)target.dataFlags);
						var key = new CoreTravelRateData.RateKey(defn.ParentExpense.Definition.Id, defn.RateType);

						// The outer test covers both flags; these inner checks decide which of the
						// two lists receives rows.
						if (target.dataFlags[CoreDataFlags.Detail2])
							foreach (var escalation in t.Escalations)
								target.Escalations.Add(new CoreTravelRateData.RateEscalation { Key = key, Data = escalation });

						if (target.dataFlags[CoreDataFlags.Detail1])
							foreach (var discreteRate in t.DiscreteRates)
								target.DiscreteRates.Add(new CoreTravelRateData.DiscreteRate { Key = key, Data = discreteRate });
					}
				}
			}

			private static bool ExpenseDataEquals(TravelRateOverrideDataBuffer x, TravelRateOverrideDataBuffer y) => x.ExpenseDataEquals(y);

			/// <summary>
			/// Detail is set by comparing flat expense data with the original buffer. Each rate
			/// definition then updates the shared context flags itself, so p1 and p2 latch any true
			/// result: if definition A changed escalations and B did not, Detail2 is true after A,
			/// may be false after B, and is restored to true at the end.
			/// </summary>
			internal void UpdateModificationFlags()
			{
				var ctx = Parent.EditContext;
				ctx.SetModificationFlags(CoreDataFlags.Detail, !ExpenseDataEquals(Parent.dataBuffer, ctx.OriginalDataBuffer));

				bool p2 = false;
				bool p1 = false;
				foreach (var defn in GetRateDefinitions())
				{
					defn.UpdateModificationFlags();
					if (ctx.ModificationFlags[CoreDataFlags.Detail2])
						p2 = true;

					if (ctx.ModificationFlags[CoreDataFlags.Detail1])
						p1 = true;
				}

				ctx.ModificationFlags[CoreDataFlags.Detail2] = p2;
				ctx.ModificationFlags[CoreDataFlags.Detail1] = p1;
			}

			/// <summary>
			/// Lifecycle steps below reach only rate definitions of Expense objects already created
			/// and whose definition is accessible.
			/// </summary>
			internal void InitializeEditContext()
			{
				foreach (var rateDef in GetRateDefinitions())
					rateDef.InitializeEditContext();
			}

			internal void DisposeEditContext(BOEditOperationResult editResult)
			{
				foreach (var rateDef in GetRateDefinitions())
					rateDef.DisposeEditContext(editResult);
			}

			internal void OnSave(Transaction transaction)
			{
				foreach (var rateDef in GetRateDefinitions())
					rateDef.OnSave(transaction);
			}

			internal void DeleteContent(IUndoContext undoContext)
			{
				foreach (var rateDef in GetRateDefinitions())
					rateDef.DeleteContent(undoContext);
			}

			/// <summary>
			/// Resolves the definitions of all flat expense entries in the buffer, then those of
			/// cached expenses that hold timescaled detail.
			/// </summary>
			internal void ResolveReferences(ProposalLibraryReferenceResolver resolver)
			{
				foreach (var item in Parent.dataBuffer.Expenses)
					resolver.Resolve(item.Definition);

				foreach (var item in GetItems())
					if (item.HasTimescaledRatesCore)
						resolver.Resolve(item.Definition);
			}

			/// <summary>
			/// Used by ContentCleared to decide whether any timescaled detail remains.
			/// </summary>
			internal bool AnyTimescaledRates()
			{
				return GetItems().Any(item => item.HasTimescaledRatesCore);
			}

			/// <summary>
			/// Only cached items are returned; definitions never accessed have no Expense and are
			/// skipped.
			/// </summary>
			private IEnumerable<Expense> GetItems()
			{
				return itemMap.Where(item => item.Definition.IsAccessible());
			}

			private IEnumerable<ExpenseRateDefinition> GetRateDefinitions()
			{
				return GetItems().SelectMany(item => item.RateDefinitionsCore);
			}
		}

		/// <summary>
		/// One expense of an override; rate values are read and written through indexed property
		/// descriptors keyed by the definition's Index, so validation and the property system see
		/// each expense's rates separately.
		/// </summary>
		public sealed class Expense : IBOComponent, ICurrencyProvider
		{
			/// <summary>
			/// Tries the three rate descriptor families in turn by base id.
			/// </summary>
			internal static bool TryGetPropertyDescriptor(BOPropertyId propertyId, out IBOPropertyDescriptor value)
			{
				if (Properties.RateProperty.TryGetDescriptor(propertyId, out value))
					return true;

				if (Properties.Rate2Property.TryGetDescriptor(propertyId, out value))
					return true;

				if (Properties.Rate3Property.TryGetDescriptor(propertyId, out value))
					return true;

				return false;
			}

			internal Expense(ExpenseCollection parentCollection, TravelExpenseDefinition definition)
			{
				ParentCollection = parentCollection;
				Definition = definition;

				// Rates always exists; Rates2 and Rates3 exist only when the definition supports
				// those rate types, otherwise they stay null.
				Rates = new ExpenseRateDefinition(this, TravelRateType.Rate);
				if (definition.SupportsRate2())
					Rates2 = new ExpenseRateDefinition(this, TravelRateType.Rate2);
				if (definition.SupportsRate3())
					Rates3 = new ExpenseRateDefinition(this, TravelRateType.Rate3);
			}

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			CoreObject IBOComponent.Component => Parent;

			public TravelRateOverride Parent => ParentCollection.Parent;

			public ExpenseCollection ParentCollection { get; }

			public TravelExpenseDefinition Definition { get; }
			public int Index => Definition.Index;

			/// <summary>
			/// The table element's expense at the same index supplies the standard values and the
			/// currency.
			/// </summary>
			public TravelRateTableElement.Expense Source => Parent.Source.Expenses[Index];

			public double? Rate
			{
				get => Properties.RateProperty.GetDescriptor(Index).GetNullableValue(Parent);
				set => Properties.RateProperty.GetDescriptor(Index).SetNullableValue(Parent, value);
			}
			public double ActualRate => Properties.RateProperty.GetDescriptor(Index).GetActualPropertyValue(Parent).Value;

			public double? Rate2
			{
				get => Properties.Rate2Property.GetDescriptor(Index).GetNullableValue(Parent);
				set => Properties.Rate2Property.GetDescriptor(Index).SetNullableValue(Parent, value);
			}
			public double ActualRate2 => Properties.Rate2Property.GetDescriptor(Index).GetActualPropertyValue(Parent).Value;

			public double? Rate3
			{
				get => Properties.Rate3Property.GetDescriptor(Index).GetNullableValue(Parent);
				set => Properties.Rate3Property.GetDescriptor(Index).SetNullableValue(Parent, value);
			}
			public double ActualRate3 => Properties.Rate3Property.GetDescriptor(Index).GetActualPropertyValue(Parent).Value;

			public Currency Currency => Source.Currency;

			/// <summary>
			/// True when a flat expense buffer exists or any defined rate type holds timescaled
			/// detail; read under a synchronization scope.
			/// </summary>
			public bool HasRates
			{
				get
				{
					using (Parent.OpenSynchronizationScope())
						return HasAnyRatesCore;
				}
			}

			internal bool HasAnyRatesCore => HasRatesCore || HasTimescaledRatesCore;
			/// <summary>
			/// True when the parent buffer returns an expense buffer for this definition.
			/// </summary>
			internal bool HasRatesCore => DataBufferCore != null;

			public ExpenseRateDefinition Rates { get; }
			public ExpenseRateDefinition Rates2 { get; }
			public ExpenseRateDefinition Rates3 { get; }

			/// <summary>
			/// Default type maps to Rates, Rate2 to Rates2, and any other non-default type to
			/// Rates3; the latter two can be null for definitions without support.
			/// </summary>
			public ExpenseRateDefinition GetRateDefinition(TravelRateType type)
			{
				if (!type.IsDefault())
				{
					if (type.IsRate2())
						return Rates2;

					return Rates3;
				}
				else
				{
					return Rates;
				}
			}

			/// <summary>
			/// RateDefinitions hides undefined rate types; RateDefinitionsCore yields every one
			/// that was created.
			/// </summary>
			public IEnumerable<ExpenseRateDefinition> RateDefinitions => RateDefinitionsCore.Where(item => !item.IsUndefined());
			internal IEnumerable<ExpenseRateDefinition> RateDefinitionsCore
			{
				get
				{
					yield return Rates;

					if (Rates2 != null)
						yield return Rates2;

					if (Rates3 != null)
						yield return Rates3;
				}
			}

			/// <summary>
			/// Only defined rate types are checked for timescaled detail.
			/// </summary>
			internal bool HasTimescaledRatesCore => RateDefinitions.Any(e => e.ContainsDetailDefinitionsCore());

			/// <summary>
			/// Requires editing. Clears the flat rates and invalidates all three indexed rate
			/// properties of this expense, clears detail of every created rate definition, and
			/// raises OnChanged once if either step changed anything.
			/// </summary>
			public void Clear()
			{
				using (Parent.OpenSynchronizationScope())
				{
					Parent.EnsureIsEditing();

					bool isModified = false;
					if (HasRatesCore)
					{
						DataBufferCore.Clear();

						var vm = Parent.ValidationManager;
						var i = Index;
						vm.Invalidate(Properties.RateProperty.BaseId.Indexed(i));
						vm.Invalidate(Properties.Rate2Property.BaseId.Indexed(i));
						vm.Invalidate(Properties.Rate3Property.BaseId.Indexed(i));
						
						isModified = true;
					}

					foreach (var rateDef in RateDefinitionsCore)
						if (rateDef.ClearDetailDefinitionsCore())
							isModified = true;

					if (isModified)
						Parent.OnChanged();
				}
			}

			internal TravelRateOverrideDataBuffer ParentDataBuffer => Parent.DataBuffer;
			/// <summary>
			/// DataBuffer goes through GetExpense; DataBufferCore passes false to GetExpenseBuffer
			/// and may be null, which HasRatesCore tests.
			/// </summary>
			internal TravelRateOverrideDataBuffer.Expense DataBuffer => ParentDataBuffer.GetExpense(Definition);
			internal TravelRateOverrideDataBuffer.ExpenseBuffer DataBufferCore => ParentDataBuffer.GetExpenseBuffer(Definition, false);

			/// <summary>
			/// Key selector for ExpenseCollection's itemMap.
			/// </summary>
			public static readonly IMapper<Expense, TravelExpenseDefinition> DefinitionMapper = Mappers.Select<Expense, TravelExpenseDefinition>(x => x.Definition);

			public sealed class Properties : BusinessObject.Properties
			{
				/// <summary>
				/// Both overloads return null for a descriptor without an index; one reads the
				/// context's library, the other the component's.
				/// </summary>
				private static TravelExpenseDefinition GetDefinition(IComponentContext context, int? index)
				{
					if (!index.HasValue)
						return null;

					return context.Library.TravelExpenseDefinitions[index.Value];
				}

				private static TravelExpenseDefinition GetDefinition(TravelRateOverride component, int? index)
				{
					if (!index.HasValue)
						return null;

					return component.GetLibrary().TravelExpenseDefinitions[index.Value];
				}

				private Properties()
				{
				}

				/// <summary>
				/// Shared base for the three rate descriptors; an indexed id targets one expense,
				/// an unindexed one is generic and supports no value.
				/// </summary>
				public abstract class BaseRateProperty : BODecimalPropertyDescriptor<TravelRateOverride>
				{
					private protected BaseRateProperty(BOPropertyId id) : base(id)
					{
					}

					protected abstract TravelRateType Type { get; }

					public int? ExpenseIndex
					{
						get
						{
							if (!Id.HasIndex)
								return null;

							return Id.GetIndexOfType<int>();
						}
					}

					protected sealed override bool CoreSupportsValue()
					{
						return Id.HasIndex;
					}

					/// <summary>
					/// The main rate is always defined; Rate2 and Rate3 are undefined when there is
					/// no definition or it does not support that type for the proposal.
					/// </summary>
					protected sealed override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
					{
						if (Type == TravelRateType.Rate)
							return false;

						var definition = GetDefinition(context, ExpenseIndex);
						if (definition == null)
							return true;

						return !definition.SupportsRate(Type, context.Proposal);
					}

					/// <summary>
					/// Falls back to the registered description for the rate type's enum name when
					/// no definition is available.
					/// </summary>
					protected sealed override BOPropertyAttribute<string> CoreGetDescription(IComponentContext context)
					{
						var definition = GetDefinition(context, ExpenseIndex);
						return definition?.GetRateDescription(Type, context.Proposal) 
							?? BOPropertyDescription.GetEntry(EnumDescriptor.GetName(Type)).Value;
					}

					protected sealed override string CoreGetDescription(TravelRateOverride component)
					{
						var definition = GetDefinition(component, ExpenseIndex);
						return definition.GetRateDescription(Type, component.Parent);
					}
					
					protected sealed override int? CoreGetPrecision(IComponentContext context)
					{
						var definition = GetDefinition(context, ExpenseIndex);

						// Precision is 2 when there is no definition or its RatePrecision is null.
						return definition?.RatePrecision ?? 2;
					}
					
					protected sealed override Optional<Currency> CoreGetCurrency(TravelRateOverride component) => component.Source.Expenses[ExpenseIndex.Value].Currency;

					private protected abstract double? GetValue(TravelRateOverrideDataBuffer.Expense source);

					/// <summary>
					/// These accessors need an indexed descriptor; on an unindexed one
					/// ExpenseIndex.Value throws InvalidOperationException.
					/// </summary>
					protected sealed override BOPropertyValue<double> CoreGetValue(TravelRateOverride component) => BOPropertyValue.ToPropertyValue(GetValue(component.dataBuffer.GetExpense(ExpenseIndex.Value)));

					protected sealed override bool CoreSupportsActualValue()
					{
						return true;
					}

					private protected abstract double GetActualValue(TravelRateOverrideDataBuffer.Expense source);

					protected sealed override BOPropertyValue<double> CoreGetActualValue(TravelRateOverride component) => GetActualValue(component.dataBuffer.GetExpense(ExpenseIndex.Value));

					private protected abstract void SetValue(TravelRateOverrideDataBuffer.Expense target, double? value);

					protected sealed override void CoreSetValue(TravelRateOverride component, BOPropertyValue<double> value) => SetValue(component.dataBuffer.GetExpense(ExpenseIndex.Value), value.ToNullable<double>());
				}

				/// <summary>
				/// Keeps one unindexed descriptor plus one cached descriptor per system travel
				/// expense; higher indexes get a new instance on each call. Example: with five
				/// system expenses, index 3 returns the cached instance, while index 7 builds a
				/// fresh descriptor every time.
				/// </summary>
				public sealed class RateProperty : BaseRateProperty
				{
					public static readonly BOCorePropertyId BaseId = PropertyIds.ExpenseRate;
					private static readonly RateProperty sharedDescriptor = new RateProperty(BaseId);
					private static readonly RateProperty[] sharedExpenseDescriptors = ArrayHelper.Create<RateProperty>(SystemTravelExpenses.Count);

					/// <summary>
					/// Static field initializers run before this body, so the array already exists
					/// here.
					/// </summary>
					static RateProperty()
					{
						for (int i = 0; i < sharedExpenseDescriptors.Length; i++)
							sharedExpenseDescriptors[i] = new RateProperty(BaseId.Indexed(i));
					}

					public static RateProperty GetDescriptor() => sharedDescriptor;

					public static RateProperty GetDescriptor(int expenseIndex)
					{
						if (expenseIndex < sharedExpenseDescriptors.Length
							)
							return sharedExpenseDescriptors[expenseIndex];

						return new RateProperty(BaseId.Indexed(expenseIndex));
					}

					/// <summary>
					/// Matches on base id only; an indexed id yields the per-expense descriptor, an
					/// unindexed one the shared descriptor.
					/// </summary>
					internal static bool TryGetDescriptor(BOPropertyId propertyId, out IBOPropertyDescriptor value)
					{
						if (propertyId.Base == BaseId)
						{
							value = propertyId.HasIndex ? GetDescriptor(propertyId.GetIndexOfType<int>()) : GetDescriptor();
							return true;
						}
						else
						{
							value = null;
							return false;
						}
					}

					private RateProperty(BOPropertyId id)
						: base(id)
					{
					}

					protected override TravelRateType Type => TravelRateType.Rate;

					private protected override double? GetValue(TravelRateOverrideDataBuffer.Expense source) => source.Rate;

					/// <summary>
					/// The actual value comes from ActualRate for this type, and from
					/// EffectiveRate2 or EffectiveRate3 for the other two.
					/// </summary>
					private protected override double GetActualValue(TravelRateOverrideDataBuffer.Expense source) => source.ActualRate;

					private protected override void SetValue(TravelRateOverrideDataBuffer.Expense target, double? value) => target.Rate = value;
				}

				/// <summary>
				/// Same layout as RateProperty, bound to Rate2 and EffectiveRate2.
				/// </summary>
				public sealed class Rate2Property : BaseRateProperty
				{
					public static readonly BOCorePropertyId BaseId = PropertyIds.ExpenseRate2;
					private static readonly Rate2Property sharedDescriptor = new Rate2Property(BaseId);
					private static readonly Rate2Property[] sharedExpenseDescriptors = ArrayHelper.Create<Rate2Property>(SystemTravelExpenses.Count);

					static Rate2Property()
					{
						for (int i = 0; i < sharedExpenseDescriptors.Length; i++)
							sharedExpenseDescriptors[i] = new Rate2Property(BaseId.Indexed(i));
					}

					public static Rate2Property GetDescriptor() => sharedDescriptor;

					public static Rate2Property GetDescriptor(int expenseIndex)
					{
						if (expenseIndex < sharedExpenseDescriptors.Length
							)
							return sharedExpenseDescriptors[expenseIndex];

						return new Rate2Property(BaseId.Indexed(expenseIndex));
					}

					internal static bool TryGetDescriptor(BOPropertyId propertyId, out IBOPropertyDescriptor value)
					{
						if (propertyId.Base == BaseId)
						{
							value = propertyId.HasIndex ? GetDescriptor(propertyId.GetIndexOfType<int>()) : GetDescriptor();
							return true;
						}
						else
						{
							value = null;
							return false;
						}
					}

					private Rate2Property(BOPropertyId id)
						: base(id)
					{
					}

					protected override TravelRateType Type => TravelRateType.Rate2;

					private protected override double? GetValue(TravelRateOverrideDataBuffer.Expense source) => source.Rate2;

					private protected override double GetActualValue(TravelRateOverrideDataBuffer.Expense source) => source.EffectiveRate2;

					private protected override void SetValue(TravelRateOverrideDataBuffer.Expense target, double? value) => target.Rate2 = value;
				}

				/// <summary>
				/// Same layout as RateProperty, bound to Rate3 and EffectiveRate3.
				/// </summary>
				public sealed class Rate3Property : BaseRateProperty
				{
					public static readonly BOCorePropertyId BaseId = PropertyIds.ExpenseRate3;
					private static readonly Rate3Property sharedDescriptor = new Rate3Property(BaseId);
					private static readonly Rate3Property[] sharedExpenseDescriptors = ArrayHelper.Create<Rate3Property>(SystemTravelExpenses.Count);

					static Rate3Property()
					{
						for (int i = 0; i < sharedExpenseDescriptors.Length; i++)
							sharedExpenseDescriptors[i] = new Rate3Property(BaseId.Indexed(i));
					}

					public static Rate3Property GetDescriptor() => sharedDescriptor;

					public static Rate3Property GetDescriptor(int expenseIndex)
					{
						if (expenseIndex < sharedExpenseDescriptors.Length
							)
							return sharedExpenseDescriptors[expenseIndex];

						return new Rate3Property(BaseId.Indexed(expenseIndex));
					}

					internal static bool TryGetDescriptor(BOPropertyId propertyId, out IBOPropertyDescriptor value)
					{
						if (propertyId.Base == BaseId)
						{
							value = propertyId.HasIndex ? GetDescriptor(propertyId.GetIndexOfType<int>()) : GetDescriptor();
							return true;
						}
						else
						{
							value = null;
							return false;
						}
					}

					private Rate3Property(BOPropertyId id)
						: base(id)
					{
					}

					protected override TravelRateType Type => TravelRateType.Rate3;

					private protected override double? GetValue(TravelRateOverrideDataBuffer.Expense source) => source.Rate3;

					private protected override double GetActualValue(TravelRateOverrideDataBuffer.Expense source) => source.EffectiveRate3;

					private protected override void SetValue(TravelRateOverrideDataBuffer.Expense target, double? value) => target.Rate3 = value;
				}
			}
		}

		/// <summary>
		/// Timescaled detail for one expense and rate type, whose default rate comes from the
		/// matching flat rate.
		/// </summary>
		public sealed class ExpenseRateDefinition : StandardRateOverrideDefinition, IRateProvider
		{
			internal ExpenseRateDefinition(Expense parentExpense, TravelRateType rateType)
			{
				ParentExpense = parentExpense;
				RateType = rateType;

				// A definition created while the override is being edited joins the open edit
				// context immediately.
				PreInitialize();
				if (Parent.EditContext != null)
					InitializeEditContext();
			}

			public Expense ParentExpense { get; }
			public TravelRateType RateType { get; }
			public Proposal ParentProposal => Parent.Parent;
			public TravelRateOverride Parent => ParentExpense.Parent;

			protected override BusinessObject GetParent() => Parent;
			protected override IRateProvider GetProvider() => this;

			internal override int? InternalRatePrecision => ParentExpense.Definition.RatePrecision;
			internal override TimeUnit InternalTimescale => Parent.Timescale;

			/// <summary>
			/// Undefined when the expense definition does not support a timescaled rate of this
			/// type for the proposal.
			/// </summary>
			internal override bool CoreIsUndefined()
			{
				return !ParentExpense.Definition.SupportsTimescaledRate(RateType, ParentProposal);
			}

			/// <summary>
			/// Throws for a period with no unit, for an undefined rate type, or for a unit that
			/// differs from the override's timescale; for example, a weekly period against a
			/// monthly timescale throws.
			/// </summary>
			public Rate GetRate(TimeFrame period)
			{
				if (period.Unit == TimeUnit.None)
					throw new InvalidOperationException();

				using (OpenAccessibleScope())
				{
					EnsureIsDefined();
					if (period.Unit != InternalTimescale)
						throw new InvalidOperationException();
					return GetRateInternal(period);
				}
			}

			protected override Rate GetDefaultRate()
			{
				var expenseDB = ParentExpense.DataBuffer;
				// Picks Rate, Rate2 or Rate3 by type; a null value gives Rate.Undefined.
				double? rateValue = RateType.IsDefault() ? expenseDB.Rate : RateType.IsRate2() ? expenseDB.Rate2 : expenseDB.Rate3;
				if (!rateValue.HasValue)
					return Rate.Undefined;

				return new Rate(this, rateValue.Value);
			}
		}

		private TravelRateOverride()
		{
		}

		protected override string GetComponentTitle() => Travel.GetNameOrDefault();
		protected override void OnPreInitialize()
		{
			base.OnPreInitialize();
			// The expense collection must exist before content is loaded, since UpdateContent and
			// the lifecycle methods use it.
			Expenses = new ExpenseCollection(this);
		}

		/// <summary>
		/// The initialization state must be a table element of this table, and a travel that
		/// already has an override in the collection throws DuplicateKeyException.
		/// </summary>
		protected override void OnInitializeNew()
		{
			var src = (TravelRateTableElement)editContext.InitializationState;
			if (src == null || src.Parent != Table)
				throw new InvalidOperationException();

			var item = src.Travel;
			if (parentCollection.FindInternal(item) != null)
				throw new DuplicateKeyException();

			Travel = item;
			
			base.OnInitializeNew();
		}

		protected override void UpdateContent(TravelRateOverrideData source)
		{
			// The travel is resolved only during initialization; later loads keep the existing
			// travel.
			if (source.dataFlags[CoreDataFlags.Master])
			{
				if (StateIs(StateFlags.Initializing))
					Travel = Parent.Library.Travels.Resolve(source.TravelId);

				dataBuffer.OverrideFlags = source.OverrideFlags;
				// Stored text is kept only when the override flag is set, matching what
				// PushContent writes.
				dataBuffer.Description = dataBuffer.GetOverrideFlags(TravelRateOverrideFlags.Description) ? source.Description : null;
			}

			Expenses.UpdateContent(source);
		}

		protected override void PushContent(TravelRateOverrideData target)
		{
			if (target.dataFlags[CoreDataFlags.Master])
			{
				target.TravelId = Travel.Id;
				target.OverrideFlags = dataBuffer.OverrideFlags;
				if (dataBuffer.GetOverrideFlags(TravelRateOverrideFlags.Description))
					target.Description = dataBuffer.Description;
			}

			Expenses.PushContent(target);
		}

		/// <summary>
		/// Description is compared only when the flag is set; since flags must match, both sides
		/// then have the override on.
		/// </summary>
		private static bool MasterDataEquals(TravelRateOverrideDataBuffer x, TravelRateOverrideDataBuffer y)
		{
			return x.OverrideFlags == y.OverrideFlags &&
				(
					!x.GetOverrideFlags(TravelRateOverrideFlags.Description) || x.Description == y.Description
				);
		}

		protected override void UpdateModificationFlags()
		{
			editContext.SetModificationFlags(CoreDataFlags.Master, !MasterDataEquals(dataBuffer, editContext.OriginalDataBuffer));

			Expenses.UpdateModificationFlags();
		}



		/// <summary>
		/// Expenses are handled before the base in this and the following lifecycle methods.
		/// </summary>
		protected override void InitializeEditContext()
		{
			Expenses.InitializeEditContext();
			base.InitializeEditContext();
		}

		protected override void DisposeEditContext(BOEditOperationResult editResult)
		{
			Expenses.DisposeEditContext(editResult);
			base.DisposeEditContext(editResult);
		}

		protected override void OnSave(Transaction transaction)
		{
			Expenses.OnSave(transaction);
			base.OnSave(transaction);
		}

		protected override void DeleteChildContent(IUndoContext undoContext)
		{
			Expenses.DeleteContent(undoContext);
			base.DeleteChildContent(undoContext);
		}

		/// <summary>
		/// Cleared means no override flags in the low byte, no flat expense entries and no
		/// timescaled detail.
		/// </summary>
		protected override bool ContentCleared()
		{
			return (byte)dataBuffer.OverrideFlags == 0
					&& dataBuffer.Expenses.Count == 0
					&& !Expenses.AnyTimescaledRates();
		}

		protected override BOValidationRule[] GetValidationRules()
		{
			return Rules.GetRules();
		}

		public TravelRateTable Table => ParentCollection.Table;
		/// <summary>
		/// Null when no travel has been assigned yet.
		/// </summary>
		public TravelRateTableElement Source => travel != null ? ParentCollection.GetTableElement(travel) : null;

		
		Travel travel;
		public Travel Travel
		{
			get => travel;
			private set => dataBuffer.SetReferenceField(ref travel, value);
		}

		public string Description
		{
			get => Properties.DescriptionProperty.GetDescriptor().GetValue(this);
			set => Properties.DescriptionProperty.GetDescriptor().SetValue(this, value);
		}

		/// <summary>
		/// The overridden description when the flag is set, otherwise the travel's own description.
		/// </summary>
		public string ActualDescription
		{
			get
			{
				if (dataBuffer.GetOverrideFlags(TravelRateOverrideFlags.Description))
					return dataBuffer.Description;

				return Travel.Description;
			}
		}

		public ExpenseCollection Expenses { get; private set; }

		/// <summary>
		/// Shared by all rate definitions through InternalTimescale.
		/// </summary>
		public override TimeUnit Timescale => Parent.TravelRateTimescale;

		
		#region ICopyable<TravelRateOverride>
		
		public void CopyTo(TravelRateOverride target)
		{
			this.DoCopyTo(target, CopyOptions.Default);
		}

		public void CopyTo(TravelRateOverride target, CopyOptions options)
		{
			this.DoCopyTo(target, options);
		}
		
		/// <summary>
		/// Does nothing unless content is copied. With a null map both sides share expense
		/// definitions and ids stay as they are; otherwise rows are remapped and unmapped rows
		/// dropped.
		/// </summary>
		void ICopyProcessor<TravelRateOverride, CopyOptions>.CopyTo(TravelRateOverride target, CopyOptions options)
		{
			if (!options.Content)
				return;

			var expenseMap = CreateMap(Expenses.Definitions, target.Expenses.Definitions);
			
			EnsureCanOverwrite(target, expenseMap);

			var targetCD = ExportContent();

			if (expenseMap != null)
			{
				ResolveExpenseIds(expenseMap, ref targetCD.Expenses.Items, (ref TravelRateOverrideData.Expense e) => ref e.ExpenseId);

				// Across proposals, weekly (Rate2) and monthly (Rate3) rental car rows are dropped
				// when the source proposal enables that rate and the target does not; this runs
				// before the rate keys are remapped.
				if (target.Parent != Parent)
				{
					var removeWeekly = Parent.EnableWeeklyRentalCarRate && !target.Parent.EnableWeeklyRentalCarRate;
					var removeMonthly = Parent.EnableMonthlyRentalCarRate && !target.Parent.EnableMonthlyRentalCarRate;

					if (removeWeekly | removeMonthly)
					{
						RemoveRentalCarRates(ref targetCD.Escalations.Items, e => e.Key, removeWeekly, removeMonthly);
						RemoveRentalCarRates(ref targetCD.DiscreteRates.Items, e => e.Key, removeWeekly, removeMonthly);
					}
				}

				ResolveExpenseIds(expenseMap, ref targetCD.Escalations.Items, (ref CoreTravelRateData.RateEscalation e) => ref e.Key.ExpenseId);
				ResolveExpenseIds(expenseMap, ref targetCD.DiscreteRates.Items, (ref CoreTravelRateData.DiscreteRate e) => ref e.Key.ExpenseId);
			}

			// Keeps the target's own travel, so importing does not move the target to the source's
			// travel.
			targetCD.TravelId = target.Travel.Id;

			target.ImportContent(targetCD);
		}

		/// <summary>
		/// For each source expense with any rates, finds the target definition (the same one when
		/// no map, the mapped one otherwise; unmapped expenses are skipped) and throws when the two
		/// expenses differ in currency.
		/// </summary>
		private void EnsureCanOverwrite(TravelRateOverride target, Map<EntityId, TravelExpenseDefinition> expenseMap)
		{
			foreach (var sourceExpense in this.Expenses)
			{
				if (sourceExpense.HasAnyRatesCore)
				{
					var definition = sourceExpense.Definition;
					if (expenseMap == null || expenseMap.TryGetValue(definition.Id, out definition))
						if (sourceExpense.Currency != target.Expenses[definition.Index].Currency)
							throw new ProPricerException(BOExceptionMessage.CannotCopyTravelRateOverridesWithDifferentCurrency);
				}
			}
		}

		/// <summary>
		/// Compacts in place. Example: rows [A, B, C] with B a rental car Rate2 row and weekly set:
		/// A stays at 0, B is skipped, C moves to 1, and one slot is removed from the back.
		/// </summary>
		private void RemoveRentalCarRates<T>(ref DequeBuffer<T> dataSet, Func<T, CoreTravelRateData.RateKey> keySelector, bool weekly, bool monthly)
		{
			var expenseId = SystemTravelExpenses.Item(TravelExpenseType.RentalCar).Id;

			int newCount = 0;
			for (int i = 0; i < dataSet.Count; i++)
			{
				ref var item = ref dataSet[i];
				var key = keySelector(item);

				if (key.ExpenseId == expenseId
					&& ((weekly && key.RateType.IsRate2()) || (monthly && key.RateType.IsRate3()))
				)
					continue;

				if (newCount != i)
					dataSet[newCount] = item;

				newCount++;
			}

			dataSet.RemoveRangeFromBack(dataSet.Count - newCount);
		}

		/// <summary>
		/// Returns a reference so the id can be rewritten inside the row.
		/// </summary>
		private delegate ref EntityId ExpenseIdSelector<T>(ref T source);

		/// <summary>
		/// Keeps only rows whose expense id is in the map, rewrites each to the target definition's
		/// id, and compacts the rest away in the same manner as RemoveRentalCarRates.
		/// </summary>
		private static void ResolveExpenseIds<T>(Map<EntityId, TravelExpenseDefinition> expenseMap, ref DequeBuffer<T> dataSet, ExpenseIdSelector<T> expenseIdSelector)
		{
			int newCount = 0;
			for (int i = 0; i < dataSet.Count; i++)
			{
				ref var item = ref dataSet[i];
				ref var id = ref expenseIdSelector(ref item);

				if (expenseMap.TryGetValue(id, out var definition))
				{
					id = definition.Id;

					if (newCount != i)
						dataSet[newCount] = item;

					newCount++;
				}
			}

			dataSet.RemoveRangeFromBack(dataSet.Count - newCount);
		}

		/// <summary>
		/// Returns null when both sides use the same collection. System-defined expenses match by
		/// id, user-defined ones by name; unmatched definitions are left out, so their rows are
		/// dropped.
		/// </summary>
		private static Map<EntityId, TravelExpenseDefinition> CreateMap(TravelExpenseDefinitionCollection from, TravelExpenseDefinitionCollection to)
		{
			if (from == to)
				return null;

			var expenseMap = new Map<EntityId, TravelExpenseDefinition>(from.Count);
			foreach (var definition in from.items)
			{
				TravelExpenseDefinition targetDefn;
				if (definition.Type.IsSystemDefined())
					targetDefn = to.Find(definition.Id);
				else
					targetDefn = to.FindUserDefined(definition.DataBuffer.Name);

				if (targetDefn != null)
					expenseMap.Add(definition.Id, targetDefn);
			}

			return expenseMap;
		}

		#endregion

		
		#region Debug/High-Level Helpers

		protected override string CoreDebugDisplay()
		{
			// Shown as "(none)" before a travel is assigned.
			var travelName = Travel != null ? Travel.Name : "(none)";
			return $"Travel: \"{travelName}\" {DebugDisplay_State()}";
		}
		
		#endregion


		#region ILibraryReferenceContainer

		/// <summary>
		/// Resolves the travel, then the expense definitions this override uses.
		/// </summary>
		void ILibraryReferenceContainer.ResolveReferences(ProposalLibraryReferenceResolver resolver)
		{
			resolver.Resolve(travel);
			Expenses.ResolveReferences(resolver);
		}

		#endregion
	}
}
