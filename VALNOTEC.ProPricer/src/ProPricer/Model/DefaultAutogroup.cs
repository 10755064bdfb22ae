/*
 * Models a default autogroup entry owned by ProposalDefaults, together with the ordered collection
 * that holds such entries. An entry names a resource group and carries flags, a position and a
 * task type. UpdateContent loads the ResourceGroupId and Flags from the DTO into the in-memory
 * dataBuffer, and PushContent writes them back. The public properties read and write the buffer
 * through shared singleton property descriptors. One of these descriptors requires the resource
 * group to be listed in the parent's CerTable. The collection is read-only while the parent has no
 * CerTable, and callers can reorder its items.
 */
using System;

using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;

using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;


namespace VALNOTEC.ProPricer.Model
{
  [BODescriptorType(typeof(DefaultAutogroup.Descriptor))]
  public sealed class DefaultAutogroup : ChildEntity<ProposalDefaults, DefaultAutogroupCollection, DefaultAutogroup, DefaultAutogroupData, DefaultAutogroupDataBuffer, BOEditContext<DefaultAutogroupDataBuffer>>.BMObject
  {
    #region Constructor

    private DefaultAutogroup()
    {
    }

    #endregion

    #region GetComponentTitle

    protected override String GetComponentTitle()
    {
      // The title shown for the entry is the name of its resource group.
      return ResourceGroup.GetNameOrDefault();
    }

    #endregion

    #region Initialization

    protected override void OnInitializeNew()
    {
      base.OnInitializeNew();

      // New entries start positioned after the existing groups.
      dataBuffer.Position = AutogroupPosition.AfterExistingGroups;
    }

    #endregion
    #region UpdateContent

    protected override void UpdateContent(DefaultAutogroupData source)
    {
      // The stored id is resolved through LibraryEntityManager, so the buffer holds the
      // ResourceGroup entity rather than a raw id.
      dataBuffer.ResourceGroup = LibraryEntityManager.ResourceGroup.Resolve(source.ResourceGroupId);
      dataBuffer.Flags = source.Flags;
    }

    #endregion
    #region PushContent

    protected override void PushContent(ref DefaultAutogroupData target)
    {
      // ResourceGroup is dereferenced here, so this step depends on it being set; the
      // required-property rule below and CoreIsRequired express that requirement.
      target.ResourceGroupId = dataBuffer.ResourceGroup.Id;
      target.Flags = dataBuffer.Flags;
    }

    #endregion

    #region DataEquals

    protected override bool DataEquals(DefaultAutogroupDataBuffer x, DefaultAutogroupDataBuffer y)
    {
      // Two buffers count as equal when they reference the same ResourceGroup instance and have
      // equal Flags; no other fields are compared.
      return
        ReferenceEquals(x.ResourceGroup, y.ResourceGroup) &&
        x.Flags == y.Flags;
    }

    #endregion

    #region ValidationRules

    /// <summary>
    /// A single static rule array is shared by every instance; ResourceGroup is the only required
    /// property.
    /// </summary>
    private static readonly BOValidationRule[] rules =
    {
      new BORequiredPropertyRule(Properties.ResourceGroupProperty.GetDescriptor()),
    };

    protected override BOValidationRule[] GetValidationRules()
    {
      return rules;
    }

    #endregion

    #region Properties

    public ResourceGroup ResourceGroup
    {
      get { return Properties.ResourceGroupProperty.GetDescriptor().GetValue(this); }
      set { Properties.ResourceGroupProperty.GetDescriptor().SetValue(this, value); }
    }

    public AutogroupPosition Position
    {
      get { return Properties.PositionProperty.GetDescriptor().GetValue(this); }
      set { Properties.PositionProperty.GetDescriptor().SetValue(this, value); }
    }

    public AutogroupTaskType TaskType
    {
      get { return Properties.TaskTypeProperty.GetDescriptor().GetValue(this); }
      set { Properties.TaskTypeProperty.GetDescriptor().SetValue(this, value); }
    }

    #endregion

    #region Descriptors

    /// <summary>
    /// Maps property ids to their shared descriptors; any id not matched here, TaskType among them,
    /// falls through to the base lookup.
    /// </summary>
    private sealed class Descriptor : BODescriptor
    {
      public sealed override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
      {
        if (propertyId == PropertyIds.ResourceGroup)
          return Properties.ResourceGroupProperty.GetDescriptor();

        else if (propertyId == PropertyIds.Position)
          return Properties.PositionProperty.GetDescriptor();

        return base.GetPropertyDescriptor(propertyId);
      }
    }

