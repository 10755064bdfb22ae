/*
 * Strips a proposal's rate overrides that no longer fit a rate table, and records undo state for
 * scheduled-rate and auto-number changes. Each removal routine reads one override collection on
 * the proposal and decides which items to delete or trim. If the edit context supplies an
 * IProposalOverridesHandler, the routine notifies it before the first change. The overloads
 * without a table remove every item, while the overloads with a table keep items whose key the
 * table still finds. The undo classes capture values through Add or their fields and write them
 * back in Execute.
 */
using System;
using System.Linq;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Handlers;
using VALNOTEC.ProPricer.Registration;
using VALNOTEC.Core.Collections;


namespace VALNOTEC.ProPricer.Model
{
	public sealed partial class Proposal
	{
		private static partial class RemoveOverridesHelper
		{
			/// <summary>
			/// The handler's ClearRatesOnTMRateTable is called only when burden, band or scheduled
			/// overrides exist, and in that case the direct pass runs without its own prompt. When
			/// only direct overrides exist, the direct pass prompts instead. Either way the handler
			/// receives one notification. Burden, band and scheduled overrides are then all removed
			/// silently through their table-less overloads.
			/// </summary>
			public static void RemoveTMReleatedOverrides(Proposal proposal, IResourceRateTable directRateTable)
			{
				bool hasScheduledRateOverrides = proposal.BurdenRateOverrides.Count != 0 || proposal.BandRateOverrides.Count != 0 || proposal.ScheduledRateOverrides.Count != 0;
				if (proposal.DirectRateOverrides.Count != 0 | hasScheduledRateOverrides)
				{
					if (hasScheduledRateOverrides)
					{
						IProposalOverridesHandler service = proposal.EditContext.GetService<IProposalOverridesHandler>();
						if (service != null)
						{
							service.ClearRatesOnTMRateTable();
						}
					}
					RemoveDirectRateOverrides(proposal, !hasScheduledRateOverrides, directRateTable);
					RemoveBurdenRateOverrides(proposal);
					RemoveBandRateOverrides(proposal);
					RemoveScheduledRateOverrides(proposal);
				}
			}

			public static void RemoveDirectRateOverrides(Proposal proposal)
			{
				// Silent removal: prompt is false and the null table makes every direct override
				// go.
				RemoveDirectRateOverrides(proposal, false, (IResourceRateTable) null);
			}

			public static void RemoveDirectRateOverrides(Proposal proposal, IResourceRateTable directRateTable)
			{
				// Prompting variant. A null table here still removes every override, but the
				// handler is told first.
				RemoveDirectRateOverrides(proposal, true, directRateTable);
			}

			/// <summary>
			/// A null table means remove all; otherwise only overrides whose Resource the table no
			/// longer finds are deleted. The prompted flag limits the handler's OnClear to one
			/// call, made just before the first deletion. If nothing is removed, no call is made.
			/// </summary>
			private static void RemoveDirectRateOverrides(Proposal proposal, bool prompt, IResourceRateTable directRateTable)
			{
				bool removeAll = directRateTable == null;
				bool prompted = false;
				for (int i = 0; i < proposal.DirectRateOverrides.Count; i++)
				{
					DirectRateOverride item = proposal.DirectRateOverrides[i];
					// Short-circuiting on removeAll keeps a null directRateTable from being
					// dereferenced.
					if (removeAll || directRateTable.Elements.Find(item.Resource) == null)
					{
						if (prompt && !prompted)
						{
							prompted = true;
							IProposalOverridesHandler service = proposal.EditContext.GetService<IProposalOverridesHandler>();
							if (service != null)
							{
								service.OnClear((BusinessObjectCollection)proposal.DirectRateOverrides);
							}
						}
						item.Delete();
						// Stepping i back re-reads this index, so the item that shifts into it is
						// not skipped when Delete takes the current item out of the list.
						i--;
					}
				}
			}

			public static void RemoveBandRateOverrides(Proposal proposal)
			{
				RemoveBandRateOverrides(proposal, false, (BandRateTable) null);
			}

			public static void RemoveBandRateOverrides(Proposal proposal, BandRateTable bandRateTable)
			{
				RemoveBandRateOverrides(proposal, true, bandRateTable);
			}

