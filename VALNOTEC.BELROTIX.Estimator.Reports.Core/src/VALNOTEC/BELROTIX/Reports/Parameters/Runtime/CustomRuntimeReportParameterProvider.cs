/*
 * Points the default custom parameter provider at the assembly holding this class, ignoring
 * whatever the given assembly provider would supply.
 */
using System.Reflection;
using VALNOTEC.BELROTIX.Reports;

namespace VALNOTEC.BELROTIX.Reports.Parameters.Runtime
{
	public class CustomRuntimeReportParameterProvider : DefaultCustomRuntimeReportParameterProvider
	{
		public CustomRuntimeReportParameterProvider(ITargetAssemblyProvider assemblyProvider)
			: base(assemblyProvider)
		{
		}

		protected override Assembly GetTargetAsssembly(ITargetAssemblyProvider assemblyProvider)
		{
			return typeof(CustomRuntimeReportParameterProvider).Assembly;
		}
	}
}
