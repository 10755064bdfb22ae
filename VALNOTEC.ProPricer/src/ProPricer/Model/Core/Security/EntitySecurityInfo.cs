/*
 * Describes, per kind of library entity, how security permissions and display titles are obtained.
 * EntitySecurityInfo is the abstract contract. CoreEntitySecurityInfo serves top-level entities
 * that live in a library collection: permissions come from the caller's data buffer, and titles
 * come from the entity's name buffer. SubEntitySecurityInfo<TCoreInfo> serves elements owned by
 * such an entity. It forwards types, collection and title to an internal TCoreInfo, and resolves
 * permissions against the owning entity, cut down to entity or component rights. The sealed
 * classes tie each entity type to its container type and to the library property that holds its
 * instances.
 */
using System;
using VALNOTEC.ProPricer.Client.Model.Core.Features;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.Security
{
    /// <summary>
    /// Contract that one entity kind implements so security code can find its instances, its types,
    /// its titles and its effective permissions without knowing the concrete entity class.
    /// </summary>
    internal abstract class EntitySecurityInfo
    {
        /// <summary>
        /// Permission set that applies to a single item of this kind; the overload taking a target
        /// falls back to this one unless it is overridden.
        /// </summary>
        public abstract PermissionSet GetItemSet();
        /// <summary>
        /// Permission set that applies to the container (collection) of this kind, as opposed to
        /// its items.
        /// </summary>
        public abstract PermissionSet GetContainerSet();

        /// <summary>
        /// Default feature for every target; EntitySecurityItem calls this only for non-default
        /// items and uses FeatureId.All for the default item itself.
        /// </summary>
        public virtual FeatureId GetFeatureId(BusinessEntity target)
        {
            return FeatureId.All;
        }

        public abstract Type GetItemType();
        public abstract Type GetContainerType();
        /// <summary>
        /// All model types whose security this info governs; core entities report item plus
        /// container, sub-entities list their element types.
        /// </summary>
        public abstract Type[] GetComponentTypes();

        /// <summary>
        /// Resolves the live library collection for this kind from the component context;
        /// EntitySecurityItemCollection opens it and mirrors its contents.
        /// </summary>
        public abstract BusinessObjectCollection GetCollection(IComponentContext context);

        /// <summary>
        /// Three overloads, one per component shape (collection, single object, BO component), so
        /// callers can dispatch on the kind of component being checked.
        /// </summary>
        public abstract PermissionSet GetPermissions(ICorePermissionInfo source, SecurityTargetInfo target, ICoreCollection<object> component);
        public abstract PermissionSet GetPermissions(ICorePermissionInfo source, SecurityTargetInfo target, ICoreObject component);
        public abstract PermissionSet GetPermissions(ICorePermissionInfo source, SecurityTargetInfo target, IBOComponent component);

        /// <summary>
        /// Display title for an entity; EntitySecurityItem stores it, and the collection uses it
        /// for sorting and keys.
        /// </summary>
        public abstract string GetTitle(BusinessEntity item);

        /// <summary>
        /// Target-specific item set; the base ignores target and returns the static item set.
        /// </summary>
        public virtual PermissionSet GetItemSet(BusinessEntity target)
        {
            return GetItemSet();
        }

        /// <summary>
        /// Base relevance for locked proposals; subclasses override to change how this kind is
        /// treated when a proposal is locked.
        /// </summary>
        internal virtual LockedProposalRelevance GetLockedProposalRelevance() => LockedProposalRelevance.RelevantNoObject;
    }

    /// <summary>
    /// Base for entities held directly in a library: items get PermissionSet.Entity, containers
    /// PermissionSet.Collection, and permissions are read from the source's data buffer.
    /// </summary>
    internal abstract class CoreEntitySecurityInfo : EntitySecurityInfo
    {
        public override PermissionSet GetItemSet()
        {
            return PermissionSet.Entity;
        }

        public override PermissionSet GetContainerSet()
        {
            return PermissionSet.Collection;
        }

        /// <summary>
        /// Sealed so every core entity reports exactly two types, item first and container second;
        /// subclasses only supply GetItemType and GetContainerType.
        /// </summary>
        public sealed override Type[] GetComponentTypes()
        {
            return new[] { GetItemType(), GetContainerType() };
        }

        /// <summary>
        /// The component argument is ignored; permissions depend only on the target and are read as
        /// container permissions.
        /// </summary>
        public sealed override PermissionSet GetPermissions(ICorePermissionInfo source, SecurityTargetInfo target, ICoreCollection<object> component)
        {
            return source.DataBuffer.GetContainerPermissions(target);
        }

        public sealed override PermissionSet GetPermissions(ICorePermissionInfo source, SecurityTargetInfo target, ICoreObject component)
        {
            // The component is cast to BusinessEntity, so a non-entity ICoreObject here raises
            // InvalidCastException.
            return source.DataBuffer.GetEntityPermissions(target, (BusinessEntity)component);
        }

        public sealed override PermissionSet GetPermissions(ICorePermissionInfo source, SecurityTargetInfo target, IBOComponent component)
        {
            // Core entities are not reached as BO components; this path throws.
            throw new NotSupportedException();
        }

        public sealed override string GetTitle(BusinessEntity item)
        {
            // An entity under edit takes its title from the edit context's original buffer, not
            // from its own buffer.
            var editContext = item.EditContext;
            var dataBuffer = editContext != null ? editContext.OriginalDataBuffer : item.DataBuffer;

            // A missing buffer yields a null title rather than an exception; titles of null
            // compare lowest under Comparer<string>.Default.
            if (dataBuffer == null)
                return null;

            return GetTitle(dataBuffer);
        }

        protected virtual string GetTitle(BODataBuffer dataBuffer)
        {
            // Assumes the buffer is a BONameDataBuffer; a kind whose buffer is of another type
            // must override this or the cast throws.
            return ((BONameDataBuffer)dataBuffer).Name;
        }
    }

    /// <summary>
    /// Base for elements owned by a core entity of type TCoreInfo. Items carry full rights and
    /// containers none, and permissions are evaluated on the owning entity.
    /// </summary>
    internal abstract class SubEntitySecurityInfo<TCoreInfo> : EntitySecurityInfo
        where TCoreInfo : CoreEntitySecurityInfo, new()
    {
        /// <summary>
        /// One private core info per instance, created through the new() constraint; every type,
        /// collection and title query is forwarded to it.
        /// </summary>
        private TCoreInfo coreInfo = new TCoreInfo();

        /// <summary>
        /// Items claim PermissionSet.Full while containers claim PermissionSet.Empty, so sub-entity
        /// collections expose no permissions of their own.
        /// </summary>
        public sealed override PermissionSet GetItemSet()
        {
            return PermissionSet.Full;
        }

        public sealed override PermissionSet GetContainerSet()
        {
            return PermissionSet.Empty;
        }

        /// <summary>
        /// Item and container types are those of the owning core entity, not of the element types
        /// listed in GetComponentTypes.
        /// </summary>
        public sealed override Type GetItemType()
        {
            return coreInfo.GetItemType();
        }

        public sealed override Type GetContainerType()
        {
            return coreInfo.GetContainerType();
        }

        public sealed override BusinessObjectCollection GetCollection(IComponentContext context)
        {
            return coreInfo.GetCollection(context);
        }

        /// <summary>
        /// Titles come from the owning kind, so the argument must be an entity the core info can
        /// read a name buffer from.
        /// </summary>
        public sealed override string GetTitle(BusinessEntity item)
        {
            return coreInfo.GetTitle(item);
        }

        public sealed override PermissionSet GetPermissions(ICorePermissionInfo source, SecurityTargetInfo target, ICoreCollection<object> component)
        {
            // For a collection of elements, permissions are those of the parent entity, with no
            // mask applied.
            return source.DataBuffer.GetEntityPermissions(target, GetEntity(component.Parent));
        }

        public sealed override PermissionSet GetPermissions(ICorePermissionInfo source, SecurityTargetInfo target, ICoreObject component)
        {
            // A single element takes its parent entity's permissions, restricted with & to
            // PermissionSet.Entity.
            return source.DataBuffer.GetEntityPermissions(target, GetEntity(component.Parent)) & PermissionSet.Entity;
        }

        public sealed override PermissionSet GetPermissions(ICorePermissionInfo source, SecurityTargetInfo target, IBOComponent component)
        {
            // A BO component is resolved through its Component property rather than Parent, and
            // its result is restricted with & to PermissionSet.Component.
            return source.DataBuffer.GetEntityPermissions(target, GetEntity(component.Component)) & PermissionSet.Component;
        }

        // Default

        protected virtual BusinessEntity GetEntity(CoreObject parent)
        {
            // Default resolution casts the parent straight to BusinessEntity; a subclass whose
            // owner is reached differently can override it.
            return (BusinessEntity)parent;
        }
    }

    #region Coding

    /// <summary>
    /// Each class in this region binds one coding entity to its container type and the library
    /// property holding its instances, inheriting all permission and title logic.
    /// </summary>
    internal sealed class AlgorithmSecurityInfo : CoreEntitySecurityInfo
    {
        public sealed override Type GetItemType()
        {
            return typeof(Algorithm);
        }

        public sealed override Type GetContainerType()
        {
            return typeof(AlgorithmCollection);
        }

        /// <summary>
        /// Reads the collection from the context's library on every call; nothing is cached here.
        /// </summary>
        public override BusinessObjectCollection GetCollection(IComponentContext context)
        {
            return context.Library.Algorithms;
        }
    }

    internal sealed class BurdenPoolSecurityInfo : CoreEntitySecurityInfo
    {
        public sealed override Type GetItemType()
        {
            return typeof(BurdenPool);
        }

        public sealed override Type GetContainerType()
        {
            return typeof(BurdenPoolLibrary);
        }

        public override BusinessObjectCollection GetCollection(IComponentContext context)
        {
            return context.Library.BurdenPools;
        }
    }

    internal sealed class ResourceClassSecurityInfo : CoreEntitySecurityInfo
    {
        public sealed override Type GetItemType()
        {
            return typeof(ResourceClass);
        }

        public sealed override Type GetContainerType()
        {
            return typeof(ResourceClassLibrary);
        }

        public override BusinessObjectCollection GetCollection(IComponentContext context)
        {
            return context.Library.ResourceClasses;
        }
    }

    internal sealed class ResourceSecurityInfo : CoreEntitySecurityInfo
    {
        public sealed override Type GetItemType()
        {
            return typeof(Resource);
        }

        public sealed override Type GetContainerType()
        {
            return typeof(ResourceLibrary);
        }

        public override BusinessObjectCollection GetCollection(IComponentContext context)
        {
            return context.Library.Resources;
        }
    }

    /// <summary>
    /// Same pattern as the classes above: item type, container type and library collection are the
    /// only varying parts.
    /// </summary>
    internal sealed class RateBandSecurityInfo : CoreEntitySecurityInfo
    {
        public sealed override Type GetItemType()
        {
            return typeof(RateBand);
        }

        public sealed override Type GetContainerType()
        {
            return typeof(RateBandLibrary);
        }

        public override BusinessObjectCollection GetCollection(IComponentContext context)
        {
            return context.Library.RateBands;
        }
    }

    internal sealed class FactorSecurityInfo : CoreEntitySecurityInfo
    {
        public sealed override Type GetItemType()
        {
            return typeof(Factor);
        }

        public sealed override Type GetContainerType()
        {
            return typeof(FactorLibrary);
        }

        public override BusinessObjectCollection GetCollection(IComponentContext context)
        {
            return context.Library.Factors;
        }
    }

    #endregion

    #region Tables

    #region Title Table

    /// <summary>
    /// Core info for title tables; TitleSecurityInfo below uses it as its owner kind.
    /// </summary>
    internal sealed class TitleTableSecurityInfo : CoreEntitySecurityInfo
    {
        public sealed override Type GetItemType()
        {
            return typeof(TitleTable);
        }

        public sealed override Type GetContainerType()
        {
            return typeof(TitleTableCollection);
        }

        public override BusinessObjectCollection GetCollection(IComponentContext context)
        {
            return context.Library.TitleTables;
        }
    }

    /// <summary>
    /// GetComponentTypes is abstract and not implemented by SubEntitySecurityInfo, so every element
    /// info must list its own types, here one item and its collection.
    /// </summary>
    internal sealed class TitleSecurityInfo : SubEntitySecurityInfo<TitleTableSecurityInfo>
    {
        public override Type[] GetComponentTypes()
        {
            return new[] { typeof(Title), typeof(TitleCollection) };
        }
    }

    #endregion

    #region Asset Table

    internal sealed class AssetTableSecurityInfo : CoreEntitySecurityInfo
    {
        public sealed override Type GetItemType()
        {
            return typeof(AssetTable);
        }

        public sealed override Type GetContainerType()
        {
            return typeof(AssetTableCollection);
        }

        public override BusinessObjectCollection GetCollection(IComponentContext context)
        {
            return context.Library.AssetTables;
        }
    }

    /// <summary>
    /// Covers two element families of an asset table, each as an item and collection pair, all
    /// resolved against the owning AssetTable.
    /// </summary>
    internal sealed class AssetTableElementSecurityInfo : SubEntitySecurityInfo<AssetTableSecurityInfo>
    {
        public override Type[] GetComponentTypes()
        {
            return new[] {
                typeof(AssetDistribution),
                typeof(AssetDistributionCollection),
                typeof(AssetBurdenPoolOverride),
                typeof(AssetBurdenPoolOverrideCollection)
            };
        }
    }

    #endregion

    #region Burden Rate Table

    internal sealed class BurdenRateTableSecurityInfo : CoreEntitySecurityInfo
    {
        public sealed override Type GetItemType()
        {
            return typeof(BurdenRateTable);
        }

        public sealed override Type GetContainerType()
        {
            return typeof(BurdenRateTableCollection);
        }

        public override BusinessObjectCollection GetCollection(IComponentContext context)
        {
            return context.Library.BurdenRateTables;
        }
    }

    internal sealed class BurdenRateTableElementSecurityInfo : SubEntitySecurityInfo<BurdenRateTableSecurityInfo>
    {
        public override Type[] GetComponentTypes()
        {
            return new[] {
                typeof(BurdenRateTableElement),
                typeof(BurdenRateTableElementCollection)
            };
        }
    }

    #endregion

    #region Work Schedule Table

    /// <summary>
    /// Work schedules are their own core kind; the work schedule table and its elements below are
    /// separate from it.
    /// </summary>
    internal sealed class WorkScheduleSecurityInfo : CoreEntitySecurityInfo
    {
        public sealed override Type GetItemType()
        {
            return typeof(WorkSchedule);
        }

        public sealed override Type GetContainerType()
        {
            return typeof(WorkScheduleLibrary);
        }

        public override BusinessObjectCollection GetCollection(IComponentContext context)
        {
            return context.Library.WorkSchedules;
        }
    }

    internal sealed class WorkScheduleTableSecurityInfo : CoreEntitySecurityInfo
    {
        public sealed override Type GetItemType()
        {
            return typeof(WorkScheduleTable);
        }

        public sealed override Type GetContainerType()
        {
            return typeof(WorkScheduleTableCollection);
        }

        public override BusinessObjectCollection GetCollection(IComponentContext context)
        {
            return context.Library.WorkScheduleTables;
        }
    }

    /// <summary>
    /// Elements are owned by WorkScheduleTable, not WorkSchedule, because the type argument is
    /// WorkScheduleTableSecurityInfo.
    /// </summary>
    internal sealed class WorkScheduleTableElementSecurityInfo : SubEntitySecurityInfo<WorkScheduleTableSecurityInfo>
    {
        public override Type[] GetComponentTypes()
        {
            return new[] {
                typeof(WorkScheduleTableElement),
                typeof(WorkScheduleTableElementCollection)
            };
        }
    }

    #endregion

    #region CER Table

    internal sealed class CerTableSecurityInfo : CoreEntitySecurityInfo
    {
        public sealed override Type GetItemType()
        {
            return typeof(CerTable);
        }

        public sealed override Type GetContainerType()
        {
            return typeof(CerTableCollection);
        }

        public override BusinessObjectCollection GetCollection(IComponentContext context)
        {
            return context.Library.CerTables;
        }
    }

    internal sealed class CerTableElementSecurityInfo : SubEntitySecurityInfo<CerTableSecurityInfo>
    {
        public override Type[] GetComponentTypes()
        {
            return new[] { typeof(CerTableElement), typeof(CerTableElementCollection) };
        }
    }

    #endregion

    #region Resource Set Table

    /// <summary>
    /// Resource set tables follow the same core pattern, with a separate element info below.
    /// </summary>
    internal sealed class ResourceSetTableSecurityInfo : CoreEntitySecurityInfo
    {
        public sealed override Type GetItemType()
        {
            return typeof(ResourceSetTable);
        }

        public sealed override Type GetContainerType()
        {
            return typeof(ResourceSetTableCollection);
        }

        public override BusinessObjectCollection GetCollection(IComponentContext context)
        {
            return context.Library.ResourceSetTables;
        }
    }

    internal sealed class ResourceSetTableElementSecurityInfo : SubEntitySecurityInfo<ResourceSetTableSecurityInfo>
    {
        public override Type[] GetComponentTypes()
        {
            return new[] {typeof(ResourceSetTableElement),
                typeof(ResourceSetTableElementCollection)
            };
        }
    }

    #endregion

    #region

    internal sealed class DirectRateTableSecurityInfo : CoreEntitySecurityInfo
    {
        public sealed override Type GetItemType()
        {
            return typeof(DirectRateTable);
        }

        public sealed override Type GetContainerType()
        {
            return typeof(DirectRateTableCollection);
        }

        public override BusinessObjectCollection GetCollection(IComponentContext context)
        {
            // Direct, composite and T&M rate tables are reached through the nested
            // ResourceRateTables object instead of directly on the library.
            return context.Library.ResourceRateTables.DirectRateTables;
        }
    }

    internal sealed class DirectRateTableElementSecurityInfo : SubEntitySecurityInfo<DirectRateTableSecurityInfo>
    {
        public override Type[] GetComponentTypes()
        {
            return new[] {
                typeof(DirectRateTableElement),
                typeof(DirectRateTableElementCollection)
            };
        }
    }

    #endregion

    #region

    internal sealed class CompositeRateTableSecurityInfo : CoreEntitySecurityInfo
    {
        public sealed override Type GetItemType()
        {
            return typeof(CompositeRateTable);
        }

        public sealed override Type GetContainerType()
        {
            return typeof(CompositeRateTableCollection);
        }

        public override BusinessObjectCollection GetCollection(IComponentContext context)
        {
            return context.Library.ResourceRateTables.CompositeRateTables;
        }
    }

    internal sealed class CompositeRateTableElementSecurityInfo : SubEntitySecurityInfo<CompositeRateTableSecurityInfo>
    {
        public override Type[] GetComponentTypes()
        {
            return new[] {
                typeof(CompositeRateTableElement),
                typeof(CompositeRateTableElementCollection)
            };
        }
    }

    #endregion

    #region

    internal sealed class TMRateTableSecurityInfo : CoreEntitySecurityInfo
    {
        public sealed override Type GetItemType()
        {
            return typeof(TMRateTable);
        }

        public sealed override Type GetContainerType()
        {
            return typeof(TMRateTableCollection);
        }

        public override BusinessObjectCollection GetCollection(IComponentContext context)
        {
            // A null ResourceRateTables would throw here, as in the two other nested lookups
            // above.
            return context.Library.ResourceRateTables.TMRateTables;
        }
    }

    internal sealed class TMRateTableElementSecurityInfo : SubEntitySecurityInfo<TMRateTableSecurityInfo>
    {
        public override Type[] GetComponentTypes()
        {
            return new[] {
                typeof(TMRateTableElement),
                typeof(TMRateTableElementCollection)
            };
        }
    }

    #endregion

    #region

    /// <summary>
    /// Band, scheduled, escalation, exchange, factor and travel rate tables are read directly from
    /// the library.
    /// </summary>
    internal sealed class BandRateTableSecurityInfo : CoreEntitySecurityInfo
    {
        public sealed override Type GetItemType()
        {
            return typeof(BandRateTable);
        }

        public sealed override Type GetContainerType()
        {
            return typeof(BandRateTableCollection);
        }

        public override BusinessObjectCollection GetCollection(IComponentContext context)
        {
            return context.Library.BandRateTables;
        }
    }

    internal sealed class BandRateTableElementSecurityInfo : SubEntitySecurityInfo<BandRateTableSecurityInfo>
    {
        public override Type[] GetComponentTypes()
        {
            return new[] {
                typeof(BandRateTableElement),
                typeof(BandRateTableElementCollection)
            };
        }
    }

    #endregion

    #region

    internal sealed class ScheduledRateTableSecurityInfo : CoreEntitySecurityInfo
    {
        public sealed override Type GetItemType()
        {
            return typeof(ScheduledRateTable);
        }

        public sealed override Type GetContainerType()
        {
            return typeof(ScheduledRateTableCollection);
        }

        public override BusinessObjectCollection GetCollection(IComponentContext context)
        {
            return context.Library.ScheduledRateTables;
        }
    }

    internal sealed class ScheduledRateTableElementSecurityInfo : SubEntitySecurityInfo<ScheduledRateTableSecurityInfo>
    {
        public override Type[] GetComponentTypes()
        {
            return new[] {
                typeof(ScheduledRateTableElement),
                typeof(ScheduledRateTableElementCollection)
            };
        }
    }

    #endregion

    #region

    internal sealed class EscalationRateTableSecurityInfo : CoreEntitySecurityInfo
    {
        public sealed override Type GetItemType()
        {
            return typeof(EscalationRateTable);
        }

        public sealed override Type GetContainerType()
        {
            return typeof(EscalationRateTableCollection);
        }

        public override BusinessObjectCollection GetCollection(IComponentContext context)
        {
            return context.Library.EscalationRateTables;
        }
    }

    internal sealed class EscalationRateTableElementSecurityInfo : SubEntitySecurityInfo<EscalationRateTableSecurityInfo>
    {
        public override Type[] GetComponentTypes()
        {
            return new[] {
                typeof(EscalationRateTableElement),
                typeof(EscalationRateTableElementCollection)
            };
        }
    }

    #endregion

    #region ExchangeRateTableSecurityInfo

    /// <summary>
    /// Exchange rate tables follow the same core pattern; its element info is bound to it below.
    /// </summary>
    internal sealed class ExchangeRateTableSecurityInfo : CoreEntitySecurityInfo
    {
        public sealed override Type GetItemType()
        {
            return typeof(ExchangeRateTable);
        }

        public sealed override Type GetContainerType()
        {
            return typeof(ExchangeRateTableCollection);
        }

        public override BusinessObjectCollection GetCollection(IComponentContext context)
        {
            return context.Library.ExchangeRateTables;
        }
    }

    internal sealed class ExchangeRateTableElementSecurityInfo : SubEntitySecurityInfo<ExchangeRateTableSecurityInfo>
    {
        public override Type[] GetComponentTypes()
        {
            return new[] {
                typeof(ExchangeRateTableElement),
                typeof(ExchangeRateTableElementCollection)
            };
        }
    }

    #endregion

    #region

    /// <summary>
    /// Factor rate tables are separate from the Factor coding entity, and each has its own library
    /// property.
    /// </summary>
    internal sealed class FactorRateTableSecurityInfo : CoreEntitySecurityInfo
    {
        public sealed override Type GetItemType()
        {
            return typeof(FactorRateTable);
        }

        public sealed override Type GetContainerType()
        {
            return typeof(FactorRateTableCollection);
        }

        public override BusinessObjectCollection GetCollection(IComponentContext context)
        {
            return context.Library.FactorRateTables;
        }
    }

    internal sealed class FactorRateTableElementSecurityInfo : SubEntitySecurityInfo<FactorRateTableSecurityInfo>
    {
        public override Type[] GetComponentTypes()
        {
            return new[] {
                typeof(FactorRateTableElement),
                typeof(FactorRateTableElementCollection)
            };
        }
    }

    #endregion

    #region

    /// <summary>
    /// Last core kind here; its element info below completes the pair.
    /// </summary>
    internal sealed class TravelRateTableSecurityInfo : CoreEntitySecurityInfo
    {
        public sealed override Type GetItemType()
        {
            return typeof(TravelRateTable);
        }

        public sealed override Type GetContainerType()
        {
            return typeof(TravelRateTableCollection);
        }

        public override BusinessObjectCollection GetCollection(IComponentContext context)
        {
            return context.Library.TravelRateTables;
        }
    }

    /// <summary>
    /// Element info for travel rate tables, with permissions evaluated on the owning
    /// TravelRateTable.
    /// </summary>
    internal sealed class TravelRateTableElementSecurityInfo : SubEntitySecurityInfo<TravelRateTableSecurityInfo>
    {
        public override Type[] GetComponentTypes()
        {
            return new[] {
                typeof(TravelRateTableElement),
                typeof(TravelRateTableElementCollection)
            };
        }
    }

    #endregion

    #endregion
}
