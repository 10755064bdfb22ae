/*
 * Gives SQL Server its own mapping type, adding nothing to DefaultMappingStrategy.
 */
namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Mapping.SqlServer
{
	public sealed class SqlServerMappingStrategy : DefaultMappingStrategy
	{
	}
}
