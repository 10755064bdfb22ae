using VALNOTEC.ProPricer.Data;
using System.Diagnostics;

namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>Defines the client-side representation of a material.</summary>
    /// <seealso cref="IMaterialCollection{TObject}"/>
    /// <seealso cref="Material"/>
    /// <seealso cref="MaterialCollection"/>
    public interface IMaterial : IMaterialLibraryComponent, IBaseMaterial, IBusinessObject, ICurrencyProvider, ICustomFieldContainer, IStandardObject, IEditableNameProvider, IEditableDescriptionProvider, IIdProvider {
        /// <summary>Defines the parent material library that contains this material.</summary>
        /// <remarks>This property must be the parent material library that contains this component.</remarks>
        new MaterialLibrary Parent { get; }

        /// <summary>The parent collection of this material.</summary>
        new IMaterialCollection<IMaterial> ParentCollection { get; }

        /// <summary>Defines the name of this material.</summary>
        new string Name { get; set; }

        /// <summary>Defines the description of this material.</summary>
        new string Description { get; set; }

        /// <summary>Defines the value indicating whether this material is to be made/purchased, or is a pass-through.</summary>
        MakeBuy MakeBuy { get; set; }

        /// <summary>Defines the unit cost of this material if the indicator <see cref="MakeBuy"/> has a value of <see cref="MakeBuy.Make"/> (make); it is the buy per unit cost if the value of <see cref="MakeBuy"/> has a value of <see cref="MakeBuy.Buy"/>.</summary>
        double UnitCost { get; set; }

        /// <summary>Defines the source of the associated cost information.</summary>
        string CostSource { get; set; }

        /// <summary>Defines the comments for the cost information of this material.</summary>
        string Comments { get; set; }

        /// <summary>Defines the inventory quantity for this material.</summary>
        double InventoryQty { get; set; }

        /// <summary>Defines the manufacturing yield factor for this material.</summary>
        double MfgYieldFactor { get; set; }

        /// <summary>Defines the destructive evaluation quantity for this material.</summary>
        double DestructiveEvalQty { get; set; }

        /// <summary>Defines the resource for this material.</summary>
        Resource Resource { get; set; }

        /// <summary>Defines the list of all resource fields for this material, which become the resource fields of the assigned resource if there is one.</summary>
        Material.ResourceFieldCollection ResourceFields { get; }

        /// <summary>Defines the escalation rate for this material.</summary>
        EscalationRateTableElement EscalationRate { get; set; }

        /// <summary>Defines the collection of costs associated with this material.</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        MaterialAssociatedCostCollection AssociatedCosts { get; }

        /// <summary>Defines the collection of cost source items for this material.</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        MaterialCostSourceCollection CostSources { get; }
    }
}
