/*
 * Look up report models, and the types behind them, either all at once or by name.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Reports.Model {
    public interface IReportModelStore {

        IEnumerable<ReportModel> GetAll();
        ReportModel Get(string name);

    }

    public interface IReportModelTypeProvider {

        IEnumerable<Type> GetAll();
        Type Get(string name);

    }

}
