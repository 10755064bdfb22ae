/*
 * Defines the option objects passed to copy operations and the data used to switch a burden cost
 * algorithm. The copy options classes pair on/off flags, all defaulting to true, with optional
 * filter delegates, and each class exposes a static Default instance. AlgorithmInfo wraps
 * AlgorithmData and presents its burden cost elements as read-only structs.
 * AlgorithmCorrespondence maps each source element position to a target position. Its GetDefault
 * builds that map by matching source elements one after another, feeding each found position into
 * the next search. AlgorithmChangeOptions carries the target info together with such a map, and
 * AlgorithmChangeAffected holds lists of rate tables, work schedule tables and proposals.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using VALNOTEC.Core;
using VALNOTEC.Core.Collections;

using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Operations
{
    /// <exclude />
    public class CompositeRateTableCopyOptions : CopyOptions
    {
        /// <summary>
        /// Optional per-element predicate, null until a caller assigns one.
        /// </summary>
        public Func<CompositeRateTableElement, bool> ElementFilter;

        /// <summary>
        /// Default is a single shared instance whose fields are public and mutable, so assigning a
        /// field on it changes the defaults for every caller that uses Default.
        /// </summary>
        public static readonly CompositeRateTableCopyOptions Default = new CompositeRateTableCopyOptions();
        public bool Elements = true;
    }

    public sealed class AlgorithmInfo
    {
        private AlgorithmData data;
        private BurdenCostElements elements;

        /// <summary>
        /// The element wrappers are built once, here, from data.BurdenCostElements; elements later
        /// added to or removed from that list do not appear in Elements.
        /// </summary>
        internal AlgorithmInfo(AlgorithmData data)
        {
            this.data = data;
            this.elements = new BurdenCostElements(data);
        }
        internal AlgorithmData Data { get { return data; } }
        public string Name { get { return data.Name; } }
        public string Description { get { return data.Description; } }
        public BurdenCostElements Elements { get { return elements; } }
        public string Formula { get { return data.Formula; } }
        public int TotalPricePosition { get { return data.TotalPricePosition; } }

        /// <summary>
        /// Read-only list of element wrappers in the same order as the algorithm data, so an index
        /// here is the same position that AlgorithmCorrespondence uses for targets.
        /// </summary>
        public struct BurdenCostElements : IReadOnlyList<BurdenCostElement>
        {
            private DequeBuffer<BurdenCostElement> items;

            internal BurdenCostElements(AlgorithmData data)
            {
                // Sizes the buffer to the source count, then adds one wrapper per data element.
                this.items = new DequeBuffer<BurdenCostElement>(data.BurdenCostElements.Count);
                foreach (AlgorithmData.BurdenCostElement element in data.BurdenCostElements)
                    items.Add(new BurdenCostElement(element));
            }
            public int Count { get { return items.Count; } }
            public BurdenCostElement this[int index] { get { return items[index]; } }
            public IEnumerator<BurdenCostElement> GetEnumerator() { return items.GetEnumerator(); }
            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
        }
        public struct BurdenCostElement
        {
            private AlgorithmData.BurdenCostElement element;
            
            internal BurdenCostElement(AlgorithmData.BurdenCostElement element) { this.element = element; }
            /// <summary>
            /// Code falls back to Name when the data has no code; for example, an element with Name
            /// "Overhead" and a null Code reports Code "Overhead".
            /// </summary>
            public string Code { get { return element.Code ?? element.Name; } }
            public string Name { get { return element.Name; } }
            /// <summary>
            /// Description uses the same fallback to Name.
            /// </summary>
            public string Description { get { return element.Description ?? element.Name; } }
            public BurdenCostElementType Type { get { return element.Type; } }
            public bool Printable { get { return element.Printable; } }
        }
    }

    /// <summary>
    /// Pairs the target algorithm description with the map that says which target position each
    /// current element moves to.
    /// </summary>
    public sealed class AlgorithmChangeOptions
    {
        public AlgorithmInfo Info;

        public AlgorithmCorrespondence Correspondence;
    }

    public sealed class AlgorithmChangeAffected
    {
        internal AlgorithmChangeAffected(
            List<BurdenRateTable> burdenRateTables, List<DirectRateTable> directRateTables, List<CompositeRateTable> compositeRateTables,
            List<TMRateTable> tmRateTables, List<WorkScheduleTable> workScheduleTables, List<Proposal> proposals)
        {
            BurdenRateTables = burdenRateTables;
            DirectRateTables = directRateTables;
            CompositeRateTables = compositeRateTables;
            TMRateTables = tmRateTables;
            WorkScheduleTables = workScheduleTables;
            Proposals = proposals;
        }
        public List<BurdenRateTable> BurdenRateTables { get; private set; }
        public List<DirectRateTable> DirectRateTables { get; private set; }
        public List<CompositeRateTable> CompositeRateTables { get; private set; }
        public List<TMRateTable> TMRateTables { get; private set; }
        public List<WorkScheduleTable> WorkScheduleTables { get; private set; }
        public List<Proposal> Proposals { get; private set; }
    }

    /// <summary>
    /// Position map from the elements of the current algorithm to those of a target algorithm. The
    /// index is the source position, and the value is the target position, or -1 when the source
    /// element has no counterpart. Enumeration yields every source position in order, unmatched
    /// ones included.
    /// </summary>
    public sealed class AlgorithmCorrespondence : IReadOnlyCollection<KeyValuePair<int, int>>
    {
        /// <summary>
        /// Marks an unmatched position, both in the map and in the candidate slots of
        /// FindCorresponding.
        /// </summary>
        private const int empty = -1;

        private int[] map;

        public AlgorithmCorrespondence(int elementsCount)
        {
            // Every entry starts unmatched.
            map = ArrayHelper.Create(elementsCount, empty);
        }

        /// <summary>
        /// Count is the number of source elements, not the number of matched pairs.
        /// </summary>
        public int Count { get { return map.Length; } }
        public int this[int position] { get { return map[position]; } set {
            // The setter rejects positions outside the source range; the assigned value itself is
            // not checked against the target element count.
            if (position < 0 || position >= map.Length) throw new ArgumentOutOfRangeException("position");
            map[position] = value; } }
        public IEnumerator<KeyValuePair<int, int>> GetEnumerator()
        {
            for (int sourcePosition = 0; sourcePosition < map.Length; sourcePosition++)
                yield return new KeyValuePair<int, int>(sourcePosition, map[sourcePosition]);
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }

        /// <summary>
        /// Matches source elements in order. Each search receives the target position found for the
        /// previous element, so that candidates after it can be preferred and the target order
        /// tends to follow the source order.
        /// </summary>
        public static AlgorithmCorrespondence GetDefault(Algorithm algorithm, AlgorithmInfo targetInfo)
        {
            if (algorithm == null) throw new ArgumentNullException("algorithm");
            if (targetInfo == null) throw new ArgumentNullException("targetInfo");
            int elementsCount = algorithm.BurdenCostElements.Count;
            AlgorithmCorrespondence result = new AlgorithmCorrespondence(elementsCount);
            int previousFound = empty;
            for (int sourcePosition = 0; sourcePosition < elementsCount; sourcePosition++)
            {
                BurdenCostElement sourceElement = algorithm.BurdenCostElements[sourcePosition];
                int targetPosition = FindCorresponding(targetInfo.Data, sourceElement, previousFound);
                result.map[sourcePosition] = targetPosition;
                // previousFound is overwritten even with -1 when nothing matched, so the next
                // search then treats every target position as coming after the previous one.
                previousFound = targetPosition;
            }
            return result;
        }

        /// <summary>
        /// Exposes the array itself rather than a copy, so writes through it change this map
        /// directly.
        /// </summary>
        internal int[] Map { get { return map; } }

        /// <summary>
        /// Scores every target element against several criteria and returns the best-ranked hit.
        /// Each slot in positions records the candidate for one criterion, and the slot number is
        /// its rank, with a name match ranked first.
        /// </summary>
        private static int FindCorresponding(AlgorithmData targetData, BurdenCostElement element, int previousFound)
        {
            const int ByName = 0;
            const int ByDescription = 1;
            const int ByCode = 2;
            const int ByPrintable = 4;
            const int ByPrintableAfterPrevious = 3;
            const int ByType = 6;
            const int ByTypeAfterPrevious = 5;
            const int ByNext = 7;
            const int ByNextNext = 8;
            const int BySameness = 9;
            const int BySignificance = 10;

            // One slot per criterion, all starting empty.
            int[] positions = ArrayHelper.Create(11, empty);

            // Scans from the last target position down to 0. Slots guarded by an empty check keep
            // the highest matching position. Unguarded slots are overwritten and end with the
            // lowest position scanned, so the after-previous slots end with the closest position
            // after previousFound.
            for (int position = targetData.BurdenCostElements.Count - 1; position >= 0; position--)
            {
                AlgorithmData.BurdenCostElement targetElement = targetData.BurdenCostElements[position];
                // Only whether each element is a cost level is compared, so two elements that are
                // both not CostLevel count as alike here, whatever their types.
                if (IsSubtotal(element) == IsSubtotal(targetElement))
                {
                    if (positions[BySignificance] == empty) positions[BySignificance] = position;
                    if (previousFound < position) positions[ByNextNext] = position;
                }
                if (IsRegular(element) == IsRegular(targetElement))
                {
                    if (positions[BySameness] == empty) positions[BySameness] = position;
                    if (previousFound < position) positions[ByNext] = position;
                }
                if (element.Type == targetElement.Type)
                {
                    if (positions[ByType] == empty) positions[ByType] = position;
                    if (previousFound < position) positions[ByTypeAfterPrevious] = position;
                    // The print flag is compared only among elements of the same type.
                    if (element.IsPrintable == targetElement.Printable)
                    {
                        positions[ByPrintable] = position;
                        if (previousFound < position) positions[ByPrintableAfterPrevious] = position;
                    }
                }
                // Case-insensitive, and two null codes count as equal.
                if (string.Equals(element.Code, targetElement.Code, StringComparison.OrdinalIgnoreCase))
                    positions[ByCode] = position;
                if (string.Equals(element.Description, targetElement.Description, StringComparison.OrdinalIgnoreCase))
                    positions[ByDescription] = position;
                // A name match ends the scan at once. Since scanning runs backwards, this is the
                // highest-position name match, and positions below it are not examined for any
                // slot.
                if (string.Equals(element.Name, targetElement.Name, StringComparison.OrdinalIgnoreCase))
                {
                    positions[ByName] = position;
                    break; // The optimal match found.
                }
            }
            // Takes the first filled slot in slot order, or -1 when none is filled. Example:
            // targets [Regular, CostLevel, Regular], a Regular source with no name, code or
            // description match, previousFound 0 and equal print flags. ByPrintableAfterPrevious
            // becomes 2 and ByPrintable becomes 0, slots 0 to 2 stay empty, so 2 is returned.
            return Algorithms.Find(positions, item => item != empty).GetValueOrDefault(empty);
        }

        /// <summary>
        /// Each test has an overload for the model element and one for the data element, so the
        /// source and target sides are classified the same way.
        /// </summary>
        private static bool IsRegular(BurdenCostElement element) { return element.Type == BurdenCostElementType.Regular; }
        private static bool IsRegular(AlgorithmData.BurdenCostElement element) { return element.Type == BurdenCostElementType.Regular; }
        private static bool IsSubtotal(BurdenCostElement element) { return element.Type == BurdenCostElementType.CostLevel; }
        private static bool IsSubtotal(AlgorithmData.BurdenCostElement element) { return element.Type == BurdenCostElementType.CostLevel; }
    }

    /// <exclude />
    public class BandRateTableCopyOptions : CopyOptions
    {
        public Func<BandRateTableElement, bool> ElementFilter;

        public static readonly BandRateTableCopyOptions Default = new BandRateTableCopyOptions();
        public bool Elements = true;
    }

    /// <exclude />
    public class BurdenRateTableCopyOptions : CopyOptions
    {
        public Func<BurdenRateTableElement, bool> ElementFilter;

        public static readonly BurdenRateTableCopyOptions Default = new BurdenRateTableCopyOptions();
        public bool Elements = true;
    }

    /// <exclude />
    public class DirectRateTableCopyOptions : CopyOptions
    {
        public Func<DirectRateTableElement, bool> ElementFilter;

        public static readonly DirectRateTableCopyOptions Default = new DirectRateTableCopyOptions();
        public bool Elements = true;
    }

    /// <exclude />
    public class ExchangeRateTableCopyOptions : CopyOptions
    {
        public Func<ExchangeRateTableElement, bool> ElementFilter;

        public static readonly ExchangeRateTableCopyOptions Default = new ExchangeRateTableCopyOptions();
        public bool Elements = true;
    }

    /// <exclude />
    public class FactorRateTableCopyOptions : CopyOptions
    {
        public Func<FactorRateTableElement, bool> ElementFilter;

        public static readonly FactorRateTableCopyOptions Default = new FactorRateTableCopyOptions();
        public bool Elements = true;
    }

    /// <exclude />
    public class MaterialCopyOptions : CopyOptions
    {
        /// <summary>
        /// Each property bundles, for one cost source kind, its include flag, its filter and a
        /// selector that picks that kind's collection from a MaterialCostSourceCollection, giving
        /// all three kinds the same tuple shape. A fresh tuple is built on each read, so it
        /// reflects the current field values.
        /// </summary>
        internal (bool, Func<Quote, bool>, Func<MaterialCostSourceCollection, IMaterialCostSourceCollection<Quote>>) QuotesInfo {
            get { return (Quotes, QuoteFilter, costSources => costSources.Quotes); } }
        internal (bool, Func<PurchaseOrder, bool>, Func<MaterialCostSourceCollection, IMaterialCostSourceCollection<PurchaseOrder>>) PurchaseOrdersInfo {
            get { return (PurchaseOrders, PurchaseOrderFilter, costSources => costSources.PurchaseOrders); } }
        internal (bool, Func<OtherCost, bool>, Func<MaterialCostSourceCollection, IMaterialCostSourceCollection<OtherCost>>) OtherCostsInfo {
            get { return (OtherCosts, OtherCostFilter, costSources => costSources.OtherCosts); } }

        public Func<Quote, bool> QuoteFilter;
        public Func<PurchaseOrder, bool> PurchaseOrderFilter;
        public Func<OtherCost, bool> OtherCostFilter;
        public static readonly MaterialCopyOptions Default = new MaterialCopyOptions();

        public bool Quotes = true;
        public bool PurchaseOrders = true;
        public bool OtherCosts = true;
    }

    /// <exclude />
    public class PartCopyOptions : MaterialCopyOptions
    {
        /// <summary>
        /// A separate Default instance of the derived type; it is a different object from
        /// MaterialCopyOptions.Default.
        /// </summary>
        public static readonly PartCopyOptions Default = new PartCopyOptions();
    }

    /// <exclude />
    public class AssemblyCopyOptions : MaterialCopyOptions
    {
        public Func<AssemblyElement, bool> ElementFilter;

        public static readonly AssemblyCopyOptions Default = new AssemblyCopyOptions();
        public bool Elements = true;
    }

    /// <exclude />
    public class ProductCopyOptions : CopyOptions
    {
        /// <summary>
        /// Vendors, parts and assemblies can each be included or filtered independently, each with
        /// its own flag and optional predicate.
        /// </summary>
        public Func<Vendor, bool> VendorFilter;
        public Func<Part, bool> PartFilter;
        public Func<Assembly, bool> AssemblyFilter;

        public static readonly ProductCopyOptions Default = new ProductCopyOptions();
        public bool Vendors = true;
        public bool Parts = true;
        public bool Assemblies = true;
    }

    /// <exclude />
    public class ScheduledRateTableCopyOptions : CopyOptions
    {
        public Func<ScheduledRateTableElement, bool> ElementFilter;

        public static readonly ScheduledRateTableCopyOptions Default = new ScheduledRateTableCopyOptions();
        public bool Elements = true;
    }

    /// <exclude />
    public class CopyOptions
    {
        public static readonly CopyOptions Default = new CopyOptions();
        /// <summary>
        /// Content is inherited by every copy options class in this namespace.
        /// </summary>
        public bool Content = true;
    }
}
