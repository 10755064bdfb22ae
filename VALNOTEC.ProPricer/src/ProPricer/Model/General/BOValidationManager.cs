/*
 * Tracks lazy validation for one business object's ordered rule list. Invalidation only marks
 * rules and the manager as stale; the next read of the broken-rule collection runs Update, which
 * checks each stale, enabled rule in order and rebuilds the broken list. A broken rule disables
 * later rules that depend on its invalid properties, using a per-rule counter. Those rules are
 * re-enabled when the broken rule is invalidated. Validate notifies the broken-rule handler when
 * anything is broken, then throws on critical rules.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Handlers;
using SynchronizationScope = VALNOTEC.ProPricer.Model.Workspace.SynchronizationScope;

namespace VALNOTEC.ProPricer.Model.General
{
	[SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Error", Justification = "External API.")]
	struct BOValidationRuleError
	{
		public string Message;
		public BOInvalidPropertyCollection InvalidProperties;

		/// <summary>
		/// IsCritical is derived from Type, so any Type other than Error reads as false, and
		/// setting it to false stores Warning.
		/// </summary>
		public bool IsCritical
		{
			get { return Type == BOBrokenRuleType.Error; }
			set { Type = value ? BOBrokenRuleType.Error : BOBrokenRuleType.Warning; }
		}

		public BOBrokenRuleType Type;
	}

	sealed class BOValidationManager : IDisposable
	{
		sealed class ManagedBrokenRuleCollection : BOBrokenRuleCollection, IDisposable
		{
			public ManagedBrokenRuleCollection(BOValidationManager manager)
			{
				this.manager = manager;
			}

			/// <summary>
			/// Opens the component's synchronization scope, then brings the results up to date and
			/// returns the scope for the caller to dispose. If Update throws, the scope is exited
			/// here before the exception is rethrown.
			/// </summary>
			SynchronizationScope OpenAccessScope()
			{
				if (IsDisposed)
					throw new ObjectDisposedException(GetType().Name);

				SynchronizationScope scope = manager.component.OpenSynchronizationScope();

				try
				{
					Update();
				}
				catch
				{
					scope.Exit();
					throw;
				}

				return scope;
			}

			public override int Count
			{
				get
				{
					using (OpenAccessScope())
						return base.Count;
				}
			}

			public override BOBrokenRule this[int index]
			{
				get
				{
					using (OpenAccessScope())
						return base[index];
				}
			}

			public override void CopyTo(BOBrokenRule[] array, int arrayIndex)
			{
				using (OpenAccessScope())
					base.CopyTo(array, arrayIndex);
			}

			public override InternalListBase<BOBrokenRule>.Enumerator GetEnumerator()
			{
				using (OpenAccessScope())
					return base.GetEnumerator();
			}

			/// <summary>
			/// Returns a wrapper around a clone of the current items, built while the scope is
			/// held.
			/// </summary>
			public BOBrokenRuleCollection GetSnapshot()
			{
				using (OpenAccessScope())
					return BOBrokenRuleCollection.CreateWrapper(items.Clone());
			}

			public bool IsDisposed
			{
				get { return manager == null; }
			}

			/// <summary>
			/// Nulling the manager marks the collection as disposed, so every later access throws
			/// ObjectDisposedException.
			/// </summary>
			public void Dispose()
			{
				if (!IsDisposed)
				{
					items.Clear();
					InvalidateEnumerators();
					manager = null;
				}
			}

			void Update()
			{
				manager.Update();
			}

			/// <summary>
			/// Only invalidates outstanding enumerators; the items themselves are rebuilt later by
			/// Refresh.
			/// </summary>
			public void Invalidate()
			{
				InvalidateEnumerators();
			}

			public void Refresh()
			{
				items.Clear();

				foreach (var managedRule in manager.rules)
					if (managedRule.IsBroken)
						items.Add(managedRule.BrokenRule);
			}

			BOValidationManager manager;
		}

		/// <summary>
		/// This is a mutable struct stored in the manager's array, so it must be changed through
		/// the array element or a ref; changing a copy leaves the array unchanged.
		/// </summary>
		struct ManagedRule
		{
			public void Initialize(BOValidationManager manager, BOValidationRule rule, int index)
			{
				this.manager = manager;
				this.rule = rule;
				this.index = index;
				// Starts as validated only when the manager begins up to date, which happens for
				// objects that are not new.
				isValidated = manager.isUpdated;
			}

			public BOValidationRule Rule
			{
				get { return rule; }
			}

			/// <summary>
			/// disableCount counts how many broken predecessors currently disable this rule.
			/// </summary>
			public bool IsEnabled
			{
				get { return disableCount == 0; }
			}

			public bool IsValidated
			{
				get { return isValidated; }
			}

			public bool IsBroken
			{
				get { return isBroken; }
			}

			public BOBrokenRule BrokenRule
			{
				get { return brokenRule; }
			}

			public void Invalidate()
			{
				InvalidateIfTrue(isValidated);
			}

			public void InvalidateIfDependentOf(BOPropertyId propertyId)
			{
				InvalidateIfTrue(isValidated && rule.IsDependentOf(propertyId));
			}

			/// <summary>
			/// Successors must be re-enabled before brokenRule is reset, because
			/// EnableDependentSuccessors reads its invalid properties.
			/// </summary>
			void InvalidateIfTrue(bool condition)
			{
				if (condition)
				{
					if (isBroken)
					{
						EnableDependentSuccessors(true);
						brokenRule = default(BOBrokenRule);
						isBroken = false;
					}

					isValidated = false;
					rule.Invalidate(manager.component);
					manager.OnRuleInvalidated();
				}
			}

			/// <summary>
			/// A disabled rule stays unvalidated; it is checked on a later Update once it is
			/// enabled again.
			/// </summary>
			public void Validate()
			{
				if (!isValidated && IsEnabled)
				{
					var error = new BOValidationRuleError();

					if (!rule.Validate(manager.component, ref error))
					{
						isBroken = true;
						brokenRule = new BOBrokenRule(rule, error);
						EnableDependentSuccessors(false);
					}

					isValidated = true;
				}
			}

			/// <summary>
			/// Only later rules are visited, so a broken rule never affects itself or earlier
			/// rules. Each successor is toggled at most once per call, which keeps every disable
			/// matched by exactly one enable. For example, if rule 0 breaks on property P and rule
			/// 2 depends on P, rule 2 is disabled.
			/// </summary>
			void EnableDependentSuccessors(bool enable)
			{
				var invalidProperties = brokenRule.InvalidProperties;

				if (invalidProperties.Count != 0)
					for (int successorIndex = index + 1; successorIndex < manager.rules.Length; successorIndex++)
					{
						ref var managedRule = ref manager.rules[successorIndex];

						if (!managedRule.rule.IsIndependentOf(rule))
						{
							foreach (var invalidProperty in invalidProperties)
								if (managedRule.rule.IsDependentOf(invalidProperty.Id))
								{
									managedRule.Enable(enable);
									break;
								}
						}
					}
			}

			/// <summary>
			/// A rule is invalidated only on the step from 0 to 1. With two broken predecessors the
			/// count reaches 2, and the rule becomes enabled again only after both are cleared.
			/// </summary>
			void Enable(bool enable)
			{
				if (enable)
					--disableCount;
				else if (disableCount++ == 0)
					Invalidate();
			}

			BOValidationManager manager;
			BOValidationRule rule;
			int index;
			int disableCount;
			bool isValidated;
			bool isBroken;
			BOBrokenRule brokenRule;
		}

		public BOValidationManager(BusinessObject component, BOValidationRule[] rules)
		{
			this.component = component;
			// New objects start out of date, so every rule runs on the first read.
			isUpdated = !component.IsNew();
			this.rules = new ManagedRule[rules.Length];

			for (int index = 0; index < this.rules.Length; index++)
				this.rules[index].Initialize(this, rules[index], index);

			this.brokenRules = new ManagedBrokenRuleCollection(this);
		}

		public bool IsDisposed
		{
			get { return component == null; }
		}

		public void Dispose()
		{
			if (!IsDisposed)
			{
				DisposeHelper.Dispose(ref brokenRules);
				rules = null;
				component = null;
			}
		}

		public BusinessObject Component
		{
			get { return component; }
		}

		public BOBrokenRuleCollection BrokenRules
		{
			get { return brokenRules; }
		}

		/// <summary>
		/// Reading Count triggers Update, so pending rules run first. The handler sees warnings as
		/// well as errors, before critical rules throw.
		/// </summary>
		public void Validate()
		{
			if (brokenRules.Count != 0 && component.EditContext != null)
			{
				var brokenRuleHandler = component.EditContext.GetService<IBrokenRuleHandler>();

				if (brokenRuleHandler != null)
					brokenRuleHandler.OnBrokenRules(component);
			}

			var criticalBrokenRules = brokenRules.GetCritical();

			if (criticalBrokenRules.Count != 0)
				throw new BOBrokenRulesException(component, criticalBrokenRules);
		}

		public void Invalidate()
		{
			for (int index = 0; index < rules.Length; index++)
				rules[index].Invalidate();
		}

		public void Invalidate(BOPropertyId propertyId)
		{
			for (int index = 0; index < rules.Length; index++)
				rules[index].InvalidateIfDependentOf(propertyId);
		}

		public void InvalidateUniqueKeyRules()
		{
			for (int index = 0; index < rules.Length; index++)
				if (rules[index].Rule is BOUniqueKeyRule)
					rules[index].Invalidate();
		}

		/// <summary>
		/// Only the first invalidation after an update clears the flag and invalidates the
		/// collection's enumerators.
		/// </summary>
		void OnRuleInvalidated()
		{
			if (isUpdated)
			{
				isUpdated = false;
				brokenRules.Invalidate();
			}
		}

		/// <summary>
		/// Rules run in array order, so an earlier broken rule disables its dependents before they
		/// are checked in the same pass.
		/// </summary>
		void Update()
		{
			if (!isUpdated)
			{
				for (int index = 0; index < rules.Length; ++index)
					rules[index].Validate();

				brokenRules.Refresh();
				isUpdated = true;
			}
		}

		BusinessObject component;
		ManagedRule[] rules;
		ManagedBrokenRuleCollection brokenRules;
		bool isUpdated;
	}
}
