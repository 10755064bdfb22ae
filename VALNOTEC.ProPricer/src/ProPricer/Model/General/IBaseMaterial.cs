/*
 * Read-only material contract combining business object, currency and custom field roles.
 * HasUnitCost sits beside a non-nullable UnitCost, so UnitCost alone cannot show that no cost
 * exists. It also exposes the product, type, make-or-buy value, cost source text, resource and
 * field collections.
 */
using System;

using VALNOTEC.ProPricer.Data;
namespace VALNOTEC.ProPricer.Model.General
{
    public interface IBaseMaterial: IBusinessObject, ICurrencyProvider, ICustomFieldContainer
    {
        Product Product { get; }

        MaterialType Type { get; }
        String Name { get; }
        String Description { get; }

        MakeBuy MakeBuy { get; }

        Boolean HasUnitCost { get; }
        Double UnitCost { get; }

        String CostSource { get; }

        IBaseResource Resource { get; }
        IResourceFieldCollection ResourceFields { get; }
        CustomFieldCollection CustomFields { get; }
    }
}
