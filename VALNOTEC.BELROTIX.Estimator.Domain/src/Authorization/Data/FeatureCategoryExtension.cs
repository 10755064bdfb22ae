/*
 * Reads the attribute of type T placed on the FeatureId enum field that matches a value, using
 * reflection on the field found by name.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using System;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Data
{
	public static class FeatureCategoryExtension
	{
		public static T GetAttribute<T>(this FeatureId value) where T : Attribute
		{
			var type = typeof(FeatureId);
			// A value with no named member gives a null name, and GetField then throws.
			// SingleOrDefault gives null when the field has no T and throws when it has more than
			// one.
			var name = Enum.GetName(type, value);
			return type.GetField(name)
						 .GetCustomAttributes(false)
						 .OfType<T>()
						 .SingleOrDefault();
		}
	}
}
