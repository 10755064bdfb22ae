/*
 * Manages a Library's factors, held as a FactorLibrary in the library's factors field. The generic
 * base manager does the loading and editing, and this class only tells it where the collection
 * lives.
 */
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using VALNOTEC.ProPricer.Model.Core.EntityModels;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	internal sealed class FactorManager :
		BusinessEntity<Library, FactorLibrary, Factor, FactorData, FactorDataBuffer,
			BOEditContext<FactorDataBuffer>>.BMManager
	{
		private FactorManager() { }

		protected override FactorLibrary GetCollectionValue(Library parent) => parent.factors;

		protected override void SetCollectionValue(Library parent, FactorLibrary value) => parent.factors = value;
	}
}
