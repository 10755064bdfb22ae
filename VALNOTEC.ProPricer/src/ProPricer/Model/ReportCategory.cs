/*
 * Manages report categories under ReportDefaults. A category is either a system category, built
 * from SystemReportCategory.Items when the collection initializes, or a user-created one. A system
 * category takes its id and name from its source, is flagged Persistent, and can be neither edited
 * nor deleted; Type is worked out from whether Source is set. Name is the only data field; it
 * moves between the DTO and the buffer and must be present and unique. The usage info for a system
 * category lists every SystemReport that points to its source.
 */
using System;
using System.Collections.Generic;

using VALNOTEC.Core.Collections;

using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using DequeBuffer = VALNOTEC.Core.Collections.DequeBuffer<VALNOTEC.ProPricer.Data.Core.ObjectUsageAreaInfo>;


namespace VALNOTEC.ProPricer.Model
{
  [BODescriptorType(typeof(ReportCategory.Descriptor))]
  [BOBaseModelType(typeof(BOBaseModel.List))]
  public sealed class ReportCategory : UniqueNamedEntity<ReportDefaults, ReportCategoryCollection, ReportCategory, ReportCategoryData, ReportCategoryDataBuffer, BOEditContext<ReportCategoryDataBuffer>>.BMObject, IEditableNameProvider
  {
    #region Constructor

    private ReportCategory()
    {
    }

    /// <summary>
    /// Runs between BeginInitialize and EndInitialize. It flags the object Persistent and copies
    /// the id and name from the system source instead of loading them from a DTO.
    /// </summary>
    internal void Initialize(SystemReportCategory source)
    {
      BeginInitialize();

      SetStateFlags(StateFlags.Persistent, true);

      // Source must be set, because Type, IsEditableCore, IsDeletableCore and the usage info all
      // depend on it.
      Source = source;

      id = source.Id;

      dataBuffer.DataFlags = SupportedDataFlags;
      dataBuffer.Name = source.Name;

      EndInitialize();
    }

    #endregion

    #region Initialization

    protected override void OnInitializeNew()
    {
      base.OnInitializeNew();

      // New user categories start with an empty name rather than null.
      dataBuffer.Name = String.Empty;
    }

    #endregion
    #region UpdateContent

    protected override void UpdateContent(ReportCategoryData source)
    {
      dataBuffer.Name = source.Name;
    }

    #endregion
    #region PushContent

    protected override void PushContent(ReportCategoryData target)
    {
      target.Name = dataBuffer.Name;
    }

    #endregion

    #region UpdateModificationFlags

    protected override void UpdateModificationFlags()
    {
      // The Master modification flag is set only when Name differs from the original buffer, since
      // Name is the only field compared.
      editContext.SetModificationFlags(CoreDataFlags.Master, !MasterDataEquals(dataBuffer, editContext.OriginalDataBuffer));
    }

    private static bool MasterDataEquals(ReportCategoryDataBuffer x, ReportCategoryDataBuffer y)
    {
      return x.Name == y.Name;
    }

    #endregion

    #region IsEditable

    protected override bool IsDeletableCore()
    {
      // A system category is never deletable, whatever the base class allows; IsEditableCore below
      // applies the same rule to editing.
      return Type != SourceType.System && base.IsDeletableCore();
    }

    protected override bool IsEditableCore()
    {
      return Type != SourceType.System && base.IsEditableCore();
    }

    #endregion
    #region ValidationRules

    private static readonly BOValidationRule[] rules =
    {
      new BORequiredPropertyRule(NameProperty.GetDescriptor()), new BOUniqueNameRule(NameProperty.GetDescriptor()),
    };

    protected override BOValidationRule[] GetValidationRules()
    {
      return rules;
    }

    #endregion

    #region Properties

    public String Name
    {
      get { return NameProperty.GetDescriptor().GetValue(this); }
      set { NameProperty.GetDescriptor().SetValue(this, value); }
    }

    public SourceType Type
    {
      // A null Source means a user category, and any other value means a system category.
      get { return Source == null ? SourceType.User : SourceType.System; }
    }

    public SystemReportCategory Source { get; private set; }

    #endregion

    #region Descriptors

