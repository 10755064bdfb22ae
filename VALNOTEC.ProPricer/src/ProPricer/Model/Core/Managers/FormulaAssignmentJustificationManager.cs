/*
 * Plugs FormulaAssignment's justification field into the shared NotesWithAttachmentsManager logic,
 * returning it by reference so the base can read or replace the note.
 */
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
    internal sealed class FormulaAssignmentJustificationManager : NotesWithAttachmentsManager<FormulaAssignment, FormulaAssignmentJustification>
    {
        protected override ref FormulaAssignmentJustification GetItemRef(FormulaAssignment parent)
        { return ref parent.justification; }
    }
}
