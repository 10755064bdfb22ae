/*
 * Folder arranges the items of one FolderCategory into a tree: each folder has a category and an
 * optional parent folder, and items of that category point at a folder through their own
 * ParentFolder. UpdateContent and PushContent copy name, parent and category between the
 * FolderData DTO and the FolderDataBuffer, and validation keeps names unique among sibling folders
 * of a category. Item and sub-folder queries pick the library or workspace collection from the
 * category, then walk parent chains. Permissions are computed lazily from the user's per-folder
 * entry combined with the parent folder's result and cached in cachedPermissions. When they shift,
 * CheckUpdatePermissions recomputes descendant folders and raises change notifications on the
 * folders and items affected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;

namespace VALNOTEC.ProPricer.Model
{
    [BOBaseModelType(typeof(BOBaseModel.Library))]
    [BMCollectionSupportsPartialContent(false)]
    [BODescriptorType(typeof(Descriptor))]
    [BMDefaultDataFlags(CoreDataFlags.Master | CoreDataFlags.AccessTags | CoreDataFlags.Detail1)]
    public sealed class Folder : NamedEntity<Library, FolderCollection, Folder, FolderData, FolderDataBuffer, BOEditContext<FolderDataBuffer>>.BMObject, IFolderItem
    {
      #region DataFlags

      /// <summary>
      /// All leaves out Detail1, which LoadDataFlags uses for permission info, although the class's
      /// default data flags do include it.
      /// </summary>
      internal new sealed class DataFlags : BusinessEntity.DataFlags
      {
        internal new const CoreDataFlags All = CoreDataFlags.Master | CoreDataFlags.AccessTags;
        internal new const CoreDataFlags AccessTags = CoreDataFlags.AccessTags;
      }

      #endregion

      #region PermissionInfo

      internal FolderPermissionInfo permissionInfo;

      public FolderPermissionInfo PermissionInfo
      {
        get
        {
          // Access is checked inside the synchronization scope before the field is read, so the
          // permission info is never handed out without that check.
          using (this.OpenSynchronizationScope())
          {
            EnsureIsAccessible();
            return this.permissionInfo;
          }
        }
      }

      internal static class LoadDataFlags
      {
        internal const CoreDataFlags PermissionInfo = CoreDataFlags.Detail1;
      }

      #endregion

      private Folder() { }
      
      #region Initialize

      /// <summary>
      /// InitializationState must be either a parent Folder or a FolderCategory. With a Folder, the
      /// new folder takes that parent and its category. With anything else, the state is cast to
      /// FolderCategory. Null throws InvalidOperationException. After the base initialization, the
      /// name starts empty and permission info is created with no stored content.
      /// </summary>
      protected override void OnInitializeNew()
      {
        if (this.editContext.InitializationState == null) throw new InvalidOperationException();

        // The as cast yields null when the state is a category, which makes the new folder a root
        // folder.
        this.dataBuffer.ParentFolder = this.editContext.InitializationState as Folder;
        this.Category = this.dataBuffer.ParentFolder != null ? this.dataBuffer.ParentFolder.Category : (FolderCategory) this.editContext.InitializationState;

        base.OnInitializeNew();

        this.dataBuffer.Name = string.Empty;
        this.parentCollection.Manager.PermissionInfo.InitializeContent(this, null);
      }

      /// <summary>
      /// Permission info is built from the loaded content, whereas OnInitializeNew passes null.
      /// </summary>
      protected override void OnInitialize(FolderData content)
      {
        base.OnInitialize(content);
        this.parentCollection.Manager.PermissionInfo.InitializeContent(this, content.PermissionInfo);
      }

      /// <summary>
      /// Only Master data is copied. Category is taken from the source only while initializing, so
      /// later loads never move a folder to another category. A missing ParentFolderId makes the
      /// folder a root, and a present one is resolved to a Folder through the parent collection.
      /// </summary>
      protected override void UpdateContent(FolderData source)
      {
        if (source.dataFlags[CoreDataFlags.Master])
        {
          if (this.StateIs(StateFlags.Initializing))
            this.Category = source.Category;

          this.dataBuffer.Name = (string) source.Name;
          this.dataBuffer.ParentFolder = source.ParentFolderId.HasValue
            ? this.parentCollection.Resolve(source.ParentFolderId.Value)
            : null;
        }

        base.UpdateContent(source);
      }

      /// <summary>
      /// For a root folder ParentFolderId is not written at all, so the target keeps whatever value
      /// it already held.
      /// </summary>
      protected override void PushContent(FolderData target)
      {
        if (target.dataFlags[CoreDataFlags.Master])
        {
          target.Name = (Text) this.dataBuffer.Name;

          if (this.dataBuffer.ParentFolder != null)
            target.ParentFolderId = this.dataBuffer.ParentFolder.Id;

          target.Category = this.Category;
        }

        base.PushContent(target);
      }

      /// <summary>
      /// Two buffers are equal when the name data matches under BONameDataBuffer.Equals and the
      /// parent folders compare equal with ==.
      /// </summary>
      private static bool MasterDataEquals(FolderDataBuffer x, FolderDataBuffer y)
      {
        return BONameDataBuffer.Equals(x, y)
               && x.ParentFolder == y.ParentFolder;
      }

      protected override void UpdateModificationFlags()
      {
        // The Master modification flag is raised when the name or the parent differs from the
        // buffer captured when editing began.
        this.editContext.SetModificationFlags(CoreDataFlags.Master, !MasterDataEquals(this.dataBuffer, this.editContext.OriginalDataBuffer));
        base.UpdateModificationFlags();
      }

      #endregion

      #region Delete

      /// <summary>
      /// OnDelete removes every nested item, so deletion is refused when any item at any depth is
      /// inaccessible to the current user.
      /// </summary>
      internal override void EnsureCanDelete()
      {
        base.EnsureCanDelete();

        if (this.ContainsInaccessibleItems())
          throw new ComponentSecurityException(PermissionSet.Access, this);
      }

      protected override void OnDelete(Transaction transaction)
      {
        // ToList takes a snapshot first, because deleting changes the collections being
        // enumerated. Sub-folders go before the direct items, and unrestricted also includes
        // entries the user could not otherwise list.
        foreach (var subFolder in this.GetSubFolders(unrestricted: true).ToList())
          subFolder.Delete();

        foreach (var item in this.GetItems(unrestricted: true).ToList())
          item.Delete();
        
        base.OnDelete(transaction);
      }

      #endregion

      #region ChangeNotifications

      /// <summary>
      /// Raises the base notification directly, so CheckUpdatePermissions can notify without
      /// re-entering the OnChanged override.
      /// </summary>
      private void OnChangedCore()
      {
        base.OnChanged();
      }

      /// <summary>
      /// The change-log target depends only on the folder's category.
      /// </summary>
      protected override ChangeLogTarget GetLogTarget()
      {
        return ChangeLogTargetDescriptor.ToChangeLogTarget(this.Category);
      }

      #endregion

      #region Validation

      /// <summary>
      /// Indexes are refreshed first so the name index reflects pending edits. A peer with the same
      /// name conflicts only when it has the same category and the same parent object. Two root
      /// folders both have a null parent, so they conflict as well.
      /// </summary>
      internal override bool ValidateUniqueKeyRule(BOUniqueKeyRule sender, ref BOValidationRuleError errorInfo)
      {
        this.EditManager.UpdateIndexes(this.parentCollection);

        foreach (var peer in this.ParentCollection.nameIndex.FindAll(this.dataBuffer.Name))
        {
          if (ReferenceEquals(peer, this))
            continue;
          if (peer.Category != this.Category)
            continue;

          if (ReferenceEquals(peer.DataBuffer.ParentFolder, this.dataBuffer.ParentFolder))
          {
            sender.SetErrorInfo(this, ref errorInfo);
            return false;
          }
        }

        return true;
      }

      /// <summary>
      /// Shared by every folder: the name is required and must be unique among siblings of the same
      /// category.
      /// </summary>
      static readonly BOValidationRule[] rules = new BOValidationRule[]
      {
        new BORequiredPropertyRule(NameProperty.GetDescriptor()),
        new UniqueNameRule()
      };
      private sealed class UniqueNameRule : BOUniqueKeyRule
      {
        /// <summary>
        /// A folder name must differ, ignoring case, from the folders of the same category under the
        /// same parent folder.
        /// </summary>
        internal override bool DefaultValidate(BusinessObject component, ref BOValidationRuleError errorInfo)
        {
          // Scans the whole collection linearly. For example, "Rates" and "rates" in the same
          // category under the same parent fail, because OrdinalIgnoreCase treats them as equal.
          // The same names under different parents pass, and so do the same names in different
          // categories.
          var folder = (Folder)component;
          foreach (BusinessObject other in component.ParentCollection.GetInternalIterator())
          {
            if (!ReferenceEquals(other, component) && ((Folder)other).Category == folder.Category
                && ReferenceEquals(((Folder)other).dataBuffer.ParentFolder, folder.dataBuffer.ParentFolder)
                && string.Equals(((Folder)other).dataBuffer.Name, folder.dataBuffer.Name, StringComparison.OrdinalIgnoreCase))
            {
              SetErrorInfo(component, ref errorInfo);
              return false;
            }
          }
          return true;
        }

        /// <summary>
        /// Both the parent folder and the name are reported as invalid, since changing either one
        /// can clear the conflict.
        /// </summary>
        internal override void SetErrorInfo(BusinessObject component, ref BOValidationRuleError errorInfo, string errorMessage)
        {
          errorInfo.Message = errorMessage;

          var folder = (Folder) component;
          errorInfo.InvalidProperties.Add(PropertyIds.ParentFolder, BOPropertyDescription.ParentFolder, folder.ParentFolder);
          errorInfo.InvalidProperties.Add(PropertyIds.Name, BOPropertyDescription.Id, folder.Name);
        }

        /// <summary>
        /// The rule is re-evaluated only when the name or the parent folder changes.
        /// </summary>
        protected override bool CoreIsDependentOf(BOPropertyId propertyId)
        {
          return propertyId.IsAnyOf(PropertyIds.Name, PropertyIds.ParentFolder);
        }
      }
      protected override BOValidationRule[] GetValidationRules()
      {
        return rules;
      }

      #endregion
      
      #region Properties

      /// <summary>
      /// Set only during initialization, from InitializationState or the first loaded content.
      /// </summary>
      public FolderCategory Category { get; private set; }

      public string Name { get { return NameProperty.GetDescriptor().GetValue(this); } set { NameProperty.GetDescriptor().SetValue(this, value); } }

      public Folder ParentFolder { get { return ParentFolderProperty.GetDescriptor().GetValue(this); } set { ParentFolderProperty.GetDescriptor().SetValue(this, value); } }
      /// <summary>
      /// Because this returns the folder's own category, IsParentOfCore can test a folder exactly
      /// like any other item.
      /// </summary>
      FolderCategory IFolderItem.ParentFolderType { get { return this.Category; } }

      /// <summary>
      /// Maps the Name and ParentFolder ids to their descriptors and hands every other id to the
      /// base descriptor.
      /// </summary>
      private sealed class Descriptor : BODescriptor
      {
        public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
        {
          if (propertyId == PropertyIds.Name)
            return NameProperty.GetDescriptor();
          else if (propertyId == PropertyIds.ParentFolder)
            return ParentFolderProperty.GetDescriptor();
          return base.GetPropertyDescriptor(propertyId);
        }
      }

      /// <summary>
      /// A single shared instance that reads and writes the name directly in the folder's data
      /// buffer.
      /// </summary>
      public sealed class NameProperty : BONamePropertyDescriptor<Folder>
      {
        public static NameProperty GetDescriptor()
        {
          return sharedDescriptor;
        }
        private static readonly NameProperty sharedDescriptor = new NameProperty();

        private NameProperty() { }

        protected override BOPropertyValue<string> CoreGetValue(Folder component)
        {
          return component.dataBuffer.Name;
        }

        protected override void CoreSetValue(Folder component, BOPropertyValue<string> value)
        {
          component.dataBuffer.Name = value.Value;
        }
      }

      #endregion

      #region IsChild/IsParent

      /// <summary>
      /// Delegates to IsParentOf, so a null argument gives false.
      /// </summary>
      public bool IsChildOf(Folder other)
      {
        return (other != null) && other.IsParentOf(this);
      }

      /// <summary>
      /// Requires a different folder with the same Parent, then walks the ancestors. Any ancestor
      /// counts, not only the direct parent.
      /// </summary>
      public bool IsParentOf(Folder other)
      {
        return (other != null) && !ReferenceEquals(other, this)
               && ReferenceEquals(other.Parent, this.Parent)
               && this.IsParentOfCore(other);
      }

      /// <summary>
      /// Walks up from the item's parent folder. For example, with A &gt; B &gt; item, the walk
      /// visits B and then A, so A.IsParentOfCore(item) is true. A different category returns false
      /// before the walk starts.
      /// </summary>
      private bool IsParentOfCore(IFolderItem item)
      {
        if (this.Category != item.ParentFolderType) return false;

        using (this.OpenSynchronizationScope())
          for (var parent = item.ParentFolder; parent != null; parent = parent.ParentFolder)
            if (ReferenceEquals(parent, this)) return true;

        return false;
      }

      #endregion

      #region GetItems/GetSubFolders

      /// <summary>
      /// Returns only direct children. Excluding this folder itself guards the case where a folder
      /// is its own parent.
      /// </summary>
      public IEnumerable<Folder> GetSubFolders(bool unrestricted = false)
      {
        return this.parentCollection.Items(unrestricted).Where(item => !ReferenceEquals(item, this) && ReferenceEquals(item.ParentFolder, this));
      }

      /// <summary>
      /// Returns only items whose direct parent is this folder, taken from the category's
      /// repository.
      /// </summary>
      public IEnumerable<IFolderItem> GetItems(bool unrestricted = false)
      {
        return this.GetItemRepository().Items(unrestricted).Where(item => ReferenceEquals(item.ParentFolder, this));
      }

      public IEnumerable<T> GetItemsAs<T>(bool unrestricted = false) where T : class, IFolderItem
      {
        return this.GetItemRepositoryAs<T>().Items(unrestricted).Where(item => ReferenceEquals(item.ParentFolder, this));
      }

      /// <summary>
      /// Returns all descendants. Each candidate walks its own parent chain, so the cost grows with
      /// folder count times depth.
      /// </summary>
      public IEnumerable<Folder> GetAllSubFolders(bool unrestricted = false)
      {
        return this.parentCollection.Items(unrestricted).Where(item => !ReferenceEquals(item, this) && this.IsParentOf(item));
      }

      public IEnumerable<IFolderItem> GetAllItems(bool unrestricted = false)
      {
        return this.GetItemRepository().Items(unrestricted).Where(item => this.IsParentOfCore(item));
      }

      public IEnumerable<T> GetAllItemsAs<T>(bool unrestricted = false) where T : class, IFolderItem
      {
        return this.GetItemRepositoryAs<T>().Items(unrestricted).Where(item => this.IsParentOfCore(item));
      }

      /// <summary>
      /// Only non-folder items at any depth count, so a folder holding nothing but empty
      /// sub-folders is still empty.
      /// </summary>
      public bool IsEmpty()
      {
        return !this.GetAllItems(unrestricted: true).Any();
      }

      /// <summary>
      /// Looks at items at every depth, including those hidden from normal listing, and checks each
      /// one's accessibility.
      /// </summary>
      public bool ContainsInaccessibleItems()
      {
        using (this.OpenSynchronizationScope())
          return this.GetAllItems(unrestricted: true).Any(item => !item.Component.IsUserAccessibleInternal());
      }

      public IBusinessObjectCollection<IFolderItem> GetItemRepository()
      {
        return GetItemRepository(this.ComponentContext, this.Category);
      }

      public IBusinessObjectCollection<T> GetItemRepositoryAs<T>() where T : class, IFolderItem
      {
        return GetItemRepositoryAs<T>(this.ComponentContext, this.Category);
      }

      /// <summary>
      /// The collection is cast, which throws InvalidCastException when T does not match the
      /// element type of the category's collection.
      /// </summary>
      public static IBusinessObjectCollection<T> GetItemRepositoryAs<T>(IComponentContext context, FolderCategory category) where T : class, IFolderItem
      {
        return (IBusinessObjectCollection<T>) GetItemRepository(context, category);
      }

      /// <summary>
      /// Root items are those with no parent folder.
      /// </summary>
      public static IEnumerable<IFolderItem> GetRootItems(IComponentContext context, FolderCategory category, bool unrestricted = false)
      {
        return GetItemRepository(context, category).Items(unrestricted).Where(item => item.ParentFolder == null);
      }

      public static IEnumerable<T> GetRootItemsAs<T>(IComponentContext context, FolderCategory category, bool unrestricted = false) where T : class, IFolderItem
      {
        return GetItemRepositoryAs<T>(context, category).Items(unrestricted).Where(item => item.ParentFolder == null);
      }

      /// <summary>
      /// Project and Proposal items come from the workspace, and every other category comes from
      /// the library. An unmapped category throws InvalidOperationException.
      /// </summary>
      public static IBusinessObjectCollection<IFolderItem> GetItemRepository(IComponentContext context, FolderCategory category)
      {
        switch (category)
        {
          case FolderCategory.Algorithm:
            return context.Library.Algorithms;
          case FolderCategory.AssetTable:
            return context.Library.AssetTables;
          case FolderCategory.BandRateTable:
            return context.Library.BandRateTables;
          case FolderCategory.BurdenRateTable:
            return context.Library.BurdenRateTables;
          case FolderCategory.CompositeRateTable:
            return context.Library.ResourceRateTables.CompositeRateTables;
          case FolderCategory.DirectRateTable:
            return context.Library.ResourceRateTables.DirectRateTables;
          case FolderCategory.EscalationRateTable:
            return context.Library.EscalationRateTables;
          case FolderCategory.ExchangeRateTable:
            return context.Library.ExchangeRateTables;
          case FolderCategory.FactorRateTable:
            return context.Library.FactorRateTables;
          case FolderCategory.Product:
            return context.Library.Products;
          case FolderCategory.Project:
            return context.Workspace.Projects;
          case FolderCategory.Proposal:
            return context.Workspace.Proposals;
          case FolderCategory.ScheduledRateTable:
            return context.Library.ScheduledRateTables;
          case FolderCategory.TitleTable:
            return context.Library.TitleTables;
          case FolderCategory.TMRateTable:
            return context.Library.ResourceRateTables.TMRateTables;
          case FolderCategory.TravelRateTable:
            return context.Library.TravelRateTables;
          case FolderCategory.WorkScheduleTable:
            return context.Library.WorkScheduleTables;
          case FolderCategory.CerTable:
            return context.Library.CerTables;
          case FolderCategory.ResourceSetTable:
            return context.Library.ResourceSetTables;
        }
        throw new InvalidOperationException();
      }

      /// <summary>
      /// Reads the backing fields rather than the public properties. The resource-rate-table cases
      /// return null when resourceRateTables is null, and CheckUpdatePermissions treats that as
      /// having no items to notify.
      /// </summary>
      private IBusinessObjectCollection<IFolderItem> GetItemRepositoryCore()
      {
        var context = this.ComponentContext;
        switch (this.Category)
        {
          case FolderCategory.Algorithm:
            return context.Library.algorithms;
          case FolderCategory.AssetTable:
            return context.Library.assetTables;
          case FolderCategory.BandRateTable:
            return context.Library.bandRateTables;
          case FolderCategory.BurdenRateTable:
            return context.Library.burdenRateTables;
          case FolderCategory.CompositeRateTable:
            return context.Library.resourceRateTables?.compositeRateTables;
          case FolderCategory.DirectRateTable:
            return context.Library.resourceRateTables?.directRateTables;
          case FolderCategory.EscalationRateTable:
            return context.Library.EscalationRateTables;
          case FolderCategory.ExchangeRateTable:
            return context.Library.exchangeRateTables;
          case FolderCategory.FactorRateTable:
            return context.Library.factorRateTables;
          case FolderCategory.Product:
            return context.Library.products;
          case FolderCategory.Project:
            return context.Workspace.projects;
          case FolderCategory.Proposal:
            return context.Workspace.proposals;
          case FolderCategory.ScheduledRateTable:
            return context.Library.scheduledRateTables;
          case FolderCategory.TitleTable:
            return context.Library.titleTables;
          case FolderCategory.TMRateTable:
            return context.Library.resourceRateTables?.tMRateTables;
          case FolderCategory.TravelRateTable:
            return context.Library.travelRateTables;
          case FolderCategory.WorkScheduleTable:
            return context.Library.workScheduleTables;
          case FolderCategory.CerTable:
            return context.Library.cerTables;
          case FolderCategory.ResourceSetTable:
            return context.Library.resourceSetTables;
        }
        throw new InvalidOperationException();
      }

      /// <summary>
      /// Global categories live in the workspace's global library, and all others live in the
      /// context's library.
      /// </summary>
      public static Library GetRepository(IComponentContext context, FolderCategory category)
      {
        return category.IsGlobal() ? context.Workspace.GlobalLibrary : context.Library;
      }

      #endregion

      #region AccessTags

      public AccessTagSet AccessTags { get { return this.CoreGetAccessTags(); } }

      public void SetAccessTags(SetBuffer<AccessTag> accessTags)
      {
        this.CoreSetAccessTags(accessTags);
      }

      #endregion

      #region Security

      /// <summary>
      /// When the collection does not apply security, the folder is treated as fully permitted
      /// throughout this region.
      /// </summary>
      internal bool ApplySecurity()
      {
        return this.parentCollection.ApplySecurity();
      }

      /// <summary>
      /// Access is always allowed without security. Otherwise it depends on the cached permission
      /// set.
      /// </summary>
      protected override bool AllowUserAccess()
      {
        return !this.ApplySecurity() || this.GetPermissionsCore().AllowAccess();
      }

      protected override void DemandUserAccessCore()
      {
        if (this.ApplySecurity())
          base.DemandUserAccessCore();
      }

      /// <summary>
      /// Under security, changing any target other than this folder's permission info or a folder
      /// also requires Access permission on this folder.
      /// </summary>
      protected override void DemandModifyContentPermissionCore(CoreComponent target)
      {
        base.DemandModifyContentPermissionCore(target);
        if (this.ApplySecurity() && !ReferenceEquals(target, this.permissionInfo) && !(target is Folder))
          this.GetSecurityController().DemandPermissions(this, PermissionSet.Access);
      }

      /// <summary>
      /// Null means not yet computed. Clearing it forces GetPermissionsCore to recompute on the
      /// next call.
      /// </summary>
      private PermissionSet? cachedPermissions;

      protected override PermissionSet GetPermissionsCore()
      {
        if (this.cachedPermissions.HasValue) return this.cachedPermissions.Value;

        var permissions = this.GetActualPermissions();
        this.cachedPermissions = permissions;
        return permissions;
      }

      /// <summary>
      /// The user's explicit entry on this folder wins when present, but it is voided when it lacks
      /// Access or the parent chain lacks Access. For example, an explicit grant under a parent
      /// without Access gives Empty. With no explicit entry, the parent's result is inherited, and
      /// a root folder falls back to the user's general folder permissions.
      /// </summary>
      private PermissionSet GetActualPermissions()
      {
        if (!this.ApplySecurity()) return PermissionSet.Full;

        if (!this.AllowUserAccessCore()) return PermissionSet.Empty;

        var user = this.ParentWorkspace.CurrentUser;

        var userFolderPermissions = this.permissionInfo.DataBuffer.GetPermissions(user);
        if (!userFolderPermissions.HasValue)
          return this.GetParentFolderPermissions();

        var permissions = userFolderPermissions.Value;
        if (!permissions.AllowAccess() || !this.GetParentFolderPermissions().AllowAccess())
          return PermissionSet.Empty;

        return permissions;
      }

      private PermissionSet GetParentFolderPermissions()
      {
        var parentFolder = this.dataBuffer.ParentFolder;
        // Recursion through GetPermissionsCore lets each ancestor reuse its cache instead of
        // walking the whole chain again.
        return (parentFolder != null) ? parentFolder.GetPermissionsCore() : this.ParentWorkspace.CurrentUser.GetFolderPermissions();
      }

      /// <summary>
      /// XOR of the new and old sets gives exactly the bits that changed. For example, if Access
      /// was held before and is now lost, the result contains Access. A folder that was never
      /// cached reports Empty, so it triggers no notifications.
      /// </summary>
      private PermissionSet UpdateCachedPermissions()
      {
        if (!this.cachedPermissions.HasValue) return PermissionSet.Empty;

        var oldPermissions = this.cachedPermissions.Value;
        var permissions = this.GetActualPermissions();
        this.cachedPermissions = permissions;

        return permissions ^ oldPermissions;
      }

      /// <summary>
      /// Returns false when this folder's permissions did not change. Otherwise it recomputes the
      /// descendants, raises their changes, and returns true.
      /// </summary>
      private bool CheckUpdatePermissions(bool contentChanged = false)
      {
        var difference = this.UpdateCachedPermissions();
        if (difference == PermissionSet.Empty) return false;

        var repository = this.GetItemRepositoryCore();
        // The set only exists when an item repository is available. A folder whose own Access bit
        // changed is recorded so that its items get notified.
        var componentsWithAccessChange = repository != null ? new SetBuffer<Folder>(0) : null;
        if (repository != null && (difference & PermissionSet.Access) != 0)
          componentsWithAccessChange.Add(this);

        // Each descendant's old value is saved and its cache cleared before any event fires, so
        // any recomputation sees this folder's new permissions.
        var connectedComponents = new DequeBuffer<(Folder folder, PermissionSet permissions)>(0);

        // Update permissions on all inherited folders:
        foreach (var connectedComponent in this.parentCollection.items)
        {
          // Descendants that were never cached are skipped, since nothing could have observed
          // their old permissions.
          if (ReferenceEquals(connectedComponent, this)) continue;
          if (!this.IsParentOfCore(connectedComponent)) continue; // check inheritance
          if (!connectedComponent.cachedPermissions.HasValue) continue;

          connectedComponents.Add((connectedComponent, connectedComponent.cachedPermissions.Value));
          connectedComponent.cachedPermissions = null;
        }

        // Raise changes on affected components:
        if (contentChanged)
          this.OnChangedCore();
        else
          this.RaiseOnChanged();

        // Recomputes each descendant and compares the result with its saved old value. Only actual
        // changes raise events, and only a changed Access bit adds the folder to the access set.
        foreach (var (connectedComponent, oldPermissions) in connectedComponents)
        {
          var permissionChange = connectedComponent.GetPermissionsCore() ^ oldPermissions;
          if (permissionChange == PermissionSet.Empty) continue;

          if (repository != null && (permissionChange & PermissionSet.Access) != 0)
            componentsWithAccessChange.Add(connectedComponent);

          connectedComponent.RaiseOnChanged();
        }

        // Update lock states of all folder-items in affected folders:
        if (componentsWithAccessChange.Count != 0)
          foreach (var item in repository.ItemsCore())
          {
            // Only an item's direct parent is checked. This still covers every level, because
            // every descendant folder whose Access changed was added to the set as well.
            var folder = item.ParentFolder;
            if (folder != null && componentsWithAccessChange.Contains(folder))
              item.Component.RaiseOnChanged();
          }

        return true;
      }

      internal void OnPermissionInfoChanged()
      {
        // Any change to the stored permission entries triggers a recomputation and the related
        // notifications.
        this.CheckUpdatePermissions();
      }

      /// <summary>
      /// Drops the cache and registers this folder with the context, except when security is off,
      /// the folder is being edited, or the permissions were never computed.
      /// </summary>
      internal override void OnCurrentUserAllowedTagsChanging(CurrentUserAllowedTagsChangeContext context)
      {
        if (!this.ApplySecurity()) return;
        if (this.IsEditing()) return;
        if (!this.cachedPermissions.HasValue) return;

        context.Add(this);
        this.cachedPermissions = null;
      }

      /// <summary>
      /// When permissions changed, CheckUpdatePermissions has already raised the base notification
      /// through OnChangedCore. Otherwise it is raised here, so it fires exactly once.
      /// </summary>
      protected override void OnChanged()
      {
        if (!this.CheckUpdatePermissions(contentChanged: true))
          this.OnChangedCore();
      }

      #endregion

      #region Debug

      /// <summary>
      /// Produces, for example, Name: "Rates" Parent: "Labor" followed by the state text, with
      /// (none) shown for a root folder.
      /// </summary>
      protected override string CoreDebugDisplay()
      {
        return string.Concat("Name: \"", this.Name, "\"",
          " Parent: ", this.ParentFolder != null ? string.Concat("\"", this.ParentFolder.Name, "\"") : "(none)",
          " ", this.DebugDisplay_State());
      }

      #endregion
    }
}
