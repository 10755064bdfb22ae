using System.Linq;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Core;
using ManagerBase = VALNOTEC.ProPricer.Model.Core.Managers.LibraryEntityManager;
using BCCore = VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Replication
{
	abstract class MaterialReplicator<TEntity>: LibraryEntityReplicator<MaterialLibrary, TEntity>
		where TEntity: BusinessEntity<MaterialData, MaterialDataBuffer, BOEditContext<MaterialDataBuffer>>, IMaterial
	{
		protected sealed override void ImportContent(TEntity source, TEntity target,
			bool withNewName, bool promptForNewName, IBusinessObject newNameOriginator)
		{
			var data = source.ExportContent();
			data.Name = ResolveName(source, target, withNewName, promptForNewName, newNameOriginator);

			if (Services.MaterialLibrary.UseCommonEscalationRateTable(target.ParentMaterialLibrary))
				data.EscalationRateId = Services.CommonEscalationRateTableElement.ResolveId(target.ParentMaterialLibrary.EscalationRateTable, data.EscalationRateId);
			else
				data.EscalationRateId = Services.EscalationRateTableElement.ResolveId(data.EscalationRateId);

			var multiCurrency = target.ParentLibrary.EnableMaterialMultiCurrency;
			data.UnitCost = Services.ApplyExchangeRate(multiCurrency, data.CurrencyId, data.UnitCost);
			data.CurrencyId = Services.ResolveCurrencyId(data.CurrencyId, multiCurrency);
			Services.PrepareDto(ref data.Resource);
			Services.PrepareMaterialFieldsDto(ref data.CustomFields);

			for(var i = 0; i < data.AssociatedCosts.Count; i++)
			{
				var item = data.AssociatedCosts.Items[i];
				Services.PrepareDto(ref item.Resource);
				data.AssociatedCosts.Items[i] = item;
			}

			target.ImportContent(data);
		}
	
		protected sealed override MaterialLibrary ResolveParent(MaterialLibrary source)
		{
			return Services.MaterialLibrary.Resolve(source);
		}

		protected sealed override BCCore.IBusinessObject FindTarget(TEntity source, MaterialLibrary targetParent)
		{
			return targetParent.Materials.Find(source.Name);
		}

		protected override void OnBeginProcessItems(MaterialLibrary sourceParent)
		{
			Replicator.EnsureIsProcessing(sourceParent.Materials);
		}

		protected sealed override bool IsDuplicateName(string name, TEntity source, MaterialLibrary parent)
		{
			// NOTE: It makes no difference whether IsEditable or UseAsBuy are set, as the IsEditable flag is only relevant with SAP (only materials with UseAsBuy are replicated with SAP) 
			// and UseAsBuy with non-supported customers (whether SAP or Oracle, materials with UseAsNonCatalog are not replicated).

			// NOTE: We do not check against system materials, as the replication to the nested library takes care of it,
			// nor do we check against non-catalog materials, which are only possible in the nested library.
			return parent.Materials.Find(name) != null;
		}

		protected sealed override int GetNameMaxLength(TEntity item)
		{
			return Material.Properties.NameProperty.GetDescriptor().GetMaxLength(item);
		}

		protected override void OnOverwrite(TEntity source, TEntity target, bool isCompatible)
		{
			// Delete all connected purchase information
			if(!isCompatible || !IsUsed(target))
			{
				Replicator.OpenTarget(target.CostSources);

				target.CostSources.Quotes.DeleteAll();
				target.CostSources.PurchaseOrders.DeleteAll();
				target.CostSources.OtherCosts.DeleteAll();
			}
		}

		protected sealed override bool CanOverwrite(TEntity source, TEntity target, out bool isCompatible)
		{
			return base.CanOverwrite(source, target, out isCompatible) || !IsUsed(target);
		}

		// The requirement for a skip to count as compatible is that the material can be used by existing proposals.
		// That will be the case if:

		// a) The source is a (sub-)set of the target capabilities. I.e. if the target makes, or buys and the source as well makes, or buys.
		// (For the export direction, we swap source and target.)
		protected sealed override bool IsCompatible(TEntity source, TEntity target, bool forSkip)
		{
			if(forSkip)
				return CanSwitch(source, target);

			return CanSwitch(target, source);
		}

		private static bool CanSwitch(TEntity from, TEntity to)
		{
			if(from.MakeBuy.AllowBuy() && !to.MakeBuy.AllowBuy())
				return false;

			// b) Non-structural estimate policy settings are the same. (I.e. both use estimate policies, or both use reported policies.)
			// => This is provided by the UseEstimatePolicies=False EntityPropertyFlag.
			// NOTE: If changed we should rethink the concept of this method which is to say: a material is compatible with skipping iff it is compatible for overwrite.
			return true;
		}
	}
}
