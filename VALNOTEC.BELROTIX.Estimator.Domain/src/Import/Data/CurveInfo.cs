/*
 * Holds one imported curve: a name, an optional description, a type string and an array of
 * weights, plus processed and conflicted flags that MarkAsProcessed sets. The nested Factory is
 * the only way to build one.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Core;
using System;
using System.ComponentModel;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    public sealed class CurveInfo : BaseInfo
    {
        private CurveInfo(Guid id, string name, string description, string type, double[] weights) : base(id)
        {
            // Name and type must be non-empty and weights non-null; an empty weights array is
            // still accepted.
            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }
            if (String.IsNullOrEmpty(type))
            {
                throw new ArgumentNullException("type");
            }
            if (weights == null)
            {
                throw new ArgumentNullException("weights");
            }

            Name = name;
            Description = description;
            Type = type;
            // The array is kept by reference, so changes the caller makes to it show through
            // Weights.
            Weights = weights;
        }

        public string Name { get; private set; }
        public string Description { get; private set; }
        public string Type { get; private set; }
        public double[] Weights { get; private set; }
        /// <summary>
        /// Both flags stay at their default of false until MarkAsProcessed is called.
        /// </summary>
        public bool IsProcessed { get; private set; }
        public bool IsConflicted { get; private set; }

        public void MarkAsProcessed(bool conflicted)
        {
            IsProcessed = true;
            IsConflicted = conflicted;
        }

        public static class Factory
        {
            public static CurveInfo Create(Guid id, string name, string description, string type, double[] weights)
            {
                return new CurveInfo(id, name, description, type, weights);
            }
        }
    }
}
