/*
 * A business entity for one dependency between two tasks of a proposal. Its endpoints are fixed
 * when it is initialized, either from TaskLinkInfo for new links or by resolving stored task ids.
 * Type, lag type and lag live in the data buffer and are read under an accessible scope. The
 * owning TaskLinkCollection indexes links by successor through successorIndexHandle, and both
 * unique-key checks use this index or the collection to reject a second link between the same two
 * tasks.
 */
using System;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;

namespace VALNOTEC.ProPricer.Model
{

    [BODescriptorType(typeof(Descriptor))]
    internal sealed class TaskLink : BusinessEntity<Proposal, TaskLinkCollection, TaskLink, TaskLinkData, TaskLinkDataBuffer, BOEditContext<TaskLinkDataBuffer>>.BMObject
    {
        /// <summary>
        /// Slot used by the collection's successor index to find this link's entry. It is only read
        /// and written through SuccessorIndexController.
        /// </summary>
        internal BOKeyIndex<Task, TaskLink>.Handle successorIndexHandle;

        private TaskLink() { }

        /// <summary>
        /// Scans only the links that share this link's successor, using the index. It fails as soon
        /// as another one also has the same predecessor.
        /// </summary>
        internal override bool ValidateUniqueKeyRule(BOUniqueKeyRule sender, ref BOValidationRuleError errorInfo)
        {
            foreach (TaskLink item in parentCollection.successorIndex.FindAll(Successor))
            {
                if (item != this && item.Predecessor == Predecessor)
                {
                    sender.SetErrorInfo(this, ref errorInfo);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The index is refreshed after the base indexes so that lookups by successor follow the
        /// link's current Successor.
        /// </summary>
        internal override void UpdateIndexes()
        {
            base.UpdateIndexes();
            parentCollection.successorIndex.Update(this);
        }

        /// <summary>
        /// The endpoints come from the TaskLinkInfo that TaskLinkCollection.Add passes to
        /// AddNewCore. They are set before base initialization runs.
        /// </summary>
        protected override void OnInitializeNew()
        {
            var initializationState = (TaskLinkInfo)editContext.InitializationState;

            Predecessor = initializationState.Predecessor;
            Successor = initializationState.Successor;

            base.OnInitializeNew();
        }

        /// <summary>
        /// Stored predecessor and successor ids are turned back into Task objects of this proposal.
        /// </summary>
        protected override void OnInitialize(TaskLinkData content)
        {
            Predecessor = Parent.Tasks.Resolve(content.PredecessorId);
            Successor = Parent.Tasks.Resolve(content.SuccessorId);

            base.OnInitialize(content);
        }

        /// <summary>
        /// Only type, lag type and lag are copied into the buffer. The endpoints are set once, in
        /// OnInitialize, and are not refreshed here.
        /// </summary>
        protected sealed override void UpdateContent(TaskLinkData source)
        {
            dataBuffer.Type = source.Type;
            dataBuffer.LagType = source.LagType;
            dataBuffer.Lag = source.Lag;
        }

        /// <summary>
        /// The endpoints are written as task ids, which is the form that OnInitialize resolves
        /// again on load.
        /// </summary>
        protected sealed override void PushContent(TaskLinkData target)
        {
            target.PredecessorId = Predecessor.Id;
            target.SuccessorId = Successor.Id;
            target.Type = dataBuffer.Type;
            target.LagType = dataBuffer.LagType;
            target.Lag = dataBuffer.Lag;
        }

        /// <summary>
        /// Links report as not editable, while IsDeletableCore allows them to be deleted.
        /// </summary>
        protected override bool IsEditableCore()
        {
            return false;
        }

        protected override bool IsDeletableCore()
        {
            return true;
        }

        protected override BOValidationRule[] GetValidationRules()
        {
            return Rules.GetRules();
        }

        /// <summary>
        /// The endpoints are plain properties, fixed at initialization and read without an
        /// accessible scope.
        /// </summary>
        public Task Predecessor { get; private set; }

        public Task Successor { get; private set; }

        public TaskLinkType Type
        {
            get
            {
                using (OpenAccessibleScope())
                    return dataBuffer.Type;
            }
        }

        public TaskLinkLagType LagType
        {
            get
            {
                using (OpenAccessibleScope())
                    return dataBuffer.LagType;
            }
        }

        public int Lag
        {
            get
            {
                using (OpenAccessibleScope())
                    return dataBuffer.Lag;
            }
        }

        /// <summary>
        /// Converts the stored lag by dividing it by a factor that depends on the lag type. Minute
        /// and percent types return the value unchanged. For example, 2880 with Days gives 2880/480
        /// = 6, with ElapsedDays gives 2880/1440 = 2, and with ElapsedWeeks gives about 0.286. Any
        /// lag type value not listed throws InvalidCastException.
        /// </summary>
        public double LagInLagType
        {
            get
            {
                using (OpenAccessibleScope())
                {
                    double lag = dataBuffer.Lag;

                    switch (dataBuffer.LagType)
                    {
                        case TaskLinkLagType.Minutes:
                        case TaskLinkLagType.MinutesEstimated:
                        case TaskLinkLagType.ElapsedMinutes:
                        case TaskLinkLagType.ElapsedMinutesEstimated:
                            return lag;

                        case TaskLinkLagType.Hours:
                        case TaskLinkLagType.HoursEstimated:
                            return lag / 60d;

                        case TaskLinkLagType.ElapsedHours:
                        case TaskLinkLagType.ElapsedHoursEstimated:
                            return lag / 60d;

                        case TaskLinkLagType.Days:
                        case TaskLinkLagType.DaysEstimated:
                            return lag / 480d;

                        case TaskLinkLagType.ElapsedDays:
                        case TaskLinkLagType.ElapsedDaysEstimated:
                            return lag / 1440d;

                        case TaskLinkLagType.Weeks:
                        case TaskLinkLagType.WeeksEstimated:
                            return lag / 2400d;

                        case TaskLinkLagType.ElapsedWeeks:
                        case TaskLinkLagType.ElapsedWeeksEstimated:
                            return lag / 10080d;

                        case TaskLinkLagType.Months:
                        case TaskLinkLagType.MonthsEstimated:
                            return lag / 9600d;

                        case TaskLinkLagType.ElapsedMonths:
                        case TaskLinkLagType.ElapsedMonthsEstimated:
                            return lag / 43200d;

                        case TaskLinkLagType.Percents:
                        case TaskLinkLagType.PercentsEstimated:
                        case TaskLinkLagType.ElapsedPercents:
                        case TaskLinkLagType.ElapsedPercentsEstimated:
                            return lag;

                        default:
                            throw new InvalidCastException();
                    }
                }
            }
        }

        private sealed class Descriptor : BODescriptor
        {
        }

        /// <summary>
        /// Holds one static rule array that every link shares; GetRules returns that same instance
        /// each time.
        /// </summary>
        public abstract class Rules
        {
            internal Rules() { }

            internal static BOValidationRule[] GetRules()
            {
                return rules;
            }

            private static readonly BOValidationRule[] rules = new BOValidationRule[]
                {
                    new UniqueKeyRule(),
                };

            internal sealed class UniqueKeyRule : BOUniqueKeyRule
            {
                /// <summary>
                /// At most one link may join the same predecessor to the same successor.
                /// </summary>
                internal override bool DefaultValidate(BusinessObject component, ref BOValidationRuleError errorInfo)
                {
                    // Unlike ValidateUniqueKeyRule, this walks every link in the parent
                    // collection, not just those found through the successor index.
                    var link = (TaskLink)component;
                    foreach (BusinessObject other in component.ParentCollection.GetInternalIterator())
                    {
                        if (!ReferenceEquals(other, component) && ((TaskLink)other).Predecessor == link.Predecessor && ((TaskLink)other).Successor == link.Successor)
                        {
                            SetErrorInfo(component, ref errorInfo);
                            return false;
                        }
                    }
                    return true;
                }

                /// <summary>
                /// Returning false means no property change causes this rule to be checked again.
                /// </summary>
                protected override bool CoreIsDependentOf(BOPropertyId propertyId)
                {
                    return false;
                }

                /// <summary>
                /// Only the message is recorded; the component argument is not used.
                /// </summary>
                internal override void SetErrorInfo(BusinessObject component, ref BOValidationRuleError errorInfo, string errorMessage)
                {
                    errorInfo.Message = errorMessage;
                }
            }
        }
    }
}
