using System;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Data.Core;


using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.Core;

using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using BMCollection = VALNOTEC.ProPricer.Model.Core.EntityModels.ChildEntity<VALNOTEC.ProPricer.Model.General.IMaterial, VALNOTEC.ProPricer.Model.MaterialAssociatedCostCollection, VALNOTEC.ProPricer.Model.MaterialAssociatedCost, VALNOTEC.ProPricer.Data.Core.DTO.MaterialData.AssociatedCost, VALNOTEC.ProPricer.Model.Core.DataBuffers.MaterialAssociatedCostDataBuffer, VALNOTEC.ProPricer.Model.Core.BOEditContext<VALNOTEC.ProPricer.Model.Core.DataBuffers.MaterialAssociatedCostDataBuffer>>.BMCollection;
using Workspace = VALNOTEC.ProPricer.Model.Workspace;

namespace VALNOTEC.ProPricer.Model
{
    /// <summary>
    /// Holds the associated costs of a single material.
    /// </summary>
    public sealed class MaterialAssociatedCostCollection : BMCollection
    {
        private MaterialAssociatedCostCollection() { }
        /// <summary>
        /// Gets the material library that contains the parent material for the collection.
        /// </summary>
        public MaterialLibrary ParentMaterialLibrary { get { return this.Parent.Parent; } }
        /// <summary>
        /// Returns the material associated cost in the collection with the indicated name.
        /// </summary>
        /// <param name="name">Name of the material associated cost to return.</param>
        /// <returns>The material associated cost, or null if the collection does not have a material associated cost with the indicated name.</returns>
        public MaterialAssociatedCost Find(string name)
        {
            using (Workspace.SynchronizationScope scope = OpenAccessibleScope())
            {
                // Null or empty names return null; otherwise the first cost whose name matches,
                // ignoring case, is returned.
                if (!string.IsNullOrEmpty(name))
                {
                    foreach (var item in items)
                    {
                        if (name.Equals(item.Name, StringComparison.OrdinalIgnoreCase))
                            return item;
                    }
                }
                return null;

            }
        }
    }
}
