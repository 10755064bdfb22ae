/*
 * Link row recording which value a resource alias takes for one resource field; each of the three
 * Guids pairs with the navigation property of the same stem.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    public class AliasResourceFieldInfoData
    {
        public Guid ResourceAliasId { get; set; }
        public Guid ResourceFieldId { get; set; }
        public Guid ResourceFieldValueId { get; set; }
        public ResourceAliasData ResourceAlias { get; set; }
        public ResourceFieldData ResourceField { get; set; }
        public ResourceFieldValueData ResourceFieldValue { get; set; }
    }
}
