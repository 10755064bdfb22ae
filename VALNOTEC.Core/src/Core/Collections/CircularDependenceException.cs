/*
 * Exception that carries an array supplied by the thrower and returns it unchanged through Stack.
 * Both constructors store the array as given, null included.
 */
using System;

namespace VALNOTEC.Core.Collections
{
    public sealed class CircularDependenceException : ApplicationException
    {
        public CircularDependenceException(Array stack)
        {
            this.stack = stack;
        }

        public CircularDependenceException(Array stack, string message)
            : base(message)
        {
            this.stack = stack;
        }

        private Array stack;

        public Array Stack
        {
            get { return stack; }
        }
    }
}
