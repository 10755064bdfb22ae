/*
 * Ties proposal notes to the shared notes-with-attachments base: updates go out as a
 * notes-with-attachments modification built from this object's id and the given data, and
 * attachments are filed under the proposal large-object category.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;

namespace VALNOTEC.ProPricer.Model
{
    /// <summary>
    /// Notes with attachments for a proposal, stored under the proposal large-object category.
    /// </summary>
    public sealed class ProposalNotes : Core.EntityModels.NotesWithAttachments<Proposal, ProposalNotes>
    {
        internal ProposalNotes()
        {
        }

        internal override Modification GetUpdateCommand(NotesWithAttachmentsData data)
        {
            return new Modification.NotesWithAttachmentsUpdate<ProposalNotes>(id, data);
        }

        internal override LobCategory GetLobCategory()
        {
            return LobCategory.Proposal;
        }
    }
}
