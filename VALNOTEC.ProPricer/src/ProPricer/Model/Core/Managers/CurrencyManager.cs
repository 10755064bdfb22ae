/*
 * Connects the Workspace's currency collection to the generic BusinessEntity manager. Its only
 * work is reading and replacing parent.currencies.
 */
namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	using VALNOTEC.ProPricer.Data;
	using VALNOTEC.ProPricer.Data.Core;
	using VALNOTEC.ProPricer.Data.Core.DTO;
	using VALNOTEC.Core.Collections;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;
    using VALNOTEC.ProPricer.Model.Core.EntityModels;

    internal sealed class CurrencyManager : BusinessEntity<Workspace, 
													   CurrencyCollection, 
													   Currency, 
													   CurrencyData,
                                                       CurrencyDataBuffer,
                                                       BOEditContext<CurrencyDataBuffer>>.BMManager 
	{
		private CurrencyManager() { }
	
		protected override CurrencyCollection GetCollectionValue(Workspace parent) 
		{
			return parent.currencies;
		}		

		/// <summary>
		/// Replaces the whole collection reference on the workspace. No merge with the previous
		/// collection happens here.
		/// </summary>
		protected override void SetCollectionValue(Workspace parent, CurrencyCollection value) 
		{
			parent.currencies = value;
		}
	}
}
