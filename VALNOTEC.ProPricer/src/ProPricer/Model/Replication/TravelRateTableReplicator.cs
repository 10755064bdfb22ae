/*
 * Copies travel rate tables into the target library and their elements into the matching target
 * tables. Each imported table stores its source name in OriginalName, so FindAlternative can find
 * a renamed copy on a later run. A table's compatibility depends on its timescale, its rental car
 * rate options and its multi-currency setting; an element's depends on the currency of each
 * expense. When multi-currency is required, imported tables are switched to it, and element
 * currency and expense ids are remapped to fit the target table.
 */
using System;
using System.Linq;

using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Data.Replication;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.Managers;

namespace VALNOTEC.ProPricer.Model.Replication
{
	internal class TravelRateTableReplicator : LibraryEntityReplicator<Library, TravelRateTable>
	{
		protected override Func<TravelRateTable, bool> GetFilter()
		{
			return Filters.TravelRateTable;
		}

		protected override DuplicateOptionCallback<TravelRateTable> GetDuplicateOptionCallback()
		{
			return DuplicateOptions.TravelRateTable;
		}

		protected override NamePromptCallback<TravelRateTable> GetNamePromptCallback()
		{
			return DuplicateOptions.TravelRateTableNamePrompt;
		}

		protected override ParentFolderOverrideCallback<TravelRateTable> GetParentFolderOverrideCallbackCore()
		{
			return ParentFolderOverride.TravelRateTable;
		}

		protected override IBusinessObjectCollection<TravelRateTable> GetCollection(Library parent)
		{
			return parent.TravelRateTables;
		}

		protected override BOManager<TravelRateTable> GetManager(LibraryEntityManager container)
		{
			return container.TravelRateTable;
		}

		protected override Library ResolveParent(Library source)
		{
			return Replicator.Target;
		}

		protected override TravelRateTable FindAlternative(TravelRateTable source, Library targetParent, out bool isCompatible, bool forSkip)
		{
			// Candidates are target tables whose OriginalName equals the source's current name.
			// The first one that CanSkip or CanOverwrite accepts, in collection order, is
			// returned; otherwise null is returned with isCompatible false.
			var sourceOriginalName = source.Name;

			foreach (var cadidate in GetCollection(targetParent).Items())
			{
				var candidateOriginalName = cadidate.DataBuffer.OriginalName;

				if (candidateOriginalName == sourceOriginalName)
				{
					if (forSkip ? CanSkip(source, cadidate, out isCompatible) : CanOverwrite(source, cadidate, out isCompatible))
					{
						return cadidate;
					}
				}
			}

			isCompatible = false;
			return null;
		}

		protected override void ImportContent(TravelRateTable source, TravelRateTable target,
			bool withNewName, bool promptForNewName, IBusinessObject newNameOriginator)
		{
			// import data
			var dto = source.ExportContent();
			// Captured before ResolveName can rename the DTO, so OriginalName keeps the source
			// name that FindAlternative later matches.
			dto.OriginalName = dto.Name;
			dto.Name = ResolveName(source, target, withNewName, promptForNewName, newNameOriginator);
			PrepareContent(dto, source, target);
			dto.FolderId = Services.ResolveFolderId(target, source, GetParentFolderOverrideCallback());
			target.ImportContent(dto);
		}

		private void PrepareContent(TravelRateTableData dto, TravelRateTable source, TravelRateTable target)
		{
			// replicated table must be compatible
			if (!source.MultiCurrency && Services.IsMultiCurrencyRequired())
			{
				// A single-currency source becomes multi-currency in the target when
				// multi-currency is required; a multi-currency source stays as it is.
				dto.MultiCurrency = true;
			}
		}

		protected override IBusinessObject FindTarget(TravelRateTable source, Library targetParent)
		{
			return targetParent.TravelRateTables.Find(source.Name);
		}

		protected override bool IsDuplicateName(string name, TravelRateTable source, Library parent)
		{
			return (parent.TravelRateTables.Find(name) != null);
		}

		protected override int GetNameMaxLength(TravelRateTable item)
		{
			return (TravelRateTable.Properties.NameProperty.GetDescriptor().GetMaxLength(item));
		}

		protected override bool IsCompatible(TravelRateTable source, TravelRateTable target, bool forSkip)
		{
			// rate table must have same timescale
			if (target.Timescale != source.Timescale)
			{
				return false;
			}

			// work merge must be compliant with rate table options
			if (target.Timescale != TimeUnit.Day)
			{
				// The direction depends on forSkip. Skipping requires every rental car option
				// enabled on the source to be enabled on the target, and overwriting requires the
				// reverse. For example, overwriting a target that has weekly rates enabled from a
				// source without them fails.
				TravelRateTable from;
				TravelRateTable to;

				if (forSkip)
				{
					from = source;
					to = target;
				}
				else
				{
					from = target;
					to = source;
				}

				if (from.EnableWeeklyRentalCarRate && !to.EnableWeeklyRentalCarRate)
				{
					return false;
				}

				if (from.EnableMonthlyRentalCarRate && !to.EnableMonthlyRentalCarRate)
				{
					return false;
				}
			}

			// replicated table must be compatible
			var multiCurrency = (source.MultiCurrency || Services.IsMultiCurrencyRequired());

			// Mirrors PrepareContent: the target must have exactly the multi-currency setting the
			// import would give it. A single-currency source with multi-currency required
			// therefore needs a multi-currency target.
			if (target.MultiCurrency != multiCurrency)
			{
				return false;
			}

			return true;
		}
	}

