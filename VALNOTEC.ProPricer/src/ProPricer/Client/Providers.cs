using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Registration;

namespace VALNOTEC.ProPricer.Client
{
	/// <summary>
	/// Asks for the logon credentials; false cancels the logon.
	/// </summary>
	public delegate bool LogonInfoProvider(LogonInfo info);

	/// <summary>
	/// Asks for a product key while the product is not registered; false cancels.
	/// </summary>
	public delegate bool RegistrationProvider(RegistrationInformation info);

	/// <summary>
	/// Asks for the product to be activated or its activation refreshed; true when it was.
	/// Setting changeKey sends the next pass to registration instead.
	/// </summary>
	public delegate bool ActivationProvider(ProPricerActivation activation, ref bool changeKey);

	/// <summary>
	/// The registration a registration provider is asked to complete: the current key, and the
	/// error the last key entered gave.
	/// </summary>
	public sealed class RegistrationInformation
	{
		internal RegistrationInformation(ProPricerRegistrationData regdata)
		{
			Key = regdata.IsRegistered ? regdata.CurrentKey.ToString() : null;
		}

		public string Key { get; set; }

		public string LastError { get; internal set; }
	}
}
