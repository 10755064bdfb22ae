using System.Windows;
using VALNOTEC.Core;
using VALNOTEC.ProPricer;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;

// ReSharper disable CheckNamespace
namespace VALNOTEC.ProPricer.Model
{
	#region CurrencyCollection

	public sealed class CurrencyCollection : UniqueNamedEntity<Workspace, CurrencyCollection, Currency, CurrencyData, CurrencyDataBuffer, BOEditContext<CurrencyDataBuffer>>.BMCollection
	{
		#region Construct/Initialize

		private CurrencyCollection() { }

		#endregion

		#region Permission

		/// <summary>
		/// Permissions come only from the system settings, masked to collection-level rights.
		/// </summary>
		protected override PermissionSet GetPermissionsCore()
		{
			// no parent permissions through ParentWorkspace since system is accessible in any viewed state

			var systemPermissions = SecurityManager.GetPermissions(ParentWorkspace.SystemSettings);
			var permissions = systemPermissions & PermissionSet.Collection;

			// currency collection supports add if system is modifiable

			if (systemPermissions.AllowEdit())
			{
				// Add is granted only when the system settings can be edited. Other collection
				// rights follow the system permissions directly.
				permissions |= PermissionSet.Add;
			}

			return permissions;
		}

		#endregion
	}
	#endregion
}
