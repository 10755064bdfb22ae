using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using static VALNOTEC.ProPricer.Model.General.Selection;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using System;
using System.Collections.Generic;
using VALNOTEC.ProPricer.Model.Core;

namespace VALNOTEC.ProPricer.Model
{
    /// <summary>
    /// Represents a collection of tasks in a selection.
    /// </summary>
    public sealed class TaskSelectionCollection : Selection<Proposal, TaskSelectionCollection, TaskSelection, Data.Core.DTO.SelectionData, SelectionDataBuffer>.BMCollection
    {
        /// <summary>
        /// Initializes a new instance of the TaskSelectionCollection class.
        /// </summary>
        private TaskSelectionCollection()
        { }
    }

    /// <summary>
    /// Represents a task within a selection.
    /// </summary>
    [BODescriptorType(typeof(Descriptor))]
    [BMCollectionIsAutoLoadable(true)]
    public sealed class TaskSelection : Selection<Proposal, TaskSelectionCollection, TaskSelection, Data.Core.DTO.SelectionData, SelectionDataBuffer>.BMObject
    {
        /// <summary>
        /// Instances are created only by the selection framework, so the constructor stays private.
        /// </summary>
        private TaskSelection()
        { }

        /// <summary>
        /// Delegates to the static field set, so the answer depends on the field and not on this
        /// instance.
        /// </summary>
        internal override bool ContainsField(Model.General.Selection.Field field)
        {
            return Fields.Contains(field);
        }

        /// <summary>
        /// The component context is passed because summary fields are resolved by definition name
        /// against the proposal reached through that context.
        /// </summary>
        internal override Model.General.Selection.Field GetField(string name, Type valueType, SelectionFieldCategory category)
        {
            return Fields.GetField(ComponentContext, name, valueType, category);
        }

        /// <summary>
        /// Defines a base class for the set of fields available for data selection queries.
        /// </summary>
        public abstract class Fields : Selection<Proposal, TaskSelectionCollection, TaskSelection, Data.Core.DTO.SelectionData, SelectionDataBuffer>.BMObject.Fields
        {
            /// <summary>
            /// Identifies the Name data field.
            /// </summary>
            public static readonly NameField Name = new NameField();

            /// <summary>
            /// Identifies the Description data field.
            /// </summary>
            public static readonly DescriptionField Description = new DescriptionField();

            /// <summary>
            /// Identifies the BurdenPool data field.
            /// </summary>
            public static readonly BurdenPoolField BurdenPool = new BurdenPoolField();

            /// <summary>
            /// Identifies the StartDate data field.
            /// </summary>
            public static readonly StartDateField StartDate = new StartDateField();

            /// <summary>
            /// Identifies the EndDate data field.
            /// </summary>
            public static readonly EndDateField EndDate = new EndDateField();

            /// <summary>
            /// Identifies the Quantity data field.
            /// </summary>
            public static readonly QuantityField Quantity = new QuantityField();

            /// <summary>
            /// Identifies the WorkflowStep data field.
            /// </summary>
            public static readonly WorkflowStepField WorkflowStep = new WorkflowStepField();

            /// <summary>
            /// Identifies a summary field data field.
            /// </summary>
            public static SummaryFieldField GetSummaryField(SummaryFieldDefinition definition)
            {
                // A null value type means the field takes its type from the definition's data
                // type, so it follows later changes to the definition.
                return new SummaryFieldField(definition, null);
            }

            /// <summary>
            /// Identifies a summary field data field.
            /// </summary>
            public static SummaryFieldField GetSummaryField(IComponentContext context, string definitionName, Type valueType)
            {
                // Nothing is looked up here; an unknown name gives a field that reports itself
                // undefined rather than failing at construction.
                return new SummaryFieldField(context, definitionName, valueType);
            }

            /// <summary>
            /// Built once from the public static fields declared on this type. Adding a new
            /// standard field only needs a new static field here for it to be found by name.
            /// </summary>
            private static KeyedSetBuffer<string, Model.General.Selection.Field> items = LoadItems(typeof(Fields));

            internal static bool Contains(Model.General.Selection.Field item)
            {
                // Standard fields must be the registered instances. User-defined fields cannot be
                // registered ahead of time because they are created per definition.
                if (!item.UserDefined)
                {
                    return items.Contains(item);
                }
                else
                {
                    // Any summary field counts as contained, even if its definition no longer
                    // exists; IsDefined is what reports that case.
                    return item is SummaryFieldField;
                }
            }

            internal static Model.General.Selection.Field GetField(IComponentContext context, string name, Type valueType, SelectionFieldCategory category)
            {
                // Any category other than Standard is treated as a summary field, so a new
                // category would fall into the summary branch.
                if (category == SelectionFieldCategory.Standard)
                {
                    return GetStandardField(name);
                }
                else
                {
                    // The name is read as a summary field definition name, and valueType, if not
                    // null, must match the definition's type for the field to be defined.
                    return GetSummaryField(context, name, valueType);
                }
            }

