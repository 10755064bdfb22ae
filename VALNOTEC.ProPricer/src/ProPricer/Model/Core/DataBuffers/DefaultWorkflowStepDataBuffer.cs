/*
 * Holds a default workflow step's data: the auto-lock and signature switches, plus a nested
 * per-role buffer whose role reference is written through SetReferenceField instead of a plain
 * assignment.
 */
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data.Core.DTO;


namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	public sealed class DefaultWorkflowStepDataBuffer : BOStandardDataBuffer
	{
		private DefaultWorkflowStepDataBuffer() { }

		internal bool
			AutoLock,
			RequireSignature;

		public class StepRole : BODataBuffer
		{
			private DefaultWorkflowRole
				role;

			internal DefaultWorkflowRole Role
			{
				get { return this.role; }
				set { this.SetReferenceField( ref this.role, value ); }
			}

			internal StepRole() { }
		}
	}
}
