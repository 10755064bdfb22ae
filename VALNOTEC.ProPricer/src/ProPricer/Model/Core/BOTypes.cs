/*
 * Two class attributes that carry a Type or a string value, and a collector that records business
 * objects together with an access flag.
 */
using System;
using System.Collections.Generic;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core
{
	//--------------------------------------------------------------------------
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	internal sealed class BODescriptorTypeAttribute : Attribute
	{
		/// <summary>
		/// Inherited is true, so derived classes also carry this Type.
		/// </summary>
		public readonly Type Value;

		public BODescriptorTypeAttribute(Type value)
		{
			this.Value = value;
		}
    }
	
	//--------------------------------------------------------------------------
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	internal sealed class BODescriptionIdAttribute : Attribute
	{
		public readonly string Value;

		public BODescriptionIdAttribute(string value)
		{
			this.Value = value;
		}
	}

	//--------------------------------------------------------------------------
	internal sealed class CurrentUserAllowedTagsChangeContext
	{

		public void Add(BusinessObject target)
		{
			// The flag is captured when Add runs, not when TargetInfo is later read.
			this.TargetInfo.Add((target, target.IsUserAccessibleInternal()));
		}

		internal readonly List<(BusinessObject Target, bool IsAllowed)> TargetInfo = new List<(BusinessObject Target, bool IsAllowed)>();
	}
}
