/*
 * Defines a resource custom field that belongs to one proposal, with its own list of values and
 * the link rows through which aliases, travels and travel expenses pick one of those values.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    public class LocalResourceCustomFieldData
    {
        public Guid Id { get; set; }
        public Guid ProposalDataId { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// SortOrder and Position are bytes, so each one holds only 0 to 255.
        /// </summary>
        public byte SortOrder { get; set; }
        public byte Position { get; set; }
        public ICollection<LocalResourceCustomFieldValueData> Values { get; set; }
        public ICollection<AliasLocalResourceCustomFieldInfoData> AliasInfos { get; set; }
        public ICollection<TravelLocalResourceCustomFieldInfoData> TravelInfos { get; set; }
        public ICollection<TravelExpenseLocalResourceCustomFieldInfoData> TravelExpenseInfos { get; set; }
        public ProposalData ProposalData { get; set; }
    }
}
