namespace VALNOTEC.ProPricer.Data
{
	/// <summary>
	/// Date/time unit of a time frame or period, stored as a byte. The order matters: a smaller
	/// value is a coarser unit (Year) and a larger one a finer unit (Day).
	/// </summary>
	public enum TimeUnit : byte
	{
		Undefined = 0,
		Year      = 1,
		Quarter   = 2,
		Month     = 3,
		Day       = 4,

		/// <summary>No unit: the unit of an undefined period.</summary>
		None           = Undefined,
		Years          = Year,
		Months         = Month,
		/// <summary>A monthly date type: whole months.</summary>
		Monthly        = Month,
		/// <summary>A monthly date type kept to its exact start and end dates: days.</summary>
		MonthlyEndDate = Day,
	}
}
