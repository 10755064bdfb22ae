/*
 * Pairs a feature name with a user id for one permission check. Validate throws ArgumentException
 * on a blank name or an empty id, and the permission service calls it before any lookup.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Data;
using System;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Authorization
{
    public class AccessControlContext
    {
        public AccessControlContext(string featureName, Guid userId)
        {
            FeatureName = featureName;
            UserId = userId;
        }

        public string FeatureName { get; private set; }

        public Guid UserId { get; private set; }

        public void Validate()
        {
            if (!StringUtils.IsPresent(this.FeatureName))
            {
                // The property name is passed as the exception message, not as the parameter name.
                throw new ArgumentException(nameof(FeatureName));
            }

            if (GuidUtils.IsEmpty(this.UserId))
            {
                throw new ArgumentException(nameof(UserId));
            }
        }
    }
}
