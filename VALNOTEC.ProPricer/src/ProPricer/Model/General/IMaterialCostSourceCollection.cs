using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>Defines the client-side representation of a collection of <see cref="MaterialCostSource"/> elements.</summary>
    /// <seealso cref="IMaterialCostSource"/>
    /// <seealso cref="MaterialCostSource"/>
    /// <seealso cref="MaterialCostSourceCollection"/>
    public interface IMaterialCostSourceCollection<out TObject> : IMaterialCostSourceComponent, IBusinessEntityCollection<TObject> where TObject : class, IMaterialCostSource {
        /// <summary>Defines the parent material to which this collection of material cost source elements belongs.</summary>
        new IMaterial Parent { get; }

        /// <summary>Retrieves the <see cref="IMaterialCostSource"/> element that has the specified name and revision.</summary>
        /// <param name="name">The name of the <see cref="IMaterialCostSource"/> element to find.</param>
        /// <param name="revision">The revision of the <see cref="IMaterialCostSource"/> element to find.</param>
        /// <returns>An <see cref="IMaterialCostSource"/> element with the given name and revision.</returns>
        TObject Find(string name, string revision);
    }
}
