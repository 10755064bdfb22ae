using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model
{
	/// <summary>
	/// The material assignment's own properties: task, names, material and its part data, and the
	/// period it is constrained by.
	/// </summary>
	public sealed partial class MaterialAssignment
	{
		public Task Task
		{
			get => TaskProperty.GetDescriptor().GetValue(this);
			set => TaskProperty.GetDescriptor().SetValue(this, value);
		}

		public string Name
		{
			get => NameProperty.GetDescriptor().GetValue(this);
			set => NameProperty.GetDescriptor().SetValue(this, value);
		}

		public string Description
		{
			get => DescriptionProperty.GetDescriptor().GetValue(this);
			set => DescriptionProperty.GetDescriptor().SetValue(this, value);
		}

		public IMaterial Material
		{
			get => MaterialProperty.GetDescriptor().GetValue(this);
			set => MaterialProperty.GetDescriptor().SetValue(this, value);
		}

		public string MaterialName
		{
			get => MaterialNameProperty.GetDescriptor().GetValue(this);
			set => MaterialNameProperty.GetDescriptor().SetValue(this, value);
		}

		public string MaterialDescription
		{
			get => MaterialDescriptionProperty.GetDescriptor().GetValue(this);
			set => MaterialDescriptionProperty.GetDescriptor().SetValue(this, value);
		}

		public string PartNumber
		{
			get => PartNumberProperty.GetDescriptor().GetValue(this);
			set => PartNumberProperty.GetDescriptor().SetValue(this, value);
		}

		public string UnitOfMeasure
		{
			get => UnitOfMeasureProperty.GetDescriptor().GetValue(this);
			set => UnitOfMeasureProperty.GetDescriptor().SetValue(this, value);
		}

		public bool Override
		{
			get => OverrideProperty.GetDescriptor().GetValue(this);
			set => OverrideProperty.GetDescriptor().SetValue(this, value);
		}

		/// <summary>
		/// The type of the assigned material; without a material, a named assignment is a part.
		/// </summary>
		public MaterialType Type
		{
			get
			{
				using (this.OpenSynchronizationScope())
				{
					EnsureIsAccessible();
					return dataBuffer.Type;
				}
			}
		}

		/// <summary>
		/// A material entered by name only is bought, as a new library part is.
		/// </summary>
		public MakeBuy MakeBuy
		{
			get
			{
				using (this.OpenSynchronizationScope())
				{
					EnsureIsAccessible();
					return dataBuffer.Material == null ? MakeBuy.Buy : dataBuffer.Material.MakeBuy;
				}
			}
		}

		public CustomFieldCollection CustomFields
		{
			get
			{
				using (this.OpenSynchronizationScope())
				{
					EnsureIsAccessible();
					EnsureDataIsAvailable(CoreDataFlags.CustomFields);
					return new CustomFieldCollection(this, CustomFieldPropertyDescriptor<CustomFieldProperty, MaterialAssignment>.GetSelector());
				}
			}
		}

		public TimeUnit Timescale => ParentProposal.Timescale;

		/// <summary>
		/// The spread is bounded by the task; an assignment without a task by the proposal.
		/// </summary>
		public IPeriodProvider ConstrainingPeriodSource => dataBuffer.Task ?? (IPeriodProvider)ParentProposal;

		public TimePeriod ConstrainingPeriod => ConstrainingPeriodSource.Period;

		public TimePeriod TimescaledConstrainingPeriod => dataBuffer.Task != null ? dataBuffer.Task.TimescaledPeriod : ParentProposal.TimescaledPeriod;

		protected override BOValidationRule[] GetValidationRules() => rules;
	}
}
