/*
 * Validates a proposed change to a proposal's direct, burden and band rate tables against what the
 * proposal already holds, and adjusts dependent data so the change can be applied. The private
 * ValidateChange overload reads the current tables from the proposal's data buffer as the "old"
 * side, so it must run before the buffer takes the new values. It raises a BOPropertyException on
 * the first incompatibility it finds: missing resources, rate bands or burden pools, mismatched
 * burden algorithms, incompatible rate types or currencies, or conflicts with work schedule, TPE
 * or project tables. When a change is accepted it removes overrides that no longer fit and may
 * clear TPE tables. For some direct-table switches it also calls EnsureNoBurdenCostActuals, which
 * strips cost actuals, and EnsureCorrectAllocationLevel, which rejects allocation levels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Handlers;
using static VALNOTEC.ProPricer.General.ExceptionMessage;

namespace VALNOTEC.ProPricer.Model {
    partial class Proposal {
        static partial class RateTableChangeHelper {
            /// <summary>
            /// Checks only a band rate table change: the current direct and burden tables are
            /// passed as the proposed ones, so the overload takes its unchanged-direct branch and
            /// reports errors against the burden rate table property.
            /// </summary>
            public static void ValidateChange(Proposal target, BandRateTable bandRateTable) {
                ValidateChange(target, target.dataBuffer.DirectRateTable, target.dataBuffer.BurdenRateTable, bandRateTable);
            }
            /// <summary>
            /// The three table arguments are the proposed values, and any of them may be null; the
            /// burden and band arguments are overrides that, when null, fall back to the tables
            /// attached to the direct rate table.
            /// </summary>
            static void ValidateChange(Proposal target, IResourceRateTable directRateTable, BurdenRateTable burdenRateTable, BandRateTable bandRateTable) {
                ProposalDataBuffer db = target.dataBuffer;
                IResourceRateTable oldDirectRateTable = db.DirectRateTable;
                BurdenRateTable oldBurdenRateTable = db.BurdenRateTable;
                BandRateTable oldBandRateTable = db.BandRateTable;

                // Tables opened through openScope during validation are tied to this using block,
                // which disposes the scope on every exit, including throws and the early returns
                // below.
                using (OpenScope openScope = new OpenScope()) {
                    IBOPropertyDescriptor propDesc;
                    if (directRateTable != oldDirectRateTable) {
                        propDesc = Properties.DirectRateTableProperty.GetDescriptor();

                        // A first assignment of a direct table needs no equivalence checks against
                        // an old table, so this branch returns after its own checks.
                        if (oldDirectRateTable == null) {
                            if (directRateTable != null) {
                                // Moving into a fully burdened table from none drops the overrides
                                // that only apply to time-and-material tables.
                                if (directRateTable.Type.IsFullyBurdened()) {
                                    RemoveOverridesHelper.RemoveTMReleatedOverrides(target, directRateTable);
                                }

                                WorkScheduleTable wst = db.WorkScheduleTable;
                                // An existing work schedule table must share the burden algorithm
                                // of the new direct table's burden table.
                                if (wst != null && directRateTable.BurdenRateTable.Algorithm != wst.Algorithm) {
                                    throw new BOPropertyException(target, propDesc, string.Format(BOPropertyExceptionMessage.WorkScheduleTableAlgorithmNotEqualToBurdenRateTableAlgorithm, wst.Name, directRateTable.BurdenRateTable.Name));
                                }
                            }
                            return;
                        }

                        // Clearing the direct table is refused while anything still depends on it;
                        // only after every check passes are its overrides and all six TPE tables
                        // removed.
                        if (directRateTable == null) {
                            if (burdenRateTable != null) {
                                throw new BOPropertyException(target, propDesc, BOPropertyExceptionMessage.BurdenRateTableOverrideAndNoDirectRateTable);
                            }
                            if (bandRateTable != null) {
                                throw new BOPropertyException(target, propDesc, BOPropertyExceptionMessage.BandRateTableOverrideAndNoDirectRateTable);
                            }
                            // By operator precedence, an active binding with a resource or burden
                            // pool blocks the change, and any binding with a rate band blocks it
                            // whether active or not.
                            if (GetBindings(target).Any(item => item.IsActive && (item.Resource != null || item.BurdenPool != null) || item.RateBand != null)) {
                                throw new BOPropertyException(target, propDesc, BOPropertyExceptionMessage.DirectRateTableUsedInProposal);
                            }
                            if (target.IsProjectItem && ContainsResourceOrCostElementMappings(target.ParentProjectItem)) {
                                throw new BOPropertyException(target, propDesc, BOPropertyExceptionMessage.DirectRateTableUsedInProject);
                            }

                            RemoveOverridesHelper.RemoveDirectRateReleatedOverrides(target);

                            if (DataModel.SupportsTPERateTable) {
                                db.TPEBestCaseDirectRateTable = db.TPEWorstCaseDirectRateTable = null;
                                db.TPEBestCaseBurdenRateTable = db.TPEWorstCaseBurdenRateTable = null;
                                db.TPEBestCaseBandRateTable = db.TPEWorstCaseBandRateTable = null;
                            }
                            return;
                        }

                        // From here on both old and new direct tables are non-null, because both
                        // null cases returned above.
                        openScope.Open(directRateTable);

                        IResourceRateTable boe2 = db.TPEBestCaseDirectRateTable;
                        // The comparisons group as (TPE type is T&M) != (new type is T&M), so the
                        // change is refused when exactly one of the two tables is
                        // time-and-material.
                        if (boe2 != null && boe2.Type == DirectRateTableType.TimeAndMaterial != (directRateTable.Type == DirectRateTableType.TimeAndMaterial)) {
                            throw new BOPropertyException(target, propDesc, BOPropertyExceptionMessage.DirectRateTable_IncompatibleTPEBestCase);
                        }
                        boe2 = db.TPEWorstCaseDirectRateTable;
                        if (boe2 != null && boe2.Type == DirectRateTableType.TimeAndMaterial != (directRateTable.Type == DirectRateTableType.TimeAndMaterial)) {
                            throw new BOPropertyException(target, propDesc, BOPropertyExceptionMessage.DirectRateTable_IncompatibleTPEWorstCase);
                        }
                    } else {
                        // The direct table is unchanged, so any error is reported against the
                        // burden rate table property and only a non-null burden override needs
                        // opening.
                        propDesc = Properties.BurdenRateTableProperty.GetDescriptor();

                        if (burdenRateTable != null) {
                            openScope.Open(burdenRateTable);
                        }
                    }

                    // Stays true unless the no-override branch below finds the direct table's
                    // burden algorithm cannot be switched; later checks on burden actuals and BTL
                    // positions read it.
                    bool sameAlgorithm = true;

                    BurdenRateTable directBurdenRateTable = directRateTable.BurdenRateTable;
                    // When the direct table is unchanged, the old and new attached burden tables
                    // are the same object, which makes the comparisons below fall through.
                    BurdenRateTable directBurdenRateTableOld = (directRateTable != oldDirectRateTable) ? oldDirectRateTable.BurdenRateTable : directBurdenRateTable;

                    if (burdenRateTable != null) {
                        // An override equal to the direct table's own burden table needs no
                        // checks, and neither does one where neither the override nor the attached
                        // table changed.
                        if (burdenRateTable != directBurdenRateTable && (burdenRateTable != oldBurdenRateTable || directBurdenRateTable != directBurdenRateTableOld)) {
                            if (burdenRateTable.Algorithm != directBurdenRateTable.Algorithm) {
                                throw new BOPropertyException(target, propDesc, Format(BOPropertyExceptionMessage.BurdenRateTableAlgorithmNotEquivalentToDirectRateTableAlgorithm, burdenRateTable.Name, directBurdenRateTable.Name));
                            }

                            // Every burden pool of the direct table's burden table must also
                            // appear in the override; extra pools in the override are allowed.
                            foreach (BurdenRateTableElement element in directBurdenRateTable.Elements.items) {
                                if (burdenRateTable.Elements.Find(element.BurdenPool) == null) {
                                    throw new BOPropertyException(target, propDesc, Format(BOPropertyExceptionMessage.BurdenRateTableOverriddenNotEquivalent_MissingBurdenPool, element.BurdenPool.Name));
                                }
                            }
                        }
                    } else if (directBurdenRateTable != directBurdenRateTableOld) {
                        sameAlgorithm = directBurdenRateTableOld.Algorithm.CanSafeSwitchTo(directBurdenRateTable.Algorithm, true);
                        if (!sameAlgorithm) {
                            // Only for tables that are not fully burdened with an unchanged
                            // timescale: any existing burden override whose pool exists in the new
                            // table blocks an unsafe algorithm switch.
                            if (!directRateTable.Type.IsFullyBurdened() && directBurdenRateTable.Timescale == directBurdenRateTableOld.Timescale) {
                                for (Int32 i = 0; i < target.BurdenRateOverrides.Count; i++) {
                                    if (directBurdenRateTable.Elements.Find(target.BurdenRateOverrides[i].BurdenPool) != null) {
                                        throw new BOPropertyException(target, propDesc, BOPropertyExceptionMessage.DirectRateTableBurdenRateTableAlgorithmNotEquivalentToDirectRateTableAlgorithm);
                                    }
                                }
                            }
                            foreach (ResourceAllocation allocation in target.ResourceAllocations.items) {
                                foreach (ResourceAllocationItem allocItem in allocation.Items.items) {
                                    // A level of -1 marks an unset allocation or base level, so
                                    // any item with a level of 0 or above blocks the switch.
                                    if (allocItem.DataBuffer.AllocationLevel >= 0 || allocItem.DataBuffer.BaseLevel >= 0) {
                                        throw new BOPropertyException(target, propDesc, BOPropertyExceptionMessage.DirectRateTableBurdenRateTableAlgorithmNotEquivalentToDirectRateTableAlgorithm);
                                    }
                                }
                            }
                        }
                    }

                    // Effective tables: an override wins, otherwise the direct table's burden
                    // table is used; the old side is resolved the same way so the comparisons
                    // below see what the proposal actually prices with.
                    BurdenRateTable newBurdenRateTable = burdenRateTable ?? directBurdenRateTable;
                    BurdenRateTable oldBurdenRateTable2 = oldBurdenRateTable ?? directBurdenRateTableOld;

                    // An algorithm change of the effective burden table is refused if a work
                    // schedule table or either TPE burden table is present.
                    if (newBurdenRateTable != oldBurdenRateTable2 && newBurdenRateTable.Algorithm != oldBurdenRateTable2.Algorithm) {
                        WorkScheduleTable wst = db.WorkScheduleTable;
                        if (wst != null) {
                            throw new BOPropertyException(target, propDesc, string.Format(BOPropertyExceptionMessage.WorkScheduleTableAlgorithmNotEqualToBurdenRateTableAlgorithm, wst.Name, newBurdenRateTable.Name));
                        }

                        // The TPE burden table is the explicit one or, failing that, the burden
                        // table of the TPE direct table.
                        BurdenRateTable brt = db.TPEBestCaseBurdenRateTable ?? db.TPEBestCaseDirectRateTable?.BurdenRateTable;
                        if (brt != null) {
                            throw new BOPropertyException(target, propDesc, string.Format(BOPropertyExceptionMessage.TPEBestCaseBurdenRateTableAlgorithmNotEqualToBurdenRateTableAlgorithm, brt.Name, newBurdenRateTable.Name));
                        }

                        brt = db.TPEWorstCaseBurdenRateTable ?? db.TPEWorstCaseDirectRateTable?.BurdenRateTable;
                        if (brt != null) {
                            throw new BOPropertyException(target, propDesc, string.Format(BOPropertyExceptionMessage.TPEWorstCaseBurdenRateTableAlgorithmNotEqualToBurdenRateTableAlgorithm, brt.Name, newBurdenRateTable.Name));
                        }
                    }
                    // Band tables are resolved like burden tables: the override first, then the
                    // band table attached to the direct table.
                    BandRateTable directBandRateTableOld = oldDirectRateTable.GetBandRateTable();
                    BandRateTable directBandRateTableNew = directRateTable.GetBandRateTable();
                    BandRateTable newBandRateTable = bandRateTable ?? directBandRateTableNew;
                    BandRateTable oldBandRateTable2 = oldBandRateTable ?? directBandRateTableOld;

                    // The per-binding walk runs only if at least one effective table changed.
                    if (directRateTable != oldDirectRateTable || newBurdenRateTable != oldBurdenRateTable2 || newBandRateTable != oldBandRateTable2) {
                        // Each set gates its checks on Put, so a resource, rate band or burden
                        // pool shared by several bindings is checked once, on its first binding.
                        SetBuffer<Resource> resourcesSeen = new SetBuffer<Resource>(0);
                        SetBuffer<Resource> notRateBandResources = new SetBuffer<Resource>(0);
                        SetBuffer<RateBand> seenRateBands = new SetBuffer<RateBand>(0);
                        SetBuffer<BurdenPool> seenBurdenPools = new SetBuffer<BurdenPool>(0);
                        // Only a changed, non-null effective band table needs opening in the
                        // scope.
                        if (newBandRateTable != oldBandRateTable2 && newBandRateTable != null) {
                            openScope.Open(newBandRateTable);
                        }

                        // Note that the new attached band table is compared with the old override
                        // rather than the old attached table; hadBands and hadRateBands decide
                        // whether rate types are read from band tables on the new and old side.
                        bool areBandsDifferent = directBandRateTableNew != oldBandRateTable || newBandRateTable != oldBandRateTable2;
                        bool hadBands = directBandRateTableNew != null && areBandsDifferent;
                        bool hadRateBands = directBandRateTableOld != null && areBandsDifferent;

                        foreach (RateTableBindingInfo bindingInfo in GetBindings(target)) {
                            // Resource checks run only when the direct or effective band table
                            // changed, and only for active bindings with a resource.
                            if ((directRateTable != oldDirectRateTable || newBandRateTable != oldBandRateTable2) && bindingInfo.IsActive && bindingInfo.Resource != null) {
                                bool putRes = resourcesSeen.Put(bindingInfo.Resource);
                                bool putNoRB = bindingInfo.RateBand == null && notRateBandResources.Put(bindingInfo.Resource);
                                // The resource must exist in the new direct table whenever it is
                                // seen for the first time; the rate type checks run only the first
                                // time it is seen on a binding without a rate band.
                                if ((putRes | putNoRB) == true) {
                                    IResourceRateTableElement rateTableElementNew = directRateTable.Elements.Find(bindingInfo.Resource);
                                    if (rateTableElementNew == null) {
                                        throw new BOPropertyException(target, propDesc, Format(BOPropertyExceptionMessage.DirectRateTableNotEquivalent_MissingResource, bindingInfo.Resource.Name));
                                    }
                                    if (putNoRB == true) {
                                        // Despite the names, oldRateType and currency start from
                                        // the new table's element and newRateType comes from the
                                        // old table's element; only their agreement matters below.
                                        RateType oldRateType = rateTableElementNew.RateType;
                                        IResourceRateTableElement rateTableElementOld = oldDirectRateTable.Elements.Find(bindingInfo.Resource);
                                        Currency currency = rateTableElementNew.RateCurrency;
                                        if (hadBands == true) {
                                            RateBand rateBand = rateTableElementNew.GetRateBand();
                                            if (rateBand != null) {
                                                // A band element is looked up in the effective new
                                                // band table first, then in the new direct table's
                                                // own band table.
                                                BandRateTableElement bandTableElement = newBandRateTable.Elements.FindInternal(rateBand) ?? directBandRateTableNew.Elements.FindInternal(rateBand);
                                                if (bandTableElement == null) {
                                                    throw new BOPropertyException(target, propDesc, Format(BOPropertyExceptionMessage.DirectRateTableNotEquivalent_MissingRateBand, rateBand.Name));
                                                }
                                                oldRateType = bandTableElement.RateType;
                                                currency = bandTableElement.RateCurrency;
                                            }
                                        }
                                        RateType newRateType = rateTableElementOld.Value().RateType;
                                        if (hadRateBands == true) {
                                            RateBand rateBand2 = rateTableElementOld.GetRateBand();
                                            if (rateBand2 != null) {
                                                // The old side is resolved in the effective old band
                                                // table first, then in the old direct table's band
                                                // table.
                                                newRateType = (oldBandRateTable2.Elements.FindInternal(rateBand2) ?? directBandRateTableOld.Elements.FindInternal(rateBand2)).RateType;
                                            }
                                        }
                                        // Both sides must agree on whether the rate is a cost
                                        // rate, for example a cost rate on one side and a non-cost
                                        // rate on the other is refused.
                                        if (oldRateType.IsCostRate() != newRateType.IsCostRate()) {
                                            throw new BOPropertyException(target, propDesc, Format(BOPropertyExceptionMessage.DirectRateTableNotEquivalent_RateTypeIncompatible, bindingInfo.Resource.Name));
                                        }
                                        // Cost rates need a currency the proposal supports, except
                                        // for bindings that are rate card elements or rate card
                                        // period bases.
                                        if (oldRateType.IsCostRate() && !bindingInfo.IsRateCardEelement && !bindingInfo.IsRateCardPeriodBase && !SupportsCurrency(target, currency)) {
                                            throw new BOPropertyException(target, propDesc, Format(BOPropertyExceptionMessage.DirectRateTableNotEquivalent_UnsupportedCurrency, bindingInfo.Resource.Name));
                                        }
                                        // A non-Hours rate cannot feed a binding that has a
                                        // calendar, is a rate card period base, or has a work
                                        // schedule.
                                        if (oldRateType != RateType.Hours) {
                                            if (bindingInfo.Calendar != null) {
                                                throw new BOPropertyException(target, propDesc, Format(BOPropertyExceptionMessage.DirectRateTableNotEquivalent_RateTypeIncompatible, rateTableElementNew.Resource.Name));
                                            }
                                            if (bindingInfo.IsRateCardPeriodBase) {
                                                throw new BOPropertyException(target, propDesc, Format(BOPropertyExceptionMessage.DirectRateTableNotEquivalent_RateTypeIncompatible, rateTableElementNew.Resource.Name));
                                            }
                                            if (bindingInfo.WorkSchedule != null) {
                                                throw new BOPropertyException(target, propDesc, Format(BOPropertyExceptionMessage.DirectRateTableNotEquivalent_RateTypeIncompatible, rateTableElementNew.Resource.Name));
                                            }
                                        }
                                    }
                                }
                            }
                            // When the effective band table changes, any binding that uses a rate
                            // band, active or not, needs a new band table to exist at all.
                            if (newBandRateTable != oldBandRateTable2 && bindingInfo.RateBand != null) {
                                if (newBandRateTable == null) {
                                    throw new BOPropertyException(target, propDesc, BOPropertyExceptionMessage.DirectRateTableNotEquivalent_NoRateBandTable);
                                }
                                // Active rate bands are checked once each: present in the new band
                                // table, the same cost-rate category as in the old one, a
                                // supported currency for cost rates, and no calendar unless the
                                // rate type is Hours.
                                if (bindingInfo.IsActive && seenRateBands.Put(bindingInfo.RateBand)) {
                                    BandRateTableElement bandTableElementNew = newBandRateTable.Elements.Find(bindingInfo.RateBand);
                                    if (bandTableElementNew == null) {
                                        throw new BOPropertyException(target, propDesc, Format(BOPropertyExceptionMessage.DirectRateTableNotEquivalent_MissingRateBand, bindingInfo.RateBand.Name));
                                    }
                                    RateType oldRateType = bandTableElementNew.RateType;
                                    RateType newRateType = oldBandRateTable2.Elements.Find(bindingInfo.RateBand).Value().RateType;
                                    if (oldRateType.IsCostRate() != newRateType.IsCostRate()) {
                                        throw new BOPropertyException(target, propDesc, Format(BOPropertyExceptionMessage.DirectRateTableNotEquivalent_RateBandRateTypeIncompatible, bindingInfo.RateBand.Name));
                                    }
                                    if (oldRateType.IsCostRate() && !SupportsCurrency(target, bandTableElementNew.RateCurrency)) {
                                        throw new BOPropertyException(target, propDesc, Format(BOPropertyExceptionMessage.DirectRateTableNotEquivalent_RateBandUnsupportedCurrency, bindingInfo.RateBand.Name));
                                    }
                                    if (oldRateType != RateType.Hours && bindingInfo.Calendar != null) {
                                        throw new BOPropertyException(target, propDesc, Format(BOPropertyExceptionMessage.DirectRateTableNotEquivalent_RateBandRateTypeIncompatible, bindingInfo.RateBand.Name));
                                    }
                                }
                            }
                            if (newBurdenRateTable != oldBurdenRateTable2) {
                                // sameAlgorithm can be false only when the no-override branch
                                // above found an unsafe switch; then burden actuals on any binding
                                // block tables that are not fully burdened.
                                if (!sameAlgorithm && !directRateTable.Type.IsFullyBurdened() && bindingInfo.HasBurdenActuals == true) {
                                    throw new BOPropertyException(target, propDesc, BOPropertyExceptionMessage.DirectRateTableBurdenRateTableAlgorithmNotEquivalentToDirectRateTableAlgorithm);
                                }
                                // A missing burden pool is reported with a message chosen by
                                // cause: the direct table changed, the override is being cleared,
                                // or a new override is being set.
                                if (bindingInfo.IsActive && bindingInfo.BurdenPool != null && seenBurdenPools.Put(bindingInfo.BurdenPool) && newBurdenRateTable.Elements.Find(bindingInfo.BurdenPool) == null) {
                                    if (directRateTable != oldDirectRateTable) {
                                        throw new BOPropertyException(target, propDesc, Format(BOPropertyExceptionMessage.DirectRateTableNotEquivalent_MissingBurdenPool, bindingInfo.BurdenPool.Name));
                                    }
                                    if (burdenRateTable == null) {
                                        throw new BOPropertyException(target, propDesc, Format(BOPropertyExceptionMessage.CannotClearBurdenRateTable_MissingBurdenPool, bindingInfo.BurdenPool.Name));
                                    }
                                    throw new BOPropertyException(target, propDesc, Format(BOPropertyExceptionMessage.CannotSetBurdenRateTable_MissingBurdenPool, bindingInfo.BurdenPool.Name));
                                }
                            }
                        }

                        // Only a switch away from a direct table that is not fully burdened, with
                        // at least one active resource bound, can leave burden actuals or
                        // allocation levels that no longer fit.
                        if (resourcesSeen.Count != 0 && directRateTable != oldDirectRateTable && !oldDirectRateTable.Type.IsFullyBurdened()) {
                            if (directRateTable.Type.IsFullyBurdened()) {
                                // Into a fully burdened table, every resource's burden cost
                                // actuals are removed and any set allocation level is refused.
                                EnsureNoBurdenCostActuals(target, true, null);
                                EnsureCorrectAllocationLevel(target, true, null);
                            } else if (sameAlgorithm == true) {
                                // With the same algorithm, only resources whose below-the-line
                                // position rose are collected; for example a resource moving from
                                // position 2 to 4 is mapped to 4, and actuals at positions 0 to 4
                                // are then removed for it.
                                MapBuffer<Resource, Int32> checkAbovePosition = new MapBuffer<Resource, Int32>(resourcesSeen.Count);
                                foreach (Resource resource in resourcesSeen) {
                                    Int16 newPosition = directRateTable.Elements.Find(resource).Value().BTLPosition;
                                    Int16 oldPosition = oldDirectRateTable.Elements.Find(resource).Value().BTLPosition;
                                    if (newPosition > oldPosition) {
                                        checkAbovePosition.Add(resource, newPosition);
                                    }
                                }
                                if (checkAbovePosition.Count != 0) {
                                    EnsureNoBurdenCostActuals(target, false, checkAbovePosition);
                                    EnsureCorrectAllocationLevel(target, false, checkAbovePosition);
                                }
                            }
                        }

                        if (target.IsProjectItem) {
                            // A project item's new direct table must pass IsValidFor against the
                            // parent project item, and so must any new burden algorithm.
                            if (oldDirectRateTable != null && directRateTable != oldDirectRateTable && !IsValidFor(directRateTable, target.ParentProjectItem)) {
                                throw new BOPropertyException(target, propDesc, BOPropertyExceptionMessage.DirectRateTableNotEquivalent_ProjectResourceNormalized);
                            }
                            if (oldBurdenRateTable2 != null && newBurdenRateTable != oldBurdenRateTable2 && newBurdenRateTable.Algorithm != oldBurdenRateTable2.Algorithm && !IsValidFor(newBurdenRateTable.Algorithm, target.ParentProjectItem)) {
                                throw new BOPropertyException(target, propDesc, BOPropertyExceptionMessage.DirectRateTableBurdenRateTableNotEquivalent);
                            }
                        }
                        // When either the override or the attached burden table changed, existing
                        // burden rate overrides are pruned: all timescale overrides if the
                        // timescale differs, otherwise those that no longer fit the new effective
                        // table.
                        if (burdenRateTable != oldBurdenRateTable || directBurdenRateTable != directBurdenRateTableOld) {
                            if (target.BurdenRateOverrides.Count != 0) {
                                if (newBurdenRateTable.Timescale != oldBurdenRateTable2.Timescale) {
                                    RemoveOverridesHelper.RemoveBurdenRateTimescaleOverrides(target);
                                } else {
                                    RemoveOverridesHelper.RemoveBurdenRateOverrides(target, newBurdenRateTable);
                                }
                            }
                        }
                        if (directRateTable != oldDirectRateTable) {
                            // Switching from a table that is not fully burdened into a fully
                            // burdened one removes the T&M-related overrides; any other direct
                            // switch prunes direct rate and band rate overrides against the new
                            // tables.
                            if (!oldDirectRateTable.Type.IsFullyBurdened() && directRateTable.Type.IsFullyBurdened()) {
                                RemoveOverridesHelper.RemoveTMReleatedOverrides(target, directRateTable);
                            } else {
                                RemoveOverridesHelper.RemoveDirectRateOverrides(target, directRateTable);
                                RemoveOverridesHelper.RemoveBandRateOverrides(target, newBandRateTable);
                            }
                            // If the new direct table carries no band table, a band override
                            // cannot stay, and TPE band tables are cleared unless a TPE default
                            // band table still exists.
                            if (directBandRateTableNew == null) {
                                if (db.BandRateTable != null) {
                                    throw new BOPropertyException(target, propDesc, BOPropertyExceptionMessage.DirectRateTableNotEquivalent_MissingRateBandTable);
                                }
                                if (DataModel.SupportsTPERateTable) {
                                    if (db.TPEBestCaseDefaultBandRateTable == null) {
                                        db.TPEBestCaseBandRateTable = null;
                                    }
                                    if (db.TPEWorstCaseDefaultBandRateTable == null) {
                                        db.TPEWorstCaseBandRateTable = null;
                                    }
                                }
                            }
                        }
                        // A change of the effective band table prunes band rate overrides that no
                        // longer match it.
                        if (newBandRateTable != oldBandRateTable2) {
                            RemoveOverridesHelper.RemoveBandRateOverrides(target, newBandRateTable);
                        }
                    }
                }
            }
            /// <summary>
            /// Refuses the direct table change when an allocation item has a set level (0 or above)
            /// for a resource that is checked; with checkAll every resource is checked, otherwise
            /// only those in checkAbovePosition.
            /// </summary>
            static void EnsureCorrectAllocationLevel(Proposal target, Boolean checkAll, MapBuffer<Resource, Int32> checkAbovePosition) {
                foreach (ResourceAllocation allocation in target.ResourceAllocations.items) {
                    foreach (ResourceAllocationItem allocItem in allocation.Items.items) {
                        if (allocItem.DataBuffer.AllocationLevel > -1) {
                            Resource resource = allocItem.DataBuffer.Info.Resource as Resource;
                            if (resource != null) {
                                Int32 position = Int32.MaxValue;
                                // The short-circuit keeps TryGetValue from being called when
                                // checkAll is true, which is the case where the map is passed as
                                // null.
                                if (checkAll || checkAbovePosition.TryGetValue(resource, out position) == true) {
                                    if (checkAll) {
                                        // The message differs by mode: with checkAll the level is
                                        // reported as a burden level, otherwise as incompatible
                                        // with the moved position.
                                        throw new BOPropertyException(target, Properties.DirectRateTableProperty.GetDescriptor(), Format(BOPropertyExceptionMessage.DirectRateTableNotEquivalent_AllocationLevelIsBurden, allocation.Name, resource.Name));
                                    } else {
                                        throw new BOPropertyException(target, Properties.DirectRateTableProperty.GetDescriptor(), Format(BOPropertyExceptionMessage.DirectRateTableNotEquivalent_AllocationLevelIncompatible, allocation.Name, resource.Name));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            /// <summary>
            /// Despite the name, this removes burden cost actuals rather than refusing the change:
            /// for each resource checked, actuals whose key position lies from 0 up to the
            /// resource's position are deleted.
            /// </summary>
            static void EnsureNoBurdenCostActuals(Proposal target, Boolean checkAll, MapBuffer<Resource, Int32> checkAbovePosition) {
                // Ensures the clear-actuals handler, if one is registered, is invoked at most once
                // per call, however many assignments lose actuals.
                Boolean emptyForecastCompoundableNotified = false;

                foreach (Task task in target.Tasks.items) {
                    foreach (ResourceAssignment assignment in task.Resources.items) {
                        ref CostActualBuffer actuals = ref assignment.DataBuffer.CostActuals;
                        if (actuals.Count != 0) {
                            Resource resource = assignment.DataBuffer.Info.Resource as Resource;
                            if (resource != null) {
                                // With checkAll the position stays at Int32.MaxValue, so every
                                // actual with a non-negative position is removed.
                                Int32 position = Int32.MaxValue;
                                if (checkAll || checkAbovePosition.TryGetValue(resource, out position) == true) {
                                    Boolean started = false;
                                    try {
                                        // Iterating from the end keeps RemoveAt from shifting
                                        // entries that have not been visited yet.
                                        for (Int32 i = actuals.Count - 1; i >= 0; i--) {
                                            Int32 rPosition = actuals.GetAt(i).Key.Position;
                                            if (rPosition >= 0 && rPosition <= position) {
                                                if (started == false) {
                                                    if (emptyForecastCompoundableNotified == false) {
                                                        emptyForecastCompoundableNotified = true;
                                                        target.EditContext.GetService<IClearProposalBurdenCostActualsHandler>()?.Invoke();
                                                    }
                                                    // Editing begins only on the first actual to remove,
                                                    // so assignments with nothing in range are left
                                                    // untouched.
                                                    assignment.BeginEdit(null);
                                                    started = true;
                                                    // The ref is re-taken after BeginEdit so the
                                                    // removals act on whatever CostActuals the data
                                                    // buffer holds once editing has begun.
                                                    actuals = ref assignment.DataBuffer.CostActuals;
                                                }
                                                actuals.RemoveAt(i);
                                            }
                                        }
                                        if (started == true) {
                                            assignment.EndEdit(null);
                                        }
                                    } catch {
                                        if (started == true) {
                                            assignment.CancelEdit(null);
                                        }
                                        throw;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
