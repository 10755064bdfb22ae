/*
 * Manages the permission info of each Task through its permissionInfo field. Items can be created
 * by the base manager without data, or by InitializeContent with optional data.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using VALNOTEC.ProPricer.Model.Core.EntityModels;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	internal sealed class TaskPermissionInfoManager :
		BOParentContentManager<Task, TaskPermissionInfo, TaskPermissionInfoData>
	{
		protected override ref TaskPermissionInfo GetItemRef(Task parent) => ref parent.permissionInfo;

		/// <summary>
		/// The base creation path always initializes without data.
		/// </summary>
		protected override void InitializeItem(TaskPermissionInfo target, Task parent)
		{
			target.Initialize(parent, null);
		}

		/// <summary>
		/// Creates the object and stores it on the task before initializing it. If initialization
		/// throws, the field is cleared and the exception is rethrown. Omitting data gives the same
		/// initialization as InitializeItem.
		/// </summary>
		internal void InitializeContent(Task parent, TaskPermissionInfoData data = null)
		{
			var target = parent.permissionInfo = DefaultFactory<TaskPermissionInfo>.CreateInstance();
			try { target.Initialize(parent, data); }
			catch { parent.permissionInfo = null; throw; }
		}
	}
}
