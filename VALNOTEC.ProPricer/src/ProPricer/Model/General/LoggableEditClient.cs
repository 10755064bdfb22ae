namespace VALNOTEC.ProPricer.Model.General
{
	/// <summary>
	/// An edit client that says whether the changes made through it are written to the change log.
	/// </summary>
	public class LoggableEditClient : EditClient, ILoggableClient
	{
		public LoggableEditClient(IEditClient parent)
			: base(parent)
		{
			EnableLog = true;
		}

		public bool EnableLog { get; set; }
	}
}