			private static void RemoveBandRateOverrides(Proposal proposal, bool prompt, BandRateTable bandRateTable)
			{
				bool removeAll = bandRateTable == null;
				bool prompted = false;
				// The scope is opened only when a table is given; its Dispose runs when the block
				// ends, after all lookups against the table.
				using (OpenScope openScope = default(OpenScope))
				{
					if (bandRateTable != null)
					{
						openScope.Open(bandRateTable);
					}
					for (int i = 0; i < proposal.BandRateOverrides.Count; i++)
					{
						BandRateOverride item = proposal.BandRateOverrides[i];
						// Band overrides are matched to table elements by their RateBand.
						if (removeAll || bandRateTable.Elements.Find(item.RateBand) == null)
						{
							if (prompt && !prompted)
							{
								prompted = true;
								IProposalOverridesHandler service = proposal.EditContext.GetService<IProposalOverridesHandler>();
								if (service != null)
								{
									service.OnClear((BusinessObjectCollection)proposal.BandRateOverrides);
								}
							}
							item.Delete();
							i--;
						}
					}
				}
			}

			/// <summary>
			/// Removes every burden override. When anything is removed, the handler's
			/// ClearBurdenRateDifferentTimescale is called in place of the generic OnClear.
			/// </summary>
			public static void RemoveBurdenRateTimescaleOverrides(Proposal proposal)
			{
				RemoveBurdenRateOverrides(proposal, true, true, (BurdenRateTable) null);
			}

			public static void RemoveBurdenRateOverrides(Proposal proposal)
			{
				RemoveBurdenRateOverrides(proposal, false, false, (BurdenRateTable) null);
			}
			public static void RemoveBurdenRateOverrides(Proposal proposal, BurdenRateTable burdenRateTable)
			{
				RemoveBurdenRateOverrides(proposal, true, false, burdenRateTable);
			}

			/// <summary>
			/// Same delete loop as the direct-rate version, keyed on BurdenPool. The timescale flag
			/// only changes which handler notification is sent.
			/// </summary>
			private static void RemoveBurdenRateOverrides(Proposal proposal, bool prompt, bool timescale, BurdenRateTable burdenRateTable)
			{
				bool removeAll = burdenRateTable == null;
				bool prompted = false;
				for (int i = 0; i < proposal.BurdenRateOverrides.Count; i++)
				{
					BurdenRateOverride item = proposal.BurdenRateOverrides[i];
					if (removeAll || burdenRateTable.Elements.Find(item.BurdenPool) == null)
					{
						if (prompt && !prompted)
						{
							prompted = true;
							IProposalOverridesHandler service = proposal.EditContext.GetService<IProposalOverridesHandler>();
							if (service != null)
							{
								if (timescale)
								{
									service.ClearBurdenRateDifferentTimescale();
								}
								else
								{
									service.OnClear((BusinessObjectCollection)proposal.BurdenRateOverrides);
								}
							}
						}
						item.Delete();
						i--;
					}
				}
			}

			/// <summary>
			/// Prompts with a null table, which sends the handler OnRemoveTable instead of OnClear
			/// and then deletes every scheduled override.
			/// </summary>
			public static void RemoveScheduledRateTableOverrides(Proposal proposal)
			{
				RemoveScheduledRateOverrides(proposal, true, (ScheduledRateTable) null);
			}

			public static void RemoveScheduledRateOverrides(Proposal proposal)
			{
				RemoveScheduledRateOverrides(proposal, false, (ScheduledRateTable) null);
			}

			public static void RemoveScheduledRateOverrides(Proposal proposal, ScheduledRateTable scheduledRateTable)
			{
				RemoveScheduledRateOverrides(proposal, true, scheduledRateTable);
			}

			private static void RemoveScheduledRateOverrides(Proposal proposal, bool prompt, ScheduledRateTable scheduledRateTable)
			{
				// The table is opened before removeAll is computed, so the lookups below run
				// inside the open scope.
				using (OpenScope openScope = default(OpenScope))
				{
					if (scheduledRateTable != null)
					{
						openScope.Open(scheduledRateTable);
					}
					bool removeAll = scheduledRateTable == null;
					bool prompted = false;
					for (int i = 0; i < proposal.ScheduledRateOverrides.Count; i++)
					{
						ScheduledRateOverride item = proposal.ScheduledRateOverrides[i];
						// Matching is by the override element's Name rather than by reference,
						// because the new table holds its own element objects.
						if (removeAll || scheduledRateTable.Elements.Find(item.ScheduledRateTableElement.Name) == null)
						{
							if (prompt && !prompted)
							{
								prompted = true;
								IProposalOverridesHandler service = proposal.EditContext.GetService<IProposalOverridesHandler>();
								if (service != null)
								{
									// A concrete table means a partial clear through OnClear; a
									// null table means the whole table is going away, reported
									// through OnRemoveTable.
									if (scheduledRateTable != null)
									{
										service.OnClear((BusinessObjectCollection)proposal.ScheduledRateOverrides);
									}
									else
									{
										service.OnRemoveTable(proposal.ScheduledRateOverrides);
									}
								}
							}
							item.Delete();
							i--;
						}
					}
				}
			}

