/*
 * Version records for the database schema and the stored procedures. They share a base class that
 * compares, orders and subtracts them by version number alone. The nested Factory picks the
 * concrete type from a VersionType, and each concrete type names its table.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.DatabaseSetup.Abstractions
{
    public abstract class VersionBaseInfo : IEquatable<VersionBaseInfo>, IVersionProvider
    {
        public VersionBaseInfo(int version, string timestamp, string user)
        {
            // Zero is allowed, and only negative numbers throw. The timestamp is stored as given,
            // while a null user becomes an empty string.
            if (version < 0)
            {
                throw new InvalidVersionException();
            }
            Version = version;
            Timestamp = timestamp;
            User = user ?? string.Empty;
        }

        public int Version { get; private set; }
        public string Timestamp { get; private set; }
        /// <summary>
        /// The only value writable after construction, and it plays no part in equality.
        /// </summary>
        public string User { get; set; }

        public abstract VersionType VersionType { get; }
        public abstract string TableName { get; }


        public override string ToString()
        {
            return Version.ToString();
        }
        public override int GetHashCode()
        {
            return Version.GetHashCode();
        }


        public override bool Equals(object obj)
        {
            return Equals(obj as VersionBaseInfo);
        }
        public bool Equals(VersionBaseInfo other)
        {
            // Only Version is compared, so a database version 3 equals a stored-procedure version
            // 3, whatever their user and timestamp.
            return other != null && other.Version == Version;
        }


        public static bool operator ==(VersionBaseInfo v1, VersionBaseInfo v2)
        {
            if (v1 is null)
            {
                // Null equals null. Null against a non-null version is false, because Equals(null)
                // returns false.
                return v2?.Equals(null) ?? true;
            }
            return v1.Equals(v2);
        }
        public static bool operator !=(VersionBaseInfo v1, VersionBaseInfo v2)
        {
            return !(v1 == v2);
        }
        public static bool operator >(VersionBaseInfo v1, VersionBaseInfo v2)
        {
            // The ordering, subtraction and int conversion operators read Version directly, so
            // neither operand may be null.
            return v1.Version > v2.Version;
        }
        public static bool operator <(VersionBaseInfo v1, VersionBaseInfo v2)
        {
            return v1.Version < v2.Version;
        }
        public static int operator -(VersionBaseInfo v1, VersionBaseInfo v2)
        {
            // Example: version 7 minus version 4 gives 3.
            return v1.Version - v2.Version;
        }
        public static implicit operator int(VersionBaseInfo version)
        {
            return version.Version;
        }


        public static class Factory
        {
            public static IVersionProvider Create(int version, string timestamp, string user, VersionType type)
            {
                switch (type)
                {
                    case VersionType.Database:
                        return new VersionInfo(version, timestamp, user);
                    case VersionType.StoredProcedure:
                        return new VersionSPInfo(version, timestamp, user);
                }
                // Any other value, such as an undefined zero, throws NotSupportedException.
                throw new NotSupportedException();
            }
        }


    }
    public sealed class InvalidVersionException : Exception
    {
        public InvalidVersionException() : base("Invalid database version.")
        {
        }
    }
    public sealed class VersionInfo : VersionBaseInfo
    {
        public VersionInfo(int version, string timestamp, string user) : base(version, timestamp, user)
        {
        }

        public override VersionType VersionType => VersionType.Database;

        public override string TableName => "Version";
    }


    public sealed class InvalidSPVersionException : Exception
    {
        public InvalidSPVersionException() : base("Invalid stored procedure version.")
        {
        }
    }
    public sealed class VersionSPInfo : VersionBaseInfo
    {
        public VersionSPInfo(int version, string timestamp, string user) : base(version, timestamp, user)
        {
        }

        public override string TableName => "VersionSP";

        public override VersionType VersionType => VersionType.StoredProcedure;
    }
}
