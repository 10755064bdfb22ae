/*
 * Deletes each listed user id through one repository resolved per call, sorting every id into one
 * of three result lists. An id with no matching user goes to NotFound. A user whose id equals the
 * constructor's currentUser is not deleted and goes to Failed with a ContextUserCantDeleted
 * message. Any other user is passed to Delete and lands in Success, or in Failed if Delete throws.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Services
{
    public sealed class DeleteMultipleUserService : IDeleteMultipleUserService
    {
        private readonly IServiceProvider provider;
        /// <summary>
        /// Id of the acting user, fixed for each service instance; the constructor rejects null.
        /// </summary>
        private readonly EntityId currentUser;

        public DeleteMultipleUserService(IServiceProvider provider, EntityId currentUser)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
            this.currentUser = currentUser ?? throw new ArgumentNullException(nameof(currentUser));
        }

        public async Task<BatchDomainResult> DeleteAsync(EntityId[] users)
        {
            List<DomainSuccessResult> successList = new List<DomainSuccessResult>();
            List<DomainFailResult> failedList = new List<DomainFailResult>();
            List<DomainNotFoundResult> notFoundList = new List<DomainNotFoundResult>();
            IUserRepository repository = provider.GetService<IUserRepository>();

            foreach (EntityId userId in users)
            {
                // The lookup sits outside the try, so an exception from FindByIdAsync ends the
                // whole call instead of becoming a failure entry.
                User user = await repository.FindByIdAsync(userId);

                if (user == null)
                {
                    notFoundList.Add(new DomainNotFoundResult(userId));
                }
                else if (user.Id == currentUser)
                {
                    // The exception is created only to take its message and is never thrown.
                    failedList.Add(new DomainFailResult(user.Id, new ContextUserCantDeleted(user).Message));
                }
                else
                {
                    try
                    {
                        repository.Delete(user);
                        successList.Add(new DomainSuccessResult(user));
                    }
                    catch (System.Exception e)
                    {
                        failedList.Add(new DomainFailResult(user.Id, e.Message));
                    }
                }
            }

            return new BatchDomainResult()
            {
                Success = successList,
                Failed = failedList,
                NotFound = notFoundList
            };
        }
    }
}
