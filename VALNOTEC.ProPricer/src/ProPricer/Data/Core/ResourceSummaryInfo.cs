/*
 * Supplies localized text entries, a Name and Description pair per summary grouping, looked up by
 * key through TextProvider.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.General;
using System.Data.Sql;
using System.Resources;
using System.Reflection;

namespace VALNOTEC.ProPricer.Data.Core
{
	internal class ResourceSummaryInfo : SRTextProvider
	{
		#region Constructors

		/// <summary>
		/// The constructor is private, so the class is not created directly; the resource base name
		/// and this type's assembly tell the ResourceManager where the strings live.
		/// </summary>
		private ResourceSummaryInfo() :
			base(new ResourceManager("VALNOTEC.ProPricer.Client.Resources.ResourceSummaryInfo", 
				typeof(ResourceSummaryInfo).GetTypeInfo().Assembly)) { }

		#endregion

		#region Public Properties

		/// <summary>
		/// Each property looks up the key that matches its own name; renaming a property without
		/// its key leaves the lookup unchanged, and a wrong key string points at a different entry.
		/// </summary>
		public static TextEntry ByBurdenPool_Description
		{
			get { return GetEntry("ByBurdenPool_Description"); }
		}

		public static TextEntry ByBurdenPool_Name
		{
			get { return GetEntry("ByBurdenPool_Name"); }
		}

		public static TextEntry ByClass_Description
		{
			get { return GetEntry("ByClass_Description"); }
		}

		public static TextEntry ByClass_Name
		{
			get { return GetEntry("ByClass_Name"); }
		}

		public static TextEntry ByResource_Description
		{
			get { return GetEntry("ByResource_Description"); }
		}

		public static TextEntry ByResource_Name
		{
			get { return GetEntry("ByResource_Name"); }
		}

		public static TextEntry BySourceType_Description
		{
			get { return GetEntry("BySourceType_Description"); }
		}

		public static TextEntry BySourceType_Name
		{
			get { return GetEntry("BySourceType_Name"); }
		}

		public static TextEntry ByTypeBurdenPool_Description
		{
			get { return GetEntry("ByTypeBurdenPool_Description"); }
		}

		public static TextEntry ByTypeBurdenPool_Name
		{
			get { return GetEntry("ByTypeBurdenPool_Name"); }
		}

		public static TextEntry ByTypeClass_Description
		{
			get { return GetEntry("ByTypeClass_Description"); }
		}

		public static TextEntry ByTypeClass_Name
		{
			get { return GetEntry("ByTypeClass_Name"); }
		}

		public static TextEntry ByTypeSummarizedNonLabor_Description
		{
			get { return GetEntry("ByTypeSummarizedNonLabor_Description"); }
		}

		public static TextEntry ByTypeSummarizedNonLabor_Name
		{
			get { return GetEntry("ByTypeSummarizedNonLabor_Name"); }
		}

		public static TextEntry ByType_Description
		{
			get { return GetEntry("ByType_Description"); }
		}

		public static TextEntry ByType_Name
		{
			get { return GetEntry("ByType_Name"); }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Delegates to TextProvider typed on this class, so callers may also pass any key
		/// directly, including keys that have no property here.
		/// </summary>
		public static TextEntry GetEntry(string key)
		{
			return TextProvider<ResourceSummaryInfo>.GetEntry(key);
		}

		#endregion
	}
}
