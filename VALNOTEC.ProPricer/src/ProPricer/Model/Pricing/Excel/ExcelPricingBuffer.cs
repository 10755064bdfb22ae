/*
 * Holds the per-resource inputs and outputs of one Excel pricing calculation, as formula
 * expressions and as the cell references they are written to. The calculator it was created with
 * reads and fills it when Calculate is called. Most fields pair an expression with a string cell
 * reference that has the same name plus "Reference". Burden arrays are sized from the algorithm's
 * burden cost elements when the buffer is built.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using static VALNOTEC.ProPricer.General.PPMath;
using VALNOTEC.ProPricer.General;

namespace VALNOTEC.ProPricer.Model.Pricing.Excel
{
	//======================================================================================================================
	public sealed class ExcelPricingBuffer : PricingBufferBase
	//======================================================================================================================
	{
		//--------------------------------------------------------------------------------------------------------------
		internal ExcelPricingBuffer(ExcelPricingCalculator calculator)
			: base(calculator.Algorithm.BurdenCostElements.Count, calculator.ResourceFieldNames)
		{
			// Stored before the arrays are created, because the Algorithm property reads it.
			this.Calculator = calculator;

			// Rate and base arrays hold one slot per regular burden cost element only.
			this.BurdenRate = new ExcelDecimalExpression[this.Algorithm.BurdenCostElements.Regular.Count];
			this.BurdenRateReference = new string[this.Algorithm.BurdenCostElements.Regular.Count];

			this.BurdenBase = new ExcelDecimalExpression[this.Algorithm.BurdenCostElements.Regular.Count];
			this.BurdenBaseReference = new string[this.Algorithm.BurdenCostElements.Regular.Count];

			// Cap factors are sized to the full burden cost element count, like BurdenCost.
			this.BurdenCapFactor = new ExcelDecimalExpression[this.Algorithm.BurdenCostElements.Count];

			this.BurdenCost = new ExcelDecimalExpression[this.Algorithm.BurdenCostElements.Count];
			this.BurdenCostReference = new string[this.Algorithm.BurdenCostElements.Count]; // NOTE: Unlike BurdenRate and BurdenBase, BurdenCost includes an array item for TotalPrice.
		}
		//--------------------------------------------------------------------------------------------------------------

		#region Public properties...
		public IAlgorithm Algorithm
		{
			// Comes from the calculator, so the buffer and its calculator always use the same
			// algorithm.
			get { return this.Calculator.Algorithm; }
		}
		#endregion

		//--------------------------------------------------------------------------------------------------------------

		#region Public methods...
		public void Calculate()
		{
			// The calculator fills this buffer's fields, so inputs must be set before this call.
			this.Calculator.Calculate(this);
		}
		#endregion

		//--------------------------------------------------------------------------------------------------------------

		#region Fields...
		public ExcelDecimalExpression FeeOverride;
		public ExcelDecimalExpression ScheduledRate;
		public ExcelDecimalExpression AccountingHours;
		public ExcelDecimalExpression Hours;
		/// <summary>
		/// These three hour inputs default to the shared zero literal; the other expression fields
		/// start null until assigned.
		/// </summary>
		public ExcelDecimalExpression HolidayHours = 0;
		public ExcelDecimalExpression PTOHours = 0;
		public ExcelDecimalExpression OtherHours = 0;
		public ExcelDecimalExpression EquivalentHeads;
		public ExcelDecimalExpression DirectRate;
		public ExcelDecimalExpression DirectCost;
		public readonly ExcelDecimalExpression[] BurdenRate;
		public readonly ExcelDecimalExpression[] BurdenBase;
		public readonly ExcelDecimalExpression[] BurdenCapFactor;
		public readonly ExcelDecimalExpression[] BurdenCost;
		/// <summary>
		/// Cell reference strings that pair with the expressions of the same name.
		/// </summary>
		public string AccountingHoursReference;
		public string HoursReference;
		public string EquivalentHeadsReference;
		public string DirectCostReference;
		public readonly string[] BurdenRateReference;
		public readonly string[] BurdenBaseReference;
		public readonly string[] BurdenCostReference;
		public bool GenerateRawBurdenBase;
		/// <summary>
		/// True unless a caller turns burden calculation off.
		/// </summary>
		public bool CalculateBurdens = true;
		public readonly ExcelPricingCalculator Calculator;
		#endregion

		//--------------------------------------------------------------------------------------------------------------
	}
	//======================================================================================================================
}