            private static Model.General.Selection.Field GetStandardField(string name)
            {
                // The lookup is by the field's Name, which for standard fields is the property
                // descriptor name, so a renamed property changes the key used in saved selections.
                return items[name];
            }

            /// <summary>
            /// Defines the Name data field.
            /// </summary>
            public sealed class NameField : TextPropertyField<Task>
            {
                /// <summary>
                /// Initializes a new instance of the NameField class.
                /// </summary>
                public NameField() : base(Task.NameProperty.GetDescriptor())
                { }

                /// <summary>
                /// Gets a label for displaying the field to the user in multi-ended comparisons.
                /// </summary>
                public override string Description(IComponentContext context)
                {
                    // The label comes from the proposal's configurable task identifier label, so
                    // it can differ between proposals.
                    return context.Proposal.TaskIdLabel;
                }

                /// <summary>
                /// Returns a value that indicates whether a field requires a value.
                /// </summary>
                public override bool ValueRequired()
                {
                    return true;
                }
            }

            /// <summary>
            /// Defines the Description data field.
            /// </summary>
            public sealed class DescriptionField : TextPropertyField<Task>
            {
                /// <summary>
                /// Initializes a new instance of the DescriptionField class.
                /// </summary>
                public DescriptionField() : base(Task.DescriptionProperty.GetDescriptor())
                { }

                /// <summary>
                /// Gets a label for displaying the field to the user in multi-ended comparisons.
                /// </summary>
                public override string Description(IComponentContext context)
                {
                    return SelectionFieldDescription.Description;
                }
            }

            /// <summary>
            /// Defines the BurdenPool data field.
            /// </summary>
            public sealed class BurdenPoolField : NameProviderPropertyField<Task, BurdenPool>
            {
                /// <summary>
                /// Initializes a new instance of the BurdenPoolField class.
                /// </summary>
                public BurdenPoolField() : base(Task.BurdenPoolProperty.GetDescriptor())
                { }

                /// <summary>
                /// Gets a value that specifies whether the field is undefined.
                /// </summary>
                public override bool IsUndefined()
                {
                    // The field is reported undefined whenever the data model supports rate cards,
                    // so cost-pool selection is offered only without them.
                    return DataModel.SupportsRateCard;
                }

                /// <summary>
                /// Gets a label for displaying the field to the user in multi-ended comparisons.
                /// </summary>
                public override string Description(IComponentContext context)
                {
                    return SelectionFieldDescription.BurdenPool;
                }
            }

            /// <summary>
            /// Defines the StartDate data field.
            /// </summary>
            public sealed class StartDateField : DatePropertyField<Task>
            {
                /// <summary>
                /// Initializes a new instance of the StartDateField class.
                /// </summary>
                public StartDateField() : base(Task.StartDateProperty.GetDescriptor(), false)
                { }

                /// <summary>
                /// Gets a label for displaying the field to the user in multi-ended comparisons.
                /// </summary>
                public override string Description(IComponentContext context)
                {
                    return SelectionFieldDescription.StartDate;
                }

                /// <summary>
                /// Returns a value that indicates whether a field requires a value.
                /// </summary>
                public override bool ValueRequired()
                {
                    return true;
                }
            }

            /// <summary>
            /// Defines the EndDate data field.
            /// </summary>
            public sealed class EndDateField : DatePropertyField<Task>
            {
                /// <summary>
                /// Initializes a new instance of the EndDateField class.
                /// </summary>
                public EndDateField() : base(Task.EndDateProperty.GetDescriptor(), true)
                { }

                /// <summary>
                /// Gets a label for displaying the field to the user in multi-ended comparisons.
                /// </summary>
                public override string Description(IComponentContext context)
                {
                    return SelectionFieldDescription.EndDate;
                }

                /// <summary>
                /// Returns a value that indicates whether a field requires a value.
                /// </summary>
                public override bool ValueRequired()
                {
                    return true;
                }
            }

            /// <summary>
            /// Defines the Quantity data field.
            /// </summary>
            public sealed class QuantityField : NumericPropertyField<Task, int>
            {
                /// <summary>
                /// Initializes a new instance of the QuantityField class.
                /// </summary>
                public QuantityField() : base(Task.QuantityProperty.GetDescriptor())
                { }

                /// <summary>
                /// Gets a label for displaying the field to the user in multi-ended comparisons.
                /// </summary>
                public override string Description(IComponentContext context)
                {
                    return SelectionFieldDescription.Quantity;
                }

                /// <summary>
                /// Returns a value that indicates whether a field requires a value.
                /// </summary>
                public override bool ValueRequired()
                {
                    return true;
                }
            }

