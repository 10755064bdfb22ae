using VALNOTEC.ProPricer.Data;
using System.Collections.Generic;

namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>Defines the client-side representation of a collection of <see cref="Material"/> objects.</summary>
    /// <seealso cref="IMaterial"/>
    /// <seealso cref="Material"/>
    /// <seealso cref="MaterialCollection"/>
    /// <seealso cref="MaterialType"/>
    public interface IMaterialCollection<out TObject> : IMaterialLibraryComponent, IBusinessObjectCollection<TObject> where TObject : class, IMaterial {
        /// <summary>Defines the parent library that contains this material.</summary>
        new MaterialLibrary Parent { get; }

        /// <summary>Defines the material type of this material collection.</summary>
        MaterialType Type { get; }

        /// <summary>Retrieves the material with the given unique name.</summary>
        /// <param name="name">The name of the material to find.</param>
        /// <returns>The material with the specified name found, if any; null otherwise.</returns>
        /// <remarks>This method uses the current filter in the collection.</remarks>
        TObject Find(string name);

        /// <summary>Returns a list of <see cref="IMaterial"/> that match the given name pattern.</summary>
        /// <param name="namePattern">The search pattern for the material name.</param>
        /// <returns>An array of <see cref="IMaterial"/> with the matching elements.</returns>
        /// <remarks>The search is CI (case insensitive).</remarks>
        IReadOnlyList<TObject> ResolveMatching(string namePattern, bool unrestricted = false);
    }
}
