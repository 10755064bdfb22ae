/*
 * Gives TMRateTableElement a private parameterless constructor, so code outside the class cannot
 * create one with new; the constructor does no initialization of its own.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.General;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.Operations;
using VALNOTEC.ProPricer.Model.Core.EntityModels;

namespace VALNOTEC.ProPricer.Model
{
    public sealed partial class TMRateTableElement
    {
        #region Constructors


        private TMRateTableElement()
        {

        }
        #endregion Constructors
    }
}
