/*
 * Pairs a CoreComponentType with a GenericDataContainer of location details and serializes both
 * through DataUnitSerializer, writing and reading Type before LocationInfo so the two orders
 * match.
 */
using VALNOTEC.ProPricer.Model.General;
using System;
using System.Runtime.CompilerServices;

namespace VALNOTEC.ProPricer.Data.Core
{
  public struct ObjectUsageAreaInfo : IDataUnit
  {
    #region IDataUnit Members

    void IDataUnit.WriteContent(DataUnitWriter writer)
    {
      DataUnitSerializer.Write(writer, Type);
      DataUnitSerializer.Write(writer, LocationInfo);
    }

    void IDataUnit.ReadContent(DataUnitReader reader)
    {
      DataUnitSerializer.Read(reader, out Type);
      DataUnitSerializer.Read(reader, out LocationInfo);
    }

    #endregion

    internal CoreComponentType Type;
    internal GenericDataContainer LocationInfo;
  }
}
