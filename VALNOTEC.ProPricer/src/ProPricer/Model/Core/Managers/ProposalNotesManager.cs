/*
 * Plugs the Proposal's notes field into NotesWithAttachmentsManager, by reference so the base can
 * read or replace it.
 */
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
    internal sealed class ProposalNotesManager : NotesWithAttachmentsManager<Proposal, ProposalNotes>
    {
        protected override ref ProposalNotes GetItemRef(Proposal parent)
        { return ref parent.notes; }
    }
}
