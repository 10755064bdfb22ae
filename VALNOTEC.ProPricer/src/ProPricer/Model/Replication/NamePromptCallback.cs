/*
 * Returns a name for the target, given the originating object, a generator of unique names, and a
 * test for whether a name is unique.
 */
using System;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Replication
{
    public delegate string NamePromptCallback<TEntity>(IBusinessObject originator, TEntity target, 
                                                        Func<string> generateUniqueName, Func<string, bool> isUnique);
}
