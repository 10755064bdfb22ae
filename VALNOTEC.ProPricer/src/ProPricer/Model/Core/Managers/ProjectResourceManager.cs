/*
 * Binds a project's resources to the generic business-entity manager. The collection is kept in
 * the project's resources field and accessed only through GetCollectionValue and
 * SetCollectionValue. The manager reports itself as an order-update service, and unloading a
 * project's resources disposes them.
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
    internal sealed class ProjectResourceManager : BusinessEntity<Project, ProjectResourceCollection, ProjectResource, ProjectResourceData, ProjectResourceDataBuffer, BOEditContext<ProjectResourceDataBuffer>>.BMManager
    {
        private ProjectResourceManager()
        {
        }

        /// <summary>
        /// Always true, so any order-update behaviour of the base manager applies to project
        /// resources.
        /// </summary>
        internal override bool IsOrderUpdateService
        {
            get
            {
                return true;
            }
        }

        protected override ProjectResourceCollection GetCollectionValue(Project parent)
        {
            return parent.resources;
        }

        protected override void SetCollectionValue(Project parent, ProjectResourceCollection value)
        {
            parent.resources = value;
        }

        /// <summary>
        /// Unloading is handed entirely to DisposeContent for the given project.
        /// </summary>
        protected override void UnloadContent(Project parent)
        {
            DisposeContent(parent);
        }
    }
}
