/*
 * Turns a DbException into this serializable type, whose message is the original's full ToString
 * text, stack trace included, and keeps the standard constructor for deserialization.
 */
using System;
using System.Data.Common;
using System.Runtime.Serialization;

namespace VALNOTEC.ProPricer.Data.Core
{
    [Serializable]
    internal class ServerDbException : DbException
    {
        public ServerDbException(DbException exception) : base(exception.ToString()) { }

        protected ServerDbException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
