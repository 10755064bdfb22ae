using System.Reflection;

namespace VALNOTEC.BELROTIX.Estimator.DatabaseSetup.Abstractions
{
    public interface IAssemblyInfo
    {
        Assembly Assembly { get;  }
        DatabaseType? DbType { get;  }
        string Name { get;  }

        string GetResourceString(string path);
    }
}
