using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>Provides access to an editable burden pool.</summary>
    /// <seealso cref="IBurdenPoolProvider"/>
    public interface IEditableBurdenPoolProvider : IBurdenPoolProvider {
        /// <summary>Defines the backing burden pool for the corresponding object.</summary>
        new BurdenPool BurdenPool { get; set; }
    }
}
