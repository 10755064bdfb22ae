using System;
using System.Runtime.Serialization;

using VALNOTEC.ProPricer.General;

namespace VALNOTEC.ProPricer.Client
{
	/// <summary>
	/// A refusal reported by the data server application, for the data server (or the condition)
	/// given by name.
	/// </summary>
	[Serializable]
	public abstract class ServerApplicationException : ProPricerException
	{
		public string Name
		{
			get;
			private set;
		}

		protected ServerApplicationException(string name)
			: this(name, "DataServer '" + name + "' failed.")
		{
		}
		protected ServerApplicationException(string name, string message)
			: base(message)
		{
			Name = name;
		}
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("name", Name);
		}
		protected ServerApplicationException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			Name = info.GetString("name");
		}
	}

	/// <summary>
	/// The product is not registered or activated, or its registration no longer holds.
	/// </summary>
	[Serializable]
	public sealed class RegistrationException : ProPricerException
	{
		public RegistrationException(string message)
			: base(message)
		{
		}
		private RegistrationException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
