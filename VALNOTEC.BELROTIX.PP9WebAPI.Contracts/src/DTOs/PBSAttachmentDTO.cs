/*
 * Attachment holding a file name, an optional size and the raw byte content.
 */
namespace VALNOTEC.BELROTIX.PP9WebAPI.DTOs
{
    public class PBSAttachmentDTO
    {
        public string FileName;
        public long? Size;
        public byte[] Content;
    }
}
