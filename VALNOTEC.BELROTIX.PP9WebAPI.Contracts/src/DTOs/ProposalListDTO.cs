/*
 * Proposal identity by name and version, extended with the Guid, creator, timestamps, lock state,
 * location and status used in a proposal list.
 */
using System;

namespace VALNOTEC.BELROTIX.PP9WebAPI.DTOs
{
    public class ProposalNameVersionDTO
    {
        public string Name;
        public string Version;
    }

    public class ProposalListDTO : ProposalNameVersionDTO
    {
        public Guid Id;
        public string Description;
        public string Creator;
        public DateTime Creation;
        public DateTime Modification;
        public bool Locked;
        /// <summary>
        /// LockedDate is nullable while Locked is a plain bool, so each one is set independently of
        /// the other.
        /// </summary>
        public DateTime? LockedDate;
        public string Location;
        public string Status;
    }
}
