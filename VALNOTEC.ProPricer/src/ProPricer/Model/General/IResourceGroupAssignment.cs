using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>Defines the interface for the client-side representation of a resource group assignment.</summary>
    /// <seealso cref="ResourceGroupAssignment"/>
    public interface IResourceGroupAssignment : ICoreObject, IParentProvider<Task>, ITaskInfoProvider, ITimescaledConstrainingPeriodProvider {
        /// <summary>Defines the parent collection that contains this resource group assignment.</summary>
        new IResourceGroupAssignmentCollection<IResourceGroupAssignment> ParentCollection { get; }

        /// <summary>
        /// Hides the inherited parent members so that both resolve to the owning task.
        /// </summary>
        new Task Parent { get; }

        /// <summary>Defines the underlying source of this resource group.</summary>
        IResourceGroupAssignmentDefinition Source { get; }

        /// <summary>Defines the base source amount period for this resource group.</summary>
        TimePeriod BasePeriod { get; }

        /// <summary>Defines a collection of all base resource assignments within this resource group.</summary>
        ResourceGroupBaseResourceAssignmentCollection BaseResourceAssignments { get; }

        /// <summary>Defines a collection of all derivative resource assignments within this resource group.</summary>
        ResourceGroupDerivativeResourceAssignmentCollection DerivativeResourceAssignments { get; }
    }
}
