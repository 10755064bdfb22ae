/*
 * Explicit codes from 1 to 6 with no zero member, so a default value matches no named action.
 */
namespace VALNOTEC.ProPricer.Model.General
{
    public enum BOCollectionEditAction
    { ItemEdit = 0x01,
      ItemDelete = 0x02,
      Clear = 0x03,
      Replace = 0x04,
      Reorder = 0x05,
      Update = 0x06 }
}
