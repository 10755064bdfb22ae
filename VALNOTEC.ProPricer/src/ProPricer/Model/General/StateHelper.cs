/*
 * Bit-flag helpers: StateIs needs all given flags set, StateIsAnyOf needs at least one, and
 * SetStateFlags sets or clears them.
 */
namespace VALNOTEC.ProPricer.Model.General
{
	internal static class StateHelper
	{
		internal static bool StateIs(StateFlags state, StateFlags flags)
		{
			return (state & flags) == flags;
		}

		internal static bool StateIsAnyOf(StateFlags state, StateFlags flags)
		{
			return (state & flags) != 0;
		}

		internal static void SetStateFlags(ref StateFlags state, StateFlags flags, bool value)
		{
			if (value)
				state |= flags;
			else
				state &= ~flags;
		}
	}
}
