using System;
using System.Reflection;

namespace VALNOTEC.Core
{
	/// <summary>
	/// Names, values and member attributes of enum types.
	/// </summary>
	public static class EnumDescriptor
	{
		public static T ToEnum<T>(string value) where T : struct
		{
			return ToEnum<T>(value, false);
		}

		/// <summary>
		/// Accepts a member name or a number; anything else throws ArgumentException.
		/// </summary>
		public static T ToEnum<T>(string value, bool ignoreCase) where T : struct
		{
			return (T)System.Enum.Parse(typeof(T), value, ignoreCase);
		}

		public static string GetName(System.Enum value)
		{
			return value.ToString();
		}

		public static T[] GetValues<T>() where T : struct
		{
			return (T[])System.Enum.GetValues(typeof(T));
		}

		/// <summary>
		/// The attribute on the member that declares the value, or null when the member has none
		/// or the value names no member.
		/// </summary>
		public static TAttribute GetAttribute<TAttribute>(System.Enum value) where TAttribute : Attribute
		{
			var field = value.GetType().GetField(value.ToString(), BindingFlags.Public | BindingFlags.Static);
			return field == null ? null : field.GetCustomAttribute<TAttribute>(false);
		}
	}
}