            /// <summary>
            /// Defines the WorkflowStep data field.
            /// </summary>
            public sealed class WorkflowStepField : Field<Task, string>
            {
                internal override string Name
                {
                    // The name comes from the property id even though the value is not read
                    // through a property descriptor; saved selections look the field up by this
                    // name.
                    get { return PropertyIds.WorkflowStep.Name; }
                }

                /// <summary>
                /// Gets a value that indicates whether a field is defined in a context.
                /// </summary>
                public override bool IsDefined(IComponentContext context)
                {
                    // The field exists only when workflow is enabled on the proposal; the item
                    // overload defers to this, so all tasks of a proposal agree.
                    return context.Proposal.EnableWorkflow;
                }

                /// <summary>
                /// Gets a value that indicates whether a field is defined for an item.
                /// </summary>
                public override bool IsDefined(Task item)
                {
                    return IsDefined(item.ComponentContext);
                }

                /// <summary>
                /// Gets the value of the current field for the specified item.
                /// </summary>
                protected override BOPropertyValue<string> GetValueCore(Task item)
                {
                    // Reads the step name from the task's workflow status; IsDefined should be
                    // checked first, since with workflow disabled there may be no status.
                    return item.WorkflowStatus.Step.Name;
                }
            }

            /// <summary>
            /// Defines a summary field data field.
            /// </summary>
            public sealed class SummaryFieldField : Field<Task, object>
            {
                /// <summary>
                /// The context and definition name are stored instead of the definition, so every
                /// access looks the definition up again. A renamed or deleted definition then makes
                /// the field undefined instead of leaving a stale reference.
                /// </summary>
                private IComponentContext context;
                private string definitionName;

                /// <summary>
                /// Initializes an instance of the SummaryFieldField class.
                /// </summary>
                public SummaryFieldField(SummaryFieldDefinition definition, Type valueType)
                {
                    // The definition is required here, while valueType may be null.
                    if (definition == null)
                    {
                        throw new ArgumentNullException("definition");
                    }

                    context = definition.ComponentContext;
                    definitionName = definition.Name;
                    this.valueType = valueType;
                }

                /// <summary>
                /// Initializes an instance of the SummaryFieldField class.
                /// </summary>
                public SummaryFieldField(IComponentContext context, string definitionName, Type valueType)
                {
                    if (context == null)
                    {
                        throw new ArgumentNullException("context");
                    }

                    // An empty name is rejected too, because an empty name could never match a
                    // definition.
                    if (string.IsNullOrEmpty(definitionName))
                    {
                        throw new ArgumentNullException("definitionName");
                    }

                    this.context = context;
                    this.definitionName = definitionName;
                    this.valueType = valueType;
                }

                /// <summary>
                /// Gets the associated summary field definition.
                /// </summary>
                public SummaryFieldDefinition Definition
                {
                    get { return GetDefinition(this.context); }
                }

                private SummaryFieldDefinition GetDefinition(IComponentContext context)
                {
                    // A context without a proposal gives null, which HasDefinition treats as "no
                    // definition".
                    return context.Proposal?.SummaryFieldDefinitions.Find(definitionName);
                }

                private SummaryFieldDefinition GetDefinition(Task item)
                {
                    return GetDefinition(item.ComponentContext);
                }

                /// <summary>
                /// Gets the name of the associated summary field definition.
                /// </summary>
                public string DefinitionName
                {
                    get { return definitionName; }
                }

                /// <summary>
                /// Maps the definition's data type to the CLR type of values returned by
                /// GetValueCore. For example, a Number definition gives double and a Date
                /// definition gives TimeFrame. Text and List both give string.
                /// </summary>
                private Type DefinitionValueType(IComponentContext context)
                {
                    SummaryFieldDefinition definition = GetDefinition(context);

                    if (!HasDefinition(definition))
                    {
                        // Null signals "no usable definition", so GetValueType can also return
                        // null.
                        return null;
                    }

                    switch (definition.DataType)
                    {
                        case SummaryFieldDataType.Text:
                            return typeof(string);
                        case SummaryFieldDataType.Number:
                            return typeof(double);
                        case SummaryFieldDataType.Date:
                            return typeof(TimeFrame);
                        case SummaryFieldDataType.List:
                            return typeof(string);
                    }

                    // Reached only for a data type without a case above; adding a
                    // SummaryFieldDataType requires a case here and one in GetValueCore.
                    throw new InvalidCastException();
                }

                /// <summary>
                /// Gets the value type for the field.
                /// </summary>
                protected sealed override Type GetValueType()
                {
                    return GetValueType(this.context);
                }

                internal override Type GetValueType(Task item)
                {
                    return GetValueType(item.ComponentContext);
                }

                private Type GetValueType(IComponentContext context)
                {
                    // An explicit type wins; otherwise the type follows the current definition.
                    return this.valueType ?? DefinitionValueType(context);
                }

