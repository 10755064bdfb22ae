/*
 * Resolves one macro name for a data group. The name is matched as a field display name in the
 * target group, and the subclass reads that field from a source of type TSource.
 */
using VALNOTEC.BELROTIX.Reports.Data.Runtime;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime
{
    public abstract class DataGroupMacroProvider<TSource> : IMacroProvider
    {
        protected readonly DataGroup targerGroup;
        public DataGroupMacroProvider(string expression, DataGroup targergroup)
        {
            targerGroup = targergroup;
            Expression = expression;
        }

        public string Expression { get; }

        public string GetVariableValue(string displayName, object sourceObj)
        {
            // A wrong source type or an unknown name yields an empty string, which Format treats
            // as an empty macro.
            if (!(sourceObj is TSource source))
                return string.Empty;

            var field = targerGroup.GetFieldByDisplayName(displayName);
            if(field == null)
                return string.Empty;

            return GetValue(field, source).ToString();
        }
        protected abstract DataValue GetValue(DataField field, TSource source);
    }
}
