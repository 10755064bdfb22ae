/*
 * Fixed schema and package version numbers, compiled into callers as constants.
 */
namespace VALNOTEC.ProPricer.Data.Core
{
	internal class DatabaseVersion
	{
		public const int Schema  = 147;
		public const int Package = 147;
	}
}
