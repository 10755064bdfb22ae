using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    /// <summary>
    /// Names and describes one security role, and lists its per-feature permission rows and the
    /// users who hold it.
    /// </summary>
    public class SecurityRoleData
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public ICollection<SecurityRolePermissionData> Permissions { get; set; }
        public ICollection<UserData> UserData { get; set; }
    }
}
