/*
 * Describes proposal properties and validates proposals. The descriptor turns a property id into
 * that property's descriptor by testing the id against a fixed list of proposal ids in turn, and
 * hands any other id to the base class. The rules class builds one static array of rule instances
 * that GetRules returns. Because that array is static, every proposal shares the same rule
 * objects, so the rules keep no per-proposal state and store only cached descriptors. Each rule
 * reports which property ids it depends on, and its validation reads values from the proposal
 * passed in. The rules check that name and version are unique, that required fields are present
 * and that a direct rate table is set.
 */
namespace VALNOTEC.ProPricer.Model
{
	using System;
	using VALNOTEC.Core;
	using VALNOTEC.ProPricer;
	using VALNOTEC.ProPricer.Configuration;
	using VALNOTEC.ProPricer.Data;
	using VALNOTEC.ProPricer.Model.Core;
	using VALNOTEC.ProPricer.Model.Core.DataBuffers;
	using VALNOTEC.ProPricer.Model.Core.EntityModels;
	using VALNOTEC.ProPricer.Model.General;
	using VALNOTEC.ProPricer.Model.General.Rules;
	using VALNOTEC.ProPricer.Model.Operations;
	using P = VALNOTEC.ProPricer.Model.Proposal.Properties;

	/// <summary>
	/// A component model representing a proposal document.
	/// </summary>
	public sealed partial class Proposal
	{
		#region declaration

		#region Descriptor

		/// <summary>
		/// The Descriptor.
		/// </summary>
		public sealed class Descriptor : BODescriptor
		{
			#region public

			/// <see cref="BODescriptor.GetPropertyDescriptor"/>
			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				// The tests run in order and the first match returns, so each id gets exactly one
				// descriptor. An id that no test matches, such as one defined only on the base
				// model, reaches the base call at the end.
				if (propertyId == PropertyIds.Name)
				{
					return P.NameProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.Description)
				{
					return P.DescriptionProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.Version)
				{
					return P.VersionProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.ParentFolder)
				{
					// Unlike its neighbours, this name has no P alias, so it resolves through
					// Proposal's own scope or its bases rather than the Properties class.
					return ParentFolderProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.Owner)
				{
					return P.OwnerProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.Creator)
				{
					return P.CreatorProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.CreationDate)
				{
					return P.CreationDateProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.ModificationDate)
				{
					return P.ModificationDateProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.LockDate)
				{
					return P.LockDateProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.Number)
				{
					return P.NumberProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.Manager)
				{
					return P.ManagerProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.BusinessUnit)
				{
					return P.BusinessUnitProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.RFQ)
				{
					return P.RFQProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.Timescale)
				{
					return P.TimescaleProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.StartDate)
				{
					return P.StartDateProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.EndDate)
				{
					return P.EndDateProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.DueDate)
				{
					return P.DueDateProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.ResourceDecimals)
				{
					return P.ResourceDecimalsProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.FiscalYearStart)
				{
					// The id name (FiscalYearStart) and the property name (FiscalYearStartMonth)
					// differ here, so searching for either name alone will not find this pair.
					return P.FiscalYearStartMonthProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.FiscalYearDefinition)
				{
					return P.FiscalYearDefinitionProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.AccountingHoursPerMonth)
				{
					return P.AccountingHoursPerMonthProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.ContractType)
				{
					return P.ContractTypeProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.ProfitType)
				{
					return P.ProfitTypeProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.GlobalProfitFactor)
				{
					return P.GlobalProfitFactorProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.ExchangeRateBaseDate)
				{
					return P.ExchangeRateBaseDateProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.DirectRateBaseDate)
				{
					return P.DirectRateBaseDateProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.BurdenRateBaseDate)
				{
					return P.BurdenRateBaseDateProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.ScheduledRateBaseDate)
				{
					return P.ScheduledRateBaseDateProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.EscalationRateBaseDate)
				{
					return P.EscalationRateBaseDateProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.EnableProcessLog)
				{
					return P.EnableProcessLogProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.EnableProcessLogCopy)
				{
					return P.EnableProcessLogCopyProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.Currency)
				{
					return P.CurrencyProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.UseMultiCurrency)
				{
					return P.UseMultiCurrencyProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.UseBidCurrency)
				{
					return P.UseBidCurrencyProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.BidCurrency)
				{
					return P.BidCurrencyProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.BidCurrencyLevel)
				{
					return P.BidCurrencyLevelProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.AwardProbability)
				{
					return P.AwardProbabilityProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.TargetPrice)
				{
					return P.TargetPriceProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.TaskIdLabel)
				{
					return P.TaskIdLabelProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.TaskIdType)
				{
					return P.TaskIdTypeProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.TaskIdSortType)
				{
					return P.TaskIdSortTypeProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.TaskIdMaxLength)
				{
					return P.TaskIdMaxLengthProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.ResourceIdType)
				{
					return P.ResourceIdTypeProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.RptHeadLines)
				{
					return P.RptHeadLinesProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.RptCompHeadLines)
				{
					return P.RptCompHeadLinesProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.RptFootLines)
				{
					// The id RptFootLines maps to RptFooterProperty; the names do not match.
					return P.RptFooterProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.ApplyPSA)
				{
					return P.ApplyPSAProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.PeoplePerCar)
				{
					return P.PeoplePerCarProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.MiscQtyFormula)
				{
					return P.MiscQtyFormulaProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.PerDiemSingleDay)
				{
					return P.PerDiemSingleDayProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.PerDiemFirstDay)
				{
					return P.PerDiemFirstDayProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.PerDiemLastDay)
				{
					return P.PerDiemLastDayProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.DirectRateTable)
				{
					return P.DirectRateTableProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.BandRateTable)
				{
					return P.BandRateTableProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.BurdenRateTable)
				{
					return P.BurdenRateTableProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.ScheduledRateTable)
				{
					return P.ScheduledRateTableProperty.GetDescriptor();
				}

