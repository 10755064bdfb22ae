/*
 * Moves burden values to new row positions after an algorithm change and merges values that land
 * on the same position. Update sorts the items by position and asks the change info for each
 * item's new position. Items whose new position is negative are dropped, the remaining items are
 * packed toward the front of the container, and the leftover tail is trimmed.
 */
using System;

using VALNOTEC.Core.Collections;
using static VALNOTEC.Core.Collections.Algorithms;
using static VALNOTEC.Core.Mappers;

using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;

namespace VALNOTEC.ProPricer.Model.Core
{
    internal static class AlgorithmChangeRateCard
    {
        public static bool Update(ref DataContainer<BurdenValueData> data, AlgorithmChangeInfo info)
        {
            if (data.Count == 0)
                return false;

            data.Items.SortByKey(VALNOTEC.Core.Mappers.Select<BurdenValueData, int>(item => item.Position));

            var unique = new SetBuffer<int>();
            bool includesChanges = false;
            for (int i = 0; i < data.Count; i++)
            {
                BurdenValueData item = data[i];

                int position = item.Type == BurdenValueType.Cost ? info.GetNewRegularElementPosition(item.Position, 0) : info.GetNewInputElementPosition(item.Position);
                // A negative new position also differs from the old one, so removing an item makes
                // Update return true.
                if (position != item.Position)
                    includesChanges = true;

                if (position >= 0)
                {
                    item.Position = position;
                    int p;
                    // When Put reports a new position, p is the slot to store the item in;
                    // otherwise p is the slot already holding that position. Example: two Cost
                    // items moved from 3 and 5 to 3, with values 10 and 2.5, become one item at 3
                    // with value Fix(12.5). An item of another type that lands on an occupied
                    // position is discarded.
                    if (unique.Put(position, out p))
                        data[p] = item;
                    else
                    {
                        BurdenValueData itemExisting = data[p];
                        if (itemExisting.Type == item.Type)
                        {
                            itemExisting.Value = PPMath.Fix(itemExisting.Value + item.Value);
                            data[p] = itemExisting;
                        }
                    }
                }
            }
            // Slots are filled from the front, so only the first unique.Count entries hold
            // results.
            data.Items.RemoveRangeFromBack(data.Count - unique.Count);
            return includesChanges;
        }
    }
}
