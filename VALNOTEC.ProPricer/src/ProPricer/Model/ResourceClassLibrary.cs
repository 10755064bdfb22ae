using VALNOTEC.ProPricer.Data;
using static VALNOTEC.ProPricer.Data.Core.ServerCommand;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;

namespace VALNOTEC.ProPricer.Model
{
	/// <summary>
	/// Provides an overview and access to resource class library settings.
	/// </summary>
	/// <remarks>The resource class library is an indexed list of name entries.</remarks>
	/// <seealso cref="Library.ResourceClasses"/>
	public sealed class ResourceClassLibrary : UniqueNamedEntity<Library, ResourceClassLibrary, ResourceClass, ResourceClassData, ResourceClassDataBuffer, BOEditContext<ResourceClassDataBuffer>>.BMCollection
	{
		#region Constructors

		/// <summary>
		/// Private so instances come only from the model infrastructure.
		/// </summary>
		private ResourceClassLibrary()
		{
		}

		#endregion
	}
}
