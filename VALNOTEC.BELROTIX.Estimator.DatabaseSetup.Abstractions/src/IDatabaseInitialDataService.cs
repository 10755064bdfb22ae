/*
 * Contract for adding initial data to a database, either directly or as script text.
 */
namespace VALNOTEC.BELROTIX.Estimator.DatabaseSetup.Abstractions
{
    public interface IDatabaseInitialDataService
    {
        void AddInitialData(IDatabaseFacade dbFacade, string dbName);
        string GetAddInitialDataScript(IDatabaseFacade dbFacade, string dbName);
    }
}
