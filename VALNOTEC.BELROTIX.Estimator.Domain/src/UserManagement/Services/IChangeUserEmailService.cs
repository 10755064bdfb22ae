/*
 * Declares one async call taking a User and an EmailAddress, with no returned value.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Services
{
    public interface IChangeUserEmailService
    {
        Task ChangeUserEmailAsync(User user, EmailAddress email);
    }
}
