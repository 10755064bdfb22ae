/*
 * Builds and caches one descriptor per business object type. The type's BODescriptorTypeAttribute
 * names the descriptor class to create. A BODescriptionIdAttribute, or else a name derived from
 * how the type is nested, picks the text entry that DefaultDescription returns.
 */
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;

namespace VALNOTEC.ProPricer.Model.General
{
	public abstract class BODescriptor
	{
		#region Constructors

		internal BODescriptor()
		{ }

		#endregion


		#region General Properties

		public TextEntry DefaultDescription
		{
			get { return BODescription.GetEntry(descriptionId); }
		}

		#endregion


		#region General Methods

		private string descriptionId;

		public virtual IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
		{
			return null;
		}

		/// <summary>
		/// Each closed generic type gets its own static field, so CreateDescriptor runs once per
		/// TObject, on first use.
		/// </summary>
		private static class DescriptorCache<TObject> where TObject : BusinessObject
		{
			public static readonly BODescriptor Descriptor = CreateDescriptor(typeof(TObject));
		}

		public static BODescriptor GetDescriptor<TObject>() where TObject : BusinessObject
		{
			return DescriptorCache<TObject>.Descriptor;
		}

		private static BODescriptor CreateDescriptor(System.Type objectType)
		{
			// The true argument lets Activator call a non-public parameterless constructor, such
			// as the internal one declared here.
			var x = (BODescriptor)System.Activator.CreateInstance
			(
				((BODescriptorTypeAttribute)System.Attribute.GetCustomAttribute
				(
					objectType,
					typeof(BODescriptorTypeAttribute),
					true
				)).Value,
				true
			);
			var y = (BODescriptionIdAttribute)System.Attribute.GetCustomAttribute
			(
				objectType,
				typeof(BODescriptionIdAttribute),
				true
			);
			x.descriptionId = (y != null) ? y.Value : GetDefaultDescriptionId(objectType);
			return x;
		}

		private static string GetDefaultDescriptionId(System.Type objectType)
		{
			// Nested types are prefixed by their declaring types, e.g. class B nested in A yields
			// "A_B".
			if (objectType.IsNested)
				return string.Format("{0}_{1}", GetDefaultDescriptionId(objectType.DeclaringType), objectType.Name);
			else
				return objectType.Name;
		}

		#endregion
	}
}
