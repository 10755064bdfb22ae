using VALNOTEC.ProPricer.Data;
using System.Collections.Generic;

namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>Represents an association of base resources and their corresponding derived group element; the association exists in a multi-base derived resource rate table.</summary>
    public interface IMultiBaseResourceRateTableElementAssociation : IDerivedResourceRateTableElement {
        /// <summary>Retrieves all base resources used by the current derived group element.</summary>
        IEnumerable<Resource> GetBaseResources();
    }
}
