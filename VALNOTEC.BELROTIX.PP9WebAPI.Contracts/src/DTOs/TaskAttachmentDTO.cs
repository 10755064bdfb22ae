/*
 * Task attachment with a file name, an optional size and the raw content, the same shape as
 * PBSAttachmentDTO.
 */
namespace VALNOTEC.BELROTIX.PP9WebAPI.DTOs
{
    public class TaskAttachmentDTO
    {
        public string FileName;
        public long? Size;
        public byte[] Content;
    }
}
