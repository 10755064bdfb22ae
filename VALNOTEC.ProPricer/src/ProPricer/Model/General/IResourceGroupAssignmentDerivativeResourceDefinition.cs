using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>Defines the interface for client-side proxy for an underlying <see cref="ResourceGroupResourceDefinition"/>.</summary>
    /// <seealso cref="ResourceGroupResourceDefinition"/>
    /// <seealso cref="IResourceGroupAssignmentDerivativeResourceDefinitionCollection{TObject}"/>
    public interface IResourceGroupAssignmentDerivativeResourceDefinition : IBusinessObject, IRateTypeProvider, ICurrencyProvider {
        /// <summary>Retrieves the parent collection of this object instance.</summary>
        new IResourceGroupAssignmentDerivativeResourceDefinitionCollection<IResourceGroupAssignmentDerivativeResourceDefinition> ParentCollection { get; }

        /// <summary>Retrieves the underlying parent resource group definition.</summary>
        IResourceGroupAssignmentDefinition Parent { get; }

        /// <summary>Defines the target resource for this resource group resource definition.</summary>
        Resource Resource { get; set; }

        /// <summary>Defines the target burden for this resource group resource definition.</summary>
        BurdenPool BurdenPool { get; set; }

        /// <summary>Retrieves the actual burden pool that will be used to fill this resource group definition.</summary>
        /// <remarks>This property may return an object n ot referenced within this collection instance.</remarks>
        BurdenPool ActualBurdenPool { get; }

        /// <summary>Defines the target fee for this resource group resource definition.</summary>
        double? Fee { get; set; }

        /// <summary>Defines the target rate band for this resource group resource definition.</summary>
        RateBand RateBand { get; set; }

        /// <summary>Retrieves the actual rate band that will be used to fill this resource group definition.</summary>
        /// <remarks>This property may return an object n ot referenced within this collection instance.</remarks>
        RateBand ActualRateBand { get; }

        /// <summary>Defines the target accounting calendar for this resource group resource definition.</summary>
        AccountingCalendar Calendar { get; set; }

        /// <summary>Retrieves the actual accounting calendar that will be used to fill this resource group definition.</summary>
        /// <remarks>This property may return an object n ot referenced within this collection instance.</remarks>
        AccountingCalendar ActualCalendar { get; }

        /// <summary>Defines the resource fields of the resource, which becomes their default values.</summary>
        IResourceFieldsRule ResourceFields { get; }

        /// <summary>Defines a set of resource fields that defines the default resource assignment fields.</summary>
        IResourceFieldsRule ResourceAssignmentFields { get; }

        /// <summary>
        /// The factor used when no specific factor is set. The nearby members that begin with
        /// "Actual" return the value that is really applied once defaults are taken into account.
        /// That resolved value may be an object that this collection does not hold, so never assume
        /// it is one of the collection's own elements.
        /// </summary>
        double DefaultFactor { get; set; }

        /// <summary>Defines the target calculation factor for this resource group resource definition.</summary>
        Factor Factor { get; set; }

        /// <summary>Retrieves the actual factor that will be used to fill this resource group definition.</summary>
        /// <remarks>This property may return an object n ot referenced within this collection instance.</remarks>
        Factor ActualFactor { get; }
    }
}
