/*
 * Gives internal access to resource field definitions and to three index-based maps per item:
 * values, texts and rules. It also resolves a standard value by EntityId. ItemCount, ValueIndex
 * and the three buffer methods all work with int counts and positions.
 */
using System;

using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General;
namespace VALNOTEC.ProPricer.Model.Core
{
    internal interface IResourceFieldValueManager
    {
        IResourceFieldDefinitionCollection<IResourceFieldDefinition> Definitions { get; }
        int ItemCount { get; }

        Map<Object, IResourceFieldStandardValue> ValueBuffer(int index);
        /// <summary>
        /// Text maps are keyed by BOCoreDataBuffer, while the value and rule maps are keyed by
        /// Object.
        /// </summary>
        Map<BOCoreDataBuffer, String> TextBuffer(int index);
        Map<Object, ResourceFieldRuleType> RuleBuffer(int index);

        IResourceFieldStandardValue ResolveValue(EntityId id);

        Data.Core.CoreDataFlags DataFlag { get; }

        int ValueIndex(int position);
    }
}
