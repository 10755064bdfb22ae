/*
 * Converts Entity Framework data-model entities loaded for a proposal into the snapshot objects of
 * the Data layer, covering entity locks, workflows with their steps, assignments and overrides,
 * resource identities, spreads and travel expenses. Public GetSnapshot and GetSpreadSnapshot
 * overloads are the entry points; they copy scalar ids and flags and, where a child collection
 * exists, pass it to private helpers that C# overload resolution selects by the entity's static
 * type. Helpers that read a child collection turn a null collection into an empty list or
 * dictionary, so callers get a container even when the navigation was not loaded. Some navigations
 * are dereferenced directly and must be loaded before conversion, while others are read with
 * null-conditional access and default to false or null.
 */
namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    using VALNOTEC.BELROTIX.Estimator.Data.Lock;
    using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
    using VALNOTEC.BELROTIX.Estimator.Data.Workflow;
    using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
    using NodaTime.Extensions;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Data helper (primarily converts DTOs to data snapshots).
    /// </summary>
    public static partial class DataHelper
    {
        /// <summary>
        /// Gets a snapshot of entity lock data.
        /// </summary>
        /// <param name="dto">The entity lock.</param>
        /// <returns>The snapshot.</returns>
        public static EntityLockSnapshot GetSnapshot(this EntityLockData dto)
        {
            // When UserId has a value, the name is taken from the User navigation, which must
            // therefore be loaded. With no UserId, the UserName stored on the lock row itself is
            // used instead.
            string username = dto.UserId.HasValue ? dto.User.Name : dto.UserName;
            // The integer Type is cast straight to LockAggregateType with no range check, so an
            // unknown stored value becomes an unnamed enum value rather than an error. LockedIn is
            // rebuilt from its stored form by DeserializeZoneTimestamp.
            return new EntityLockSnapshot
            {
                Id = dto.Id,
                Proposal = dto.ProposalId,
                LockedIn = DeserializeZoneTimestamp(dto.LockedIn),
                Source = dto.RootId,
                SourceType = (LockAggregateType)dto.Type,
                User = dto.UserId,
                UserName = username,
                Locks = GetLockObjectSnapshots(dto)
            };
        }

        /// <summary>
        /// Gets the lock object snapshots.
        /// </summary>
        /// <param name="dto">The parent lock object.</param>
        /// <returns>The select snapshots.</returns>
        private static IList<LockObjectSnapshot> GetLockObjectSnapshots(EntityLockData dto)
        {
            // Flattens the six typed lock-object collections of one lock into a single list. Each
            // entry keeps only the source id and a LockAggregateType that tells which collection
            // it came from. Collections are appended in a fixed order: PBS, Task, Alias,
            // ResourceEstimate, Trip, TravelEstimate. For example, two PBS rows and one travel row
            // give three entries, with the two PBS entries first and the Trip entry last.
            List<LockObjectSnapshot> snapshot = new List<LockObjectSnapshot>();

            // A null collection, such as a navigation that was not included in the query, is
            // skipped and adds nothing instead of throwing.
            if (dto.PBSLockObjects != null)
            {
                foreach (PBSLockObjectData t in dto.PBSLockObjects)
                {
                    // Within each kind, entries follow the enumeration order of that collection.
                    snapshot.Add(GetLockObjectSnapshot(t.SourceId, LockAggregateType.PBS));
                }
            }

            // Task lock rows follow all PBS rows in the result.
            if (dto.TaskLockObjects != null)
            {
                foreach (TaskLockObjectData t in dto.TaskLockObjects)
                {
                    snapshot.Add(GetLockObjectSnapshot(t.SourceId, LockAggregateType.Task));
                }
            }

            // Resource alias lock rows are tagged Alias.
            if (dto.ResourceAliasLockObjects != null)
            {
                foreach (ResourceAliasLockObjectData t in dto.ResourceAliasLockObjects)
                {
                    snapshot.Add(GetLockObjectSnapshot(t.SourceId, LockAggregateType.Alias));
                }
            }

            // Resource estimate lock rows are tagged ResourceEstimate.
            if (dto.ResourceEstimateLockObjects != null)
            {
                foreach (ResourceEstimateLockObjectData t in dto.ResourceEstimateLockObjects)
                {
                    snapshot.Add(GetLockObjectSnapshot(t.SourceId, LockAggregateType.ResourceEstimate));
                }
            }

            // Travel lock rows are tagged Trip, while travel estimate rows below get
            // TravelEstimate, so the two travel kinds stay distinguishable.
            if (dto.TravelLockObjects != null)
            {
                foreach (TravelLockObjectData t in dto.TravelLockObjects)
                {
                    snapshot.Add(GetLockObjectSnapshot(t.SourceId, LockAggregateType.Trip));
                }
            }

            if (dto.TravelEstimateLockObjects != null)
            {
                foreach (TravelEstimateLockObjectData t in dto.TravelEstimateLockObjects)
                {
                    snapshot.Add(GetLockObjectSnapshot(t.SourceId, LockAggregateType.TravelEstimate));
                }
            }

            // An empty list, never null, is returned when every collection is null or empty.
            return snapshot;
        }

        /// <summary>
        /// Gets the lock object snapshot.
        /// </summary>
        /// <param name="source">The source id.</param>
        /// <param name="type">The type.</param>
        /// <returns>The snapshot.</returns>
        private static LockObjectSnapshot GetLockObjectSnapshot(Guid source, LockAggregateType type)
        {
            // Shared factory that lets all six loops above build identical two-field entries.
            return new LockObjectSnapshot
            {
                Source = source,
                Type = type
            };
        }

        /// <summary>
        /// Gets a snapshot of a workflow data.
        /// </summary>
        /// <param name="dto">The workflow.</param>
        /// <returns>The snapshot.</returns>
        public static WorkflowSnapshot GetSnapshot(WorkflowData dto)
        {
            // Unlike the step overload, this is not an extension method. Admins are converted by
            // the WorkflowData overload of GetSnapshots, and the stored LinkType integer is cast
            // to WorkflowLinkType without validation.
            return new WorkflowSnapshot
            {
                Id = dto.Id,
                Proposal = dto.ProposalId,
                LinkType = (WorkflowLinkType)dto.LinkType,
                AdminUsers = GetSnapshots(dto)
            };
        }

        /// <summary>
        /// Gets a snapshot of a workflow step data.
        /// </summary>
        /// <param name="dto">The workflow step.</param>
        /// <returns>The snapshot</returns>
        public static WorkflowStepSnapshot GetSnapshot(this WorkflowStepData dto)
        {
            // Proposal is read through the Workflow navigation, so the parent workflow must be
            // loaded along with the step. The associated users come from the WorkflowStepData
            // overload of GetSnapshots.
            return new WorkflowStepSnapshot
            {
                Id = dto.Id,
                AutoLock = dto.AutoLock,
                Description = dto.Description,
                DueDate = dto.DueDate,
                IsLastStep = dto.IsLastStep,
                Name = dto.Name,
                Position = dto.Position,
                Workflow = dto.WorkflowId,
                Proposal = dto.Workflow.ProposalId,
                AssociatedUsers = GetSnapshots(dto)
            };
        }

        /// <summary>
        /// Gets a snapshot of a workflow step pbs assignment data.
        /// </summary>
        /// <param name="dto">The workflow step assignment.</param>
        /// <returns>The snapshot</returns>
        public static WorkflowStepAssignmentSnapshot GetSnapshot(WorkflowStepPBSAssignmentData dto)
        {
            // The assignment type is fixed to PBS by this overload rather than read from the row;
            // this is how the PBS and Task assignment entities map onto one snapshot type.
            return new WorkflowStepAssignmentSnapshot
            {
                Id = dto.Id,
                AssignmentType = WorkflowLinkType.PBS,
                CurrentStep = dto.CurrentStepId,
                Source = dto.SourceId
            };
        }

        /// <summary>
        /// Gets a snapshot of a workflow step pbs override data.
        /// </summary>
        /// <param name="dto">The workflow step override.</param>
        /// <returns>The snapshot</returns>
        public static WorkflowStepOverrideSnapshot GetSnapshot(this WorkflowStepPBSOverrideData dto)
        {
            // Type is fixed to PBS by the overload. The override's own user list is converted by
            // the WorkflowStepPBSOverrideData overload of GetSnapshots.
            return new WorkflowStepOverrideSnapshot
            {
                Id = dto.Id,
                DueDate = dto.DueDate,
                Source = dto.SourceId,
                Step = dto.StepId,
                Type = WorkflowLinkType.PBS,
                AssociatedUsers = GetSnapshots(dto)
            };
        }

        /// <summary>
        /// Gets a snapshot of a workflow step task assignment data.
        /// </summary>
        /// <param name="dto">The workflow step assignment.</param>
        /// <returns>The snapshot</returns>
        public static WorkflowStepAssignmentSnapshot GetSnapshot(WorkflowStepTaskAssignmentData dto)
        {
            // Same shape as the PBS assignment mapping, with AssignmentType fixed to Task.
            return new WorkflowStepAssignmentSnapshot
            {
                Id = dto.Id,
                AssignmentType = WorkflowLinkType.Task,
                CurrentStep = dto.CurrentStepId,
                Source = dto.SourceId
            };
        }

        /// <summary>
        /// Gets a snapshot of a workflow step task override data.
        /// </summary>
        /// <param name="dto">The workflow step override.</param>
        /// <returns>The snapshot</returns>
        public static WorkflowStepOverrideSnapshot GetSnapshot(this WorkflowStepTaskOverrideData dto)
        {
            // Task counterpart of the PBS override mapping. Type is fixed to Task, and users come
            // from the task-override user collection.
            return new WorkflowStepOverrideSnapshot
            {
                Id = dto.Id,
                DueDate = dto.DueDate,
                Source = dto.SourceId,
                Step = dto.StepId,
                Type = WorkflowLinkType.Task,
                AssociatedUsers = GetSnapshots(dto)
            };
        }

        /// <summary>
        /// Gets the admin snapshots.
        /// </summary>
        /// <param name="dto">The workflow data.</param>
        /// <returns>The select snapshots.</returns>
        private static IList<WorkflowAdminSnapshot> GetSnapshots(WorkflowData dto)
        {
            // A null or empty admin collection yields a new empty list, so the snapshot's
            // AdminUsers is never null.
            if (dto.WorkflowAdmins == null || dto.WorkflowAdmins.Count() == 0)
            {
                return new List<WorkflowAdminSnapshot>();
            }

            // Each admin row maps to a snapshot holding only its user id, via the private
            // WorkflowAdminData overload. ToList materialises the result in the collection's
            // order, so two admin rows give a two-item list in the same order.
            return dto.WorkflowAdmins.Select(t => GetSnapshot(t)).ToList();
        }

        /// <summary>
        /// Gets the associated user snapshot.
        /// </summary>
        /// <param name="dto">The workflow step data.</param>
        /// <returns>The select snapshots.</returns>
        private static IList<AssociatedUserSnapshot> GetSnapshots(WorkflowStepData dto)
        {
            // Same null-or-empty rule as for admins: a step with no associated users gets an empty
            // list.
            if (dto.WorkflowStepAssociatedUsers == null || dto.WorkflowStepAssociatedUsers.Count() == 0)
            {
                return new List<AssociatedUserSnapshot>();
            }

            // The lambda resolves to the WorkflowStepAssociatedUserData overload by the element
            // type.
            return dto.WorkflowStepAssociatedUsers.Select(t => GetSnapshot(t)).ToList();
        }

        /// <summary>
        /// Gets the associated user snapshot.
        /// </summary>
        /// <param name="dto">The workflow step pbs override data.</param>
        /// <returns>The select snapshots.</returns>
        private static IList<AssociatedUserSnapshot> GetSnapshots(WorkflowStepPBSOverrideData dto)
        {
            // PBS override users follow the same rule, and their element type picks the
            // WorkflowPBSAssociatedUserOverrideData overload below.
            if (dto.WorkflowPBSOverrideAssociatedUsers == null || dto.WorkflowPBSOverrideAssociatedUsers.Count() == 0)
            {
                return new List<AssociatedUserSnapshot>();
            }

            return dto.WorkflowPBSOverrideAssociatedUsers.Select(t => GetSnapshot(t)).ToList();
        }

        /// <summary>
        /// Gets the associated user snapshot.
        /// </summary>
        /// <param name="dto">The workflow step task override data.</param>
        /// <returns>The select snapshots.</returns>
        private static IList<AssociatedUserSnapshot> GetSnapshots(WorkflowStepTaskOverrideData dto)
        {
            // Task override users follow the same rule and use the
            // WorkflowTaskAssociatedUserOverrideData overload.
            if (dto.WorkflowTaskOverrideAssociatedUsers == null || dto.WorkflowTaskOverrideAssociatedUsers.Count() == 0)
            {
                return new List<AssociatedUserSnapshot>();
            }

            return dto.WorkflowTaskOverrideAssociatedUsers.Select(t => GetSnapshot(t)).ToList();
        }

        /// <summary>
        /// Gets the admin snapshot.
        /// </summary>
        /// <param name="dto">The admin data.</param>
        /// <returns>The snapshot</returns>
        private static WorkflowAdminSnapshot GetSnapshot(WorkflowAdminData dto)
        {
            // Only the user id is carried over; no other admin column reaches the snapshot.
            return new WorkflowAdminSnapshot
            {
                User = dto.UserId
            };
        }

        /// <summary>
        /// Gets the associated user snapshot.
        /// </summary>
        /// <param name="dto">The associated user data.</param>
        /// <returns>The snapshot</returns>
        private static AssociatedUserSnapshot GetSnapshot(WorkflowStepAssociatedUserData dto)
        {
            // Step, PBS-override and task-override user rows all collapse to the same
            // AssociatedUserSnapshot holding just the user id, so consumers cannot tell which
            // table a user came from.
            return new AssociatedUserSnapshot
            {
                User = dto.UserId
            };
        }

        /// <summary>
        /// Gets the associated user snapshot.
        /// </summary>
        /// <param name="dto">The associated user data.</param>
        /// <returns>The snapshot</returns>
        private static AssociatedUserSnapshot GetSnapshot(WorkflowPBSAssociatedUserOverrideData dto)
        {
            return new AssociatedUserSnapshot
            {
                User = dto.UserId
            };
        }

        /// <summary>
        /// Gets the associated user snapshot.
        /// </summary>
        /// <param name="dto">The associated user data.</param>
        /// <returns>The snapshot</returns>
        private static AssociatedUserSnapshot GetSnapshot(WorkflowTaskAssociatedUserOverrideData dto)
        {
            return new AssociatedUserSnapshot
            {
                User = dto.UserId
            };
        }

        /// <summary>
        /// Gets a snapshot of a local resource custom fields data.
        /// </summary>
        /// <param name="dto">The local resource custom field.</param>
        /// <returns>The snapshots.</returns>
        private static IList<LocalResourceCustomFieldValueSnapshot> GetLocalResourceCustomFieldValueSnapshots(LocalResourceCustomFieldData dto)
        {
            // Copies each value of a local custom field into a value snapshot of id, name and
            // description.
            List<LocalResourceCustomFieldValueSnapshot> snapshots = new List<LocalResourceCustomFieldValueSnapshot>();

            // A null Values collection yields an empty list rather than null.
            if (dto.Values == null)
            {
                return snapshots;
            }

            // The returned list keeps the order of the Values collection, one snapshot per value.
            foreach (LocalResourceCustomFieldValueData value in dto.Values)
            {
                LocalResourceCustomFieldValueSnapshot snapshot = new LocalResourceCustomFieldValueSnapshot
                {
                    Id = value.Id,
                    Name = value.Name,
                    Description= value.Description
                };

                snapshots.Add(snapshot);
            }

            return snapshots;
        }

        /// <summary>
        /// Gets a snapshot of a resource identity data.
        /// </summary>
        /// <param name="dto">The resource alias.</param>
        /// <returns>The snapshot.</returns>
        private static ResourceIdentitySnapshot GetResourceIdentitySnapshot(ResourceAliasData dto)
        {
            // Builds the resource identity of a resource alias from its four referenced entities
            // plus its field selections. Resource is dereferenced directly, so the Resource
            // navigation must be loaded. IndirectPool, RateBand and AccountingCalendar are
            // optional: when one is null, its id is still copied, Conflicted defaults to false
            // and, for the rate band, InputType is null.
            return new ResourceIdentitySnapshot
            {
                Resource = new ResourceIdentitySnapshot.ResourceSnapshot
                {
                    Id = dto.ResourceId,
                    InputType = dto.Resource.InputType,
                    Conflicted = dto.Resource.Conflicted
                },
                IndirectPool = new ResourceIdentitySnapshot.IndirectPoolSnapshot
                {
                    Id = dto.IndirectPoolId,
                    Conflicted = dto.IndirectPool?.Conflicted ?? false
                },
                RateBand = new ResourceIdentitySnapshot.RateBandSnapshot
                {
                    Id = dto.RateBandId,
                    InputType = dto.RateBand?.InputType,
                    Conflicted = dto.RateBand?.Conflicted ?? false
                },
                AccountingCalendar = new ResourceIdentitySnapshot.AccountingCalendarSnapshot
                {
                    Id = dto.AccountingCalendarId,
                    Conflicted = dto.AccountingCalendar?.Conflicted ?? false
                },
                ResourceFields = GetResourceFieldSnapshots(dto),
                LocalFields = GetLocalResourceFieldSnapshots(dto)
            };
        }

        /// <summary>
        /// Gets a snapshot of a resource identity data.
        /// </summary>
        /// <param name="dto">The travel.</param>
        /// <returns>The snapshot.</returns>
        private static ResourceIdentitySnapshot GetResourceIdentitySnapshot(TravelData dto)
        {
            // Travel counterpart of the alias identity. The same Resource, IndirectPool and
            // RateBand rules apply, but AccountingCalendar is a default-constructed snapshot
            // because no calendar is copied from the travel row. Fields come from the TravelData
            // overloads.
            return new ResourceIdentitySnapshot
            {
                Resource = new ResourceIdentitySnapshot.ResourceSnapshot
                {
                    Id = dto.ResourceId,
                    InputType = dto.Resource.InputType,
                    Conflicted = dto.Resource.Conflicted
                },
                IndirectPool = new ResourceIdentitySnapshot.IndirectPoolSnapshot
                {
                    Id = dto.IndirectPoolId,
                    Conflicted = dto.IndirectPool?.Conflicted ?? false
                },
                RateBand = new ResourceIdentitySnapshot.RateBandSnapshot
                {
                    Id = dto.RateBandId,
                    InputType = dto.RateBand?.InputType,
                    Conflicted = dto.RateBand?.Conflicted ?? false
                },
                AccountingCalendar = new ResourceIdentitySnapshot.AccountingCalendarSnapshot(),
                ResourceFields = GetResourceFieldSnapshots(dto),
                LocalFields = GetLocalResourceFieldSnapshots(dto)
            };
        }

        /// <summary>
        /// Gets the resource identity field.
        /// </summary>
        /// <param name="dto">The resource alias data.</param>
        /// <returns>The query.</returns>
        private static IList<ResourceIdentitySnapshot.ResourceFieldSnapshot> GetResourceFieldSnapshots(ResourceAliasData dto)
        {
            // Maps each alias resource-field selection to a definition id, a value id and the
            // value's Conflicted flag.
            List<ResourceIdentitySnapshot.ResourceFieldSnapshot> snapshots = new List<ResourceIdentitySnapshot.ResourceFieldSnapshot>();

            // Null ResourceFields yields an empty list.
            if (dto.ResourceFields == null)
            {
                return snapshots;
            }

            foreach (AliasResourceFieldInfoData field in dto.ResourceFields)
            {
                // ResourceFieldValue is dereferenced without a null check, so each field's value
                // navigation must be loaded.
                ResourceIdentitySnapshot.ResourceFieldSnapshot snapshot = new ResourceIdentitySnapshot.ResourceFieldSnapshot
                {
                    Definition = field.ResourceFieldId,
                    Value = field.ResourceFieldValueId,
                    Conflicted = field.ResourceFieldValue.Conflicted
                };

                snapshots.Add(snapshot);
            }

            return snapshots;
        }

        /// <summary>
        /// Gets the local resource field snapshots.
        /// </summary>
        /// <param name="dto">The resource alias data.</param>
        /// <returns>The query.</returns>
        private static IList<ResourceIdentitySnapshot.LocalResourceFieldSnapshot> GetLocalResourceFieldSnapshots(ResourceAliasData dto)
        {
            // Local custom field selections carry only a definition id and a value id, with no
            // Conflicted flag, unlike resource fields. Null LocalResourceCustomFields yields an
            // empty list.
            List<ResourceIdentitySnapshot.LocalResourceFieldSnapshot> snapshots = new List<ResourceIdentitySnapshot.LocalResourceFieldSnapshot>();

            if (dto.LocalResourceCustomFields == null)
            {
                return snapshots;
            }

            foreach (AliasLocalResourceCustomFieldInfoData field in dto.LocalResourceCustomFields)
            {
                // Definition is the custom field's id and Value is the id of the chosen value, not
                // the value text.
                ResourceIdentitySnapshot.LocalResourceFieldSnapshot snapshot = new ResourceIdentitySnapshot.LocalResourceFieldSnapshot
                {
                    Definition = field.LocalResourceCustomFieldId,
                    Value = field.LocalResourceCustomFieldValueId
                };

                snapshots.Add(snapshot);
            }

            return snapshots;
        }

        /// <summary>
        /// Gets the discrete value snapshots.
        /// </summary>
        /// <param name="dto">The resource estimate data.</param>
        /// <returns>The dictionary.</returns>
        private static IDictionary<int, double> GetResourceEstimateDiscreteValueSnapshots(ResourceEstimateData dto)
        {
            // Builds a period-to-value map from the estimate's discrete values. For example, rows
            // (period 1, 2.5) and (period 2, 4.0) give {1: 2.5, 2: 4.0}. Null DiscreteValues
            // yields an empty dictionary.
            Dictionary<int, double> snapshots = new Dictionary<int, double>();

            if (dto.DiscreteValues == null)
            {
                return snapshots;
            }

            foreach (DiscreteValueData value in dto.DiscreteValues)
            {
                // Dictionary.Add throws ArgumentException if two rows share a period, so each
                // period may appear at most once.
                snapshots.Add(value.Period, value.Value);
            }

            return snapshots;
        }

        /// <summary>
        /// Gets a snapshot of a resource estimate's spread data.
        /// </summary>
        /// <param name="dto">The resource estimate data.</param>
        /// <returns>The snapshot.</returns>
        public static SpreadSnapshot GetSpreadSnapshot(ResourceEstimateData dto)
        {
            // The curve is optional: with no Curve navigation, the id is still copied and
            // Conflicted is false. SpreadMethod is cast from its stored integer without
            // validation, and the duration parts come from GetResourceEstimateDurationSnapshot.
            return new SpreadSnapshot
            {
                Curve = new SpreadSnapshot.CurveSnapshot
                {
                    Id = dto.CurveId,
                    Conflicted = dto.Curve?.Conflicted ?? false
                },
                Amount = dto.SpreadAmount,
                Method = (SpreadMethod)dto.SpreadMethod,
                Duration = GetResourceEstimateDurationSnapshot(dto)
            };
        }

        /// <summary>
        /// Gets a snapshot of a travel estimate's spread data.
        /// </summary>
        /// <param name="dto">The travel estimate data.</param>
        /// <returns>The snapshot.</returns>
        public static SpreadSnapshot GetSpreadSnapshot(TravelEstimateData dto)
        {
            // Mirrors the resource estimate spread mapping for travel estimates, with the same
            // optional curve and unchecked SpreadMethod cast.
            return new SpreadSnapshot
            {
                Curve = new SpreadSnapshot.CurveSnapshot
                {
                    Id = dto.CurveId,
                    Conflicted = dto.Curve?.Conflicted ?? false
                },
                Amount = dto.SpreadAmount,
                Method = (SpreadMethod)dto.SpreadMethod,
                Duration = GeTravelEstimateDurationSnapshot(dto)
            };
        }

        /// <summary>
        /// Gets the resource estimate duration snapshot.
        /// </summary>
        /// <param name="dto">The resource estimate data.</param>
        /// <returns>The snapshot.</returns>
        private static SpreadSnapshot.DurationSnapshot GetResourceEstimateDurationSnapshot(ResourceEstimateData dto)
        {
            // The stored DurationLength lands in the snapshot's Duration property; constraint and
            // offset are copied as they are.
            return new SpreadSnapshot.DurationSnapshot
            {
                Constraint = dto.DurationConstraint,
                Offset = dto.DurationOffset,
                Duration = dto.DurationLength
            };
        }

        /// <summary>
        /// Gets the resource field snapshots.
        /// </summary>
        /// <param name="dto">The travel data.</param>
        /// <returns>The snapshot.</returns>
        private static IList<ResourceIdentitySnapshot.ResourceFieldSnapshot> GetResourceFieldSnapshots(TravelData dto)
        {
            // Travel rows keep their resource-field selections in TravelResourceFieldInfoData. The
            // mapping matches the alias overload, including the empty list for null and the
            // required ResourceFieldValue navigation on each row.
            List<ResourceIdentitySnapshot.ResourceFieldSnapshot> snapshots = new List<ResourceIdentitySnapshot.ResourceFieldSnapshot>();

            if (dto.ResourceFields == null)
            {
                return snapshots;
            }

            foreach (TravelResourceFieldInfoData field in dto.ResourceFields)
            {
                ResourceIdentitySnapshot.ResourceFieldSnapshot snapshot = new ResourceIdentitySnapshot.ResourceFieldSnapshot
                {
                    Definition = field.ResourceFieldId,
                    Value = field.ResourceFieldValueId,
                    Conflicted = field.ResourceFieldValue.Conflicted
                };

                snapshots.Add(snapshot);
            }

            return snapshots;
        }

        /// <summary>
        /// Gets the local resource field snapshots.
        /// </summary>
        /// <param name="dto">The travel data.</param>
        /// <returns>The snapshot.</returns>
        private static IList<ResourceIdentitySnapshot.LocalResourceFieldSnapshot> GetLocalResourceFieldSnapshots(TravelData dto)
        {
            // Same as the alias local-field mapping but over travel rows: definition and value ids
            // only, with an empty list for a null collection.
            List<ResourceIdentitySnapshot.LocalResourceFieldSnapshot> snapshots = new List<ResourceIdentitySnapshot.LocalResourceFieldSnapshot>();

            if (dto.LocalResourceCustomFields == null)
            {
                return snapshots;
            }

            foreach (TravelLocalResourceCustomFieldInfoData field in dto.LocalResourceCustomFields)
            {
                ResourceIdentitySnapshot.LocalResourceFieldSnapshot snapshot = new ResourceIdentitySnapshot.LocalResourceFieldSnapshot
                {
                    Definition = field.LocalResourceCustomFieldId,
                    Value = field.LocalResourceCustomFieldValueId
                };

                snapshots.Add(snapshot);
            }

            return snapshots;
        }

        /// <summary>
        /// Gets the travel expense snapshots.
        /// </summary>
        /// <param name="dto">The travel data.</param>
        /// <returns>The snapshot.</returns>
        private static IList<TravelExpenseSnapshot> GetTravelExpensesDataSnapshot(TravelData dto)
        {
            // Builds one snapshot per travel expense, each with its own full resource identity.
            // That identity is built from the expense's own resource, pool and rate band ids
            // rather than those of the travel row.
            List<TravelExpenseSnapshot> snapshots = new List<TravelExpenseSnapshot>();

            // A null Expenses collection yields an empty list.
            if (dto.Expenses == null)
            {
                return snapshots;
            }

            foreach (TravelExpenseData expense in dto.Expenses)
            {
                // Unlike the alias and travel identities, Resource is read here with
                // null-conditional access. An expense without a loaded Resource therefore gets a
                // null InputType and a Conflicted value of false. AccountingCalendar is left as an
                // empty default snapshot.
                TravelExpenseSnapshot snapshot = new TravelExpenseSnapshot
                {
                    ExpenseId = expense.TravelExpenseId,
                    Identity = new ResourceIdentitySnapshot
                    {
                        Resource = new ResourceIdentitySnapshot.ResourceSnapshot
                        {
                            Id = expense.ResourceId,
                            InputType = expense.Resource?.InputType,
                            Conflicted = expense.Resource?.Conflicted ?? false
                        },
                        IndirectPool = new ResourceIdentitySnapshot.IndirectPoolSnapshot
                        {
                            Id = expense.IndirectPoolId,
                            Conflicted = expense.IndirectPool?.Conflicted ?? false
                        },
                        RateBand = new ResourceIdentitySnapshot.RateBandSnapshot
                        {
                            Id = expense.RateBandId,
                            InputType = expense.RateBand?.InputType,
                            Conflicted = expense.RateBand?.Conflicted ?? false
                        },
                        AccountingCalendar = new ResourceIdentitySnapshot.AccountingCalendarSnapshot(),
                        ResourceFields = GetResourceFieldSnapshots(expense),
                        LocalFields = GetLocalResourceFieldSnapshots(expense)
                    }
                };

                // One snapshot per expense, in the order of the Expenses collection.
                snapshots.Add(snapshot);
            }

            return snapshots;
        }

        /// <summary>
        /// Gets the resource field snapshots.
        /// </summary>
        /// <param name="dto">The travel expense.</param>
        /// <returns>The query.</returns>
        private static IList<ResourceIdentitySnapshot.ResourceFieldSnapshot> GetResourceFieldSnapshots(TravelExpenseData dto)
        {
            // Expense field selections map like the alias and travel ones: each row needs its
            // ResourceFieldValue loaded, and a null ResourceFields yields an empty list.
            List<ResourceIdentitySnapshot.ResourceFieldSnapshot> snapshots = new List<ResourceIdentitySnapshot.ResourceFieldSnapshot>();

            if (dto.ResourceFields == null)
            {
                return snapshots;
            }

            foreach (TravelExpenseResourceFieldInfoData field in dto.ResourceFields)
            {
                // Conflicted comes from the selected value, not from the field definition.
                ResourceIdentitySnapshot.ResourceFieldSnapshot snapshot = new ResourceIdentitySnapshot.ResourceFieldSnapshot
                {
                    Definition = field.ResourceFieldId,
                    Value = field.ResourceFieldValueId,
                    Conflicted = field.ResourceFieldValue.Conflicted
                };

                snapshots.Add(snapshot);
            }

            return snapshots;
        }
    }
}
