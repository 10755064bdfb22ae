using System;

namespace VALNOTEC.ProPricer.Data
{
	/// <summary>
	/// A component known by an entity id.
	/// </summary>
	public interface IIdProvider : VALNOTEC.Core.IIdProvider<EntityId>
	{
	}

	public interface INameProvider
	{
		string Name { get; }
	}

	public interface IEditableNameProvider : INameProvider
	{
		new string Name { get; set; }
	}

	public interface IDescriptionProvider
	{
		string Description { get; }
	}

	public interface IEditableDescriptionProvider : IDescriptionProvider
	{
		new string Description { get; set; }
	}

	public interface ICodeProvider
	{
		string Code { get; }
	}

	public interface IPositionProvider
	{
		int Position { get; }
	}

	public interface IEffectiveDateProvider
	{
		TimeFrame? EffectiveDate { get; }
	}

	public interface IPeriodProvider
	{
		TimePeriod Period { get; }
	}

	public interface ITimescaleProvider
	{
		TimeUnit Timescale { get; }
	}

	/// <summary>
	/// The period expressed in the timescale of the owner.
	/// </summary>
	public interface ITimescaledPeriodProvider
	{
		TimePeriod TimescaledPeriod { get; }
	}

	/// <summary>
	/// A component whose period is bounded by the period of another component, the constraining
	/// source.
	/// </summary>
	public interface IConstrainingPeriodProvider
	{
		IPeriodProvider ConstrainingPeriodSource { get; }

		TimePeriod ConstrainingPeriod { get; }
	}

	public interface ITimescaledConstrainingPeriodProvider : IConstrainingPeriodProvider
	{
		TimePeriod TimescaledConstrainingPeriod { get; }
	}

	/// <summary>
	/// A table whose timescale may be changed only while no timescaled values stop it.
	/// </summary>
	public interface ICoreEditableTimescaleProvider
	{
		bool IsReadOnlyTimescale();

		bool IsValidTimescale(TimeUnit timescale);

		void EnsureValidTimescale(TimeUnit timescale);
	}

	public interface IEditableTimescaleProvider : ITimescaleProvider
	{
	}

	/// <summary>
	/// A table that may have no timescale (TimeUnit.Undefined).
	/// </summary>
	public interface IOptionalTimescaleProvider : ITimescaleProvider
	{
	}
}
