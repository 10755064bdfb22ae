/*
 * Holds a workspace's company name and location as a single locked, editable entity that shares
 * the workspace's id. Initialize must run first: it stores the owning workspace, copies its id and
 * pulls master data through the data manager into the base entity. UpdateContent and PushContent
 * move Name, Id and Location between the stored data object and the edit buffer. The public
 * properties read and write that buffer through shared nested descriptors. UpdateModificationFlags
 * marks master data as modified whenever the buffer no longer matches the original buffer kept by
 * the edit context.
 */
#region Using Directives

using System;

using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;

using ESC = VALNOTEC.Core;

#endregion

namespace VALNOTEC.ProPricer.Model {

  #region CompanyInfo

  [BODescriptorType(typeof(Descriptor))]
  [BMSingleton]
  [BMRedirectParent]
  public sealed class CompanyInfo : BusinessEntity<CompanyInfoData, CompanyInfoDataBuffer, BOEditContext<CompanyInfoDataBuffer>>, IParentContent, IEditableNameProvider {
    /// <summary>
    /// The owning workspace, set once in Initialize and returned by Parent, ParentEntity and
    /// GetParentObject.
    /// </summary>
    private Workspace parent;

    /// <summary>
    /// Private, so code outside the class cannot create an instance with new; id, parent and
    /// content stay unset until Initialize runs.
    /// </summary>
    private CompanyInfo() { }

    #region Initialization

    /// <summary>
    /// Order matters: id must be copied from the workspace before PullContent, because PullContent
    /// fetches data by id, and the base only receives content after that fetch.
    /// </summary>
    internal void Initialize(Workspace parent) {
      this.parent = parent;
      OnPreInitialize();
      id = parent.Id;
      base.Initialize(PullContent(CoreDataFlags.Master));
    }

    public static BODescriptor GetDescriptor() {
      return BODescriptor.GetDescriptor<CompanyInfo>();
    }

    /// <summary>
    /// Returns the same descriptor as the static GetDescriptor, so static and instance lookups
    /// agree.
    /// </summary>
    protected override BODescriptor GetComponentDescriptor() {
      return GetDescriptor();
    }

    #endregion

    #region Parent

    public Workspace Parent {
      get { return parent; }
    }

    /// <summary>
    /// The entity hangs directly off the workspace and belongs to no collection, so both collection
    /// accessors return null.
    /// </summary>
    public ESC.Null ParentCollection {
      get { return null; }
    }

    internal Workspace ParentEntity {
      get { return parent; }
    }

    protected sealed override CoreObject GetParentObject() {
      return parent;
    }

    protected sealed override CoreCollection GetParentCollection() {
      return null;
    }

    #endregion

    #region DataManager

    /// <summary>
    /// Keyed by the same id that PullContent reads, so saved data goes back to the record it was
    /// loaded from.
    /// </summary>
    internal sealed override Modification GetUpdateCommand(CompanyInfoData data) {
      return Modification.UpdateEntity<CompanyInfo, CompanyInfoData>(id, data);
    }

    protected sealed override CompanyInfoData PullContent(CoreDataFlags flags) {
      return DataManager.GetEntityData<CompanyInfo, CompanyInfoData>(id, flags);
    }

    /// <summary>
    /// Only master data is handled, which matches the flag used in Initialize and in
    /// UpdateModificationFlags.
    /// </summary>
    internal override CoreDataFlags SupportedDataFlags {
      get { return CoreDataFlags.Master; }
    }

    #endregion

    #region Locking

    protected sealed override bool IsLockable() {
      return true;
    }

    /// <summary>
    /// One lock per entity type and id, so each workspace's company info is locked on its own.
    /// </summary>
    protected sealed override LockKey GetLockKey() {
      return LockKey.Create<CompanyInfo>(id);
    }

    #endregion

    #region Content

    /// <summary>
    /// Nothing to default for a new instance; all values come from pulled data.
    /// </summary>
    protected override void OnInitializeNew() { }

    /// <summary>
    /// Name is stored as Text in the data object and as string in the buffer, so it is cast in each
    /// direction here and in PushContent.
    /// </summary>
    protected override void UpdateContent(CompanyInfoData source) {
      dataBuffer.Name = (string)source.Name;
      dataBuffer.Id = source.Id;
      dataBuffer.Location = source.Location;
    }

    protected override void PushContent(CompanyInfoData target) {
      target.Name = (Text)dataBuffer.Name;
      target.Id = dataBuffer.Id;
      target.Location = dataBuffer.Location;
    }

