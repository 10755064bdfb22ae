/*
 * Attribute that holds a PermissionSet; GetPermissionMask reads it from FeatureId fields.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Data
{
	public class PermissionMaskAttribute : Attribute
	{
		public PermissionMaskAttribute(PermissionSet value)
		{
			Value = value;
		}

		public PermissionSet Value { get; private set; }
	}
}
