/*
 * Changes a user's external id the same way as the email change: the repository must allow the id
 * for this user, or DuplicatedExternalIdException is thrown before Update is called.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;

using System;

using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Services
{

  public sealed class ChangeUserExternalIdService: IChangeUserExternalIdService
  {

    private readonly IUserRepository repository;

    public ChangeUserExternalIdService(IUserRepository repository)
    {
      if(repository is null) throw new ArgumentNullException(nameof(repository));

      this.repository = repository;
    }

    public async Task ChangeUserExternalIdAsync(User user, UserExternalId externalId)
    {
      if(!await repository.CanChangeExternalIdAsync(user, externalId))
        throw new DuplicatedExternalIdException(externalId);

      user.Update(externalId);
    }

  }

}
