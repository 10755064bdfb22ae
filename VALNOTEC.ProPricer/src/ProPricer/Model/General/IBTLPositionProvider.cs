/*
 * Exposes a single read-only Int16, BTLPosition.
 */
using System;
namespace VALNOTEC.ProPricer.Model.General
{
    public interface IBTLPositionProvider
    {
        Int16 BTLPosition { get; }
    }
}
