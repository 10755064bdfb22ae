namespace VALNOTEC.BELROTIX.PP9WebAPI.PP9Services.Exceptions
{
    using System;
    using Contract.Errors;

    /// <summary>
    /// PP9 errors container exception.
    /// </summary>
    public class PP9ErrorsContainerException : Exception
    {
        /// <summary>
        /// Gets or sets the errors.
        /// </summary>
        /// <value>The errors.</value>
        public PP9WebApiErrorCollection Errors { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="PP9ErrorsContainerException" /> class.
        /// </summary>
        /// <param name="errors">The errors.</param>
        public PP9ErrorsContainerException(PP9WebApiErrorCollection errors) { Errors = errors; }
    }
}
