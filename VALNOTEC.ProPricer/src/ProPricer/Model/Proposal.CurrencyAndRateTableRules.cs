/*
 * Holds two validation rules for a proposal's currencies and scheduled rate table. Each rule casts
 * the business object it receives to Proposal and reads that proposal's data buffer. On failure a
 * rule fills the error record with the invalid properties and a message, then returns false.
 * Returning true means the proposal passes the rule.
 */
namespace VALNOTEC.ProPricer.Model
{
    using VALNOTEC.ProPricer.Data;
    using VALNOTEC.ProPricer.Model.Core;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;
    using VALNOTEC.ProPricer.Model.General;
    using System.Linq;

    public sealed partial class Proposal
    {
        #region Nested Types

        public abstract partial class Rules
        {
            #region Nested Types

            /// <summary>
            /// Fails when the bid currency equals the proposal currency, so the two must differ for
            /// the proposal to be valid.
            /// </summary>
            private sealed class BidCurrencyDiffersCurrencyRule : BOValidationRule
            {
                #region Fields

                /// <summary>
                /// Each rule instance keeps its own property descriptors. Their ids name the
                /// properties the rule depends on and the properties it reports as invalid.
                /// </summary>
                private Properties.CurrencyProperty currencyProperty = Properties.CurrencyProperty.GetDescriptor();
                private Properties.BidCurrencyProperty bidCurrencyProperty = Properties.BidCurrencyProperty.GetDescriptor();

                #endregion

                #region Constructors

                internal BidCurrencyDiffersCurrencyRule()
                {
                }

                #endregion

                #region Methods

                /// <summary>
                /// Reports a dependency on only the currency and bid currency properties, so
                /// changes to any other property are not tied to this rule.
                /// </summary>
                protected override bool CoreIsDependentOf(BOPropertyId propertyId)
                {
                    return propertyId.IsAnyOf(this.currencyProperty.Id, this.bidCurrencyProperty.Id);
                }

                internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
                {
                    Proposal proposal = (Proposal)component;

                    // When the two are equal, both properties are flagged with their description
                    // and current value, since changing either one resolves the clash.
                    if (proposal.dataBuffer.BidCurrency == proposal.dataBuffer.Currency)
                    {
                        // Set the invalid properties and the error message.

                        errorInfo.InvalidProperties.Add(this.currencyProperty.Id, this.currencyProperty.GetDescription(proposal), this.currencyProperty.GetGenericValue(proposal));
                        errorInfo.InvalidProperties.Add(this.bidCurrencyProperty.Id, this.bidCurrencyProperty.GetDescription(proposal), this.bidCurrencyProperty.GetGenericValue(proposal));

                        errorInfo.Message = BOExceptionMessage.Proposal_BidCurrencyEqualsCurrency;

                        return false;
                    }

                    return true;
                }

                #endregion
            }

            public sealed partial class ScheduledRateTableChangedRule : BOValidationRule
            {
                #region Methods

                internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
                {
                    Proposal proposal = (Proposal)component;

                    // If the proposal does not check scheduled rates, the rule passes without
                    // looking at the table.
                    if (!proposal.CheckScheduledRates())
                        return true;

                    ScheduledRateTable newTable = proposal.dataBuffer.ScheduledRateTable;
                    // The change cache for the new table is used to work out the element
                    // assignments that would result. The rule fails only if at least one of them
                    // has a null second item, meaning no scheduled rate table.
                    ScheduledRateElementsChangeCache cache = ScheduledRateElementsChangeCache.GetCache(proposal, newTable);

                    // Find schedule rate element assignments without a schedule rate table...

                    if (!proposal.GetNewScheduledRateElementAssignments(cache).Any(t => t.Item2 == null))
                        return true;

                    errorInfo.InvalidProperties.Add(this.property.Id, this.property.GetDescription(proposal));

                    // A null new table means the table was cleared rather than replaced, and the
                    // message says which.
                    if (newTable == null)
                        errorInfo.Message = BOExceptionMessage.Proposal_SchedTableCleared_ClearAssignments;
                    else
                        errorInfo.Message = BOExceptionMessage.Proposal_SchedTableChanged_ClearAssignments;

                    // The error is marked as not critical.
                    errorInfo.IsCritical = false;

                    return false;
                }

                #endregion
            }

            #endregion
        }

        #endregion
    }
}
