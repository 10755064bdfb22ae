namespace VALNOTEC.BELROTIX.Reports.Data
{
    using DevExpress.DataAccess.ObjectBinding;
    using VALNOTEC.BELROTIX.Reports.Data;
    using VALNOTEC.BELROTIX.Reports.Data.Schema;
    using VALNOTEC.BELROTIX.Reports.Model;
    using System.Collections.Generic;

    /// <summary>
    /// Represents a report data schema service.
    /// </summary>
    public class ReportDataSchemaService : IReportDataSchemaService
    {
        private readonly IReportModelStore modelStore;
        private readonly IDataContextCreator contextCreator;

        /// <summary>
        /// Initializes a new instance of <see cref="ReportDataSchemaService"/>
        /// </summary>
        /// <param name="modelStore">A report model store instance.</param>
        /// <param name="contextCreator">A data context creator</param>
        public ReportDataSchemaService(IReportModelStore modelStore, IDataContextCreator contextCreator)
        {
            this.modelStore = modelStore;
            this.contextCreator = contextCreator;
        }

        /// <summary>
        /// Gets data schemas.
        /// </summary>
        /// <returns>
        /// A dictionary with key is the name of a report model and value is data schema.
        /// </returns>
        public Dictionary<string, object> GetAll()
        {
            var result = new Dictionary<string, object>();
            var models = this.modelStore.GetAll();
            var converter = new DataStructureConverter();
            foreach (var model in models)
            {
                // Each model gets its own data context with no settings, so the schema reflects
                // defaults only.
                var context = this.contextCreator.Create(model);
                var structure = model.GetDataStructure(context);
                var dto = converter.ToDTO(structure);

                var ods = new ObjectDataSource { Name = model.Name };
                // The designer builds the schema object from the DTO through this constructor
                // parameter, so its name and type must match the DataSourceSchema constructor.
                ods.Constructor = new ObjectConstructorInfo(
                    new Parameter("dto", typeof(DataSourceStructureDTO), dto));
                ods.DataSource = typeof(DataSourceSchema);
                // Add throws if two models share a name.
                result.Add(model.Name, ods);
            }

            return result;
        }
    }
}
