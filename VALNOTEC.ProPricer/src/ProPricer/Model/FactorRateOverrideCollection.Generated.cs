/*
 * Holds the factor rate overrides of a parent that has a factor rate table, and keeps a
 * factor-keyed index beside the base item storage so each factor maps to at most one override. The
 * storage hooks update the index whenever the base storage is initialized, cleared, disposed,
 * added to or removed from. CopyToCore replaces the target's overrides, re-creating each one
 * against the target's table and remapping factors by name when the libraries differ.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Operations;
using VALNOTEC.ProPricer.Model.Replication;
#pragma warning disable 1591, 0108, 0114

namespace VALNOTEC.ProPricer.Model
{
    /// <summary>
    /// <inheritdoc cref="FactorRateOverride"/>
    /// </summary>
    /// <seealso cref="FactorRateOverride"/>
    public sealed class FactorRateOverrideCollection : RateOverride<FactorRateOverrideCollection, FactorRateOverride, FactorRateOverrideData, FactorRateOverrideDataBuffer, BOEditContext<FactorRateOverrideDataBuffer>>.BMCollection, VALNOTEC.Core.IMapper<FactorRateOverride, Factor>
    {
        /// <summary>
        /// Keyed by each override's factor through this collection's IMapper implementation.
        /// </summary>
        private VALNOTEC.Core.Collections.KeyedSetBuffer<Factor, FactorRateOverride> factorIndex;

        private FactorRateOverrideCollection() { }

        public new FactorRateTable Table
        {
            [DebuggerStepThrough]
            get { return Parent.FactorRateTable; }
        }

        protected override Boolean IsAddableCore()
        {
            // Overrides can be added only while the parent has a factor rate table.
            return Table != null;
        }

        /// <exclude/>
        public FactorRateOverride AddNew(IEditClient client, FactorRateTableElement element)
        {
            return AddNewCore(client, element);
        }

        internal FactorRateTableElement GetTableElement(Factor factor)
        {
            // Null when the table has no element for the factor; CreateOverride turns that into an
            // exception.
            return Table.Elements.Find(factor);
        }

        Factor VALNOTEC.Core.IMapper<FactorRateOverride, Factor>.Map(FactorRateOverride source)
        {
            return source.Factor;
        }

        protected override void CoreInitializeItemStorage(Int32 capacity)
        {
            base.CoreInitializeItemStorage(capacity);
            // The index is created with the same capacity and uses this collection as its key
            // mapper.
            factorIndex = new VALNOTEC.Core.Collections.KeyedSetBuffer<Factor, FactorRateOverride>(capacity, this);
        }

        protected override void CoreClearItemStorage()
        {
            base.CoreClearItemStorage();
            factorIndex.Clear();
        }

        protected override void CoreDisposeItemStorage()
        {
            base.CoreDisposeItemStorage();
            factorIndex = null;
        }

        protected override void CoreAddItem(FactorRateOverride item)
        {
            base.CoreAddItem(item);
            factorIndex.Add(item);
        }

        protected override void CoreRemoveItem(FactorRateOverride item)
        {
            base.CoreRemoveItem(item);
            // The entry is removed by the item's current factor, which is the key it was added
            // under.
            factorIndex.Remove(item.Factor);
        }

        /// <inheritdoc cref="FactorRateOverrideData.FactorId" />
        public FactorRateOverride Find(Factor factor)
        {
            using (OpenAccessibleScope())
            {
                return FindInternal(factor);
            }
        }

        internal FactorRateOverride FindInternal(Factor factor)
        {
            // Returns null when no override exists for the factor.
            return VALNOTEC.Core.Collections.KeyedSet.Find(factorIndex, factor).GetValueOrDefault();
        }

        protected override void CopyToCore(FactorRateOverrideCollection target)
        {
            // The target is emptied first. If a later item fails, the overrides already completed
            // stay in the target.
            target.DeleteAll();
            foreach (FactorRateOverride item in this.ItemsToCopy())
            {
                Factor currentFactor = item.Factor;
                // Factors belong to a library; across libraries the matching factor is looked up
                // by name, and a missing one stops the copy.
                if (!ReferenceEquals(this.Parent.Library, target.Parent.Library))
                {
                    currentFactor = target.Parent.Library.Factors.Find(currentFactor.Name);
                    if (currentFactor == null)
                    {
                        throw new ProPricerException(String.Format(BOPropertyExceptionMessage.Factor_NotInFactorTable, item.Factor.Name));
                    }
                }

                FactorRateOverride targetOverride = target.CreateOverride(currentFactor);

                try
                {
                    // A timescale mismatch matters only when there are period rates; an override
                    // with only a default rate copies across.
                    if (item.Timescale != targetOverride.Timescale && item.Rates.Count > 0)
                    {
                        throw new ProPricerException(String.Format(BOPropertyExceptionMessage.FactorOverrideCollection_CannotCopyDifferentTimescale, currentFactor.Name));
                    }

                    FactorRateOverrideData data = item.ExportContent();
                    // The exported data still names the source factor, so its id is rewritten to
                    // the target factor before import.
                    data.FactorId = currentFactor.Id;
                    targetOverride.ImportContent(data, CoreDataFlags.None);
                    targetOverride.EndEdit(null);
                }
                catch
                {
                    // The half-built override's edit is cancelled before the exception propagates.
                    targetOverride.CancelEdit(null);
                    throw;
                }
            }
        }

        private FactorRateOverride CreateOverride(Factor factor)
        {
            FactorRateTableElement tableElement = GetTableElement(factor);
            if (tableElement == null)
            {
                // A factor with no element in the target's table cannot be overridden there.
                throw new ProPricerException(String.Format(BOPropertyExceptionMessage.Factor_NotInFactorTable, factor.Name));
            }

            return AddNew(null, tableElement);
        }
    }
}
