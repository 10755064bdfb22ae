/*
 * Extension methods that convert between FolderCategory and ChangeLogTarget and test whether a
 * target exists in the current data model. A nested static class builds two dictionaries once.
 * They pair each non-default folder category with the target member named "Folder_" plus its name.
 */
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.Core;

namespace VALNOTEC.ProPricer.Data
{
	public static class ChangeLogTargetDescriptor
	{
		/// <summary>
		/// Throws KeyNotFoundException for the default FolderCategory, which the map leaves out.
		/// </summary>
		public static ChangeLogTarget ToChangeLogTarget(this FolderCategory source) => Maps.FromFolderCategory[source];

		public static bool IsFolder(this ChangeLogTarget source, out FolderCategory category) => Maps.ToFolderCategory.TryGetValue(source, out category);

		public static bool IsDefined(this ChangeLogTarget source) {
			if (source == ChangeLogTarget.Unknown)
				return false;

			FolderCategory category;
			// A folder target is judged by its folder category; every other target is checked
			// directly.
			return IsFolder(source, out category) ? DataModel.IsDefined(category) : DataModel.IsDefined(source);
		}

		private static class Maps
		{
			public static readonly Dictionary<FolderCategory, ChangeLogTarget> FromFolderCategory = EnumDescriptor
				.GetValues<FolderCategory>()
				.Where(item => item != default(FolderCategory))
				.ToDictionary(item => item, item => EnumDescriptor.ToEnum<ChangeLogTarget>(@"Folder_" + EnumDescriptor.GetName(item)));
			public static readonly Dictionary<ChangeLogTarget, FolderCategory> ToFolderCategory = FromFolderCategory.ToDictionary(item => item.Value, item => item.Key);
		}
	}
}
