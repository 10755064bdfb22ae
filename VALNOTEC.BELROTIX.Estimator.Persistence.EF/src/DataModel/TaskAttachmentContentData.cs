/*
 * Stores one task attachment as raw bytes, with its file name, a byte-coded type and an optional
 * size that may be null.
 */
using System;
namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
	public class TaskAttachmentContentData
	{
		public Guid Id {get; set;}
		public Guid TaskDataId {get; set;}
		public byte Type {get; set;}
		public string FileName {get; set;}
        public long? Size {get;set;}
		public byte[] Content {get; set;}
		public TaskData TaskData {get;set;}
	}
}
