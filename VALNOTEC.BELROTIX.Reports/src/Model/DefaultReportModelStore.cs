/*
 * Creates report model instances by name, using types registered with an IReportModelTypeProvider.
 * Each call to Get or GetAll builds new instances; nothing is cached.
 */
namespace VALNOTEC.BELROTIX.Reports.Model
{
    using System;
    using System.Collections.Generic;

    public class DefaultReportModelStore : IReportModelStore
    {
        private readonly IReportModelTypeProvider modelTypeService;

        public DefaultReportModelStore(IReportModelTypeProvider modelTypeService)
        {
            this.modelTypeService = modelTypeService ?? throw new ArgumentNullException(nameof(modelTypeService));
        }

        /// <summary>
        /// Throws ReportModelNotFoundException both when no type is registered under the name and
        /// when construction does not yield a ReportModel.
        /// </summary>
        public ReportModel Get(string name)
        {
            var modelType = this.modelTypeService.Get(name);

            if (modelType == null)
            {
                throw new ReportModelNotFoundException(name);
            }

            var model = this.CreateReportModel(name, modelType);

            if (model == null)
            {
                throw new ReportModelNotFoundException(name);
            }

            return model;
        }

        public IEnumerable<ReportModel> GetAll()
        {
            var list = new List<ReportModel>();

            foreach (var type in this.modelTypeService.GetAll())
            {
                // The same name Get looks the type up by: ReportModelNameAttribute's, else the
                // type name with its suffix cut off.
                var name = type.GetReportModelName();

                var model = this.CreateReportModel(name, type);

                list.Add(model);
            }

            return list;
        }

        /// <summary>
        /// Needs a public constructor that takes the model name as its only string argument, as
        /// ReportModel's does; the cast returns null instead of throwing when the result is not a
        /// ReportModel.
        /// </summary>
        protected virtual ReportModel CreateReportModel(string name, Type modelType)
        {
            return Activator.CreateInstance(modelType, name) as ReportModel;
        }
    }
}