				// The generic Discount id maps to the scheduled-rate discount property.
				if (propertyId == PropertyIds.Discount)
				{
					return P.ScheduledRateDiscountProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.ScheduledRateDecimals)
				{
					return P.ScheduledRateDecimalsProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.FactorRateTable)
				{
					return P.FactorRateTableProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.ExchangeRateTable)
				{
					return P.ExchangeRateTableProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.TravelRateTable)
				{
					return P.TravelRateTableProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.WorkScheduleTable)
				{
					return P.WorkScheduleTableProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.CerTable)
				{
					return P.CerTableProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.Calendar)
				{
					return P.CalendarProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.ApplyAutogroups)
				{
					return P.ApplyAutogroupsProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.ApplyResourceAllocations)
				{
					return P.ApplyResourceAllocationsProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.EnableActivities)
				{
					return P.EnableActivitiesProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.ActivitiesLimitToLabor)
				{
					return P.ActivitiesLimitToLaborProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.FormulaDifferenceValidation)
				{
					return P.FormulaDifferenceValidationProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.ApplyTaskSecurity)
				{
					return P.ApplyTaskSecurityProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.TrackingStatus)
				{
					return P.TrackingStatusProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.ProposalGrouping)
				{
					return P.ProposalGroupingProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.ProposalQuantity)
				{
					return P.ProposalQuantityProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.BurdenCapPerHead)
				{
					return P.BurdenCapPerHeadProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.EnableThreePointEstimate)
				{
					return P.EnableThreePointEstimateProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.TPEBestCaseDirectRateTable)
				{
					return P.TPEBestCaseDirectRateTableProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.TPEBestCaseBandRateTable)
				{
					return P.TPEBestCaseBandRateTableProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.TPEBestCaseBurdenRateTable)
				{
					return P.TPEBestCaseBurdenRateTableProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.TPEWorstCaseDirectRateTable)
				{
					return P.TPEWorstCaseDirectRateTableProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.TPEWorstCaseBandRateTable)
				{
					return P.TPEWorstCaseBandRateTableProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.TPEWorstCaseBurdenRateTable)
				{
					return P.TPEWorstCaseBurdenRateTableProperty.GetDescriptor();
				}

				// The best-case and worst-case factor ids have no TPE prefix, but the properties
				// they map to do.
				if (propertyId == PropertyIds.BestCaseFactor)
				{
					return P.TPEBestCaseFactorProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.WorstCaseFactor)
				{
					return P.TPEWorstCaseFactorProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.LaborResDisplay)
				{
					return P.LaborResDisplayProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.Curve)
				{
					return P.CurveProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.MaterialCostRuleSet)
				{
					return P.MaterialCostRuleSetProperty.GetDescriptor();
				}

				// Any id not listed above falls through to the base descriptor, including ids that
				// the base class may not know.
				return base.GetPropertyDescriptor(propertyId);
			}

			#endregion
		}
		#endregion

		/// <summary>
		/// A class defining the validation rules for the Proposal model.
		/// </summary>
		public abstract partial class Rules
		{
			#region BOValidationRule

			#region UniqueKeyRule

			/// <summary>
			/// Ensures that the combination of name and version is unique.
			/// </summary>
			public sealed class UniqueKeyRule : BOUniqueKeyRule
			{
				#region private