	internal class TravelRateTableElementReplicator : LibraryEntityReplicator<TravelRateTable, TravelRateTableElement>
	{
		protected override Func<TravelRateTableElement, bool> GetFilter()
		{
			return Filters.TravelRateTableElement;
		}

		protected override DuplicateOptionCallback<TravelRateTableElement> GetDuplicateOptionCallback()
		{
			return DuplicateOptions.TravelRateTableElement;
		}

		protected override IBusinessObjectCollection<TravelRateTableElement> GetCollection(TravelRateTable parent)
		{
			return parent.Elements;
		}

		protected override BOManager<TravelRateTableElement> GetManager(LibraryEntityManager container)
		{
			return container.TravelRateTable.Element;
		}

		protected override TravelRateTable ResolveParent(TravelRateTable source)
		{
			return Services.TravelRateTable.Resolve(source);
		}

		protected override IBusinessObject FindTarget(TravelRateTableElement source, TravelRateTable targetParent)
		{
			// The source travel is first mapped into the target; the target table's element for
			// that travel is the match.
			var sourceTravel = Services.Travel.Resolve(source.Travel);
			return (targetParent.Elements.Find(sourceTravel));
		}

		protected override string GetItemIdentification(TravelRateTableElement item)
		{
			return item.Travel.Name;
		}

		protected override void ImportContent(TravelRateTableElement source, TravelRateTableElement target,
			bool withNewName, bool promptForNewName, IBusinessObject newNameOriginator)
		{
			// import data
			var dto = source.ExportContent();

			// Only a new element takes its travel from the source, as a new or an existing
			// counterpart depending on withNewName. An existing element keeps its own travel id.
			if (target.IsNew())
			{
				if (withNewName)
				{
					dto.TravelId = Services.Travel.ResolveNewId(dto.TravelId, promptForNewName, newNameOriginator);
				}
				else
				{
					dto.TravelId = Services.Travel.ResolveId(dto.TravelId);
				}
			}
			else
			{
				dto.TravelId = target.DataBuffer.Travel.Id;
			}

			PrepareContent(dto, source, target);
			target.ImportContent(dto);
		}

		private void PrepareContent(TravelRateTableElementData dto, TravelRateTableElement source, TravelRateTableElement target)
		{
			// replicator element must be compatible
			var multiCurrency = target.Parent.MultiCurrency;

			// Currency handling follows the target table rather than the source, so currency ids
			// fit the table the element is imported into.
			Services.PrepareDto(ref dto.Resource);
			dto.CurrencyId = Services.ResolveCurrencyId(dto.CurrencyId, multiCurrency);

			// expense rates
			for (int expIndex = 0; expIndex < dto.Expenses.Count; expIndex++)
			{
				// Entries are taken by ref so the id updates are written into the DTO's own items
				// rather than into copies; the loop stops at Count.
				ref var expense = ref dto.Expenses.Items[expIndex];

				// definition
				expense.ExpenseId = Services.TravelExpenseDefinition.ResolveId(expense.ExpenseId);

				// resource
				Services.PrepareDto(ref expense.Resource);

				// currency
				expense.CurrencyId = ResolveCurrencyId(expense.CurrencyId, multiCurrency);
			}

			// rate escalations
			for (int escIndex = 0; escIndex < dto.Escalations.Count; escIndex++)
			{
				// Escalations and discrete rates are keyed by expense definition, so only the
				// expense id in each key is remapped.
				ref var esc = ref dto.Escalations.Items[escIndex];

				// definition
				esc.Key.ExpenseId = Services.TravelExpenseDefinition.ResolveId(esc.Key.ExpenseId);
			}

			// discrete rates
			for (int discIndex = 0; discIndex < dto.DiscreteRates.Count; discIndex++)
			{
				ref var disc = ref dto.DiscreteRates.Items[discIndex];

				// definition
				disc.Key.ExpenseId = Services.TravelExpenseDefinition.ResolveId(disc.Key.ExpenseId);
			}
		}

		protected override bool IsCompatible(TravelRateTableElement source, TravelRateTableElement target, bool forSkip)
		{
			// Each source expense is compared with the target expense at the same Index; any
			// currency difference makes the elements incompatible.
			foreach (var se in source.Expenses)
			{
				var te = target.Expenses[se.Index];

				// currency must match
				if (se.Currency != te.Currency)
				{
					return (false);
				}
			}

			return (true);
		}

		/// <summary>
		/// Used for expense currencies: when multi-currency is off the id becomes null, otherwise
		/// it passes through unchanged.
		/// </summary>
		private EntityId? ResolveCurrencyId(EntityId? currencyId, bool enabled)
		{
			// currency is cleared when multi currency is disabled
			if (!enabled)
			{
				return (null);
			}

			return (currencyId);
		}
	}
}
