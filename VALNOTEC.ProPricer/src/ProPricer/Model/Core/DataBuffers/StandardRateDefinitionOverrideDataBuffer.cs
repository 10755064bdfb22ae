/*
 * Wraps a map from time frame to a nullable rate for discrete rate overrides, presized by capacity
 * and copied through Clone.
 */
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
  internal struct StandardRateDefinitionOverrideDataBuffer
  {
    #region "Fields"
    
    internal MapBuffer<TimeFrame, double?> DiscreteRates;
    
    #endregion

    #region "Constructors"
    
    internal StandardRateDefinitionOverrideDataBuffer(int capacity)
      : this()
    {
      // The call to this() zero-initializes the struct before the map is assigned.
      this.DiscreteRates = new MapBuffer<TimeFrame, double?>(capacity);
    }
    
    #endregion

    #region "Internal methods"
    
    internal StandardRateDefinitionOverrideDataBuffer Clone()
    {
      // The copy holds DiscreteRates.Clone() rather than the same map reference.
      return new StandardRateDefinitionOverrideDataBuffer() { DiscreteRates = this.DiscreteRates.Clone() };
    }
    
    #endregion
  }
}
