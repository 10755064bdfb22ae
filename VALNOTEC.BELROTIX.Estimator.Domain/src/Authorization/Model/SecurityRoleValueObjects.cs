/*
 * Value objects and helpers that describe a role's permissions per feature and per category.
 * RolePermissionInfo pairs a FeatureId with a PermissionSet and always reads that set through the
 * feature's PermissionMask. CategoryPermissionInfo carries one permission bit for a whole category
 * and is the input to SecurityRole's category enable and disable. The string and short
 * constructors validate raw input through SecurityPropertySpecifications before converting it; the
 * enum constructor skips validation. RolePermissionInfoHelper answers whether one or several infos
 * grant a permission, counting only the bits each feature can hold.
 */
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Data;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Model
{
    public class RolePermissionInfo : ValueObject<RolePermissionInfo>
    {
        /// <summary>
        /// Stored unmasked; read it only through PermissionSet, which drops bits the feature cannot
        /// hold.
        /// </summary>
        private PermissionSet permissionSet;

        /// <summary>
        /// Validates first, so an unknown feature name or an undefined set value throws a domain
        /// exception before any conversion.
        /// </summary>
        public RolePermissionInfo(string featureId, short permissionSet)
        {
            this.Validate(featureId, permissionSet);

            this.Feature = featureId.ToEnum<FeatureId>();
            this.permissionSet = permissionSet.ToString().ToEnum<PermissionSet>();
        }

        public RolePermissionInfo(FeatureId featureId, PermissionSet permissionSet)
        {
            this.Feature = featureId;
            this.permissionSet = permissionSet;
        }

        public FeatureId Feature { get; private set; }

        public PermissionSet PermissionMask => Feature.GetPermissionMask();

        public FeatureCategory Category => Feature.GetCategory();
        
        /// <summary>
        /// If the stored set holds Delete but the feature's mask lacks Delete, this returns the set
        /// without it. HasPermissions, equality and snapshots all see the masked value.
        /// </summary>
        public PermissionSet PermissionSet => this.permissionSet & PermissionMask;

        /// <summary>
        /// HasFlag with a single flag is true when the mask includes it; with zero it is always
        /// true.
        /// </summary>
        public bool CanSetPermission(PermissionSet permission) => PermissionMask.HasFlag(permission);

        public bool HasPermissions => PermissionSet != 0;

        private void Validate(string featureId, short permissionSet)
        {
            // Verificando feature
            if (!SecurityPropertySpecifications.GetFeatureIdValueIsValidSpecification().IsSatisfiedBy(featureId))
            {
                throw new InvalidFeatureIdException(featureId);
            }
            
            // Verificando permissionSet
            if (!SecurityPropertySpecifications.GetPermissionSetValueIsValidSpecification()
                .IsSatisfiedBy(permissionSet))
            {
                throw new InvalidPermissionSetValueException(permissionSet);
            }
        }

        /// <summary>
        /// Equality uses the masked set, so two infos for the same feature that differ only in bits
        /// outside the mask compare equal.
        /// </summary>
        protected override IEnumerable<object> GetValueObjectAttributes()
        {
            return new object[] { Feature, PermissionMask, Category, PermissionSet };
        }
    }

    public static class RolePermissionInfoHelper
    {
        /// <summary>
        /// Requested bits outside the feature's mask are ignored. If none remain, HasFlag(0) is
        /// true, so asking for a permission the feature cannot hold returns true.
        /// </summary>
        public static bool Contains(this RolePermissionInfo info, PermissionSet permission)
        {
            PermissionSet requestedMask = permission & info.PermissionMask;

            return info.PermissionSet.HasFlag(requestedMask);
        }
        
        /// <summary>
        /// Applies the same masked check to each item and stops at the first failure; an empty
        /// array returns true.
        /// </summary>
        public static bool All(this RolePermissionInfo[] infos, PermissionSet permission)
        {
            for (int i = 0; i < infos.Length; i++)
            {
                PermissionSet requestedMask = permission & infos[i].PermissionMask;

                var result = infos[i].PermissionSet.HasFlag(requestedMask);
                if (!result)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns on the first item that passes the masked check; an empty array returns false.
        /// </summary>
        public static bool Any(this RolePermissionInfo[] infos, PermissionSet permission)
        {
            for (int i = 0; i < infos.Length; i++)
            {
                PermissionSet requestedMask = permission & infos[i].PermissionMask;

                var result = infos[i].PermissionSet.HasFlag(requestedMask);
                if (result)
                {
                    return true;
                }
            }

            return false;
        }
    }

    public class CategoryPermissionInfo : ValueObject<CategoryPermissionInfo>
    {
        /// <summary>
        /// Checks run in order: category name, then a defined PermissionSet value, then exactly one
        /// bit (or zero). Each failure throws its own exception.
        /// </summary>
        public CategoryPermissionInfo(string category, short permission)
        {
            this.Validate(category, permission);

            this.Category = category.ToEnum<FeatureCategory>();
            this.Permission = permission.ToString().ToEnum<PermissionSet>();
        }

        public FeatureCategory Category { get; private set; }
        public PermissionSet Permission { get; private set; }

        private void Validate(string category, short permission)
        {
            // Verificando categoría
            if (!SecurityPropertySpecifications.GetFeatureCategoryValueIsValidSpecification()
                .IsSatisfiedBy(category))
            {
                throw new InvalidFeatureCategoryIdException(category);
            }
            
            // Verificando que sea un valor válido en relación a la enumeración entera
            if (!SecurityPropertySpecifications.GetPermissionSetValueIsValidSpecification()
                .IsSatisfiedBy(permission))
            {
                throw new InvalidPermissionSetValueException(permission);
            }
            
            // Verificando que sea un valor válido en relación a la enumeración de bits independientes
            if (!SecurityPropertySpecifications.GetPermissionValueIsValidSpecification().IsSatisfiedBy(permission))
            {
                throw new SinglePermissionSetValueExpectedException(permission);
            }
        }

        protected override IEnumerable<object> GetValueObjectAttributes()
        {
            return new object[] { Category, Permission };
        }
    }
}
