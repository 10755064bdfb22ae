/*
 * Converts a proposal to a new currency. It scales the proposal's target price by the exchange
 * rate, then passes itself to the sub-entity manager. Process(target) converts a single target
 * that reports it needs a change. Nothing happens when the two currencies are equal or when the
 * edit context has no currency change handler.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Handlers;

namespace VALNOTEC.ProPricer.Model.Operations
{
    sealed class ProposalCurrencyChangeOperation : CurrencyChangeOperation
    {
        public static void Process(Proposal proposal, Currency oldCurrency, Currency newCurrency)
        {
            if (oldCurrency == newCurrency) return;
            ICurrencyChangeHandler handler;
            if (proposal.EditContext.GetCurrencyChangeHandler(out handler))
            {
                new ProposalCurrencyChangeOperation(proposal, oldCurrency, newCurrency, handler).Process();
            }
        }

        private ProposalCurrencyChangeOperation(Proposal proposal, Currency oldCurrency, Currency newCurrency
            , ICurrencyChangeHandler handler)
            : base(proposal, oldCurrency, newCurrency, handler)
        {
            this.Proposal = proposal;
        }

        public Proposal Proposal { get; private set; }

        protected override double? GetDefaultExchangeRate()
        {
            // When the proposal has an exchange rate table, its override for this currency pair is
            // offered as the default rate.
            if (this.Proposal.DataBuffer.ExchangeRateTable != null)
            {
                return this.Proposal.ExchangeRateOverrides.GetActualRateInternal(oldCurrency, newCurrency);
            }

            return null;
        }

        protected override void ProcessCore()
        {
            this.Proposal.EnsureIsLoaded();
            double? oldMargin = this.Proposal.DataBuffer.TargetPrice;
            try
            {
                if (oldMargin != null)
                {
                    // Example: a target price of 1000 at rate 0.9 becomes 900, rounded to 14
                    // decimals. Because the rate is fetched here first, a rate of 1 aborts before
                    // anything is changed.
                    this.Proposal.DataBuffer.TargetPrice = PPMath.Round(oldMargin.Value * GetExchangeRate(), 14);
                }
                this.Proposal.EnsureIsLoadedInternal();
                this.Proposal.SubEntityManager.ProposalCurrencyChange(this);
            }
            catch
            {
                // Restores the original target price on any failure, including the
                // NoConvertException that the base Process swallows.
                this.Proposal.DataBuffer.TargetPrice = oldMargin;
                throw;
            }
        }

        public void Process(IProposalCurrencyChangeTarget target)
        {
            // If Change throws, EndEdit is skipped and the edit stays in editQueue for the base
            // Process to cancel.
            if (!target.NeedsChange()) return;
            BeginEdit(target);
            target.Change(this);
            EndEdit(target);
        }
    }
}
