using System;

namespace VALNOTEC.BELROTIX.CommandLineUtils.Abstractions
{
	/// <summary>
	/// Result returned for a command execution.
	/// </summary>
	public sealed class CommandResult
	{
		/// <summary>
		/// All properties start unset, so Sucess is false until a command sets it.
		/// </summary>
		public CommandResult()
		{

		}


		/// <summary>
		/// true if the commands execution was successful; otherwise false.
		/// </summary>
		public bool Sucess { get; set; }

		/// <summary>
		/// A message indicating the status of the commands execution; otherwise null.
		/// </summary>
		public string Message { get; set; }

		/// <summary>
		/// Any exceptions that may have occurred; otherwise null.
		/// </summary>
		public Exception Error { get; set; }
	}
}
