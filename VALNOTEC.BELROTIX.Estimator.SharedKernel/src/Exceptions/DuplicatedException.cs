namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions
{
    public abstract class DuplicatedException : EstimatorException
    {
        /// <summary>
        /// Get the entity type name
        /// </summary>
        /// <returns></returns>
        protected abstract string GetEntityType();
        /// <summary>
        /// Get the name of the duplicated entity
        /// </summary>
        /// <returns></returns>
        protected abstract string GetName();

        public DuplicatedException() : base() { }
        protected override string GetMessage() => $"{GetEntityType()} '{GetName()}' already exists.";
    }
}
