using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>Represents display version of a table that supports being designated 'current' within its local scope.</summary>
    /// <remarks>This is mostly intended for rate table elements, that need to match the timeframe of their rate table.</remarks>
    /// <seealso cref="ICurrentTableContainer"/>
    public interface ICurrentTable : IBusinessObject, ICoreEditableObject, ICoreObject, ICoreComponent, ITrackableComponent, ISecureComponent, IBOComponent, INameProvider, IDescriptionProvider {
        /// <summary>Defines the container for this element, if any.</summary>
        ICurrentTableContainer Container { get; }

        /// <summary>True if this element is current, false otherwise.</summary>
        bool IsCurrent { get; set; }
    }
}
