/*
 * Link row giving one resource alias a chosen value of a local resource custom field, holding the
 * alias, field and value ids together with their three navigation objects.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    public class AliasLocalResourceCustomFieldInfoData
    {
        public Guid ResourceAliasId { get; set; }
        public Guid LocalResourceCustomFieldId { get; set; }
        public Guid LocalResourceCustomFieldValueId { get; set; }
        public ResourceAliasData ResourceAlias { get; set; }
        public LocalResourceCustomFieldData LocalResourceCustomField { get; set; }
        public LocalResourceCustomFieldValueData LocalResourceCustomFieldValue { get; set; }
    }
}
