/*
 * Byte-sized value kinds numbered 0 to 3; the default is Empty.
 */
namespace VALNOTEC.ProPricer.Model.General
{
    public enum BOPropertyValueType : byte
    { Empty = 0x00,
      Missing = 0x01,
      Any = 0x02,
      Value = 0x03 }
}
