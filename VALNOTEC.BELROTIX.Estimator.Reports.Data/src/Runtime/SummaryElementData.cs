/*
 * Models the nested elements of a summary report and the keys used to order them. Each
 * SummaryElementData node points to its parent, carries a SummaryNameGroupKey, name, description
 * and SOW/BOE text, and collects the SummaryDataKey records under it. SummaryNameGroupKey orders
 * nodes by element type first, then by date or by name, depending on which constructor built it.
 */
#nullable enable
using System;
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime
{
    public class SummaryElementData
    {
        internal SummaryNameGroupKey GroupKey { get; set; }
        internal Int32 Type { get { return GroupKey.Type; } }
        internal SummaryElementData Parent { get; private set; }
        internal String Name { get; private set; }
        internal String Description { get; private set; }
        internal List<SummaryDataKey> Items { get; }

        internal SummaryElementData(SummaryElementData parent, SummaryNameGroupKey groupKey, String name, String description)
        {
            this.GroupKey = groupKey;
            this.Parent = parent;
            this.Name = name;
            this.Description = description;
            this.Items = new List<SummaryDataKey>();
        }

        internal String SOW;
        internal String BOE;

        /// <summary>
        /// Contains uses SummaryDataKey.Equals, so a record with an already present PBS Id or task
        /// Id is skipped; each call scans the whole list.
        /// </summary>
        internal void Add(SummaryDataKey key)
        {
            if (!this.Items.Contains(key))
            {
                this.Items.Add(key);
            }
        }
    }

    public class SummaryNameGroupKey : GroupKey
    {
        public SummaryNameGroupKey(SummaryElementType type, String name, IComparer<String> comparer)
        {
            this.Name = name;
            this.Comparer = comparer;
            // Type holds the enum's integer value, so keys of different element types sort by that
            // numeric order first.
            this.Type = (int)type;
        }
        public SummaryNameGroupKey(SummaryElementType type, DateTime date)
        {
            this.Date = date;
            this.IsDate = true;
            this.Type = (int)type;
        }

        public Int32 Type { get; private set; }
        public Boolean IsDate { get; private set; }
        public DateTime? Date { get; private set; }
        public String Name { get; private set; }

        protected override Int32 CompareToCore(GroupKey other)
        {
            if (!(other is SummaryNameGroupKey target))
                return -1;

            var result = this.Type.CompareTo(target.Type);

            if (result == 0)
            {
                // A date key always has a Date, so against a same-type key built by name, whose
                // Date is null, it sorts after it with result 1.
                if (this.IsDate)
                {
                    if (this.Date.HasValue && target.Date.HasValue)
                        result = this.Date.Value.CompareTo(target.Date.Value);
                    else
                        result = this.Date.HasValue ? 1 : -1;
                }
                else
                {
                    result = this.Comparer.Compare(this.Name, target.Name);
                }
            }

            return result;
        }

        protected override String ToStringCore()
        {
            return this.Name;
        }


        public IComparer<String> Comparer { get; private set; }
    }
}
