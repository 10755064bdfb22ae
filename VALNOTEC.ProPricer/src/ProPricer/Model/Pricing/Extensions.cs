/*
 * Copies the per-item fields of a pricing buffer into a pricing context before the formula runs.
 * It also derives the context's BTL position and direct cost level.
 */
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.Pricing
{
    public static class Extensions
    {
        internal static void PrepareFrom(this PricingContextBase context, PricingBufferBase buffer)
        {
            context.UseScheduledRates = buffer.UseScheduledRates;
            context.Quantity = buffer.Quantity;
            context.ResourceName = buffer.ResourceName;
            context.BurdenPoolName = buffer.BurdenPoolName;
            context.ResourceClassName = buffer.ResourceClassName;
            // ResourceFields and BurdenCostIsActual are shared by reference, not copied.
            context.ResourceFields = buffer.ResourceFields;
            context.HoursIsActual = buffer.HoursIsActual;
            context.DirectCostIsActual = buffer.DirectCostIsActual;
            context.BurdenCostIsActual = buffer.BurdenCostIsActual;
            // The context position is one higher than the buffer's, so the buffer default of -1
            // becomes 0, which Execute runs with the calculator built without BTL position.
            context.BTLPosition = buffer.BTLPosition + 1;
            context.DirectCostLevel = -1;
            // The search starts at the context position. For example, buffer position 2 starts the
            // search at element 3. If no cost-level element is found, DirectCostLevel stays -1.
            if (context.BTLPosition > 0)
            {
                IBurdenCostElementCollection<IBurdenCostElement> allElements = context.Algorithm.BurdenCostElements;
                for (int i = context.BTLPosition; i < allElements.Count; i++)
                {
                    if (allElements[i].Type.IsCostLevel())
                    {
                        context.DirectCostLevel = i;
                        break;
                    }
                }
            }
        }
    }
}
