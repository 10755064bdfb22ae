/*
 * The SecurityRole aggregate root holds a name, a description and per-feature permission sets kept
 * in a RolePermissionManager. Mutating methods change that state and record domain events through
 * Record, except Update, which records none. Category-wide enable and disable loop over every
 * feature of the category and write each change through SetCore. They collect the per-feature
 * events into one batch event, which is recorded only when it has items. The private constructor
 * is called only from the nested Factory: Create and CopyFrom record an event, CreateFrom rebuilds
 * from the snapshot that GetSnapshot produces and records nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Model
{
	public class SecurityRole : AggregateRoot
	{
		private StandardName name;
		private StandardText description;
		/// <summary>
		/// Each role gets its own manager, created and filled in the constructor; all permission
		/// reads and writes go through it.
		/// </summary>
		private RolePermissionManager manager;

		/// <summary>
		/// Null name or description fail here; permissionsInfo is handed to manager.Initialize
		/// without a null check at this level.
		/// </summary>
		private SecurityRole(EntityId id, StandardName name, StandardText description,
			IEnumerable<RolePermissionInfo> permissionsInfo) : base(id)
		{
			this.name = name ?? 
				throw new ArgumentNullException(nameof(name));
			
			this.description = description ??
				throw new ArgumentNullException(nameof(description));

			manager = new RolePermissionManager();
			manager.Initialize(permissionsInfo);
		}

		public StandardName Name => name;

		public void Rename(StandardName name)
		{
			if (name == null)
			{
				throw new ArgumentNullException(nameof(name));
			}

			// Renaming to a name equal by == returns before any state change, so no
			// SecurityRoleRenamed event is recorded.
			if (this.name == name)
			{
				return;
			}

			var previousName = this.name;
			this.name = name;

			Record(new SecurityRoleRenamed(this, previousName));
		}

		public StandardText Description => description;

		/// <summary>
		/// Unlike Rename, a description change records no domain event.
		/// </summary>
		public void Update(StandardText description)
		{
			if (description == null)
			{
				throw new ArgumentNullException(nameof(description));
			}

			if (this.description == description)
			{
				return;
			}

			this.description = description;
		}

		public IEnumerable<RolePermissionInfo> PermissionsInfo => manager.GetInfoList();

		/// <summary>
		/// Records a SecurityRolePermissionSet event on every call, whether or not the stored value
		/// changed.
		/// </summary>
		public void Set(RolePermissionInfo info)
		{
			SetCore(info);
			Record(new SecurityRolePermissionSet(this, info));
		}
		
		/// <summary>
		/// For each feature in the category whose PermissionMask allows the requested permission,
		/// ORs that permission into the current set and adds Access. So enabling Edit on a feature
		/// holding nothing yields Edit|Access. Features whose mask lacks the permission are left as
		/// they are and add no batch item.
		/// </summary>
		public void EnableCategoryFeaturesPermission(CategoryPermissionInfo info)
		{
			IEnumerable<FeatureId> features = FeatureHelper.GetFeaturesBy(info.Category);
			var batchEvent = new BatchSecurityRolePermissionSet(this);
			
			foreach (FeatureId feature in features)
			{
				RolePermissionInfo featureInfo = manager.GetInfo(feature);
			
				// Chequea si el permiso puede configurarse para el feature
				if (!featureInfo.CanSetPermission(info.Permission))
				{
					continue;
				}

				// Configura el permiso especificado sobre el feature
				PermissionSet permissionSet = featureInfo.PermissionSet | info.Permission;

				// Agrega el permiso de acceso si corresponde
				if (!permissionSet.HasFlag(PermissionSet.Access))
				{
					permissionSet = permissionSet | PermissionSet.Access;
				}
				
				var featureInfoUpdated = new RolePermissionInfo(feature, permissionSet);
				SetCore(featureInfoUpdated);
				
				batchEvent.Add(new SecurityRolePermissionSet(this, featureInfoUpdated));
			}
			
			// Si no hay cambios, no dispara ningún evento.
			if (batchEvent.GetItems().Count() == 0)
			{
				return;
			}
			
			Record(batchEvent);
		}
		
		/// <summary>
		/// Features with no permissions are skipped. Removing Access clears the whole set, so a
		/// feature is never left with other permissions but no Access. Any other permission is
		/// cleared bit by bit. Every feature that had some permission adds a batch item, even when
		/// the cleared bit was not set.
		/// </summary>
		public void DisableCategoryFeaturesPermission(CategoryPermissionInfo info)
		{
			IEnumerable<FeatureId> features = FeatureHelper.GetFeaturesBy(info.Category);
			var batchEvent = new BatchSecurityRolePermissionSet(this);
			
			foreach (FeatureId feature in features)
			{
				RolePermissionInfo featureInfo = manager.GetInfo(feature);
				
				if (!featureInfo.HasPermissions)
				{
					continue;
				}
				
				// Quitar el Access quita todos los permisos
				PermissionSet permissionSet;
				if (info.Permission == PermissionSet.Access)
				{
					permissionSet = 0;
				}
				else
				{
					permissionSet = featureInfo.PermissionSet & ~info.Permission;	
				}
				
				var featureInfoUpdated = new RolePermissionInfo(feature, permissionSet);
				SetCore(featureInfoUpdated);
				
				batchEvent.Add(new SecurityRolePermissionSet(this, featureInfoUpdated));
			}

			// Si no hay cambios, no dispara ningún evento.
			if (batchEvent.GetItems().Count() == 0)
			{
				return;
			}
			
			Record(batchEvent);
		}
		
		/// <summary>
		/// The single point that writes to the manager; it records nothing, so callers decide which
		/// event to record.
		/// </summary>
		private void SetCore(RolePermissionInfo info)
		{
			manager.Set(info);
		}

		/// <summary>
		/// Builds the persisted form that Factory.CreateFrom reads back. PermissionsInfo values are
		/// already masked by each feature's PermissionMask, and features with an empty set are left
		/// out.
		/// </summary>
		public SecurityRoleSnapshot GetSnapshot()
		{
			var snapshot = new SecurityRoleSnapshot();
			
			snapshot.Id = id.Value;
			snapshot.Name = Name.Value;
			snapshot.Description = Description.Value;
			
			List<SecurityRoleSnapshot.PermissionInfoSnapshot> permissionsInfo = 
				new List<SecurityRoleSnapshot.PermissionInfoSnapshot>();

			// Solo guarda los permisos que vienen con valor
			IEnumerable<RolePermissionInfo> list = PermissionsInfo
				.Where(p => p.PermissionSet != 0);

			foreach (var permission in list)
			{
				permissionsInfo.Add(new SecurityRoleSnapshot.PermissionInfoSnapshot()
				{
					Feature = permission.Feature,
					PermissionSet = permission.PermissionSet
				});
			}

			snapshot.PermissionsInfo = permissionsInfo.ToArray();

			return snapshot;
		}

		/// <summary>
		/// onDelete runs before the event is recorded, so if it throws, no SecurityRoleDeleted is
		/// recorded. A null onDelete is allowed and only the event is recorded.
		/// </summary>
		public static void Delete(SecurityRole role, Action<SecurityRole> onDelete)
		{
			if (role == null)
			{
				throw new ArgumentNullException(nameof(role));
			}

			onDelete?.Invoke(role);

			role.Record(new SecurityRoleDeleted(role));
		}
		
		public static class Factory
		{
			public static SecurityRole Create(
				EntityId id,
				StandardName name,
				StandardText description,
				IEnumerable<RolePermissionInfo> permissionsInfo)
			{
				var role = new SecurityRole(id, name, description, permissionsInfo);
				
				role.Record(new SecurityRoleCreated(role));
				
				return role;
			}
			
			/// <summary>
			/// Rehydrates a stored role without recording any event. A null PermissionsInfo array
			/// is only hit when manager.Initialize enumerates the lazy sequence from
			/// SnapshotHelper.
			/// </summary>
			public static SecurityRole CreateFrom(SecurityRoleSnapshot snapshot)
			{
				if (snapshot == null)
				{
					throw new ArgumentNullException(nameof(snapshot));
				}
				
				return new SecurityRole(
					id: snapshot.Id,
					name: snapshot.Name,
					description: snapshot.Description,
					permissionsInfo: SnapshotHelper.CreateFrom(snapshot.PermissionsInfo));
			}

			/// <summary>
			/// The new role gets the source's current permission sets under a new id, name and
			/// description. It records SecurityRoleCopied instead of SecurityRoleCreated.
			/// </summary>
			public static SecurityRole CopyFrom(SecurityRole source, EntityId id, StandardName name,
				StandardText description)
			{
				if (source == null)
				{
					throw new ArgumentNullException(nameof(source));
				}

				var role = new SecurityRole(
					id: id,
					name: name,
					description: description,
					permissionsInfo: source.PermissionsInfo);

				role.Record(new SecurityRoleCopied(source, role));

				return role;
			}

			public static class SnapshotHelper
			{
				/// <summary>
				/// An iterator method: nothing runs, and a null array does not throw, until the
				/// result is enumerated.
				/// </summary>
				public static IEnumerable<RolePermissionInfo> CreateFrom(
					SecurityRoleSnapshot.PermissionInfoSnapshot[] permissionsInfo)
				{
					foreach (var permissionInfo in permissionsInfo)
					{
						yield return new RolePermissionInfo(
							featureId: permissionInfo.Feature,
							permissionSet: permissionInfo.PermissionSet);
					}
				} 
			}
		}
	}
}
