/*
 * Action names written as strings into outgoing event envelopes.
 */
namespace VALNOTEC.BELROTIX.RealTimeData.Events
{
	public enum RealTimeDataEventAction
	{
		None,
		Add,
		Delete,
		Update,
		Custom
	}
}
