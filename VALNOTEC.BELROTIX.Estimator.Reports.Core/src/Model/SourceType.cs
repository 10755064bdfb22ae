/*
 * Resource.SourceType uses this enum to mark a resource source (0) or a travel source (1).
 */
namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Model {
	public enum SourceType {
		Resource = 0,
		Travel
	}
}