			/// <summary>
			/// Has three modes. With no table or with baseCurrency set, every override is deleted.
			/// Otherwise overrides whose Currency is missing from newTable are deleted. With
			/// timescale also set, overrides that still match but have rates are trimmed.
			/// </summary>
			public static void RemoveExchangeRateOverrides(Proposal proposal, ExchangeRateTable newTable = null, bool baseCurrency = false, bool timescale = false)
			{
				ExchangeRateOverrideCollection exchangeRateOverrides = proposal.ExchangeRateOverrides;
				if (exchangeRateOverrides.items.Count == 0)
				{
					return;
				}
				IProposalOverridesHandler service = proposal.EditContext.GetService<IProposalOverridesHandler>();
				// baseCurrency takes precedence even when newTable is supplied, and it selects the
				// base-currency handler notification.
				if (newTable == null | baseCurrency)
				{
					if (service != null)
					{
						if (baseCurrency)
						{
							service.ClearExchangeRateDifferentBaseCurrency();
						}
						else
						{
							service.OnRemoveTable(exchangeRateOverrides);
						}
					}
					// Deleting from the end keeps the remaining indexes valid as the items are
					// removed.
					for (int i = exchangeRateOverrides.Count - 1; i >= 0; i--)
					{
						exchangeRateOverrides[i].Delete();
					}
					return;
				}
				using (OpenScope openScope = default(OpenScope))
				{
					openScope.Open(newTable);
					// Items are collected first and changed only after the foreach, so the items
					// collection is not modified while it is being enumerated.
					var deletionList = new DequeBuffer<ExchangeRateOverride>(0);
					var buffer = new DequeBuffer<ExchangeRateOverride>(0);
					foreach (ExchangeRateOverride item in exchangeRateOverrides.items)
					{
						if (newTable.Elements.Find(item.Currency) == null)
						{
							deletionList.Add(item);
							continue;
						}
						if (timescale && item.Rates.Count != 0)
						{
							buffer.Add(item);
						}
					}
					if (deletionList.Count == 0 && buffer.Count == 0)
					{
						return;
					}
					if (service != null)
					{
						// The two booleans tell the handler whether deletions, rate clears or both
						// will follow.
						service.OnClear(exchangeRateOverrides, deletionList.Count != 0, buffer.Count != 0);
					}
					foreach (ExchangeRateOverride deletion in deletionList)
					{
						deletion.Delete();
					}
					foreach (ExchangeRateOverride item in buffer)
					{
						// An override with no default rate would have nothing left once its rates
						// are cleared, so it is deleted instead.
						if (!item.DefaultRate.HasValue)
						{
							item.Delete();
							continue;
						}
						// Each clear runs inside BeginEdit/EndEdit. On failure the edit is
						// cancelled and the exception rethrown, so a half-applied change is rolled
						// back.
						item.BeginEdit();
						try
						{
							item.Rates.Clear();
							item.EndEdit();
						}
						catch
						{
							item.CancelEdit();
							throw;
						}
					}
				}
			}

