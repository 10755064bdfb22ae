/*
 * Filters object usage information against a set of entities about to be deleted, dropping usage
 * location rows whose Id belongs to that set. Create takes the component type from the first
 * entity, keys all entities by Id and finds the Id column of that type's usage locations. Process
 * then, for a target of the same type, removes matching rows from the usage area of that type and
 * removes the area when no rows remain.
 */
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.General;
using System;
using System.Collections.Generic;

namespace VALNOTEC.ProPricer.Model.Core
{
    internal sealed class DeleteUsageResolver : EditClient, IObjectUsageFilter
    {
        private CoreComponentType targetType;
        private KeyedSetBuffer<EntityId, BusinessEntity> targetSet;
        private int idFieldIndex;

        public static DeleteUsageResolver Create<T>(IReadOnlyList<T> deleteSet)
            where T : BusinessEntity
        {
            // The component type comes from the first entry, so the list must not be empty.
            CoreComponentType type = CoreComponentDescriptor.GetComponentType(deleteSet[0]);
            int idFieldIndex = ObjectUsageLocationDescriptor.GetProperties(type).IndexOf("Id");

            DeleteUsageResolver resolver = new DeleteUsageResolver { targetType = type, idFieldIndex = idFieldIndex };
            resolver.targetSet = IdProvider.CreateKeyedSetBuffer<EntityId, BusinessEntity>(deleteSet.Count);
            for (int i = deleteSet.Count - 1; i >= 0; i--)
            {
                resolver.targetSet.Add(deleteSet[i]);
            }

            return resolver;
        }

        private DeleteUsageResolver()
          : base(EditClient.Current)
        {
        }

        public void Process(BusinessEntity target, ref DequeBuffer<ObjectUsageAreaInfo> info)
        {
            if (info.Count == 0 || targetType != CoreComponentDescriptor.GetComponentType(target))
                return;

            // Only the first area of the target type is handled, because each branch below ends
            // the loop.
            for (int i = 0; i < info.Count; i++)
            {
                if (info[i].Type == targetType)
                {
                    var locationInfo = info[i].LocationInfo;
                    int destIndex = 0;
                    // Compacts rows in place, keeping those whose Id is not in the delete set.
                    // Example: with ids a, b, c and b deleted, row 2 moves to row 1 and ItemCount
                    // becomes 2.
                    for (int j = 0; j < locationInfo.ItemCount; j++)
                    {
                        EntityId id = (Guid)locationInfo[j, idFieldIndex];

                        if (!targetSet.Contains(id))
                        {
                            if (destIndex != j)
                            {
                                locationInfo.data[destIndex] = locationInfo.data[j];
                            }
                            destIndex++;
                        }
                    }

                    // If every row was filtered out, the whole area is removed.
                    if (destIndex == 0)
                    {
                        info.RemoveAt(i);
                        break;
                    }

                    locationInfo.ItemCount = destIndex;
                    break;
                }
            }
        }
    }
}
