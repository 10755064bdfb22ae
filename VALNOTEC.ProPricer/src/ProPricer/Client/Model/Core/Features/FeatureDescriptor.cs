/*
 * Maps feature identifiers from enum member names, from FeatureAttribute on types or enum fields,
 * and from reports. The name table is built once in the static constructor from every FeatureId
 * value. Each lookup by name, type or enum value returns FeatureId.None when nothing matches.
 */
namespace VALNOTEC.ProPricer.Client.Model.Core.Features
{
    using System;
    using System.Collections.Generic;
	using VALNOTEC.Core;
	using VALNOTEC.ProPricer.Data;
	using VALNOTEC.ProPricer.Model;
	using VALNOTEC.ProPricer.Model.General;

	/// <summary>
	/// Marks a type or enum field with the feature it belongs to; GetId(Type) also finds it on base
	/// types.
	/// </summary>
	[AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
	public sealed class FeatureAttribute : Attribute
    {
        public FeatureAttribute(FeatureId value)
        {
            Value = value;
        }

        public FeatureId Value { get; private set; }
    }

	[AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class FeatureGroupAttribute : Attribute
    { }

	public static class FeatureDescriptor
    {
        /// <summary>
        /// Built by the static constructor; because Add throws on a duplicate key, two values
        /// sharing a name would make the type fail to initialize.
        /// </summary>
        private static readonly Dictionary<string, FeatureId> nameMap;

        static FeatureDescriptor()
        {
            FeatureId[] values = EnumDescriptor.GetValues<FeatureId>();
            nameMap = new Dictionary<string, FeatureId>(values.Length);
            for (int i = 0; i < values.Length; i++)
            {
                nameMap.Add(EnumDescriptor.GetName(values[i]), values[i]);
            }
        }

		/// <summary>
		/// The dictionary uses the default comparer, so matching is case-sensitive; a null name
		/// throws rather than returning None.
		/// </summary>
		public static FeatureId GetId(string name)
        {
            FeatureId value;
            if (!nameMap.TryGetValue(name, out value))
                return FeatureId.None;

            return value;
        }

		public static FeatureId GetId(Type type)
        {
            FeatureAttribute attribute = Attribute.GetCustomAttribute(type, typeof(FeatureAttribute), true) as FeatureAttribute;
            if (attribute == null)
                return FeatureId.None;

            return attribute.Value;
        }

		/// <summary>
		/// The attribute is read from the enum field whose name is value.ToString(), so the value
		/// must be a single named member.
		/// </summary>
		public static FeatureId GetId(Enum value)
        {
            FeatureAttribute attribute = Attribute.GetCustomAttribute(value.GetType().GetField(value.ToString()), typeof(FeatureAttribute), true) as FeatureAttribute;
            if (attribute == null)
                return FeatureId.None;

            return attribute.Value;
        }

        /// <summary>
        /// Batch reports and user-sourced reports map to fixed features. Any other report is cast
        /// to RegularReport, which throws if it is not one, and its source key is resolved through
        /// the matching GetId overload.
        /// </summary>
        public static FeatureId GetId(IReport target)
        {
            if (target.ReportType == ReportType.Batch)
                return FeatureId.ReportBatch;

            if (target.SourceType == SourceType.User)
                return FeatureId.ReportCustomReports;

            return GetId(((RegularReport)target).Source.Key);
        }
    }
}
