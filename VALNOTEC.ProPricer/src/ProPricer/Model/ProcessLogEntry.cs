namespace VALNOTEC.ProPricer.Model
{
  using System;
  using System.ComponentModel;
  using System.Diagnostics;
  using VALNOTEC.Core;
  using VALNOTEC.ProPricer.Data;
  using VALNOTEC.ProPricer.Data.Core.DTO;
  using VALNOTEC.ProPricer.General;
  using Model.Core;
  using Model.Core.DataBuffers;
  using Model.Core.EntityModels;
  using Model.General;

  [BODescriptorType(typeof(Descriptor))]
  [BMCollectionIsAutoLoadable(true)]
  public sealed class ProcessLogEntry : BusinessEntity<Proposal, ProcessLogEntryCollection, ProcessLogEntry, ProcessLogEntryData, ProcessLogEntryDataBuffer, BOEditContext<ProcessLogEntryDataBuffer>>.BMObject,
    ICurrencyProvider
  {
    private ProcessLogEntry()
    {
    }

    protected override void OnInitializeNew()
    {
      base.OnInitializeNew();
      this.UpdateContent((ProcessLogEntryData)this.editContext.InitializationState);
    }

    protected override void UpdateContent(ProcessLogEntryData source)
    {
      User user = source.UserId.HasValue ? (this.ParentProposal.Parent.Users.Resolve(source.UserId.Value)) : null;
      this.dataBuffer.User = user;
      this.dataBuffer.UserName = user?.Name ?? source.UserName;
      this.dataBuffer.UserDescription = user?.Description ?? source.UserDescription;
      this.dataBuffer.Process = source.Process;
      this.dataBuffer.Time = source.Time.ToLocalTime();
      this.dataBuffer.OldHours = source.OldHours;
      this.dataBuffer.OldDirectCost = source.OldDirectCost;
      this.dataBuffer.OldPrice = source.OldPrice;
      this.dataBuffer.NewHours = source.NewHours;
      this.dataBuffer.NewDirectCost = source.NewDirectCost;
      this.dataBuffer.NewPrice = source.NewPrice;
      this.dataBuffer.Currency = this.ParentProposal.Parent.Currencies.Resolve(source.CurrencyId);
      this.dataBuffer.Comments = source.Comments;
    }

    protected override void PushContent(ProcessLogEntryData target)
    {
      target.UserId = this.dataBuffer.User?.Id;
      target.UserName = this.dataBuffer.ActualUserName;
      target.UserDescription = this.dataBuffer.ActualUserDescription;
      target.Process = this.dataBuffer.Process;
      target.Time = this.dataBuffer.Time.ToUniversalTime();
      target.OldHours = this.dataBuffer.OldHours;
      target.OldDirectCost = this.dataBuffer.OldDirectCost;
      target.OldPrice = this.dataBuffer.OldPrice;
      target.NewHours = this.dataBuffer.NewHours;
      target.NewDirectCost = this.dataBuffer.NewDirectCost;
      target.NewPrice = this.dataBuffer.NewPrice;
      target.CurrencyId = this.dataBuffer.Currency.Id;
      target.Comments = this.dataBuffer.Comments;
    }

    protected sealed override BOValidationRule[] GetValidationRules()
    {
      return Array<BOValidationRule>.Empty;
    }

    protected override bool IsEditableCore()
    {
      return false;
    }

    protected override bool IsDeletableCore()
    {
      return false;
    }

    public ProposalProcess Process => Properties.ProcessProperty.GetDescriptor().GetValue(this);

    public User User => Properties.UserProperty.GetDescriptor().GetValue(this);

    public string UserName => Properties.UserNameProperty.GetDescriptor().GetValue(this);

    public string UserDescription => Properties.UserDescriptionProperty.GetDescriptor().GetValue(this);

    public DateTime Time => Properties.TimeProperty.GetDescriptor().GetValue(this);

    public double OldHours => Properties.OldHoursProperty.GetDescriptor().GetValue(this);

    public double OldDirectCost => Properties.OldDirectCostProperty.GetDescriptor().GetValue(this);

    public double OldPrice => Properties.OldPriceProperty.GetDescriptor().GetValue(this);

    public double NewHours => Properties.NewHoursProperty.GetDescriptor().GetValue(this);

    public double NewDirectCost => Properties.NewDirectCostProperty.GetDescriptor().GetValue(this);

    public double NewPrice => Properties.NewPriceProperty.GetDescriptor().GetValue(this);

    public Currency Currency => Properties.CurrencyProperty.GetDescriptor().GetValue(this);

    public string Comments => Properties.CommentsProperty.GetDescriptor().GetValue(this);

    private sealed class Descriptor : BODescriptor
    {
      public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
      {
        if (propertyId == PropertyIds.Process)
          return Properties.ProcessProperty.GetDescriptor();

        if (propertyId == PropertyIds.User)
          return Properties.UserProperty.GetDescriptor();

        if (propertyId == PropertyIds.UserName)
          return Properties.UserNameProperty.GetDescriptor();

        if (propertyId == PropertyIds.UserDescription)
          return Properties.UserDescriptionProperty.GetDescriptor();

        if (propertyId == PropertyIds.DateTime)
          return Properties.TimeProperty.GetDescriptor();

        if (propertyId == PropertyIds.OldHours)
          return Properties.OldHoursProperty.GetDescriptor();

        if (propertyId == PropertyIds.OldDirectCost)
          return Properties.OldDirectCostProperty.GetDescriptor();

        if (propertyId == PropertyIds.OldPrice)
          return Properties.OldPriceProperty.GetDescriptor();

        if (propertyId == PropertyIds.NewHours)
          return Properties.NewHoursProperty.GetDescriptor();

        if (propertyId == PropertyIds.NewDirectCost)
          return Properties.NewDirectCostProperty.GetDescriptor();

        if (propertyId == PropertyIds.NewPrice)
          return Properties.NewPriceProperty.GetDescriptor();

        if (propertyId == PropertyIds.Currency)
          return Properties.CurrencyProperty.GetDescriptor();

        if (propertyId == PropertyIds.Comments)
          return Properties.CommentsProperty.GetDescriptor();

        return base.GetPropertyDescriptor(propertyId);
      }
    }

    public new abstract class Properties : BusinessObject.Properties
    {
      internal Properties()
      {
      }

      public sealed class ProcessProperty : BOEnumPropertyDescriptor<ProcessLogEntry, ProposalProcess>
      {
        public static ProcessProperty GetDescriptor()
        {
          return sharedDescriptor;
        }

        private ProcessProperty()
          : base(PropertyIds.Process)
        {
        }

        protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
        {
          return true;
        }

        protected override BOPropertyValue<ProposalProcess> CoreGetValue(ProcessLogEntry component)
        {
          return component.DataBuffer.Process;
        }

        private static readonly ProcessProperty sharedDescriptor = new ProcessProperty();
      }

      public sealed class UserProperty : BOReferencePropertyDescriptor<ProcessLogEntry, User>
      {
        public static UserProperty GetDescriptor()
        {
          return sharedDescriptor;
        }

        private UserProperty()
          : base(PropertyIds.User)
        {
        }

        protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
        {
          return true;
        }

        protected override BOPropertyValue<User> CoreGetValue(ProcessLogEntry component)
        {
          return component.DataBuffer.User;
        }

        private static readonly UserProperty sharedDescriptor = new UserProperty();
      }

      public sealed class UserNameProperty : BONamePropertyDescriptor<ProcessLogEntry>
      {
        public static UserNameProperty GetDescriptor()
        {
          return sharedDescriptor;
        }

        private UserNameProperty()
          : base(PropertyIds.UserName)
        {
        }

        protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
        {
          return true;
        }

        protected override BOPropertyValue<string> CoreGetValue(ProcessLogEntry component)
        {
          return component.DataBuffer.ActualUserName;
        }

        private static readonly UserNameProperty sharedDescriptor = new UserNameProperty();
      }

      public sealed class UserDescriptionProperty : BODescriptionPropertyDescriptor<ProcessLogEntry>
      {
        public static UserDescriptionProperty GetDescriptor()
        {
          return sharedDescriptor;
        }

        private UserDescriptionProperty()
          : base(PropertyIds.UserDescription)
        {
        }

        protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
        {
          return true;
        }

        protected override BOPropertyValue<string> CoreGetValue(ProcessLogEntry component)
        {
          return component.DataBuffer.ActualUserDescription;
        }

        private static readonly UserDescriptionProperty sharedDescriptor = new UserDescriptionProperty();
      }

      public sealed class TimeProperty : BODateTimeInfoPropertyDescriptor<ProcessLogEntry>
      {
        public static TimeProperty GetDescriptor()
        {
          return sharedDescriptor;
        }

        private TimeProperty()
          : base(PropertyIds.DateTime)
        {
        }

        protected override BOPropertyValue<DateTime> CoreGetValue(ProcessLogEntry component)
        {
          return component.DataBuffer.Time.ToLocalTime();
        }

        private static readonly TimeProperty sharedDescriptor = new TimeProperty();
      }

      public sealed class OldHoursProperty : BODecimalPropertyDescriptor<ProcessLogEntry>
      {
        public static OldHoursProperty GetDescriptor()
        {
          return sharedDescriptor;
        }

        private OldHoursProperty()
          : base(PropertyIds.OldHours)
        {
        }

        protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
        {
          return true;
        }

        protected override BOPropertyValue<double> CoreGetValue(ProcessLogEntry component)
        {
          return component.DataBuffer.OldHours.ToPropertyValue();
        }

        protected override int? CoreGetPrecision(ProcessLogEntry component)
        {
          return (int)component.Parent.ResourceDecimals;
        }

        private static readonly OldHoursProperty sharedDescriptor = new OldHoursProperty();
      }

      public sealed class OldDirectCostProperty : BODecimalPropertyDescriptor<ProcessLogEntry>
      {
        public static OldDirectCostProperty GetDescriptor()
        {
          return sharedDescriptor;
        }

        private OldDirectCostProperty()
          : base(PropertyIds.OldDirectCost)
        {
        }

        protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
        {
          return true;
        }

        protected override BOPropertyValue<double> CoreGetValue(ProcessLogEntry component)
        {
          return component.DataBuffer.OldDirectCost.ToPropertyValue();
        }

        private static readonly OldDirectCostProperty sharedDescriptor = new OldDirectCostProperty();
      }

      public sealed class OldPriceProperty : BODecimalPropertyDescriptor<ProcessLogEntry>
      {
        public static OldPriceProperty GetDescriptor()
        {
          return sharedDescriptor;
        }

        private OldPriceProperty()
          : base(PropertyIds.OldPrice)
        {
        }

        protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
        {
          return true;
        }

        protected override BOPropertyValue<double> CoreGetValue(ProcessLogEntry component)
        {
          return component.DataBuffer.OldPrice.ToPropertyValue();
        }

        private static readonly OldPriceProperty sharedDescriptor = new OldPriceProperty();
      }

      public sealed class NewHoursProperty : BODecimalPropertyDescriptor<ProcessLogEntry>
      {
        public static NewHoursProperty GetDescriptor()
        {
          return sharedDescriptor;
        }

        private NewHoursProperty()
          : base(PropertyIds.NewHours)
        {
        }

        protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
        {
          return true;
        }

        protected override BOPropertyValue<double> CoreGetValue(ProcessLogEntry component)
        {
          return component.DataBuffer.NewHours.ToPropertyValue();
        }

        protected override int? CoreGetPrecision(ProcessLogEntry component)
        {
          return (int)component.Parent.ResourceDecimals;
        }

        private static readonly NewHoursProperty sharedDescriptor = new NewHoursProperty();
      }

      public sealed class NewDirectCostProperty : BODecimalPropertyDescriptor<ProcessLogEntry>
      {
        public static NewDirectCostProperty GetDescriptor()
        {
          return sharedDescriptor;
        }

        private NewDirectCostProperty()
          : base(PropertyIds.NewDirectCost)
        {
        }

        protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
        {
          return true;
        }

        protected override BOPropertyValue<double> CoreGetValue(ProcessLogEntry component)
        {
          return component.DataBuffer.NewDirectCost.ToPropertyValue();
        }

        private static readonly NewDirectCostProperty sharedDescriptor = new NewDirectCostProperty();
      }

      public sealed class NewPriceProperty : BODecimalPropertyDescriptor<ProcessLogEntry>
      {
        public static NewPriceProperty GetDescriptor()
        {
          return sharedDescriptor;
        }

        private NewPriceProperty()
          : base(PropertyIds.NewPrice)
        {
        }

        protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
        {
          return true;
        }

        protected override BOPropertyValue<double> CoreGetValue(ProcessLogEntry component)
        {
          return component.DataBuffer.NewPrice.ToPropertyValue();
        }

        private static readonly NewPriceProperty sharedDescriptor = new NewPriceProperty();
      }

      public sealed class CurrencyProperty : BOReferencePropertyDescriptor<ProcessLogEntry, Currency>
      {
        public static CurrencyProperty GetDescriptor()
        {
          return sharedDescriptor;
        }

        private CurrencyProperty()
          : base(PropertyIds.Currency)
        {
        }

        protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
        {
          return true;
        }

        protected override BOPropertyValue<Currency> CoreGetValue(ProcessLogEntry component)
        {
          return component.DataBuffer.Currency;
        }

        private static readonly CurrencyProperty sharedDescriptor = new CurrencyProperty();
      }

      public sealed class CommentsProperty : BOCommentsPropertyDescriptor<ProcessLogEntry>
      {
        public static CommentsProperty GetDescriptor()
        {
          return sharedDescriptor;
        }

        private CommentsProperty()
          : base(PropertyIds.Comments)
        {
        }

        protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
        {
          return true;
        }

        protected override BOPropertyValue<string> CoreGetValue(ProcessLogEntry component)
        {
          return component.dataBuffer.Comments;
        }

        private static readonly CommentsProperty sharedDescriptor = new CommentsProperty();
      }
    }
  }
}
