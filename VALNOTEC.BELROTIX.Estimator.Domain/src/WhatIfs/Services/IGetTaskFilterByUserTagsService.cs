/*
 * Declares one async call taking raw Guid proposal, PBS and task selections plus a TaggableUser,
 * yielding a TaskSelectionFilter.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Services
{
    public interface IGetTaskFilterByUserTagsService
    {
        Task<TaskSelectionFilter> GetTaskFilerByUserTagsAsync(Guid proposalId, Guid[] pbsSelection,
            Guid[] taskSelection, TaggableUser taggableUser);
    }
}
