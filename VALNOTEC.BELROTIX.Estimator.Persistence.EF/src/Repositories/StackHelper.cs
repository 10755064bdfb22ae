/*
 * Stack helpers for breakdown structure rows: a peek that returns null on an empty stack, and a
 * push that keeps list order.
 */
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    public static class StackHelper
    {
        public static ProposalBreakdownStructureData PeekOrDefault(this Stack<ProposalBreakdownStructureData> s)
        {
            return s.Count > 0 ? s.Peek() : null;
        }

        public static void PushReverse(this Stack<ProposalBreakdownStructureData> s, List<ProposalBreakdownStructureData> list)
        {
            // Pushing [A, B, C] in reverse leaves A on top, so pops return the list's original
            // order.
            foreach (var c in list.ToArray().Reverse()) s.Push(c);
        }
    }
}
