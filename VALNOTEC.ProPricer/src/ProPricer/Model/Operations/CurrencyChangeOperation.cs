/*
 * Base class for operations that move a target's values from one currency to another inside its
 * edit context. A subclass implements ProcessCore, which may call GetExchangeRate and wraps each
 * object change in BeginEdit and EndEdit. Process runs ProcessCore and treats NoConvertException
 * as a silent abort. In its finally block it cancels, taking them from the back of editQueue, any
 * edits still open. The rate is fetched at most once per operation and then cached.
 */
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Handlers;
using System;

namespace VALNOTEC.ProPricer.Model.Operations
{
    abstract class CurrencyChangeOperation : EditClient
    {
        protected Currency oldCurrency;
        protected Currency newCurrency;
        private double exchangeRate;
        private ICurrencyChangeHandler handler;
        /// <summary>
        /// Holds objects whose edit has begun but not yet ended. EndEdit removes the last entry, so
        /// Begin/End calls must nest.
        /// </summary>
        private DequeBuffer<IBusinessObject> editQueue;

        protected CurrencyChangeOperation(BusinessObject target, Currency oldCurrency, Currency newCurrency, ICurrencyChangeHandler handler)
            : base(target.EditContext)
        {
            this.oldCurrency = oldCurrency;
            this.newCurrency = newCurrency;
            this.handler = handler;
        }

        public double GetExchangeRate()
        {
            // Zero marks the rate as not yet fetched. A fetched rate can never be zero, because
            // non-positive rates throw.
            if (this.exchangeRate == 0.0)
            {
                double rate;
                // A rate of 1 means no conversion is needed, so the whole operation is abandoned
                // through NoConvertException.
                if (!handler.GetExchangeRate(oldCurrency, newCurrency, out rate, GetDefaultExchangeRate()))
                {
                    throw new NoConvertException();
                }
                this.exchangeRate = rate;
            }
            return this.exchangeRate;
        }

        protected virtual double? GetDefaultExchangeRate()
        {
            return null;
        }

        protected abstract void ProcessCore();

        protected void Process()
        {
            try
            {
                this.ProcessCore();
            }
            catch (NoConvertException) { }
            finally
            {
                while (this.editQueue.Count > 0)
                    ((ICoreEditableObject)this.editQueue.RemoveFromBack()).CancelEdit(this);
            }
        }

        protected sealed class NoConvertException : Exception { }

        public void BeginEdit(IBusinessObject item)
        {
            ((ICoreEditableObject)item).BeginEdit(this);
            editQueue.Add(item);
        }

        public void EndEdit(IBusinessObject item)
        {
            ((ICoreEditableObject)item).EndEdit(this);
            editQueue.RemoveFromBack();
        }

        private void CancelEdit(IBusinessObject item)
        {
            ((ICoreEditableObject)item).CancelEdit(this);
            editQueue.RemoveFromBack();
        }
    }
}