				/// <summary>
				/// Both descriptors are fetched once, when the rule is constructed. The rule
				/// instance sits in the static rules array, so these fields are in effect shared by
				/// all proposals.
				/// </summary>
				private IBOTextPropertyDescriptor nameProperty = P.NameProperty.GetDescriptor();
				private IBOTextPropertyDescriptor versionProperty = P.VersionProperty.GetDescriptor();

				/// <summary>
				/// Name and version together are compared with the other proposals, ignoring case.
				/// </summary>
				internal override bool DefaultValidate(BusinessObject component, ref BOValidationRuleError errorInfo)
				{
					// The loop walks every proposal in the same parent collection, including the
					// one being validated, which the reference check skips. The cost grows with
					// the size of the collection.
					foreach (BusinessObject other in component.ParentCollection.GetInternalIterator())
					{
						// Name and version must both match, ignoring case, to count as a clash.
						// For example, "Alpha"/"1" clashes with "ALPHA"/"1", but "Alpha"/"1" does
						// not clash with "Alpha"/"2". string.Equals treats two nulls as equal, so
						// two proposals with null names and equal versions also clash.
						if (!ReferenceEquals(other, component) && string.Equals(nameProperty.GetValue(other), nameProperty.GetValue(component), StringComparison.OrdinalIgnoreCase)
						&& string.Equals(versionProperty.GetValue(other), versionProperty.GetValue(component), StringComparison.OrdinalIgnoreCase))
						{
							// The loop stops at the first duplicate, so the error describes only
							// that clash and any further duplicates are not examined.
							SetErrorInfo(component, ref errorInfo);
							return false;
						}
					}
					// No clash was found; this also covers a collection that holds only this
					// proposal.
					return true;
				}


				#endregion

				#region internal
				/// <summary>
				/// The constructor is internal, so only code in this assembly can create the rule;
				/// the one instance in use lives in the static rules array.
				/// </summary>
				internal UniqueKeyRule()
				{
				}

				#endregion

				#region protected
				/// <see cref="BOValidationRule.CoreIsDependentOf"/>
				protected override bool CoreIsDependentOf(BOPropertyId propertyId)
				{
					// The rule depends on both name and version, so a change to either one
					// triggers a recheck. A change to any other property does not.
					return propertyId.IsAnyOf(this.nameProperty.Id, this.versionProperty.Id);
				}

				#endregion

				#region internal override			

				/// <summary>
				/// Both properties are marked invalid, with their current values, because the clash
				/// comes from the pair together and not from either one alone.
				/// </summary>
				internal override void SetErrorInfo(BusinessObject component, ref BOValidationRuleError errorInfo, string errorMessage)
				{
					errorInfo.InvalidProperties.Add(this.nameProperty.Id, this.nameProperty.GetDescription(component), this.nameProperty.GetGenericValue(component));
					errorInfo.InvalidProperties.Add(this.versionProperty.Id, this.versionProperty.GetDescription(component), this.versionProperty.GetGenericValue(component));
					errorInfo.Message = errorMessage;
				}
				#endregion
			}
			#endregion
			/// <summary>
			/// Prevents saving proposal having no direct rate table.
			/// </summary>
			public sealed class NoDirectRateTableRule : BOValidationRule
			{
				#region private
				/// <summary>
				/// The descriptor is cached once per rule instance; it supplies the id for the
				/// dependency test and the description for the error.
				/// </summary>
				private P.DirectRateTableProperty property = P.DirectRateTableProperty.GetDescriptor();
				#endregion

				#region internal
				internal NoDirectRateTableRule()
				{
				}
				#endregion

				#region protected
				/// <see cref="BOValidationRule.CoreIsDependentOf"/>
				protected override bool CoreIsDependentOf(BOPropertyId propertyId)
				{
					// Only changes to the direct rate table property make this rule depend on a
					// change.
					return propertyId == this.property.Id;
				}

				#endregion

				#region internal override
				internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
				{
					// The cast assumes the component is a Proposal; any other type would throw
					// InvalidCastException. Being a nested type lets the rule read the proposal's
					// private dataBuffer directly.
					var proposal = (Proposal)component;
					// The check reads the buffered table reference, so only a null reference
					// fails; any assigned table passes.
					if (proposal.dataBuffer.DirectRateTable == null)
					{
						// This call adds no value, unlike the unique-key rule, because the
						// offending value is just the missing table.
						errorInfo.InvalidProperties.Add(this.property.Id, this.property.GetDescription(proposal));
						errorInfo.Message = BOExceptionMessage.Proposal_NoDirectRateTable;
						// The failure is flagged as non-critical, and false is returned so the
						// proposal still counts as invalid.
						errorInfo.IsCritical = false;

						return false;
					}
					else
					{
						return true;
					}
				}
				#endregion
			}
			/// <summary>
			/// Checks scheduled rate table when a scehduled rate table changes.
			/// </summary>
			public sealed partial class ScheduledRateTableChangedRule : BOValidationRule
			{
				#region private
				/// <summary>
				/// The scheduled rate table descriptor is cached here for the dependency test
				/// below.
				/// </summary>
				private P.ScheduledRateTableProperty property = P.ScheduledRateTableProperty.GetDescriptor();
				#endregion