    /// <summary>
    /// Only Name, Id and Location are compared; Location uses its own == operator.
    /// </summary>
    private static bool MasterDataEquals(CompanyInfoDataBuffer x, CompanyInfoDataBuffer y) {
      return x.Name == y.Name && x.Id == y.Id && x.Location == y.Location;
    }

    /// <summary>
    /// For example, if Name is changed from "A" to "B", the flag is set; if it is changed back to
    /// "A", the buffers match again and the flag is cleared.
    /// </summary>
    protected override void UpdateModificationFlags() {
      editContext.SetModificationFlags(CoreDataFlags.Master, !MasterDataEquals(dataBuffer, editContext.OriginalDataBuffer));
    }

    #endregion

    #region Changed

    public event EventHandler Changed;

    /// <summary>
    /// The base handling runs first, then subscribers, and only when at least one handler is
    /// attached.
    /// </summary>
    protected override void OnChanged() {
      base.OnChanged();
      if (Changed != null) Changed.SafeInvoke(this);
    }

    #endregion

    #region Validation

    protected override BOValidationRule[] GetValidationRules() {
      return rules;
    }

    /// <summary>
    /// One rule, shared by every instance: Name must be set.
    /// </summary>
    private static readonly BOValidationRule[] rules = new BOValidationRule[] {
      new BORequiredPropertyRule(NameProperty.GetDescriptor())
    };

    #endregion

    #region Properties

    /// <summary>
    /// Unlike the other properties, Id is read-only and bypasses the descriptors; it reads the
    /// buffer inside the workspace's synchronization scope, after the workspace confirms it is
    /// accessible.
    /// </summary>
    public short Id {
      get {
        using (Parent.OpenSynchronizationScope()) {
          Parent.EnsureIsAccessible();
          return DataBuffer.Id;
        }
      }
    }

    /// <summary>
    /// Each property goes through the same shared descriptor that Descriptor returns for its id, so
    /// direct access and lookup by id use the same read and write path.
    /// </summary>
    public string Name {
      get { return NameProperty.GetDescriptor().GetValue(this); }
      set { NameProperty.GetDescriptor().SetValue(this, value); }
    }

    public string Address {
      get { return AddressProperty.GetDescriptor().GetValue(this); }
      set { AddressProperty.GetDescriptor().SetValue(this, value); }
    }

    public string Address2 {
      get { return Address2Property.GetDescriptor().GetValue(this); }
      set { Address2Property.GetDescriptor().SetValue(this, value); }
    }

    public string City {
      get { return CityProperty.GetDescriptor().GetValue(this); }
      set { CityProperty.GetDescriptor().SetValue(this, value); }
    }

    public string Zip {
      get { return ZipProperty.GetDescriptor().GetValue(this); }
      set { ZipProperty.GetDescriptor().SetValue(this, value); }
    }

    public CountryCode Country {
      get { return CountryProperty.GetDescriptor().GetValue(this); }
      set { CountryProperty.GetDescriptor().SetValue(this, value); }
    }

    public string State {
      get { return StateProperty.GetDescriptor().GetValue(this); }
      set { StateProperty.GetDescriptor().SetValue(this, value); }
    }

    #endregion

    #region Descriptor

    /// <summary>
    /// Maps each property id to its shared descriptor; ids not listed here fall through to the base
    /// lookup.
    /// </summary>
    private sealed class Descriptor : BODescriptor {
      public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId) {
        if (propertyId == PropertyIds.Name) return NameProperty.GetDescriptor();
        if (propertyId == PropertyIds.Address) return AddressProperty.GetDescriptor();
        if (propertyId == PropertyIds.Address2) return Address2Property.GetDescriptor();
        if (propertyId == PropertyIds.City) return CityProperty.GetDescriptor();
        if (propertyId == PropertyIds.State) return StateProperty.GetDescriptor();
        if (propertyId == PropertyIds.Zip) return ZipProperty.GetDescriptor();
        if (propertyId == PropertyIds.Country) return CountryProperty.GetDescriptor();

        return base.GetPropertyDescriptor(propertyId);
      }
    }
    #endregion

    #region NameProperty

    public sealed class NameProperty : BOPlainTextPropertyDescriptor<CompanyInfo> {
      public static NameProperty GetDescriptor() {
        return sharedDescriptor;
      }

      private NameProperty() : base(PropertyIds.Name) { }

      /// <summary>
      /// Name is required and limited to 100 characters.
      /// </summary>
      protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context) {
        return true;
      }
      protected override int CoreGetMaxLength(IComponentContext context) {
        return 100;
      }

