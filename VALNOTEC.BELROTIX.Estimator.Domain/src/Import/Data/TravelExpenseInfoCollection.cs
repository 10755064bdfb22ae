/*
 * Collection of travel expenses based on DataCollection, adding a name lookup: Contains reports
 * whether any item's Name equals the given string exactly, case included.
 */
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Core;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    public sealed class TravelExpenseInfoCollection : DataCollection<TravelExpenseInfo>
    {
        public TravelExpenseInfoCollection()
        {               
        }

        public bool Contains(string name) => GetItems().Any(e => e.Name == name);
    }
}
