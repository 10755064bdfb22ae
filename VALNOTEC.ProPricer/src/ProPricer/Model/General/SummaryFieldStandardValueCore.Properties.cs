/*
 * Provides the two property descriptors of a summary field standard value. Each is a single shared
 * instance that reads and writes one field of the object's data buffer. Value is required text,
 * checked by the base rules and then by EnsureValidName. Its length limit is 255 without an object
 * and the parent field's MaxLength with one. Description is limited to 255.
 */
using System;
using System.Diagnostics;

namespace VALNOTEC.ProPricer.Model.General
{
    public abstract partial class SummaryFieldStandardValueCore
    {
        public new abstract partial class Properties
        {
            /// <summary>
            /// '值' 屬性描述符類別.
            /// </summary>
            public sealed class ValueProperty : VALNOTEC.ProPricer.Model.Core.BOPlainTextPropertyDescriptor<ISummaryFieldStandardValue>
            {
                /// <summary>
                /// Created once; with the constructor private, GetDescriptor always returns this
                /// instance, so every caller shares it.
                /// </summary>
                private static readonly ValueProperty sharedDescriptor = new ValueProperty();

                /// <summary>
                /// 取得屬性描述符實例.
                /// </summary>
                /// <returns>描述符.</returns>
                [DebuggerStepThrough()]
                public static ValueProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                /// <summary>
                /// 初始化 (預設) 類別實例.
                /// </summary>
                private ValueProperty()
                    : base(PropertyIds.Value)
                {
                }

                /// <summary>
                /// 對是否必需輸入給予確定.
                /// </summary>
                /// <param name="context">組件環境內容.</param>
                /// <returns>確定結果.</returns>
                protected override BOPropertyAttribute<Boolean> CoreIsRequired(IComponentContext context)
                {
                    // Required in every context.
                    return true;
                }

                /// <summary>
                /// This limit applies when no specific object is given.
                /// </summary>
                protected override Int32 CoreGetMaxLength(IComponentContext context)
                {
                    const Int32 maxLength = 255;
                    return maxLength;
                }

                /// <summary>
                /// 取得在指定物件下數據的最大長度.
                /// </summary>
                /// <param name="component">目標物件.</param>
                /// <returns>值.</returns>
                protected override Int32 CoreGetMaxLength(ISummaryFieldStandardValue component)
                {
                    // With an object, the limit follows the parent field's MaxLength instead of
                    // 255.
                    return component.Parent.MaxLength;
                }

                protected override void EnsureValidValue(ISummaryFieldStandardValue component, BOPropertyValue<String> value)
                {
                    // The base checks run before the name check.
                    base.EnsureValidValue(component, value);
                    EnsureValidName(component, value);
                }

                /// <summary>
                /// 取得數據緩衝區中的數值.
                /// </summary>
                /// <param name="component">目標物件.</param>
                /// <returns>值.</returns>
                protected override BOPropertyValue<String> CoreGetValue(ISummaryFieldStandardValue component)
                {
                    // Reads the buffer's Value field; GetDataBuffer casts the component's buffer
                    // to its concrete type.
                    return GetDataBuffer(component).Value;
                }

                /// <summary>
                /// 將數值設置於數據緩衝區.
                /// </summary>
                /// <param name="component">目標物件.</param>
                /// <param name="value">值.</param>
                protected override void CoreSetValue(ISummaryFieldStandardValue component, BOPropertyValue<String> value)
                {
                    // Only the inner Value of the wrapper is stored in the buffer.
                    GetDataBuffer(component).Value = value.Value;
                }

            }

            /// <summary>
            /// '描述' 屬性描述符類別.
            /// </summary>
            public sealed class DescriptionProperty : VALNOTEC.ProPricer.Model.Core.BODescriptionPropertyDescriptor<ISummaryFieldStandardValue>
            {
                /// <summary>
                /// A single shared instance, as for ValueProperty.
                /// </summary>
                private static readonly DescriptionProperty sharedDescriptor = new DescriptionProperty();

                /// <summary>
                /// 取得屬性描述符實例.
                /// </summary>
                /// <returns>描述符.</returns>
                [DebuggerStepThrough()]
                public static DescriptionProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                /// <summary>
                /// 初始化 (預設) 類別實例.
                /// </summary>
                private DescriptionProperty()
                {
                }

                /// <summary>
                /// A fixed limit; this descriptor has no per-object override.
                /// </summary>
                protected override Int32 CoreGetMaxLength(IComponentContext context)
                {
                    return 255;
                }

                /// <summary>
                /// 取得數據緩衝區中的數值.
                /// </summary>
                /// <param name="component">目標物件.</param>
                /// <returns>值.</returns>
                protected override BOPropertyValue<String> CoreGetValue(ISummaryFieldStandardValue component)
                {
                    // Reads the buffer's Description field.
                    return GetDataBuffer(component).Description;
                }

                /// <summary>
                /// 將數值設置於數據緩衝區.
                /// </summary>
                /// <param name="component">目標物件.</param>
                /// <param name="value">值.</param>
                protected override void CoreSetValue(ISummaryFieldStandardValue component, BOPropertyValue<String> value)
                {
                    // Stores the inner Value in the buffer's Description field.
                    GetDataBuffer(component).Description = value.Value;
                }

            }
        }
    }
}
