using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>Represents a an editable provider of the position of an object relative of a burden-and-labor pool.</summary>
    /// <seealso cref="BurdenAndLabor"/>
    /// <seealso cref="EntityId"/>
    public interface IEditableBTLPositionProvider : IBTLPositionProvider {
        /// <summary>Defines the relative position of this item within all items; i.e. the burden-to-labor position of this item.</summary>
        new short BTLPosition { get; set; }
    }
}
