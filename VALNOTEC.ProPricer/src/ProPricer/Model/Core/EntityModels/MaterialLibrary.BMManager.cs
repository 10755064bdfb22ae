/*
 * Generic base for a material library typed by its collection and object classes, together with
 * the per-kind manager that loads and tears down those objects. EntityType comes from the material
 * descriptor of TObject, so each closed generic type handles a single material kind. BMManager
 * hands data pulls and child-content cleanup to the library's general material manager, and it
 * rejects records whose type is not this kind. Subclasses choose which slot of the library's
 * MaterialCollection holds their collection through the two abstract accessors. The sealed
 * overrides call these accessors only once a MaterialCollection is at hand.
 */
using System;
using System.Collections.Generic;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Operations;

namespace VALNOTEC.ProPricer.Model.Core.EntityModels
{
     public abstract partial class MaterialLibrary<TCollection, TObject> : UniqueNamedEntity<MaterialLibrary, TCollection, TObject, MaterialData, MaterialDataBuffer, BOEditContext<MaterialDataBuffer>>
        where TCollection : MaterialLibrary<TCollection, TObject>.BMCollection
        where TObject : MaterialLibrary<TCollection, TObject>.BMObject
    {
        private static MaterialType EntityType
        {
            get
            {
                return MaterialEntityDescriptor<TObject>.EntityType;
            }
        }

        internal MaterialLibrary()
            : base()
        {
        }

        #region BMManager
        internal abstract class BMManager : BusinessEntity<MaterialLibrary, TCollection, TObject, MaterialData, MaterialDataBuffer, BOEditContext<MaterialDataBuffer>>.BMManager
        {
            /// <summary>
            /// Subclasses map the per-kind collection to its slot in a MaterialCollection; the
            /// sealed overrides below pass in the container taken from the library.
            /// </summary>
            protected abstract TCollection GetCollectionValue(MaterialCollection container);

            protected abstract void SetCollectionValue(MaterialCollection container, TCollection value);

            internal new Managers.MaterialLibraryManager ParentManager
            {
                get { return (Managers.MaterialLibraryManager)base.ParentManager; }
            }

            internal Managers.MaterialManager BaseManager
            {
                get { return this.ParentManager.Material; }
            }

            /// <remarks>base manager determines IsModificationService as per the DataBuffer Type</remarks>
            internal sealed override bool IsModificationService
            {
                get { return false; }
            }

            /// <summary>
            /// Each cleanup step runs the general material manager's version before the base
            /// version, for delete, dispose and unload alike.
            /// </summary>
            internal override void DeleteChildContent(TObject item, IUndoContext undoContext)
            {
                BaseManager.DeleteChildContent(item, undoContext);
                base.DeleteChildContent(item, undoContext);
            }

            internal override void DisposeChildContent(TObject item)
            {
                BaseManager.DisposeChildContent(item);
                base.DisposeChildContent(item);
            }

            internal override void UnloadChildContent(TObject item)
            {
                BaseManager.UnloadChildContent(item);
                base.UnloadChildContent(item);
            }

            protected sealed override TCollection GetCollectionValue(MaterialLibrary parent)
            {
                // Reads the field, not the Materials property, so a library whose materials
                // collection has not been created yields null.
                MaterialCollection materialCollection = parent.materials;
                return (materialCollection == null) ? null : this.GetCollectionValue(materialCollection);
            }

            protected sealed override void SetCollectionValue(MaterialLibrary parent, TCollection value)
            {
                // Clearing (value null) uses the existing field and is skipped when that field is
                // null; assigning a collection goes through the Materials property instead.
                MaterialCollection materialCollection = (value == null) ? parent.materials : parent.Materials;
                if (materialCollection != null)
                    this.SetCollectionValue(materialCollection, value);
            }

            internal sealed override void LoadCollection(TCollection target)
            {}

            internal sealed override MaterialData PullItemData(EntityId id, CoreDataFlags flags)
            {
                return BaseManager.PullItemData(id, flags);
            }

            internal sealed override DataRecord2<MaterialData> PullItemInfo(EntityId id, CoreDataFlags flags)
            {
                // The general manager serves records of any material kind, so a record whose type
                // differs from EntityType is reported as not found. Example: an assembly id passed
                // to a parts manager throws KeyNotFoundException.
                var itemInfo = BaseManager.PullItemInfo(id, flags);

                if (itemInfo.Data.Type != EntityType)
                    throw new KeyNotFoundException();

                return itemInfo;
            }
        }
        #endregion
    }
}
