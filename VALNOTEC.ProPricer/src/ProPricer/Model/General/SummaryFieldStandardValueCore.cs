/*
 * Base for summary field standard value entities. Static helpers cast an object's current or
 * original data buffer to its concrete type. The Descriptor maps the Value and Description
 * property ids to their shared descriptors and defers other ids to its base. Rules holds the
 * shared validation rules: Value is required, and Value must be unique among sibling values,
 * ignoring case.
 */
using System;

using VALNOTEC.ProPricer.Model.Core.DataBuffers;

namespace VALNOTEC.ProPricer.Model.General
{
    /// <summary>
    /// 摘要欄位標準值物件核心類別 (abstract).
    /// </summary>
    public abstract partial class SummaryFieldStandardValueCore: BusinessEntity
    {
        /// <summary>
        /// 取得和指定 <see cref="ISummaryFieldStandardValue"/> 物件相關聯的數據緩衝區.
        /// </summary>
        /// <param name="target">指定的物件.</param>
        /// <returns>相關聯的數據緩衝區.</returns>
        internal static SummaryFieldStandardValueDataBuffer GetDataBuffer(ISummaryFieldStandardValue target)
        {
            // The direct cast throws InvalidCastException if the component carries a buffer of
            // another type.
            return (SummaryFieldStandardValueDataBuffer)((IBusinessObject)target).Component.DataBuffer;
        }

        /// <summary>
        /// 取得和指定 <see cref="ISummaryFieldStandardValue"/> 物件相關聯的原始數據緩衝區.
        /// </summary>
        /// <param name="target">指定的物件.</param>
        /// <returns>相關聯的數據緩衝區, 如果並無原始數據緩衝區則返回 <c>null</c>.</returns>
        internal static SummaryFieldStandardValueDataBuffer GetOriginalDataBuffer(ISummaryFieldStandardValue target)
        {
            VALNOTEC.ProPricer.Model.Core.BOEditContext editContext = ((IBusinessObject)target).Component.EditContext;
            // Null when the object has no edit context; otherwise the original buffer kept in that
            // context.
            return editContext == null ? null : (SummaryFieldStandardValueDataBuffer)editContext.OriginalDataBuffer;
        }

        /// <summary>
        /// Protected, so only derived types can construct it.
        /// </summary>
        protected SummaryFieldStandardValueCore()
        {
            // Prevents default constructor.
        }

        /// <summary>
        /// 摘要欄位標準值物件描述符類別.
        /// </summary>
        public new class Descriptor: BODescriptor
        {
            /// <summary>
            /// 取得描述符.
            /// </summary>
            /// <param name="propertyId">屬性標識.</param>
            /// <returns>描述符, 如果不存在則返回 <c>null</c>.</returns>
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                // A matching id returns the shared descriptor instance.
                if (propertyId == PropertyIds.Value)
                {
                    return SummaryFieldStandardValueCore.Properties.ValueProperty.GetDescriptor();
                }

                if (propertyId == PropertyIds.Description)
                {
                    return SummaryFieldStandardValueCore.Properties.DescriptionProperty.GetDescriptor();
                }

                // Ids not handled here fall back to the base descriptor.
                return base.GetPropertyDescriptor(propertyId);
            }
        }

        /// <summary>
        /// 摘要欄位標準值物件屬性描述符容器類別 (abstract).
        /// </summary>
        public new abstract partial class Properties: BusinessObject.Properties
        {
            protected Properties()
            {
                // Prevents default constructor.
            }
        }

        public new abstract class Rules
        {
            /// <summary>
            /// Built once at type initialization; GetRules returns this same array on every call.
            /// </summary>
            private static readonly BOValidationRule[] rules = new BOValidationRule[]
            {
                // 值
                new VALNOTEC.ProPricer.Model.General.Rules.BORequiredPropertyRule(SummaryFieldStandardValueCore.Properties.ValueProperty.GetDescriptor()),

                // 唯一
                new SummaryFieldStandardValueCore.Rules.UniqueValueRule()
            };

            internal static BOValidationRule[] GetRules()
            {
                return rules;
            }

            protected Rules()
            {
                // Prevents default constructor.
            }

            /// <summary>
            /// 唯一的值規則類別.
            /// </summary>
            public sealed class UniqueValueRule : Model.General.Rules.BOUniqueKeyRule
            {
                /// <summary>
                /// Values are compared with the other standard values of the field, ignoring case.
                /// </summary>
                internal override bool DefaultValidate(BusinessObject component, ref BOValidationRuleError errorInfo)
                {
                    // Compares this Value with each sibling in the parent collection, skipping the
                    // object itself by reference. A match under ordinal comparison ignoring case
                    // fails the rule, so "abc" and "ABC" conflict.
                    var descriptor = SummaryFieldStandardValueCore.Properties.ValueProperty.GetDescriptor();
                    // A non-string value becomes null, and string.Equals treats two nulls as
                    // equal, so two siblings without a value also conflict.
                    var value = descriptor.GetGenericValue((ISummaryFieldStandardValue)component) as string;
                    foreach (BusinessObject other in component.ParentCollection.GetInternalIterator())
                    {
                        if (!ReferenceEquals(other, component) && string.Equals(descriptor.GetGenericValue((ISummaryFieldStandardValue)other) as string, value, StringComparison.OrdinalIgnoreCase))
                        {
                            // Stops at the first duplicate found.
                            SetErrorInfo(component, ref errorInfo);
                            return false;
                        }
                    }
                    return true;
                }

                internal UniqueValueRule()
                {
                    // Prevents default constructor.
                }

                protected override bool CoreIsDependentOf(VALNOTEC.ProPricer.Model.General.BOPropertyId propertyId)
                {
                    // Declares Value as the only property this rule depends on.
                    return propertyId.IsAnyOf(PropertyIds.Value);
                }

                internal override void SetErrorInfo(BusinessObject component, ref VALNOTEC.ProPricer.Model.General.BOValidationRuleError errorInfo, String errorMessage)
                {
                    SummaryFieldStandardValueCore.Properties.ValueProperty propertyDescriptor = SummaryFieldStandardValueCore.Properties.ValueProperty.GetDescriptor();
                    ISummaryFieldStandardValue header = (ISummaryFieldStandardValue)component;
                    // The error lists the Value property's id, its description and its current
                    // value for this object, and carries the given message.
                    errorInfo.InvalidProperties.Add(propertyDescriptor.Id, propertyDescriptor.GetDescription(header), propertyDescriptor.GetGenericValue(header));
                    errorInfo.Message = errorMessage;
                }
            }
        }
    }
}
