/*
 * Holds one named value of a local resource custom field. Its three link-row collections list the
 * aliases, travels and travel expenses that select this value, matching the same three collections
 * on the field itself.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    public class LocalResourceCustomFieldValueData
    {
        public Guid Id { get; set; }
        public Guid LocalResourceCustomFieldId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public LocalResourceCustomFieldData LocalResourceCustomField { get; set; }
        public ICollection<AliasLocalResourceCustomFieldInfoData> AliasInfos { get; set; }
        public ICollection<TravelLocalResourceCustomFieldInfoData> TravelInfos { get; set; }
        public ICollection<TravelExpenseLocalResourceCustomFieldInfoData> TravelExpenseInfos { get; set; }
    }
}
