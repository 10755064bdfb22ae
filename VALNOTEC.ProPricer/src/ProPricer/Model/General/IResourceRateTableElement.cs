using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>Represents an element of a rate table that allows group information.</summary>
    /// <seealso cref="ResourceRateTableElement"/>
    public interface IResourceRateTableElement : IIdProvider, IRateContainer, IBusinessObject, IRateTypeProvider, IRateCurrencyProvider, IRateInfoProvider, IRateProvider, IBTLPositionProvider, IEditableBurdenPoolProvider, IEffectiveDateProvider, IResourceClassProvider, IResourceFieldDefaultValueProvider, IResourceInfoValue {
        /// <summary>Defines the parent rate table of this object instance.</summary>
        new IResourceRateTable Parent { get; }
        
        /// <summary>Defines the parent collection for this object.</summary>
        new IResourceRateTableElementCollection<IResourceRateTableElement> ParentCollection { get; }

        /// <summary>Defines the resource assigned to this element.</summary>
        /// <seealso cref="Resource"/>
        Resource Resource { get; set; }

        /// <summary>Defines the collection of resource fields for this element</summary>
        /// <seealso cref="ResourceField"/>
        /// <seealso cref="ResourceFieldCollection"/>
        new IResourceFieldCollection<IResourceRateTableElement> DefaultResourceFields { get; }

        /// <summary>Defines the accounting calendar of this rate table element, if any.</summary>
        AccountingCalendar Calendar { get; }
    }
}
