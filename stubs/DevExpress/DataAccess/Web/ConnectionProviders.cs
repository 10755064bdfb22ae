// Stands in for DevExpress.DataAccess.Web (DevExpress.DataAccess): the connection provider factories the viewer
// services take. The reports bind only object data sources, so these provide no connections.
using System;

namespace DevExpress.DataAccess.Web
{
    public interface IConnectionProviderFactory
    {
        object Create();
    }

    public interface IJsonDataConnectionProviderFactory
    {
        object Create();
    }

    public interface IDBSchemaProviderExFactory
    {
        object Create();
    }

    public class NoConnectionProviderFactory : IConnectionProviderFactory, IJsonDataConnectionProviderFactory, IDBSchemaProviderExFactory
    {
        public object Create() => throw new NotSupportedException("Only object data sources are supported.");
    }
}
