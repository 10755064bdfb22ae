/*
 * Public support queries: each opens the owner's accessible scope and returns the matching private
 * check. Callers can use them to learn whether SetValue would accept a period or burden position;
 * a period in the wrong timescale unit still throws.
 */
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model
{
    public partial class ResourceAssignment
    {
        #region CostActualCollection

        public partial struct CostActualCollection
        {
            public bool Supports(TimeFrame period)
            {
                using (var scope = owner.OpenAccessibleScope())
                    return SupportsCore(period);
            }

            public bool SupportsBurden()
            {
                using (var scope = owner.OpenAccessibleScope())
                    return SupportsBurdenCore();
            }

            public bool SupportsBurden(int position)
            {
                using (var scope = owner.OpenAccessibleScope())
                    return SupportsBurdenCore(position);
            }
        }

        #endregion
    }
}
