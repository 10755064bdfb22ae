/*
 * Joins the material cost source, library currency change target and cost source component
 * contracts. It adds internal access to the backing MaterialCostSourceDataBuffer and to notes
 * returned by reference, so notes can be edited in place.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Operations;
namespace VALNOTEC.ProPricer.Model.Core
{
    internal interface IMaterialCostSourceClass: IMaterialCostSource, ILibraryCurrencyChangeTarget, IMaterialCostSourceComponent
    {
        ref MaterialCostSourceNotes notes { get; }
        MaterialCostSourceDataBuffer DataBuffer { get; }
    }    
}
