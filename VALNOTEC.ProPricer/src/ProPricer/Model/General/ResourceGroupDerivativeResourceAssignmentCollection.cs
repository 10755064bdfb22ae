/*
 * Builds derived resource assignments for a resource-group assignment from its base assignments.
 * For each derivative resource definition, base assignments are grouped by the values its field
 * rules produce; each group's per-period base amounts are gathered into a buffer, scaled by the
 * definition's per-period factor, and become one derived assignment. Existing derived items that
 * match on source and group info are updated in place, new ones are created and attached to the
 * task's assignment container, and unmatched ones are detached and disposed. Update bumps version
 * and raises Reset only when something was produced or removed and the mode is not FirstPass.
 */
namespace VALNOTEC.ProPricer.Model.General
{
	using System.Collections.Generic;
	using System.Linq;
	using Core;
	using VALNOTEC.Core.Collections;
	using Core.DataBuffers;
	using Data;

	/// A collection of derivative resource assignment objects that belong to a <see cref="IResourceGroupAssignment"/> object.
	public sealed class ResourceGroupDerivativeResourceAssignmentCollection : CoreCollection<ResourceGroupDerivativeResourceAssignment>, ICoreEnumerable<ResourceGroupDerivativeResourceAssignment>, ICoreEnumerable
	{
		internal DequeBuffer<ResourceGroupDerivativeResourceAssignment> items;
		/// <summary>
		/// Incremented by each effective non-FirstPass Update; enumerators compare their stamp
		/// against it.
		/// </summary>
		internal int version;

		internal ResourceGroupDerivativeResourceAssignmentCollection(IResourceGroupAssignment parent)
		{
			this.Parent = parent;
			this.items = new DequeBuffer<ResourceGroupDerivativeResourceAssignment>(0);
			this.SetStateFlags(StateFlags.Initialized | StateFlags.Loaded, true);
		}

		/// Gets the parent <see cref="IResourceGroupAssignment"/> object.
		public IResourceGroupAssignment Parent { get; private set; }
		protected override CoreObject GetParentObject() => this.Parent.Component;
		/// Gets the parent <see cref="Task"/> object.
		public Task ParentTask => this.Parent.Parent;

		protected override void OnDispose()
		{
			this.Detach();
			base.OnDispose();
		}

		internal override int CoreCount
		{
			get
			{
				this.EnsureIsUpdated();
				return this.items.Count;
			}
		}
		ResourceGroupDerivativeResourceAssignment ICoreEnumerable<ResourceGroupDerivativeResourceAssignment>.CoreGetAt(int position) => this.items[position];

		Workspace.SynchronizationScope ICoreEnumerable.OpenSynchronizationScope() => this.OpenSynchronizationScope();
		void ICoreEnumerable.EnsureIsAccessible() => this.EnsureIsAccessible();
		void ICoreEnumerable.InitializeEnumerator(ref int dataStamp, ref object data)
		{
			this.EnsureIsUpdated();
			dataStamp = this.version;
		}
		bool ICoreEnumerable.ValidateEnumerator(int dataStamp, object data) => dataStamp == this.version;
		int ICoreEnumerable.CoreCount => this.CoreCount;

