/*
 * Holds a text template's text and access tags. The tag set is handed out by reference through the
 * explicit IAccessTagTargetDataBuffer member so it can be edited in place.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	/// <summary>
	/// Represents the data underlying a <see cref="TextTemplate" />
	/// business object.
	/// </summary>
	/// <threadsafety instance="false" />
	public sealed class TextTemplateDataBuffer : BOStandardDataBuffer, VALNOTEC.ProPricer.Model.Core.DataBuffers.IAccessTagTargetDataBuffer
	{
		#region instance fields

		internal string Text;
		internal AccessTagSet AccessTagSet;

		#endregion

		#region instance properties (internal)

		ref AccessTagSet VALNOTEC.ProPricer.Model.Core.DataBuffers.IAccessTagTargetDataBuffer.AccessTagSet
		{
			get { return ref this.AccessTagSet; }
		}

		#endregion

		#region Constructors, Finalizer

		private TextTemplateDataBuffer() { }

		#endregion
	}
}
