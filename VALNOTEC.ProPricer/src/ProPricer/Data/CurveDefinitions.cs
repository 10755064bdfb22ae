/*
 * Keeps a single shared set of system curve definitions, filled once from
 * SystemCurveDefinition.GetSystemCurves(), and looks entries up by id, name or invariant name.
 * Each lookup scans the list in order and returns the first match.
 */
using VALNOTEC.Core.Collections;
using System.Collections.Generic;

namespace VALNOTEC.ProPricer.Data
{
    internal static class CurveDefinitions
    {
        /// <summary>
        /// Built once, when the class is first used, and shared by every caller.
        /// </summary>
        private static readonly SystemCurveDefinitionCollection systemCurves
            = new SystemCurveDefinitionCollection();

        public static SystemCurveDefinitionCollection SystemCurves { get { return systemCurves; } }
    }
    internal sealed class SystemCurveDefinitionCollection : InternalListBase<SystemCurveDefinition>
    {
        internal SystemCurveDefinitionCollection() : base(SystemCurveDefinition.GetSystemCurves()) { }

        /// <summary>
        /// Unlike ItemById, a missing id throws KeyNotFoundException rather than returning null.
        /// </summary>
        public SystemCurveDefinition this[EntityId id]
        {
            get
            {
                foreach (var x in items)
                {
                    if (x.Id == id)
                        return x;
                }
                throw new KeyNotFoundException();
            }
        }
        
        public SystemCurveDefinition ItemById(EntityId id)
        {
            foreach (var x in items)
            {
                if (x.Id == id)
                    return x;
            }
            return null;
        }

        /// <summary>
        /// String == is ordinal and case-sensitive, so "Base" will not match "base". A null name
        /// matches only an item whose Name is null.
        /// </summary>
        public SystemCurveDefinition ItemByName(string name)
        {
            foreach (var x in items)
            {
                if (x.Name == name)
                    return x;
            }
            return null;
        }

        public SystemCurveDefinition ItemByInvariantName(string name)
        {
            foreach (var x in items)
            {
                if (x.InvariantName == name)
                    return x;
            }
            return null;
        }
    }
}
