/*
 * Domain exceptions for security roles and for invalid permission input. Each derives from
 * EstimatorException or DuplicatedException and supplies its text through an overridden hook,
 * GetMessage or GetEntityType and GetName, rather than a constructor message. Most keep the
 * offending role, id or raw value in a property so handlers can inspect it.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Data;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Model
{
	public sealed class SecurityRoleNotFoundException : EstimatorException
	{
		/// <summary>
		/// Rejecting a null id here lets GetMessage read Id.Value without its own null check.
		/// </summary>
		public SecurityRoleNotFoundException(EntityId id)
		{
			if (id == null)
			{
				throw new ArgumentNullException(nameof(id));
			}
			
			this.Id = id;
		}
		
		public EntityId Id { get; private set; }

		protected override string GetMessage()
		{
			return $"Role '{this.Id.Value}' not found.";
		}
	}

	/// <summary>
	/// Supplies the fixed entity type "Role" and the duplicated role's name to the
	/// DuplicatedException hooks. A null name is rejected up front because GetName dereferences it.
	/// </summary>
	public sealed class DuplicatedSecurityRoleException : DuplicatedException
	{
		private StandardName name;
		
		public DuplicatedSecurityRoleException(StandardName name)
		{
			if (name == null)
			{
				throw new ArgumentNullException(nameof(name));
			}
			
			this.name = name;
		}

		protected override string GetEntityType()
		{
			return "Role";
		}

		protected override string GetName()
		{
			return this.name.Value;
		}
	}
	
	/// <summary>
	/// Carries the role that could not be deleted. The message is fixed and does not name the role.
	/// </summary>
	public sealed class UsedSecurityRoleCantBeDeletedException : EstimatorException
	{
		public UsedSecurityRoleCantBeDeletedException(SecurityRole role)
		{
			if (role == null)
			{
				throw new ArgumentNullException(nameof(role));
			}

			this.SecurityRole = role;
		}

		public SecurityRole SecurityRole { get; private set; }
		
		protected override string GetMessage()
		{
			return "Unable to delete the role while it is assigned to a user.";
		}
	}
	
	/// <summary>
	/// Thrown by RolePermissionInfo when the raw feature string is not a FeatureId member name. The
	/// raw string is kept as given.
	/// </summary>
	public sealed class InvalidFeatureIdException : EstimatorException
	{
		public InvalidFeatureIdException(string id)
		{
			FeatureId = id;
		}
		
		public string FeatureId { get; private set; }

		protected override string GetMessage()
		{
			return $"Security Feature '{FeatureId}' is invalid.";
		}
	}
	
	/// <summary>
	/// Thrown by CategoryPermissionInfo when the category string is not a FeatureCategory member
	/// name.
	/// </summary>
	public sealed class InvalidFeatureCategoryIdException : EstimatorException
	{
		public InvalidFeatureCategoryIdException(string id)
		{
			CategoryId = id;
		}
		
		public string CategoryId { get; private set; }

		protected override string GetMessage()
		{
			return $"Security Category '{CategoryId}' is invalid.";
		}
	}
	
	/// <summary>
	/// The message leaves out the rejected number; read it from the PermissionSet property.
	/// </summary>
	public sealed class InvalidPermissionSetValueException : EstimatorException
	{
		public InvalidPermissionSetValueException(int permissionSet)
		{
			PermissionSet = permissionSet;
		}
		
		public int PermissionSet { get; private set; }

		protected override string GetMessage()
		{
			return $"Invalid Permission Set value.";
		}
	}
	
	/// <summary>
	/// Thrown by CategoryPermissionInfo when the value is a defined PermissionSet but has more than
	/// one bit set.
	/// </summary>
	public sealed class SinglePermissionSetValueExpectedException : EstimatorException
	{
		public SinglePermissionSetValueExpectedException(int permissionSetValue)
		{
			PermissionSetValue = permissionSetValue;
		}
		
		public int PermissionSetValue { get; private set; }

		protected override string GetMessage()
		{
			return $"Single Permission value is expected (Access, Edit, Add, or Delete).";
		}
	}
	
	public sealed class SecurityRoleWithInsufficientPermissionException : EstimatorException
	{
		public SecurityRoleWithInsufficientPermissionException(SecurityRole role)
		{
			this.SecurityRole = role;
		}

		public SecurityRole SecurityRole { get; private set; }
		
		protected override string GetMessage()
		{
			return
				$"Role '{this.SecurityRole.Name.Value}' lacks the administrative permissions you currently need.";
		}
	}
	
	/// <summary>
	/// Holds both the role and the feature so a handler can report which permission must stay
	/// enabled. The message itself is fixed.
	/// </summary>
	public sealed class SecurityRoleRequiresEditPermissionForFeatureException : EstimatorException
	{
		public SecurityRoleRequiresEditPermissionForFeatureException(SecurityRole role, FeatureId feature)
		{
            this.SecurityRole = role;
            this.Feature = feature;
		}

		public SecurityRole SecurityRole { get; private set; }
		public FeatureId Feature { get; private set; }
		
		protected override string GetMessage()
		{
			return "You are currently using this role and the Roles feature. The permission must remain enabled.";
		}
	}
}
