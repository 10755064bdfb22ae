using System.Linq;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.Security;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;

namespace VALNOTEC.ProPricer.Model
{
    /// <summary>
    /// Represents a proposal phase
    /// </summary>
    [BODescriptorType(typeof(Phase.Descriptor))]
    public sealed partial class Phase : ChildEntity<Proposal, PhaseCollection, Phase, PhaseData, PhaseDataBuffer, PhaseEditContext>.BMObject,
        IEditableNameProvider
    {
        #region Constructors

        private Phase() { }

        #endregion

        protected override PermissionSet GetPermissionsCore()
        {
            return SecurityDescriptor.DerivePermissions(base.GetPermissionsCore(), ComponentContext.GetPermissions(SecurityTarget.Proposal_PhaseInfo));
        }

        protected override void OnInitializeNew()
        {
            base.OnInitializeNew();
            dataBuffer.Name = string.Empty;
            // Only the first phase gets a default start, the proposal start. Later phases start
            // with no date, so the required-start-date rule holds the item until a date is chosen.
            dataBuffer.StartDate = parentCollection.Count != 0 ? (TimeFrame?)null : BasePeriod.Start;
        }

        #region Instance

        /// <summary><see cref="DataSynchronizer{T,D}.UpdateContent"/></summary>
        protected override void UpdateContent(PhaseData source)
        {
            dataBuffer.Name = (string)source.Name;
            // The stored date is converted into a time frame of the proposal's current timescale.
            dataBuffer.StartDate = source.StartDate.ToTimeFrame(Parent.TimescaleInternal);
        }

        /// <summary><see cref="DataSynchronizer{T,D}.PushContent"/></summary>
        protected override void PushContent(ref PhaseData target)
        {
            target.Name = (Text)dataBuffer.Name;
            // This assumes the start date is set. Value throws if it is still null.
            target.StartDate = StartDateCore.Value;
        }

        /// <summary>
        /// Compares name and start date, the fields copied in and out above.
        /// </summary>
        protected override bool DataEquals(PhaseDataBuffer x, PhaseDataBuffer y)
        {
            return x.Name == y.Name && x.StartDate == y.StartDate;
        }

        protected override void OnDelete(IUndoContext undoContext)
        {
            // The next phase takes over the deleted phase's start date so no gap opens in the
            // period. This is skipped during a collection update or when the phase is the last
            // one.
            base.OnDelete(undoContext);

            // Adjust next phase start date
            if(!parentCollection.IsUpdating() && !IsLast)
                Next.UpdateStartDate(StartDateCore, undoContext);
        }

        protected override BOValidationRule[] GetValidationRules()
        {
            return rules;
        }

        #endregion

        #region Interface 

        /// <summary>
        /// Gets the position of this instance within the parent collection.
        /// </summary>
        public int Position { get { return index; } }

        /// <summary>
        /// Gets whether this is the first phase.
        /// </summary>
        public bool IsFirst { get { return index == 0; } }

        /// <summary>
        /// Gets whether this is the last phase.
        /// </summary>
        public bool IsLast { get { return index == parentCollection.items.Count - 1; } }

        /// <summary>
        /// Gets the phase before this instance, or null
        /// </summary>
        public Phase Prev { get { return IsFirst ? null : parentCollection[index - 1]; } }

        /// <summary>
        /// Gets the phase after this instance, or null
        /// </summary>
        public Phase Next { get { return IsLast ? null : parentCollection[index + 1]; } }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <remarks>
        /// Required. Must be unique.
        /// </remarks>
        public string Name
        {
            get { return Properties.NameProperty.GetDescriptor().GetValue(this); }
            set { Properties.NameProperty.GetDescriptor().SetValue(this, value); }
        }

        /// <summary>
        /// Gets or sets the start date.
        /// </summary>
        /// <remarks>
        /// Must be within the proposal period and must follow the start of the previous phase, if any.
        /// </remarks>
        public TimeFrame StartDate
        {
            // The start date is read through the property descriptor, so reads and writes go
            // through its read-only and period checks.
            get { return (TimeFrame)Properties.StartDateProperty.GetDescriptor().GetValue(this); }
            set { Properties.StartDateProperty.GetDescriptor().SetValue(this, value); }
        }

        /// <summary>
        /// Gets or sets the end date.
        /// </summary>
        /// <remarks>
        /// Default value equals the start date of the next phase less one. If this is the last phase,
        /// then the default value is the proposal end date.
        /// </remarks>
        public TimeFrame EndDate
        {
            // The end date is stored only as the next phase's start minus one, or the proposal end
            // for the last phase; it is derived, not kept by itself.
            get { return (TimeFrame)Properties.EndDateProperty.GetDescriptor().GetValue(this); }
            set { Properties.EndDateProperty.GetDescriptor().SetValue(this, value); }
        }

        /// <summary>
        /// Gets the <see cref="TimePeriod"/> spanning this phase.
        /// </summary>
        public TimePeriod Period
        {
            get
            {
                // The accessible scope lets the period be computed even where the caller would
                // otherwise lack read access.
                using (var scope = OpenAccessibleScope())
                    return GetPeriod();
            }
        }


        #region Implementation

        private TimePeriod BasePeriod { get { return parentCollection.BasePeriod; } }

        private TimePeriod GetPeriod()
        {
            return new TimePeriod(Parent.TimescaleInternal, GetStartDate(), GetEndDate());
        }

        private bool IsStartDateEditable()
        {
            // A new phase's start is editable only when it is not the only phase. An existing
            // phase's start is editable only when it is not first, because the first phase is
            // pinned to the proposal start.
            return IsNew() ? parentCollection.Count > 1 : !IsFirst;
        }

        /// <summary>
        /// The allowed start range is the whole proposal period for a new phase. For an existing
        /// phase it runs from the day after the previous phase's start to this phase's own end. For
        /// example, if the previous phase starts at frame 5 and this phase ends at frame 9, the
        /// range is 6 to 9.
        /// </summary>
        private TimePeriod GetStartDateRange()
        {
            var result = BasePeriod;
            if (!IsNew())
            {
                var prev = Prev;
                if (prev != null)
                    result.Start = prev.GetStartDate().Value + 1;
                // The start date cannot pass the end date, so that every phase keeps at least one
                // frame.
                result.End = GetEndDate();
            }
            return result;
        }

        /// <summary>
        /// This reads the buffer without checks and throws when the start date is null.
        /// </summary>
        internal TimeFrame StartDateCore { get { return dataBuffer.StartDate.Value; } }

        private TimeFrame GetEndDateCore(Phase ignore = null)
        {
            return CalcEndDateCore(GetNext(ignore));
        }

        /// <summary>
        /// For example, if the next phase starts at frame 10, this phase ends at frame 9. The last
        /// phase ends at the proposal end.
        /// </summary>
        private TimeFrame CalcEndDateCore(Phase next)
        {
            return next == null ? BasePeriod.End.Value : next.StartDateCore - 1;
        }

        /// <summary>
        /// A set end date is kept in the edit context instead of the data buffer.
        /// </summary>
        private void SetEndDate(TimeFrame value)
        {
            editContext.EndDate = value;
        }

        /// <summary>
        /// The position of this phase in its collection; the phases are kept in start date order.
        /// </summary>
        private int index { get { return parentCollection.items.IndexOf(this); } }

        /// <summary>
        /// The start date as stored; a new phase may have none yet.
        /// </summary>
        private TimeFrame? GetStartDate()
        {
            return dataBuffer.StartDate;
        }

        private void SetStartDate(TimeFrame value)
        {
            dataBuffer.StartDate = value;
        }

        /// <summary>
        /// An end date set during an edit holds until the edit ends; otherwise the end follows
        /// from the start of the next phase.
        /// </summary>
        private TimeFrame? GetEndDate()
        {
            if (IsEditing() && editContext.EndDate.HasValue)
                return editContext.EndDate;
            return GetEndDateCore();
        }

        /// <summary>
        /// The end date moves the start of the next phase, so only a phase followed by another
        /// one has an editable end.
        /// </summary>
        private bool IsEndDateEditable()
        {
            return GetNext() != null;
        }

        /// <summary>
        /// The end may run from this phase's start up to the frame before the next phase's end, so
        /// that the next phase keeps at least one frame.
        /// </summary>
        private TimePeriod GetEndDateRange()
        {
            var result = BasePeriod;
            result.Start = GetStartDate();
            var next = GetNext();
            if (next != null)
                result.End = next.GetEndDateCore() - 1;
            return result;
        }

        /// <summary>
        /// The phase after this one, passing over the phase to ignore.
        /// </summary>
        private Phase GetNext(Phase ignore = null)
        {
            var items = parentCollection.items;
            for (int i = index + 1; i < items.Count; i++)
            {
                if (!ReferenceEquals(items[i], ignore))
                    return items[i];
            }
            return null;
        }

        /// <summary>
        /// Moves the start date as a follow-on of another phase's change; the undo context
        /// restores the former start. Returns whether the start date changed.
        /// </summary>
        internal bool UpdateStartDate(TimeFrame value, IUndoContext undoContext)
        {
            if (dataBuffer.StartDate == value)
                return false;
            undoContext.Push(new UndoStartDateCommand(this));
            dataBuffer.StartDate = value;
            return true;
        }

        /// <summary>
        /// An end date set during the edit moves the next phase to start on the following frame.
        /// </summary>
        protected override void OnEditCommiting()
        {
            var endDate = editContext.EndDate;
            var next = GetNext();
            if (endDate.HasValue && next != null && next.StartDateCore != endDate.Value + 1)
                next.UpdateStartDate(endDate.Value + 1, ChildUndoContext);
            base.OnEditCommiting();
        }

        #endregion

        #endregion

        #region Nested Types

        /// <summary>
        /// The rules are shared by all phases. The end date is required alongside the name and
        /// start date, and names must be unique across the collection.
        /// </summary>
        static readonly BOValidationRule[] rules = new BOValidationRule[]
        {
            new General.Rules.BORequiredPropertyRule(Properties.NameProperty.GetDescriptor()),
            new General.Rules.BORequiredPropertyRule(Properties.StartDateProperty.GetDescriptor()),
            new General.Rules.BORequiredPropertyRule(Properties.EndDateProperty.GetDescriptor()),
            new General.Rules.BOUniqueNameRule(Properties.NameProperty.GetDescriptor())
        };

        private sealed class Descriptor : BODescriptor
        {
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                if (propertyId == PropertyIds.Name)
                    return Properties.NameProperty.GetDescriptor();
                if (propertyId == PropertyIds.StartDate)
                    return Properties.StartDateProperty.GetDescriptor();
                if (propertyId == PropertyIds.EndDate)
                    return Properties.EndDateProperty.GetDescriptor();
                return base.GetPropertyDescriptor(propertyId);
            }
        }

