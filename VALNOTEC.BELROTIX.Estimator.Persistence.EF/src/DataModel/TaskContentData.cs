/*
 * Holds one block of task content as raw bytes, with a byte-coded type and an optional size,
 * linked to one TaskData.
 */
using System;
namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
	public sealed class TaskContentData
	{
		
		public Guid Id {get; set;}
		public Guid TaskDataId {get; set;}
		public byte Type {get; set;}
        public long? Size {get;set;}
		public byte[] Content {get; set;}

		public TaskData TaskData {get;set;}
	}
}
