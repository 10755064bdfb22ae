namespace VALNOTEC.ProPricer.Model
{
	using VALNOTEC.ProPricer.Data.Core.DTO;
	using VALNOTEC.ProPricer.Model.Core;
	using VALNOTEC.ProPricer.Model.Core.EntityModels;
	using VALNOTEC.ProPricer.Model.General;

	//*****************************************************************************
	//  Project      : ProPricer
	//  Component    : Model
	//  Class Name   : DefaultSummaryFieldStandardValue
	//
	//  Description  : Business model generated for ProPricer from static data model.
	//
	//*****************************************************************************

	/// <summary>
	/// A DefaultSummaryFieldStandardValue instance
	/// </summary>
	public sealed class DefaultSummaryFieldStandardValue : SummaryFieldStandardValue<DefaultSummaryFieldDefinition, DefaultSummaryFieldStandardValueList, DefaultSummaryFieldStandardValue>.BMObject
	{
		#region Constructors

		/// <summary>
		/// Standard values are created only by the framework; all behavior comes from the generic
		/// base.
		/// </summary>
		private DefaultSummaryFieldStandardValue() 
		{
			// do nothing
		}
		#endregion
	}
}
