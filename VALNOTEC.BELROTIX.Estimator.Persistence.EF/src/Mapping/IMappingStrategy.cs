/*
 * Contract for code that adds entity configuration to an EF Core ModelBuilder.
 */
using Microsoft.EntityFrameworkCore;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Mapping
{
	public interface IMappingStrategy
	{
		void Configure(ModelBuilder modelBuilder);
	}
}