			/// <summary>
			/// A null newTable deletes every travel override. Otherwise overrides whose Travel is
			/// missing are deleted, and the rates of surviving expenses are cleared selectively
			/// based on what differs between the current and new tables.
			/// </summary>
			public static void RemoveTravelRateOverrides(Proposal proposal, TravelRateTable newTable)
			{
				TravelRateOverrideCollection travelRateOverrides = proposal.TravelRateOverrides;
				if (travelRateOverrides.items.Count == 0)
				{
					return;
				}
				IProposalOverridesHandler service = proposal.EditContext.GetService<IProposalOverridesHandler>();
				if (newTable == null)
				{
					if (service != null)
					{
						service.OnRemoveTable(travelRateOverrides);
					}
					for (int i = travelRateOverrides.Count - 1; i >= 0; i--)
					{
						travelRateOverrides[i].Delete();
					}
					return;
				}
				using (OpenScope openScope = default(OpenScope))
				{
					openScope.Open(newTable);
					// The table currently on the proposal's DataBuffer is compared with newTable
					// to work out which timescaled rates become invalid.
					TravelRateTable travelRateTable = proposal.DataBuffer.TravelRateTable;
					TimeUnit oldTimescale = travelRateTable.Timescale;
					ClearExpenseRateFlags timescalesInfo = ClearExpenseRateFlags.None;
					// A default old timescale leaves timescalesInfo at None, so only currency
					// changes and missing travel entries can trigger clearing.
					if (oldTimescale != default(TimeUnit))
					{
						if (oldTimescale != newTable.Timescale)
						{
							timescalesInfo |= ClearExpenseRateFlags.Timescaled;
						}
						else
						{
							// Rental-car flags are checked only when the timescale is unchanged,
							// since a timescale change already clears all timescaled rates.
							if (travelRateTable.EnableWeeklyRentalCarRate && !newTable.EnableWeeklyRentalCarRate)
							{
								timescalesInfo |= ClearExpenseRateFlags.WeeklyRentalCar;
							}
							if (travelRateTable.EnableMonthlyRentalCarRate && !newTable.EnableMonthlyRentalCarRate)
							{
								timescalesInfo |= ClearExpenseRateFlags.MonthlyRentalCar;
							}
						}
					}
					ClearExpenseRateFlags clearedFlags = ClearExpenseRateFlags.None;
					var deletionList = new DequeBuffer<TravelRateOverride>(0);
					var buffer = new DequeBuffer<(TravelRateOverride.Expense, ClearExpenseRateFlags)>(0);
					foreach (TravelRateOverride item in travelRateOverrides.items)
					{
						TravelRateTableElement travelRateTableElement = newTable.Elements.Find(item.Travel);
						if (travelRateTableElement == null)
						{
							deletionList.Add(item);
							continue;
						}
						foreach (TravelRateOverride.Expense expense in item.Expenses)
						{
							ClearExpenseRateFlags expenseFlags = ClearExpenseRateFlags.None;
							// The expense is paired with the new element's expense at the same
							// Index. A different Currency object clears all of its rates, but only
							// if it has any.
							if (!object.ReferenceEquals(expense.Currency, travelRateTableElement.Expenses[expense.Index].Currency))
							{
								if (expense.HasAnyRatesCore)
								{
									expenseFlags = ClearExpenseRateFlags.All;
								}
							}
							else if ((timescalesInfo & ClearExpenseRateFlags.Timescaled) != 0)
							{
								if (expense.HasTimescaledRatesCore)
								{
									expenseFlags = ClearExpenseRateFlags.Timescaled;
								}
							}
							else if (expense.Definition.Type.IsRentalCar())
							{
								if ((timescalesInfo & ClearExpenseRateFlags.WeeklyRentalCar) != 0 && expense.Rates2.ContainsDetailDefinitionsCore())
								{
									expenseFlags |= ClearExpenseRateFlags.WeeklyRentalCar;
								}
								if ((timescalesInfo & ClearExpenseRateFlags.MonthlyRentalCar) != 0 && expense.Rates3.ContainsDetailDefinitionsCore())
								{
									expenseFlags |= ClearExpenseRateFlags.MonthlyRentalCar;
								}
							}
							if (expenseFlags != ClearExpenseRateFlags.None)
							{
								clearedFlags |= expenseFlags;
								// Expenses are queued in the order of their parent overrides, so
								// entries sharing a parent sit next to each other in buffer.
								buffer.Add((expense, expenseFlags));
							}
						}
					}
					if (deletionList.Count == 0 && buffer.Count == 0)
					{
						return;
					}
					if (service != null)
					{
						// The flags passed are: any deletions, any currency clears, any timescale
						// clears, and any rental-car clears.
						service.OnClear(travelRateOverrides, deletionList.Count != 0, (clearedFlags & ClearExpenseRateFlags.All) != 0, (clearedFlags & ClearExpenseRateFlags.Timescaled) != 0, (clearedFlags & (ClearExpenseRateFlags.WeeklyRentalCar | ClearExpenseRateFlags.MonthlyRentalCar)) != 0);
					}
					foreach (TravelRateOverride deletion in deletionList)
					{
						deletion.Delete();
					}
					int index = 0;
					while (index < buffer.Count)
					{
						// Groups consecutive entries by parent so each override gets one edit. For
						// example, buffer [A.e1, A.e2, B.e1] edits A once for two expenses, then B
						// once.
						TravelRateOverride parent = buffer[index].Item1.Parent;
						parent.BeginEdit();
						try
						{
							do
							{
								TravelRateOverride.Expense expense = buffer[index].Item1;
								ClearExpenseRateFlags timescales = buffer[index].Item2;
								if ((timescales & ClearExpenseRateFlags.All) != 0)
								{
									// The null-conditional skips expenses that have no data
									// buffer.
									expense.DataBufferCore?.Clear();
								}
								// A currency change also clears detail definitions, so All is
								// included alongside Timescaled here.
								if ((timescales & (ClearExpenseRateFlags.All | ClearExpenseRateFlags.Timescaled)) != 0)
								{
									foreach (TravelRateOverride.ExpenseRateDefinition rateDefinition in expense.RateDefinitionsCore)
									{
										rateDefinition.ClearDetailDefinitionsCore();
									}
								}
								if ((timescales & ClearExpenseRateFlags.WeeklyRentalCar) != 0)
								{
									expense.Rates2.ClearDetailDefinitionsCore();
								}
								if ((timescales & ClearExpenseRateFlags.MonthlyRentalCar) != 0)
								{
									expense.Rates3.ClearDetailDefinitionsCore();
								}
								index++;
							}
							while (index < buffer.Count && object.ReferenceEquals(buffer[index].Item1.Parent, parent));
							parent.EndEdit();
						}
						catch
						{
							parent.CancelEdit();
							throw;
						}
					}
				}
			}

