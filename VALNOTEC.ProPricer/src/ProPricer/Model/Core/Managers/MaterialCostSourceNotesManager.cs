/*
 * Notes manager for material cost sources that returns a reference to the notes field of the
 * parent cast to IMaterialCostSourceClass, so the notes can be read and replaced in place. A
 * parent that does not implement that interface throws InvalidCastException.
 */
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
  internal sealed class MaterialCostSourceNotesManager : NotesWithAttachmentsManager<IMaterialCostSource, MaterialCostSourceNotes>
  {
    protected override ref MaterialCostSourceNotes GetItemRef(IMaterialCostSource parent)
      => ref ((IMaterialCostSourceClass)parent).notes;
  }
}
