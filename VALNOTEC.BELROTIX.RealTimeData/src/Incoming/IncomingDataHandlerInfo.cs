/*
 * Describes a handler by name and type. Equality and hashing use only Name, compared ordinal and
 * case-insensitively, so infos named "Quote" and "QUOTE" count as equal even with different
 * handler types.
 */
using System;

namespace VALNOTEC.BELROTIX.RealTimeData.Incoming
{
    public class IncomingDataHandlerInfo : IEquatable<IncomingDataHandlerInfo>
    {
        internal IncomingDataHandlerInfo(string name, Type handlerType)
        {
            this.Name = name;
            this.HandlerType = handlerType;
        }

        internal string Name { get; private set; }
        internal Type HandlerType { get; private set; }
        internal bool InvokeOnDisconnect { get; set; }

        public override string ToString()
        {
            return this.Name;
        }

        public override int GetHashCode()
        {
            // Hashing uses the same comparer as Equals, so instances that compare equal also hash
            // alike in sets and dictionaries.
            return StringComparer.OrdinalIgnoreCase.GetHashCode(this.Name);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as IncomingDataHandlerInfo);
        }

        public bool Equals(IncomingDataHandlerInfo other)
        {
            return other != null && this.Name.Equals(other.Name, StringComparison.OrdinalIgnoreCase);
        }
    }
}
