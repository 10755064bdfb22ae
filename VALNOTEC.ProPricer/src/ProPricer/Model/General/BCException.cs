using VALNOTEC.ProPricer.General;


namespace VALNOTEC.ProPricer.Model.General
{
    /// <summary>
    /// The exception that is thrown when an undesired operation occurs 
    /// on the business object's collection, specified by the collection it occurs on.
    /// </summary>
    public class BCException :
        ProPricerException
    {
        /// <summary>
        /// This records which collection the failing operation ran against. It may be null if the
        /// caller passed none.
        /// </summary>
        private BusinessObjectCollection collection;

        internal BCException(BusinessObjectCollection collection, string message)
            : this(collection, message, null)
        {
        }

        internal BCException(BusinessObjectCollection collection, string message, System.Exception innerException)
            : base(message, innerException)
        {
            this.collection = collection;
        }

        /// <summary>
        /// Gets the bussiness object's collection where reported operation occurs on
        /// </summary>
        public BusinessObjectCollection Collection
        {
            get { return this.collection; }
        }
    }
}
