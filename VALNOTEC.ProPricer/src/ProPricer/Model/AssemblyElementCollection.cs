/*
 * Holds an assembly's elements and keeps a secondary index keyed by each element's material in
 * step with the item storage. The storage hooks for creation, clearing, disposal, adding and
 * removing each call the base first and then update the index. Find uses the index to return the
 * element for a given material, or null.
 */
using System.Collections.Generic;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General;


namespace VALNOTEC.ProPricer.Model
{
    public sealed class AssemblyElementCollection: BusinessEntity<Assembly, AssemblyElementCollection, AssemblyElement, AssemblyElementData, AssemblyElementDataBuffer, BOEditContext<AssemblyElementDataBuffer>>.BMCollection,
        IMaterialLibraryComponent, ICoreComponent, ITrackableComponent, ISecureComponent 
    {
        /// <summary>
        /// Handles into this index are kept on each element through MaterialIndexController.
        /// </summary>
        internal BOKeyIndex<IMaterial, AssemblyElement> materialIndex;

        AssemblyElementCollection()
        {
        }

        public MaterialLibrary ParentMaterialLibrary
        {
            get { return this.Parent.ParentMaterialLibrary; }
        }

        protected override void CoreInitializeItemStorage(int capacity)
        {
            base.CoreInitializeItemStorage(capacity);
            // The index is created with the storage, so the later hooks always have one to update.
            this.materialIndex = new BOKeyIndex<IMaterial, AssemblyElement>(MaterialIndexController.Instance);
        }

        protected override void CoreClearItemStorage()
        {
            base.CoreClearItemStorage();
            this.materialIndex.Clear();
        }

        protected override void CoreDisposeItemStorage()
        {
            base.CoreDisposeItemStorage();
            // Disposal trims the index to zero size rather than only clearing it.
            this.materialIndex.TrimToZero();
        }

        protected override void CoreAddItem(AssemblyElement item)
        {
            base.CoreAddItem(item);
            this.materialIndex.Add(item);
        }

        protected override void CoreRemoveItem(AssemblyElement item)
        {
            base.CoreRemoveItem(item);
            this.materialIndex.Remove(item);
        }

        public AssemblyElement Find(IMaterial material)
        {
            using (this.OpenAccessibleScope())
            {
                // A null material, or one from another library, returns null without touching the
                // index.
                if (material != null && material.ParentLibrary == this.ParentLibrary)
                {
                    // While an edit is in progress, indexes are brought up to date first so the
                    // lookup reflects pending changes.
                    if (IsEditing())
                        EditManager.UpdateIndexes(this);
                    // Only the first match is returned; if several elements share a material, the
                    // others are not reported.
                    using (var i = this.materialIndex.FindAll(material).GetEnumerator())
                        while (i.MoveNext())
                            return i.Current;
                }
                return null;
            }
        }

        sealed class MaterialIndexController : IBOKeyIndexController<IMaterial, AssemblyElement>
        {
            public static readonly MaterialIndexController Instance = new MaterialIndexController();

            MaterialIndexController()
            {
            }

            public BOKeyIndex<IMaterial, AssemblyElement>.Handle GetHandle(AssemblyElement item)
            {
                return item.materialIndexHandle;
            }

            public void SetHandle(AssemblyElement item, BOKeyIndex<IMaterial, AssemblyElement>.Handle value)
            {
                item.materialIndexHandle = value;
            }

            public IMaterial GetKey(AssemblyElement item)
            {
                // An element without a data buffer is indexed under a null key.
                if (item.DataBuffer == null)
                    return null;

                return item.DataBuffer.Material;
            }


            public int GetHashCode(IMaterial key)
            {
                // Null keys hash to 0.
                return key == null ? 0 : key.GetHashCode();
            }

            public bool Equals(IMaterial x, IMaterial y)
            {
                // On interface types, == compares references, so two different objects are never
                // treated as the same material.
                return x == y;
            }
        }
    }
}
