using System;
using System.Collections.Generic;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.General;

namespace VALNOTEC.ProPricer.Data
{
    /// <summary>
    /// A curve every library holds: the even curve and the front-to-back loading curves, from
    /// 5/95 to 95/5. System curves are known by fixed ids and by invariant names; their display
    /// name and description come from the enum display texts.
    /// </summary>
    internal sealed class SystemCurveDefinition
    {
        private static readonly string[] InvariantNames =
        {
            "CurveEven",
            "Curve05_95", "Curve10_90", "Curve15_85", "Curve20_80", "Curve25_75", "Curve30_70", "Curve35_65",
            "Curve40_60", "Curve45_55", "Curve50_50", "Curve55_45", "Curve60_40", "Curve65_35", "Curve70_30",
            "Curve75_25", "Curve80_20", "Curve85_15", "Curve90_10", "Curve95_05",
        };

        private SystemCurveDefinition(int number, string invariantName)
        {
            // The ids are fixed: 00000000-0000-0000-0000-0000000000NN with NN the 1-based number in
            // the list above.
            Id = new Guid(number, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0);
            InvariantName = invariantName;
        }

        public EntityId Id { get; }

        public string InvariantName { get; }

        public string Name => DataEnumDisplay.GetEntry(InvariantName + "_Name");

        public string Description => DataEnumDisplay.GetEntry(InvariantName + "_Description");

        public static SystemCurveDefinition CurveEven => CurveDefinitions.SystemCurves.ItemByInvariantName("CurveEven");

        /// <summary>
        /// The curve new spreads use when nothing else is chosen; only the contractor data model
        /// has one.
        /// </summary>
        public static SystemCurveDefinition DefaultSpreadCurve => DataModel.HasDefaultSpreadCurve ? CurveEven : null;

        internal static IEnumerable<SystemCurveDefinition> GetSystemCurves()
        {
            for (int i = 0; i < InvariantNames.Length; i++)
                yield return new SystemCurveDefinition(i + 1, InvariantNames[i]);
        }
    }
}
