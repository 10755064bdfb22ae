/*
 * Connects project items to their project for the generic business entity manager by getting and
 * setting the project's items field. Unlike the cost element, resource and summary field managers,
 * it keeps the base unload behaviour and does not override IsOrderUpdateService.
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
    /// Manages the items of a project. It keeps them in the project's items collection.
    /// </summary>
    internal sealed class ProjectItemManager : BusinessEntity<Project, ProjectItemCollection, ProjectItem, ProjectItemData, ProjectItemDataBuffer, BOEditContext<ProjectItemDataBuffer>>.BMManager
    {
        protected override ProjectItemCollection GetCollectionValue(Project parent)
        {
            // Returned as stored; a null field is passed back unchanged.
            return parent.items;
        }

        protected override void SetCollectionValue(Project parent, ProjectItemCollection value)
        {
            parent.items = value;
        }
    }
}
