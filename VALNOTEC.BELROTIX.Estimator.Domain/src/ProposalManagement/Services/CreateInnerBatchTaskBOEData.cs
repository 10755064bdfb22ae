/*
 * Holds the input for one inner batch item on a task. It carries the new item's id, the task id,
 * an attachment given as a file name with optional bytes, a choice between replacing and appending
 * when a duplicate is met, and optional content. The constructor stores values as given, without
 * null checks. Only Content can be changed after construction.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
	public sealed class CreateInnerBatchTaskBOEData
	{
		#region Constructors

		public CreateInnerBatchTaskBOEData
			(EntityId id, EntityId task, TaskAttachment attachment, DuplicateOption option, byte[] content = null)
		{
			Id = id;
			Task = task;
			Attachment = attachment;
			Option = option;
			Content = content;
		}
		#endregion

		#region Nested Classes

		public sealed class TaskAttachment
		{
			public TaskAttachment(string fileName, byte[] content = null)
			{
				FileName = fileName;
				Content = content;
			}

			public String FileName { get; private set; }

			public Byte[] Content { get; private set; }
		}

		#endregion

		#region Properties

		public EntityId Id { get; }

		public EntityId Task { get; private set; }

		public TaskAttachment Attachment { get; private set; }

		public DuplicateOption Option { get; private set; }

		public Byte[] Content { get; set; }

		#endregion

		public enum DuplicateOption
		{
			Replace,
			Append
		}
	}

}
