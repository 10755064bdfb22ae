using System;

namespace VALNOTEC.BELROTIX.PP9WebAPI.PP9Services.Exceptions
{
    /// <summary>
    /// The exception thrown when an invalid login is encountered.
    /// </summary>
    /// <seealso cref="System.Exception" />
    public sealed class InvalidLoginException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidLoginException"/> class.
        /// </summary>
        public InvalidLoginException() : base("Invalid login information.") { }
    }

    /// <summary>
    /// The exception thrown when an expired password is encountered.
    /// </summary>
    public sealed class PasswordExpiredException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PasswordExpiredException"/> class.
        /// </summary>
        public PasswordExpiredException() : base("Password has expired.") { }
    }
}
