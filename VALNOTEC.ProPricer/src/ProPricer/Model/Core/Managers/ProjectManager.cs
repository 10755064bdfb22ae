/*
 * Connects a workspace's projects to the generic business entity manager and exposes four
 * project-level sub-managers through lazily filled fields. Of these, CostElement and Resource
 * report IsOrderUpdateService as true. CostElement, Resource and SummaryField dispose their
 * content when a project unloads, while Item keeps the base behaviour.
 */
using System.Diagnostics ;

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
    /// Manages the projects of a workspace. It also gives access to sub-managers for each project's
    /// cost elements, items, resources and summary fields.
    /// </summary>
    internal sealed class ProjectManager : BusinessEntity<Workspace, ProjectCollection, Project, ProjectData, ProjectDataBuffer, BOEditContext<ProjectDataBuffer>>.BMManager
    {
        /// <summary>
        /// Private, so other classes cannot create this manager with new.
        /// </summary>
        private ProjectManager()
        {
        }

        protected override ProjectCollection GetCollectionValue(Workspace parent)
        {
            return parent.projects;
        }

        protected override void SetCollectionValue(Workspace parent, ProjectCollection value)
        {
            parent.projects = value;
        }

        /// <summary>
        /// Each sub-manager is created on first access through GetSubManager and cached in its
        /// field.
        /// </summary>
        private ProjectCostElementManager costElementManager;
        /// <summary>
        /// Hiding the property keeps a debugger window from running the getter, which would create
        /// the sub-manager through GetSubManager as a side effect.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ProjectCostElementManager CostElement
        {
            // Passing the field by ref lets GetSubManager fill it in place. The three properties
            // below follow the same pattern, each with its own field.
            get { return GetSubManager(ref costElementManager); }
        }

        private ProjectItemManager itemManager;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ProjectItemManager Item
        {
            get { return GetSubManager(ref itemManager); }
        }

        private ProjectResourceManager resourceManager;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ProjectResourceManager Resource
        {
            get { return GetSubManager(ref resourceManager); }
        }

        private ProjectSummaryFieldManager summaryFieldManager;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ProjectSummaryFieldManager SummaryField
        {
            get { return GetSubManager(ref summaryFieldManager); }
        }
    }
}