			/// <summary>
			/// A null table deletes all factor overrides. Otherwise overrides whose Factor is
			/// missing are deleted. Overrides whose Timescale differs from the new element's have
			/// their rates cleared, but only if they hold any rates.
			/// </summary>
			public static void RemoveFactorRateOverrides(Proposal proposal, FactorRateTable newTable = null)
			{
				FactorRateOverrideCollection factorRateOverrides = proposal.FactorRateOverrides;
				if (factorRateOverrides.items.Count == 0)
				{
					return;
				}
				IProposalOverridesHandler service = proposal.EditContext.GetService<IProposalOverridesHandler>();
				if (newTable == null)
				{
					if (service != null)
					{
						service.OnRemoveTable(factorRateOverrides);
					}
					for (int i = factorRateOverrides.Count - 1; i >= 0; i--)
					{
						factorRateOverrides[i].Delete();
					}
					return;
				}
				using (OpenScope openScope = default(OpenScope))
				{
					openScope.Open(newTable);
					var deletionList = new DequeBuffer<FactorRateOverride>(0);
					var buffer = new DequeBuffer<FactorRateOverride>(0);
					// Both lists are filled before any change, so the items collection is not
					// modified during enumeration.
					foreach (FactorRateOverride item in factorRateOverrides.items)
					{
						FactorRateTableElement factorRateTableElement = newTable.Elements.Find(item.Factor);
						if (factorRateTableElement == null)
						{
							deletionList.Add(item);
						}
						else if (item.Timescale != factorRateTableElement.Timescale && item.Rates.Count > 0)
						{
							buffer.Add(item);
						}
					}
					if (deletionList.Count == 0 && buffer.Count == 0)
					{
						return;
					}
					if (service != null)
					{
						service.OnClear(factorRateOverrides, deletionList.Count != 0, buffer.Count != 0);
					}
					foreach (FactorRateOverride deletion in deletionList)
					{
						deletion.Delete();
					}
					foreach (FactorRateOverride item in buffer)
					{
						// Clears rates inside an edit; failure cancels the edit and rethrows.
						item.BeginEdit();
						try
						{
							item.Rates.Clear();
							item.EndEdit();
						}
						catch
						{
							item.CancelEdit();
							throw;
						}
					}
				}
			}

			/// <summary>
			/// Bit flags that record both the table-wide differences and each expense's needed
			/// clears. All marks a currency change that wipes every rate, and the rental-car bits
			/// mark only the weekly or monthly detail rates.
			/// </summary>
			[Flags]
			private enum ClearExpenseRateFlags
			{
				None = 0,
				All = 1,
				Timescaled = 2,
				WeeklyRentalCar = 4,
				MonthlyRentalCar = 8,
			}
		}

		/// <summary>
		/// Memoizes the mapping from an old scheduled-rate element to the same-named element in
		/// newTable, so repeated lookups for one element search the table once.
		/// </summary>
		private class ScheduledRateElementsChangeCache
		{
			private Proposal proposal;

			private ScheduledRateTable newTable;

			private MapBuffer<ScheduledRateTableElement, ScheduledRateTableElement> cache;

