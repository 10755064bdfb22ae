/*
 * Manages the single SystemSettings object owned by a Workspace, rather than a collection, through
 * BOParentContentManager.
 */
namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	using VALNOTEC.ProPricer.Data;
	using VALNOTEC.ProPricer.Data.Core;
	using VALNOTEC.ProPricer.Data.Core.DTO;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;

    internal sealed class SystemSettingsManager : BOParentContentManager<Workspace,
                                                        SystemSettings, 
                                                        SystemSettingsData> 
	{
		private SystemSettingsManager() {  }
		

		/// <summary>
		/// Returns a reference to the field itself, so the base can both read and assign it.
		/// InitializeItem then passes the item its workspace and this manager.
		/// </summary>
		protected override ref SystemSettings GetItemRef(Workspace parent)
		{
			return ref parent.systemSettings;
		}

		protected override void InitializeItem(SystemSettings target, Workspace parent)
		{
			target.Initialize(parent, this);
		}
	}
}
