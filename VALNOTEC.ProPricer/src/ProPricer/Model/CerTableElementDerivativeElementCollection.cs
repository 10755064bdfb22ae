/*
 * Defines a sealed collection of CerTableElementDerivativeElement children owned by a
 * CerTableElement, binding the generic child-entity base to the derivative-element data contract
 * and data buffer through the aliases below.
 */
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using DataBuffer = VALNOTEC.ProPricer.Model.Core.DataBuffers.CerTableElementDataBuffer.DerivativeElement;
using DataContract = VALNOTEC.ProPricer.Data.Core.DTO.CerTableElementData.DerivativeElement;
using VALNOTEC.ProPricer.Model.Core;


namespace VALNOTEC.ProPricer.Model
{
	public sealed class CerTableElementDerivativeElementCollection : ChildEntity<CerTableElement, CerTableElementDerivativeElementCollection, CerTableElementDerivativeElement, DataContract, DataBuffer, BOEditContext<DataBuffer>>.BMCollection
	{
		/// <summary>
		/// This is the only constructor and it is private, so code outside this class cannot create
		/// instances with new.
		/// </summary>
		private CerTableElementDerivativeElementCollection() { }
	}
}
