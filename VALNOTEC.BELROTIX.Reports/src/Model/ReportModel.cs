/*
 * Base class for report models. Each public method delegates to a protected Core method that
 * subclasses supply. GetDataReader first builds and loads a fresh data structure, then passes it
 * to the subclass together with the group reader store. A model's name comes from
 * ReportModelNameAttribute if it has one, otherwise from its type name without the ReportModel
 * suffix.
 */
namespace VALNOTEC.BELROTIX.Reports.Model
{
    using VALNOTEC.BELROTIX.Reports.Data;
    using VALNOTEC.BELROTIX.Reports.Data.Runtime;
    using VALNOTEC.BELROTIX.Reports.Data.Schema;
    using VALNOTEC.BELROTIX.Reports.Parameters;
    using System;
    using System.Collections.Generic;

    public abstract class ReportModel
    {
        public ReportModel(string name)
        {
            this.Name = name;
        }

        public string Name { get; }

        /// <summary>
        /// Gets a new structure from the subclass and loads it with the given context before
        /// returning it.
        /// </summary>
        public DataSourceStructure GetDataStructure(IDataContext context)
        {
            var structure = this.GetDataStructureCore();
            structure.Load(context);
            return structure;
        }

        protected abstract DataSourceStructure GetDataStructureCore();

        /// <summary>
        /// Calls GetDataStructure, so the structure is rebuilt and reloaded on every call, even
        /// when the context is the same.
        /// </summary>
        public DataReader GetDataReader(IDataContext context)
        {
            var structure = this.GetDataStructure(context);
            var groupLoaderStore = this.GetDataGroupReaderStore();
            return this.GetDataReaderCore(structure, groupLoaderStore);
        }

        protected abstract DataReader GetDataReaderCore(DataSourceStructure structure, IDataGroupReaderStore groupStore);

        /// <summary>
        /// By default, group readers are found in the entry assembly; override this method to look
        /// them up elsewhere.
        /// </summary>
        protected virtual IDataGroupReaderStore GetDataGroupReaderStore()
        {
            return new DefaultDataGroupReaderStore(new DefaultTargetAssemblyProvider());
        }

        public IEnumerable<ReportParameterDefinition> GetParameters()
        {
            return this.GetParametersCore();
        }

        protected virtual IEnumerable<ReportParameterDefinition> GetParametersCore()
        {
            return new List<ReportParameterDefinition>();
        }

        public IEnumerable<string> GetContextDataLoaders(IDataContext context)
        {
            return this.GetContextDataLoadersCore(context);
        }

        protected virtual IEnumerable<string> GetContextDataLoadersCore(IDataContext context)
        {
            return new List<string>();
        }

        public override string ToString()
        {
            return this.Name;
        }

        public static string GetName(Type type)
        {
            // Cuts off the last 11 characters, the length of "ReportModel", without checking what
            // they are. "SalesReportModel" becomes "Sales", and a type name shorter than 11
            // characters makes Substring throw ArgumentOutOfRangeException.
            return type.Name.Substring(0, type.Name.Length - nameof(ReportModel).Length);
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ReportModelNameAttribute : Attribute
    {
        public ReportModelNameAttribute(string name)
        {
            this.Name = name;
        }

        public string Name { get; }
    }

    public static class Extensions
    {
        public static string GetReportModelName(this Type type)
        {
            // Inherited attributes are included, so a subclass of a named model gets the base
            // class's name unless it declares its own attribute.
            var attributes = type.GetCustomAttributes(typeof(ReportModelNameAttribute), true);

            if(attributes.Length == 0)
            {
                return ReportModel.GetName(type);
            }

            return (attributes[0] as ReportModelNameAttribute).Name;
        }
    }
}
