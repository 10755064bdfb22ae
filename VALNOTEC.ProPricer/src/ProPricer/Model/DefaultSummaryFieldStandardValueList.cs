namespace VALNOTEC.ProPricer.Model
{
	using System.Linq;
	using VALNOTEC.ProPricer.Data;
	using VALNOTEC.ProPricer.Data.Core.DTO;
	using VALNOTEC.ProPricer.Model.Core;
	using VALNOTEC.ProPricer.Model.Core.EntityModels;
	using VALNOTEC.ProPricer.Model.Core.Managers;
	using VALNOTEC.ProPricer.Model.General;

	//*****************************************************************************
	//  Project      : ProPricer
	//  Component    : Model
	//  Class Name   : DefaultSummaryFieldStandardValueList
	//
	//  Description  : Business model generated for ProPricer from static data model.
	//
	//*****************************************************************************

	/// <summary>
	/// A collection of DefaultSummaryFieldStandardValue instances
	/// </summary>
	public sealed class DefaultSummaryFieldStandardValueList : SummaryFieldStandardValue<DefaultSummaryFieldDefinition, DefaultSummaryFieldStandardValueList, DefaultSummaryFieldStandardValue>.BMCollection
	{
		#region Constructors

		/// <summary>
		/// Instances are created only through the framework; the private constructor prevents
		/// direct construction.
		/// </summary>
		private DefaultSummaryFieldStandardValueList() 
		{
			// do nothing
		}

		#endregion

		#region Methods and Functions

		#endregion
	}
}