    public sealed new class Properties : BusinessObject.Properties
    {
      #region Constructor

      private Properties()
      {
      }

      #endregion

      #region ResourceGroupProperty

      public sealed class ResourceGroupProperty : BOReferencePropertyDescriptor<DefaultAutogroup, ResourceGroup>
      {
        /// <summary>
        /// One shared instance per descriptor class: the constructor is private and GetDescriptor
        /// always returns this instance.
        /// </summary>
        private static readonly ResourceGroupProperty sharedDescriptor = new ResourceGroupProperty();

        public static ResourceGroupProperty GetDescriptor()
        {
          return sharedDescriptor;
        }

        private ResourceGroupProperty()
          : base(PropertyIds.ResourceGroup)
        {
        }

        protected override BOPropertyAttribute<Boolean> CoreIsRequired(IComponentContext context)
        {
          return true;
        }

        protected override BOPropertyValue<ResourceGroup> CoreGetValue(DefaultAutogroup component)
        {
          return component.dataBuffer.ResourceGroup;
        }

        /// <summary>
        /// Base validation runs first. The value is then looked up among the parent's CerTable
        /// elements, and a null result from Find means the group is not in that table, so the
        /// assignment throws before CoreSetValue runs.
        /// </summary>
        protected override void EnsureValidValue(DefaultAutogroup component, BOPropertyValue<ResourceGroup> value)
        {
          base.EnsureValidValue(component, value);

          if (component.Parent.CerTable.Elements.Find(value.Value) == null)
            throw new BOPropertyException(component, this, BOPropertyExceptionMessage.ResGroup_NotInProposalDefaultsCerTable);
        }

        protected override void CoreSetValue(DefaultAutogroup component, BOPropertyValue<ResourceGroup> value)
        {
          component.dataBuffer.ResourceGroup = value.Value;
        }
      }

      #endregion
      #region PositionProperty

      /// <summary>
      /// Follows the same singleton pattern as ResourceGroupProperty, for the Position enum, with
      /// no extra validation.
      /// </summary>
      public sealed class PositionProperty : BOEnumPropertyDescriptor<DefaultAutogroup, AutogroupPosition>
      {
        private static readonly PositionProperty sharedDescriptor = new PositionProperty();

        public static PositionProperty GetDescriptor()
        {
          return sharedDescriptor;
        }

        private PositionProperty()
          : base(PropertyIds.Position)
        {
        }

        protected override BOPropertyValue<AutogroupPosition> CoreGetValue(DefaultAutogroup component)
        {
          return component.dataBuffer.Position;
        }

        protected override void CoreSetValue(DefaultAutogroup component, BOPropertyValue<AutogroupPosition> value)
        {
          component.dataBuffer.Position = value.Value;
        }
      }

      #endregion
      #region TaskTypeProperty

      /// <summary>
      /// Follows the same singleton pattern for TaskType; it reads and writes the buffer directly,
      /// with no extra validation.
      /// </summary>
      public sealed class TaskTypeProperty : BOEnumPropertyDescriptor<DefaultAutogroup, AutogroupTaskType>
      {
        private static readonly TaskTypeProperty sharedDescriptor = new TaskTypeProperty();

        public static TaskTypeProperty GetDescriptor()
        {
          return sharedDescriptor;
        }

        private TaskTypeProperty()
          : base(PropertyIds.TaskType)
        {
        }

        protected override BOPropertyValue<AutogroupTaskType> CoreGetValue(DefaultAutogroup component)
        {
          return component.dataBuffer.TaskType;
        }

        protected override void CoreSetValue(DefaultAutogroup component, BOPropertyValue<AutogroupTaskType> value)
        {
          component.dataBuffer.TaskType = value.Value;
        }
      }

      #endregion
    }

    #endregion
  }

  public sealed class DefaultAutogroupCollection : ChildEntity<ProposalDefaults, DefaultAutogroupCollection, DefaultAutogroup, DefaultAutogroupData, DefaultAutogroupDataBuffer, BOEditContext<DefaultAutogroupDataBuffer>>.BMCollection
  {
    #region Constructor

    private DefaultAutogroupCollection()
    {
    }

    #endregion

    #region IsReadOnlyCore

    /// <summary>
    /// The collection stays read-only until the parent ProposalDefaults has a CerTable, which
    /// matches the rule that every resource group must come from that table.
    /// </summary>
    protected override Boolean IsReadOnlyCore()
    {
      return Parent.CerTable == null;
    }

    #endregion

    /// <summary>
    /// Item order is preserved rather than left to the base collection's default ordering.
    /// </summary>
    protected override Boolean KeepItemOrder()
    {
      return true;
    }

    /// <summary>
    /// Reorders the items by the integer that the provider returns for each one, using the base
    /// UpdateItemOrder.
    /// </summary>
    public void UpdateCalculationOrder(Func<DefaultAutogroup, Int32> provider)
    {
      UpdateItemOrder(provider);
    }
  }
}
