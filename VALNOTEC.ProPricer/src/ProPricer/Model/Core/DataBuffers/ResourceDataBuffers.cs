/*
 * Holds the stored fields of rate bands, resources and resource classes. It also defines a
 * value-type pair of a referenced Resource and a resource field collection. ResourceIdentityBuffer
 * has no owner of its own and borrows the owner of its Fields. Initialize must therefore run
 * before the Source setter, Resources or HasResourceData is used. UpdateContent copies from a
 * ResourceIdentityData record into the buffer, and PushContent copies back out. Both take
 * CoreDataFlags that decide which parts move. The nested Key can be compared against a buffer
 * without building one.
 */
using System;
using System.Diagnostics;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers {
    //----- RateBand data buffer
    public sealed class RateBandDataBuffer : BOStandardDataBuffer, IAccessTagTargetDataBuffer {
        #region Data

        internal AccessTagSet AccessTagSet;

        #endregion

        #region Constructors

        private RateBandDataBuffer() {
        }

        #endregion

        #region IAccessTagTargetDataBuffer Members

        ref AccessTagSet IAccessTagTargetDataBuffer.AccessTagSet {
            get { return ref AccessTagSet; }
        }

        #endregion
    }

    //----- Resource data buffer
    public sealed class ResourceDataBuffer : BOStandardDataBuffer, IAccessTagTargetDataBuffer {
        #region Data

        internal ResourceType Type;

        private AccountingCalendar calendar;
        private ResourceClass resourceClass;
        private WorkSchedule workSchedule;

        internal ResourceFieldCollectionBuffer DefaultFields;

        internal AccessTagSet AccessTagSet;

        #endregion

        #region Properties

        /// <summary>
        /// Calendar, ResourceClass and WorkSchedule all write through SetReferenceField instead of
        /// assigning the backing field directly.
        /// </summary>
        internal AccountingCalendar Calendar {
            get { return calendar; }
            set { SetReferenceField(ref calendar, value); }
        }

        internal ResourceClass ResourceClass {
            get { return resourceClass; }
            set { SetReferenceField(ref resourceClass, value); }
        }

        internal WorkSchedule WorkSchedule {
            get { return workSchedule; }
            set { SetReferenceField(ref workSchedule, value); }
        }

        #endregion

        #region Constructors

        private ResourceDataBuffer() {
        }

        #endregion

        #region Internals

        internal override void Initialize(General.BusinessObject owner) {
            base.Initialize(owner);

            // This reads the Owner property, not the parameter, so it relies on base.Initialize
            // having run first. The default fields then get the library's resource field
            // definitions.
            DefaultFields.Initialize(this, Owner.ComponentContext.Library.ResourceFieldDefinitions);
        }

        protected override void InitializeClone() {
            base.InitializeClone();

            DefaultFields.InitializeClone(this);
        }

        /// <summary>
        /// The default fields are released before the base buffer is disposed.
        /// </summary>
        internal override void Dispose() {
            DefaultFields.Dispose();

            base.Dispose();
        }

        #endregion

        #region IAccessTagTargetDataBuffer Members

        ref AccessTagSet IAccessTagTargetDataBuffer.AccessTagSet {
            get { return ref AccessTagSet; }
        }

        #endregion
    }

    //----- ResourceClass data buffer
    public sealed class ResourceClassDataBuffer : BOStandardDataBuffer, IAccessTagTargetDataBuffer {
        #region Data

        internal AccessTagSet AccessTagSet;

        #endregion

        #region Constructors

        private ResourceClassDataBuffer() {
        }

        #endregion

        #region IAccessTagTargetDataBuffer Members

        ref AccessTagSet IAccessTagTargetDataBuffer.AccessTagSet {
            get { return ref AccessTagSet; }
        }

        #endregion
    }

    //----- ResourceIdentity
    internal struct ResourceIdentityBuffer {
        #region Static

        /// <summary>
        /// A lookup key made of a resource and a field key. The field key is built from the
        /// library's resource field definitions and a callback that supplies a standard value for
        /// each definition.
        /// </summary>
        internal struct Key {
            private Resource resource;
            private ResourceFieldCollectionBuffer.Key fields;

            internal Key(Library library, Resource resource, Func<IResourceFieldDefinition, IResourceFieldStandardValue> fields) {
                this.resource = resource;
                this.fields = new ResourceFieldCollectionBuffer.Key(library.ResourceFieldDefinitions, fields);
            }

            /// <summary>
            /// Compares the key with a buffer: the resource by reference identity, and the fields
            /// through the field key's own Equals.
            /// </summary>
            public bool Equals(ResourceIdentityBuffer other) {
                return ReferenceEquals(resource, other.Source) && fields.Equals(other.Fields);
            }

            /// <summary>
            /// Matches only a boxed ResourceIdentityBuffer, not another Key.
            /// </summary>
            public override bool Equals(object obj) => obj is ResourceIdentityBuffer && Equals((ResourceIdentityBuffer)obj);

            /// <summary>
            /// Mirrors the buffer's GetHashCode by XOR-ing the resource hash with the fields hash,
            /// so both sides combine the same two parts.
            /// </summary>
            public override int GetHashCode() {
                return
                    HashHelper.GetHashCode(resource) ^
                    fields.GetHashCode();
            }
        }

        #endregion

        #region Data

        private Resource source;

        /// <summary>ResourceFields</summary>
        internal ResourceFieldCollectionBuffer Fields;

        #endregion

        #region Properties

        /// <summary>
        /// Everything that needs an owner goes through here. Before Initialize has given Fields an
        /// owner, it has none to offer.
        /// </summary>
        internal BOCoreDataBuffer Owner {
            [DebuggerStepThrough]
            get { return Fields.Owner; }
        }

        internal Resource Source {
            [DebuggerStepThrough]
            get { return source; }
            // A struct has no SetReferenceField of its own, so the write is routed through the
            // owning data buffer.
            [DebuggerStepThrough]
            set { Owner.SetReferenceField(ref source, value); }
        }

        #endregion

        #region Internals

        /// <summary>
        /// The field definitions come from the library of the business object that owns the given
        /// buffer.
        /// </summary>
        internal void Initialize(BOCoreDataBuffer owner) {
            Fields.Initialize(owner, owner.Owner.ComponentContext.Library.ResourceFieldDefinitions);
        }

        internal void InitializeClone(BOCoreDataBuffer newOwner) {
            Fields.InitializeClone(newOwner);
        }

        internal void Dispose() {
            Fields.Dispose();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Setting Source through the property, not the field, keeps the owner's SetReferenceField
        /// involved in the reset.
        /// </summary>
        internal void Clear() {
            Source = null;
            Fields.Clear();
        }

        private ResourceLibrary Resources {
            [DebuggerStepThrough]
            get { return Owner.Owner.ComponentContext.Library.Resources; }
        }

        #endregion

        #region Internals

        internal void UpdateContent(ResourceIdentityData source) {
            UpdateContent(source, CoreDataFlags.Master | CoreDataFlags.ResourceFields);
        }

        /// <summary>
        /// Source is re-resolved only when the Master flag is set, and a missing Id gives a null
        /// Source. The fields always receive the update together with the same flags. For example,
        /// passing only ResourceFields leaves Source untouched but still updates the fields.
        /// </summary>
        internal void UpdateContent(ResourceIdentityData source, CoreDataFlags dataFlags) {
            if ((dataFlags & CoreDataFlags.Master) != 0) {
                Source = source.Id.HasValue ? Resources.Resolve(source.Id.Value) : null;
            }

            Fields.UpdateContent(source.Fields.Data, dataFlags);
        }

        internal void PushContent(ref ResourceIdentityData target) {
            PushContent(ref target, CoreDataFlags.Master | CoreDataFlags.ResourceFields);
        }

        /// <summary>
        /// The Id is written only when Master is requested and Source is non-null. A null Source
        /// leaves target.Id as it was, without clearing it.
        /// </summary>
        internal void PushContent(ref ResourceIdentityData target, CoreDataFlags dataFlags) {
            if ((dataFlags & CoreDataFlags.Master) != 0 && Source != null) {
                target.Id = Source.Id;
            }

            Fields.PushContent(ref target.Fields.Data, dataFlags);
        }

        /// <summary>
        /// True when either a resource is referenced or any field holds content.
        /// </summary>
        internal bool HasContent() {
            return Source != null || Fields.HasContent();
        }

        /// <summary>
        /// The Master flag is read from the root data buffer, not from this instance. If neither
        /// side has master data, the sources are not compared and this part counts as equal. If
        /// both have it, the two Sources must be the same object. If only one has it, the result is
        /// false.
        /// </summary>
        internal bool ResourceDataEquals(ResourceIdentityBuffer other) {
            return HasResourceData() == other.HasResourceData() &&
                (!HasResourceData() || ReferenceEquals(Source, other.Source));
        }

        internal bool HasResourceData() {
            return Owner.RootDataBuffer.GetDataFlags(CoreDataFlags.Master);
        }

        /// <summary>
        /// Identity equality requires matching resource data and matching fields.
        /// </summary>
        public bool Equals(ResourceIdentityBuffer other) {
            return
                ResourceDataEquals(other) &&
                Fields.Equals(other.Fields);
        }

        public override bool Equals(object obj) => obj is ResourceIdentityBuffer && Equals((ResourceIdentityBuffer)obj);

        public override int GetHashCode() {
            return
                HashHelper.GetHashCode(Source) ^
                Fields.GetHashCode();
        }

        #endregion
    }
}
