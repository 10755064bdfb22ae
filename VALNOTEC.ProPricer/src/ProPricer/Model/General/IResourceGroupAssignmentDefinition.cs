using VALNOTEC.ProPricer.Data;
using System;

namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>
    /// Describes how a resource group is applied. It sets the base amount through the base level,
    /// the factor and the filters, and it lists the derivative resources produced from that base.
    /// </summary>
    public interface IResourceGroupAssignmentDefinition : IBusinessObject, INameProvider {
        /// <summary>Retrieves the parent collection of this object instance.</summary>
        new IResourceGroupAssignmentDefinitionCollection<IResourceGroupAssignmentDefinition> ParentCollection { get; }

        /// <summary>Defines the target resource group for this definition.</summary>
        ResourceGroup ResourceGroup { get; set; }

        /// <summary>Defines the base type level amount.</summary>
        String BaseLevel { get; set; }

        /// <summary>Retrieves the associated base level with the value of <see cref="BaseLevel"/>.</summary>
        ResourceGroupBaseLevel GetBaseAmountLevel();

        /// <summary>Defines the calculation factor to apply to the base amount.</summary>
        Factor Factor { get; set; }

        /// <summary>Defines the filter period for the base amount filters for this object instance.</summary>
        TimePeriod BaseFilterPeriod { get; }

        /// <summary>Defines a collection of filter items that are used to determine whether a resource assignment is included as part of the base amount provider.</summary>
        ResourceGroupAssignmentBaseFilterItemCollection BaseFilterItems { get; }

        /// <summary>
        /// The resources that are generated from the base amount of this group definition.
        /// </summary>
        IResourceGroupAssignmentDerivativeResourceDefinitionCollection<IResourceGroupAssignmentDerivativeResourceDefinition> DerivativeResources { get; }

        /// <summary>
        /// Priority and order decide when this definition is calculated relative to the others. The
        /// collection sets the order through its own update method.
        /// </summary>
        int CalculationPriority { get; }
        int CalculationOrder { get; }

        /// <summary>
        /// Brings this definition back into line with its target resource group.
        /// </summary>
        void Reconcile();
    }
}
