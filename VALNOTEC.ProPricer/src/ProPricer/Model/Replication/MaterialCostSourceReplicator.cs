/*
 * Base for replicating a material's cost sources. The parent is the replicated material resolved
 * through Services. Before import, the exported data has its name, vendor, custom fields, cost
 * amounts, escalation rate and currency rewritten for the target library.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Replication
{
	abstract class MaterialCostSourceReplicator<TEntity>: LibraryEntityReplicator<IMaterial, TEntity>
		where TEntity: BusinessEntity<MaterialCostSourceData>, IMaterialCostSource
	{
		protected sealed override IMaterial ResolveParent(IMaterial source)
		{
			// Resolve the replicated material (replicated by the Material I/O Service). This will handle locking
			return Services.Resolve(source);
		}

		protected override void OnBeginProcessItems(IMaterial sourceParent)
		{
			// This must be done after OpenTarget because material.CostSources must be requested
			Replicator.EnsureIsProcessing(sourceParent.CostSources);
		}

		protected sealed override void ImportContent(TEntity source, TEntity target,
			bool withNewName, bool promptForNewName, IBusinessObject newNameOriginator)
		{
			// This is the target library's multi-currency flag, used for both the exchange-rate
			// step and currency resolution.
			var multiCurrency = target.ParentLibrary.EnableMaterialMultiCurrency;
			var data = source.ExportContent();

			// New targets keep the source name unless a new name is requested; existing targets
			// keep their own name and revision.
			if(target.IsNew())
			{
				if(withNewName)
					data.Name = ResolveNewName(source, target, promptForNewName, newNameOriginator);
			}
			else
			{
				data.Name = target.Name;
				data.Revision = target.Revision;
			}

			data.VendorId = Services.Vendor.ResolveId(data.VendorId);
			Services.PrepareMaterialCostSourceFieldsDto(ref data.CustomFields);

			// Each detail is read, changed and written back by index, so the updated UnitCost is
			// stored in the list.
			for(var i = 0; i < data.CostDetails.Count; i++)
			{
				var item = data.CostDetails.Items[i];
				// This uses the source CurrencyId, so it must run before the currency is resolved
				// below.
				item.UnitCost = Services.ApplyExchangeRate(multiCurrency, data.CurrencyId, item.UnitCost);
				data.CostDetails.Items[i] = item;
			}

			// If the target material library uses a common escalation table, the id is resolved
			// against that table; otherwise it goes through the element service.
			if(Services.MaterialLibrary.UseCommonEscalationRateTable(target.ParentMaterialLibrary))
				data.EscalationRateId = Services.CommonEscalationRateTableElement.ResolveId(target.ParentMaterialLibrary.EscalationRateTable, data.EscalationRateId);
			else
				data.EscalationRateId = Services.EscalationRateTableElement.ResolveId(data.EscalationRateId);

			data.CurrencyId = Services.ResolveCurrencyId(data.CurrencyId, multiCurrency);
			target.ImportContent(data);
		}

		protected sealed override int GetNameMaxLength(TEntity item)
		{
			return MaterialCostSource.Properties.NameProperty.GetDescriptor().GetMaxLength(item);
		}

		/// <summary>
		/// Items are identified by Title instead of the base identification.
		/// </summary>
		protected override string GetItemIdentification(TEntity item)
		{
			// We override this to return the localized title with fallback to the description, which is more user friendly.
			return item.Title;
		}
	}
}