      protected override BOPropertyValue<string> CoreGetValue(CompanyInfo component) {
        return component.DataBuffer.Name;
      }
      protected override void CoreSetValue(CompanyInfo component, BOPropertyValue<string> value) {
        component.DataBuffer.Name = value.Value;
      }

      /// <summary>
      /// A single instance per property, created once and returned by GetDescriptor.
      /// </summary>
      private static readonly NameProperty sharedDescriptor = new NameProperty();
    }

    #endregion

    #region AddressProperty

    /// <summary>
    /// This descriptor and the ones below all read and write fields of the buffer's Location rather
    /// than fields of the buffer itself.
    /// </summary>
    public sealed class AddressProperty : BOAddressPropertyDescriptor<CompanyInfo> {
      public static AddressProperty GetDescriptor() {
        return sharedDescriptor;
      }

      private AddressProperty() : base(null) { }

      protected override BOPropertyValue<string> CoreGetValue(CompanyInfo component) {
        return component.DataBuffer.Location.Address;
      }
      protected override void CoreSetValue(CompanyInfo component, BOPropertyValue<string> value) {
        component.DataBuffer.Location.Address = value.Value;
      }

      private static readonly AddressProperty sharedDescriptor = new AddressProperty();
    }

    #endregion

    #region Address2Property

    public sealed class Address2Property : BOAddressPropertyDescriptor<CompanyInfo> {
      public static Address2Property GetDescriptor() {
        return sharedDescriptor;
      }

      private Address2Property() : base(PropertyIds.Address2) { }

      protected override BOPropertyValue<string> CoreGetValue(CompanyInfo component) {
        return component.DataBuffer.Location.Address2;
      }
      protected override void CoreSetValue(CompanyInfo component, BOPropertyValue<string> value) {
        component.DataBuffer.Location.Address2 = value.Value;
      }

      private static readonly Address2Property sharedDescriptor = new Address2Property();
    }

    #endregion

    #region CityProperty

    public sealed class CityProperty : BOCityPropertyDescriptor<CompanyInfo> {
      public static CityProperty GetDescriptor() {
        return sharedDescriptor;
      }

      private CityProperty() : base(null) { }

      protected override BOPropertyValue<string> CoreGetValue(CompanyInfo component) {
        return component.DataBuffer.Location.City;
      }
      protected override void CoreSetValue(CompanyInfo component, BOPropertyValue<string> value) {
        component.DataBuffer.Location.City = value.Value;
      }

      private static readonly CityProperty sharedDescriptor = new CityProperty();
    }

    #endregion

    #region StateProperty

    public sealed class StateProperty : BOStatePropertyDescriptor<CompanyInfo> {
      public static StateProperty GetDescriptor() {
        return sharedDescriptor;
      }

      private StateProperty() : base(null) { }

      protected override BOPropertyValue<string> CoreGetValue(CompanyInfo component) {
        return component.DataBuffer.Location.State;
      }
      protected override void CoreSetValue(CompanyInfo component, BOPropertyValue<string> value) {
        component.DataBuffer.Location.State = value.Value;
      }

      private static readonly StateProperty sharedDescriptor = new StateProperty();
    }

    #endregion

    #region ZipProperty

    public sealed class ZipProperty : BOZipPropertyDescriptor<CompanyInfo> {
      public static ZipProperty GetDescriptor() {
        return sharedDescriptor;
      }

      private ZipProperty() : base(null) { }

      protected override BOPropertyValue<string> CoreGetValue(CompanyInfo component) {
        return component.DataBuffer.Location.Zip;
      }
      protected override void CoreSetValue(CompanyInfo component, BOPropertyValue<string> value) {
        component.DataBuffer.Location.Zip = value.Value;
      }

      private static readonly ZipProperty sharedDescriptor = new ZipProperty();
    }

    #endregion

    #region CountryProperty

    /// <summary>
    /// The only location property typed as CountryCode rather than string.
    /// </summary>
    public sealed class CountryProperty : BOCountryPropertyDescriptor<CompanyInfo> {
      public static CountryProperty GetDescriptor() {
        return sharedDescriptor;
      }

      private CountryProperty() : base(null) { }

      protected override BOPropertyValue<CountryCode> CoreGetValue(CompanyInfo component) {
        return component.DataBuffer.Location.Country;
      }
      protected override void CoreSetValue(CompanyInfo component, BOPropertyValue<CountryCode> value) {
        component.DataBuffer.Location.Country = value.Value;
      }

      private static readonly CountryProperty sharedDescriptor = new CountryProperty();
    }

    #endregion
  }

  #endregion
}
