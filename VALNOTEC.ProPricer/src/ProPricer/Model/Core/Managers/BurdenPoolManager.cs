/*
 * Binds the unique-named-entity manager to the burden pools of a Library, and only supplies the
 * read-and-replace pair for the Library's burdenPools field. The base type is written with fully
 * qualified names, yet it has the same generic shape as the other Library managers here. The
 * private constructor bars new from outside code.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	using Element = BurdenPool;  // Ease sub-managers generic type referral without hurting usage elegancy.

	sealed class BurdenPoolManager: VALNOTEC.ProPricer.Model.Core.EntityModels.UniqueNamedEntity<Library, BurdenPoolLibrary, BurdenPool, VALNOTEC.ProPricer.Data.Core.DTO.BurdenPoolData, VALNOTEC.ProPricer.Model.Core.DataBuffers.BurdenPoolDataBuffer, VALNOTEC.ProPricer.Model.Core.BOEditContext<VALNOTEC.ProPricer.Model.Core.DataBuffers.BurdenPoolDataBuffer>>.BMManager
	{
		#region Constructor(s)
		BurdenPoolManager() {}
		#endregion


		#region Abstraction Implementation
		protected override BurdenPoolLibrary GetCollectionValue(Library parent) { return parent.burdenPools; }
		protected override void SetCollectionValue(Library parent, BurdenPoolLibrary value) { parent.burdenPools = value; }
		#endregion
	}
}
