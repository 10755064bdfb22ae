using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>Defines the client-side representation of a <see cref="MaterialCostSource"/> collection, which represents a specific cost collection of a defined <see cref="Material"/>.</summary>
    /// <seealso cref="IMaterialCostSourceCollection{TObject}"/>
    /// <seealso cref="IMaterialCostSource"/>
    /// <seealso cref="MaterialCostSource"/>
    /// <seealso cref="MaterialCostSourceCollection"/>
    public interface IMaterialCostSourceComponent : IMaterialLibraryComponent {
        /// <summary>Defines the material cost source element type for the current component.</summary>
        MaterialCostSourceType Type { get; }

        /// <summary>Defines the parent <see cref="IMaterial"/> element to which this cost source element belongs.</summary>
        IMaterial Parent { get; }
    }
}