		// internals:
		internal void Detach()
		{
			if (!this.ClearItems())
				return;
			this.RaiseOnChanged(CoreCollectionChangedEventArgs.Reset, false);
		}
		/// <summary>
		/// Items are taken from the back, detached from the task's assignment container and then
		/// disposed; returns false when already empty so no Reset is raised.
		/// </summary>
		private bool ClearItems()
		{
			if (this.items.Count == 0)
				return false;

			var container = this.ParentTask.resourceAssignments;
			while (this.items.Count != 0)
			{
				var item = this.items.RemoveFromBack();
				container.Detach(item, false);
				item.Dispose();
			}
			return true;
		}
		private void EnsureIsUpdated() => this.ParentTask.resourceAssignments.EnsureIsUpdated();
		internal void Update(DerivativeUpdateMode updateMode)
		{
			if (!this.UpdateCore(updateMode))
				return;
			// A FirstPass still applies its changes to the items but neither bumps version nor
			// notifies listeners.
			if (updateMode == DerivativeUpdateMode.FirstPass)
				return;
			this.version++;
			this.RaiseOnChanged(CoreCollectionChangedEventArgs.Reset, false);
		}
		private bool UpdateCore(DerivativeUpdateMode updateMode)
		{
			// Each of these guards (no base assignments, no derivative resources, undefined base
			// period, undefined extractor) empties the collection.
			var baseResourceAssignments = this.Parent.BaseResourceAssignments;
			if (baseResourceAssignments.Count == 0)
				return this.ClearItems();
			var derivativeResources = this.Parent.Source.DerivativeResources;
			if (derivativeResources.Count == 0)
				return this.ClearItems();
			var basePeriod = this.Parent.GetBasePeriod();
			if (!basePeriod.IsDefined)
				return this.ClearItems();
			// FirstPass extracts cap factors as they are; every other mode ignores them.
			var baseAmountExtractor = BaseAmountExtractor.Create(this.ParentProposal, this.Parent.Source.ToCore().GetBaseAmountLevel(), updateMode == DerivativeUpdateMode.FirstPass ? CallaTiaManager.CapFactorExtractMethod.AsIs : CallaTiaManager.CapFactorExtractMethod.Ignore);
			if (!baseAmountExtractor.IsDefined)
				return this.ClearItems();
			var counter = 0;
			var collection = this.ParentTask.resourceAssignments;
			// Flags cover only pre-existing items; items appended during this pass lie beyond them
			// and are not matched or removed again.
			var processedFlags = VALNOTEC.Core.ArrayHelper.Create<bool>(this.items.Count);
			var buffer = new VALNOTEC.ProPricer.General.AmountBuffer();
			foreach (var derivativeResource in derivativeResources.ItemsCore())
			{
				var resolver = derivativeResource.GetFactorResolver();
				// A constant factor of zero skips the definition entirely, so its earlier items
				// stay unflagged and are removed at the end.
				if ((resolver.ConstantFactor != null) && (resolver.ConstantFactor == 0.0))
					continue;

				var controller = new BaseAssignmentGroupController(derivativeResource);
				foreach (var baseAssignmentGroup in controller.Group(baseResourceAssignments.items))
				{
					// The buffer gathers every period amount of every member of the group within
					// the base period.
					buffer.Clear();
					var baseAmount = 0.0;
					foreach (var baseResourceAssignment in baseAssignmentGroup.Items)
					{
						var spread = baseAmountExtractor.GetSpread(baseResourceAssignment);
						if (spread == null)
							continue;
						foreach (var period in spread.GetIterator(basePeriod))
						{
							var amount = baseAmountExtractor.GetValue(baseResourceAssignment, period);
							buffer.Add(period.Key, amount);
						}
					}

					// baseAmount sums the unscaled amounts; a factor of 0 drops the period,
					// otherwise nonzero amounts are scaled. With 100 at factor 0 and 50 at factor
					// 2, baseAmount is 150 and only the second period remains, as 100. Walking
					// backwards keeps RemoveAt from shifting entries still to visit.
					for (var i = buffer.Count - 1; i >= 0; i--)
					{
						var period = buffer[i];
						var amount = period.Value;
						baseAmount += amount;
						var factor = resolver.GetFactor(period.Key);
						if (factor == 0.0)
							buffer.RemoveAt(i);
						else if ((amount != 0.0) && (factor != 1.0))
							buffer.SetAmount(i, amount * factor);
					}
					// A group whose periods were all dropped yields no item, so a previous match
					// for it is removed later.
					if (buffer.Count == 0)
						continue;

					var item = default(ResourceGroupDerivativeResourceAssignment);
					var index = -1;
					// Reuses the first unprocessed item with the same definition instance and
					// rule-equal group info.
					for (var i = 0; i < processedFlags.Length; i++)
					{
						if (processedFlags[i])
							continue;
						var temp = this.items[i];
						if (object.ReferenceEquals(temp.Source, derivativeResource) && controller.Equals(temp.Info, baseAssignmentGroup.Info))
						{
							index = i;
							break;
						}
					}
					item = index >= 0 ? this.items[index] : new ResourceGroupDerivativeResourceAssignment(this, derivativeResource);
					controller.Update(item.Info, baseAssignmentGroup.Info);
					item.BaseResourceAssignments = baseAssignmentGroup.Items;
					item.BaseAmount = baseAmount;
					item.GetSpread().Update(buffer);
					// Every produced item counts toward counter, reused or new, so UpdateCore
					// returns true whenever any derived item results.
					if (index >= 0)
					{
						processedFlags[index] = true;
						collection.OnChanged(item, false);
					}
					else
					{
						this.items.Add(item);
						collection.Attach(item, false);
					}
					counter++;
				}
			}

			// Unmatched old items are removed from the back, detached and disposed.
			for (var i = processedFlags.Length - 1; i >= 0; i--)
			{
				if (processedFlags[i])
					continue;
				var item = this.items.RemoveAt(i);
				collection.Detach(item, false);
				item.Dispose();
				counter++;
			}

			return counter != 0;
		}

