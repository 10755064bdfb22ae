/*
 * Connects summary fields to their project for the generic business entity manager by reading and
 * replacing the project's summaryFields field. It overrides unload so that a project's summary
 * fields are disposed. Unlike the cost element and resource managers, it does not override
 * IsOrderUpdateService.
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
    /// Manages the summary fields of a project. It stores them in the project's summaryFields
    /// collection.
    /// </summary>
    internal sealed class ProjectSummaryFieldManager : BusinessEntity<Project, ProjectSummaryFieldCollection, ProjectSummaryField, ProjectSummaryFieldData, ProjectSummaryFieldDataBuffer, BOEditContext<ProjectSummaryFieldDataBuffer>>.BMManager
    {
        /// <summary>
        /// Private, so other classes cannot create this manager with new; ProjectManager reaches it
        /// through GetSubManager.
        /// </summary>
        private ProjectSummaryFieldManager()
        {
        }

        protected override ProjectSummaryFieldCollection GetCollectionValue(Project parent)
        {
            return parent.summaryFields;
        }

        protected override void SetCollectionValue(Project parent, ProjectSummaryFieldCollection value)
        {
            parent.summaryFields = value;
        }

        /// <summary>
        /// Unloading a project's content disposes its summary fields.
        /// </summary>
        protected override void UnloadContent(Project parent)
        {
            // The project itself, not its collection, is passed to DisposeContent.
            DisposeContent(parent);
        }
    }
}
