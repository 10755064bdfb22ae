/*
 * Turns a model's parameter definitions and the supplied values into runtime parameters. For each
 * definition it creates a parameter, applies the default, then the supplied value if there is one,
 * and checks the required flag. Custom providers take priority over the built-in types by value
 * type.
 */
using VALNOTEC.BELROTIX.Reports.Model;
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Reports.Parameters.Runtime
{
    using System;
    using System.Collections.Generic;

    public class DefaultRuntimeReportParameterService : IRuntimeReportParameterService
    {
        private readonly ICustomRuntimeReportParameterProvider parameterProvider;

        public DefaultRuntimeReportParameterService(ICustomRuntimeReportParameterProvider parameterProvider)
        {
            this.parameterProvider = parameterProvider;
        }

        public IEnumerable<RuntimeReportParameter> GetParameters(ReportModel model, Dictionary<string, object> parameterValues)
        {
            var parameters = new List<RuntimeReportParameter>();

            // A null value dictionary returns no parameters at all, so defaults are not applied
            // and required checks do not run.
            if (parameterValues == null)
            {
                return parameters;
            }

            foreach (var definition in model.GetParameters())
            {
                // Definitions for which no parameter can be created, such as a Custom type with no
                // registered provider, are skipped without an error.
                var parameter = this.CreateParameter(definition);

                if (parameter != null)
                {
                    // The default is set first so that a value missing from the dictionary still
                    // leaves a usable one.
                    parameter.SetDefaultValue();

                    if (parameterValues.ContainsKey(definition.Name))
                    {
                        var paramValue = parameterValues[definition.Name];
                        // Values that fail the parameter's CanAssignValue are dropped and the
                        // default stays. Parse failures and range errors thrown during translation
                        // propagate.
                        parameter.SetValue(paramValue);
                    }

                    // Required checking happens after the supplied value is applied. A required
                    // Text parameter with value "" throws at this point; a required Int with no
                    // value keeps 0 and passes, because Int never reports empty.
                    if (definition.IsRequired)
                    {
                        if (parameter.IsEmptyValue())
                        {
                            // Stops at the first empty required parameter; the later ones are not
                            // processed.
                            throw new ParameterRequiredReportException(definition.DisplayName);
                        }
                    }

                    parameters.Add(parameter);
                }
            }

            return parameters;
        }

        private RuntimeReportParameter CreateParameter(ReportParameterDefinition definition)
        {
            var parameter = this.parameterProvider.GetParameter(definition);

            if (parameter != null)
            {
                return parameter;
            }

            switch (definition.Type)
            {
                case ReportParamaterValueType.Bool: return new BoolRuntimeReportParameter(definition);
                case ReportParamaterValueType.Text: return new TextRuntimeReportParameter(definition);
                case ReportParamaterValueType.Int: return new IntRuntimeReportParameter(definition);
                case ReportParamaterValueType.Date: return new DateRuntimeReportParameter(definition);
                default: return null;
            }
        }
    }
}
