/*
 * Holds a material library's assemblies. Deleting a batch reorders the assemblies by the relation
 * that Assembly.Dependency() supplies, inside a scope opened with a usage resolver built from the
 * same items.
 */
using System.Collections.Generic;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using static VALNOTEC.ProPricer.Model.General.EditClient;

namespace VALNOTEC.ProPricer.Model
{
    public sealed class AssemblyLibrary : MaterialLibrary<AssemblyLibrary, Assembly>.BMCollection
    {
        AssemblyLibrary()
          : base()
        {
        }

        protected override void Delete(IReadOnlyList<Assembly> items)
        {
            // The scope stays open until the base deletion returns, so the resolver built from
            // these items is current while every item is deleted.
            using (CurrentScope.Open(DeleteUsageResolver.Create(items)))
            {
                // The base Delete receives the batch in dependence order rather than the caller's
                // order.
                base.Delete((IReadOnlyList<Assembly>)Algorithms.DependenceOrder(items, Assembly.Dependency()));
            }
        }
    }
}
