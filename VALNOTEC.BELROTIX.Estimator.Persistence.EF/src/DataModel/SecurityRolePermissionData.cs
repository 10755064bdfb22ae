/*
 * Gives one security role a PermissionSet on a single feature. It uses the FeatureId and
 * PermissionSet types from the domain authorization data.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Data;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    public class SecurityRolePermissionData
    {
        public Guid SecurityRoleId { get; set; }
        public FeatureId Feature { get; set; }
        public PermissionSet PermissionSet { get; set; }
        public SecurityRoleData SecurityRole { get; set; }
    }
}
