/*
 * An assembly material whose unit cost is, unless overridden, the sum of its elements' material
 * unit costs times quantities. That sum is cached in the data buffer and rebuilt lazily: changes
 * to the element collection clear it, and UpdateUnitCostInfo refills it. The Override descriptor
 * switches between this derived cost and a manually entered one, adjusting the cache, cost source
 * and validation. Breadth-first traversals over nested assemblies list the distinct parts and
 * sub-assemblies used. Copying opens both assemblies' cost sources and element collections,
 * optionally clears target content, then merges costs and elements matched by material.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Operations;
using DEV = VALNOTEC.ProPricer.Data.Core.DTO;

namespace VALNOTEC.ProPricer.Model
{
    [BODescriptorType(typeof(Descriptor))]
    public sealed class Assembly : MaterialLibrary<AssemblyLibrary, Assembly>.BMObject, ICopyProcessor<Assembly, AssemblyCopyOptions>, ICopyable<Assembly>
    {
        /// <summary>
        /// Compared against the sender in OnChildCollectionChanged to tell element changes apart
        /// from other child collections.
        /// </summary>
        internal AssemblyElementCollection elements;

        Assembly()
        {
        }

        internal new AssemblyManager SubEntityManager
        {
            get { return (AssemblyManager)base.SubEntityManager; }
        }

        protected override void OnChildCollectionChanged(BusinessObjectCollection sender, CoreCollectionChangedEventArgs e)
        {
            // Only non-overridden assemblies drop their cached cost; an overridden assembly keeps
            // its entered cost when elements change.
            if (sender == elements && this.IsCalculable())
            {
                InvalidateUnitCostInfo();
                ContentChanged();
            }
        }

        internal bool IsCalculable()
        {
            return !this.dataBuffer.Override;
        }

        void InvalidateUnitCostInfo()
        {
            // A null UnitCost is the "not computed" marker that UpdateUnitCostInfo checks, so
            // clearing it forces a recomputation on the next call.
            this.dataBuffer.Currency = null;
            this.dataBuffer.UnitCost = null;
        }

        internal void UpdateUnitCostInfo()
        {
            // Any non-null value, including 0, counts as already computed and is kept.
            if (this.dataBuffer.UnitCost != null)
                return;

            // Without multi-currency the library currency is used as is; with it, the currency is
            // taken from the elements' materials.
            bool multiCurrency = ParentLibrary.EnableMaterialMultiCurrency;
            Currency currency = this.ParentLibrary.Currency;
            double cost = 0;

            int count = 0;
            foreach (AssemblyElement e in this.Elements.items)
            {
                IMaterial material = e.Material;
                // Elements without a material are skipped and do not advance count.
                if (material == null)
                    continue;
                if (multiCurrency)
                {
                    // The first priced material fixes the currency; if it has none, the loop stops
                    // with currency null and cost still 0.
                    if (count == 0)
                    {
                        if ((currency = material.Currency) == null)
                            break;
                    }
                    else if (currency != material.Currency)
                    {
                        // Mixed currencies give no usable total: with a first material in one
                        // currency and a second in another, the result is currency null and cost
                        // 0.
                        currency = null;
                        cost = 0;
                        break;
                    }
                }
                // Example: unit costs 2.5 and 4 with quantities 2 and 3 give 5 + 12 = 17.
                cost += (material.UnitCost * e.Quantity);
                count++;
            }

            // With multi-currency on and no priced elements, currency stays the library currency
            // and cost is 0.
            this.dataBuffer.Currency = currency;
            this.dataBuffer.UnitCost = cost;
        }

        public bool Override
        {
            get { return Properties.OverrideProperty.GetDescriptor().GetValue(this); }
            set { Properties.OverrideProperty.GetDescriptor().SetValue(this, value); }
        }


        public System.Collections.Generic.IEnumerable<IMaterial> GetUsedMaterials()
        {
            // assemblySet is both the visited set and the work queue: the index loop also reaches
            // assemblies put in during iteration, so the walk is breadth-first. The root is added
            // but never yielded, and Put's result gates each yield so a shared sub-assembly is
            // reported and expanded only once.
            SetBuffer<Part> partSet = new SetBuffer<Part>(0);
            SetBuffer<Assembly> assemblySet = new SetBuffer<Assembly>(0);
            assemblySet.Add(this);

            for (int i = 0; i < assemblySet.Count; i++)
            {
                Assembly ay = assemblySet.GetAt(i);
                foreach (AssemblyElement ae in ay.Elements.items)
                {
                    IMaterial material = ae.Material;
                    if (material.Type == Data.MaterialType.Assembly)
                    {
                        Assembly childAssembly = (Assembly)material;
                        if (assemblySet.Put(childAssembly))
                            yield return childAssembly;
                        continue;
                    }
                    // Every material that is not an assembly is treated as a part.
                    Part p = (Part)material;
                    if (partSet.Put(p))
                        yield return p;
                }
            }
        }

        /// <summary>
        /// Same walk as GetUsedMaterials, but sub-assemblies are only queued for expansion and
        /// never yielded.
        /// </summary>
        public System.Collections.Generic.IEnumerable<Part> GetUsedParts()
        {
            SetBuffer<Part> partSet = new SetBuffer<Part>(0);
            SetBuffer<Assembly> assemblySet = new SetBuffer<Assembly>(0);
            assemblySet.Add(this);

            for (int i = 0; i < assemblySet.Count; i++)
            {
                Assembly ay = assemblySet.GetAt(i);
                foreach (AssemblyElement ae in ay.Elements.items)
                {
                    IMaterial material = ae.Material;
                    if (material.Type == Data.MaterialType.Assembly)
                    {
                        assemblySet.Put((Assembly)material);
                        continue;
                    }

                    Part p = (Part)material;
                    if (partSet.Put(p))
                        yield return p;
                }
            }
        }

        /// <summary>
        /// Same walk, yielding only sub-assemblies; parts are ignored.
        /// </summary>
        public System.Collections.Generic.IEnumerable<Assembly> GetUsedAssemblies()
        {
            SetBuffer<Assembly> assemblySet = new SetBuffer<Assembly>(0);
            assemblySet.Add(this);

            for (int i = 0; i < assemblySet.Count; i++)
            {
                Assembly ay = assemblySet.GetAt(i);
                foreach (AssemblyElement ae in ay.Elements.items)
                {
                    IMaterial material = ae.Material;
                    if (material.Type == Data.MaterialType.Assembly)
                    {
                        Assembly childAssembly = (Assembly)material;
                        if (assemblySet.Put(childAssembly))
                            yield return childAssembly;
                        continue;
                    }
                }
            }
        }


        public void CopyTo(Assembly target)
        {
            this.DoCopyTo(target, AssemblyCopyOptions.Default);
        }

        public void CopyTo(Assembly target, AssemblyCopyOptions options)
        {
            this.DoCopyTo(target, options);
        }

        void ICopyProcessor<Assembly, AssemblyCopyOptions>.CopyTo(Assembly target, AssemblyCopyOptions options)
        {
            // With no option selected, nothing is opened or changed.
            if (!options.Content && !options.Elements && !options.Quotes && !options.PurchaseOrders && !options.OtherCosts)
                return;

            this.EnsureSameComponentContext(target);

            // Each Open is paired with a Close in a finally block, so all four collections are
            // closed in reverse order even if a copy step throws.
            this.CostSources.Open();
            try
            {
                target.CostSources.Open();
                try
                {
                    this.Elements.Open();
                    try
                    {
                        target.Elements.Open();
                        try
                        {
                            // Content copying first prunes the target's costs and elements, then
                            // copies the base data. The merges below still run when only Elements,
                            // Quotes, PurchaseOrders or OtherCosts are set.
                            if (options.Content)
                            {
                                this.DeleteCosts(target, options);
                                this.DeleteElements(target, options);
                                this.CopyToCore(target);
                            }

                            this.CopyCosts(target, options);
                            this.CopyElements(target, options);
                        }
                        finally
                        {
                            target.Elements.Close();
                        }
                    }
                    finally
                    {
                        this.Elements.Close();
                    }
                }
                finally
                {
                    target.CostSources.Close();
                }
            }
            finally
            {
                this.CostSources.Close();
            }
        }

        private void DeleteElements(Assembly target, AssemblyCopyOptions options)
        {
            if (options.Elements)
            {
                // Keeps only target elements whose material also appears in the source and that
                // the filter accepts, so CopyElements can update them in place; the rest are
                // removed.
                target.Elements.Delete(targetElement =>
                {
                    AssemblyElement sourceElement = this.Elements.Find(targetElement.Material);
                    return sourceElement == null || (options.ElementFilter != null && options.ElementFilter(sourceElement) == false);
                });
            }
            else
            {
                // When elements are not being copied, content replacement empties the target's
                // element list entirely.
                target.Elements.DeleteAll();
            }
        }

        private void CopyElements(Assembly target, AssemblyCopyOptions options)
        {
            if (!options.Elements)
                return;

            IEnumerable<AssemblyElement> sourceElements = this.Elements.ItemsToCopy();

            if (options.ElementFilter != null)
                sourceElements = sourceElements.Where(options.ElementFilter);

            foreach (AssemblyElement sourceElement in sourceElements)
            {
                // Elements are matched by material: an existing target element is edited in place,
                // otherwise a new one is added.
                AssemblyElement targetElement = target.Elements.Find(sourceElement.Material);

                if (targetElement == null)
                    targetElement = target.Elements.AddNew(null);
                else
                    targetElement.BeginEdit(null);

                // On failure the edit is cancelled before rethrowing, so a partly copied element
                // is not committed.
                try
                {
                    sourceElement.CopyTo(targetElement);
                    targetElement.EndEdit(null);
                }
                catch
                {
                    targetElement.CancelEdit(null);
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns a function yielding an assembly's direct child assemblies. Children from a
        /// different material library are left out, so only same-library dependencies are reported.
        /// </summary>
        public static Func<Assembly, IEnumerable<Assembly>> Dependency()
        {
            return item => item.Elements.Items().Where(
                e => e.Material.Type == Data.MaterialType.Assembly &&
                     e.Material.ParentMaterialLibrary == e.ParentMaterialLibrary)
                    .Select(e => (Assembly)e.Material);
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public AssemblyElementCollection Elements
        {
            // Resolved through the sub-entity manager on every access rather than read from the
            // elements field.
            get { return SubEntityManager.Element.ResolveCollection(this); }
        }

        sealed class Descriptor : Material.Descriptor
        {
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                // Routes the Override id to the shared OverrideProperty descriptor; every other id
                // goes to the base material descriptor.
                if (propertyId == PropertyIds.Override)
                    return Properties.OverrideProperty.GetDescriptor();
                return base.GetPropertyDescriptor(propertyId);
            }
        }

        public new sealed class Properties : MaterialLibrary<AssemblyLibrary, Assembly>.BMObject.Properties
        {
            Properties()
            {
            }

            public sealed class OverrideProperty : BOBooleanPropertyDescriptor<Assembly>
            {
                /// <summary>
                /// One shared descriptor instance; the private constructor prevents any others.
                /// </summary>
                static readonly OverrideProperty sharedDescriptor = new OverrideProperty();

                [System.Diagnostics.DebuggerStepThrough]
                public static OverrideProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                OverrideProperty()
                    : base(PropertyIds.Override)
                {
                }

                protected override BOPropertyValue<bool> CoreGetValue(Assembly component)
                {
                    return component.dataBuffer.Override;
                }

                protected override void CoreSetValue(Assembly component, BOPropertyValue<bool> value)
                {
                    component.dataBuffer.Override = value.Value;
                    // Turning override off clears the cached cost and the cost source, so the cost
                    // is derived from the elements again.
                    if (!component.dataBuffer.Override)
                    {
                        component.InvalidateUnitCostInfo();
                        component.dataBuffer.CostSource = String.Empty;
                        component.ValidationManager.Invalidate(PropertyIds.CostSource);
                    }
                    else
                    {
                        // Turning override on seeds the entered cost from the element sum, but
                        // only if no cost is cached yet.
                        component.UpdateUnitCostInfo();
                        // A currency equal to the library currency is stored as null.
                        if (component.dataBuffer.Currency != null && component.dataBuffer.Currency == component.ParentLibrary.Currency)
                            component.dataBuffer.Currency = null;
                    }
                    // UnitCost is revalidated in both branches, since either one can change it.
                    component.ValidationManager.Invalidate(PropertyIds.UnitCost);
                }
            }
        }
    }
}