		// others:
		private class BaseAssignmentGroupController : IEqualityComparer<ResourceAssignmentInfo>
		{
			private ResourceGroupAssignmentDefinitionDataBuffer.DerivativeResource dataBuffer;
			private FieldRuleSet resourceFieldRules;
			private FieldRuleSet fieldRules;

			public BaseAssignmentGroupController(IResourceGroupAssignmentDerivativeResourceDefinition source)
			{
				this.dataBuffer = source.GetDataBuffer();
				this.resourceFieldRules = new FieldRuleSet(this.dataBuffer.ResourceFields);
				this.fieldRules = new FieldRuleSet(this.dataBuffer.ResourceAssignmentFields);
			}

			public IEnumerable<BaseAssignmentGroup> Group(IEnumerable<IResourceAssignment> source)
			{
				var groups = source.GroupBy(x => x.Info, this);
				// With a single group, the whole source forms that group, represented by the first
				// item's info.
				if (Algorithms.Count(groups) == 1)
					return Iterators.Single(new BaseAssignmentGroup() { Info = source.First().Info, Items = source });
				else return groups.Select(item => new BaseAssignmentGroup() { Info = item.Key, Items = item });
			}
			/// <summary>
			/// Fixed resource, burden pool, fee, rate band, calendar and currency come from the
			/// definition before the field rules are applied.
			/// </summary>
			public void Update(ResourceAssignmentInfo target, ResourceAssignmentInfo source)
			{
				target.SetResourceCore(this.dataBuffer.Resource);
				target.SetBurdenPoolCore(this.dataBuffer.BurdenPool);
				target.SetFeeCore(this.dataBuffer.Fee);
				target.SetRateBandCore(this.dataBuffer.RateBand);
				target.SetCalendarCore(this.dataBuffer.Calendar);
				target.SetCurrencyCore(this.dataBuffer.Currency);
				this.resourceFieldRules.Update(target, source);
				this.fieldRules.Update(target, source);
			}
			#region IEqualityComparer<ResourceAssignmentInfo> implementation
			/// <summary>
			/// Combines both rule sets so that infos equal under Equals also hash alike.
			/// </summary>
			public int GetHashCode(ResourceAssignmentInfo x) => this.resourceFieldRules.GetHashCode(x) ^ this.fieldRules.GetHashCode(x);
			public bool Equals(ResourceAssignmentInfo x, ResourceAssignmentInfo y) => this.resourceFieldRules.Equals(x, y) && this.fieldRules.Equals(x, y);
			#endregion

			// others:
			private struct FieldRuleSet
			{
				private ResourceFieldValueRule[] items;
				private int firstRule;
				private int[] nextRule;
				private System.Func<ResourceAssignmentInfo, int, IResourceFieldStandardValue> GetValue;
				private System.Action<ResourceAssignmentInfo, int, IResourceFieldStandardValue> SetValue;

				public FieldRuleSet(ResourceFieldsRuleBuffer source)
				{
					this = default(FieldRuleSet);
					var manager = source.Manager;
					var definitions = manager.Definitions;
					VALNOTEC.Core.ArrayHelper.Initialize(out this.items, definitions.Count);
					this.firstRule = -1;
					// With no definitions firstRule stays -1 and nextRule is never read.
					if (this.items.Length == 0)
						return;

					this.nextRule = VALNOTEC.Core.ArrayHelper.Create(this.items.Length, -1);
					for (var i = 0; i < this.items.Length; i++)
					{
						var item = this.items[i] = source.GetValue(i);
						var rule = item.Rule;
						if (rule != ResourceFieldRuleType.None)
						{
							this.nextRule[i] = this.firstRule;
							this.firstRule = i;
						}
					}

					// Definitions owned by a library are read and written as resource fields;
					// others as assignment fields.
					if (definitions.Parent is Library)
					{
						this.GetValue = (info, index) => info.GetResourceField(index);
						this.SetValue = (info, index, value) => info.SetResourceFieldCore(index, value);
					}
					else
					{
						this.GetValue = (info, index) => info.GetField(index);
						this.SetValue = (info, index, value) => info.SetFieldCore(index, value);
					}
				}

