/*
 * Binds a project's cost elements to the generic business-entity manager. The collection is read
 * from and written to the project's costElements field. The manager reports itself as an
 * order-update service, and unloading a project's cost elements disposes them.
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
    internal sealed class ProjectCostElementManager : BusinessEntity<Project, ProjectCostElementCollection, ProjectCostElement, ProjectCostElementData, ProjectCostElementDataBuffer, BOEditContext<ProjectCostElementDataBuffer>>.BMManager
    {
        private ProjectCostElementManager()
        {
        }

        /// <summary>
        /// Overrides the base flag to true for every instance, so any base behaviour keyed on order
        /// updates applies to cost elements.
        /// </summary>
        internal override bool IsOrderUpdateService
        {
            get
            {
                return true;
            }
        }

        protected override ProjectCostElementCollection GetCollectionValue(Project parent)
        {
            return parent.costElements;
        }

        protected override void SetCollectionValue(Project parent, ProjectCostElementCollection value)
        {
            parent.costElements = value;
        }

        /// <summary>
        /// Unloading a project's cost elements is handed entirely to DisposeContent for that
        /// project.
        /// </summary>
        protected override void UnloadContent(Project parent)
        {
            DisposeContent(parent);
        }
    }
}
