/*
 * Turns a string of data into an IDataContainer that can then be edited.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data
{
    public interface IDataContainerFactory
    {
        IDataContainer Create(string data);
    }
}
