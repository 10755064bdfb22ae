/*
 * Property descriptors for a proposal's travel settings and its direct, band, burden and factor
 * rate table references. Each descriptor type keeps one shared instance and reads and writes its
 * value straight on the proposal's data buffer, while overrides declare whether a value is
 * required, its range and precision, and when it is read-only or undefined. The travel descriptors
 * answer to the travel-info security target and the rate table descriptors to the pricing-info
 * target. Rate table changes pass the base checks and then RateTableChangeHelper. The factor table
 * also checks every factor the proposal's resource groups use and clears factor overrides before
 * it swaps the table.
 */
namespace VALNOTEC.ProPricer.Model
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Linq;
	using System.ServiceModel;
	using VALNOTEC.ProPricer.Data;
	using VALNOTEC.ProPricer.Data.Core;
	using VALNOTEC.ProPricer.Data.Core.DTO;
	using CoreDataFlags = VALNOTEC.ProPricer.Data.Core.CoreDataFlags;
	using VALNOTEC.Core;
	using VALNOTEC.Core.Collections;
	using VALNOTEC.ProPricer;
	using VALNOTEC.ProPricer.Model;
	using VALNOTEC.ProPricer.Model.Core;
	using VALNOTEC.ProPricer.Model.Core.DataBuffers;
	using VALNOTEC.ProPricer.Model.Core.EntityModels;
	using VALNOTEC.ProPricer.Model.General;
	using VALNOTEC.ProPricer.Model.Operations;

	public sealed partial class Proposal : Core.EntityModels.NamedEntity<Workspace, ProposalCollection, Proposal, ProposalData, ProposalDataBuffer, BOEditContext<ProposalDataBuffer>>.BMObject, IComponentContext, IFolderItem, IBusinessObject, ICoreEditableObject, ICoreObject, ICoreComponent, ITrackableComponent, ISecureComponent, IBOComponent, INameProvider, ITimescaleProvider, ITimescaledPeriodProvider, IPeriodProvider, ITimescaledConstrainingPeriodProvider, IConstrainingPeriodProvider, IAccountingHoursProvider, ICurrencyProvider, IFlexShiftTarget, IAccessTagTarget, IAccessTagNode
	{
		
							public abstract partial class Properties : BusinessObject.Properties
			{
				public sealed partial class PeoplePerCarProperty : BOIntegerPropertyDescriptor<Proposal, byte>
				{
					/// <summary>
					/// The constructor is private, so this field holds the only instance of the
					/// descriptor, bound to PropertyIds.PeoplePerCar.
					/// </summary>
					private static readonly PeoplePerCarProperty sharedDescriptor = new PeoplePerCarProperty();
					private PeoplePerCarProperty()
					: base(PropertyIds.PeoplePerCar)
					{}
					
					
					protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
					{
						return true;
					}
					
					/// <summary>
					/// The value is required and limited to 1 through 5 inclusive, so 0 or 6 falls
					/// outside the range even though a byte could hold them.
					/// </summary>
					protected override ValueRange<byte> CoreGetRange(IComponentContext context)
					{
						return Range(1, 5, RangeBounds.Inclusive);
					}
					
					protected override BOPropertyValue<byte> CoreGetValue(Proposal component)
					{
						// Generator: The GetValue() implementation uses the component's data buffer.
						return component.dataBuffer.PeoplePerCar;
					}
					
					protected override void CoreSetValue(Proposal component, BOPropertyValue<byte> value)
					{
						// Generator: The SetValue() implementation uses the component's data buffer.
						component.dataBuffer.PeoplePerCar = value.Value;
					}
					
					/// <summary>
					/// Edits are gated by the travel-info security target, like the other travel
					/// descriptors in this file, while the rate table descriptors below use the
					/// pricing-info target.
					/// </summary>
					protected override SecurityTarget GetSecurityTarget()
					{
						return SecurityTarget.Proposal_TravelInfo;
					}
				}

				/// <summary>
				/// This enum-valued travel setting overrides no required flag, range or precision,
				/// so only the base descriptor's handling of TravelMiscQtyFormula applies.
				/// </summary>
				public sealed class MiscQtyFormulaProperty : BOEnumPropertyDescriptor<Proposal, TravelMiscQtyFormula>
				{
					private static readonly MiscQtyFormulaProperty sharedDescriptor = new MiscQtyFormulaProperty();
					/// <summary>
					/// The new modifier hides the base GetDescriptor, so callers get the concrete
					/// descriptor type and always the same shared instance.
					/// </summary>
					[DebuggerStepThrough]
					public static new MiscQtyFormulaProperty GetDescriptor()
					{
						return sharedDescriptor;
					}
					private MiscQtyFormulaProperty()
					: base(PropertyIds.MiscQtyFormula)
					{}
					
					protected override BOPropertyValue<TravelMiscQtyFormula> CoreGetValue(Proposal component)
					{
						// Generator: The GetValue() implementation uses the component's data buffer.
						return component.dataBuffer.MiscQtyFormula;
					}
					
					protected override void CoreSetValue(Proposal component, BOPropertyValue<TravelMiscQtyFormula> value)
					{
						// Generator: The SetValue() implementation uses the component's data buffer.
						component.dataBuffer.MiscQtyFormula = value.Value;
					}
					
					protected override SecurityTarget GetSecurityTarget()
					{
						return SecurityTarget.Proposal_TravelInfo;
					}
				}

				public sealed class PerDiemSingleDayProperty : BODecimalPropertyDescriptor<Proposal>
				{
					private static readonly PerDiemSingleDayProperty sharedDescriptor = new PerDiemSingleDayProperty();
					[DebuggerStepThrough]
					public static new PerDiemSingleDayProperty GetDescriptor()
					{
						return sharedDescriptor;
					}
					private PerDiemSingleDayProperty()
					: base(PropertyIds.PerDiemSingleDay)
					{}
					
					
					protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
					{
						return true;
					}
					
					/// <summary>
					/// The value is a required fraction from 0 to 1 inclusive with a precision of
					/// 4. For example, 0.75 is in range while 1.25 is not, and 0 and 1 themselves
					/// pass.
					/// </summary>
					protected override ValueRange<double> CoreGetRange(IComponentContext context)
					{
						return Range(0, 1, RangeBounds.Inclusive);
					}
					
					protected override int? CoreGetPrecision(IComponentContext context)
					{
						return 4;
					}
					
					protected override BOPropertyValue<double> CoreGetValue(Proposal component)
					{
						// Generator: The GetValue() implementation uses the component's data buffer.
						return component.dataBuffer.PerDiemSingleDay;
					}
					
					protected override void CoreSetValue(Proposal component, BOPropertyValue<double> value)
					{
						// Generator: The SetValue() implementation uses the component's data buffer.
						component.dataBuffer.PerDiemSingleDay = value.Value;
					}
					
					protected override SecurityTarget GetSecurityTarget()
					{
						return SecurityTarget.Proposal_TravelInfo;
					}
				}

				/// <summary>
				/// The rules match the single-day descriptor (required, 0 to 1, precision 4), but
				/// the value lives in its own buffer field.
				/// </summary>
				public sealed class PerDiemFirstDayProperty : BODecimalPropertyDescriptor<Proposal>
				{
					private static readonly PerDiemFirstDayProperty sharedDescriptor = new PerDiemFirstDayProperty();
					[DebuggerStepThrough]
					public static new PerDiemFirstDayProperty GetDescriptor()
					{
						return sharedDescriptor;
					}
					private PerDiemFirstDayProperty()
					: base(PropertyIds.PerDiemFirstDay)
					{}
					
					
					protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
					{
						return true;
					}
					
					protected override ValueRange<double> CoreGetRange(IComponentContext context)
					{
						return Range(0, 1, RangeBounds.Inclusive);
					}
					
					protected override int? CoreGetPrecision(IComponentContext context)
					{
						return 4;
					}
					
					protected override BOPropertyValue<double> CoreGetValue(Proposal component)
					{
						// Generator: The GetValue() implementation uses the component's data buffer.
						return component.dataBuffer.PerDiemFirstDay;
					}
					
					protected override void CoreSetValue(Proposal component, BOPropertyValue<double> value)
					{
						// Generator: The SetValue() implementation uses the component's data buffer.
						component.dataBuffer.PerDiemFirstDay = value.Value;
					}
					
					protected override SecurityTarget GetSecurityTarget()
					{
						return SecurityTarget.Proposal_TravelInfo;
					}
				}

				/// <summary>
				/// The rules also match the single-day descriptor, and this value is stored in the
				/// PerDiemLastDay buffer field.
				/// </summary>
				public sealed class PerDiemLastDayProperty : BODecimalPropertyDescriptor<Proposal>
				{
					private static readonly PerDiemLastDayProperty sharedDescriptor = new PerDiemLastDayProperty();
					[DebuggerStepThrough]
					public static new PerDiemLastDayProperty GetDescriptor()
					{
						return sharedDescriptor;
					}
					private PerDiemLastDayProperty()
					: base(PropertyIds.PerDiemLastDay)
					{}
					
					
					protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
					{
						return true;
					}
					
					protected override ValueRange<double> CoreGetRange(IComponentContext context)
					{
						return Range(0, 1, RangeBounds.Inclusive);
					}
					
					protected override int? CoreGetPrecision(IComponentContext context)
					{
						return 4;
					}
					
					protected override BOPropertyValue<double> CoreGetValue(Proposal component)
					{
						// Generator: The GetValue() implementation uses the component's data buffer.
						return component.dataBuffer.PerDiemLastDay;
					}
					
					protected override void CoreSetValue(Proposal component, BOPropertyValue<double> value)
					{
						// Generator: The SetValue() implementation uses the component's data buffer.
						component.dataBuffer.PerDiemLastDay = value.Value;
					}
					
					protected override SecurityTarget GetSecurityTarget()
					{
						return SecurityTarget.Proposal_TravelInfo;
					}
				}

				/// <summary>
				/// This boolean travel flag has no required flag or range override, and it reads
				/// and writes AutoProtectTripEdits directly on the buffer.
				/// </summary>
				public sealed class AutoProtectTripEditsProperty : BOBooleanPropertyDescriptor<Proposal>
				{
					private static readonly AutoProtectTripEditsProperty sharedDescriptor = new AutoProtectTripEditsProperty();
					public static new AutoProtectTripEditsProperty GetDescriptor()
					{
						return sharedDescriptor;
					}
					private AutoProtectTripEditsProperty()
					: base(PropertyIds.AutoProtectTripEdits)
					{}
					
					protected override BOPropertyValue<bool> CoreGetValue(Proposal component)
					{
						// Generator: The GetValue() implementation uses the component's data buffer.
						return component.dataBuffer.AutoProtectTripEdits;
					}
					
					protected override void CoreSetValue(Proposal component, BOPropertyValue<bool> value)
					{
						// Generator: The SetValue() implementation uses the component's data buffer.
						component.dataBuffer.AutoProtectTripEdits = value.Value;
					}
					
					protected override SecurityTarget GetSecurityTarget()
					{
						return SecurityTarget.Proposal_TravelInfo;
					}
				}

				public sealed class DirectRateTableProperty : BOReferencePropertyDescriptor<Proposal, IResourceRateTable>
				{
					private static readonly DirectRateTableProperty sharedDescriptor = new DirectRateTableProperty();
					public static new DirectRateTableProperty GetDescriptor()
					{
						return sharedDescriptor;
					}
					private DirectRateTableProperty()
					: base(PropertyIds.DirectRateTable)
					{}
					
					
					protected override CoreDataFlags CoreDataAvailableFlags
					{
						get { return CoreDataFlags.Master1; }
					}
					
					/// <summary>
					/// The buffer's table is wrapped with ToPropertyValue() instead of being
					/// returned directly as the other getters do.
					/// </summary>
					protected override BOPropertyValue<IResourceRateTable> CoreGetValue(Proposal component)
					{
						// Generator: The GetValue() implementation uses the component's data buffer.
						return component.dataBuffer.DirectRateTable.ToPropertyValue();
					}
					
					protected override void CoreSetValue(Proposal component, BOPropertyValue<IResourceRateTable> value)
					{
						// Generator: The SetValue() implementation uses the component's data buffer.
						var buffer = component.dataBuffer;

						// The current table goes through SetReferenceField into this local before
						// the swap. The finally block makes the paired call with null for the same
						// local, so that second call runs even if the assignment or the
						// notification throws.
						IResourceRateTable oldReference = null;
						buffer.SetReferenceField(ref oldReference, buffer.DirectRateTable);
						try
						{
							buffer.DirectRateTable = value.Value;
							// The notification comes after the buffer already holds the new table,
							// so the resource info map reacts to the new direct table, not the old
							// one.
							component.ResourceInfoMap.OnParentDirectRateTableChanged();
						}
						finally
						{
							buffer.SetReferenceField(ref oldReference, null);
						}
					}
					
					/// <summary>
					/// Base validation runs first, and only then does
					/// RateTableChangeHelper.ValidateChange receive the candidate table, which may
					/// be null.
					/// </summary>
					protected override void EnsureValidValue(Proposal component, BOPropertyValue<IResourceRateTable> value)
					{
						base.EnsureValidValue(component, value);
						RateTableChangeHelper.ValidateChange(component, value.Value);
					}
					
					protected override SecurityTarget GetSecurityTarget()
					{
						return SecurityTarget.Proposal_PricingInfo;
					}
				}

				public sealed class BandRateTableProperty : BOReferencePropertyDescriptor<Proposal, BandRateTable>
				{
					private static readonly BandRateTableProperty sharedDescriptor = new BandRateTableProperty();
					public static new BandRateTableProperty GetDescriptor()
					{
						return sharedDescriptor;
					}
					private BandRateTableProperty()
					: base(PropertyIds.BandRateTable)
					{}
					
					/// <summary>
					/// The property counts as undefined whenever the data model does not support
					/// rate bands, whatever the proposal holds.
					/// </summary>
					protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
					{
						return !DataModel.SupportsRateBand;
					}
					
					protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
					{
						// Dynamic(true) defers the decision to the per-component overload below.
						return BOPropertyAttribute.Dynamic<bool>(true);
					}
					
					protected override bool CoreIsReadOnly(Proposal component)
					{
						// The band table is locked whenever the proposal has no default band rate
						// table.
						return component.dataBuffer.DefaultBandRateTable == null;
					}
					
					protected override CoreDataFlags CoreDataAvailableFlags
					{
						get { return CoreDataFlags.Master1; }
					}
					
					protected override BOPropertyValue<BandRateTable> CoreGetValue(Proposal component)
					{
						// Generator: The GetValue() implementation uses the component's data buffer.
						return component.dataBuffer.BandRateTable;
					}
					
					protected override bool CoreSupportsActualValue()
					{
						return true;
					}
					
					/// <summary>
					/// Actual value support lets callers read ActualBandRateTable separately from
					/// the stored BandRateTable that CoreGetValue returns.
					/// </summary>
					protected override BOPropertyValue<BandRateTable> CoreGetActualValue(Proposal component)
					{
						// Generator: The GetValue() implementation uses the component's data buffer.
						return component.dataBuffer.ActualBandRateTable;
					}
					
					protected override void CoreSetValue(Proposal component, BOPropertyValue<BandRateTable> value)
					{
						// Generator: The SetValue() implementation uses the component's data buffer.
						component.dataBuffer.BandRateTable = value.Value;
					}
					
					
					protected override void EnsureValidValue(Proposal component, BOPropertyValue<BandRateTable> value)
					{
						base.EnsureValidValue(component, value);
						RateTableChangeHelper.ValidateChange(component, value.Value);
					}
					
					protected override SecurityTarget GetSecurityTarget()
					{
						return SecurityTarget.Proposal_PricingInfo;
					}
				}

				public sealed class BurdenRateTableProperty : BOReferencePropertyDescriptor<Proposal, BurdenRateTable>
				{
					private static readonly BurdenRateTableProperty sharedDescriptor = new BurdenRateTableProperty();
					public static new BurdenRateTableProperty GetDescriptor()
					{
						return sharedDescriptor;
					}
					private BurdenRateTableProperty()
					: base(PropertyIds.BurdenRateTable)
					{}
					
					protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
					{
						return BOPropertyAttribute.Dynamic<bool>(true);
					}
					
					protected override bool CoreIsReadOnly(Proposal component)
					{
						// The burden table is read-only while no direct rate table is set, so
						// clearing the direct table also locks this property.
						return component.dataBuffer.DirectRateTable == null;
					}
					
					protected override CoreDataFlags CoreDataAvailableFlags
					{
						get { return CoreDataFlags.Master1; }
					}
					
					protected override BOPropertyValue<BurdenRateTable> CoreGetValue(Proposal component)
					{
						// Generator: The GetValue() implementation uses the component's data buffer.
						return component.dataBuffer.BurdenRateTable;
					}
					
					protected override bool CoreSupportsActualValue()
					{
						return true;
					}
					
					/// <summary>
					/// The actual value comes from ActualBurdenRateTable, which is kept apart from
					/// the stored BurdenRateTable that CoreSetValue writes.
					/// </summary>
					protected override BOPropertyValue<BurdenRateTable> CoreGetActualValue(Proposal component)
					{
						// Generator: The GetValue() implementation uses the component's data buffer.
						return component.dataBuffer.ActualBurdenRateTable;
					}
					
					protected override void CoreSetValue(Proposal component, BOPropertyValue<BurdenRateTable> value)
					{
						// Generator: The SetValue() implementation uses the component's data buffer.
						component.dataBuffer.BurdenRateTable = value.Value;
					}
					

					protected override void EnsureValidValue(Proposal component, BOPropertyValue<BurdenRateTable> value)
					{
						base.EnsureValidValue(component, value);
						RateTableChangeHelper.ValidateChange(component, value.Value);
					}

					protected override SecurityTarget GetSecurityTarget()
					{
						return SecurityTarget.Proposal_PricingInfo;
					}
				}

				public sealed partial class FactorRateTableProperty : BOReferencePropertyDescriptor<Proposal, FactorRateTable>
				{
					private static readonly FactorRateTableProperty sharedDescriptor = new FactorRateTableProperty();
					[DebuggerStepThrough]
					public static new FactorRateTableProperty GetDescriptor()
					{
						return sharedDescriptor;
					}
					private FactorRateTableProperty()
					: base(PropertyIds.FactorRateTable)
					{}
					
					protected override CoreDataFlags CoreDataAvailableFlags
					{
						get { return CoreDataFlags.Master1; }
					}
					
					protected override BOPropertyValue<FactorRateTable> CoreGetValue(Proposal component)
					{
						// Generator: The GetValue() implementation uses the component's data buffer.
						return component.dataBuffer.FactorRateTable;
					}
					
					protected override void CoreSetValue(Proposal component, BOPropertyValue<FactorRateTable> value)
					{
						var newValue = value.Value;
						// Overrides are removed only when some exist, and before the buffer takes
						// the new table, with the new table (possibly null) passed to the helper.
						if (component.FactorRateOverrides.Count > 0)
							RemoveOverridesHelper.RemoveFactorRateOverrides(component, newValue);
							
						component.dataBuffer.FactorRateTable = newValue;
					}
					
					protected override void EnsureValidValue(Proposal component, BOPropertyValue<FactorRateTable> value)
					{
						base.EnsureValidValue(component, value);
						// When no factor table is set yet, any candidate that passes the base
						// checks is accepted without checking which factors are used.
						if (component.dataBuffer.FactorRateTable == null)
							return;
						
						var newValue = value.Value;
						
						if (newValue == null)
						{
							// GetUsedFactors yields KeyValuePair structs, so on an empty sequence
							// FirstOrDefault returns a default pair whose Key is null. Clearing
							// the table is therefore allowed only when no group or derivative
							// resource uses a factor, and otherwise the first user is named in the
							// error.
							var usedFactorInfo = GetUsedFactors(component).FirstOrDefault();
							if (usedFactorInfo.Key != null)
								throw new BOPropertyException(component, this, string.Format(
									BOPropertyExceptionMessage.FactorRateTableNotEmpty, Environment.NewLine, usedFactorInfo.Value.Name, usedFactorInfo.Key.ResourceGroup.Name));
							return;
						}
						
						// The candidate's factor set is built only when the first used factor
						// turns up, so a proposal that uses no factors never opens the new table.
						var factors = new SetBuffer<Factor>();
						var usedFactors = 0;
						foreach (var info in GetUsedFactors(component))
						{
							usedFactors++;
							if (usedFactors == 1)
							{
								// The table is opened only for the time it takes to copy its
								// element factors, and Close runs in the finally block even if
								// reading fails.
								newValue.Open();
								try { factors = new SetBuffer<Factor>(newValue.Elements.items.Select(e => e.Factor)); }
								finally { newValue.Close(); }
							}
							
							// Every used factor must appear in the candidate table. For example,
							// if the groups use factors A and B and the new table lists only A,
							// the check passes A and then throws, naming B and its resource group.
							if (!factors.Contains(info.Value))
								throw new BOPropertyException(component, this, string.Format(
									BOPropertyExceptionMessage.FactorRateTableNotEquivalent, Environment.NewLine, info.Value.Name, info.Key.ResourceGroup.Name));
						}
					}

					/// <summary>
					/// The used factors are collected lazily from every task's resource groups,
					/// with the proposal's autogroups placed first when ApplyAutogroups is set.
					/// </summary>
					private static IEnumerable<KeyValuePair<IResourceGroupAssignmentDefinition, Factor>> GetUsedFactors(Proposal target)
					{
						IEnumerable<IResourceGroupAssignmentDefinition> groups = target.Tasks.items.SelectMany(t => t.ResourceGroups.AsResourceGroupAssignmentDefinition().ItemsCore());
						
						if (target.dataBuffer.ApplyAutogroups)
							groups = target.Autogroups.items.Concat(groups);

						// Each group yields its own factor followed by one pair per derivative
						// resource. That pair is keyed by the derivative's Parent, so error
						// messages name the parent's resource group. Pairs whose factor is null
						// are dropped, so groups without a factor never block a change.
						return groups.SelectMany(g => VALNOTEC.Core.Collections.Iterators.Single(KeyValuePair.Create(g, g.Factor))
														.Concat(g.DerivativeResources.ItemsCore().Select(d => KeyValuePair.Create(d.Parent, d.Factor))))
														.Where(info => info.Value != null);
					}

					/// <summary>
					/// Factor table edits fall under the same pricing-info security target as the
					/// direct, band and burden rate tables.
					/// </summary>
					protected override SecurityTarget GetSecurityTarget()
					{
						return SecurityTarget.Proposal_PricingInfo;
					}
				}
			}
		}
}
