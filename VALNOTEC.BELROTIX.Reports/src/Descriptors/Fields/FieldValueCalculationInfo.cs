/*
 * Describes how a field's value is calculated. The None singleton is the default for every field
 * descriptor; the sum variants carry the group and field to total.
 */
namespace VALNOTEC.BELROTIX.Reports.Descriptors.Fields
{
    using System;

    public abstract class FieldValueCalculationInfo
    {
        public abstract DataFieldValueCalculationType Type { get; }
        /// <summary>
        /// Depends on enum order: true for any calculation type whose underlying value is greater
        /// than None's.
        /// </summary>
        public bool IsAggregate()
        {
            return this.Type > DataFieldValueCalculationType.None;
        }
    }

    public sealed class NoneFieldValueCalculationInfo : FieldValueCalculationInfo
    {
        public override DataFieldValueCalculationType Type => DataFieldValueCalculationType.None;

        /// <summary>
        /// A single shared instance that DataFieldDescriptor assigns to each new field.
        /// </summary>
        public static NoneFieldValueCalculationInfo Instance = new NoneFieldValueCalculationInfo();
    }

    public class SumFieldValueCalculationInfo : FieldValueCalculationInfo
    {
        public SumFieldValueCalculationInfo(string groupName, string fieldName)
        {
            this.GroupName = groupName;
            this.FieldName = fieldName;
        }

        public string GroupName { get; }
        public string FieldName { get; }

        public override DataFieldValueCalculationType Type => DataFieldValueCalculationType.Sum;
    }

    /// <summary>
    /// Reuses the group and field names of a plain sum and differs only in the calculation type it
    /// reports.
    /// </summary>
    public class HierarchicalSumFieldValueCalculationInfo : SumFieldValueCalculationInfo
    {
        public HierarchicalSumFieldValueCalculationInfo(string groupName, string fieldName) : base(groupName, fieldName)
        {
        }

        public override DataFieldValueCalculationType Type => DataFieldValueCalculationType.HierarchicalSum;
    }
}
