/*
 * Defines the proposal selection entity and the set of fields a selection can read from a
 * proposal. A static constructor builds one shared instance of each standard field, hands this
 * type to the general LoadItems helper to get a name-keyed set of standard fields, and then builds
 * twenty numbered text fields in a second name-keyed set. The entity's ContainsField and GetField
 * overrides delegate to these static sets, and GetField picks the set by field category. Each text
 * field reads the proposal's text field property at its own index. It takes its description and
 * enabled state from the workspace's ProposalDefaults.TextFields entry at that same index.
 */
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using static VALNOTEC.ProPricer.Model.General.Selection;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.ProPricer.Model
{
    // Types
    [BODescriptorType(typeof(Selection<Workspace, ProposalSelectionCollection, ProposalSelection, SelectionData, SelectionDataBuffer>.BMObject.Descriptor))]
    [BMCollectionIsAutoLoadable(true)]
    public sealed class ProposalSelection : Selection<Workspace, ProposalSelectionCollection, ProposalSelection, SelectionData, SelectionDataBuffer>.BMObject
    {
        // Constructors
        private ProposalSelection()
        {
        }

        // Members
        internal override bool ContainsField(Field field)
        {
            // Membership covers both the standard set and the text field set, so a field taken
            // from TextFields also counts as contained.
            return Fields.Contains(field);
        }
        internal override Field GetField(string name, Type valueType, SelectionFieldCategory category)
        {
            // The context is passed on, but Fields.GetField chooses only by category and name;
            // valueType is not used there.
            return Fields.GetField(ComponentContext, name, valueType, category);
        }

        // Nested types
        public abstract new class Fields : Selection<Workspace, ProposalSelectionCollection, ProposalSelection, SelectionData, SelectionDataBuffer>.BMObject.Fields
        {
            // Fields
            public static readonly NameField Name;
            /// <summary>
            /// Each of these shared instances is assigned in the static constructor before
            /// LoadItems reads this type.
            /// </summary>
            public static readonly VersionField Version;
            public static readonly DescriptionField Description;
            public static readonly NumberField Number;
            public static readonly TrackingStatusField TrackingStatus;
            public static readonly CreatorField Creator;
            public static readonly OwnerField Owner;
            public static readonly CreationDateField CreationDate;
            public static readonly ModificationDateField ModificationDate;
            public static readonly ManagerField Manager;
            public static readonly BusinessUnitField BusinessUnit;
            public static readonly RFQField RFQ;
            public static readonly ProposalGroupingField Grouping;
            public static readonly LocationField Location;
            public static readonly LockedField Locked;
            public static readonly LockDateField LockDate;

            /// <summary>
            /// Number of proposal text fields: LoadTextFieldItems creates one TextField for each
            /// index from 0 to 19, and each index also selects the entry at that position in
            /// ProposalDefaults.TextFields.
            /// </summary>
            private const int proposalTextFieldCount = 20;

            /// <summary>
            /// Standard fields keyed by name, built once by the static constructor and read by
            /// GetStandardField and Contains.
            /// </summary>
            private static KeyedSetBuffer<string, Field> items;
            /// <summary>
            /// Numbered text fields keyed by name, kept apart from the standard set so a category
            /// can route lookups to one set or the other.
            /// </summary>
            private static KeyedSetBuffer<string, TextField> textFieldItems;

            // Constructors
            static Fields()
            {
                // All standard instances are assigned first, so LoadItems sees them set when it
                // builds the standard set from this type.
                Name = new NameField();
                Version = new VersionField();
                Description = new DescriptionField();
                Number = new NumberField();
                TrackingStatus = new TrackingStatusField();
                Creator = new CreatorField();
                Owner = new OwnerField();
                CreationDate = new CreationDateField();
                ModificationDate = new ModificationDateField();
                Manager = new ManagerField();
                BusinessUnit = new BusinessUnitField();
                RFQ = new RFQField();
                Grouping = new ProposalGroupingField();
                Location = new LocationField();
                Locked = new LockedField();
                LockDate = new LockDateField();

                // Text fields are added in a separate step rather than through LoadItems, which
                // leaves them out of the standard set.
                items = General.Selection.Fields.LoadItems(typeof(Fields));
                LoadTextFieldItems();
            }

            // Properties
            public static IEnumerable<TextField> TextFields
            {
                // Exposed only as a sequence, so callers can enumerate the twenty text fields but
                // get no add method through this property's type.
                get { return textFieldItems; }
            }


            // Methods
            private static void LoadTextFieldItems()
            {
                // Capacity equals the field count, and the general NameExtractor supplies the
                // string key that each field is stored under.
                textFieldItems = new KeyedSetBuffer<string, TextField>(proposalTextFieldCount, new General.Selection.Fields.NameExtractor());
                for (int i = 0; i < proposalTextFieldCount; i++)
                {
                    // The loop index becomes both the field's Index and its position in the
                    // definition list; for example, i = 3 gives a field named by the text field
                    // property's id name followed by "3".
                    textFieldItems.Add(new TextField(i));
                }
            }
            internal static bool Contains(Field item)
            {
                // The standard set is checked first, then the text set; a field in neither set
                // yields false.
                return Algorithms.Contains<Field>(items, item) || Algorithms.Contains<Field>(textFieldItems, item);
            }
            internal static Field GetField(IComponentContext context, string name, Type valueType, SelectionFieldCategory category)
            {
                // Only the Standard category searches the standard set; every other category,
                // ProposalText included, searches the text set.
                if (category == SelectionFieldCategory.Standard)
                    return GetStandardField(name);
                else
                    return GetTextField(name);
            }
            private static Field GetStandardField(string name)
            {
                // Names must match the keys the standard set was built with.
                return items[name];
            }
            private static TextField GetTextField(string name)
            {
                return textFieldItems[name];
            }

            // Nested types
            public sealed class NameField : TextPropertyField<Proposal>
            {
                // Constructors
                public NameField()
                    : base(Proposal.Properties.NameProperty.GetDescriptor())
                {
                }

                // Methods
                public override string Description(IComponentContext context)
                {
                    // Returns a fixed description string whatever the context.
                    return SelectionFieldDescription.ProposalName;
                }
                public override bool ValueRequired()
                {
                    // The proposal name is marked as always having a value.
                    return true;
                }
            }
            public sealed class VersionField : TextPropertyField<Proposal>
            {
                // Constructors
                public VersionField()
                    : base(Proposal.Properties.VersionProperty.GetDescriptor())
                {
                }

                // Methods
                public override bool ValueRequired()
                {
                    // Versions are required as well, unlike the description and number fields that
                    // follow.
                    return true;
                }
            }
            public sealed class DescriptionField : TextPropertyField<Proposal>
            {
                // Constructors
                public DescriptionField()
                    : base(Proposal.Properties.DescriptionProperty.GetDescriptor())
                {
                }
            }
            public sealed class NumberField : TextPropertyField<Proposal>
            {
                // Constructors
                public NumberField()
                    : base(Proposal.Properties.NumberProperty.GetDescriptor())
                {
                }

                // Methods
                public override string Description(IComponentContext context)
                {
                    // The number field has a fixed description but does not override
                    // ValueRequired.
                    return SelectionFieldDescription.ProposalNumber;
                }
            }
            /// <summary>
            /// The value is read as a TrackingStatus enum through the proposal's tracking status
            /// descriptor.
            /// </summary>
            public sealed class TrackingStatusField : EnumPropertyField<Proposal, TrackingStatus>
            {
                // Constructors
                public TrackingStatusField()
                    : base(Proposal.Properties.TrackingStatusProperty.GetDescriptor())
                {
                }
            }
            /// <summary>
            /// Creator and Owner both read a User through the name-provider field base, each bound
            /// to its own proposal property.
            /// </summary>
            public sealed class CreatorField : NameProviderPropertyField<Proposal, User>
            {
                // Constructors
                public CreatorField()
                    : base(Proposal.Properties.CreatorProperty.GetDescriptor())
                {
                }
            }
            public sealed class OwnerField : NameProviderPropertyField<Proposal, User>
            {
                // Constructors
                public OwnerField()
                    : base(Proposal.Properties.OwnerProperty.GetDescriptor())
                {
                }
            }
            public sealed class CreationDateField : PropertyField<Proposal, DateTime>
            {
                // Constructors
                public CreationDateField()
                    : base(Proposal.Properties.CreationDateProperty.GetDescriptor())
                {
                }

                // Methods
                public override bool ValueRequired()
                {
                    // Creation and modification dates are both marked as required; the lock date
                    // further down is not.
                    return true;
                }
            }
            public sealed class ModificationDateField : PropertyField<Proposal, DateTime>
            {
                // Constructors
                public ModificationDateField()
                    : base(Proposal.Properties.ModificationDateProperty.GetDescriptor())
                {
                }

                // Methods
                public override bool ValueRequired()
                {
                    return true;
                }
            }
            public sealed class ManagerField : TextPropertyField<Proposal>
            {
                // Constructors
                public ManagerField()
                    : base(Proposal.Properties.ManagerProperty.GetDescriptor())
                {
                }
            }
            public sealed class BusinessUnitField : TextPropertyField<Proposal>
            {
                // Constructors
                public BusinessUnitField()
                    : base(Proposal.Properties.BusinessUnitProperty.GetDescriptor())
                {
                }
            }
            public sealed class RFQField : TextPropertyField<Proposal>
            {
                // Constructors
                public RFQField()
                    : base(Proposal.Properties.RFQProperty.GetDescriptor())
                {
                }
            }
            public sealed class ProposalGroupingField : TextPropertyField<Proposal>
            {
                // Constructors
                public ProposalGroupingField()
                    : base(Proposal.Properties.ProposalGroupingProperty.GetDescriptor())
                {
                }
            }
            /// <summary>
            /// This field has no property descriptor behind it, so it supplies its own Name and
            /// computes its value.
            /// </summary>
            public sealed class LocationField : Field<Proposal, string>
            {
                // Constructors
                public LocationField()
                {
                }

                // Properties
                internal override string Name
                {
                    // This fixed name stands in for the name a descriptor would give.
                    get { return "Location"; }
                }

                // Methods
                public override bool ValueRequired()
                {
                    return true;
                }
                protected override BOPropertyValue<string> GetValueCore(Proposal item)
                {
                    // The value is the full path of the folder that holds the proposal, so the
                    // proposal needs a parent folder for this read.
                    return item.ParentFolder.GetFullPath();
                }
            }
            /// <summary>
            /// Like Location, this field is computed, here from the proposal's Locked member rather
            /// than a property descriptor.
            /// </summary>
            public sealed class LockedField : Field<Proposal, bool>
            {
                // Constructors
                public LockedField()
                {
                }

                // Properties
                internal override string Name
                {
                    get { return "Locked"; }
                }

                // Methods
                public override bool ValueRequired()
                {
                    return true;
                }
                protected override BOPropertyValue<bool> GetValueCore(Proposal item)
                {
                    // The bool is returned directly and converted to BOPropertyValue<bool> on
                    // return.
                    return item.Locked;
                }
            }
            /// <summary>
            /// Unlike Locked, the lock date does not override ValueRequired.
            /// </summary>
            public sealed class LockDateField : PropertyField<Proposal, DateTime>
            {
                // Constructors
                public LockDateField()
                    : base(Proposal.Properties.LockDateProperty.GetDescriptor())
                {
                }
            }
            /// <summary>
            /// A numbered proposal text field: its value comes from the text field property at
            /// Index, while its description and enabled state come from the workspace definition at
            /// the same Index.
            /// </summary>
            public sealed class TextField : TextPropertyField<Proposal>
            {
                // Constructors
                internal TextField(int index)
                    : base(Proposal.Properties.TextFieldProperty.GetDescriptor(index))
                {
                    // Index ties this field both to its property slot and to its definition slot.
                    Index = index;
                }
                
                // Properties
                public int Index { get; private set; }

                internal override string Name
                {
                    // The key is the property id name plus the index; for example, index 7 gives
                    // the id name followed by "7", so each of the twenty fields has a distinct
                    // key.
                    get { return propertyDescriptor.Id.Name + Index.ToString(); }
                }

                // Methods
                public override string Description(IComponentContext context)
                {
                    // The display text is the Name of the definition at this Index in the
                    // workspace's proposal defaults.
                    return GetDefinition(context).Name;
                }
                public override bool IsDefined(IComponentContext context)
                {
                    // A text field counts as defined only if the base check passes and its
                    // definition is enabled, so disabled slots are treated as undefined.
                    return base.IsDefined(context) && IsEnabled(context);
                }
                public override bool IsDefined(Proposal item)
                {
                    // The per-proposal overload applies the same enabled test, passing the
                    // proposal as the context.
                    return base.IsDefined(item) && IsEnabled(item);
                }
                public override SelectionFieldCategory Category
                {
                    // This category is not Standard, so Fields.GetField routes lookups for it to
                    // the text set.
                    get { return SelectionFieldCategory.ProposalText; }
                }

                private bool IsEnabled(IComponentContext context)
                {
                    return GetDefinition(context).Enabled;
                }
                private ProposalTextFieldDefinition GetDefinition(IComponentContext context)
                {
                    // The definition is found by position, so the order of the definitions in
                    // ProposalDefaults.TextFields must line up with the field indices.
                    return context.Workspace.ProposalDefaults.TextFields[Index];
                }
            }
        }
    }
}