			/// <summary>
			/// Returns null when there is no new table, so callers must handle a missing cache.
			/// </summary>
			public static ScheduledRateElementsChangeCache GetCache(Proposal proposal, ScheduledRateTable newTable)
			{
				if (newTable == null)
				{
					return null;
				}
				return new ScheduledRateElementsChangeCache(proposal, newTable);
			}

			private ScheduledRateElementsChangeCache(Proposal proposal, ScheduledRateTable newTable)
			{
				this.proposal = proposal;
				this.newTable = newTable;
				cache = new MapBuffer<ScheduledRateTableElement, ScheduledRateTableElement>(0);
			}

			public ScheduledRateTableElement GetNewElement(ScheduledRateTableElement oldElement)
			{
				// Misses are cached too: a null result is stored, so an element absent from
				// newTable is not searched for again.
				if (!cache.TryGetValue(oldElement, out ScheduledRateTableElement value))
				{
					value = newTable.Elements.Find(oldElement.Name);
					cache.Add(oldElement, value);
				}
				return value;
			}
		}

		private class ScheduledRateTableChangeUndoCommand : UndoCommand<Proposal>
		{
			/// <summary>
			/// Each entry holds a target with the scheduled element and discount it had when it was
			/// added.
			/// </summary>
			private DequeBuffer<(ICoreScheduledRateTarget, ScheduledRateTableElement, double?)> originalAssignments;

			public ScheduledRateTableChangeUndoCommand(Proposal target) : base(target)
			{
			}

			/// <summary>
			/// Undo writes each captured element and discount back through Update, in the order
			/// they were added.
			/// </summary>
			public override void Execute()
			{
				foreach ((ICoreScheduledRateTarget, ScheduledRateTableElement, double?) originalAssignment in originalAssignments)
				{
					originalAssignment.Item1.Update(originalAssignment.Item2, originalAssignment.Item3);
				}
			}

			/// <summary>
			/// Must be called before the assignment is changed, since it captures the current
			/// ScheduledRate and Discount.
			/// </summary>
			public void Add(ICoreScheduledRateTarget assignment)
			{
				originalAssignments.Add((assignment, assignment.ScheduledRate, assignment.Discount));
			}

			public bool IsEmpty()
			{
				return originalAssignments.Count == 0;
			}
		}

		private class ScheduledRateOverrideChangeUndoCommand : UndoCommand<Proposal>
		{
			private DequeBuffer<(ScheduledRateOverride, ScheduledRateTableElement)> originalOverrides;

			public ScheduledRateOverrideChangeUndoCommand(Proposal target) : base(target)
			{
			}

			/// <summary>
			/// Restores each override's captured scheduled element through SetScheduledRate.
			/// </summary>
			public override void Execute()
			{
				foreach ((ScheduledRateOverride, ScheduledRateTableElement) originalOverride in originalOverrides)
				{
					originalOverride.Item1.SetScheduledRate(originalOverride.Item2);
				}
			}

			/// <summary>
			/// Call before changing the override, because the element it captures is the one
			/// Execute restores.
			/// </summary>
			public void Add(ScheduledRateOverride item)
			{
				originalOverrides.Add((item, item.ScheduledRateTableElement));
			}

			public bool IsEmpty()
			{
				return originalOverrides.Count == 0;
			}
		}

		/// <summary>
		/// Restores the proposal's TaskAutoNumber to the stored Value; the caller sets Target and
		/// Value before the number changes.
		/// </summary>
		private sealed class TaskAutoNumberUndoCommand : UndoCommand
		{
			public Proposal Target;

			public int Value;

			public override void Execute()
			{
				Target.TaskAutoNumber.Value = Value;
			}

			/// <summary>
			/// Returns true for any parent, without checking it.
			/// </summary>
			internal override bool PrepareJoinNewObjectEditScope(BusinessObject parent)
			{
				return true;
			}
		}

		private sealed class TaskResourceAutoNumberUndoCommand : UndoCommand
		{
			/// <summary>
			/// Each entry pairs a task with the ResourceAutoNumber value that Execute writes back.
			/// </summary>
			public DequeBuffer<(Task, int)> Targets;

			public override void Execute()
			{
				foreach ((Task, int) target in Targets)
				{
					target.Item1.ResourceAutoNumber.Value = target.Item2;
				}
			}

			/// <summary>
			/// Returns true for any parent, matching the task auto-number command.
			/// </summary>
			internal override bool PrepareJoinNewObjectEditScope(BusinessObject parent)
			{
				return true;
			}
		}
	}
}
