/*
 * Byte-sized category codes from 0 to 3; the default is Undefined.
 */
namespace VALNOTEC.ProPricer.Model.General
{
    public enum ComponentCategory : byte
    { Undefined = 0x00,
      System = 0x01,
      Library = 0x02,
      Proposal = 0x03 }
}
