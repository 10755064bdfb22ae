/*
 * Holds the notifications of one workflow step, typed against the step's notification data and
 * buffer. The whole collection is read-only when the parent step is predefined.
 */
#region Using directives

using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;

#endregion

namespace VALNOTEC.ProPricer.Model {

	public sealed class WorkflowStepNotificationCollection
		: ChildEntity<WorkflowStep, WorkflowStepNotificationCollection, WorkflowStepNotification, WorkflowStepData.Notification,
				 WorkflowStepDataBuffer.Notification, BOSpreadEditContext<WorkflowStepDataBuffer.Notification>>.BMCollection {

		private WorkflowStepNotificationCollection() {
		}

		protected override bool IsReadOnlyCore() {
			return Parent.Type.IsPredefined();
		}
	}
}