    private sealed class Descriptor : BODescriptor
    {
      public sealed override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
      {
        if (propertyId == PropertyIds.Name)
          return NameProperty.GetDescriptor();

        return base.GetPropertyDescriptor(propertyId);
      }
    }

    public sealed class NameProperty : BONamePropertyDescriptor<ReportCategory>
    {
      private static readonly NameProperty sharedDescriptor = new NameProperty();

      public static NameProperty GetDescriptor()
      {
        return sharedDescriptor;
      }

      private NameProperty()
      {
      }

      protected override BOPropertyValue<String> CoreGetValue(ReportCategory component)
      {
        return component.dataBuffer.Name;
      }

      protected override void CoreSetValue(ReportCategory component, BOPropertyValue<String> value)
      {
        component.dataBuffer.Name = value.Value;
      }
    }

    #endregion

    #region GetUsageInfo

    private sealed class UsageInfo : StandardObjectUsageInfo
    {
      public UsageInfo(ReportCategory target)
        : base(target)
      {
      }

      /// <summary>
      /// For a system category, this scans every SystemReport and records each one whose Category
      /// is the same instance as Source. The first match picks the RegularReport entry: an entry of
      /// that type already in info is reused, or else a new one is built with a column container
      /// typed from the location descriptor and appended. Each match then adds a row of name,
      /// description and id. For example, three matching reports and no existing entry give one new
      /// entry with three rows.
      /// </summary>
      protected override void PostProcess(ref DequeBuffer info)
      {
        var target = (ReportCategory)Target;

        if (target.Source != null)
        {
          var usageInfo = new ObjectUsageAreaInfo { Type = CoreComponentType.RegularReport };

          foreach (SystemReport sourceReport in SystemReport.Items)
          {
            if (ReferenceEquals(sourceReport.Category, target.Source))
            {
              // Only true until the first match; after that, usageInfo is the chosen entry and
              // later matches add rows straight to it.
              if (usageInfo.LocationInfo == null)
              {
                var propertySet = ObjectUsageLocationDescriptor.GetProperties(usageInfo.Type);

                int existingIndex = -1;
                for (int i = 0; i < info.Count; i++)
                {
                  if (info[i].Type == usageInfo.Type)
                  {
                    existingIndex = i; break;
                  }
                }

                if (existingIndex >= 0)
                {
                  usageInfo = info[existingIndex];
                }
                else
                {
                  usageInfo.LocationInfo = new GenericDataContainer(
                    Algorithms.ToArray(System.Linq.Enumerable.Select(propertySet, p => p.DataType)));

                  info.Add(usageInfo);
                }
              }

              usageInfo.LocationInfo.AddItem(new IDataField[]
              {
                new StringField { Value = sourceReport.Name },
                new StringField { Value = sourceReport.Description },
                new GuidField { Value = sourceReport.Id },
              });
            }
          }
        }

        // The base post-processing runs last, so it sees the rows added above.
        base.PostProcess(ref info);
      }
    }

    protected override ObjectUsageInfo GetUsageInfoCore()
    {
      return new UsageInfo(this);
    }

    #endregion
  }

  public sealed class ReportCategoryCollection : UniqueNamedEntity<ReportDefaults, ReportCategoryCollection, ReportCategory, ReportCategoryData, ReportCategoryDataBuffer, BOEditContext<ReportCategoryDataBuffer>>.BMCollection
  {
    #region Constructor

    private ReportCategoryCollection()
    {
    }

    #endregion

    #region Initialization

    /// <summary>
    /// Creates one ReportCategory for each system category before the base initialization runs.
    /// Custom holds the category whose key is Keys.Custom, and stays null if no source has that
    /// key.
    /// </summary>
    protected override void OnInitialize()
    {
      foreach (SystemReportCategory sourceCategory in SystemReportCategory.Items)
      {
        var category = CreateItem();
        category.Initialize(sourceCategory);
        AddItem(category);

        if (sourceCategory.Key == SystemReportCategory.Keys.Custom)
          Custom = category;
      }

      base.OnInitialize();
    }

    #endregion

    #region Properties

    public ReportCategory Custom { get; private set; }

    #endregion
  }
}
