using VALNOTEC.ProPricer.Model.Core;

namespace VALNOTEC.ProPricer.Model.General
{

/// <summary>
///   Represents the exception that is thrown when an object that cannot be edited
///   or deleted because the information of the object has been referenced by other
///   objects is requested to edit or to delete.
/// </summary>
public sealed class ObjectUsedException : System.Exception
{
	#region [代] Constructors ([c])

	internal ObjectUsedException( ObjectUsageInfo info )
	{
		Info = info;
	}

	#endregion // Constructors

	/// <summary>
	///   Gets the value that describes the reference to the target object.
	/// </summary>
	/// <value>
	///   The <see cref="ObjectUsageInfo"/> object that describes the details of the
	///   references to the target object.
	/// </value>
	public ObjectUsageInfo Info { get; private set; }
}

}