                private bool ValidValueType(IComponentContext context)
                {
                    // A field created with a fixed type becomes undefined if its definition's data
                    // type later changes. For example, a field created with double stops being
                    // defined once its definition changes from Number to Text.
                    return (valueType == null) || (valueType == DefinitionValueType(context));
                }

                /// <summary>
                /// Gets a value that indicates whether a field is defined in a context.
                /// </summary>
                public sealed override bool IsDefined(IComponentContext context)
                {
                    // Both the definition and, if fixed, the value type must match for the field
                    // to appear in selections.
                    return DescriptorDefined(context) && ValidValueType(context);
                }

                private bool DescriptorDefined(IComponentContext context)
                {
                    SummaryFieldDefinition definition = GetDefinition(context);

                    if (!HasDefinition(definition))
                    {
                        return false;
                    }

                    BOPropertyAttribute<bool> undefined = GetPropertyDescriptor(definition).IsUndefined(context);
                    // In a context, the field is defined only when the undefined attribute is
                    // false and fixed. A value that could vary by task does not count as defined
                    // at the context level.
                    return !undefined && undefined.IsFixed;
                }

                /// <summary>
                /// Gets a value that indicates whether a field is defined for an item.
                /// </summary>
                public sealed override bool IsDefined(Task item)
                {
                    // The per-item check skips the IsFixed test, so a field that is undefined for
                    // the context can still be defined for a particular task.
                    return DescriptorDefined(item) && ValidValueType(item.ComponentContext);
                }

                private bool DescriptorDefined(Task item)
                {
                    SummaryFieldDefinition definition = GetDefinition(item);

                    if (!HasDefinition(definition))
                    {
                        return false;
                    }

                    // Unlike the context overload, this uses the attribute directly, with no
                    // IsFixed requirement.
                    return !(GetPropertyDescriptor(definition).IsUndefined(item));
                }

                internal sealed override string Name
                {
                    // The definition name is the lookup key and is also the display label, so
                    // renaming a definition changes both.
                    get { return DefinitionName; }
                }

                /// <summary>
                /// Gets a label for displaying the field to the user in multi-ended comparisons.
                /// </summary>
                public override string Description(IComponentContext context)
                {
                    return Name;
                }

                /// <summary>
                /// Gets the value of the current field for the specified item.
                /// </summary>
                protected sealed override BOPropertyValue<object> GetValueCore(Task item)
                {
                    // No HasDefinition check is made here, so callers are expected to check
                    // IsDefined first; with a missing definition this dereferences null.
                    SummaryFieldDefinition definition = GetDefinition(item);

                    BOPropertyValue<SummaryFieldValue> summary = GetPropertyDescriptor(definition).GetPropertyValue(item);

                    if (summary.IsEmpty)
                    {
                        return BOPropertyValue<object>.Empty;
                    }

                    // Each stored value kind is unwrapped to a plain value. The result's type must
                    // agree with DefinitionValueType, for example a Date value as TimeFrame.
                    switch (summary.Value.Type)
                    {
                        case SummaryFieldValueType.Title:
                            return summary.Value.Title.Name;
                        case SummaryFieldValueType.StandardValue:
                            return summary.Value.StandardValue.Value;
                        case SummaryFieldValueType.Text:
                            return summary.Value.Text;
                        case SummaryFieldValueType.Number:
                            return summary.Value.Number.Value;
                        case SummaryFieldValueType.Date:
                            return summary.Value.Date.Value;
                    }

                    // Reached only for an unhandled value kind; a new SummaryFieldValueType needs
                    // a case here.
                    throw new InvalidCastException();
                }

                /// <summary>
                /// Returns the timescale to use for displaying this field to the user in a specific context.
                /// </summary>
                public sealed override TimeUnit Timescale(IComponentContext context)
                {
                    // Date summary fields are shown at day resolution whatever the base default
                    // is.
                    if (ValueType == typeof(TimeFrame))
                    {
                        return TimeUnit.Day;
                    }

                    return base.Timescale(context);
                }

                /// <summary>
                /// Gets the type of the current field.
                /// </summary>
                public sealed override SelectionFieldCategory Category
                {
                    get
                    {
                        return SelectionFieldCategory.Summary;
                    }
                }

                private Task.SummaryFieldProperty GetPropertyDescriptor(SummaryFieldDefinition definition)
                {
                    // Summary values are stored by slot position, not by name, so the definition's
                    // Position picks the task property.
                    return Task.SummaryFieldProperty.GetDescriptor(definition.Position);
                }

                private static bool HasDefinition(SummaryFieldDefinition definition)
                {
                    // A definition that exists but is not accessible is treated the same as a
                    // missing one.
                    return (definition != null) && (definition.IsAccessible());
                }
            }
        }
    }
}
