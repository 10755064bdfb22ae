/*
 * Splits a DuplicateAction into the separate flags that EntityLogContainer.Add uses to pick a log
 * message. Each method compares against one or two fixed values, so an action outside these sets
 * gives false from every method.
 */
using System;

namespace VALNOTEC.ProPricer.Data.Replication
{
	public static class Extensions
	{
		internal static Boolean IsSkip(this DuplicateAction target)
		{
			return target == DuplicateAction.Skip || target == DuplicateAction.SkipToAlternative;
		}


		internal static Boolean IsOverwrite(this DuplicateAction target)
		{
			return target == DuplicateAction.Overwrite || target == DuplicateAction.OverwriteAlternative;
		}


		internal static Boolean IsAlternative(this DuplicateAction target)
		{
			return target == DuplicateAction.SkipToAlternative || target == DuplicateAction.OverwriteAlternative;
		}


		internal static Boolean IsNewName(this DuplicateAction target)
		{
			return target == DuplicateAction.AddWithNewName || target == DuplicateAction.AutoAddWidthNewName;
		}


		internal static Boolean IsNewUserName(this DuplicateAction target)
		{
			// Unlike IsNewName, this excludes AutoAddWidthNewName.
			return target == DuplicateAction.AddWithNewName;
		}
	}
}
