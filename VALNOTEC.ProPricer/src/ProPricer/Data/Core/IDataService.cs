namespace VALNOTEC.ProPricer.Data.Core
{
	/// <summary>
	/// The common base of the data services a data manager hands out to server commands and
	/// modifications.
	/// </summary>
	public interface IDataService
	{
	}
}
