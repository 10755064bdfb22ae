/*
 * Checks and builds new text or date task custom field definitions for a proposal. Both public
 * methods run the same checks in the same order: null arguments, a name already used in the
 * proposal, a required field on a proposal that already has tasks, and then the injected name
 * validation. Only after these checks do they take the next position from the proposal's
 * definition count. The definition is built by the factory and returned. This class makes no
 * repository save call for it.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class CreateTaskCustomFieldService : ICreateTaskCustomFieldService
    {
        /// <summary>
        /// Upper bound on definitions per proposal. Because of this limit, positions run from 1 to
        /// 99.
        /// </summary>
        private const byte limitCount = 99;

        private readonly IValidateCustomTaskFieldNameService nameValidation;
        private readonly ITaskCustomFieldDefinitionRepository taskCustomFieldRepository;
        private readonly ITaskRepository taskRepository;

        public CreateTaskCustomFieldService(
            ITaskCustomFieldDefinitionRepository taskCustomFieldRepository,
            ITaskRepository taskRepository,
            IValidateCustomTaskFieldNameService nameValidation)
        {
            this.taskCustomFieldRepository = taskCustomFieldRepository ?? throw new ArgumentNullException(nameof(taskCustomFieldRepository));
            this.taskRepository = taskRepository ?? throw new ArgumentNullException(nameof(taskRepository));
            this.nameValidation = nameValidation ?? throw new ArgumentNullException(nameof(nameValidation));
        }

        /// <summary>
        /// Unlike the date variant, this method also takes a sort order, which is passed to the
        /// factory as given.
        /// </summary>
        public async Task<TaskCustomFieldDefinition> CreateTextDefinitionAsync(EntityId id, EntityId proposal, TaskCustomFieldName name, TaskCustomFieldSortOrder sortOrder, bool required)
        {
            if (id == null)
            {
                throw new ArgumentNullException(nameof(id));
            }

            if (proposal == null)
            {
                throw new ArgumentNullException(nameof(proposal));
            }

            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            // The duplicate-name check comes before the required check, so a duplicated name is
            // reported even when the required rule would also fail.
            if (await taskCustomFieldRepository.ExistsAsync(proposal, name))
            {
                throw new DuplicatedCustomTaskFieldException(name);
            }

            // A required field is refused once the proposal has any task. When required is false,
            // HasTasksAsync is not called.
            if (required && await taskRepository.HasTasksAsync(proposal))
            {
                throw new InvalidRequiredCustomTaskFieldWhenHavingTasksException(name);
            }

            await nameValidation.ValidateAsync(proposal, name);

            // The position is computed last, so the limit error appears only after every other
            // check has passed.
            var position = await CalculateNextPositionAsync(proposal);

            return TaskCustomFieldDefinition.Factory.CreateTextDefinition(id, proposal, name, sortOrder, position, required);
        }

        public async Task<TaskCustomFieldDefinition> CreateDateDefinitionAsync(EntityId id, EntityId proposal, TaskCustomFieldName name, bool required)
        {
            if (id == null)
            {
                throw new ArgumentNullException(nameof(id));
            }

            if (proposal == null)
            {
                throw new ArgumentNullException(nameof(proposal));
            }

            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            if (await taskCustomFieldRepository.ExistsAsync(proposal, name))
            {
                throw new DuplicatedCustomTaskFieldException(name);
            }

            if (required && await taskRepository.HasTasksAsync(proposal))
            {
                throw new InvalidRequiredCustomTaskFieldWhenHavingTasksException(name);
            }

            await nameValidation.ValidateAsync(proposal, name);

            var position = await CalculateNextPositionAsync(proposal);

            return TaskCustomFieldDefinition.Factory.CreateDateDefinition(id, proposal, name, position, required);
        }

        /// <summary>
        /// Returns the current definition count plus one. Example: 4 existing definitions give
        /// position 5. A count of 99 or more throws CustomTaskFieldLimitException, so the byte cast
        /// never receives a value above 99.
        /// </summary>
        private async Task<byte> CalculateNextPositionAsync(EntityId proposal)
        {
            var count = await taskCustomFieldRepository.GetDefinitionCountAsync(proposal);
            if (count >= limitCount)
            {
                throw new CustomTaskFieldLimitException();
            }

            return (byte)(count + 1);
        }
    }
}
