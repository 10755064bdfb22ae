/*
 * A proposal task with optional dates, a quantity and a fee, its resource and travel assignments,
 * summary field values keyed by string, and SOW and BOE text with attachments.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.PP9WebAPI.DTOs
{
    public class TaskDTO
    {
        public string Name;
        public string Description;
        public DateTime? StartDate;
        public DateTime? EndDate;
        /// <summary>
        /// Quantity is a non-nullable int, so it reads as 0 when unset, while Fee and both dates
        /// stay null.
        /// </summary>
        public int Quantity;
        public double? Fee;

        public ResourceAssignmentDTO[] Resources;
        public TravelAssignmentDTO[] Travels;
        public Dictionary<string, SummaryFieldValueDTO> SummaryFields;
        public string SOW;
        public string BOE;
        public TaskAttachmentDTO[] BOEAttachments;
        public TaskAttachmentDTO[] SOWAttachments;
    }
}
