/*
 * Changes a user's email once the repository confirms that this user may take the address, and
 * otherwise throws DuplicatedEmailException.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;

using System;

using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Services
{

  public sealed class ChangeUserEmailService: IChangeUserEmailService
  {

    private readonly IUserRepository repository;

    public ChangeUserEmailService(IUserRepository repository)
    {
      if(repository is null) throw new ArgumentNullException(nameof(repository));

      this.repository = repository;
    }

    public async Task ChangeUserEmailAsync(User user, EmailAddress email)
    {
      if(!await repository.CanChangeEmailAsync(user, email))
        throw new DuplicatedEmailException(email);

      // Update runs only after the check passes, so a refused address never reaches the user;
      // nothing here saves the user.
      user.Update(email);
    }

  }

}
