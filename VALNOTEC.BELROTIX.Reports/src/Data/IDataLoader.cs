/*
 * Asynchronous loaders that produce data from a context, fetched by name from a store.
 */
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Reports.Data {
    
    public interface IDataLoader {
        
        Task<object> GetData(IDataContext context);

    }

    public interface IDataLoaderStore {

        IDataLoader GetDataLoader(string name);

    }

}
