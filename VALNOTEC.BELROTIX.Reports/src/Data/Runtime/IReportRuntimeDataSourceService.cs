/*
 * Builds a data source asynchronously for a report model, given directly or by name, within a
 * context.
 */
using System.Threading.Tasks;

using VALNOTEC.BELROTIX.Reports.Model;

namespace VALNOTEC.BELROTIX.Reports.Data.Runtime {

    public interface IReportRuntimeDataSourceService {

        Task<DataSource> CreateDataSource(ReportModel model, IDataContext dataContext);

        Task<DataSource> CreateDataSource(string modelName, IDataContext dataContext);

    }

}
