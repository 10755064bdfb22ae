using VALNOTEC.Core;

namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>Defines the interface for collection of material assignment objects.</summary>
    /// <seealso cref="MaterialAssignment"/>
    /// <seealso cref="MaterialAssignmentCollection"/>
    public interface IMaterialAssignmentCollection : ICoreCollection<MaterialAssignment> {
        /// <summary>Creates a new instance of <see cref="MaterialAssignment"/> that is added to this collection.</summary>
        /// <returns>The newly created instance of <see cref="MaterialAssignment"/>.</returns>
        MaterialAssignment AddNew(IEditClient client);
    }
}
