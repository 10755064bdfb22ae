/*
 * Specifications that check raw string and short inputs before they are turned into the security
 * enums. SecurityPropertySpecifications returns a new instance on each call. The value-object
 * constructors run these checks in their Validate methods.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Data;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Specifications;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Model
{
	public class FeatureIdValueIsValidSpecification : CompositePropertySpecification<string>
	{
		public FeatureIdValueIsValidSpecification()
		{ }
		
		/// <summary>
		/// Enum.IsDefined with a string matches member names exactly and case-sensitively, so a
		/// numeric string such as "3" is rejected.
		/// </summary>
		public override bool IsSatisfiedBy(string value)
		{
			return Enum.IsDefined(typeof(FeatureId), value);
		}
	}
	
	public class PermissionSetValueIsValidSpecification : CompositePropertySpecification<short>
	{
		public PermissionSetValueIsValidSpecification()
		{ }
		
		/// <summary>
		/// Enum.IsDefined accepts only values equal to a named member, so a combination of flags
		/// passes only if the enum declares that combination as a member.
		/// </summary>
		public override bool IsSatisfiedBy(short value)
		{
			return Enum.IsDefined(typeof(PermissionSet), value);
		}
	}
	
	public class PermissionValueIsValidSpecification : CompositePropertySpecification<short>
	{
		public PermissionValueIsValidSpecification()
		{
				
		}
		
		/// <summary>
		/// TryParse succeeds for any numeric string, so range is not checked here. The bit test
		/// accepts zero or a single set bit: 4 &amp; 3 = 0 passes, while 6 &amp; 5 = 4 fails.
		/// </summary>
		public override bool IsSatisfiedBy(short value)
		{
			if (!Enum.TryParse(value.ToString(), out PermissionSet permission))
			{
				return false;
			}
			
			return permission == 0 || (permission & (permission - 1)) == 0;
		}
	}
	
	public class FeatureCategoryValueIsValidSpecification : CompositePropertySpecification<string>
	{
		public FeatureCategoryValueIsValidSpecification()
		{ }
		
		public override bool IsSatisfiedBy(string value)
		{
			return Enum.IsDefined(typeof(FeatureCategory), value);
		}
	}
	
	public static class SecurityPropertySpecifications
	{
		public static FeatureIdValueIsValidSpecification GetFeatureIdValueIsValidSpecification()
		{
			return new FeatureIdValueIsValidSpecification();
		}
		
		public static PermissionSetValueIsValidSpecification GetPermissionSetValueIsValidSpecification()
		{
			return new PermissionSetValueIsValidSpecification();
		}
		
		public static PermissionValueIsValidSpecification GetPermissionValueIsValidSpecification()
		{
			return new PermissionValueIsValidSpecification();
		}
		
		public static FeatureCategoryValueIsValidSpecification GetFeatureCategoryValueIsValidSpecification()
		{
			return new FeatureCategoryValueIsValidSpecification();
		}
	}
}
