// Stands in for DevExpress.DataAccess.ObjectBinding (DevExpress.DataAccess): the object data source a report
// binds to, with the constructor (and its parameters) used when the data source is given as a type.
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;

namespace DevExpress.DataAccess.ObjectBinding
{
    public class ObjectDataSource : IListSource
    {
        public string Name { get; set; }

        /// <summary>An object that holds the data, or a type that is created through <see cref="Constructor"/>.</summary>
        public object DataSource { get; set; }

        public string DataMember { get; set; }

        public ObjectConstructorInfo Constructor { get; set; }

        bool IListSource.ContainsListCollection => false;

        /// <summary>The data object: the one given, or an instance of the given type.</summary>
        public object GetDataObject()
        {
            if (DataSource is Type type)
            {
                var args = Constructor?.Parameters.Select(p => p.Value).ToArray() ?? new object[0];
                return Activator.CreateInstance(type, args);
            }
            return DataSource;
        }

        IList IListSource.GetList()
        {
            var data = GetDataObject();
            if (data is IListSource source)
            {
                return source.GetList();
            }
            return data as IList ?? (data == null ? new object[0] : new[] { data });
        }

        public override string ToString() => Name;
    }

    public class ObjectConstructorInfo
    {
        public ObjectConstructorInfo(params Parameter[] parameters)
        {
            Parameters = parameters ?? new Parameter[0];
        }

        public Parameter[] Parameters { get; }
    }

    public class Parameter
    {
        public Parameter()
        {
        }

        public Parameter(string name, Type type, object value)
        {
            Name = name;
            Type = type;
            Value = value;
        }

        public string Name { get; set; }

        public Type Type { get; set; }

        public object Value { get; set; }
    }
}
