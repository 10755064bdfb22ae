/*
 * Details for one summary field value: a description, the SOW and BOE text, and the attachments
 * for each.
 */
namespace VALNOTEC.BELROTIX.PP9WebAPI.DTOs
{
    public class SummaryFieldInfoDTO
    {
        public string Description;        
        public string SOW;
        public string BOE;
        public PBSAttachmentDTO[] BOEAttachments;
        public PBSAttachmentDTO[] SOWAttachments;
    }
}