        private sealed class UndoStartDateCommand : UndoCommand<Phase>
        {
            TimeFrame originalValue;

            /// <summary>
            /// The start date is captured when the command is created, so executing it restores the
            /// value from before the change.
            /// </summary>
            public UndoStartDateCommand(Phase target) : base(target)
            {
                this.originalValue = target.StartDateCore;
            }
            public override void Execute()
            {
                // A phase whose buffer has been released by deletion or disposal is left as it is.
                if (target.dataBuffer != null)
                    target.dataBuffer.StartDate = originalValue;
            }
        }

        /// <summary>
        /// Contains property descriptors for public instance properties of Phase.
        /// </summary>
        public abstract new class Properties : BusinessObject.Properties
        {
            #region Constructors

            /// <summary>
            /// Prevents a default instance of the Properties class from being created.
            /// </summary>
            protected Properties() { }

            #endregion

            #region NameProperty

            /// <summary>
            /// Describes the Name property.
            /// </summary>
            public sealed class NameProperty : BONamePropertyDescriptor<Phase>
            {
                /// <summary>
                /// Gets the associated BOPropertyDescriptor.
                /// </summary>
                /// <returns>BOPropertyDescriptor</returns>
                public static Properties.NameProperty GetDescriptor()
                {
                    return Properties.NameProperty.sharedDescriptor;
                }

                /// <summary>
                /// Initializes a new instance of the NameProperty class.
                /// </summary>
                private NameProperty() { }

                protected override BOPropertyValue<string> CoreGetValue(Phase component)
                {
                    return component.dataBuffer.Name;
                }

                protected override void CoreSetValue(Phase component, BOPropertyValue<string> value)
                {
                    component.dataBuffer.Name = value.Value;
                }

                private static readonly Properties.NameProperty sharedDescriptor = new Properties.NameProperty();
            }

            #endregion

            #region StartDateProperty

            /// <summary>
            /// Describes the StartDate property.
            /// </summary>
            public sealed class StartDateProperty : BODatePropertyDescriptor<Phase>
            {
                /// <summary>
                /// Gets the associated BOPropertyDescriptor.
                /// </summary>
                /// <returns>BOPropertyDescriptor</returns>
                public static Properties.StartDateProperty GetDescriptor()
                {
                    return Properties.StartDateProperty.sharedDescriptor;
                }

                /// <summary>
                /// Initializes a new instance of the StartDateProperty class.
                /// </summary>
                private StartDateProperty() : base(PropertyIds.StartDate) { }

                protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
                {
                    return true;
                }

                protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
                {
                    // Read-only is decided per phase, because whether the start date can be edited
                    // depends on the phase's position.
                    return BOPropertyAttribute.Dynamic(true);
                }
                protected override bool CoreIsReadOnly(Phase component)
                {
                    return !component.IsStartDateEditable();
                }

                protected override TimePeriod CoreGetPeriod(IComponentContext context)
                {
                    // Without a specific phase, any date in the proposal period is offered.
                    return context.Proposal.TimescaledPeriodInternal;
                }

                protected override TimePeriod CoreGetPeriod(Phase component)
                {
                    return component.GetStartDateRange();
                }

                protected override BOPropertyValue<TimeFrame> CoreGetValue(Phase component)
                {
                    return component.GetStartDate().ToPropertyValue();
                }

                protected override void CoreSetValue(Phase component, BOPropertyValue<TimeFrame> value)
                {
                    component.SetStartDate(value.Value);
                }

                private static readonly Properties.StartDateProperty sharedDescriptor = new Properties.StartDateProperty();
            }

            #endregion

            #region EndDateProperty

            /// <summary>
            /// Describes the EndDate property.
            /// </summary>
            public sealed class EndDateProperty : BODatePropertyDescriptor<Phase>
            {
                /// <summary>
                /// Gets the associated BOPropertyDescriptor.
                /// </summary>
                /// <returns>BOPropertyDescriptor</returns>
                public static Properties.EndDateProperty GetDescriptor()
                {
                    return Properties.EndDateProperty.sharedDescriptor;
                }

                /// <summary>
                /// Initializes a new instance of the EndDateProperty class.
                /// </summary>
                private EndDateProperty() : base(PropertyIds.EndDate) { }

                protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
                {
                    return BOPropertyAttribute.Dynamic(true);
                }
                /// <summary>
                /// The end date is required only when it is editable. Otherwise it is derived and
                /// cannot be missing.
                /// </summary>
                protected override bool CoreIsRequired(Phase component)
                {
                    return component.IsEndDateEditable();
                }

                protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
                {
                    return BOPropertyAttribute.Dynamic(true);
                }
                protected override bool CoreIsReadOnly(Phase component)
                {
                    return !component.IsEndDateEditable();
                }

                protected override TimePeriod CoreGetPeriod(IComponentContext context)
                {
                    return context.Proposal.TimescaledPeriodInternal;
                }

                protected override TimePeriod CoreGetPeriod(Phase component)
                {
                    return component.GetEndDateRange();
                }

                protected override BOPropertyValue<TimeFrame> CoreGetValue(Phase component)
                {
                    return component.GetEndDate().ToPropertyValue();
                }

                protected override void CoreSetValue(Phase component, BOPropertyValue<TimeFrame> value)
                {
                    component.SetEndDate(value.Value);
                }

                private static readonly Properties.EndDateProperty sharedDescriptor = new Properties.EndDateProperty();
            }

            #endregion
        }

        #endregion
    }
}
