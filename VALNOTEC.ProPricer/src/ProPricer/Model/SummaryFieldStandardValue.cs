/*
 * Defines the standard values of a summary field definition and the list that holds them. The list
 * reports each change to its parent definition before the base change handling runs. A value
 * cannot be deleted while the definition's value buffer still refers to it, checked only when the
 * owner has tasks, or while summary field texts use it. Otherwise it tells the definition about
 * the delete inside the same transaction and then deletes. An external delete also reaches the
 * sectionBInfo element list when that section is bound to this summary field.
 */
using CORE = VALNOTEC.ProPricer.Model.Core;
using DATA = VALNOTEC.ProPricer.Data;
using DATACORE = VALNOTEC.ProPricer.Data.Core;
using DTO = VALNOTEC.ProPricer.Data.Core.DTO;
using GEN = VALNOTEC.ProPricer.Model.General;
using VALNOTEC.Core.Collections;

namespace VALNOTEC.ProPricer.Model
{
    public sealed class SummaryFieldStandardValueList : CORE.EntityModels.SummaryFieldStandardValue<VALNOTEC.ProPricer.Model.SummaryFieldDefinition, VALNOTEC.ProPricer.Model.SummaryFieldStandardValueList, VALNOTEC.ProPricer.Model.SummaryFieldStandardValue>.BMCollection
    {
        private SummaryFieldStandardValueList()
        {
        }

        /// <summary>
        /// The parent is notified first, with the change reason and the item cast to
        /// SummaryFieldStandardValue, and only then does the base handler run; the cast assumes
        /// every item in this list is of that type.
        /// </summary>
        protected override void OnChanged(VALNOTEC.ProPricer.Model.General.CoreCollectionChangedEventArgs e)
        {
            Parent.OnValuesChanged(e.Reason, (SummaryFieldStandardValue)e.Item);
            base.OnChanged(e);
        }
    }

    [CORE.BMCollectionIsAutoLoadable(false)]
    public sealed class SummaryFieldStandardValue : CORE.EntityModels.SummaryFieldStandardValue<VALNOTEC.ProPricer.Model.SummaryFieldDefinition, VALNOTEC.ProPricer.Model.SummaryFieldStandardValueList, VALNOTEC.ProPricer.Model.SummaryFieldStandardValue>.BMObject, GEN.ISummaryFieldValue
    {
        private SummaryFieldStandardValue()
        {
        }

        /// <summary>
        /// Explicit interface member that returns the parentCollection field as the list type that
        /// ISummaryFieldValue expects.
        /// </summary>
        GEN.ISummaryFieldValueList<GEN.ISummaryFieldValue> GEN.ISummaryFieldValue.ParentCollection
        {
            get { return parentCollection; }
        }

        protected override void OnDelete(VALNOTEC.ProPricer.Data.Transaction transaction)
        {
            var summaryField = Parent;
            // With a task count of zero the value buffer is not searched, so only the text check
            // below can block the delete.
            if (summaryField.Parent.Tasks.CoreCount > 0)
            {
                // Find yields a nullable result, and HasValue means some entry's StandardValue is
                // this very object; the exception message then carries this value's text.
                if (summaryField.ValueBuffer.Find(item => item.Value.StandardValue == this).HasValue)
                {
                    throw new VALNOTEC.ProPricer.General.ProPricerException(VALNOTEC.ProPricer.General.ExceptionMessage.Format(CORE.BOExceptionMessage.SummaryFieldStandardValue_Used, dataBuffer.Value));
                }
            }

            // This check runs whether or not tasks exist: a value still used by summary field
            // texts also blocks deletion.
            if (ProposalEntityManager.SummaryFieldTextInfo.IsUsed(this))
            {
                throw new VALNOTEC.ProPricer.General.ProPricerException(VALNOTEC.ProPricer.General.ExceptionMessage.Format(CORE.BOExceptionMessage.SummaryFieldStandardValue_UsedTexts, dataBuffer.Value));
            }

            // The definition hears about the delete only after both checks pass, and within the
            // same transaction; the base delete runs last.
            summaryField.OnValueDeleting(this, transaction);
            base.OnDelete(transaction);
        }

        internal override void ApplyExternalDelete()
        {
            var summaryField = Parent;
            var sectionBInfo = summaryField.Parent.sectionBInfo;

            // The element list is updated only when sectionBInfo is set and bound to this exact
            // summary field; a null elements list is skipped by the null-conditional call, and the
            // base handling runs in every case.
            if ((sectionBInfo != null) && (sectionBInfo.SummaryField == summaryField))
            {
                sectionBInfo.elements?.OnExternalDelete(this);
            }

            base.ApplyExternalDelete();
        }
    }
}
