namespace VALNOTEC.ProPricer.Model.Operations
{
    using General;

    /// <summary>
    /// Object that can be moved in time by a flex-shift operation.
    /// </summary>
    internal interface IFlexShiftTarget : IBusinessObject
    {
        void FlexShift(FlexShiftOperation operation);
    }

    /// <summary>
    /// Adds a pre-check so batch flex-shifting can skip targets that cannot take the given
    /// parameters.
    /// </summary>
    internal interface IFlexShiftTargetEx : IFlexShiftTarget, IBusinessObject
    {
        /// <summary>
        /// Used when batch flex-shifting to determine if the target can be flex-shifted
        /// with the given parameters.
        /// </summary>
        /// <param name="operation">Flex-shift operation parameters.</param>
        bool CanFlexShift(FlexShiftOperation operation);
    }
}
