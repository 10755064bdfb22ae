/*
 * Presents a material library's parts and assemblies as a single collection of materials, with
 * parts ahead of assemblies in counting, lookup and enumeration. Initialize must be called with
 * the owning library and manager before anything else, because the child libraries are resolved
 * through that manager. Opening first opens both child libraries, then loads the collection
 * through the manager if it is persistent and not yet loaded, and closes whatever it had opened if
 * any step fails. A separate reference count controls cost sources: the first open pins the
 * collection and loads them through the manager, and the last close unpins it.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using TextUtils = VALNOTEC.Core.TextUtils;

using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Core.Managers;
using Workspace = VALNOTEC.ProPricer.Model.Workspace;
using EntityManager = VALNOTEC.ProPricer.Model.Core.Managers.MaterialManager;

namespace VALNOTEC.ProPricer.Model
{
    /// <summary>
    /// Contains the <see cref="Material"/> components for a <see cref="MaterialLibrary"/>.
    /// </summary>
    public sealed class MaterialCollection
        : CoreCollection<IMaterial>,
          IMaterialLibraryComponent
    {
        #region General

        private MaterialLibrary parent;
        private EntityManager manager;
        private MaterialCollection() { }
        /// <summary>
        /// Parent and manager are stored before the initialization hooks run. A collection that is
        /// not persistent has nothing to fetch, so it is flagged as loaded here, and OnOpen will
        /// then skip the manager load.
        /// </summary>
        internal void Initialize(MaterialLibrary parent, EntityManager manager)
        {
            this.parent = parent;
            this.manager = manager;
            OnPreInitialize();
            BeginInitialize();
            if (!IsPersistent())
                SetStateFlags(StateFlags.Loaded, true);
            EndInitialize();
        }
        #endregion

        #region General Prop Feld

        internal EntityManager Manager { get { return manager; } }

        /// <summary>
        /// Nothing in this class sets these flags except UnloadCostSources, which clears
        /// CostSourcesLoaded. OpenCostSources skips loading when either flag is true, and
        /// MaterialLibrary answers escalation queries from memory only when CostSourcesLoaded is
        /// true.
        /// </summary>
        internal bool CostSourcesLoaded;
        internal bool CostSourcesLoading;
        /// <summary>
        /// Number of OpenCostSources calls not yet matched by CloseCostSources. The collection
        /// stays pinned while this is nonzero.
        /// </summary>
        private int costSourceOpenCount;

        #endregion


        #region Singleton Prop Impl

        public MaterialLibrary Parent
        {
            get { return parent; }
        }

        #endregion


        #region MaterialLibraryComponent Prop Impl

        public MaterialLibrary ParentMaterialLibrary
        {
            get { return parent; }
        }

        #endregion


        #region Parent Prop Impl

        protected override CoreObject GetParentObject()
        {
            return parent;
        }

        #endregion


        #region OfType Method

        /// <summary>
        /// Maps Part to the parts library and Assembly to the assemblies library. Any other enum
        /// value throws ArgumentOutOfRangeException.
        /// </summary>
        public IMaterialCollection<IMaterial> OfType(MaterialType type)
        {
            switch (type)
            {
                case MaterialType.Part: return Parts;
                case MaterialType.Assembly: return Assemblies;

                default: throw new ArgumentOutOfRangeException("type");
            }
        }
        #endregion

        #region Private Prop Feld

        internal PartLibrary parts;
        internal AssemblyLibrary assemblies;
        #endregion


        #region BOComponent Overrides

        /// <summary>
        /// Editing is added only when the caller asks for it. In that case it is reported if either
        /// child library is editing, even when the base flags do not include it. The null checks
        /// cover child fields that have not been assigned.
        /// </summary>
        internal override StateFlags GetStateFlags(StateFlags flags)
        {
            StateFlags value = base.GetStateFlags(flags);
            if ((flags & StateFlags.Editing) != 0)
            {
                if ((parts != null && parts.IsEditing())
                    || (assemblies != null && assemblies.IsEditing()))
                {
                    value |= StateFlags.Editing;
                }
            }
            return value;
        }

        #endregion


        #region CoreCollection CoreContainer Overrides

        protected override bool SupportsPartialContent()
        {
            return true;
        }

        /// <summary>
        /// index counts how many child libraries opened successfully, so the catch block closes
        /// only those, in reverse order. For example, if assemblies.CoreOpen throws, index is 1 and
        /// only parts is closed. The Loading flag is cleared in finally even when LoadCollection
        /// throws. Loaded is set for non-persistent collections as well, without a load.
        /// </summary>
        protected override void OnOpen()
        {
            PartLibrary parts = this.Parts;
            AssemblyLibrary assemblies = this.Assemblies;
            int index = 0;
            try
            {
                parts.CoreOpen();
                index++;
                assemblies.CoreOpen();
                index++;
                if (!IsLoaded())
                {
                    if (IsPersistent())
                    {
                        SetStateFlags(StateFlags.Loading, true);
                        try
                        {
                            Manager.LoadCollection(this);
                        }
                        finally
                        {
                            SetStateFlags(StateFlags.Loading, false);
                        }
                    }
                    SetStateFlags(StateFlags.Loaded, true);
                }
            }
            catch
            {
                if (index > 1)
                    assemblies.CoreClose();
                if (index > 0)
                    parts.CoreClose();
                throw;
            }
        }

        /// <summary>
        /// Closes the child libraries that OnOpen opened. It uses the fields rather than the
        /// manager-resolved properties.
        /// </summary>
        protected override void OnClose()
        {
            parts.CoreClose();
            assemblies.CoreClose();
        }

        /// <summary>
        /// Clearing CostSourcesLoaded makes the next OpenCostSources reload cost sources. Clearing
        /// Loaded makes the next OnOpen reload through the manager.
        /// </summary>
        internal override void UnloadContent()
        {
            UnloadCostSources();
            CoreComponent.UnloadChildContent(assemblies);
            CoreComponent.UnloadChildContent(parts);
            SetStateFlags(StateFlags.Loaded, false);
        }

        internal override void DeleteContent(IUndoContext undoContext)
        {
            CoreComponent.DeleteChildContent(parts, undoContext);
            CoreComponent.DeleteChildContent(assemblies, undoContext);
        }

        protected override void OnDispose()
        {
            CoreComponent.Dispose((ICoreComponent)parts);
            CoreComponent.Dispose((ICoreComponent)assemblies);
            base.OnDispose();
        }

        #endregion


        #region Collection Impl

        /// <summary>
        /// The count is the sum of both child libraries. For example, 3 parts and 2 assemblies give
        /// 5.
        /// </summary>
        internal override int CoreCount
        {
            get { return Parts.Count + Assemblies.Count; }
        }
        /// <summary>
        /// Null, empty or whitespace names return null before any synchronization scope is opened.
        /// </summary>
        public IMaterial Find(string name)
        {
            if (TextUtils.IsNullOrWhiteSpace(name))
                return null;

            using (Workspace.SynchronizationScope scope = this.OpenSynchronizationScope())
            {
                return FindLoaded(name);
            }
        }
        /// <summary>
        /// Parts are searched first, so a part shadows an assembly with the same name. Assemblies
        /// are searched only when no part matches.
        /// </summary>
        private IMaterial FindLoaded(string name)
        {
            IMaterial range = this.Parts.AsMaterial().Find(name);
            return (range != null) ? range : ((IMaterialCollection<IMaterial>)this.Assemblies).Find(name);
        }
        /// <summary>
        /// Parts are yielded before assemblies through a lazy concatenation, and both flags are
        /// passed unchanged to each child library.
        /// </summary>
        public override IEnumerable<IMaterial> Items(
            bool unrestricted = false,
            bool includeHidden = false)
        {
            return ((ICoreCollection<IMaterial>)this.Parts.AsMaterial()).Items(unrestricted, includeHidden)
                .Concat(this.Assemblies.Items(unrestricted, includeHidden));
        }

        #endregion


        #region Other Methods

        internal IMaterial Resolve(EntityId id)
        {
            return manager.Resolve(id);
        }

        public bool CostSourcesOpened()
        {
            return costSourceOpenCount != 0;
        }

        /// <summary>
        /// Access and the parent's ability to load content are checked before the count changes.
        /// Only the first open (count going from 0 to 1) pins the collection and, unless cost
        /// sources are already loaded or loading, loads them. If that load throws, the count and
        /// pin are rolled back so a later call retries. Nested calls only increment the count: two
        /// opens give 2, and one close leaves the collection pinned at 1.
        /// </summary>
        public void OpenCostSources()
        {
            using (Workspace.SynchronizationScope scope = this.OpenSynchronizationScope())
            {
                EnsureIsAccessible();
                EnsureStateCondition(Parent.CanLoadContent());

                if (++costSourceOpenCount == 1)
                {
                    Pin();
                    if (!CostSourcesLoaded && !CostSourcesLoading)
                    {
                        try
                        {
                            Manager.CostSource.LoadItems(this);
                        }
                        catch
                        {
                            costSourceOpenCount--;
                            Unpin();
                            throw;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Requires at least one outstanding open. The collection is unpinned only when the count
        /// returns to zero, and cost sources stay loaded after that.
        /// </summary>
        public void CloseCostSources()
        {
            using (Workspace.SynchronizationScope scope = this.OpenSynchronizationScope())
            {
                EnsureStateCondition(CostSourcesOpened());
                if (--costSourceOpenCount == 0)
                    Unpin();
            }
        }

        private void UnloadCostSources()
        {
            CostSourcesLoaded = false;
        }

        #endregion


        #region Children


        /// <summary>
        /// Resolved through the manager on every access rather than read from the parts field.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public PartLibrary Parts
        {
            get { return Manager.Part.ResolveCollection(this.Parent); }
        }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public AssemblyLibrary Assemblies
        {
            get { return Manager.Assembly.ResolveCollection(this.Parent); }
        }
        #endregion
    }
}
