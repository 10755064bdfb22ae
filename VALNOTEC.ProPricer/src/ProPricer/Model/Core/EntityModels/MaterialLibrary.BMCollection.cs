/*
 * Per-kind material collection inside a material library. It answers name searches and ties its
 * pinning, load state and change notifications to the library's materials collection, which also
 * holds the collection of the other material kind. ResolveMatching searches in memory when the
 * collection is loaded. Otherwise it asks the server, reuses objects the manager already holds and
 * loads the rest. Pinning goes through the library's Materials property, while unpinning,
 * load-state checks and change forwarding read the library's materials field directly. When that
 * field is set, the collection reports itself loaded only if the materials collection does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
     public abstract partial class MaterialLibrary<TCollection, TObject>
    {
        #region BMCollection
        /// <summary>
        /// Binds the generic collection base to material data and exposes it as
        /// IMaterialCollection&lt;TObject&gt;; the material kind comes from EntityType, which the
        /// enclosing library derives from TObject.
        /// </summary>
        public abstract class BMCollection : UniqueNamedEntity<MaterialLibrary, TCollection, TObject, MaterialData, MaterialDataBuffer, BOEditContext<MaterialDataBuffer>>.BMCollection, IMaterialCollection<TObject>
        {
            internal BMCollection()
            {}

            /// <summary>
            /// Narrows the base manager to the library's BMManager, so calls such as Manager.Find
            /// reach the per-kind manager; the cast throws if a different manager type is attached.
            /// </summary>
            internal new MaterialLibrary<TCollection, TObject>.BMManager Manager
            {
                get { return (MaterialLibrary<TCollection, TObject>.BMManager)base.Manager; }
            }

            public MaterialLibrary ParentMaterialLibrary
            {
                get { return this.Parent; }
            }

            public MaterialType Type
            {
                get { return EntityType; }
            }

            /// <summary>
            /// Resolves material records in the collection matching the specified criteria.
            /// </summary>
            /// <param name="namePattern">A search pattern to use for matching.
            /// The pattern is trimmed before matching; a null or empty pattern matches nothing.
            /// </param>
            /// <param name="unrestricted">True to override user visibility restrictions.</param>
            /// <returns>A list of all business objects matching the specified criteria.</returns>
            public IReadOnlyList<TObject> ResolveMatching(string namePattern, bool unrestricted = false)
            {
                // Null and whitespace-only patterns both become empty here and return an empty
                // array without opening a scope or contacting the server.
                namePattern = namePattern?.Trim() ?? string.Empty;
                if (namePattern == string.Empty)
                    return Array<TObject>.Empty;

                // The scope stays open across both branches until the result list is complete.
                using (this.OpenAccessibleScope())
                {
                    // A loaded collection is searched in memory with a regex built from the
                    // pattern; otherwise the trimmed pattern goes to FindLibraryMaterials together
                    // with the library id and the material kind.
                    if (this.IsLoaded())
                    {
                        if (this.items.Count == 0)
                            return Array<TObject>.Empty;

                        var result = new List<TObject>();
                        var regex = PPTextMatch.CreateRegex(namePattern);

                        foreach (var item in this.items)
                        {
                            // Unless unrestricted is set, items the current user may not see are
                            // skipped before the name is tested.
                            if (!unrestricted && !item.IsUserAccessibleInternal())
                                continue;

                            // The test runs against the name held in the item's data buffer.
                            if (regex.IsMatch(item.DataBuffer.Name))
                                result.Add(item);
                        }
                        return result;
                    }
                    else
                    {
                        var items = this.DataManager
                                        .ExecuteServerCommand(new ServerCommand.FindLibraryMaterials(this.Parent.Id, namePattern, EntityType)).Items;
                        
                        if (items.Count == 0)
                            return Array<TObject>.Empty;

                        var result = new List<TObject>(items.Count);

                        foreach (var itemInfo in items)
                        {
                            // Objects the manager already holds are reused, so the caller gets the
                            // same instance as other code; only missing ones are loaded from the
                            // returned record.
                            var existing = this.Manager.Find(itemInfo.Id);
                            var member = existing;

                            if (member == null)
                            {
                                member = LoadItem(itemInfo);
                            }

                            if (unrestricted || member.IsUserAccessibleInternal())
                            {
                                result.Add(member);
                            }
                            else if (existing == null)
                            {
                                member.Dispose();
                            }
                        }
                        return result;
                    }
                }
            }

            #region Virtual methods
            /// <summary>
            /// Pinning reads the Parent.Materials property, while the close path below reads the
            /// parent's materials field; OnPinned and OnUnpinned are sealed, so this pairing can
            /// change only through these two overrides.
            /// </summary>
            protected override CoreComponent GetOpenManager()
            {
                return this.Parent.Materials;
            }

            protected override CoreComponent GetCloseManager()
            {
                return this.Parent.materials;
            }

            protected sealed override void OnPinned()
            {
                this.GetOpenManager().Pin();
            }

            protected sealed override void OnUnpinned()
            {
                CoreComponent.SafeUnpin(this.GetCloseManager());
            }

            protected override void OnInitialize()
            {}
            #endregion

            #region Internal methods
            internal override StateFlags GetStateFlags(StateFlags flags)
            {
                // When Loaded is requested and the library's materials collection exists, the
                // Loaded bit is replaced with that collection's own Loaded bit. Example: base
                // reports Loaded but materials does not, so the result has Loaded cleared. If
                // materials is null, the base answer stands.
                StateFlags flags_n = base.GetStateFlags(flags);

                if ((flags & StateFlags.Loaded) != 0)
                {
                    var materialCollection = this.Parent.materials;
                    if (materialCollection != null)
                        flags_n = ((flags_n & ~StateFlags.Loaded) | materialCollection.GetStateFlags(StateFlags.Loaded));
                }

                return flags_n;
            }

            protected override void OnChanged(CoreCollectionChangedEventArgs e)
            {
                base.OnChanged(e);

                // Changes raised while this collection is disposing are not forwarded to the
                // library's materials collection.
                if (!this.StateIs(StateFlags.Disposing))
                    this.Parent.materials.ContentChanged(e);
            }

            protected override bool SupportsPartialContentModifications()
            {
                return true;
            }
            #endregion
        }
        #endregion
    }
}
