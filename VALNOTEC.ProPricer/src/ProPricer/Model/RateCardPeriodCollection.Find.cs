using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model
{
    public sealed partial class RateCardPeriodCollection
    {
        /// <summary>
        /// The period of the line for the time frame, or null.
        /// </summary>
        public RateCardPeriod Find(TimeFrame period)
        {
            using (var scope = this.OpenAccessibleScope())
            {
                // Edits can move a period to another time frame, so the index is refreshed first.
                if (IsEditing())
                    EditManager.UpdateIndexes(this);

                foreach (RateCardPeriod item in this.identityIndex.FindAll(period))
                    return item;
            }
            return null;
        }
    }
}