				#region internal
				internal ScheduledRateTableChangedRule()
				{
				}
				#endregion

				#region protected
				/// <see cref="BOValidationRule.CoreIsDependentOf"/>
				protected override bool CoreIsDependentOf(BOPropertyId propertyId)
				{
					// Only a change to the scheduled rate table property counts as a dependency
					// for this rule.
					return propertyId == this.property.Id;
				}
				#endregion
			}
			#endregion

			#region GetRules
			/// <summary>
			/// Gets the array of BOValidationRules defined for Proposal.
			/// <br/> The Business Object calls this method at initialization to automatically add the validation rules.
			/// </summary>
			internal static BOValidationRule[] GetRules()
			{
				// Every call returns the same array instance, so a caller that replaced an element
				// would change the rules for every proposal.
				return rules;
			}
			#endregion

			#region private
			/// <summary>
			/// The array is built once, when the Rules type is first initialized. The
			/// AdditionalDependency lambdas make some required-property rules run again when a
			/// related flag changes, even though that flag is not the property they check. The
			/// exchange rate table rule runs again when UseMultiCurrency changes. The bid currency
			/// and bid currency level rules run again when UseBidCurrency or UseMultiCurrency
			/// changes. Rules that depend on both properties in a pair, such as name and version,
			/// are listed next to each other.
			/// </summary>
			private static readonly BOValidationRule[] rules =
			{
				new BORequiredPropertyRule(P.NameProperty.GetDescriptor()),
				new BORequiredPropertyRule(P.VersionProperty.GetDescriptor()),
				new UniqueKeyRule(),

				new BORequiredPropertyRule(P.DueDateProperty.GetDescriptor()),
				new BORequiredPropertyRule(P.ResourceDecimalsProperty.GetDescriptor()),
				new BORequiredPropertyRule(P.FiscalYearStartMonthProperty.GetDescriptor()),

				new BORequiredPropertyRule(P.FiscalYearDefinitionProperty.GetDescriptor()),
				new BORequiredPropertyRule(P.AccountingHoursPerMonthProperty.GetDescriptor()),
				new BORequiredPropertyRule(P.ContractTypeProperty.GetDescriptor()),
				new BORequiredPropertyRule(P.ProfitTypeProperty.GetDescriptor()),
				new BORequiredPropertyRule(P.GlobalProfitFactorProperty.GetDescriptor()),

				new BORequiredPropertyRule(P.CurrencyProperty.GetDescriptor()),
				new BORequiredPropertyRule(P.ExchangeRateTableProperty.GetDescriptor()) {AdditionalDependency =  (propertyId) => propertyId.IsAnyOf(PropertyIds.UseMultiCurrency)},
				new BORequiredPropertyRule(P.BidCurrencyProperty.GetDescriptor()) {AdditionalDependency =  (propertyId) => propertyId.IsAnyOf(PropertyIds.UseBidCurrency, PropertyIds.UseMultiCurrency)},
				new BORequiredPropertyRule(P.BidCurrencyLevelProperty.GetDescriptor()) {AdditionalDependency =  (propertyId) => propertyId.IsAnyOf(PropertyIds.UseBidCurrency, PropertyIds.UseMultiCurrency)},
				new BORequiredPropertyRule(P.TaskIdLabelProperty.GetDescriptor()),

				new BORequiredPropertyRule(P.PeoplePerCarProperty.GetDescriptor()),
				new BORequiredPropertyRule(P.MiscQtyFormulaProperty.GetDescriptor()),
				new BORequiredPropertyRule(P.PerDiemSingleDayProperty.GetDescriptor()),
				new BORequiredPropertyRule(P.PerDiemFirstDayProperty.GetDescriptor()),
				new BORequiredPropertyRule(P.PerDiemLastDayProperty.GetDescriptor()),

				new BORequiredPropertyRule(P.LaborResDisplayProperty.GetDescriptor()),

				new NoDirectRateTableRule(),

				new ScheduledRateTableChangedRule(),

				new BidCurrencyDiffersCurrencyRule(),
			};
			#endregion
		}
		#endregion
	}
}
