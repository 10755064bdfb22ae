/*
 * One upgrade step that edits a given IDataContainer and reports its target version.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data
{
    public interface IDataUpgrade
    {
        void Upgrade(IDataContainer data);

        int ToVersion { get; }
    }
}