				public void Update(ResourceAssignmentInfo target, ResourceAssignmentInfo source)
				{
					for (var i = 0; i < this.items.Length; i++)
					{
						var item = this.items[i];
						// A ruled field gets the rule applied to the source's value; an unruled
						// field gets the value stored on the rule.
						var value = item.Rule != ResourceFieldRuleType.None ? item.Apply(this.GetValue(source, i)) : item.Value;
						this.SetValue(target, i, value);
					}
				}
				public bool HasRules => this.firstRule >= 0;
				public int GetHashCode(ResourceAssignmentInfo x)
				{
					var result = 0;
					var temp = this.firstRule;
					while (temp >= 0)
					{
						var value = this.items[temp].Apply(this.GetValue(x, temp));
						if (value != null)
							result ^= value.GetHashCode();
						temp = this.nextRule[temp];
					}
					return result;
				}
				public bool Equals(ResourceAssignmentInfo x, ResourceAssignmentInfo y)
				{
					var index = this.firstRule;
					while (index >= 0)
					{
						var rule = this.items[index];
						// Only ruled fields are compared; fields without a rule never make two
						// infos differ.
						if (rule.Apply(this.GetValue(x, index)) != rule.Apply(this.GetValue(y, index)))
							return false;
						index = this.nextRule[index];
					}
					return true;
				}
			}
		}
		/// <summary>
		/// The default Undefined instance has a null target, which is what IsDefined tests.
		/// </summary>
		private struct BaseAmountExtractor
		{
			private Proposal target;
			private Currency targetCurrency;
			private ResourceGroupBaseLevel level;
			private CallaTiaManager.CapFactorExtractMethod cfeMethod;

			public static readonly BaseAmountExtractor Undefined;
			public static BaseAmountExtractor Create(Proposal target, ResourceGroupBaseLevel level, CallaTiaManager.CapFactorExtractMethod cfeMethod)
			{
				if (level.Type.IsUndefined())
					return Undefined;

				return new BaseAmountExtractor()
				{
					target = target,
					level = level,
					targetCurrency = level.Type.IsUnits() && target.UseMultiCurrency ? target.Currency : null,
					cfeMethod = cfeMethod,
				};
			}
			public bool IsDefined => this.target != null;

			public ResourceSpreadInfo GetSpread(IResourceAssignment source) => this.level.GetSpread(source);
			public double GetValue(IResourceAssignment source, KeyValuePair<TimeFrame, double> period)
			{
				double amount;
				// Cost levels ignore the spread value and ask the price manager for the period's
				// cost, returning its direct cost or the burden cost at the level value.
				if (this.level.Type.IsCost())
				{
					var cost = source.Task.ParentProposal.PriceManager.GetCostCore(source, period.Key, null, BurdenBaseInfo.None, this.cfeMethod);
					if (!this.level.Type.IsDirectCost())
						return cost.BurdenCost(this.level.Value);
					else return cost.DirectCost;
				}
				else
				{
					amount = period.Value;
					if ((amount != 0.0) && (this.targetCurrency != null))
					{
						var sourceCurrency = source.Info.GetActualCurrency();
						// A unit amount in another currency is multiplied by the period's exchange
						// rate; 10 at a rate of 1.2 gives 12.
						if ((sourceCurrency != null) && (sourceCurrency != this.targetCurrency))
							amount *= this.target.GetExchangeRate(sourceCurrency, this.targetCurrency, period.Key);
					}
					return amount;
				}
			}
		}
		/// <summary>
		/// Pairs a group's shared info with its member base assignments.
		/// </summary>
		private struct BaseAssignmentGroup
		{
			public ResourceAssignmentInfo Info;
			public IEnumerable<IResourceAssignment> Items;
		}
	}
}
