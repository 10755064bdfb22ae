/*
 * Connects autogroups to their proposal for the generic resource group assignment manager. The two
 * overrides read and replace the proposal's autogroups field. All other behaviour, including the
 * derivative resource collection types named in the base, comes from that base.
 */
using VALNOTEC.Core ;
using VALNOTEC.ProPricer ;
using VALNOTEC.ProPricer.Model ;
using VALNOTEC.ProPricer.Model.Core ;
using VALNOTEC.ProPricer.Model.Core.EntityModels ;
using VALNOTEC.ProPricer.Model.Core.DataBuffers ;
using VALNOTEC.ProPricer.Model.Core.EditContexts ;
using VALNOTEC.ProPricer.Data ;
using VALNOTEC.ProPricer.Data.Core ;
using VALNOTEC.ProPricer.Data.Core.DTO ;
using static VALNOTEC.ProPricer.Data.Core.ServerCommand ;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
    /// <summary>
    /// Manages the autogroups of a proposal. These are resource group assignment definitions with
    /// their derivative resources, stored in the proposal's autogroups collection.
    /// </summary>
    internal sealed class AutogroupManager : ResourceGroupAssignmentDefinition<Proposal, AutogroupCollection, Autogroup, AutogroupData, AutogroupDataBuffer, ResourceGroupAssignmentDefinitionEditContext<AutogroupDataBuffer>, AutogroupDerivativeResourceCollection, AutogroupDerivativeResource>.BMManager
    {
        /// <summary>
        /// Private, so no other class can create this manager with new.
        /// </summary>
        private AutogroupManager()
        {
        }

        protected override AutogroupCollection GetCollectionValue(Proposal parent)
        {
            // Returns the field as stored, with no lazy creation here, so a null field is returned
            // as null.
            return parent.autogroups;
        }

        protected override void SetCollectionValue(Proposal parent, AutogroupCollection value)
        {
            parent.autogroups = value;
        }
    }
}
